/*
 * Runs the full-screen payment window, which lists goods to buy for the current payment channel
 * and goods type (chips or gem). When local pay is enabled and more than one channel comes back,
 * it also shows a column of channel buttons. Each show refreshes the balance labels, starts the
 * loading animation and selects the chips tab, which requests that tab's goods. The reply callback
 * stores the list, swaps which scroll view is visible and resizes it, and the view then pulls its
 * rows through GetPaymentItemByType. Changing the tab or channel repeats the request for the new
 * pair, and balance-change events refresh the labels while the window is open.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using SuperScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class UIPayment : UISingletonWindow<UIPayment> {
        public override string Bundle {
            get { return "Modules_Lobby/PaymentModule/PaymentPrefab/UIPayment"; }
        }

        public override WinType WinType {
            get { return WinType.FullScreen; }
        }

        /// <summary>
        /// World position of the chips balance node, or Vector3.zero until OnStart has found that
        /// node.
        /// </summary>
        public Vector3 ChipsIconNodePos {
            get {
                if(_chipsValueNode != null) {
                    return _chipsValueNode.position;
                }

                return Vector3.zero;
            }
        }

        public string CurChannelType {
            get { return _curChannelType; }
        }

        public PaymentGoodsType CurPaymentGoodsType {
            get { return _curPaymentGoodsType; }
        }

        // 当前选择的渠道类型
        private string _curChannelType = "GooglePlay";
        // 当前选择的充值道具类型
        private PaymentGoodsType _curPaymentGoodsType = PaymentGoodsType.Chips;

        // 按钮点击钱颜色
        private Color _topTabSelectColor = new Color32(250, 240, 203, 255);
        // 按钮未点击颜色
        private Color _topTabUnSelectColor = new Color32(248, 106, 164, 255);

        private Button _returnBtn;
        private Text _userChipsLabel;
        private Text _userGemLabel;
        private Text _focaLabel;
        private Toggle _chipsToggle;
        private Text _chipsToggleLabel;
        private Toggle _gemToggle;
        private Text _gemToggleLabel;
        private Button _recordBtn;
        private Button _userLuckyCardBtn;

        private ScrollRect _paymentChannelScrollRect;
        private Transform _paymentChannelNode;
        private Transform _chipsValueNode;
        private LoopListView2 _paymentChipsScrollView;
        private LoopListView2 _paymentGemScrollView;
        private GameObject _notChannelIcon;
        private MiniLoading _miniLoading;

        private GameObject _paymentChannelPrefab;

        private List<PaymentChannelData> _paymentChannelData;
        private PaymentChannelGoodsInfo _paymentChipsList;
        private PaymentChannelGoodsInfo _paymentGemList;

        private List<PaymentChannelBtn> _paymentChannelItemList;

        /// <summary>
        /// Set from PaymentOpenData.openScene on show, and keeps its previous value when the window
        /// is opened without data.
        /// </summary>
        public string enterType = "";
        /// <summary>
        /// True when the opener asked for the game to be quit on close; it is cleared on every
        /// close so it never carries into the next opening.
        /// </summary>
        private bool _needQuitGame = false;

        protected override void OnStart() {
            // On iPhone the GooglePlay default is replaced with apple before any goods request;
            // only that exact default value is replaced.
            if (Utils.IsIPhone() && _curChannelType == "GooglePlay") {
                _curChannelType = "apple";
            }

            base.OnStart();
            Transform topNode = transform.Find("content/TopNode");
            _returnBtn = transform.Find("ReturnBtn").GetComponent<Button>();
            _recordBtn = transform.Find("RecordBtn").GetComponent<Button>();
            _userChipsLabel = topNode.Find("ChipNode/Text").GetComponent<Text>();
            _chipsValueNode = topNode.Find("ChipNode");
            _userGemLabel = topNode.Find("GemNode/Text").GetComponent<Text>();
            _focaLabel = topNode.Find("LuckyCardNode/Text").GetComponent<Text>();
            _userLuckyCardBtn = topNode.Find("LuckyCardNode").GetComponent<Button>();
            _chipsToggle = topNode.Find("TopTabGroup/ChipsToggle").GetComponent<Toggle>();
            _chipsToggleLabel = _chipsToggle.transform.Find("Label").GetComponent<Text>();
            _gemToggle = topNode.Find("TopTabGroup/GemToggle").GetComponent<Toggle>();
            _gemToggleLabel = _gemToggle.transform.Find("Label").GetComponent<Text>();

            _miniLoading = new MiniLoading(transform.Find("content/MiniLoading"));

            _paymentChannelScrollRect = transform.Find("content/LeftChannelNode").GetComponent<ScrollRect>();
            _paymentChannelNode = transform.Find("content/LeftChannelNode/Viewport/Content");
            _paymentChipsScrollView = transform.Find("content/PaymentChipsScrollView").GetComponent<LoopListView2>();
            _paymentGemScrollView = transform.Find("content/PaymentGemScrollView").GetComponent<LoopListView2>();

            _notChannelIcon = transform.Find("content/NotChannelIcon").gameObject;

            _paymentChannelPrefab = transform.Find("prefab_node/PaymentChannelBtn").gameObject;

            _returnBtn.onClick.AddListener(OnClickCloseBtn);
            _chipsToggle.onValueChanged.AddListener(OnChipsToggleChanged);
            _gemToggle.onValueChanged.AddListener(OnGemToggleChanged);

            _recordBtn.onClick.AddListener(OnRecoreClick);

            // Both lists start with zero items, and their counts are set only after a goods
            // callback has stored data, so the item callbacks never run against a null list.
            _paymentChipsScrollView.InitListView(0, OnGetChipsItemByIndex);
            _paymentGemScrollView.InitListView(0, OnGetGemItemByIndex);
        }

        /// <summary>
        /// Opens only when the window is not already open, so a second call while it is open
        /// neither reopens it nor applies the new argument.
        /// </summary>
        public static void Show(object agr = null) {
            if(!Instance.IsOpened) {
                Instance.Open(agr);
            }
        }

        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();

        protected override void AddEventListeners() {
            base.AddEventListeners();
            // Chips and gem changes share one handler, which rewrites all three balance labels.
            EventCenter.AddListener("LobbyEventNames.EvtUserChipsChange", OnUpdateUserInfo);
            EventCenter.AddListener("LobbyEventNames.EvtUserGemChange", OnUpdateUserInfo);
        }

        protected override void RemoveEventListeners() {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtUserChipsChange", OnUpdateUserInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserGemChange", OnUpdateUserInfo);
        }

        protected override void OnShow() {
            base.OnShow();

            // param is cast with as, so no argument or a different type gives null, which is
            // handled at the end of this method.
            PaymentOpenData data = this.param as PaymentOpenData;

            // Moves the window to the end of its parent's children so Unity draws it above its
            // siblings.
            transform.SetAsLastSibling();

            // Runs before the channel request, so visibility first reflects the channel list kept
            // from the previous opening, or shows the no-channel icon on the first opening.
            UpdateChannclNodeStatus();

            OnUpdateUserInfo();

            _userLuckyCardBtn.gameObject.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());

            //商品列表
            _miniLoading.PlayLoadingAnim();
            // Selects the chips toggle, requesting directly when it is already on, so the chips tab is
            // always the one loaded first on each show.
            if (_chipsToggle.isOn) {
                OnChipsToggleChanged(true);
            } else {
                _chipsToggle.isOn = true;
            }
            // 获取充值渠道列表
            if (Global.user.enableLocalPay > 0) {
                // Channels are fetched only when local pay is enabled; otherwise no channel
                // buttons are built on this show and the current channel stays as it was.
                Singleton<PaymentInfo>.Instance.GetPaymentChannelData(OnPaymentChannelSucceCallback);
            }

            // Without open data, _needQuitGame stays false because every close clears it, and
            // enterType keeps its last value.
            if(data == null) {
                return;
            }

            enterType = data.openScene;
            _needQuitGame = data.needQuitGame;
        }

        /// <summary>
        /// Turning the chips tab off sets the type to Gem, and turning the gem tab off sets it to
        /// Chips. Whatever order the two events arrive in, the type ends up matching the tab that
        /// is on, and only the tab being turned on sends a request.
        /// </summary>
        private void OnChipsToggleChanged(bool isOn) {
            _chipsToggleLabel.color = isOn ? _topTabSelectColor : _topTabUnSelectColor;
            _curPaymentGoodsType = isOn ? PaymentGoodsType.Chips : PaymentGoodsType.Gem;
            //请求筹码列表
            if(isOn) {
                Singleton<PaymentInfo>.Instance.GetPaymentGoodsListByChannelTypeAndGoodsType(_curChannelType, _curPaymentGoodsType, OnPaymentGoodsChipsListSucceCallback);
            }
        }

        private void OnGemToggleChanged(bool isOn) {
            _gemToggleLabel.color = isOn ? _topTabSelectColor : _topTabUnSelectColor;
            _curPaymentGoodsType = isOn ? PaymentGoodsType.Gem : PaymentGoodsType.Chips;
            //请求宝石列表
            if(isOn) {
                Singleton<PaymentInfo>.Instance.GetPaymentGoodsListByChannelTypeAndGoodsType(_curChannelType, _curPaymentGoodsType, OnPaymentGoodsGemListSucceCallback);
            }
        }

        /// <summary>
        /// Stops the loading animation, keeps the reply for the item callback and shows the chips
        /// view. Setting the count to zero and then to the new length drops rows already built, so
        /// each visible row is rebuilt from the new list. The reply must carry a non-null itemList.
        /// </summary>
        private void OnPaymentGoodsChipsListSucceCallback(PaymentChannelGoodsInfo agr) {
            _miniLoading.StopLoadingAnim();
            _paymentChipsList = null;
            _paymentChipsList = agr;

            _paymentGemScrollView.gameObject.SetActive(false);
            _paymentChipsScrollView.gameObject.SetActive(true);

            _paymentChipsScrollView.SetListItemCount(0);
            _paymentChipsScrollView.SetListItemCount(_paymentChipsList.itemList.Count);
        }

        /// <summary>
        /// Does the same as the chips callback, but for the gem list and view.
        /// </summary>
        private void OnPaymentGoodsGemListSucceCallback(PaymentChannelGoodsInfo agr) {
            _miniLoading.StopLoadingAnim();

            _paymentGemList = null;
            _paymentGemList = agr;

            _paymentChipsScrollView.gameObject.SetActive(false);
            _paymentGemScrollView.gameObject.SetActive(true);

            _paymentGemScrollView.SetListItemCount(0);
            _paymentGemScrollView.SetListItemCount(_paymentGemList.itemList.Count);
        }

        /// <summary>
        /// Stores the channel list and updates visibility. Buttons are built only for two or more
        /// channels, matching the visibility rule; with one channel or none, the current channel is
        /// left unchanged.
        /// </summary>
        private void OnPaymentChannelSucceCallback(List<PaymentChannelData> agr) {
            _paymentChannelData = agr;

            UpdateChannclNodeStatus();

            if(_paymentChannelData == null || !(_paymentChannelData.Count > 1)) {
                return;
            }

            CreatePaymentChannel();
        }

        /// <summary>
        /// The no-channel icon shows unless local pay is non-zero, a list is present and it has
        /// more than one entry; the null check short-circuits before Count is read. The column
        /// shows only when enableLocalPay is exactly 1 and the same list conditions hold. For
        /// example, enableLocalPay 1 with three channels hides the icon and shows the column, while
        /// a single channel shows the icon and hides the column.
        /// </summary>
        private void UpdateChannclNodeStatus() {
            _notChannelIcon.SetActive(!(Global.user.enableLocalPay != 0 && _paymentChannelData != null) ||
                                      !(_paymentChannelData.Count > 1));
            _paymentChannelScrollRect.gameObject.SetActive(Global.user.enableLocalPay == 1 && _paymentChannelData != null &&
                                                           _paymentChannelData.Count > 1);
        }

        private void CreatePaymentChannel() {
            // Clears the buttons from an earlier reply so that repeated callbacks do not stack
            // duplicates.
            _paymentChannelNode.gameObject.RemoveAllChildren();

            _paymentChannelItemList = new List<PaymentChannelBtn>();

            string packageName = NativeInterface.GetAppPackageName();

            foreach(PaymentChannelData data in _paymentChannelData) {
                // In a package whose name contains official, the GooglePlay channel is left out on
                // iPhone.
                if(packageName.IndexOf("official") >= 0 && data.name == "GooglePlay" && Utils.IsIPhone()) {
                    continue;
                }

                GameObject obj = UnityEngine.Object.Instantiate(_paymentChannelPrefab);
                obj.SetActive(true);

                PaymentChannelBtn item = new PaymentChannelBtn(obj.transform);
                item.transform.SetParent(_paymentChannelNode, false);
                // All buttons share the scroll rect's ToggleGroup and report selection through
                // OnChannelChanged.
                item.BindData(data, OnChannelChanged, _paymentChannelScrollRect.GetComponent<ToggleGroup>());

                _paymentChannelItemList.Add(item);
            }

            // Selects the first button created as the starting channel.
            _paymentChannelItemList[0].OnSelectChannel();
        }

        private void OnChannelChanged(string type) {
            CDebug.Log(DebugType.Info,
                       "[UIPayment OnChannelChanged] type = {0} _curChannelType = {1} _curPaymentGoodsType = {2}", type,
                       _curChannelType, _curPaymentGoodsType);

            // Selecting the current channel again does nothing, so no duplicate request is sent.
            if(_curChannelType == type) {
                return;
            }

            _curChannelType = type;

            // Clears only the list of the active goods type before asking for the new channel's
            // goods. The other tab is fetched again when its toggle is turned on.
            if(_curPaymentGoodsType == PaymentGoodsType.Chips) {
                _paymentChipsScrollView.SetListItemCount(0);
                Singleton<PaymentInfo>.Instance.GetPaymentGoodsListByChannelTypeAndGoodsType(_curChannelType, _curPaymentGoodsType, OnPaymentGoodsChipsListSucceCallback);
            } else if(_curPaymentGoodsType == PaymentGoodsType.Gem) {
                _paymentGemScrollView.SetListItemCount(0);
                Singleton<PaymentInfo>.Instance.GetPaymentGoodsListByChannelTypeAndGoodsType(_curChannelType, _curPaymentGoodsType, OnPaymentGoodsGemListSucceCallback);
            }
        }

        private LoopListViewItem2 OnGetChipsItemByIndex(LoopListView2 listView, int index) {
            return GetPaymentItemByType(listView, index, PaymentGoodsType.Chips);
        }

        private LoopListViewItem2 OnGetGemItemByIndex(LoopListView2 listView, int index) {
            return GetPaymentItemByType(listView, index, PaymentGoodsType.Gem);
        }

        /// <summary>
        /// Picks the stored list that matches the view's goods type, and returns null for an index
        /// out of range or a null entry so no row is shown. Otherwise each row is taken from the
        /// view by the PaymentItem prefab name, wrapped in a new PaymentItem and filled with the
        /// entry and its index.
        /// </summary>
        private LoopListViewItem2 GetPaymentItemByType(LoopListView2 listView, int index, PaymentGoodsType type) {
            PaymentChannelGoodsInfo list = type == PaymentGoodsType.Chips ? _paymentChipsList : _paymentGemList;
            if(index < 0 || index >= list.itemList.Count) {
                return null;
            }

            PaymentGoodsItemData itemData = list.itemList[index];
            if(itemData == null) {
                return null;
            }

            LoopListViewItem2 item = null;

            item = listView.NewListViewItem("PaymentItem");
            PaymentItem itemScript = new PaymentItem(item.transform);
            if(item.IsInitHandlerCalled == false) {
                item.IsInitHandlerCalled = true;
            }

            itemScript.UpdateSetDataToItem(itemData, index);

            return item;
        }

        private void OnClickCloseBtn() {
            // A window opened with needQuitGame raises the bankrupt-quit event before closing. The
            // flag is then cleared, so the event fires at most once per opening.
            if(_needQuitGame) {
                EventCenter.Invoke("LobbyEventNames.EvtBankruptQuitGame", null);
            }
            _needQuitGame = false;
            Close();
        }

        private void OnRecoreClick() {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UIPaymentRecord.Instance.Open();
        }

        /// <summary>
        /// Reads balances from Global.user. The optional argument lets the same method serve as an
        /// event handler and as a direct call on show.
        /// </summary>
        private void OnUpdateUserInfo(object agr = null) {
            _userChipsLabel.text = Global.user.chips.FormatThousands();

            _userGemLabel.text = Global.user.gem.FormatToThousands();
            _focaLabel.text = Global.user.foca.FormatThousands();
        }

        protected override void OnClose() {
            base.OnClose();

            _needQuitGame = false;

            // Stops the loading animation in case a goods request was still pending when the
            // window closed.
            _miniLoading.StopLoadingAnim();
        }
    }
}
