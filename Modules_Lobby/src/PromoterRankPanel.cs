/*
 * Shows the promoter invite ranking for this week or last week in a recycled scroll list, with the
 * player's own invite count and rank above it. OnStart looks up the child nodes and wires the
 * buttons once. Each OnShow and each week switch start the loading animation and request rank data
 * for _currType from the PromoterCenterInfo singleton. RequestRankSucce then fills the labels and
 * resets the list count, so rows are built through OnGetRankItemByIndex. A rule bubble stays up
 * for three seconds through a coroutine whose handle is kept, so StopBubbleAnim can cut it short
 * on a new click, an outside click, close or destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DummyWorld;
using DG.Tweening;
using SuperScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterRankPanel : UIPanel
    {
        /// <summary>
        /// Not reset in OnShow, so the panel reopens on whichever week was last selected.
        /// </summary>
        private PromoterRankType _currType = PromoterRankType.thisWeek;

        private LoopListView2 _scrollList;
        /// <summary>
        /// Replaced wholesale by the list in each response. The row builder reads it, so it must
        /// hold the entries for the count last passed to the list.
        /// </summary>
        private List<PromoterRankItemData> _rankDataList;

        private Button _bubbleRuleBtn;
        private Button _switchBtn;
        private Button _ruleBtn;

        private GameObject _bubble;
        private GameObject _notDataNode;

        /// <summary>
        /// Handle of the running bubble coroutine, or null when none runs; StopBubbleAnim clears
        /// it.
        /// </summary>
        private Coroutine _bubbleHanle;

        private Slider _switchSlider;
        private Text _myInviteVauleLabel;
        private Text _myRankVauleLabel;
        private Text _rankTypeLabel;

        private MiniLoading _miniLoading;

        private Transform _inivteTitleNode;

        public PromoterRankPanel(GameObject go, Transform parent) : base(go, parent)
        {

        }

        protected override void OnStart()
        {
            base.OnStart();

            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));

            _bubbleRuleBtn = transform.Find("bubble_rule_btn").GetComponent<Button>();
            _ruleBtn = transform.Find("rule_btn").GetComponent<Button>();
            _bubble = _bubbleRuleBtn.transform.Find("bubble").gameObject;

            _notDataNode = transform.Find("not_date_node").gameObject;


            _switchSlider = transform.Find("switch_slide").GetComponent<Slider>();
            _switchBtn = transform.Find("switch_btn").GetComponent<Button>();
            _myInviteVauleLabel = transform.Find("my_invite_vaule_label").GetComponent<Text>();
            _myRankVauleLabel = transform.Find("my_rank_vaule_label").GetComponent<Text>();
            _rankTypeLabel = transform.Find("rank_type_label").GetComponent<Text>();

            _rankDataList = new List<PromoterRankItemData>();
            _scrollList = transform.Find("rank_list").GetComponent<LoopListView2>();
            // The list starts with zero rows; the real count is set only when rank data arrives.
            _scrollList.InitListView(0, OnGetRankItemByIndex);

            _bubbleRuleBtn.onClick.AddListener(OnBubbleRuleClick);
            _ruleBtn.onClick.AddListener(OnRuleClick);
            _switchBtn.onClick.AddListener(OnSwitchWeekClick);

        }

        protected override void OnShow()
        {
            base.OnShow();


            UpdateSwitchBtnStatus();

            if (_miniLoading != null)
                _miniLoading.PlayLoadingAnim();

            Singleton<PromoterCenterInfo>.Instance.GetRankData(_currType, RequestRankSucce);
        }

        private void RequestRankSucce(PromoterRankData agr, bool isCache)
        {
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();

            _rankDataList = agr.list;


            _myInviteVauleLabel.text = StringUtils.ToString(agr.myInviteeCount);
            // A rank from 1 to 100 shows the number, above 100 shows "100+", and 0 or less shows
            // the localised not-on-list text; for example myNum 57 gives "57" and 150 gives
            // "100+".
            _myRankVauleLabel.text = (agr.myNum > 0) ? (agr.myNum > 100) ? "100+" : StringUtils.ToString(agr.myNum) : Language.GetText("RankList.notOnRankList");

            _notDataNode.SetActive(_rankDataList.Count <= 0);
            // Dropping the count to zero before setting the real count makes the list discard the
            // rows it shows. Rows from the previous request are then built again from the new data
            // instead of being kept.
            _scrollList.SetListItemCount(0, false);
            _scrollList.SetListItemCount(_rankDataList.Count, false);
        }


        private LoopListViewItem2 OnGetRankItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= _rankDataList.Count)
            {
                return null;
            }

            LoopListViewItem2 item = null;

            if (index < 0 || index >= _rankDataList.Count)
            {
                return null;
            }

            var itemData = _rankDataList[index];
            if (itemData == null)
            {
                return null;
            }

            // Each row gets a new PromoterRankItem wrapper around the list's item transform, and
            // BindData fills it from this entry.
            item = listView.NewListViewItem("PromoterRankItem");
            var item1 = new PromoterRankItem(item.transform);
            item1.BindData(itemData);


            return item;
        }



        private void OnBubbleRuleClick()
        {
            // Stopping first keeps repeated clicks from stacking coroutines, so each click
            // restarts the full three-second display.
            StopBubbleAnim();
            _bubbleHanle = CoroutineProxy.Start(ShowBubbleAnim());
        }

        private void OnRuleClick()
        {
            UISingletonWindow<UITaskRule>.Instance.Open(Language.GetText("Promoter.rankRuleInfo"));
        }


        private void OnSwitchWeekClick()
        {
            // Toggles between the two weeks and requests the newly selected one; its response
            // replaces the current rows.
            _currType = (_currType == PromoterRankType.thisWeek) ? PromoterRankType.lastWeek : PromoterRankType.thisWeek;
            UpdateSwitchBtnStatus();

            if (_miniLoading != null)
                _miniLoading.PlayLoadingAnim();

            Singleton<PromoterCenterInfo>.Instance.GetRankData(_currType, RequestRankSucce);

        }
        private void UpdateSwitchBtnStatus()
        {
            // Slider value 1 marks this week and 0 marks last week, matching the label chosen
            // below.
            _switchSlider.value = (_currType == PromoterRankType.thisWeek) ? 1 : 0;
            _rankTypeLabel.text = _currType == PromoterRankType.thisWeek ? Language.GetText("Promoter.thisRank") : Language.GetText("Promoter.lastRank");
        }
        private IEnumerator ShowBubbleAnim()
        {
            // Registers StopBubbleAnim as the global click action, so tapping anywhere hides the
            // bubble early.
            UIGlobalClick.Show(StopBubbleAnim);
            _bubble.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
            yield return new WaitForSeconds(3.0f);
            _bubble.GetComponent<CanvasGroup>().DOFade(0, 0.2f);

            // Closes the global click catcher after the bubble has faded out on its own.
            UISingletonWindow<UIGlobalClick>.Instance.Close();
        }

        private void StopBubbleAnim()
        {
            if (_bubble != null && _bubble.transform != null)
            {
                _bubble.transform.DOKill();
                // Alpha is set to zero directly, so the bubble disappears at once rather than
                // fading.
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

            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();


            // Stops the bubble coroutine so it does not keep running after the panel closes.
            StopBubbleAnim();

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();


            StopBubbleAnim();

        }
    }
}
