/*
 * Runs the online-reward panel: a row of five reels that rolls to the number of chips won, plus a
 * countdown to the next free spin. Each time the panel is shown it asks the OnlineRewardInfo
 * singleton for the reward state. The answer is stored in _data, _nextTime and _restCount, which
 * drive the buttons, labels and lobby red dots. A click on either button requests a spin. On
 * success the reels roll, and when the last reel stops the buttons are refreshed and the reward
 * window opens. When no spins remain and _nextTime is positive, a coroutine counts _nextTime down
 * once per second and asks for fresh state when it reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ValleZo;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Modules_Lobby
{
    public class UIOnlineReward : UIPanel
    {
        public override string Bundle
		{
			get { return "Modules_Lobby/OnlineRewardModule/OnlineRewardPrefab/UIOnlineReward"; }
		}

		public override string Name 
		{
			get { return Language.GetText("OnlineReward.onlineReward"); }			
		}
        private Button                         _rockerBtn;
        private Button                         _getRewardBtn;
        private Text _getRewardBtnLabel;
        private Text                           _restProgressLabel;
        private GameObject                     _restcountNode;
        private Text                           _restcountLabel;
        private SkeletonGraphic                _arrowAnim;
        private SkeletonGraphic                _rockerAnim;
        private List<RectTransform>            _slotRollNodeList     = new List<RectTransform>();
        private Transform                      _rollNode;
        private ObjectCache                    _assetCache;
        /// <summary>
        /// Set while the reels roll; OnRockerClick ignores clicks while it is true.
        /// </summary>
        private bool                           _isPlayAnim;
        /// <summary>
        /// Height plus spacing (131) is the step between entries of _rollItemYList; _rollHeight is
        /// the reel height set at startup and before every roll.
        /// </summary>
        private float                          _rollItemHeight       = 116f;
        private float                          _rollItemSpacing      = 15f;
        private float                          _rollHeight           = 12f;
        /// <summary>
        /// ROLL_LOOP_TIME scales the three later spin-up loops, and the first loop runs at 1.3
        /// times it. FINAL_ROLL_TIME is shared between the last two legs of each reel.
        /// </summary>
        private const float                    ROLL_TIME             = 0.5f;
        private const float                    FINAL_ROLL_TIME       = 1.5f;
        private const float                    ROLL_LOOP_TIME        = 0.4f;
        private List<float>                    _rollItemYList;
        /// <summary>
        /// Seconds until the next spin is available, taken from the server data and then
        /// decremented locally once per second.
        /// </summary>
        private long                           _nextTime;
        private Coroutine                      _downCountHandle;
        private RewardDatas                    _rewards;
        private OnlineRewardData               _data;


        /// <summary>
        /// Spins left; it controls the badge, the button style and whether the buttons can be
        /// clicked.
        /// </summary>
        private int _restCount = 0;

        public UIOnlineReward(Transform parent) : base(parent)
        {
		}

		protected override void OnStart()
        {
            CDebug.Log(DebugType.System, "[OnlineRewardPanel OnStart] ");
            _assetCache       = transform.GetComponent<ObjectCache>();
            _rockerBtn        = transform.Find("RockerBtn").GetComponent<Button>();
            _rollNode         = transform.Find("RollNode");
            _getRewardBtn     = transform.Find("CommonSmallBtn").GetComponent<Button>();
            _getRewardBtnLabel = transform.Find("CommonSmallBtn/Text").GetComponent<Text>();
            _arrowAnim        = transform.Find("arrow_anim").GetComponent<SkeletonGraphic>();
            _rockerAnim       = transform.Find("rocker_anim").GetComponent<SkeletonGraphic>();
            _restcountNode    = transform.Find("online_reward_restcount_bg").gameObject;
            _restcountLabel   = transform.Find("online_reward_restcount_bg/Text").GetComponent<Text>();
            _restProgressLabel= transform.Find("rest_progress_label").GetComponent<Text>();

            _slotRollNodeList.Clear();
            // Exactly five reels; PlaySlotRollAnim pads rewards to this width, and a value with
            // more than five digits shows only its last five.
            for(int i=0; i < 5; i++ )
            {
                _slotRollNodeList.Add(transform.Find(string.Format("RollNode/slot_roll_{0}",i)).GetComponent<RectTransform>());
            }
            foreach( var rectTr in _slotRollNodeList)
            {
                // Each reel gets eleven images: the digits 0 to 9, then a second 0 at index 10.
                // Entry 10 therefore shows the same digit as entry 0, and the roll can snap from
                // one to the other.
                for(int i=0; i<11; i++)
                {
                    var go = new GameObject(string.Format("item{0}", i));
                    go.AddComponent<Image>();
                    int number = i < 10 ? i : 0;
                    go.GetComponent<Image>().sprite = _assetCache.GetAltasSprite("Lobby_Online_Reward_Num" ,string.Format("online_reward_{0}" , number ));
                    go.GetComponent<Image>().SetNativeSize();
                    go.transform.SetParent(rectTr.transform , false);
                }
                rectTr.AnchoredPositionY(_rollHeight);
            }
            _rollItemYList = new List<float>();
            for (int i = 0; i < 11; i++)
            {
                // Entry 0 is 15, and entry i above 0 is -131*i+15. For example, entry 1 is -116
                // and entry 10 is -1295, one 131-unit step per digit.
                var posY = i > 0 ? i * -(_rollItemHeight + _rollItemSpacing) + _rollItemSpacing : _rollItemSpacing;
                _rollItemYList.Add(posY);
            }
            // Both buttons share one handler, so either one starts a spin.
            _rockerBtn.onClick.AddListener(OnRockerClick);
            _getRewardBtn.onClick.AddListener(OnRockerClick);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // State is requested again on every show, so the counts come from the latest server
            // answer and not from the previous opening.
            Singleton<OnlineRewardInfo>.Instance.RequestOnlineRewardInfo(RequestOnlineRewardInfoSucceCallback, null);
        }

        
        void RequestOnlineRewardInfoSucceCallback( OnlineRewardData agr )
        {
            _data = agr;
            _nextTime = agr.nextTime;
            _restCount = agr.restCount;
            _restcountLabel.text   = _restCount.ToString();
            UpdateRockerBtnStatus();
            // The lobby and welfare-tab red dots are set on or off here from the remaining spin
            // count.
            LobbyMgr.Instance.UpdateLobbyRedDotValue("online" , _restCount > 0);
            EventCenter.Invoke("LobbyEventNames.EvtRefreshWelfareCenterTabRedDots", new WelfareTabRedDotData(WelfareType.OnlineReward , _restCount > 0));
        }

        /// <summary>
        /// 自动更新按钮状态
        /// </summary>
        /// <param name="isPlayRocker">是否播放摇杆动画</param>
        void UpdateRockerBtnStatus( bool isPlayRocker = false)
        {
            _restcountNode.SetActive( _restCount > 0 );
            if( _restCount > 0 )
            {
                _getRewardBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Green;
                _getRewardBtnLabel.text = Language.GetText("Common.get");
            }
            else
            {
                _getRewardBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Red;
            }

            // When the daily cap is reached, this text replaces the "get" text. The countdown
            // below can still overwrite it when no spins remain and _nextTime is positive.
            if( _data.todayReceiveCount == _data.todayMaxCount)
            {
                _getRewardBtnLabel.text = Language.GetText("Common.hadGet");
            }
            _restProgressLabel.text = _data.todayReceiveCount + "/" + _data.todayMaxCount;

            // During a spin the method stops here. Both buttons stay disabled as OnRockerClick
            // left them, and no countdown starts. The roll's final callback calls the method again
            // without the flag.
            if( isPlayRocker )
                return;
            _getRewardBtn.interactable = _restCount > 0;
            _rockerBtn.interactable    = _restCount > 0;
            if( _nextTime > 0 && _restCount <=0 )
            {
                StopDownCountRewardTime();
                _getRewardBtnLabel.text =  FormatDownCountLabel();
                // The previous coroutine is stopped first, so only one countdown decrements
                // _nextTime.
                _downCountHandle = CoroutineProxy.Start( DownCountRewardTime() );
            }
        }

        IEnumerator DownCountRewardTime()
        {
            // Each pass waits one second. It then either decrements _nextTime and redraws the
            // label, or, once _nextTime has reached 0, requests fresh state and stops this
            // coroutine.
            while( _nextTime >= 0 )
            {
                yield return new WaitForSeconds( 1f );
                if( _nextTime > 0 )
                {
                    _nextTime     = _nextTime <= 0 ? 0:_nextTime - 1 ;
                    _getRewardBtnLabel.text = FormatDownCountLabel();
                }
                else
                {
                    Singleton<OnlineRewardInfo>.Instance.RequestOnlineRewardInfo(RequestOnlineRewardInfoSucceCallback, null);
                    StopDownCountRewardTime();
                }
            }
        }

        void StopDownCountRewardTime()
        {
            if( _downCountHandle != null)
            {
                CoroutineProxy.Stop( _downCountHandle );
                _downCountHandle = null;
            }
        }

        string FormatDownCountLabel()
        {
            string downTime = "";
            // _nextTime/60 is long division, so the value is already truncated before
            // Math.Ceiling. For example, 125 seconds gives minute 2 and second 5, shown as
            // "02:05".
            long minute = decimal.ToInt32( Math.Ceiling((decimal)(_nextTime/60)) );
            long second = _nextTime % 60;
            downTime = minute < 10 ? "0"+minute:minute.ToString();
            downTime += second < 10 ? ":0"+second: ":"+second;
            return Language.GetText("OnlineReward.residueTime") + downTime;
        }

        #region RollNumber 老虎机转动动画
        void PlaySlotRollAnim( long num )
        {
            _isPlayAnim = true;
            // For 1234 the length is 4, which gives one leading zero and the targets [0,1,2,3,4].
            // For 1234567, rollLength is -2, so no zeros are added and the trim below leaves
            // [3,4,5,6,7].
            var rollLength = (_slotRollNodeList.Count - num.ToString().Length);
            var numbers    = num.ToString().ToCharArray();
            var moveTargetVauleList = new List<int>();
            for(int i = 0; i < rollLength; i++)
            {
                moveTargetVauleList.Add(0);
            }
            foreach(var number in numbers)
            {
                var value = StringUtils.ToInt(number);
                moveTargetVauleList.Add(value);
            }
            if( moveTargetVauleList.Count > _slotRollNodeList.Count )
            {
                moveTargetVauleList.RemoveRange(0, moveTargetVauleList.Count - _slotRollNodeList.Count);
            }
            // Every reel is put back at the start height, so each roll begins from the same place.
            foreach( var rectTr in _slotRollNodeList)
            {
                rectTr.AnchoredPositionY(_rollHeight);
            }
            HotFixAudioPlayer.Play("CommonAudios/online_reward_turn_rocker.ogg");
            for( int i = 0 ; i < moveTargetVauleList.Count ; i++)
            {
                var index = i;
                if( _slotRollNodeList[i] != null )
                {
                    // Reel i starts i*0.2 seconds later. Every reel's sequence lasts equally long,
                    // so the reels stop from left to right. Only the last reel's callback
                    // refreshes the buttons and opens the reward window.
                    MoveRollItemAnim(_slotRollNodeList[i], moveTargetVauleList[i] , i * 0.2f , () => {
                        if( index == moveTargetVauleList.Count- 1 )
                        {
                            UpdateRockerBtnStatus();
                            var reward = _rewards.Chips ;
                            // When _rewards.Chips is not positive, the reward window opens without
                            // the chip-counter animation.
                            if( reward <= 0 )
                            {
                                UIReward.Show(_rewards , null);
                            }
                            else
                            {
                                var animData     = new ChipsAnimData();
                                animData.openWindow = "Modules_Lobby/OnlineRewardModule/OnlineRewardPrefab/UIOnlineReward";
                                animData.moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos;
                                animData.moveStartPos = _rollNode.position;
                                animData.isShow       = true;
                                // The counter runs from the balance minus this award up to
                                // Global.user.chips. For example, a balance of 5000 and an award
                                // of 1200 run from 3800 to 5000.
                                animData.startChips   = Global.user.chips  - _rewards.Chips;
                                animData.endChips     = Global.user.chips;
                                UIReward.Show(_rewards , animData);
                            }
                        }
                    });
                }
            }
        }

        void MoveRollItemAnim(RectTransform rect ,int targetValue , float delay , Action callback = null )
        {
            var value = targetValue;
            // Earlier tweens on this reel are killed so an interrupted roll does not move the reel
            // alongside the new sequence.
            rect.DOKill(false);
            // The arrow's first animation restarts for each reel that starts, and its Complete
            // handler chains the second animation.
            _arrowAnim.AnimationState.SetAnimation(0, "OnlineRewardArrowAnim1", false).Complete += UIOnlineRewardArrowComplete;
            var seq = DOTween.Sequence();
            // After the delay, the first leg rolls from the current height to entry 10 in 0.52
            // seconds. Three more loops of 0.24, 0.32 and 0.4 seconds each restart from entry 0.
            seq.Append(
                    rect.DOAnchorPosY( _rollItemYList[10] ,ROLL_LOOP_TIME * 1.3f)
                )
                .SetDelay(delay).SetEase(Ease.Linear)
                .AppendCallback(()=>{
                    rect.AnchoredPositionY(_rollItemYList[0]);
                })
                .Append(
                    rect.DOAnchorPosY( _rollItemYList[10] ,ROLL_LOOP_TIME * 0.6f).SetEase(Ease.Linear)
                )
                .AppendCallback(()=>{
                    rect.AnchoredPositionY(_rollItemYList[0]);
                })
                .Append(
                    rect.DOAnchorPosY( _rollItemYList[10] ,ROLL_LOOP_TIME * 0.8f).SetEase(Ease.Linear)
                )
                .AppendCallback(()=>{
                    rect.AnchoredPositionY(_rollItemYList[0]);
                })
                .Append(
                    rect.DOAnchorPosY( _rollItemYList[10] ,ROLL_LOOP_TIME).SetEase(Ease.Linear)
                )
                .AppendCallback(()=>{
                    rect.AnchoredPositionY(_rollItemYList[value]);
                })
                .Append(
                    rect.DOAnchorPosY( _rollItemYList[10] ,FINAL_ROLL_TIME * ((10 - value) / 10f)).SetEase(Ease.Linear)
                )
                .AppendCallback(()=>{
                    rect.AnchoredPositionY(_rollItemYList[0]);
                    // For value 0 the reel already shows 0 at entry 0, so the sequence ends here
                    // and fires the callback. Otherwise the flag stays set until the leg below
                    // finishes.
                    _isPlayAnim = value > 0 ;
                    if( value == 0 )
                    {
                        callback?.Invoke();
                    }
                });
            if( value > 0 )
            {
                seq.Append(
                    rect.DOAnchorPosY( _rollItemYList[value] ,FINAL_ROLL_TIME * (value / 10f)).SetEase(Ease.Linear)
                )
                .AppendCallback(()=>{
                    _isPlayAnim = false;
                    callback?.Invoke();
                });
            }

            seq.Play();
        }

        void UIOnlineRewardArrowComplete( TrackEntry trackEntry )
        {
            _arrowAnim.AnimationState.SetAnimation(0, "OnlineRewardArrowAnim2", false);
        }
        #endregion

        /// <summary>
        /// Both buttons are disabled before the request, which blocks further clicks while it is
        /// pending. They are enabled again only by UpdateRockerBtnStatus without the flag.
        /// </summary>
        void OnRockerClick()
        {
            CDebug.Log(DebugType.System, "[OnlineRewardPanel OnRockerClick] _isPlayAnim = {0}" , _isPlayAnim);      
            if(!_isPlayAnim)
            {
                _rockerBtn.interactable    = false;
                _getRewardBtn.interactable = false;
                Singleton<OnlineRewardInfo>.Instance.RequestRockerOnlineReward( OnRequestRockerOnlineRewardSucceCallback , OnRequestRockerOnlineRewardFailCallback);
            }

        }  

        /// <summary>
        /// Applies the spin result. The status refresh runs with the flag set, so the buttons stay
        /// disabled. The chip amount then decides between rolling the reels and showing the reward
        /// window at once.
        /// </summary>
        void OnRequestRockerOnlineRewardSucceCallback( OnlineRewardData agr )
        {
            _data = agr;
            _nextTime = agr.nextTime;
            _rewards = agr.GetRewardDatas();
            _restCount = agr.restCount;
            _restcountLabel.text   = _restCount.ToString();
            UpdateRockerBtnStatus(true); 
            var chipsValue = 0L;
            foreach(var reward in _rewards.rewardList)
            {
                if(reward.rewardType == RewardItemType.chips)
                {
                    // If there are several chip entries, the count of the last one is used.
                    chipsValue = reward.count;
                }
            }
            // Without chips no roll plays, so the buttons and reward window are handled directly.
            if(chipsValue > 0 )
            {
                CDebug.Log(DebugType.System, "[OnlineRewardPanel OnRockerClick] chipsValue = {0}" , chipsValue); 
                _getRewardBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Red;
                _rockerAnim.AnimationState.SetAnimation(0, "OnlineRewardRockerAnim1", false).Complete += UIOnlineRewardRockerComplete;
                PlaySlotRollAnim(chipsValue);
            }  
            else
            {
                UpdateRockerBtnStatus();
                UIReward.Show(_rewards , null);
            }
            // The red dots are only cleared here; they are turned on again by
            // RequestOnlineRewardInfoSucceCallback.
            if(_restCount <= 0)
            {
                LobbyMgr.Instance.UpdateLobbyRedDotValue("online" , false);
                EventCenter.Invoke("LobbyEventNames.EvtRefreshWelfareCenterTabRedDots", new WelfareTabRedDotData(WelfareType.OnlineReward , false));
            }     
        }

        void UIOnlineRewardRockerComplete( TrackEntry trackEntry )
        {
            _rockerAnim.AnimationState.SetAnimation(0, "OnlineRewardRockerAnim2", false);
        }

        void OnRequestRockerOnlineRewardFailCallback()
        {

        }

        /// <summary>
        /// Stops the countdown and kills tweens on the reels, so the panel's timers and roll tweens
        /// do not keep running after it closes.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            StopDownCountRewardTime();
            foreach( var item in _slotRollNodeList)
            {
                if( item != null )
                {
                     item.GetComponent<RectTransform>().DOKill(false);
                     item.transform.DOKill(false);
                }
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The countdown is stopped here as well as on close, because it runs through
            // CoroutineProxy and not on the panel itself.
            StopDownCountRewardTime();
        }
    }
}
