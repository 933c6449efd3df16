/*
 * Drives the promoter center popup: four tabs that each open one panel, a header showing the
 * user's chip and lucky-card counts, and sharing of an invite link through social apps or the
 * clipboard. OnStart wires up the tabs, panels and red dots. OnShow requests the promoter profile
 * and reads any cached share link, and the profile callback chooses which tab to open. Share
 * clicks arrive as EventCenter events and run coroutines. When no link is cached, a coroutine
 * first renders the hidden print-screen node to an image, uploads it and waits until the returned
 * link lands in _cacheShareLink; GetShareUrl then builds the invite text from that link and the
 * profile's code.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class UIPromoterCenter : UISingletonWindow<UIPromoterCenter>
    {
        Button _returnBtn;
        Button _shopBtn;
        Text _chipsValue;
        Text _gemValue;
        Text _luckCardValue;
        UIToggleExt _profileTab;
        UIToggleExt _inviteActiveTab;
        UIToggleExt _profitTab;
        UIToggleExt _rankTab;
        GameObject _luckyCardNode;
        GameObject _reward1;
        GameObject _reward2;
        GameObject _text1;
        GameObject _text2;
        PromoterProfileData _profileData;
        /// <summary>
        /// Holds the last tab whose panel was opened. UpdateTabShowStatus falls back to it when no
        /// tab has a red dot, so reopening the window returns to that tab.
        /// </summary>
        PromoterCenterType _currType = PromoterCenterType.profile;
        Dictionary<PromoterCenterType, UIPanel> _panels = new Dictionary<PromoterCenterType, UIPanel>();
        Dictionary<string, UnityEngine.Events.UnityAction<object>> _events = new Dictionary<string, UnityEngine.Events.UnityAction<object>>();
        /// <summary>
        /// Red-dot objects exist only for the three tabs that have one; rank has no entry here or
        /// in s_redDotType.
        /// </summary>
        Dictionary<PromoterCenterType, GameObject> _redDotList = new Dictionary<PromoterCenterType, GameObject>();
        string _picFileName = "promoterPrintScreen";
        string _cacheShareLink = string.Empty;
        /// <summary>
        /// Pixel size of the captured share image; CaptureCamera renders and reads exactly this
        /// area.
        /// </summary>
        Vector2 _pothoSize = new Vector2(1038f, 600f);
        /// <summary>
        /// OnShow sets this to true when no share link is cached, so each share action must capture
        /// and upload the image before it can build a link.
        /// </summary>
        bool _isPromoterPrintScreen = true;

        /// <summary>
        /// Maps tabs to the lobby red-dot keys. Its readers only index it with profile,
        /// inviteActive and profit, or with keys taken from _redDotList, so the missing rank entry
        /// is never looked up.
        /// </summary>
        static Dictionary<PromoterCenterType, string> s_redDotType = new Dictionary<PromoterCenterType, string>()
        {
            { PromoterCenterType.profile, "promoterProfile" },
            { PromoterCenterType.inviteActive, "promoterInviteActive" },
            { PromoterCenterType.profit, "promoterProfit" },
        };
        
        public override string Bundle
        {
            get { return "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterCenter"; }
        }
        public override WinType WinType
        {
            get { return WinType.popup; }
        }
        protected override void OnStart()
        {
            base.OnStart();

            var content = transform.Find("content");
            // Clearing first keeps the Add calls below from throwing on duplicate keys if OnStart
            // runs again on the same instance.
            _redDotList.Clear();
            _panels.Clear();
            _returnBtn = transform.Find("TopNode/returnBtn").GetComponent<Button>();
            _shopBtn = transform.Find("").GetComponent<Button>();
            _chipsValue = transform.Find("TopNode/ChipNode/Text").GetComponent<Text>();
            _luckCardValue = transform.Find("TopNode/LuckyCardNode/Text").GetComponent<Text>();
            _luckyCardNode = transform.Find("TopNode/LuckyCardNode").gameObject;

            _profileTab = new UIToggleExt(content.Find("LeftNode/profileTab"), 1);
            _redDotList.Add(PromoterCenterType.profile, content.Find("LeftNode/profileTab/redDot").gameObject);

            _inviteActiveTab = new UIToggleExt(content.Find("LeftNode/inviteTab"), 1);
            _redDotList.Add(PromoterCenterType.inviteActive, content.Find("LeftNode/inviteTab/redDot").gameObject);

            _profitTab = new UIToggleExt(content.Find("LeftNode/profitTab"), 1);
            _redDotList.Add(PromoterCenterType.profit, content.Find("LeftNode/profitTab/redDot").gameObject);

            _rankTab = new UIToggleExt(content.Find("LeftNode/rankTab"), 1);

            _panels.Add(PromoterCenterType.profile, new PromoterProfilePanel(content.Find("ProfilePanel").gameObject, content));
            _panels.Add(PromoterCenterType.inviteActive, new PromoterInviteActivePanel(content.Find("InvitePanel").gameObject, content));
            _panels.Add(PromoterCenterType.profit, new PromoterProfitPanel(content.Find("ProfitPanel").gameObject, content));
            _panels.Add(PromoterCenterType.rank, new PromoterRankPanel(content.Find("RankPanel").gameObject, content));

            _reward1 = transform.Find("promoterPrintScreen/reward1").gameObject;
            _reward2 = transform.Find("promoterPrintScreen/reward2").gameObject;
            _text1 = transform.Find("promoterPrintScreen/text1").gameObject;
            _text2 = transform.Find("promoterPrintScreen/text2").gameObject;

            // Each tab forwards its on/off change to OnClickToggle with its own type, and
            // OnClickToggle opens or closes the matching panel.
            _profileTab.OnValueChanged((isOn) => {
                OnClickToggle(_profileTab, isOn, PromoterCenterType.profile);
            });

            _inviteActiveTab.OnValueChanged((isOn) => {
                OnClickToggle(_inviteActiveTab, isOn, PromoterCenterType.inviteActive);
            });

            _profitTab.OnValueChanged((isOn) => {
                OnClickToggle(_profitTab, isOn, PromoterCenterType.profit);
            });

            _rankTab.OnValueChanged((isOn) => {
                OnClickToggle(_rankTab, isOn, PromoterCenterType.rank);
            });

            _returnBtn.onClick.AddListener(Close);
            // Header values, red dots and the lucky-card node are filled in through
            // OnShowComplete, which the popup calls, rather than in OnShow.
            popup.OnShowComplete = OnShowComplete;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The profile arrives in RequestPromoterProfileSucce, and its isCache flag decides
            // whether a tab gets selected.
            PromoterCenterInfo.Instance.GetPromoterProfileInfo(RequestPromoterProfileSucce);

            var payOpen =LobbyMgr.Instance.IsLocalPayOpen();
            // Local pay mode uses its own cache key, so each mode keeps a separate link;
            // RequestShareLinkSucceCallback writes to the same pair of keys.
            _cacheShareLink = RemoteCacheInfo.GetCacheByKey(payOpen ? "PROMOTER_INIVTE_SHARE_LINK_LOCAL_PAY": "PROMOTER_INIVTE_SHARE_LINK", "");
            _isPromoterPrintScreen = string.IsNullOrEmpty(_cacheShareLink);

            // Exactly one node of each reward/text pair is shown, chosen by the same pay flag, so
            // the captured print-screen copy matches the current mode.
            _reward1.SetActive(!payOpen);
            _reward2.SetActive(payOpen);
            _text1.SetActive(!payOpen);
            _text2.SetActive(payOpen);
            CDebug.Log("[UIPromoterCenter OnShow] _cacheShareLink = {0}", _cacheShareLink);
        }

        private void OnShowComplete()
        {
            OnUserInfoChange();
            OnRefreshPromoterCenterTabRedDot();
            _luckyCardNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
        }

        /// <summary>
        /// Opens the guide only while the step is at least PromoterBind and below Done.
        /// </summary>
        void CheckPromoterGuide()
        {
            if (PromoterCenterInfo.CurStep >= PromoterGuideStep.PromoterBind && PromoterCenterInfo.CurStep < PromoterGuideStep.Done)
                UIPromoterGuide.Instance.Open();
        }

        /// <summary>
        /// Stores the profile that GetShareUrl and StartCapture take the code from. A cached result
        /// only refreshes the code text on the print-screen node; a fresh result also runs the
        /// guide check and picks the tab.
        /// </summary>
        private void RequestPromoterProfileSucce(PromoterProfileData agr, bool isCache)
        {
            _profileData = agr;
            if (!isCache)
                CheckPromoterGuide();
            if(!isCache)
                UpdateTabShowStatus();
            transform.Find("promoterPrintScreen/promoter_code").GetComponent<Text>().text = PromoterCenterInfo.FormatPromoterCode(_profileData.code);
        }

        /// <summary>
        /// Picks the opening tab: the first tab with a lobby red dot, checked in the order profile,
        /// invite, profit; otherwise the tab in _currType, with profile as the default. For
        /// example, with only the profit dot set, the profit tab turns on even when _currType is
        /// rank.
        /// </summary>
        void UpdateTabShowStatus()
        {
            if (LobbyMgr.Instance.GetLobbyRedDotValue(s_redDotType[PromoterCenterType.profile]))
            {
                _profileTab.IsOn = true;
                return;
            }
            else if (LobbyMgr.Instance.GetLobbyRedDotValue(s_redDotType[PromoterCenterType.inviteActive]))
            {
                _inviteActiveTab.IsOn = true;
                return;
            }
            else if (LobbyMgr.Instance.GetLobbyRedDotValue(s_redDotType[PromoterCenterType.profit]))
            {
                _profitTab.IsOn = true;
                return;
            }

            switch (_currType)
            {
                case PromoterCenterType.profile:
                    _profileTab.IsOn = true;
                    break;
                case PromoterCenterType.inviteActive:
                    _inviteActiveTab.IsOn = true;
                    break;
                case PromoterCenterType.profit:
                    _profitTab.IsOn = true;
                    break;
                case PromoterCenterType.rank:
                    _rankTab.IsOn = true;
                    break;
                default:
                    _profileTab.IsOn = true;
                    break;
            }
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // Handlers are stored in _events so that RemoveEventListeners removes the same
            // delegate instances that were added.
            _events.Add("LobbyEventNames.EvtOpenPromoterInviteView", OnShowInviteView);
            _events.Add("LobbyEventNames.EvtUserChipsChange", OnUserInfoChange);
            _events.Add("LobbyEventNames.EvtUserLuckyCardChange", OnUserInfoChange);
            _events.Add("LobbyEventNames.EvtRefreshLobbyBtns", OnRefreshPromoterCenterTabRedDot);

            _events.Add("LobbyEventNames.EvttRefreshPromoterRedDot", OnRefreshPromoterCenterTabRedDot);

            _events.Add("LobbyEventNames.EVT_PROMOTER_CLICK_FB_INIVTE", OnFbInviteClick);
            _events.Add("LobbyEventNames.EVT_PROMOTER_CLICK_MS_INIVTE", OnMessengerInviteClick);
            _events.Add("LobbyEventNames.EVT_PROMOTER_CLICK_LINE_INIVTE", OnLineInviteClick);
            _events.Add("LobbyEventNames.EVT_PROMOTER_CLICK_COPY_INIVTE", OnCopyLinkClick);

            foreach (var item in _events)
            {
                EventCenter.AddListener(item.Key, item.Value);
            }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();

            foreach (var item in _events)
            {
                EventCenter.RemoveListener(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Fills the header from Global.user and ignores agr, so it works both as an event handler
        /// and as a direct call.
        /// </summary>
        void OnUserInfoChange(object agr = null)
        {
            _chipsValue.text = Global.user.chips.FormatThousands();
            _luckCardValue.text = Global.user.foca.FormatThousands();
        }

        /// <summary>
        /// Shows each tab's red dot from its lobby key. Any tab that shows a dot also sets the
        /// lobby-level promoterCenter dot, and this method never clears that dot.
        /// </summary>
        private void OnRefreshPromoterCenterTabRedDot(object agr = null)
        {
            foreach(var item in _redDotList)
            {
                var showTip = LobbyMgr.Instance.GetLobbyRedDotValue(s_redDotType[item.Key]);
                item.Value.SetActive(showTip);
                CDebug.Log("[UIPromoterCenter OnRefreshPromoterCenterTabRedDot] isShow = {0} item.Key = {1}", showTip, item.Key);

                if (showTip)
                    LobbyMgr.Instance.UpdateLobbyRedDotValue("promoterCenter", true);
            }
        }

        /// <summary>
        /// Only opening a panel updates _currType, so turning a tab off leaves _currType on the
        /// last tab that was opened.
        /// </summary>
        private void OnClickToggle(UIToggleExt toggle, bool isOn, PromoterCenterType funcType)
        {
            if (isOn)
            {
                if (_panels.ContainsKey(funcType))
                {
                    _currType = funcType;
                    _panels[funcType].Open();
                }
            }
            else
            {
                if (_panels.ContainsKey(funcType))
                {
                    _panels[funcType].Close();
                }
            }
        }

        /// <summary>
        /// These return the world position of a tab toggle, or the zero vector while
        /// _inviteActiveTab is still unset.
        /// </summary>
        public Vector3 GetInivetPos()
        {
            if (_inviteActiveTab == null) return new Vector3();
            return _inviteActiveTab.transform.position;
        }
        public Vector3 GetProfitPos()
        {
            if (_inviteActiveTab == null) return new Vector3();
            return _profitTab.transform.position;
        }
        public Vector3 GetRankPos()
        {
            if (_inviteActiveTab == null) return new Vector3();
            return _rankTab.transform.position;
        }

        void OnShowInviteView(object agr)
        {
            UIPromoterInivetView.Instance.Open();
        }

        /// <summary>
        /// Turning a toggle on runs OnClickToggle and opens its panel; a type outside the four
        /// cases does nothing.
        /// </summary>
        public void OnShowPanelByType(PromoterCenterType type)
        {
            switch (type)
            {
                case PromoterCenterType.profile:
                    _profileTab.IsOn = true;
                    break;
                case PromoterCenterType.inviteActive:
                    _inviteActiveTab.IsOn = true;
                    break;
                case PromoterCenterType.profit:
                    _profitTab.IsOn = true;
                    break;
                case PromoterCenterType.rank:
                    _rankTab.IsOn = true;
                    break;
            }
        }

        /// <summary>
        /// Captures and uploads the image first if no link is cached, then stops if the profile has
        /// not arrived. On iPhone it copies the text to the clipboard and shows a tip instead of
        /// opening the share dialog.
        /// </summary>
        IEnumerator OnFbInvite()
        {
            if (_isPromoterPrintScreen)
            {
                yield return StartCapture();
            }

            if (_profileData == null)
                yield break;

            var shareStr = GetShareUrl();

            if (Utils.IsIPhone())
            {
                NativeInterface.CopyText(shareStr);
                UITopTip.Show(Language.GetText("Promoter.iosCopyTip"), null, 2f, true);
                yield break;
            }

            FbManager.FBShare(shareStr, "Promoter", Language.GetText("Promoter.becomePromoter"), "http://i.imgur.com/j4M7vCO.jpg", null, null);
        }

        void OnFbInviteClick(object agr)
        {
            CoroutineProxy.Start(OnFbInvite());
        }

        /// <summary>
        /// Same flow as OnFbInvite, except that off iPhone the text is handed to a native social
        /// app identified by its package name.
        /// </summary>
        IEnumerator OnMessengerInvite()
        {
            if (_isPromoterPrintScreen)
            {
                yield return StartCapture();
            }

            if (_profileData == null)
                yield break;

            var shareStr = GetShareUrl();
            var packageName = "com.facebook.orca";
            var appName = "Messenger";


            if (Utils.IsIPhone())
            {
                NativeInterface.CopyText(shareStr);
                UITopTip.Show(Language.GetText("Promoter.iosCopyTip"), null, 2f, true);
                yield break;
            }

            NativeInterface.SendMsgWithSocialApps(shareStr, packageName, appName);
        }

        void OnMessengerInviteClick(object agr)
        {
            CoroutineProxy.Start(OnMessengerInvite());
        }

        /// <summary>
        /// Same flow as OnMessengerInvite, with a different package and app name.
        /// </summary>
        IEnumerator OnLineInvite()
        {
            if (_isPromoterPrintScreen)
            {
                yield return StartCapture();
            }

            if (_profileData == null)
                yield break;

            var shareStr = GetShareUrl();
            var packageName = "jp.naver.line.android";
            var appName = "Line";

            if (Utils.IsIPhone())
            {
                NativeInterface.CopyText(shareStr);
                UITopTip.Show(Language.GetText("Promoter.iosCopyTip"), null, 2f, true);
                yield break;
            }

            NativeInterface.SendMsgWithSocialApps(shareStr, packageName, appName);
        }

        void OnLineInviteClick(object agr)
        {
            CoroutineProxy.Start(OnLineInvite());
        }

        /// <summary>
        /// Copies the share text on every platform after the optional capture, then shows a copy
        /// confirmation.
        /// </summary>
        IEnumerator OnCopyLink()
        {
            if (_isPromoterPrintScreen)
            {
                yield return StartCapture();
            }

            var shareStr = GetShareUrl();
            NativeInterface.CopyText(shareStr);
            UITopTip.Show(Language.GetText("Common.copySuccess"), null, 2f, true);
        }

        void OnCopyLinkClick(object agr)
        {
            CoroutineProxy.Start(OnCopyLink());
        }

        /// <summary>
        /// Builds the share text. A cached link, formatted as a CDN URL, takes precedence over the
        /// profile's own link, and the result is empty when neither exists. With link L and code 42
        /// the result is L?q=promoter42&amp;&lt;localized invite-code label&gt;:42.
        /// </summary>
        string GetShareUrl()
        {
            if (string.IsNullOrEmpty(_cacheShareLink) && (_profileData == null || string.IsNullOrEmpty(_profileData.link))) return "";
            var link = string.IsNullOrEmpty(_cacheShareLink) ? _profileData.link : NetUtils.FormatCdnUrl(_cacheShareLink);
            var shareStr = link + "?q=promoter" + _profileData.code;
            shareStr += "&" + Language.GetText("Promoter.inviteCode") + ":" + _profileData.code;
            CDebug.Log("[PromoterProfilePanel GetShareUrl] shareStr = {0}", shareStr);

            return shareStr;
        }

        /// <summary>
        /// Copies the hidden print-screen node under the capture canvas, renders it into JPG bytes
        /// and uploads them under a name prefixed new_ or old_ by pay mode. The upload callback
        /// chain ends in RequestShareLinkSucceCallback setting _cacheShareLink, which releases the
        /// second wait; the canvas children, including the copy, are then removed.
        /// </summary>
        IEnumerator StartCapture()
        {
            Camera camera = Capture.GetCaptureCamera();
            Canvas cc = Capture.GetCaptureCanvas();
            var go = GameObject.Instantiate(transform.Find(_picFileName).gameObject);
            go.SetActive(true);
            go.transform.SetParent(cc.transform, false);
            byte[] imageByte = CaptureCamera(camera, new Rect(0, 0, _pothoSize.x, _pothoSize.y));
            yield return new WaitUntil(() => imageByte.Length > 0);
            var flog = LobbyMgr.Instance.IsLocalPayOpen() ? "new_" : "old_";
            string url = NetUtils.FormatUploadCdnUrl("upload" + "/" + _picFileName);

            WWWForm form = new WWWForm();
            form.AddBinaryData("upload", imageByte, flog + "promoter" + _profileData.code + ".jpg", "image/png");
            CoroutineProxy.Start(HTTP.UploadImage(url, form, UploadAvatarCallback));
            yield return new WaitUntil(() => !string.IsNullOrEmpty(_cacheShareLink));
            cc.gameObject.RemoveAllChildren();
        }

        /// <summary>
        /// Renders the camera into a temporary texture of rect's size and reads back the centred
        /// _pothoSize area. With rect equal to _pothoSize, as in StartCapture, the offsets are
        /// (1038-1038)/2 = 0 and (600-600)/2 = 0, so the whole texture is read.
        /// </summary>
        byte[] CaptureCamera(Camera camera, Rect rect)
        {
            var render = new RenderTexture((int)rect.width, (int)rect.height, 0);
            camera.targetTexture = render;
            camera.Render();
            RenderTexture.active = render;
            var newRect = new Rect((rect.width - _pothoSize.x) / 2f, (rect.height - _pothoSize.y) / 2f, _pothoSize.x, _pothoSize.y);

            var screenShot = new Texture2D((int)newRect.width, (int)newRect.height, TextureFormat.ARGB32, false);
            screenShot.ReadPixels(newRect, 0, 0);
            screenShot.Apply();
            // The camera target and the active texture are detached before the render texture is
            // destroyed, so neither still points at it.
            camera.targetTexture = null;
            RenderTexture.active = null;
            GameObject.Destroy(render);
            return screenShot.EncodeToJPG();
        }

        /// <summary>
        /// Continues only when ret is 0 and info.urls holds at least one entry, then requests a
        /// share link for the first URL.
        /// </summary>
        void UploadAvatarCallback(JsonData agr)
        {
            CDebug.Log("[UIPromoterInivetView UploadAvatarCallback] agr = {0}", StringUtils.ToString(agr, ""));

            if (agr == null || agr["ret"] == null) return;

            var state = agr["ret"].ToInt();

            if (state != 0) return;

            var urls = JsonMapper.ToObject<string[]>(StringUtils.ToString(agr["info"]["urls"], ""));

            if (urls.Length == 0) return;

            PromoterCenterInfo.Instance.RequestShareLink(urls[0], RequestShareLinkSucceCallback);
        }

        /// <summary>
        /// Storing the link ends StartCapture's wait. Saving it remotely under the current pay
        /// mode's key lets the next OnShow find it, so no new capture is needed.
        /// </summary>
        void RequestShareLinkSucceCallback(string link)
        {
            _cacheShareLink = link;
            CDebug.Log("[UIPromoterInivetView RequestShareLinkSucceCallback] link = {0}", link);
            var payOpen = LobbyMgr.Instance.IsLocalPayOpen();
            var key = payOpen ? "PROMOTER_INIVTE_SHARE_LINK_LOCAL_PAY" : "PROMOTER_INIVTE_SHARE_LINK";
            RemoteCacheInfo.ReqCacheUpdate(key, link);
        }

        /// <summary>
        /// Destroys every tab panel created in OnStart along with the window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var item in _panels.Values)
            {
                item.Destroy();
            }
        }
    }
}
