/*
 * Shows the donation rule window from the current trade config: a table of chip limits per VIP
 * level, and text blocks for the unlock conditions and the limit. OnStart resolves the children
 * under "content" and wires the close button. Each time the window opens, OnShow reads
 * DonateInfo.GetTradeConfig and fills the text and the table. Table rows are pooled in _itemList:
 * they are cloned from a template as needed, reused on later opens, and hidden rather than
 * destroyed when not needed. OnShowComplete scrolls back to the top once the show has finished.
 */
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 捐赠筹码规则
    /// </summary>
    public class UIDonateRule : UISingletonWindow<UIDonateRule>
    {
        public override string Bundle => "Modules_Lobby/DonateModule/DonatePrefab/UIDonateRule";
        public override WinType WinType => WinType.UIWindow;

        private Text _unlockDesc;   // 解锁条件说明
        private Text _limitDesc;    // 规则说明
        private GameObject _ruleItemPrefab; // 规则ITEM PREFAB
        private Transform _ruleItemParent;  // 规则ITEM PARENT
        private ScrollRect _scrollRect;
        private Button _closeBtn;

        protected override void OnStart()
        {
            base.OnStart();
            Transform content = transform.Find("content");
            _unlockDesc = content.Find("rule/Viewport/Content/unlockDesc").GetComponent<Text>();
            _limitDesc = content.Find("rule/Viewport/Content/limitDesc").GetComponent<Text>();
            _ruleItemPrefab = content.Find("RuleItem").gameObject;
            _ruleItemParent = content.Find("rule/Viewport/Content/chipsRule");
            _scrollRect = content.Find("rule").GetComponent<ScrollRect>();
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            // A normalized vertical position of 1 is the top of a ScrollRect, so each open starts
            // at the first rule.
            _scrollRect.verticalNormalizedPosition = 1;
        }

        protected override void OnShow()
        {
            base.OnShow();
            TradeConfig tradeConfig = DonateInfo.GetTradeConfig();

            // Rows come from amountConfig; a null list hides every row.
            ShowRules(tradeConfig.amountConfig);

            // 解锁条件说明
            string levels = tradeConfig.minVIPLevel.ToString();
            // A single level is shown when min and max match. For example, min 2 and max 5 give
            // "2-5", and min 3 and max 3 give "3".
            if (tradeConfig.minVIPLevel != tradeConfig.maxVIPLevel) levels = tradeConfig.minVIPLevel + "-" + tradeConfig.maxVIPLevel;
            string unlockDesc = Language.GetText("Donate.unlockDesc", levels, tradeConfig.receiverVIPLevel);
            // The top-up condition is appended only when minTopUp is positive, formatted with
            // thousands grouping.
            if (tradeConfig.minTopUp > 0)
            {
                unlockDesc += Language.GetText("Donate.unlockChargeDesc", tradeConfig.minTopUp.FormatThousands());
            }
            _unlockDesc.SetText(unlockDesc);

            // 筹码每日限额历史
            _limitDesc.SetText(Language.GetText("Donate.chipsLimitDesc", true));
        }

        /// <summary>
        /// Wraps one cloned rule row and holds its text fields and divider line.
        /// </summary>
        private class DonateChipsRuleItem
        {
            public Transform transform;
            private Text _vipLevel;
            private Text _limit;
            private Text _limitType;
            private GameObject _line;
            public DonateChipsRuleItem(Transform tr)
            {
                transform = tr;
                _vipLevel = transform.Find("vipLevel").GetComponent<Text>();
                _limit = transform.Find("limit").GetComponent<Text>();
                _limitType = transform.Find("limitType").GetComponent<Text>();
                _line = transform.Find("line1").gameObject;
            }

            public void Show(TradeAmountConfigItem data, bool showLine)
            {
                // A missing or empty vipLevel list leaves the row's previous level text in place,
                // which matters because rows are reused.
                if (data.vipLevel != null && data.vipLevel.Count > 0)
                {
                    string level = data.vipLevel[0].ToString();
                    // Two distinct entries form a range, so [3, 5] gives "3-5". A list of [4, 4]
                    // or a single [4] gives "4", and entries past the second are ignored.
                    if (data.vipLevel.Count == 2 && data.vipLevel[0] != data.vipLevel[1])
                    {
                        level = data.vipLevel[0] + "-" + data.vipLevel[1];
                    }
                    _vipLevel.text = level;
                }
                // A chipsLimit of -1 shows the unlimited text. A limitType of 0 is shown as
                // lifelong and any other value as daily.
                _limit.text = data.chipsLimit != -1 ? data.chipsLimit.FormatThousands() : Language.GetText("Donate.Unlimit", true);
                _limitType.text = data.limitType == 0 ? Language.GetText("Donate.lifeLongText", true) : Language.GetText("Donate.dailyText", true);
                _line.SetActive(showLine);

                // Activates the row, since Hide may have turned off a reused one.
                transform.gameObject.SetActive(true);
            }

            public void Hide()
            {
                // Guards against a row whose transform was lost, such as after the cloned object
                // was destroyed.
                if (transform == null) return;
                transform.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Pool of rows kept across opens; row i always displays list[i].
        /// </summary>
        private List<DonateChipsRuleItem> _itemList = new List<DonateChipsRuleItem>();

        private void ShowRules(List<TradeAmountConfigItem> list)
        {
            if (list == null) list = new List<TradeAmountConfigItem>();
            for (int i = 0; i < list.Count; i++)
            {
                DonateChipsRuleItem item;
                if (i < _itemList.Count)
                {
                    item = _itemList[i];
                }
                else    // 不够显示数量，新建item
                {
                    // Cloned from the RuleItem template and parented with worldPositionStays
                    // false, so it takes its layout from the container.
                    GameObject go = GameObject.Instantiate(_ruleItemPrefab);
                    item = new DonateChipsRuleItem(go.transform);
                    item.transform.SetParent(_ruleItemParent, false);
                    _itemList.Add(item);
                }
                // The divider shows on every row except the last; with three items, rows 0 and 1
                // get a line.
                item.Show(list[i], i < list.Count - 1);
            }

            // 隐藏多余的item
            for (int i = list.Count; i < _itemList.Count; i++)
            {
                // Rows beyond the list are hidden, not destroyed, so a later config with more
                // items reuses them.
                _itemList[i].Hide();
            }
        }

    }
}
