/*
 * A panel that lists the promoter's profit tasks in a LoopListView2 scroll view and shows a total
 * reward row above the list. Each OnShow starts the mini loading animation and requests task data.
 * RuquestProfitTaskSucce stores the list, toggles the title, resets the list count so rows are
 * rebuilt, and redraws the reward row. The scroll view calls OnGetProfitTaskItemByIndex for each
 * row it needs, and that method wraps the row in a new PromoterProfitTaskItem and binds one entry.
 * A row's info button raises an event carrying the task id and whether the task is finished. The
 * rule bubble uses the same three second coroutine and shared StopBubbleAnim teardown as the
 * profit panel.
 */
using System.Collections;
using System.Collections.Generic;
using DummyWorld;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
namespace Modules_Lobby
{

    /// <summary>
    /// Payload of the EvtCheckProfitTaskInfo event; status is true when the task's person count is
    /// above zero.
    /// </summary>
    public class PromoterProfitTaskCheckDetailData
    {
        public bool status;
        public int taskId;
    }

    /// <summary>
    /// Wraps one list row: it looks up the row's children by path and binds a single task entry to
    /// them.
    /// </summary>
    public class PromoterProfitTaskItem
    {
        private Transform _itemTransform;

        private Button _taskInfoBtn;

        private Text _taskNameLabel;
        private Text _taskStatusLabel;
        private Text _taskCountLabel;

        private PromoterProfitTaskItemData _itemData;

        private GameObject _rewardItemPrefab;

        private Transform _rewardNode;  //奖励节点

        public Transform transform
        {
            get
            {
                return _itemTransform;
            }
            set { _itemTransform = value; }
        }

        public GameObject gameObject => transform.gameObject;

        /// <summary>
        /// RemoveAllListeners runs before AddListener, so a row object that gets a new wrapper
        /// fires only this wrapper's click handler and not older ones.
        /// </summary>
        public PromoterProfitTaskItem(Transform tr)
        {
            _itemTransform = tr;
            _taskInfoBtn = transform.Find("task_info_btn").GetComponent<Button>();
            _taskNameLabel = transform.Find("task_name_label").GetComponent<Text>();
            _taskStatusLabel = transform.Find("task_status_label").GetComponent<Text>();
            _taskCountLabel = transform.Find("task_count_label").GetComponent<Text>();

            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;

            _rewardNode = transform.Find("reward_node");

            _taskInfoBtn.onClick.RemoveAllListeners();
            _taskInfoBtn.onClick.AddListener(OnTaskInfoClick);
        }

        public void BindData(PromoterProfitTaskItemData agr)
        {
            _itemData = agr;

            _taskNameLabel.text = agr.name;
            _taskCountLabel.text = StringUtils.ToString(agr.person, "");
            // Any person count above zero counts as finished; 0 or less shows the unfinished text.
            // For example, person 3 shows the finished text.
            _taskStatusLabel.text = agr.person > 0 ? Language.GetText("Promoter.finishTask", true) : Language.GetText("Promoter.unfinishTask", true);

            var rewardDatas = agr.GetRewardDatas();
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(rewardDatas, _rewardNode, _rewardItemPrefab, false);
        }

        private void OnTaskInfoClick()
        {
            // Guards clicks that arrive before BindData has run.
            if (_itemData == null)
                return;

            PromoterProfitTaskCheckDetailData agr = new PromoterProfitTaskCheckDetailData();
            agr.status = _itemData.person > 0 ;
            agr.taskId = _itemData.id;
            EventCenter.Invoke("LobbyEventNames.EvtCheckProfitTaskInfo", agr);

        }

    }

    public class PromoterProfitTaskPanel : UIPanel
    {
        private LoopListView2 _scrollList;

        private GameObject _bubble;

        private GameObject _topTotleNode;   //顶部标题节点

        private GameObject _rewardItemPrefab;
        private Coroutine _bubbleHanle;

        private Button _inviteBtn;
        private Button _ruleBtn;

        private Transform _rewardNode;

        /// <summary>
        /// Starts as an empty list so the item callback can read Count before the first response
        /// arrives.
        /// </summary>
        private List<PromoterProfitTaskItemData> _profitTaskDataList = new List<PromoterProfitTaskItemData>();

        private MiniLoading  _miniLoading;

        public PromoterProfitTaskPanel(GameObject go, Transform parent) : base(go, parent){ }

