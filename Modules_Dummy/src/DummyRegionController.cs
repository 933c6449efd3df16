/*
 * Drives one seat's region on the table. BindData finds the region's child nodes and places the
 * region by its id. SetDummy builds a DummyController for each dummy card group and lays them out
 * on a three-column grid, and the proxy methods forward seat, head-card, cover and save-card calls
 * to those controllers. Award and punish animations share one Spine playback slot guarded by
 * _isPlayingAnim; requests that arrive while one plays wait in _readyQueue and start one at a time
 * when a Spine event named "complete" fires. Clicks and animation milestones leave the region only
 * as DummyWorld.EventCenter events. SetSeatId and SetSeatVideList must run before SetDummy,
 * because new controllers receive those values when they are created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyRegionController
    {
        #region 成员变量
        private int _id;
        private int _seatId;
        /// <summary>
        /// Last head card received. SetDummy and SetHeadCard overwrite it.
        /// </summary>
        private int _headCard;
        private int[] _seatVidList;
        private GameObject _pokerPrefab;
        private GameObject _controllerPrefab;

        private Transform _regionControllerHL;
        private Transform _controllerListNode;
        /// <summary>
        /// Controllers kept in creation order. A controller's list index is the dummy id that
        /// SaveCardToDummy, ShowCanSaveCardDummy and the click callback use, and it is also its
        /// sibling index under the controller node.
        /// </summary>
        private List<DummyController> _dummys = new List<DummyController>();
        /// <summary>
        /// Local position of dummy 0 under the controller node; UpdateDummyPosition offsets every
        /// other dummy from here.
        /// </summary>
        private float _dummyStartX = -195f;
        private float _dummyStartY = 54f;

        private SkeletonGraphic _regionAwardAnim;
        private SkeletonGraphic _regionPunsihAnim;
        private SkeletonGraphic _regionCompleteAnim;
        /// <summary>
        /// True from the moment Show*PackAnim starts an animation until PlayAwardPunishAnimEnd
        /// runs. _playingAnimData keeps the data of the last started animation, and the end checks
        /// read it after playback stops.
        /// </summary>
        private bool _isPlayingAnim;
        private DummyAwardPunishPackAnimData _playingAnimData;

        private Transform _regionTransform;
        #endregion

        #region 构造
        /// <summary>
        /// Stores references only. BindData must follow before any other call, because it looks up
        /// the child nodes that the rest of the class uses.
        /// </summary>
        public DummyRegionController(Transform t, GameObject controllerPrefab, GameObject pokerPrefab)
        {
            _regionTransform = t;
            _pokerPrefab = pokerPrefab;
            _controllerPrefab = controllerPrefab;
        }
        
        public Transform transform
        {
            get { return _regionTransform; }
            set { _regionTransform = value; }
        }

        public GameObject gameObject
        {
            get
            {
                return transform.gameObject;
            }
        }
        #endregion

        #region 数据绑定

        /// <summary>
        /// id indexes the four-entry position tables, so it must be 0 to 3; any other value makes
        /// the List indexer throw. Each Find must locate its child, otherwise the chained
        /// GetComponent call throws on the null result.
        /// </summary>
        public void BindData(int id)
        {
            _regionControllerHL = transform.Find("region_highlight");
            _controllerListNode = transform.Find("controller_node");
            _regionAwardAnim = transform.Find("region_award_anim").GetComponent<SkeletonGraphic>();
            _regionPunsihAnim = transform.Find("region_punsih_anim").GetComponent<SkeletonGraphic>();
            _regionCompleteAnim = transform.Find("region_complete_anim").GetComponent<SkeletonGraphic>();
            _id = id;
            transform.localPosition = _dummyRegionPos[_id];
            _regionControllerHL.localScale = _regionHLScale[_id];
            _regionControllerHL.localPosition = _regionHLOffset[_id];
        }

        /// <summary>
        /// The poker is parented with worldPositionStays false, so it keeps the prefab's local
        /// layout inside the region. Init runs before SetPokerValue. The caller owns the object and
        /// must destroy it.
        /// </summary>
        private DummyPoker CreatePoker(int card)
        {
            GameObject pokerObj = GameObject.Instantiate(_pokerPrefab);
            pokerObj.SetActive(true);

            DummyPoker poker = new DummyPoker(pokerObj.transform);
            poker.transform.SetParent(transform, false);
            poker.Init();
            poker.SetPokerValue(card);

            return poker;
        }

        //每次发牌, 都会刷新 dummy 数据, 包括 headCard 
        public void SetDummy(List<DummyCardListData> dummys, int headCardId, 
            DummyControllerState state, bool anim = false)
        {
            _headCard = headCardId;
            for (int i = 0; i < dummys.Count; i++)
            {
                // A controller is built only for indexes past the current count. Dummies that
                // already exist are not refreshed from the dummys list, and if the list is shorter
                // than _dummys the extra dummies stay. ResetRegionControll clears the list so the
                // next call rebuilds from index 0.
                if (i >= _dummys.Count)
                {
                    GameObject controller = GameObject.Instantiate(_controllerPrefab);
                    controller.SetActive(true);

                    DummyController dc = new DummyController(controller.transform);
                    dc.transform.SetParent(_controllerListNode, false);
                    // OnDummyClick is handed in as the callback, so a click on this dummy reports
                    // back with its index i.
                    dc.BindData(i, headCardId, _seatVidList, _seatId, state, _pokerPrefab, OnDummyClick);
                    dc.ShowCard(dummys[i].cards, anim);

                    _dummys.Add(dc);
                } 
            }
            
            // Every dummy is laid out again, not only the new ones, because the row spacing
            // depends on the total count.
            UpdateDummyPosition();
        } 

        /// <summary>
        /// Indexes past the end and null entries are silently ignored.
        /// </summary>
        public void SaveCardToDummy(int id, byte card, int fromSeatId)
        {
            if(id < _dummys.Count && _dummys[id] != null)
            {
                _dummys[id].SaveCard(card, fromSeatId);
            }
        }
        
        private void UpdateDummyPosition()
        {
            float deltaX = 150f;
            float deltaY = _dummys.Count > 9 ? -35 : -51;
            for (int i = 0; i < _dummys.Count; i++)
            {
                // Three dummies per row. For i = 4: ceil(5 / 3) - 1 = 1, so row 1 and col 1, which
                // gives x = -195 + 150 = -45 and y = 54 - 51 = 3. With more than nine dummies the
                // row step becomes -35, so y = 19.
                int row = (int)System.Math.Ceiling((double)((i + 1) / 3.0f)) - 1;
                int col = (i) - (row * 3);
                float controllerStartX = _dummyStartX + (deltaX * col);
                float controllerStartY = _dummyStartY + (deltaY * row);
                _dummys[i].transform.localPosition = new Vector3(controllerStartX, controllerStartY, 0);
                _dummys[i].transform.SetSiblingIndex(i);
            }
        }

        #endregion
       
        #region 玩家胡牌动画表现
        public void ShowHuCard(int card)
        {
            DummyPoker poker = CreatePoker(card);
            poker.transform.localPosition = Vector2.zero;
            poker.CheckDummySpecialCard();
            poker.ShowBackNode();
            float d = 0.1f;
            // Each pair of steps grows scaleX to 1 and then shrinks it to 0, and swaps the face in
            // OnComplete so the swap happens while the card is edge-on. Eight 0.1 s steps make 0.8
            // s.
            Sequence seq = DOTween.Sequence();
            seq.Append(poker.transform.DOScaleX(1f, d).SetEase(Ease.Linear));
            seq.Append(poker.transform.DOScaleX(0, d).OnComplete(delegate ()
            {
                poker.ShowFrontNode();
            }));
            seq.Append(poker.transform.DOScaleX(1f, d).SetEase(Ease.Linear));
            seq.Append(poker.transform.DOScaleX(0, d).OnComplete(delegate ()
            {
                poker.ShowBackNode();
            }).SetEase(Ease.Linear));
            seq.Append(poker.transform.DOScaleX(1f, d).SetEase(Ease.Linear));
            seq.Append(poker.transform.DOScaleX(0, d).OnComplete(delegate ()
            {
                poker.ShowFrontNode();
            }).SetEase(Ease.Linear));
            seq.Append(poker.transform.DOScaleX(1f, d).SetEase(Ease.Linear));
            seq.Append(poker.transform.DOScaleX(0, d).OnComplete(delegate ()
            {
                poker.ShowBackNode();
            }).SetEase(Ease.Linear));
            HotFixAudioPlayer.Play("DummyAudios/dummy_show_win_card.ogg");
            seq.PlayForward();
            // This second sequence runs on the same transform, and the delay on its first step
            // equals seq's 0.8 s. It ends front side up, scales 1, then 1.7, then back to 1, and
            // then starts the "play2" Spine animation.
            Sequence seqScale = DOTween.Sequence();
            seqScale.Append(poker.transform.DOScaleX(1f, d).SetEase(Ease.Linear).SetDelay(0.8f));
            seqScale.Append(poker.transform.DOScaleX(0, d).OnComplete(delegate ()
            {
                poker.ShowFrontNode();
            }).SetEase(Ease.Linear));
            seqScale.Append(poker.transform.DOScale(1f, d).SetEase(Ease.Linear));
            seqScale.Append(poker.transform.DOScale(new Vector3(1.7f, 1.7f, 1.7f), d).SetEase(Ease.Linear));
            seqScale.Append(poker.transform.DOScale(Vector3.one, 0.03f).SetDelay(0.05f).SetEase(Ease.Linear).OnComplete(delegate ()
            {
                poker.PlayDummyHuCardAnim("play2");
            }));
            // A zero-length tween with a 2 s delay works as a timer. When it ends, the end event
            // is raised and the temporary poker is destroyed.
            seqScale.Append(poker.transform.DOScale(Vector3.one, 0f).SetDelay(2).SetEase(Ease.Linear).OnComplete(delegate ()
            {
                DummyWorld.EventCenter.Invoke(DummyEvent.DummyShowHuCardEnd, null);
                poker.Hide();
                GameObject.Destroy(poker.gameObject);
            }));
            seqScale.PlayForward();
        }
        #endregion

        #region 动画相关

        public void ShowAwardPackAnim(DummyAwardPunishPackAnimData agr)
        {
            CDebug.Log(DebugType.Galdenor, "[ShowAwardPackAnim] Award _isPlayingDrawAnim = {0} {1}", _isPlayingAnim, agr.awardCause);

            // Only one award or punish animation plays at a time. Later requests wait in FIFO
            // order until PlayAwardPunishAnimEnd.
            if (_isPlayingAnim)
            {
                _readyQueue.Add(agr);
                return;
            }
            _playingAnimData         = agr;
            _isPlayingAnim           = true;

            SkeletonGraphic animNode = _regionAwardAnim; 
            if (!string.IsNullOrEmpty(agr.audioName))
            {
                HotFixAudioPlayer.Play(agr.audioName);
            }
            if (!string.IsNullOrEmpty(agr.audioNameLast))
            {
                HotFixAudioPlayer.Play(agr.audioNameLast);
            }
            string animName = agr.animName;
            // Draw causes use the complete-animation node instead of the award node. For another
            // seat the animation name gets the "other" prefix and the node moves to
            // _normalCompletePos; for the local player it keeps the name, moves to
            // _selfCompletePos and plays the win sound.
            if (UISingletonWindow<UIDummy>.Instance.CheckIfDraw(agr.awardCause))
            {
                animNode = _regionCompleteAnim;
                animName = agr.isSelf ? agr.animName : "other" + agr.animName;
                animNode.transform.localPosition = agr.isSelf ? _selfCompletePos : _normalCompletePos;
                if (agr.isSelf)
                {
                    HotFixAudioPlayer.Play("DummyAudios/dummy_result_win.ogg");
                }
            }
            // Moving to the last sibling draws this region above the other regions while the
            // animation plays. Only the award path does this.
            transform.SetAsLastSibling();
            animNode.gameObject.SetActive(true);
            animNode.AnimationState.SetAnimation(0, animName, false);
            // Removing the handler before adding it keeps exactly one subscription, even though
            // this runs for every animation on the same node.
            animNode.AnimationState.Event -= AwardPunishAnimEvent;
            animNode.AnimationState.Event += AwardPunishAnimEvent;
          
        }

        public void ShowPunishPackAnim(DummyAwardPunishPackAnimData agr)
        {
            CDebug.Log(DebugType.Galdenor, "[ShowPunishPackAnim] Award _isPlayingDrawAnim = {0} {1} {2} {3} ",
                _isPlayingAnim, agr.punishCause, agr.animName, agr.isSelf);

            if (_isPlayingAnim)
            {
                _readyQueue.Add(agr);
                return;
            }

            _isPlayingAnim = true;
            if (!string.IsNullOrEmpty(agr.audioName))
            {               
                HotFixAudioPlayer.Play(agr.audioName);
            }

            CDebug.Log(DebugType.Galdenor, "[ShowPunishPackAnim] Award animName = {0}", agr.animName);
            _regionPunsihAnim.gameObject.SetActive(true);
            _playingAnimData = agr;
            _regionPunsihAnim.AnimationState.SetAnimation(0, agr.animName, false);
            _regionPunsihAnim.AnimationState.Event -= AwardPunishAnimEvent;
            _regionPunsihAnim.AnimationState.Event += AwardPunishAnimEvent;


        }

        /// <summary>
        /// Only a user event named "complete" inside the Spine animation ends playback, not the end
        /// of the track. An animation without that event leaves _isPlayingAnim set, and the queue
        /// stays stalled.
        /// </summary>
        private void AwardPunishAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            CDebug.Log(DebugType.Galdenor, "[DummyRegionController AwardPunishAnimEvent] Name = {0} ", e.Data.Name);

            if (e.Data.Name == "complete")
            {
                PlayAwardPunishAnimEnd();
            }
        }

        private void PlayAwardPunishAnimEnd()
        {
            // The flag is cleared first so that the queued item below starts at once instead of
            // being queued again. The event checks read _playingAnimData before the next Show call
            // overwrites it.
            _isPlayingAnim = false;

            _regionAwardAnim.gameObject.SetActive(false);
            _regionCompleteAnim.gameObject.SetActive(false);
            _regionPunsihAnim.gameObject.SetActive(false);

            CheckIsPlayHandCardAnim();
            CheckReadyQueueEmpty();
            CDebug.Log(DebugType.Galdenor, "[DummyRegionController AwardPunishAnimEvent] _readyQueue.Coun = {0} ", _readyQueue.Count);

            if (_readyQueue.Count > 0)
            {
                // Same routing rule as elsewhere: any awardCause other than None means an award
                // animation, otherwise a punish animation.
                if (_readyQueue[0].awardCause != DummyAwardPackageCause.None)
                {
                    ShowAwardPackAnim(_readyQueue[0]);
                }
                else
                {
                    ShowPunishPackAnim(_readyQueue[0]);
                }
                // The item is removed only after it has started. The Show call cannot add it back,
                // because the flag was false when it ran.
                _readyQueue.RemoveAt(0);

            }

        }

        private void CheckReadyQueueEmpty()
        {
            // Raises the event only when the queue has drained. The condition holds when the
            // finished animation was a Bomb or Zero punishment, or an award of win, Win2, WinQ,
            // ContentWin, UniformWin, WinDummy or UniformContWIN.
            if (_isPlayingAnim || _readyQueue.Count > 0)
            {
                return;
            }
            if (!(_playingAnimData.punishCause != DummyPunishPackageCause.Bomb
                && _playingAnimData.punishCause != DummyPunishPackageCause.Zero
                && _playingAnimData.awardCause != DummyAwardPackageCause.win
                && _playingAnimData.awardCause != DummyAwardPackageCause.Win2
                && _playingAnimData.awardCause != DummyAwardPackageCause.WinQ
                && _playingAnimData.awardCause != DummyAwardPackageCause.ContentWin
                && _playingAnimData.awardCause != DummyAwardPackageCause.UniformWin
                && _playingAnimData.awardCause != DummyAwardPackageCause.WinDummy)
                || _playingAnimData.awardCause == DummyAwardPackageCause.UniformContWIN)
            {
                DummyWorld.EventCenter.Invoke(DummyEvent.DummyEmptyReadyQyeue, null);
            }


        }

        private void CheckIsPlayHandCardAnim()
        {
            // A finished GetHeadCard award forwards its own data with the event.
            if (_playingAnimData.awardCause == DummyAwardPackageCause.GetHeadCard)
            {
                DummyWorld.EventCenter.Invoke(DummyEvent.DummyPlayGetHandCardAnimEnd, _playingAnimData);
            }
        }
        #endregion

        #region 发言框
        public void UpdateRegionSpeakLightStatus(bool status)
        {
            // The highlight fades in over 0.4 s but hides instantly with duration 0.
            float dst = status ? 1 : 0;
            float duration = status ? 0.4f : 0;

            _regionControllerHL.GetComponent<CanvasGroup>().DOFade(dst, duration);
        }
        #endregion

        #region DummyMainController 中的代理
        public void SetSeatId(int seatId)
        {
            _seatId = seatId;
        }

        public int GetSeatId()
        {
            return _seatId;
        }

        /// <summary>
        /// Also pushes the card to every existing controller, which SetDummy does not update.
        /// </summary>
        public void SetHeadCard(int card)
        {
            _headCard = card;
            foreach (var dummy in _dummys)
            {
                dummy.SetHeadCard(card);
            }
        }

        public void SetSeatVideList(int[] list)
        {
            _seatVidList = list;
        }

        public void ShowAllDummyPokerCover()
        {
            foreach (var dummy in _dummys)
            {
                dummy.ShowPokerCover();
            }
        }

        public void HideAllDummyPokerCover()
        {
            foreach (var dummy in _dummys)
            {
                dummy.HidePokerCover();
            }
        }

        /// <summary>
        /// This overload checks only the range and does not check for null entries.
        /// </summary>
        public void SaveCardToDummy(byte id, byte card, byte fromSeatId)
        {
            if (id >= 0 && id < _dummys.Count)
            {
                _dummys[id].SaveCard(card, fromSeatId);
            }
        }

        public void SetCurrentStatusSaveCard(bool status)
        {
            foreach(var dummy in _dummys)
            {
                dummy.SetCurrentStatusSaveCard(status);
            }
        }

        public void ShowCanSaveCardDummy(int id)
        {
            // Uncovers a single dummy, usually after ShowAllDummyPokerCover has covered them all.
            if(id >= 0 && id < _dummys.Count)
            {
                _dummys[id].HidePokerCover();
            }
        }

        public int GetRegionId()
        {
            return _id;
        }

        public int GetUniformCardValue()
        {
            // The region's uniform value comes from dummy 0; an empty region returns 0.
            if(_dummys.Count > 0)
            {
                return _dummys[0].GetUniformCardValue();
            }
            return 0;
        }

        public List<DummyCardListData> GetRegionDummyList()
        {
            // A new list is built on each call, so callers can change it without touching the
            // controllers.
            List<DummyCardListData> list = new List<DummyCardListData>();
            foreach (var item in _dummys)
            {
                list.Add(item.GetDummyCardList());
            }
            return list;
        }

        #endregion

        #region 检测状态
        public bool GetReadyQueueState()
        {
            // True only when nothing is playing and nothing is waiting.
            if(_readyQueue.Count > 0 || _isPlayingAnim)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 事件分发
        private void OnDummyClick(int id)
        {
            CDebug.Log(DebugType.Galdenor, "[OnDummyClick] id = {0}", id);
            // Listeners read the keys "dummyId" and "seatId" from this dictionary.
            var param = new Dictionary<string, int>(){ { "dummyId", id }, { "seatId", _seatId } };
            DummyWorld.EventCenter.Invoke(DummyEvent.DummySaveCardRegionClick, param);
        }
        #endregion
        #region Anim Offset
        
        /// <summary>
        /// Local positions of the region, indexed by the region id given to BindData.
        /// </summary>
        private List<Vector3> _dummyRegionPos = new List<Vector3>()
        {
            new Vector3( -232, -85 ,0), //EnumRegionPosition.LEFT_DOWN,

            new Vector3( -232, 218,0), //EnumRegionPosition.LEFT_UP,

            new Vector3( 236, 218,0 ),   //EnumRegionPosition.RIGHT_UP,

            new Vector3(236, -85, 0),  //EnumRegionPosition.RIGHT_DOWN, 
        };

        private List<Vector2> _huCardStartPos = new List<Vector2>() { 
            new Vector2(-324, 26),
            new Vector2(-324, 26), 
            new Vector2(329, 0),
            new Vector2(329, 0)
        };

        private List<Vector2> _huCardEndPos = new List<Vector2>()
        {
            new Vector2(54, 26),
            new Vector2(54, -5),
            new Vector2(-90, -11),
            new Vector2(-90, 17)
        };

        /// <summary>
        /// Negative components mirror the shared highlight graphic. Right-side regions flip x and
        /// lower regions flip y; for example, id 3 gets (-1, -1).
        /// </summary>
        private List<Vector3> _regionHLScale = new List<Vector3>()
        {
            //leftdown
            new Vector3(1, -1),
            //leftup
            new Vector3(1, 1),
            //rightup
            new Vector3(-1, 1),
            //rightdown
            new Vector3(-1, -1),
        };

        private List<Vector3> _regionHLOffset = new List<Vector3>()
        {
            //leftdown
            new Vector3(-5, -5),
            //leftup
            new Vector3(-4, 1),
            //rightup
            new Vector3(0, 1),
            //rightdown
            new Vector3(0, -5),
        };

        /// <summary>
        /// Positions of the complete-animation node for other seats and for the local player.
        /// </summary>
        private Vector2 _normalCompletePos = new Vector2(0, -50);
        private Vector2 _selfCompletePos = new Vector2(234, 110);

        #endregion
        #region 数据缓存
        /// <summary>
        /// Pending animations. Award and punish requests share the list, and each item's awardCause
        /// decides which method replays it.
        /// </summary>
        private List<DummyAwardPunishPackAnimData> _readyQueue = new List<DummyAwardPunishPackAnimData>();

        #endregion

        #region 销毁
        public void ResetRegionControll()
        {
            // Destroys the controller objects and empties the list. The ready queue and the
            // animation flag are left unchanged.
            foreach (var dummy in _dummys)
            {
                GameObject.Destroy(dummy.gameObject);
            }

            _dummys.Clear();
        }
        #endregion
    }
}
