/*
 * Shows the paged mail list in a recycled scroll view backed by MailInfo's cached mail list. Each
 * time it is shown, it clears the cache and requests the first page. Dragging past the end,
 * through PageLoadingTipsCtrl, asks for the next page. The list always has one row more than the
 * loaded mails; that last row is the "load more" tip. Read-all and delete-all clear the cache and
 * fetch again. The event listeners let UIMailContent trigger a refetch after a delete or a plain
 * redraw after a reward is claimed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BestHTTP.JSON;
using DummyWorld;
using SuperScrollView;

namespace Modules_Lobby
{
    public class UIMail : UISingletonWindow<UIMail>
    {
        public override string Bundle { get { return "Modules_Lobby/MailModule/MailPrefab/UIMail"; } }
        public override WinType WinType { get { return WinType.NormalPopDown; } }
        /// <summary>
        /// Keyed by the pooled row's instance id, so a recycled row reuses its MailItem wrapper
        /// instead of creating another one.
        /// </summary>
        Dictionary<int, MailItem> _itemList = new Dictionary<int, MailItem>();

        LoopListView2 _mailLoopListView;
        Button _readAllBtn;
        Button _delAllBtn;
        Button _closeBtn;
        PageLoadingTipsCtrl _loadingTipsCtrl;
        float _loadingTipItemHeight = 70;

        GameObject _emptyNode;
        MiniLoading _miniLoading;

        protected override void OnStart()
        {
            base.OnStart();
            Transform content = transform.Find("content");
            _mailLoopListView = content.Find("mailList").GetComponent<LoopListView2>();
            _readAllBtn = content.Find("readAllBtn").GetComponent<Button>();
            _delAllBtn = content.Find("delAllBtn").GetComponent<Button>();
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _emptyNode = content.Find("emptyNode").gameObject;
            Transform miniLoading = content.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoading);

            _readAllBtn.onClick.AddListener(OnClickReadAllBtn);
            _delAllBtn.onClick.AddListener(OnClickDelAllBtn);
            _closeBtn.onClick.AddListener(Close);

            // Starts at zero rows; the real count is set once the first page arrives.
            _mailLoopListView.InitListView(0, OnGetMailItemByIndex);
            _mailLoopListView.mOnDragingAction = OnDraging;
            _mailLoopListView.mOnEndDragAction = OnEndDrag;
            _loadingTipsCtrl = new PageLoadingTipsCtrl(_mailLoopListView, _loadingTipItemHeight, LoadMoreData);

            _readAllBtn.gameObject.SetActive(false);
            _delAllBtn.gameObject.SetActive(false);
            _emptyNode.SetActive(false);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            EventCenter.AddListener<object>("LobbyEventNames.EvtMailDelete", OnDelMail);
            // Must be removed with the same delegates in RemoveEventListeners, or a closed window
            // would keep reacting to these events.
            EventCenter.AddListener<object>("LobbyEventNames.RefreshMailListWithLocalData", RefreshMailListWithLocalData);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener<object>("LobbyEventNames.EvtMailDelete", OnDelMail);
            EventCenter.RemoveListener<object>("LobbyEventNames.RefreshMailListWithLocalData", RefreshMailListWithLocalData);
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnShowComplete()
        {
            // Drops any previously loaded mail so reopening always starts from the first page,
            // scrolled to the top.
            MailInfo.ClearAllMail();
            _mailLoopListView.SetListItemCount(0, false);
            _mailLoopListView.MovePanelToItemIndex(0, 0);

            // The spinner appears only if the request takes longer than half a second; both
            // callbacks stop it.
            _miniLoading.DelayShowLoading(0.5f);
            MailInfo.ReqMailListFirstPage(GetMailListSucceCallback, GetMailListFailCallback);
        }

        void GetMailListSucceCallback()
        {
            _miniLoading.StopLoadingAnim();
            List<MailItemData> list = MailInfo.GetMailList();
            // One extra row for the load-more tip. Example: 10 mails loaded gives 11 rows, and row
            // 10 is the tip.
            _mailLoopListView.SetListItemCount(list.Count + 1, false); // item最后一个作为请求更多的item
            _mailLoopListView.RefreshAllShownItem();

            // The buttons and empty hint follow the server's total, not how many mails are loaded.
            _readAllBtn.gameObject.SetActive(MailInfo.totalCount > 0);
            _delAllBtn.gameObject.SetActive(MailInfo.totalCount > 0);
            _emptyNode.SetActive(MailInfo.totalCount <= 0);
        }

        LoopListViewItem2 OnGetMailItemByIndex(LoopListView2 listView, int index)
        {
            // Checked before the tip row, so the tip disappears once everything is loaded.
            // Example: with totalCount 25 and 25 mails loaded, index 25 returns null. With 10
            // loaded, index 10 becomes the tip.
            if (index < 0 || index >= MailInfo.totalCount)
            {
                return null;
            }

            List<MailItemData> list = MailInfo.GetMailList();
            LoopListViewItem2 item = null;
            if (index == list.Count)
            {
                item = listView.NewListViewItem("PageLoadingItem");
                _loadingTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            if (index < 0 || index >= list.Count)
            {
                return null;
            }

            MailItemData data = list[index];
            if (data == null)
            {
                return null;
            }

            item = listView.NewListViewItem("MailItem");
            MailItem itemScript = null;
            // Pooled rows keep their instance id across reuse, which is what makes the _itemList
            // lookup work.
            int itemID = item.GetInstanceID();
            if (_itemList.ContainsKey(itemID))
            {
                itemScript = _itemList[itemID];
            }
            else
            {
                itemScript = new MailItem(item.transform);
                _itemList.Add(itemID, itemScript);
            }
            itemScript.Show(data);
            return item;
        }

        void OnDraging()
        {
            List<MailItemData> list = MailInfo.GetMailList();
            _loadingTipsCtrl.OnDraging(list.Count);
        }

        void OnEndDrag()
        {
            List<MailItemData> list = MailInfo.GetMailList();
            _loadingTipsCtrl.OnEndDrag(list.Count);
        }

        void LoadMoreData()
        {
            // The next page number is derived from how many mails are already held, not from a
            // separate counter.
            MailInfo.currentPage = MailInfo.GetCurrentByListCount() + 1;
            // Success and failure share one handler, so the loading tip is reset either way.
            MailInfo.ReqMailList(OnDataSourceLoadMoreFinished, OnDataSourceLoadMoreFinished);
        }

        void OnDataSourceLoadMoreFinished()
        {
            List<MailItemData> list = MailInfo.GetMailList();
            // With no rows on screen there is nothing to refresh, so the reply is left unused
            // here.
            if (_mailLoopListView.ShownItemCount == 0)
            {

            }
            else
            {
                _loadingTipsCtrl.OnDataSourceLoadMoreFinished();
                _mailLoopListView.SetListItemCount(list.Count + 1, false);
                _mailLoopListView.RefreshAllShownItem();
            }
        }

        void OnClickReadAllBtn()
        {
            UIDialogNormal.Show(Language.GetText("Mail.mailReadAllTips"), () =>
            {
                // Once the server confirms, the cache is cleared and the list is fetched again so
                // read states come from the server.
                MailInfo.MailRead(0, 1, OnReadAllSuccess);
            });
        }

        void OnReadAllSuccess()
        {
            MailInfo.ClearAllMail();
            MailInfo.ReqMailList(GetMailListSucceCallback, GetMailListFailCallback);
        }

        void OnClickDelAllBtn()
        {
            UIDialogNormal.Show(Language.GetText("Mail.mailDelAllTips"), () =>
            {
                MailInfo.DelAllMail(OnDelAllMailSucceCallback);
            });
        }

        void OnDelAllMailSucceCallback()
        {
            MailInfo.ClearAllMail();
            MailInfo.ReqMailList(GetMailListSucceCallback, GetMailListFailCallback);
        }

        /// <summary>
        /// Raised by UIMailContent after a delete. The cache is not cleared, so the refetch works
        /// on top of what is already loaded.
        /// </summary>
        void OnDelMail(object data)
        {
            MailInfo.ReqMailList(GetMailListSucceCallback, GetMailListFailCallback);
        }

        void GetMailListFailCallback()
        {
            _miniLoading.StopLoadingAnim();
            CDebug.Log("request data fail");
        }

        /// <summary>
        /// Raised after a reward is claimed. Only redraws the visible rows from local data, with no
        /// request.
        /// </summary>
        void RefreshMailListWithLocalData(object data)
        {
            _mailLoopListView.RefreshAllShownItem();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _loadingTipsCtrl.Destory();
            // The old wrappers point at destroyed rows, so the map is replaced.
            _itemList = new Dictionary<int, MailItem>();
        }

        protected override void OnClose()
        {
            base.OnClose();
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }
    }
}