        protected override void OnStart()
        {
            base.OnStart();

            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));

            _inviteBtn = transform.Find("invite_btn").GetComponent<Button>();
            _ruleBtn = transform.Find("rule_btn").GetComponent<Button>();

            _bubble = _ruleBtn.transform.Find("bubble").gameObject;

            _topTotleNode = transform.Find("title_node").gameObject;

            _rewardNode = transform.Find("reward_node");

            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;

            _scrollList = transform.Find("task_list").GetComponent<LoopListView2>();
            // The list starts with zero rows; rows appear only after the task data arrives.
            _scrollList.InitListView(0, OnGetProfitTaskItemByIndex);

            _inviteBtn.onClick.AddListener(OnInviteClick);
            _ruleBtn.onClick.AddListener(OnRuleClick);
        }

        protected override void OnShow()
        {
            base.OnShow();
            _miniLoading?.PlayLoadingAnim();
            Singleton<PromoterCenterInfo>.Instance.GetProfitTaskData(RuquestProfitTaskSucce);

        }

        private void RuquestProfitTaskSucce(PromoterProfitTaskData agr)
        {
            _miniLoading?.StopLoadingAnim();

            _profitTaskDataList = agr.list;
            // The title is shown only when at least one task exists.
            _topTotleNode.SetActive(_profitTaskDataList.Count > 0);

            // Dropping the count to zero first makes the list discard its current rows, so rows
            // are rebuilt from the new list even when the count is unchanged.
            _scrollList.SetListItemCount(0, false);
            _scrollList.SetListItemCount(_profitTaskDataList.Count, false);

            // Children are cleared before the null check, so a response without rewards leaves the
            // row empty instead of showing the previous rewards.
            _rewardNode.gameObject.RemoveAllChildren();
            var rewardDatas = agr.GetRewardDatas();
            if (rewardDatas == null)
                return;

            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(rewardDatas, _rewardNode, _rewardItemPrefab, true);

        }

        /// <summary>
        /// Returns null for an index outside the list or for a null entry. Otherwise it takes a row
        /// from the "PromoterProfitTaskItem" template and builds a new wrapper around it on each
        /// call.
        /// </summary>
        private LoopListViewItem2 OnGetProfitTaskItemByIndex(LoopListView2 listView, int index)
        {   
            if (index < 0 || index >= _profitTaskDataList.Count)
            {
                return null;
            }

            LoopListViewItem2 item = null;

            if (index < 0 || index >= _profitTaskDataList.Count)
            {
                return null;
            }

            PromoterProfitTaskItemData itemData = _profitTaskDataList[index];
            if (itemData == null)
            {
                return null;
            }

            item = listView.NewListViewItem("PromoterProfitTaskItem");

            PromoterProfitTaskItem itemScript = new PromoterProfitTaskItem(item.transform);
            itemScript.BindData(itemData);

            return item;
        }
        private void OnInviteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EvtOpenPromoterInviteView", null);
        }

        private void OnRuleClick()
        {
            StopBubbleAnim();
            _bubbleHanle = CoroutineProxy.Start(ShowBubbleAnim());
        }

        /// <summary>
        /// Registers StopBubbleAnim for taps elsewhere, then fades in over 0.2 s, holds for 3 s,
        /// fades out over 0.2 s and closes the global click layer.
        /// </summary>
        private IEnumerator ShowBubbleAnim()
        {
            UIGlobalClick.Show(StopBubbleAnim);

            _bubble.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);

            yield return new WaitForSeconds(3.0f);

            _bubble.GetComponent<CanvasGroup>().DOFade(0f, 0.2f);

            UIGlobalClick.Instance.Close();
        }

        /// <summary>
        /// Both steps are guarded, so it can run from the click, close and destroy paths even when
        /// no bubble is showing.
        /// </summary>
        private void StopBubbleAnim()
        {
            if (_bubble != null && _bubble.transform != null)
            {
                _bubble.transform.DOKill();
                _bubble.GetComponent<CanvasGroup>().alpha = 0;
            }

            if (_bubbleHanle != null)
            {
                CoroutineProxy.Stop(_bubbleHanle);
                _bubbleHanle = null;
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            _miniLoading?.StopLoadingAnim();

            StopBubbleAnim();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopBubbleAnim();
            _miniLoading?.StopLoadingAnim();
        }

    }
}
