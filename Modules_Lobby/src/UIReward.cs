/*
 * Reward popup that keeps reward batches in a static queue and displays one batch per showing.
 * Show queues a non-empty batch and opens the window if it is closed. OnShow plays the play1 Spine
 * animation, and its complete event takes one batch and fills the reward items, reusing earlier
 * item objects and making more from the template. Items then fade and scale in, and a chip fly
 * animation starts from the first chips item when move data was given. The close button waits 2
 * seconds, then opens again for the next queued batch or closes; closing starts the VIP
 * extra-reward check and runs the one-shot close callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Modules_Lobby {
 public class UIReward : UISingletonWindow<UIReward>
    {
        /// <summary>
        /// Static, so batches queued while the window is busy wait here; each complete animation
        /// event removes one.
        /// </summary>
        private static Queue<RewardDatas> _rewardsQueue = new Queue<RewardDatas>();
        private GameObject _rewardItemPrefab;
        private Transform _rewardParent;
        private SkeletonGraphic _rewardAnim;
        private Button _closeBtn;
        private List<RewardItem> _rewardItems = new List<RewardItem>();
        private Action _closeCallback;
        private float startShowTime = 0;
        /// <summary>
        /// Static: Show resets it, PlayItemAnim sets it when a chip move is scheduled, and Close
        /// passes it to the VIP check and then clears it.
        /// </summary>
        private static bool isPlayingMoveAnim = false;
        
        private UIChipsAnim _chipsAnim;

        private ChipsAnimData _moveChipsData;
        public override DummyWorld.WinType WinType => DummyWorld.WinType.ShowOverOthers;

        public override string Bundle => "Modules_Lobby/RewardModule/RewardPrefab/UIReward";
        protected override void OnStart()
        {
            base.OnStart();

            var content = transform.Find("content");
            _rewardAnim = content.Find("anim").GetComponent<SkeletonGraphic>();
            _rewardItemPrefab = content.Find("Item").gameObject;
            _rewardParent = content.Find("rewards");
            _closeBtn = transform.Find("closeBtn").GetComponent<Button>();
            
            _rewardAnim.AnimationState.Event += AnimEvent;
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
            
            _chipsAnim = new UIChipsAnim(content);
            _chipsAnim.Open();
        }

        public override void Open(object param)
        {
            // Passes the param through Show, so it is queued; a param that is not RewardDatas
            // becomes null and is dropped.
            Show(param as RewardDatas);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Moves the window last among its siblings so it draws above them.
            transform.SetAsLastSibling();
            _rewardParent.gameObject.SetActive(false);
            // Clearing the tracks and resetting the setup pose makes play1 start from its first
            // frame on every showing.
            _rewardAnim.AnimationState.ClearTracks();
            _rewardAnim.Skeleton.SetToSetupPose();
            _rewardAnim.AnimationState.SetAnimation(0, "play1", false);
            HotFixAudioPlayer.Play("CommonAudios/get_reward.ogg");
            // Start point for the 2 second close-button delay.
            startShowTime = Time.time;
        }

        public static void Show(RewardDatas reward, ChipsAnimData moveChipsData = null)
        {
            isPlayingMoveAnim = false;
            // Null or empty batches are dropped without opening the window.
            if (reward != null && reward.Count > 0)
            {
                _rewardsQueue.Enqueue(reward);
                // Opened only when closed; while it is open the batch waits in the queue until the
                // close button opens the window again.
                if (!UISingletonWindow<UIReward>.Instance.IsOpened)
                {
                    UISingletonWindow<UIReward>.Instance.Open();
                }
                // Each qualifying Show replaces the stored chip-move data, null included.
                UISingletonWindow<UIReward>.Instance._moveChipsData = moveChipsData;
            }
        }

        private void AnimEvent(TrackEntry trackEntry, Event e)
        {
            // Only the Spine event named complete leads to the rewards being displayed.
            if ("complete".Equals(e.Data.Name))
            {
                ShowRewards();
            }
        }

        private void ShowRewards()
        {
            // Takes exactly one batch per complete event.
            var rewardData = _rewardsQueue.Dequeue();
            if (rewardData.Count > 0)
            {
                _rewardParent.gameObject.SetActive(true);
                var rewardList = rewardData.rewardList;
                for (int i = 0; i < rewardList.Count; i++)
                {
                    RewardItem rewardItem = null;
                    // Items are reused by index, and new ones are made only past the current
                    // count; 2 existing items and 5 rewards create items 3 to 5.
                    if (i < _rewardItems.Count)
                    {
                        rewardItem = _rewardItems[i];
                    }
                    else
                    {
                        var newObj = Instantiate(_rewardItemPrefab);
                        rewardItem = new RewardItem(newObj.transform);
                        newObj.transform.SetParent(_rewardParent, false);
                        newObj.transform.localScale = Vector3.one;
                        newObj.transform.localPosition = Vector3.zero;
                        _rewardItems.Add(rewardItem);
                    }

                    rewardItem.Show(rewardList[i]);
                }

                // Hides items left over from a larger earlier batch; 5 items and 3 rewards hide
                // indexes 3 and 4.
                for (int i = rewardList.Count; i < _rewardItems.Count; i++)
                {
                    _rewardItems[i].Hide();
                }

                PlayItemAnim();
            }
        }

        private void PlayItemAnim()
        {
            var count = 0;
            var chipIndex = -1;
            for (int i = 0; i < _rewardItems.Count; i++)
            {
                if (_rewardItems[i].IsShow())
                {
                    // Staggered start: the nth shown item begins at 0.1 + 0.05n seconds, so the
                    // first three start at 0.1, 0.15 and 0.2.
                    var delay = 0.05f * count + 0.1f;
                    var animTime = 0.3f;
                    var animGroup = _rewardItems[i].gameObject.GetComponent<CanvasGroup>();
                    var rectTransform = _rewardItems[i].gameObject.GetComponent<RectTransform>();
                    animGroup.alpha = 0;
                    animGroup.DOFade(1, animTime).SetDelay(delay);
                    rectTransform.localScale = Vector3.one * 0.5f;
                    rectTransform.DOScale(Vector3.one, animTime).SetEase(Ease.OutBack)
                        .SetDelay(delay);
                    count++;
                }

                // The first item with the chips type gives the start point for the chip fly
                // animation.
                if (_rewardItems[i].RewardType == RewardItemType.chips && chipIndex < 0)
                {
                    chipIndex = i;
                }
            }
        
            // Needs both move data and a chips item; without either there is no fly animation and
            // isPlayingMoveAnim stays false.
            if (_moveChipsData != null && chipIndex >= 0)
            {
                isPlayingMoveAnim = true;
                var seq = DOTween.Sequence();
                // After 0.35 seconds the item's position is read inside the callback, so it is
                // taken mid scale-in.
                seq.AppendInterval(0.35f);
                seq.AppendCallback(() =>
                {
                    _moveChipsData.moveStartPos = _rewardItems[chipIndex].transform.position;
                    _chipsAnim.BindData(_moveChipsData);
                    _chipsAnim.PlayChipsMoveAnim();
                    // Used up once, so a later batch does not replay it unless Show supplies new
                    // data.
                    _moveChipsData = null;
                });
                seq.PlayForward();
            }
        }

        public void SetCloseCallback(Action callback)
        {
            _closeCallback = callback;
        }

        private void OnClickCloseBtn()
        {
            // Taps within 2 seconds of OnShow are ignored.
            if (Time.time - startShowTime < 2f) return;
            if (_rewardsQueue.Count > 0)
            {
                // While batches remain, opens again for the next one instead of closing.
                UISingletonWindow<UIReward>.Instance.Open();
            }
            else
            {
                Close();
            }
        }

        public override void Close()
        {
            base.Close();

            // Starts the VIP extra-reward check through a coroutine with a zero wait, telling it
            // whether a chip fly animation played during this showing.
            DummyWorld.CoroutineProxy.Start(CheckVipExtReward(0,isPlayingMoveAnim));
            isPlayingMoveAnim = false;
            // Invoked once and then cleared, so each SetCloseCallback covers a single close.
            _closeCallback?.Invoke();
            _closeCallback = null;
        }


        protected override void OnClose()
        {
            base.OnClose();
            
            
            // Closes the chip animation widget that OnStart opened.
            _chipsAnim.Close();
        }

        /// <summary>
        /// Waits the given time before asking VipInfo to check the VIP extra reward; Close passes 0
        /// rather than the 1.5 second default.
        /// </summary>
        private IEnumerator CheckVipExtReward(float time = 1.5f,bool moveChips = false)
        {
            yield return DummyWorld.Yielders.GetWaitForSeconds(time);
            VipInfo.CheckVipExtReward(moveChips);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops the item wrappers and any pending batches along with the window.
            _rewardItems.Clear();
            _rewardsQueue.Clear();
        }

        /// <summary>
        /// Wrapper for one instantiated reward item: its light animation, the shared item view, and
        /// the type last shown, which PlayItemAnim scans for chips.
        /// </summary>
        public class RewardItem
        {
            public Transform transform;
            public GameObject gameObject;
            private SkeletonGraphic _lightAnim;
            private RewardItemBase _itemBase;
            public RewardItemType RewardType;
            public RewardItem(Transform tr)
            {
                transform = tr;
                gameObject = tr.gameObject;
                _lightAnim = transform.Find("light").GetComponent<SkeletonGraphic>();
                _lightAnim.Initialize(false);
                var itemTransform = transform.Find("RewardItem");
                _itemBase = new RewardItemBase(itemTransform);
            }

            public void Show(RewardData reward)
            {
                if (gameObject == null) return;
                gameObject.SetActive(true);
                // RewardType keeps its value after Hide, because Hide does not reset it.
                RewardType = reward.rewardType;
                _itemBase.Show(reward);
                // Starts the play2 light on track 0 as a loop.
                _lightAnim.AnimationState.SetAnimation(0, "play2", true);
            }

            public bool IsShow()
            {
                return gameObject != null && gameObject.activeSelf;
            }

            public void Hide()
            {
                if (gameObject == null) return;
                gameObject.SetActive(false);
            }
        }

    }
}
