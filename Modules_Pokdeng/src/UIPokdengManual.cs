/*
 * Two-page manual window. A PageView does the swiping, and its page-change callback is passed on
 * to the PageNumList indicator. Left and right buttons move one page at a time and stay within 0
 * to MaxPage − 1. Each time the window finishes showing, the scroll is reset and the view jumps to
 * page 0 without animation.
 */
using DummyWorld;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class UIPokdengManual : UISingletonWindow<UIPokdengManual>
    {
        private PageView _pageView;
        private PageNumList _pageNumList;
        private Button _leftBtn;
        private Button _rigthBtn;
        private Button _closeBtn;
        private ScrollRect _scrollRect;
        /// <summary>
        /// Sets both the number of indicator dots built in OnStart and the upper bound checked by
        /// the right button.
        /// </summary>
        private int MaxPage = 2;
        public override WinType WinType
        {
            get { return WinType.LockingWin; }
        }

        public override string Bundle
        {
            get { return "Modules_Pokdeng/PokdengTableList/UIPokdengManual"; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            Transform contentNode = transform.Find("content");
            _pageView = contentNode.Find("pages").GetComponent<PageView>();
            // Assigning replaces any earlier callback, so PageNumList stays in step with both
            // swipes and button presses.
            _pageView.OnPageChanged = OnPageChange;
            _scrollRect = contentNode.Find("pages").GetComponent<ScrollRect>();
            _pageNumList = contentNode.Find("pageItemList").GetComponent<PageNumList>();
            _pageNumList.Show(MaxPage, 0);
            _leftBtn = contentNode.Find("leftBtn").GetComponent<Button>();
            _rigthBtn = contentNode.Find("rigthBtn").GetComponent<Button>();
            _closeBtn = contentNode.Find("closeBtn").GetComponent<Button>();
            _leftBtn.onClick.AddListener(OnClickLeftBtn);
            _rigthBtn.onClick.AddListener(OnClickRigthBtn);
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShowComplete()
        {
            // Both the scroll position and the PageView index are reset, so a reopened manual
            // starts on the first page.
            _scrollRect.horizontalNormalizedPosition = 0;
            _pageView.pageTo(0,false);
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        private void OnPageChange(int page)
        {
            _pageNumList.OnPageChange(page);
        }

        private void OnClickLeftBtn()
        {
            // On page 0 this gives −1, and the click is ignored.
            int pageIndex = _pageView.pageIndex - 1;
            if (pageIndex < 0)
                return;
            _pageView.pageTo(pageIndex,true);
        }

        private void OnClickRigthBtn()
        {
            // With MaxPage 2, a click on page 1 gives 2, which is out of range, so nothing
            // happens.
            int pageIndex = _pageView.pageIndex + 1;
            if (pageIndex >= MaxPage)
                return;
            _pageView.pageTo(pageIndex,true);
        }
    }
}
