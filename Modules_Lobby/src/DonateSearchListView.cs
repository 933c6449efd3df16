/*
 * Shows a grid of donation target users with a search box. On show it loads recommended users from
 * DonateMgr, and a search replaces the grid with the single matching user. The _searching flag
 * separates the two modes: while it is set, UpdateData does nothing, and it is cleared when the
 * input becomes empty, which reloads the recommendations.
 */
using DummyWorld;
using SuperScrollView;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    class DonateSearchListView : UIPanel
    {
        LoopGridView _loopView;
        Button _searchBtn;
        Button _clearBtn;
        InputField _searchInputField;
        MiniLoading _miniLoading;
        GameObject _emptyNode;
        /// <summary>
        /// Wrappers for pooled grid cells, matched by GameObject so each recycled cell is wrapped
        /// only once.
        /// </summary>
        List<DonateSearchItem> _searchItem = new List<DonateSearchItem>();
        List<DonateUserInfo> _userInfos = new List<DonateUserInfo>();

        /// <summary>
        /// True from a search request until the input is emptied or ClearSerach runs; it guards
        /// both the recommendation reload and late search results.
        /// </summary>
        bool _searching = false;

        public DonateSearchListView(GameObject go) : base(go)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            BindUI();
        }

        private void BindUI()
        {
            _loopView = gameObject.transform.Find("ListView").GetComponent<LoopGridView>();
            _loopView.InitGridView(0, OnGetItemByRowColumn);
            _searchBtn = gameObject.transform.Find("Top/SearchBtn").GetComponent<Button>();
            _searchInputField = gameObject.transform.Find("Top/InputField").GetComponent<InputField>();
            _clearBtn = gameObject.transform.Find("Top/clearBtn").GetComponent<Button>();
            Transform miniLoadingNode = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingNode);
            _searchBtn.onClick.AddListener(OnsearchBtnClick);
            _clearBtn.onClick.AddListener(OnClickClearBtn);
            _searchInputField.onValueChange.AddListener(OnSearchValueChange);
            _searchInputField.onEndEdit.AddListener(OnSearchEditEnd);
            // The clear button starts hidden; OnSearchEditEnd shows it only when editing ends with
            // text present.
            _clearBtn.gameObject.SetActive(false);
            _emptyNode = transform.Find("emptyNode").gameObject;
        }

        protected override void OnShow()
        {
            base.OnShow();
            UpdateData();
        }

        /// <summary>
        /// Returns the cell for itemIndex from _userInfos, or null past the end; row and column are
        /// not used.
        /// </summary>
        private LoopGridViewItem OnGetItemByRowColumn(LoopGridView gridView, int itemIndex,
                   int row, int column)
        {
            if (_userInfos == null)
            {
                return null;
            }
            if (itemIndex >= _userInfos.Count)
            {
                return null;
            }
            var userInfo = _userInfos[itemIndex];
            LoopGridViewItem item = gridView.NewListViewItem("DonateSearchItem");
            DonateSearchItem itemLayoutView = null;
            foreach (var tempItem in _searchItem)
            {
                if (tempItem.gameObject == item.gameObject)
                {
                    itemLayoutView = tempItem;
                }
            }
            if (itemLayoutView == null)
            {
                itemLayoutView = new DonateSearchItem(item.gameObject);
                _searchItem.Add(itemLayoutView);
            }
            itemLayoutView.SetItemData(userInfo);

            return item;
        }

        private void OnRecommendUserSuccess()
        {
            _miniLoading.StopLoadingAnim();
            var list = Singleton<DonateMgr>.Instance.GetRecommendUsers();
            // A null list leaves the previous grid content in place, while the empty marker below
            // is shown for a null or empty list.
            if (list != null)
            {
                _userInfos = list;
                _loopView.MovePanelToItemByIndex(0, 0, 0);
                _loopView.SetListItemCount(_userInfos.Count, true);
                _loopView.RefreshAllShownItem();
            }
            Debug.Log("list == null || list.Count == 0=" + (list == null || list.Count == 0));
            _emptyNode.SetActive(list == null || list.Count == 0);
        }

        void OnsearchBtnClick()
        {
            var searchText = _searchInputField.text;
            // An empty query is ignored, so the current mode stays as it was.
            if (string.IsNullOrEmpty(searchText))
            {
                return;
            }
            _searching = true;
            _miniLoading.DelayShowLoading(0.5f);
            Singleton<DonateMgr>.Instance.RequestSearchPlayer(searchText, (DonateUserInfo user) =>
            {
                _miniLoading.StopLoadingAnim();
                // If the input was emptied before the reply, the flag is already false and the
                // recommendations have been reloaded, so the late result is dropped.
                if (_searching)
                {
                    _userInfos = new List<DonateUserInfo>() { user };
                    _loopView.SetListItemCount(_userInfos.Count, true);
                    _loopView.MovePanelToItemByIndex(0, 0, 0);
                    _loopView.RefreshAllShownItem();
                }
            }, () =>
            {
                // On failure only the indicator stops; _searching stays set and the grid keeps its
                // previous content.
                _miniLoading.StopLoadingAnim();
            });
        }

        private void OnClickClearBtn()
        {
            _clearBtn.gameObject.SetActive(false);
            // Setting the text to empty raises the input's value-change event, so if a search was
            // active, OnSearchValueChange reloads the recommendations.
            _searchInputField.text = "";
        }

        private void OnSearchValueChange(string value)
        {
            // Reacts only to an active search whose input becomes empty. Typing text does not
            // search until the button is pressed.
            if (_searching && string.IsNullOrEmpty(value))
            {
                _searching = false;
                UpdateData();
            }
        }

        private void OnSearchEditEnd(string value)
        {
            var isNullOrEmpty = string.IsNullOrEmpty(value);
            _clearBtn.gameObject.SetActive(!isNullOrEmpty);
        }

        public void UpdateData()
        {
            if (_searching)
            {
                return;
            }
            _miniLoading.DelayShowLoading(0.5f);
            Singleton<DonateMgr>.Instance.RequseRecommendUsers(OnRecommendUserSuccess, () =>
            {
                _miniLoading.StopLoadingAnim();
            });
        }

        public void ClearSerach()
        {
            // The flag is cleared first, so emptying the input does not trigger a reload through
            // OnSearchValueChange, and the grid keeps its content until the next UpdateData.
            _searching = false;
            OnClickClearBtn();
        }

        protected override void OnClose()
        {
            base.OnClose();
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }

    }
}
