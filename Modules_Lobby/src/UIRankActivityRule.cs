/*
 * Shows the scoring rules for the ranking activity: one block per game, with rows of blind and
 * points values. OnShow requests the rules and ShowRules fills the blocks. Block and row views
 * from earlier openings are reused, and any surplus is hidden. OnShowComplete scrolls the list
 * back to the top.
 */
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIRankActivityRule : UISingletonWindow<UIRankActivityRule>
    {
        #region 成员变量
        public override string Bundle { get { return "Modules_Lobby/RankActivityModule/RankActivityPrefab/UIRankActivityRule"; } }
        public override WinType WinType { get { return WinType.UICommon; } }

        private Button _closeBtn;
        private GameObject _ruleItemPrefab;
        private Transform _ruleItemParent;
        private ScrollRect _scrollRect;
        #endregion

        /// <summary>
        /// Block wrappers kept across openings in list order; index i shows the i-th rule from the
        /// latest request.
        /// </summary>
        List<RankActivityRuleItem> _itemList = new List<RankActivityRuleItem>();
        /// <summary>
        /// One game block; its rows are cloned from the block's own item template and reused by
        /// index.
        /// </summary>
        class RankActivityRuleItem
        {
            public Transform transform;
            private Transform _itemPrefab;
            private Transform _itemParent;
            private Text _gameName;
            List<Transform> _integralItems = new List<Transform>();
            public RankActivityRuleItem(Transform tr)
            {
                transform = tr;
                _itemPrefab = transform.Find("item");
                _gameName = transform.Find("gameNameNode/gameName").GetComponent<Text>();
                _itemParent = transform.Find("items");
            }
            public void Show(RankActivityRules data)
            {
                transform.gameObject.SetActive(true);
                _gameName.text = data.gameName;
                for (int i = 0; i < data.rulesItems.Count; i++)
                {
                    Transform item;
                    if (i < _integralItems.Count)
                    {
                        item = _integralItems[i];
                    }
                    else
                    {
                        item = GameObject.Instantiate(_itemPrefab);
                        item.SetParent(_itemParent, false);
                        _integralItems.Add(item);
                    }
                    ShowItem(item, data.rulesItems[i]);
                }
                // Rows past the current count are deactivated rather than destroyed. For example,
                // 5 rows built before and 3 rules now leaves the last two hidden until ShowItem
                // reactivates them.
                for (int i = data.rulesItems.Count; i < _integralItems.Count; i++)
                {
                    _integralItems[i].gameObject.SetActive(false);
                }
            }
            private void ShowItem(Transform tr, RankActivityRulesItem data)
            {
                tr.gameObject.SetActive(true);
                var blindText = tr.Find("blind").GetComponent<Text>();
                var integralText = tr.Find("integral").GetComponent<Text>();
                // The blind goes through FormatBigInt, while the points value is shown as a plain
                // number.
                blindText.text = data.blind.FormatBigInt();
                integralText.text = data.integral + "";
            }

            public void Hide()
            {
                if (transform == null) return;
                transform.gameObject.SetActive(false);
            }
        }

        #region 初始化
        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _ruleItemPrefab = content.Find("RuleItem").gameObject;
            _ruleItemParent = content.Find("rule/Viewport/Content");
            _scrollRect = content.Find("rule").GetComponent<ScrollRect>();

            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
        }
        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            // In a ScrollRect a vertical normalized position of 1 is the top, so each opening
            // starts at the first rule.
            _scrollRect.verticalNormalizedPosition = 1f;
        }
        protected override void OnShow()
        {
            base.OnShow();
            // The second argument is null, so only ShowRules is passed as a callback.
            RankActivityInfo.ReqRankRules(ShowRules, null);
        }

        void ShowRules(List<RankActivityRules> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                RankActivityRuleItem scriptComponent = null;
                if (i < _itemList.Count)
                {
                    scriptComponent = _itemList[i];
                }
                else
                {
                    GameObject go = GameObject.Instantiate(_ruleItemPrefab);
                    scriptComponent = new RankActivityRuleItem(go.transform);
                    scriptComponent.transform.SetParent(_ruleItemParent, false);
                    _itemList.Add(scriptComponent);
                }
                scriptComponent.Show(list[i]);
            }
            // Blocks beyond the returned count are hidden, not destroyed, and a later, longer rule
            // list uses them again.
            for (int i = list.Count; i < _itemList.Count; i++)
            {
                _itemList[i].Hide();
            }
        }
        #endregion
    }
}
