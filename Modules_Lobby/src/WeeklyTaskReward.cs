/*
 * Drives one weekly chest view: its activation label, a Spine animation and a reward-detail popup.
 * BindData stores the chest data, then picks the animation from a tier prefix keyed by animId and
 * an action suffix keyed by status, and fills pooled reward item views. A status of 2 means the
 * chest can be claimed: a click sends a reward request, and the response plays the open animation
 * and shows the rewards. On any other status, a finger-down scales the detail popup in, holds it
 * for a second, then scales it out.
 */
using DG.Tweening;
using DummyWorld;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class WeeklyTaskReward
    {
        private LongPressButton _packBtn;
        private Text _activationLabel;
        private SkeletonGraphic _rewardAnim;
        private Transform _rewardDetailNode;
        private Transform _rewardItemPfefab;
        private TaskPackItemData _packData;
        /// <summary>
        /// Non-null while the popup sequence runs, which blocks a second popup.
        /// </summary>
        private Sequence _showSeq = null;

        /// <summary>
        /// Tier prefix by animId, joined with the action suffix by status. For example, animId 1
        /// with status 2 plays "Golden_jump", looped.
        /// </summary>
        private Dictionary<int, string> _packAnimNameList = new Dictionary<int, string> { { 0, "Silver" }, { 1, "Golden" }, { 2, "Diamond" }, { 3, "Fly" } };
        private Dictionary<int, string> _packAnimActionList = new Dictionary<int, string> { { 0, "_open" }, { 1, "_stay" }, { 2, "_jump" }, { 3, "_open_loop" } };

        private List<RewardItemBase> _rewardItems = new List<RewardItemBase>();

        private Transform _rewardTransform;
        public Transform transform
        {
            get
            {
                return _rewardTransform;
            }
            set
            {
                _rewardTransform = value;
            }
        }

        public GameObject gameObject => transform.gameObject;

        public WeeklyTaskReward(Transform t)
        {
            _rewardTransform = t;

            _activationLabel = transform.Find("degree_label").GetComponent<Text>();
            _rewardAnim = transform.Find("reward_anim").GetComponent<SkeletonGraphic>();
            _packBtn = transform.GetComponent<LongPressButton>();
            _rewardDetailNode = transform.Find("RewardDetail");
            _rewardItemPfefab = _rewardDetailNode.Find("RewardItem");
            // The hidden template is cloned for extra reward items under the same detail node.
            _rewardItemPfefab.gameObject.SetActive(false);

            // Existing click listeners are removed first, so wrapping the same transform again
            // does not add a second click handler.
            _packBtn.onClick.RemoveAllListeners();
            _packBtn.onClick.AddListener(OnPackClick);

            _packBtn.OnFingerDown.AddListener(OnFingerDown);
        }

        public void BindData(TaskPackItemData agr,bool isPlayAudio=false)
        {
            _packData = agr;
            _activationLabel.text = StringUtils.ToString(_packData.activation);
            _rewardAnim.gameObject.SetActive(true);
            UpdatePackAnimStatus(isPlayAudio);
            UpdateRewardDetail();
        }

        /// <summary>
        /// 更新宝箱动画状态
        /// </summary>
        private void UpdatePackAnimStatus(bool isPlayAudio)
        {
            // An unknown status or animId (outside 0 to 3) leaves the current animation as it is.
            if (!_packAnimActionList.ContainsKey(_packData.status) || !_packAnimNameList.ContainsKey(_packData.animId))
            {
                return;
            }
            // Going from an "open" animation to the stay status resets the skeleton, so the stay
            // loop does not start from the opened pose.
            if (_rewardAnim.AnimationState.GetCurrent(0).Animation.Name.IndexOf("open") > -1 && _packData.status == 1)
            {
                _rewardAnim.Skeleton.SetToSetupPose();
            }
            var playName = _packAnimNameList[_packData.animId] + _packAnimActionList[_packData.status];

            _rewardAnim.AnimationState.ClearTracks();
            CDebug.Log(DebugType.View, "[WeeklyTaskReward UpdatePackAnimStatus] playName = {0} _packData.animId = {1}", playName, _packData.animId);
            // Only the claimable status loops its animation.
            _rewardAnim.AnimationState.SetAnimation(0, playName, _packData.status == 2);

            // The unlock sound plays only for a claimable chest and only when the caller asks for
            // it.
            if (_packData.status==2 && isPlayAudio)
            {
                HotFixAudioPlayer.Play("CommonAudios/task_week_pack_unlock.ogg");
            }
        }

        private void UpdateRewardDetail()
        {
            // Item views are reused by position. For example, 3 rewards with 5 pooled views show 3
            // and hide the other 2.
            List<RewardData> rewardList = _packData.GetRewardDatas().rewardList;
            for (var i = 0; i < rewardList.Count; ++i)
            {
                RewardItemBase item;
                if (i < _rewardItems.Count)
                {
                    item = _rewardItems[i];
                }
                else
                {
                    var go = Object.Instantiate(_rewardItemPfefab, _rewardDetailNode);
                    item = new RewardItemBase(go);
                    _rewardItems.Add(item);
                }
                item.Show(rewardList[i]);
            }

            for (var i = rewardList.Count; i < _rewardItems.Count; ++i)
            {
                _rewardItems[i].Hide();
            }
        }

        /// <summary>
        /// 宝箱点击领取
        /// </summary>
        private void OnPackClick()
        {
            if (_packData.status == 2) //可领取
            {
                Singleton<TaskInfo>.Instance.RequestTaskReward(TaskType.NormalTaskPack, _packData.id, RequestTaskRewardSuccess);
            }
        }

        private void OnFingerDown()
        {
            // The popup appears only when the chest is not claimable; claimable chests respond to
            // clicks instead.
            if (_packData.status != 2)
            {
                if (_showSeq != null) { return; }
                _rewardDetailNode.gameObject.SetActive(true);
                _rewardDetailNode.localScale = Vector3.zero;
                _showSeq = DOTween.Sequence();
                _showSeq.Append(_rewardDetailNode.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
                _showSeq.AppendInterval(1);
                _showSeq.Append(_rewardDetailNode.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
                // Clearing the field after 0.2 + 1 + 0.2 = 1.4 s allows the next press to pop up
                // the detail again.
                _showSeq.AppendCallback(() => { _showSeq = null; });
                _showSeq.PlayForward();
            }
        }

        private void RequestTaskRewardSuccess(TaskRewardData agr)
        {
            // A response for a different chest id is ignored.
            if (_packData.id != agr.id)
            {
                return;
            }
            _packData.status = agr.status;
            // The open action (suffix 0) plays whatever the new status is; it loops only if the
            // returned status is still 2.
            var packAnimName = _packAnimNameList[_packData.animId] + _packAnimActionList[0];
            _rewardAnim.AnimationState.SetAnimation(0, packAnimName, _packData.status == 2);
            UIReward.Show(agr.GetRewardDatas());
        }
    }
}
