/*
 * Rule window with two tabs: a play-description node and a scrolling list of rule entries. OnStart
 * finds the nodes, hooks each tab toggle to show its own panel and recolour its label, and starts
 * the list empty. Each OnShow rebuilds five localized rule entries, resizes and resets the list,
 * then selects the description tab. The list pulls items through OnGetItemByIndex, which keeps one
 * DummyTableRuleItem wrapper per pooled item and refills it with the entry for the requested
 * index.
 */
using System.Collections.Generic;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using Modules_Lobby;


namespace Modules_Dummy
{
    public class UIDummyTableRule : UISingletonWindow<UIDummyTableRule>
    {
        public override string Bundle
        {
            get { return "Modules_Dummy/DummyTable/UIDummyTableRule"; }
        }

        GameObject _oddNode;                //斗米玩法界面节点
        LoopListView2 _ruleListView;        //斗米规则滑动列表
        Toggle _oddToggle;                  //斗米玩法toggle切换按钮
        Text _oddToggleLabel;
        Toggle _ruleToggle;                 //斗米规则toggle切换按钮
        Text _ruleToggleLabel;

        private List<DummyTableRuleItemData> _config;

        Color _seleceColor = new Color32(255, 255, 255, 255);   // 选中颜色
        Color _normalColor = new Color32(176, 168, 204, 255);   // 未选中颜色

        protected override void OnStart()
        {
            base.OnStart();

            _oddNode = transform.Find("bg/odd_node").gameObject;
            _ruleListView = transform.Find("bg/rule_node").GetComponent<LoopListView2>();
            _oddToggle = transform.Find("bg/top_tab_group/odd_tab_btn").GetComponent<Toggle>();
            _oddToggleLabel = _oddToggle.transform.Find("Label").GetComponent<Text>();
            _ruleToggle = transform.Find("bg/top_tab_group/rule_tab_btn").GetComponent<Toggle>();
            _ruleToggleLabel = _ruleToggle.transform.Find("Label").GetComponent<Text>();

            _oddToggle.onValueChanged.AddListener(OnOddTabChanged);
            _ruleToggle.onValueChanged.AddListener(OnRuleTabChanged);

            // The list starts with zero items; CreateRuleList sets the real count.
            _ruleListView.InitListView(0, OnGetItemByIndex);
        }

        protected override void OnShow()
        {
            base.OnShow();
            CreateRuleList();
            // Toggle.isOn fires OnOddTabChanged only when the value changes, so reopening with
            // this tab already on leaves panel visibility as it was.
            _oddToggle.isOn = true;
        }

        private void OnOddTabChanged(bool isOn)
        {
            _oddNode.SetActive(isOn);
            _ruleListView.gameObject.SetActive(!isOn);
            _oddToggleLabel.color = isOn ? _seleceColor : _normalColor;
        }

        private void OnRuleTabChanged(bool isOn)
        {
            _oddNode.SetActive(!isOn);
            _ruleListView.gameObject.SetActive(isOn);
            _ruleToggleLabel.color = isOn ? _seleceColor : _normalColor;
        }
        
        #region  规则界面

        /// <summary>
        /// 生成斗米规则item
        /// </summary>
        /// <returns></returns>
        private void CreateRuleList()
        {
            _config = new List<DummyTableRuleItemData>();
            // Keys are numbered from 1: i = 0 reads Dummy.tableRuleTitle1 and
            // Dummy.tableRuleContent1, and i = 4 reads the keys ending in 5.
            for (int i = 0; i < 5; i++)
            {
                _config.Add(new DummyTableRuleItemData
                {
                    title = DummyWorld.Language.GetText("Dummy.tableRuleTitle" + (i + 1)),
                    content = DummyWorld.Language.GetText("Dummy.tableRuleContent" + (i + 1))
                });
            }
            _ruleListView.SetListItemCount(_config.Count);
            _ruleListView.ResetListView();
            // Positions the list at the last index, 4, with an offset of 0.
            _ruleListView.MovePanelToItemIndex(_config.Count - 1, 0);
        }

        /// <summary>
        /// 创建每个item添加事件
        /// </summary>
        /// <param name="listView">在哪个slider上生成</param>
        /// <param name="index">创建item的下标</param>
        /// <returns></returns>
        LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            // Indexes outside the config return null instead of an item.
            if (index < 0 || index >= _config.Count)
            {
                return null;
            }

            DummyTableRuleItemData itemData = _config[index];
            if (itemData == null)
            {
                return null;
            }

            LoopListViewItem2 item = null;//加载预设
            // Items come from a pool, so the returned item may already carry a wrapper made for an
            // earlier index.
            item = listView.NewListViewItem("DummyTableRuleItem"); //对应预设

            // The wrapper is built once per item and kept with it, so its click listener and
            // expand state stay in step with the RectTransform height.
            if (item.IsInitHandlerCalled == false)
            {
                item.IsInitHandlerCalled = true;
                item.UserObjectData = new DummyTableRuleItem(item.transform);    // 脚本类
            }
            var itemScripts = (DummyTableRuleItem)item.UserObjectData;

            // The data is refilled every time, because a reused item may have shown another entry.
            itemScripts.UpdateSetDataToItem(itemData, index);
            return item;
        }

        #endregion
    }
}
