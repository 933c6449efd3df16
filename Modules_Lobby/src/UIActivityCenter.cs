/*
 * Shows a popup with two top tabs, activities and notices, each filling a scrollable left list
 * from ActivityCenterInfo data. Turning a top tab on records the list type in _curType, blanks the
 * content, starts a spinner and requests data; the matching UpdateLeftTab overload rebuilds the
 * list only if _curType still matches. Each list entry is a clone of a hidden template, and
 * turning one on loads its picture, clears its red dot and refreshes the red dots on both top tabs
 * and on the lobby. For activities, the action button passes the selected entry's jump action to
 * JumpToActionMgr and closes the window.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;
using Modules_Lobby;
using UnityEngine.Events;
using DG.Tweening;
using System;
using System.Collections.Generic;


namespace Modules_Lobby
{
    public class UIActivityCenter : UISingletonWindow<UIActivityCenter>
    {
        public override string Bundle{ get { return "Modules_Lobby/ActivityCenterModule/ActivityCenterPrefab/UIActivityCenter"; } }
        public override WinType WinType { get { return WinType.Popup; } }

        private const string LOGTAG = "UIActivityCenter";

        /// <summary>
        /// Records which list the latest request was for. The two UpdateLeftTab callbacks compare
        /// against it, so a response that arrives after the user has switched tabs is dropped:
        /// activity data landing while Notices is selected returns without touching the list.
        /// </summary>
        private ActivityCenterType _curType = ActivityCenterType.None;

        //tab
        private ActCenterTopTab _actTab;
        private ActCenterTopTab _noticeTab;
        //image
        private Image _actImg;
        //btn
        private Button _actBtn;
        //close
        private Button _closeBtn;
        //left scroll view
        private Transform _leftTabGroup;
        private Transform _leftScrollContent;
        /// <summary>
        /// Hidden template under PrefabNode. Each list entry is a clone of it, placed in
        /// _leftScrollContent and then activated.
        /// </summary>
        private Transform _leftTabBtn;
        //jump action
        private JumpActionItem _jumpAction;
        //not data icon
        private GameObject _notDataIcon;
        private GameObject _imageMaskNode;
        private Text _notDataTipLabel;

        private MiniLoading _miniLoading;

        /// <summary>
        /// Height in UI units of one left tab; the scroll content is sized as a multiple of it.
        /// </summary>
        private const float ITEM_HEIGHT = 89;


        protected override void OnStart()
        {
            BindUI();
            popup.OnShowComplete += OnShowComplete;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Scrolling stays off while the popup's show animation runs; OnShowComplete, hooked in
            // OnStart, turns it back on.
            _leftTabGroup.GetComponent<ScrollRect>().enabled = false;
            // Selects the activity tab on every show; OnActValueChanged, registered in BindUI, is
            // the handler that starts the activity request when that tab turns on.
            _actTab.IsOn = true;
        }

        private void OnShowComplete()
        {
            _leftTabGroup.GetComponent<ScrollRect>().enabled = true;
        }

        /// <summary>
        /// Every child is found by its path in the prefab, so renaming a node there breaks the
        /// matching Find call here.
        /// </summary>
        private void BindUI()
        {
            _notDataIcon = transform.Find("Content/not_data_icon").gameObject;
            _imageMaskNode = transform.Find("Content/ImageMask").gameObject;
            _notDataTipLabel = transform.Find("Content/not_data_label").GetComponent<Text>();

            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));

            _actTab = new ActCenterTopTab(transform.Find("TopGroup/ActToggle"));
            _actTab.OnValueChanged(OnActValueChanged);

            _noticeTab = new ActCenterTopTab(transform.Find("TopGroup/NoticeToggle"));
            _noticeTab.OnValueChanged(OnNoticeValueChanged);

            _leftTabGroup = transform.Find("Content/LeftTabGroup");
            _leftScrollContent = _leftTabGroup.Find("Viewport/Content");
            _leftTabBtn = transform.Find("PrefabNode/ActTab");

            _actImg = transform.Find("Content/ImageStencil/ActImage").GetComponent<Image>();
            _actBtn = transform.Find("Content/Button").GetComponent<Button>();
            _actBtn.onClick.AddListener(OnActBtnClicked);

            _closeBtn = transform.Find("Content/CloseBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(OnCloseBtnClicked);
        }

        private void OnActValueChanged(bool isOn)
        {
            // Only the tab turning on acts; the call that turns a tab off passes false and is
            // ignored.
            if (isOn)
            {
                _curType = ActivityCenterType.Activity;
                ShowRequestStatus();
                // Method group conversion picks UpdateLeftTab(List<ActivityItemData>) for this
                // callback, and the NoticeItemData overload for the notices request.
                ActivityCenterInfo.GetActivitiesData(UpdateLeftTab);
            }
        }

        private void OnNoticeValueChanged(bool isOn)
        {
            if (isOn)
            {
                _curType = ActivityCenterType.Notices;
                ShowRequestStatus();
                ActivityCenterInfo.GetNoticesData(UpdateLeftTab);
            }
        }

        /// <summary>
        /// Blanks the content area and starts the spinner, so nothing from the previous list or
        /// picture stays visible while the new request is pending; the spinner is stopped in
        /// UpdateLeftTab or on close.
        /// </summary>
        private void ShowRequestStatus()
        {
            _leftScrollContent.gameObject.RemoveAllChildren();
            _actImg.gameObject.SetActive(false);
            _imageMaskNode.SetActive(false);
            _notDataIcon.SetActive(false);
            _notDataTipLabel.gameObject.SetActive(false);
            _actBtn.gameObject.SetActive(false);
            _miniLoading.PlayLoadingAnim();
        }

        private void UpdateLeftTab(List<ActivityItemData> dataList)
        {
            // The spinner stops before the type check, so a dropped stale response still ends it.
            StopMiniLoad();

            if(_curType != ActivityCenterType.Activity)
                return;

            _leftScrollContent.gameObject.RemoveAllChildren();

            // Null and empty lists are treated alike: the no-data icon and tip are turned on and
            // the image mask is turned off.
            _notDataIcon.SetActive(dataList == null || dataList.Count <= 0);
            _notDataTipLabel.gameObject.SetActive(dataList == null || dataList.Count <= 0);
            _imageMaskNode.SetActive(dataList != null && dataList.Count > 0);

            // Returning here leaves the action button hidden, as ShowRequestStatus left it.
            if (dataList == null || dataList.Count <= 0)
            {
                _actImg.gameObject.SetActive(false);

                _notDataTipLabel.text = Language.GetText("ActivityCenter.notActivityTip");
                return;
            }

            _actBtn.gameObject.SetActive(true);

            for (var i = 0; i < dataList.Count ;i++)
            {
                // Per-iteration copies. The delegate below captures this entry's index, data and
                // detail rather than the shared loop variable.
                var index = i;
                ActivityItemData data = dataList[index];
                ActivityDetailData detail = data.entity;
                Transform btnTransform = UnityEngine.Object.Instantiate(_leftTabBtn, _leftScrollContent);
                btnTransform.gameObject.SetActive(true);
                ActCenterLeftTab leftTab = new ActCenterLeftTab(btnTransform);

                leftTab.SetRedDotShow(data.hasRedDot);
                leftTab.BindData(detail.id, 0, detail.periodId);
                leftTab.OnValueChanged(delegate (bool isOn)
                {
                    if (isOn)
                    {
                        LobbyLog.Log(LOGTAG, "OnValueChanged _jumpAction = " + detail.action.ToString());
                        _jumpAction = detail.action;
                        _actImg.gameObject.SetActive(true);
                        // The picture arrives in OnDownLoadImageCallback, which swaps it into
                        // _actImg.
                        LoadImageCache.LoadImage(detail.picture, OnDownLoadImageCallback);

                        // Marks this entry as seen by clearing its flag, then refreshes the
                        // top-tab and lobby red dots.
                        data.hasRedDot = false;

                        UpdateLobbyActiviyRedDot();
                    }
                });

                leftTab.SetName(detail.localName);
                // Turning on the first clone runs its handler, so the first entry's picture loads
                // without a click.
                if (index == 0)
                    leftTab.IsOn = true;

            }
            // Runs after all clones exist; it sizes the content and refreshes the red dots once
            // more.
            UpdateLeftTabContentByList(dataList.Count);
        }

        private void UpdateLeftTab(List<NoticeItemData> dataList)
        {
            StopMiniLoad();

            if(_curType != ActivityCenterType.Notices)
                return;

            _leftScrollContent.gameObject.RemoveAllChildren();

            _notDataIcon.SetActive(dataList == null || dataList.Count <= 0);
            _notDataTipLabel.gameObject.SetActive(dataList == null || dataList.Count <= 0);
            _imageMaskNode.SetActive(dataList != null && dataList.Count > 0);

            if (dataList == null || dataList.Count <= 0)
            {
                _actImg.gameObject.SetActive(false);

                _notDataTipLabel.text = Language.GetText("ActivityCenter.notNoticeTip");
                return;
            }

            _actBtn.gameObject.SetActive(true);

            for (var i = 0; i < dataList.Count; i++)
            {
                var index = i;
                NoticeItemData data = dataList[index];
                NoticeDetailData detail = data.entity;
                Transform btnTransform = UnityEngine.Object.Instantiate(_leftTabBtn, _leftScrollContent);
                btnTransform.gameObject.SetActive(true);
                ActCenterLeftTab leftTab = new ActCenterLeftTab(btnTransform);

                leftTab.SetRedDotShow(data.hasRedDot);
                leftTab.BindData(detail.id, 1, 0);
                leftTab.OnValueChanged(delegate (bool isOn)
                {
                    if (isOn)
                    {
                        // Notices have no jump action. Clearing it makes OnActBtnClicked return
                        // early while a notice is selected, even though the button is visible.
                        _jumpAction = null;
                        _actImg.gameObject.SetActive(true);
                        LoadImageCache.LoadImage(detail.picture, OnDownLoadImageCallback);

                        data.hasRedDot = false;

                        UpdateLobbyActiviyRedDot();
                    }
                });

                leftTab.SetName(detail.name);
                if (index == 0)
                    leftTab.IsOn = true;
            }
            UpdateLeftTabContentByList(dataList.Count);
        }

        private void UpdateLeftTabContentByList(int listCount)
        {
            // Content height is ITEM_HEIGHT times the count, so 5 tabs give 89 * 5 = 445. The x of
            // sizeDelta is 0, which leaves the width to the anchors.
            _leftScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, ITEM_HEIGHT * listCount);
            UpdateLobbyActiviyRedDot();
        }

        /// <summary>
        /// Each top tab shows its own flag from ActivityCenterInfo. The lobby's "activity" dot is
        /// on if either flag is on, so cleared activities with notices pending still give true.
        /// </summary>
        private void UpdateLobbyActiviyRedDot()
        {
            _actTab.SetRedDotShow(ActivityCenterInfo.CheckActivityShowRedDot());
            _noticeTab.SetRedDotShow(ActivityCenterInfo.CheckNoticeShowRedDot());
            bool hasRedDot = ActivityCenterInfo.CheckActivityShowRedDot() || ActivityCenterInfo.CheckNoticeShowRedDot();
            LobbyMgr.Instance.UpdateLobbyRedDotValue("activity", hasRedDot);
        }

        /// <summary>
        /// The url argument is not read. The null check covers a callback that arrives after the
        /// image component is gone.
        /// </summary>
        private void OnDownLoadImageCallback(Sprite s, string url)
        {
            if(_actImg == null)
                return;

            _actImg.sprite = s;
        }

        private void OnActBtnClicked()
        {
            // Nothing happens until an activity tab has set _jumpAction.
            if (_jumpAction == null)
                return;


            LobbyLog.Log(LOGTAG, "OnActBtnClicked _jumpAction = " + _jumpAction.ToString());
            LobbyLog.Log(LOGTAG, "OnActBtnClicked _jumpAction = " + (int)_jumpAction.typ);
            JumpToActionMgr.JumpTo(_jumpAction);
            // Closes the popup after handing the action to JumpToActionMgr.
            OnCloseBtnClicked();
        }

        private void OnCloseBtnClicked()
        {
            Close();
        }

        public static void Show()
        {
            UIActivityCenter.Instance.Open();
        }

        /// <summary>
        /// Guarded because OnClose calls it, and _miniLoading is only assigned in BindUI.
        /// </summary>
        private void StopMiniLoad()
        {
            if(_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Stops the spinner if the window closes while a request is still pending.
            StopMiniLoad();
        }
    }
}
