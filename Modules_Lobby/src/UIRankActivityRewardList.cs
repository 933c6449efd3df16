/*
 * Lists ranking rewards, one row per rank bracket, taken from the reward configs passed as the
 * open parameter. Each list row gets a RankActivityRewardItem wrapper, cached by the view's
 * instance id. The wrapper shows the bracket label and fills a reusable set of reward item views.
 */
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using SimpleJSON;

namespace Modules_Lobby
{
    public class UIRankActivityRewardList : UISingletonWindow<UIRankActivityRewardList>
    {
        #region 成员变量
        public override string Bundle { get { return "Modules_Lobby/RankActivityModule/RankActivityPrefab/UIRankActivityRewardList"; } }
        public override WinType WinType { get { return WinType.UICommon; } }

        private Button _closeBtn;
        private LoopListView2 _loopListView;

        private List<RankRewardConfig> _rewardConfig;
        /// <summary>
        /// A lone rank of 1 to 3 shows a sprite, and any other lone rank or range shows text.
        /// Reward views are created on demand and reused on later calls.
        /// </summary>
        class RankActivityRewardItem
        {
            public Transform transform;
            private Image _rankIcon;
            private Text _rankNoText;
            private Transform _itemPrefab;
            private Transform _itemParent;
            private ObjectCache _objectCache;
            List<GoodsRewardItemBase> _itemList = new List<GoodsRewardItemBase>();
            public RankActivityRewardItem(Transform tr)
            {
                transform = tr;
                _rankIcon = transform.Find("rankNo").GetComponent<Image>();
                _rankNoText = transform.Find("rankNoText").GetComponent<Text>();
                _itemPrefab = transform.Find("reward");
                _itemParent = transform.Find("rewards/Viewport/Content");
                _objectCache = transform.GetComponent<ObjectCache>();
            }
            public void Show(RankRewardConfig data)
            {
                // A single rank has start equal to end. For example, 2–2 picks sprite
                // "rankActivity_icon_2", 7–7 shows "7", and 4–10 shows "4-10".
                bool isSingle = data.start == data.end;
                _rankIcon.gameObject.SetActive(data.start <= 3 && isSingle);
                _rankNoText.gameObject.SetActive(data.start > 3 || !isSingle);
                if (isSingle)
                {
                    if (data.start <= 3)
                    {
                        _rankIcon.sprite = _objectCache.GetSprite("rankActivity_icon_" + data.start);
                    }
                    else
                    {
                        _rankNoText.text = data.start + "";
                    }
                }
                else
                {
                    _rankNoText.text = data.start + "-" + data.end;
                }

                var rewards = data.GetRewardItem();
                // Existing reward views are reused by index, and the reward template is cloned
                // only for extra rewards. Views past the current reward count are hidden, so a row
                // that had 3 rewards and now has 2 hides the third.
                for (int i = 0; i < rewards.Count; i++)
                {
                    GoodsRewardItemBase item;
                    if (i < _itemList.Count)
                    {
                        item = _itemList[i];
                    }
                    else
                    {
                        var go = GameObject.Instantiate(_itemPrefab);
                        go.SetParent(_itemParent, false);
                        item = new GoodsRewardItemBase(go);
                        _itemList.Add(item);
                    }
                    item.Show(rewards[i]);
                }
                for (int i = rewards.Count; i < _itemList.Count; i++)
                {
                    _itemList[i].Hide();
                }
            }
        }
        /// <summary>
        /// Row wrappers keyed by the list view's instance id, so a view handed back by the list
        /// keeps its wrapper.
        /// </summary>
        private Dictionary<int, RankActivityRewardItem> _itemList = new Dictionary<int, RankActivityRewardItem>();
        #endregion


        #region 初始化
        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _loopListView = content.Find("rewardList").GetComponent<LoopListView2>();
            _loopListView.InitListView(0, OnGetItemByIndex);
        }
        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            // Starts as an empty list so the row count is 0 when no parameter is given.
            _rewardConfig = new List<RankRewardConfig>();
            if (param != null)
            {
                _rewardConfig = param as List<RankRewardConfig>;
            }
            // Setting the count to 0 first clears rows left from an earlier opening before the new
            // count is applied.
            _loopListView.SetListItemCount(0, true);
            _loopListView.SetListItemCount(_rewardConfig.Count, false);
            _loopListView.RefreshAllShownItem();
        }

        LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            var list = _rewardConfig;
            // Returns null past the end of the configs or when none are set.
            if (list == null || index >= list.Count)
            {
                return null;
            }
            var itemData = list[index];
            var item = listView.NewListViewItem("Item");
            RankActivityRewardItem ScriptComponent = null;
            int id = item.GetInstanceID();
            if (_itemList.ContainsKey(id)) {
                ScriptComponent = _itemList[id];
            } else {
                ScriptComponent = new RankActivityRewardItem(item.transform);
                _itemList.Add(id, ScriptComponent);
            }
            ScriptComponent.Show(itemData);
            return item;
        }

        #endregion
    }
}
