/*
 * Drives one seat of the Dummy card table UI: it binds a player record to the avatar, name and
 * score labels, slides the seat in and out on sit-down and stand-up, runs a circular countdown
 * ring, and passes card-stack calls on to a DummySeatCardStack. Init must run after the
 * constructor and before any other call, because it finds all the child nodes the other methods
 * use. A null _player means the seat is empty. RunTimer, the UpdateProgress coroutine and
 * StopTimer share the timer fields. ClearData returns the seat to empty, and the stand-up tween
 * calls it on completion before raising DummySeatStandUpEnd with the server seat id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Modules_Lobby;
using UnityEngine.UI;
using DG.Tweening;


namespace Modules_Dummy
{
    public class DummySeat
    {
        private Transform _contentNode;

        private GameObject _pokerPrefad;

        private Button _seatAvatarBtn;
        private Avatar _seatAvatar;

        private Image _seatPlayerInfoImage;

        private Text _seatUserNameLabel;
        private Text _seatScoreNumLabel;
        private Text _seatScoreAnimLabel;
        /// <summary>
        /// Local Y that StopScoreAnim puts the floating score label back to; PlayScoreAnim moves it
        /// from here up to -40.
        /// </summary>
        private float _scoreLabelNormalY = -70f;
        /// <summary>
        /// Holds the tweens started by PlayScoreAnim so StopScoreAnim can kill them before a new
        /// animation or on reset.
        /// </summary>
        private List<Tween> _scoreLabelTweenList = new List<Tween>();

        private Transform _seatPokerNode;


        private Image _progressTimerImage;
        /// <summary>
        /// Radius, in local units, of the circle that MoveCristalTailIcon moves the clock particle
        /// along.
        /// </summary>
        private float _progressRadii = 60;

        private GameObject _seatCover;

        private Transform _readyNode;
        private Transform _readyCheck;
        private GameObject _seatTrusAnim;

        private ParticleSystem _seatClockParticle;

        /// <summary>
        /// The virtual seat id indexes the three per-position tables below (0 to 3). The server
        /// seat id is the one sent with the stand-up event.
        /// </summary>
        private int _virtualSeatId;
        private int _seatId;

        private DummyPlayerData _player;
        /// <summary>
        /// Last score applied through SetScore; the next SetScore subtracts it to get the amount to
        /// animate. ResetSeat sets it back to 0.
        /// </summary>
        private int _score;

        private DummySeatCardStack _cardStack;

        /// <summary>
        /// Makes the warning sound and vibration happen once per timer run; RunTimer clears it.
        /// </summary>
        private bool _alreadyPlayCountSound;

        private bool _isTimerWorking;
        /// <summary>
        /// Timer values are handled in milliseconds: seconds are multiplied by 1000 and compared
        /// with differences of GetTimeStamp(true).
        /// </summary>
        private long _countTime;
        private long _startCountTime;
        private long _curCountTime;
        private float _endCountTime;
        private Coroutine _seatCountdownHandle;

        /// <summary>
        /// Sit-down and stand-up slide the content node between local Y 60 (away) and 0 (seated)
        /// over 0.1 seconds while fading it.
        /// </summary>
        private float _seatSitDownY = 60f;
        private float _seatSitDownTime = 0.1f;

        private DummyWorld.ObjectCache _assetCache;
        private Tween _seatSitDownTween;
        private Tween _seatStandUpTween;
        private string _atlasName = "HotFix_Dummy_Seat";

        /// <summary>
        /// Ready-mark positions by virtual seat: seats 0 and 1 get x 134, seats 2 and 3 get x -134.
        /// This list, the sprite names and the name colours are read with the same index, so their
        /// entries must stay in matching order.
        /// </summary>
        private List<Vector2> _checkMarkPosConfig = new List<Vector2> { new Vector2(134, 0), new Vector2(134, 0), new Vector2(-134, 0), new Vector2(-134, 0) };
        private Dictionary<int, string> _seatPlayerInfoSpiteNames = new Dictionary<int, string>
        {
            {0, "dummy_seat_player_info_bule" },
            {1, "dummy_seat_player_info_green" },
            {2, "dummy_seat_player_info_purple" },
            {3, "dummy_seat_player_info_red" }
        };
        private Color32[] _seatNameColorList = new Color32[]
        {
            new Color32(154,214,255,255),
            new Color32(153,184,158,255),
            new Color32(249, 188, 255, 255),
            new Color32(255,168,188,255)
        };

        /// <summary>
        /// Handle returned by HotFixAudioPlayer.Play for the warning sound; StopTimer stops it when
        /// it is positive.
        /// </summary>
        private int _seatCountDownAudio;

        /// <summary>
        /// Only stores the root transform and the prefab; no child lookup happens until Init.
        /// </summary>
        public DummySeat(Transform t, GameObject pokerPrefab)
        {
            _pokerTransform = t;
            _pokerPrefad = pokerPrefab;
        }

        /// <summary>
        /// Gets or sets the m transform.
        /// </summary>
        /// <value>The m transform.</value>
        private Transform _pokerTransform;
        public Transform transform
        {
            get { return this._pokerTransform; }
            set { this._pokerTransform = value; }
        }

        /// <summary>
        /// Gets the game object.
        /// </summary>
        /// <value>The game object.</value>
        public GameObject gameObject
        {
            get { return this.transform.gameObject; }
        }

        /// <summary>
        /// All paths are relative to the seat root. ready_node sits outside content_node, so the
        /// sit and stand fades and slides do not move or hide the ready mark.
        /// </summary>
        public void Init()
        {
            _contentNode = transform.Find("content_node");
            _seatAvatarBtn = _contentNode.Find("AvatarButton").GetComponent<Button>();
            _seatAvatar = new Avatar(_contentNode.Find("AvatarButton/Avatar"));

            _seatPlayerInfoImage = _contentNode.Find("player_info_bg").GetComponent<Image>();

            _seatUserNameLabel = _contentNode.Find("player_info_bg/name_label").GetComponent<Text>();
            _seatScoreNumLabel = _contentNode.Find("player_info_bg/score_label").GetComponent<Text>();
            _seatScoreAnimLabel = _contentNode.Find("score_anim_label").GetComponent<Text>();

            _seatPokerNode = _contentNode.Find("DummySeatCardStack");


            _progressTimerImage = _contentNode.Find("progress_time").GetComponent<Image>();

            _seatCover = _contentNode.Find("seat_cover").gameObject;
            _seatTrusAnim = _contentNode.Find("trust_anim").gameObject;

            _seatClockParticle = _progressTimerImage.transform.Find("SeatAlarmClocKParticle").GetComponent<ParticleSystem>();

            _readyNode = transform.Find("ready_node");

            _readyCheck = _readyNode.Find("has_ready");

            // The ObjectCache on the seat root supplies the atlas sprites that SetVirtualSeatId
            // assigns.
            _assetCache = transform.GetComponent<DummyWorld.ObjectCache>();

            _cardStack = new DummySeatCardStack(_seatPokerNode);

            _seatAvatarBtn.onClick.AddListener(OnSeatAvaratClick);
        }

        /// <summary>
        /// 绑定座位玩家数据
        /// </summary>
        /// <param name="agr">Agr.</param>
        public void BindData(DummyPlayerData agr)
        {
            // The name falls back to the uid when userName is null or empty. _score is not
            // changed, so the next SetScore animates the difference from the value _score already
            // holds (0 after ResetSeat).
            _player = agr;
            _seatUserNameLabel.SetTextWithEllipsis(!string.IsNullOrEmpty(agr.userName) ? agr.userName : agr.uid.ToString());
			_seatScoreNumLabel.text = agr.score.ToString();
            _seatAvatar.BindData(_player.pic, _player.gender,true,(int)_player.vipLevel);
        }

        private void OnSeatAvaratClick()
        {
            CDebug.Log(DebugType.Normal, "[DummySeat OnSeatAvaratClick] _player = {0} {1}", _player, IsEmpty());
            // Clicks on an empty seat are ignored.
            if (_player == null || IsEmpty())
            {
                return;
            }

            // The profile is opened with the player's uid and the seated-player list taken from
            // UIDummy.
            RoomProfileOpenData agr = new RoomProfileOpenData() {
                uid = _player.uid,
                type = (int)ProfileTypeForDiff.ReturnButton,
                classId = Singleton<DummyGameMgr>.Instance.loginResponseData.classId,
                sitDownPlayers = UISingletonWindow<UIDummy>.Instance.GetSitDownPlayers()
            };
            UIRoomProfile.Show(agr);

        }

        /// <summary>
        /// The local player's own seat is never animated. Running tweens are killed first, then the
        /// node is snapped to the seated Y and faded out while it slides up 60; when the slide
        /// finishes, the seat is cleared and the event carries _seatId.
        /// </summary>
        public void PlayStandUpAnim() {
            if (IsMySelf()) return;
            StopSitDownAndStandUpAnim();
            _contentNode.LocalPositionY(0);
            _contentNode.GetComponent<CanvasGroup>().DOFade(0.0f, _seatSitDownTime);
            _seatStandUpTween = _contentNode.DOLocalMoveY(_seatSitDownY, _seatSitDownTime).OnComplete(()=> {
                ClearData();
                DummyWorld.EventCenter.Invoke(DummyEvent.DummySeatStandUpEnd, _seatId);
            });
        }

        /// <summary>
        /// IsMySelf checks the player bound before this call, and ClearData then drops that player,
        /// so BindData has to come after this method and not before it.
        /// </summary>
        public void PlaySitDownAnim() {
            if (IsMySelf()) return;
            ClearData();
            _contentNode.LocalPositionY(_seatSitDownY);
            _contentNode.GetComponent<CanvasGroup>().DOFade(1.0f, _seatSitDownTime);
            _seatSitDownTween = _contentNode.DOLocalMoveY(0, _seatSitDownTime);
        }

        /// <summary>
        /// DOKill stops tweens on the transform. The CanvasGroup fade targets a different object
        /// and is not stopped here. A stopped stand-up is snapped to its end Y of 60 and a stopped
        /// sit-down to 0; if both are set, the sit-down check runs last and 0 wins.
        /// </summary>
        private void StopSitDownAndStandUpAnim() {
            _contentNode.DOKill();
            if (_seatStandUpTween != null) {
                _seatStandUpTween.Kill();
                _seatStandUpTween = null;
                _contentNode.LocalPositionY(_seatSitDownY);
            }

            if (_seatSitDownTween != null) {
                _seatSitDownTween.Kill();
                _seatSitDownTween = null;
                _contentNode.LocalPositionY(0);
            }
        }

        /// <summary>
        /// 打开座位计时器(单位秒)
        /// </summary>
        /// <param name="time">Time.</param>
        /// <param name="leftTime">Left time.</param>
        public void RunTimer(int time, int leftTime = 0)
        {
            CDebug.Log(DebugType.Normal, "[Seat RunTimer] time = {0} {1}", time, _isTimerWorking);

            // The ring is shown even when the call returns early below.
            _progressTimerImage.gameObject.SetActive(true);
            // A second call while a timer is running returns before anything is reset, so the
            // running countdown goes on.
            if (_isTimerWorking)
            {
                return;
            }
            _alreadyPlayCountSound = false;
            // Clears the old timestamps and stops any coroutine left from an earlier run before
            // the new one starts.
            StopCountDownSound();

            _isTimerWorking = true;

            _countTime = time * 1000;
            long lt = (leftTime == 0) ? _countTime : leftTime * 1000;
            _startCountTime = DummyWorld.DateTimeUtils.GetTimeStamp(true) - (_countTime - lt);
            _endCountTime = DummyWorld.DateTimeUtils.GetTimeStamp(true) + _countTime;
            _curCountTime = DummyWorld.DateTimeUtils.GetTimeStamp(true) - _startCountTime;

            SetProgressTimerPercentage((float)lt / _countTime);

            _seatCountdownHandle = UIDummy.StartCoroutine(UpdateProgress());
        }

        /// <summary>
        /// Every ~16 ms, elapsed time is recomputed from the clock rather than added up, so slow
        /// frames do not drift. The fill is 1 minus elapsed/total: with a total of 15000 and 12000
        /// elapsed, the fill is 0.2 and the ring turns red.
        /// </summary>
        private System.Collections.IEnumerator UpdateProgress()
        {
            do
            {
                yield return new WaitForSeconds(0.016f);

                _curCountTime = DummyWorld.DateTimeUtils.GetTimeStamp(true) - _startCountTime;
                float value = 1f / _countTime;
                float nowPercentage = 1f - _curCountTime * value;

                // Only on the local player's seat, and only once per run, the warning starts when
                // less than 5000 ms remain.
                if (IsMySelf() && _countTime - _curCountTime < 5000 && !_alreadyPlayCountSound)
                {
                    _seatCountDownAudio = HotFixAudioPlayer.Play("DummyAudios/dummy_count_down.ogg");
                    DummyWorld.EventCenter.Invoke("CommonUIEvent.VibrateLong", null);
                    _alreadyPlayCountSound = true;
                }

                // When elapsed reaches the total, the end sound plays and StopTimer hides the ring
                // and zeroes the shared times.
                if (_countTime <= _curCountTime)
                {
                    HotFixAudioPlayer.Play("DummyAudios/dummy_seat_clock_end.ogg");
                    StopTimer();
                    yield return null;
                }

                SetProgressTimerPercentage(nowPercentage);

                // Below 0.25 the ring is red. From 0.25 to 0.5 the green channel is (p-0.25)/0.25,
                // so p 0.375 gives 0.5. From 0.5 to 0.75 the red channel is (0.75-p)/0.25, so p
                // 0.625 gives 0.5. At exactly 0.25, 0.5 or 0.75 no branch matches and the previous
                // colour stays.
                if (nowPercentage < 0.25f)
                {
                    _progressTimerImage.color = Color.red;
                }
                else if (nowPercentage < 0.5f && nowPercentage > 0.25f)
                {
                    _progressTimerImage.color = new Color(255f, (nowPercentage - 0.25f) / 0.25f, 0f);
                }
                else if (nowPercentage < 0.75f && nowPercentage > 0.5f)
                {
                    _progressTimerImage.color = new Color((0.75f - nowPercentage) / 0.25f, 255f, 0f);
                }
                else if (nowPercentage> 0.75f)
                {
                    _progressTimerImage.color = Color.green;
                }
            } while (_endCountTime > _curCountTime);
        }

        /// <summary>
        /// The fill and the particle angle move together: fill 1 gives angle 0, and fill 0.5 gives
        /// 180.
        /// </summary>
        private void SetProgressTimerPercentage(float nowPercentage) {
            _progressTimerImage.fillAmount = nowPercentage;
            MoveCristalTailIcon(360 * (1 - nowPercentage));
        }

        /// <summary>
        /// The angle is measured clockwise from the top of the circle: angle 0 gives (0, 60) and
        /// angle 90 gives (60, 0). z is kept at -10.
        /// </summary>
        private void MoveCristalTailIcon(float angle)
        {
            float x = _progressRadii * Mathf.Cos((90 - angle) * (Mathf.PI / 180));
            float y = _progressRadii * Mathf.Sin((90 - angle) * (Mathf.PI / 180));
            _seatClockParticle.transform.localPosition = new Vector3(x, y, -10);
        }

        /// <summary>
        /// 关闭座位计时器
        /// </summary>
        public void StopTimer()
        {
            StopCountDownSound();
            _isTimerWorking = false;
            _progressTimerImage.color = Color.green;
            _progressTimerImage.gameObject.SetActive(false);
            if (_seatCountDownAudio > 0)
            {
                HotFixAudioPlayer.Instance.Stop(_seatCountDownAudio);    
            }
            
        }

        private void StopCountDownSound()
        {
            // Zeroing the times here is what makes a running UpdateProgress loop condition fail.
            _startCountTime = 0;
            _endCountTime = 0;
            _curCountTime = 0;
            if (_seatCountdownHandle != null)
            {
                UIDummy.StopCoroutine(_seatCountdownHandle);
                _seatCountdownHandle = null;
            }
        }


        /// <summary>
        /// 托管状态更新，显示或隐藏座位的托管状态
        /// </summary>
        /// <param name="status">Status.</param>
        public void UpdateTrustStatus(int status)
        {
            _seatTrusAnim.SetActive(status != 0);
            _seatCover.SetActive(status != 0);
        }

        /// <summary>
        /// The amount is shown with a sign, such as "+20" or "-15". The floating label rises from
        /// -70 to -40 over 0.6 s, then fades over 0.3 s, while the score number grows to 1.5x and
        /// shrinks back.
        /// </summary>
        private void PlayScoreAnim(int score)
        {
            StopScoreAnim();
            _seatScoreAnimLabel.text = score > 0 ? "+" + score : score.ToString();
            _seatScoreAnimLabel.GetComponent<CanvasGroup>().alpha = 1f;
            _scoreLabelTweenList.Add(_seatScoreAnimLabel.transform.DOLocalMoveY(-40f, 0.6f).OnComplete(()=> {
                _seatScoreAnimLabel.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
            }));
            _scoreLabelTweenList.Add(_seatScoreNumLabel.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.3f).OnComplete(()=> {
                _seatScoreNumLabel.transform.DOScale(Vector3.one, 0.3f);
            }));

        }

        /// <summary>
        /// Puts both labels back at rest: floating label hidden at its normal Y, and score number
        /// at scale 1.
        /// </summary>
        private void StopScoreAnim() {
            foreach (var tween in _scoreLabelTweenList)
            {
                tween.Kill();    
            }
            _scoreLabelTweenList.Clear();
            _seatScoreAnimLabel.GetComponent<CanvasGroup>().alpha = 0f;
            _seatScoreAnimLabel.transform.LocalPositionY(_scoreLabelNormalY);

            _seatScoreNumLabel.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 设置分数
        /// </summary>
        /// <param name="score">Score.</param>
        public void SetScore(int score)
        {
            _seatScoreNumLabel.text = score.ToString();
            int deltaScore = score - _score;
            CDebug.Log(DebugType.Normal, "[DummySeat SetScore] score = {0} _score = {1} deltaScore = {2}", score,_score, deltaScore);
            if (deltaScore == 0) return;

            PlayScoreAnim(deltaScore);
            this._score = score;
        }

        public void ShowScore()
        {
            _seatScoreNumLabel.gameObject.SetActive(true);
        }

        public void HideScore()
        {
            _seatScoreNumLabel.gameObject.SetActive(false);
        }
        public void HideCardStack()
        {
            _seatPokerNode.gameObject.SetActive(false);
        }

        public void ResetCardStack()
        {
            _cardStack.ClearCards();
        }

        /// <summary>
        /// The local player's seat never shows this stack; ShowCards and DealCards return early for
        /// it and make the stack visible otherwise.
        /// </summary>
        public void ShowCards(uint cardNum, List<int> cardList = null)
        {
            if (IsMySelf())
            {
                return;
            }
            _seatPokerNode.gameObject.SetActive(true);
            _cardStack.ShowCards(cardNum, cardList);
        }

        public void DealCards(uint cardNum)
        {
            if (IsMySelf())
            {
                return;
            }
            _seatPokerNode.gameObject.SetActive(true);
            _cardStack.DealCards(cardNum);

        }

        /// <summary>
        /// Unlike ShowCards and DealCards, the card calls from here on are not skipped for the
        /// local player's seat.
        /// </summary>
        public void DiscardCard(int[] num , bool isAnim = true)
        {
            _cardStack.RemoveCards(num , isAnim);
        }

        public void AddCards(uint num)
        {
            _cardStack.AddCards(num);
        }

        public void SetCards(uint num)
        {
            _cardStack.SetCardsNum(num);
        }



        /// <summary>
        /// 玩家出2Q翻牌动画
        /// </summary>
        public void PlayerShow2Q()
        {
            if (IsMySelf())
            {
                return;
            }
            _cardStack.PlayerShow2QAnim();
        }

        /// <summary>
        /// 关闭玩家手中牌数量
        /// </summary>
        public void HideCardCount()
        {
            _cardStack.HideCardCountAfterDraw();
        }

        /// <summary>
        /// 关闭警报
        /// </summary>
        public void HideAlarm()
        {
            _cardStack.HideAlarm();
        }

        /// <summary>
        /// 关闭所有的等待开始/准备好的标志
        /// </summary>
        public void HideAllReadyStateMark()
        {
            HideReadyCheck();
        }

        /// <summary>
        /// 显示准备就绪的标志
        /// </summary>
        public void ShowReadyCheck()
        {
            _readyCheck.gameObject.SetActive(true);
        }

        /// <summary>
        /// 隐藏准备就绪的标志
        /// </summary>
        public void HideReadyCheck()
        {
            _readyCheck.gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示所有准备就绪的标志
        /// </summary>
        public void ShowAllReadyStateMark()
        {
            ShowReadyCheck();
        }


        /// <summary>
        /// 设置虚拟座位号
        /// </summary>
        public void SetVirtualSeatId(int id) {
            _virtualSeatId = id;
            // An id of 4 or more keeps the previous position, sprite and name colour; only the
            // stored id changes.
            if (_virtualSeatId >= _checkMarkPosConfig.Count) return;
            _readyNode.localPosition = _checkMarkPosConfig[_virtualSeatId];
            _seatPlayerInfoImage.sprite = _assetCache.GetAltasSprite(_atlasName, _seatPlayerInfoSpiteNames[_virtualSeatId]);
            _seatUserNameLabel.color = _seatNameColorList[_virtualSeatId];
        }

        /// <summary>
        /// 设置服务器真实座位
        /// </summary>
        /// <param name="id">Identifier.</param>
        public void SetSeatId(int id)
        {
            _seatId = id;
        }

        /// <summary>
        /// 获取虚拟座位号
        /// </summary>
        /// <returns>The virtual seat identifier.</returns>
        public int GetVirtualSeatId()
        {
            return _virtualSeatId;
        }

        /// <summary>
        /// 获取真实座位号
        /// </summary>
        /// <returns>The seat identifier.</returns>
        public int GetSeatId()
        {
            return _seatId;
        }

        /// <summary>
        /// Gets the seat uid.
        /// </summary>
        /// <returns>The seat uid.</returns>
        public uint GetSeatUid()
        {
            // These getters read _player directly, so on an empty seat they throw
            // NullReferenceException; IsEmpty tells whether a player is bound.
            return _player.uid;
        }

        /// <summary>
        /// Gets the seat gender.
        /// </summary>
        /// <returns>The seat gender.</returns>
        public string GetGender()
        {
            return _player.gender;
        }

        /// <summary>
        /// Gets the name of the seat user.
        /// </summary>
        /// <returns>The seat user name.</returns>
        public string GetUserName()
        {
            return _player.userName;
        }

        public string GetAvatarPath()
        {
            return _player.pic;
        }

        /// <summary>
        /// Updates both the stored player data and the avatar's VIP icon.
        /// </summary>
        public void SetUserVipLevel(int vipLevel)
        {
            _player.vipLevel = (uint)vipLevel;
            _seatAvatar.ShowVipIcon(vipLevel);
        }

        public uint GetVipLevel()
        {
            return _player.vipLevel;
        }

        /// <summary>
        /// 判断是否是自己
        /// </summary>
        /// <returns><c>true</c> if is my self; otherwise, <c>false</c>.</returns>
        public bool IsMySelf()
        {
            if (_player == null)
            {
                return false;
            }

            // Both uids are converted to uint before they are compared.
            if (Convert.ToUInt32(_player.uid) == Convert.ToUInt32(Global.user.uid))
            {
                return true;
            }

            return false;
        }

        public bool IsEmpty() {
            return _player == null;
        }
        /// <summary>
        /// 设置座位的状态，玩家在座位上或者不在座位上
        /// </summary>
        /// <param name="status">If set to <c>true</c> status.</param>
        public void SetAsNoSeatPlayer(bool status = false)
        {
            _seatCover.SetActive(status);
        }

        /// <summary>
        /// 显示座位
        /// </summary>
        public void ShowContentNode()
        {
            // Sets alpha directly without a tween and does not stop a fade already running.
            _contentNode.GetComponent<CanvasGroup>().alpha = 1.0f;
        }

        /// <summary>
        /// 隐藏座位
        /// </summary>
        public void HideContentNode()
        {
            _contentNode.GetComponent<CanvasGroup>().alpha = 0.0f;
        }

        /// <summary>
        /// Keeps the bound player but resets score, timer, card stack, floating score label and
        /// trust display.
        /// </summary>
        public void ResetSeat() {
            _score = 0;
            _seatScoreNumLabel.text = "0";
            _isTimerWorking = false;
            HideCardStack();
            ResetCardStack();
            StopTimer();
            StopScoreAnim();
            UpdateTrustStatus(0);
        }
        /// <summary>
        /// 清除座位数据
        /// </summary>
        public void ClearData()
        {
            _player = null;
            ResetSeat();
            StopTimer();
            StopSitDownAndStandUpAnim();
            HideAllReadyStateMark();
            _contentNode.DOKill();
        }
    }
}
