/*
 * VIP reward popup built like the general reward window, with batches in a static queue and one
 * batch displayed per showing. Show queues any non-null batch, records the user's current VIP
 * level, stores the chip-move data and opens the window if it is closed. The play4 animation's
 * complete event displays the next batch, and chip items are labelled with the recorded level. The
 * close button waits 1.5 seconds before it opens again or closes, and Close tells the VIP
 * extra-reward check whether move data is set.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby {
 public class UIVipReward : UISingletonWindow<UIVipReward>
    {
        /// <summary>
        /// Static, so batches wait here across showings; each complete animation event removes one.
        /// </summary>
        private static Queue<RewardDatas> _rewardsQueue = new Queue<RewardDatas>();
        private GameObject _rewardItemPrefab;
        private Transform _rewardParent;
        private SkeletonGraphic _rewardAnim;
        private Button _closeBtn;
        private List<RewardItem> _rewardItems = new List<RewardItem>();
        private Action _closeCallback;
        /// <summary>
        /// Taken from Global.user.vipLevel on each Show; a batch is labelled with the value from
        /// the latest Show, not from its own.
        /// </summary>
        private static int _lastVipLevel;
        private float startShowTime = 0;
        /// <summary>
        /// Static and kept after the fly animation plays, so it stays until the next Show replaces
        /// it; Close tests it.
        /// </summary>
        private static ChipsAnimData _moveChipsData;
        
        private UIChipsAnim _chipsAnim;
        public override string Bundle => "Modules_Lobby/VipModule/VipPrefab/UIVipReward";

        public override DummyWorld.WinType WinType => DummyWorld.WinType.ShowNextAfterClose;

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
            // Passes the param through Show; anything that is not RewardDatas becomes null and is
            // dropped.
            Show(param as RewardDatas);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Moves the window last among its siblings so it draws above them.
            transform.SetAsLastSibling();
            _rewardParent.gameObject.SetActive(false);
            // Clearing the tracks and resetting the pose makes play4 start from its first frame on
            // every showing.
            _rewardAnim.AnimationState.ClearTracks();
            _rewardAnim.Skeleton.SetToSetupPose();
            _rewardAnim.AnimationState.SetAnimation(0, "play4", false);
            HotFixAudioPlayer.Play("CommonAudios/get_reward.ogg");
            startShowTime = Time.time;
        }

        public static void Show(RewardDatas reward, ChipsAnimData moveChipsData = null)
        {
            // Only null is rejected; an empty batch is still queued and opens the window, but
            // ShowRewards displays nothing for it.
            if (reward == null) return;
            _lastVipLevel = Global.user.vipLevel;
            
            _rewardsQueue.Enqueue(reward);
            // Opened only when closed; otherwise the batch waits for the close button to open the
            // window again.
            if (!UISingletonWindow<UIVipReward>.Instance.IsOpened)
            {
                UISingletonWindow<UIVipReward>.Instance.Open();
            }

            // Replaced on every Show, null included.
            _moveChipsData = moveChipsData;
        }

        private void AnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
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
                    // Existing items are reused by index, and new ones are made from the template
                    // only past the current count.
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

                    // Every item gets the VIP level captured at the latest Show.
                    rewardItem.Show(rewardList[i], _lastVipLevel);
                }

                // Hides items left over from a larger earlier batch.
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
                    // third starts at 0.2.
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

                // The first item with the chips type gives the start point for the fly animation.
                if (_rewardItems[i].RewardType == RewardItemType.chips && chipIndex < 0)
                {
                    chipIndex = i;
                }
            }

            if (_moveChipsData != null && chipIndex >= 0)
            {
                var seq = DOTween.Sequence();
                // After 0.5 seconds the chips item's position is read inside the callback and used
                // as the start of the move.
                seq.AppendInterval(0.5f);
                seq.AppendCallback(() =>
                {
                    _moveChipsData.moveStartPos = _rewardItems[chipIndex].transform.position;
                    _chipsAnim.BindData(_moveChipsData);
                    _chipsAnim.PlayChipsMoveAnim();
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
            // Taps within 1.5 seconds of OnShow are ignored.
            if (Time.time - startShowTime < 1.5f) return;
            if (_rewardsQueue.Count > 0)
            {
                // While batches remain, opens again for the next one instead of closing.
                UISingletonWindow<UIVipReward>.Instance.Open();
            }
            else
            {
                Close();
            }
        }

        public override void Close()
        {
            base.Close();

            // The flag is true whenever move data is stored, even if no chips item was shown this
            // time.
            DummyWorld.CoroutineProxy.Start(CheckVipExtReward(0,_moveChipsData!=null));

            // Invoked once and then cleared, so each SetCloseCallback covers a single close.
            _closeCallback?.Invoke();
            _closeCallback = null;
        }

        /// <summary>
        /// Waits the given time before asking VipInfo to check the VIP extra reward; Close passes 0
        /// rather than the 1.5 second default.
        /// </summary>
        private System.Collections.IEnumerator CheckVipExtReward(float time = 1.5f,bool moveChips = false)
        {
            yield return DummyWorld.Yielders.GetWaitForSeconds(time);
            VipInfo.CheckVipExtReward(moveChips);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Closes the chip animation widget that OnStart opened.
            _chipsAnim.Close();
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops the item wrappers and any pending batches along with the window.
            _rewardItems.Clear();
            _rewardsQueue.Clear();
        }


        /// <summary>
        /// Wrapper for one reward item, extending the general one with a VIP level label.
        /// </summary>
        private class RewardItem
        {
            public Transform transform;
            public GameObject gameObject;
            private SkeletonGraphic _lightAnim;
            private RewardItemBase _itemBase;
            private Text _vipLevel;
            public RewardItemType RewardType;

            public RewardItem(Transform tr)
            {
                transform = tr;
                gameObject = tr.gameObject;
                _lightAnim = transform.Find("light").GetComponent<SkeletonGraphic>();
                _lightAnim.Initialize(false);
                var itemTransform = transform.Find("RewardItem");
                _itemBase = new RewardItemBase(itemTransform);
                _vipLevel = transform.Find("vipLevel").GetComponent<Text>();
            }

            public void Show(RewardData reward, int vipLevel)
            {
                if (gameObject == null) return;
                gameObject.SetActive(true);
                _itemBase.Show(reward);
                RewardType = reward.rewardType;
                // Only chip rewards carry the level label, so level 3 reads V3; other rewards get
                // an empty label.
                if (reward.rewardType == RewardItemType.chips)
                {
                    _vipLevel.text = "V" + vipLevel;
                }
                else
                {
                    _vipLevel.text = "";
                }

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
