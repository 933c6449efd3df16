/*
 * Drives one of the milestone chests on the sign-in progress bar. Its state is one of three: idle,
 * claimable or claimed, and each state has its own Spine animation, tint, tick and toggle. The
 * owning panel calls SetChestStyle and SetClickCallback once, then BindData on every refresh, then
 * SetItemCanGet or SetItemHasGot. A tap on a claimable chest plays the opening animation and then
 * hands control to the callback. Pressing a chest that can't be claimed briefly pops up its reward
 * preview instead. ContinueSignReward is the per-milestone config: the total login days needed and
 * a reward string.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace Modules_Lobby
{   
    public class SignInExtraItem
    {
        /// <summary>
        /// Exposed so the owner can read the chest's local position, for example when placing the
        /// progress bar fill.
        /// </summary>
        public Transform transform;
        public GameObject gameObject;
        public bool CanGet { get { return _canGet; }}
        /// <summary>
        /// Pool of preview entries, reused across refreshes. Entries beyond the current reward
        /// count are hidden, not destroyed.
        /// </summary>
        private List<RewardItemBase> _rewardItems = new List<RewardItemBase>();
        private Spine.Unity.SkeletonGraphic _chest;
        /// <summary>
        /// _rewardItemPfefab is an inactive template inside _rewardDetailNode. Clones of it become
        /// the preview entries.
        /// </summary>
        private Transform _tick, _rewardDetailNode, _rewardItemPfefab;
        private Toggle _toggle;
        private Text _dayText;
        private bool _canGet = false;
        private DummyWorld.LongPressButton _btn;
        private Action _clickCallback;
        private SignInExtraChestStyle _chestStyle;
        private RewardDatas _rewardData;
        
        /// <summary>
        /// The running preview tween. It is non-null only while the popup is on screen, and it
        /// blocks a second popup.
        /// </summary>
        private Sequence _showSeq;
        
        public SignInExtraItem(Transform t)
        {
            transform = t;
            gameObject = transform.gameObject;
            BindUI();
        }

        public void SetChestStyle(SignInExtraChestStyle style)
        {
            _chestStyle = style;
        }

        private void BindUI()
        {
            // The Chest node must carry both the Spine graphic and the long-press button. Clicks
            // and finger-downs are routed separately.
            _chest = transform.Find("Chest").GetComponent<Spine.Unity.SkeletonGraphic>();
            _btn = transform.Find("Chest").GetComponent<DummyWorld.LongPressButton>();
            _btn.onClick.AddListener(OnChestBtnClick);
            _btn.OnFingerDown.AddListener(OnFingerDown);
            _tick = transform.Find("Tick");
            _toggle = transform.Find("Toggle").GetComponent<Toggle>();
            _dayText = transform.Find("Toggle/Label").GetComponent<Text>();
            _rewardDetailNode = transform.Find("RewardDetail");
            _rewardItemPfefab = _rewardDetailNode.Find("RewardItem");
            // The template is hidden so that only instantiated copies show in the preview.
            _rewardItemPfefab.gameObject.SetActive(false);
        }


        /// <summary>
        /// The style must already be set, because Reset picks its animation name from _chestStyle.
        /// </summary>
        public void BindData(ContinueSignReward data)
        {
            Reset();
            _dayText.text = data.dayIndex.ToString();
            // The reward string is parsed only on the first bind. Later binds keep the rewards
            // parsed the first time and only update the day label and state.
            if (_rewardData == null)
                _rewardData = new RewardDatas(data.reward);

            UpdateRewardDetail();
        }

        /// <summary>
        /// Grows the pool on demand. For example, with 2 pooled entries and 3 rewards, entries 0
        /// and 1 are reused and one clone is added. With 3 pooled and 1 reward, entries 1 and 2 are
        /// hidden.
        /// </summary>
        private void UpdateRewardDetail()
        {
            List<RewardData> rewardList = _rewardData.rewardList;
            for (int i = 0; i < rewardList.Count; i++)
            {
                RewardItemBase rewardItem;
                if (i < _rewardItems.Count)
                {
                    rewardItem = _rewardItems[i];
                }
                else
                {
                    Transform rewardItemTransform = UnityEngine.Object.Instantiate(_rewardItemPfefab, _rewardDetailNode);
                    rewardItem = new RewardItemBase(rewardItemTransform);
                    _rewardItems.Add(rewardItem);
                }

                rewardItem.Show(rewardList[i]);
            }

            for (int i = rewardList.Count; i < _rewardItems.Count; i++)
            {
                _rewardItems[i].Hide();
            }
        }

        public void SetClickCallback(Action callback)
        {
            _clickCallback = callback;
        }

        /// <summary>
        /// Runs on press, not release. The preview shows only while the chest can't be claimed, so
        /// a claimable chest opens on click without a popup.
        /// </summary>
        private void OnFingerDown()
        {
            if (!_canGet)
            {
                if (_showSeq != null)
                    return;
                _rewardDetailNode.gameObject.SetActive(true);
                _rewardDetailNode.localScale = Vector3.zero;
                // The popup scales in over 0.2s, holds for 1s, then scales out over 0.2s, about
                // 1.4s in all. The final callback clears _showSeq so the next press can play it
                // again.
                _showSeq = DOTween.Sequence();
                _showSeq.Append(_rewardDetailNode.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
                _showSeq.AppendInterval(1f);
                _showSeq.Append(_rewardDetailNode.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
                _showSeq.AppendCallback(()=>{
                    _showSeq = null;
                });
                _showSeq.PlayForward();
            }
        }

        private void OnChestBtnClick()
        {
            // The claim flow starts only while the chest is claimable. It runs as a coroutine on
            // the proxy, so it doesn't depend on this plain class being a MonoBehaviour.
            if (_canGet)
                DummyWorld.CoroutineProxy.Start(ClickChest());
        }

        /// <summary>
        /// Plays the one-shot open animation and waits 1s so it can be seen before the callback
        /// asks the server for the reward.
        /// </summary>
        private System.Collections.IEnumerator ClickChest()
        {
            string animName = _chestStyle == SignInExtraChestStyle.Green ? "open_green" : "open_red";
            _chest.AnimationState.SetAnimation(0, animName, false);
            yield return DummyWorld.Yielders.GetWaitForSeconds(1f);
            _clickCallback?.Invoke();
        }

        public void SetItemHasGot()
        {
            _canGet = false;
            // The grey tint dims a claimed chest. The looping opened animation and the tick mark
            // it as done.
            _chest.color = new Color32(89, 84, 84, 255);
            _tick.gameObject.SetActive(true);
            _toggle.isOn = true;
            string animName = _chestStyle == SignInExtraChestStyle.Green ? "open_green2" : "open_red2";
            _chest.AnimationState.SetAnimation(0, animName, true);
        }

        public void SetItemCanGet()
        {
            // Full white tint and a looping jump animation invite a tap.
            _canGet = true;
            _chest.color = new Color32(255, 255, 255, 255);
            _tick.gameObject.SetActive(false);
            _toggle.isOn = false;
            string animName = _chestStyle == SignInExtraChestStyle.Green ? "jump_green" : "jump_red";
            _chest.AnimationState.SetAnimation(0, animName, true);
        }

        /// <summary>
        /// Idle baseline used before each rebind. It can't be claimed and loops the stay animation.
        /// </summary>
        private void Reset()
        {
            _canGet = false;
            _chest.color = new Color32(255, 255, 255, 255);
            _tick.gameObject.SetActive(false);
            _toggle.isOn = false;
            string animName = _chestStyle == SignInExtraChestStyle.Green ? "stay_green" : "stay_red";
            _chest.AnimationState.SetAnimation(0, animName, true);
        }
    }
    public class ContinueSignReward
    {
        public int dayIndex;
        public string reward;
    }
}
