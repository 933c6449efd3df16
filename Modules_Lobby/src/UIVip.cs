/*
 * A singleton lobby window with a top bar showing chips, gem and lucky-card counts, and three
 * tabbed panels (privilege, gift, shop) kept in a dictionary keyed by VipFuncType. OnStart finds
 * the child nodes, wraps each panel while it is hidden, and routes every tab toggle to
 * OnClickToggle, which opens or closes the matching panel. OnShow chooses the starting tab from
 * param, with privilege as the default, and then refreshes the red dot and balances. While
 * registered, the event-center listeners keep balances, red dot, gift-tab visibility and panel
 * data current. OnUpdate drives the open privilege and gift panels each frame; OnClose refreshes
 * and closes every panel, and OnDestroy destroys them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.Events;
using DummyWorld;

namespace Modules_Lobby
{
    //===========================================
    // Vip窗口
    //===========================================
    public class UIVip : UISingletonWindow<UIVip>
    {
        // 窗口类型
        public override WinType WinType { get { return WinType.Mid; } }
        // 窗口资源路径
        public override string Bundle { get { return "Modules_Lobby/VipModule/VipPrefab/UIVip"; } }
        // 顶部使用按钮
        private Button _returnBtn;      // 返回按钮
        private Button _shopBtn;        // 充值按钮
        private Text _chipsValue;       // 金币
        private Text _gemValue;         // gem
        private Text _luckCardValue;    // 幸运卡
        private GameObject _luckCardNode;    // 幸运卡节点
        // 左边Tab使用按钮
        private UIToggleExt _privilegeTab;   // vip特权
        private UIToggleExt _giftTab;        // vip礼包
        private UIToggleExt _shopTab;        // vip商城
        private GameObject _privilegeRedDot; // vip特权红点
        /// <summary>
        /// Used by ChipsIconNodePos for its world position; it stays null until OnStart assigns it,
        /// and the property then falls back to the lobby's position.
        /// </summary>
        private Transform _chipsNode;
        //vip收益icon到财产条下方的借点

        private Dictionary<VipFuncType, UIPanelExt> _panels = new Dictionary<VipFuncType, UIPanelExt>();    // tab panel
        /// <summary>
        /// The privilege and gift panels are also kept as typed fields so OnUpdate can call their
        /// LateUpdate; the shop panel lives only in the dictionary.
        /// </summary>
        private VipPrivilegePanel _vipPrivilegePanel;
        private VipGiftPanel _vipGiftPanel;

        protected override void OnStart()
        {
            base.OnStart();

            Transform content = this.transform.Find("content");
            Transform topNode = content.Find("topNode");
            Transform leftNode = content.Find("leftNode");

            _returnBtn = topNode.Find("returnBtn").GetComponent<Button>();
            _shopBtn = topNode.Find("shopBtn").GetComponent<Button>();
            _chipsNode = topNode.Find("chipsNode");
            _chipsValue = topNode.Find("chipsNode/chipsValue").GetComponent<Text>();
            _gemValue = topNode.Find("gemNode/gemValue").GetComponent<Text>();
            _luckCardValue = topNode.Find("luckCardNode/luckCardValue").GetComponent<Text>();
            _luckCardNode = topNode.Find("luckCardNode").gameObject;

            _privilegeTab = new UIToggleExt(leftNode.Find("privilegeTab"));
            _giftTab = new UIToggleExt(leftNode.Find("giftTab"));
            _shopTab = new UIToggleExt(leftNode.Find("shopTab"));
            _privilegeRedDot = leftNode.Find("privilegeTab/redDot").gameObject;

            GameObject privilegePanel = content.Find("privilegePanel").gameObject;
            // Each panel object is deactivated before it is wrapped, so no panel shows until its
            // tab turns on.
            privilegePanel.SetActive(false);
            _vipPrivilegePanel = new VipPrivilegePanel(privilegePanel, content);
            _panels.Add(VipFuncType.privilege, _vipPrivilegePanel);

            GameObject giftPanel = content.Find("giftPanel").gameObject;
            giftPanel.SetActive(false);
            _vipGiftPanel = new VipGiftPanel(giftPanel, content);
            _panels.Add(VipFuncType.gift, _vipGiftPanel);

            GameObject shopPanel = content.Find("shopPanel").gameObject;
            shopPanel.SetActive(false);
            _panels.Add(VipFuncType.shop, new VipShopPanel(shopPanel, content));

            _returnBtn.onClick.AddListener(OnClickReturnBtn);
            _shopBtn.onClick.AddListener(OnClickShopBtn);

            // Each toggle passes itself and its own VipFuncType, so one handler serves all three
            // tabs.
            _privilegeTab.OnValueChanged((bool isOn) =>
            {
                OnClickToggle(_privilegeTab, isOn, VipFuncType.privilege);
            });
            _giftTab.OnValueChanged((bool isOn) =>
            {
                OnClickToggle(_giftTab, isOn, VipFuncType.gift);
            });
            _shopTab.OnValueChanged((bool isOn) =>
            {
                OnClickToggle(_shopTab, isOn, VipFuncType.shop);
            });

            // Lucky-card visibility is decided once, when the window is built, not on each show.
            _luckCardNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            VipInfo.VipLuckyPkgList();
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();

            // All three balance events go to ShowBaseInfo, which rewrites all three texts
            // whichever one changed.
            EventCenter.AddListener("LobbyEventNames.EvtUserLuckyCardChange", ShowBaseInfo);
            EventCenter.AddListener("LobbyEventNames.EvtUserChipsChange", ShowBaseInfo);
            EventCenter.AddListener("LobbyEventNames.EvtUserGemChange", ShowBaseInfo);
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowRedDot);
            EventCenter.AddListener("LobbyEventNames.EvtCheckVipGiftTab", CheckGiftTab);

            // A delivered payment reloads the privilege and shop panels through OnPayDeliverd.
            EventCenter.AddListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
        }

        protected override void RemoveEventListeners()
        {
            // Must remove exactly the event names and handlers added in AddEventListeners, or the
            // handlers stay subscribed after the window is gone.
            base.RemoveEventListeners();

            EventCenter.RemoveListener("LobbyEventNames.EvtUserLuckyCardChange", ShowBaseInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserChipsChange", ShowBaseInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserGemChange", ShowBaseInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowRedDot);
            EventCenter.RemoveListener("LobbyEventNames.EvtCheckVipGiftTab", CheckGiftTab);

            EventCenter.RemoveListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
        }

        protected override void OnShow()
        {
            base.OnShow();

            VipFuncType vipFuncType = VipFuncType.privilege;
            // A non-null param is unboxed as VipFuncType, so a value of any other type throws
            // InvalidCastException; opening with VipFuncType.shop turns only the shop tab on.
            if(param != null)
            {
                vipFuncType = (VipFuncType)param;
            }

            // Exactly one flag is true for the three known types; any other VipFuncType value
            // leaves all three tabs off.
            _privilegeTab.IsOn = vipFuncType == VipFuncType.privilege;
            _giftTab.IsOn = vipFuncType == VipFuncType.gift;
            _shopTab.IsOn = vipFuncType == VipFuncType.shop;

            ShowRedDot();
            ShowBaseInfo();
        }

        // 检查是否隐藏vip礼包功能
        private void CheckGiftTab(object data = null)
        {
            List<VipLuckyPkgData> luckyPackageList = VipInfo.GetVipPkgList();
            // The gift tab is hidden whenever VipInfo reports an empty package list.
            _giftTab.gameObject.SetActive(luckyPackageList.Count > 0);
        }
        // 显示红点
        private void ShowRedDot(object data = null)
        {
            // Reads the lobby red-dot flag stored under "vipLevelReward".
            _privilegeRedDot.gameObject.SetActive(LobbyMgr.Instance.GetLobbyRedDotValue("vipLevelReward"));
        }
        // 显示属性
        private void ShowBaseInfo(object data = null)
        {
            _chipsValue.text = Global.user.chips.FormatThousands();
            // Gem uses FormatToThousands, while chips and lucky cards use FormatThousands.
            _gemValue.text = Global.user.gem.FormatToThousands();
            _luckCardValue.text = Global.user.foca.FormatThousands();
        }

        private void OnPayDeliverd(object data)
        {
            // Ignored while the window is not open; the gift panel is not reloaded here.
            if (!IsOpened) return;

            UpdatePanelData(VipFuncType.privilege);
            UpdatePanelData(VipFuncType.shop);
        }

        /// <summary>
        /// 点击tab
        /// </summary>
        /// <param name="toggle"></param>
        /// <param name="isOn"></param>
        /// <param name="funcType"></param>
        private void OnClickToggle(UIToggleExt toggle, bool isOn, VipFuncType funcType)
        {
            Debug.Log("funcType = " + funcType + ", isOn = " + isOn);

            // A type with no entry in _panels is ignored, whether its tab turns on or off.
            if (isOn)
            {
                if (_panels.ContainsKey(funcType))
                {
                    _panels[funcType].Open();

                    if (funcType == VipFuncType.privilege)
                    {
                        // Only the privilege tab turns on the inherited isEnabledUpate flag when
                        // it opens.
                        isEnabledUpate = true;
                    }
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

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Only the privilege and gift panels get a per-frame call, and only while each is
            // open.
            if(_vipPrivilegePanel != null && _vipPrivilegePanel.IsOpened)
            {
                _vipPrivilegePanel.LateUpdate();
            }
            if (_vipGiftPanel != null && _vipGiftPanel.IsOpened)
            {
                _vipGiftPanel.LateUpdate();
            }
        }

        // 点击返回按钮
        private void OnClickReturnBtn()
        {
            Close();
        }

        // 点击充值按钮
        private void OnClickShopBtn()
        {
            // This window closes before the payment window opens.
            Close();
            UIPayment.Instance.Open();
        }

        //获取筹码icon的坐标（筹码对应移动过去）
        public Vector3 ChipsIconNodePos
        {
            get
            {
                if (this._chipsNode!=null)
                {
                    return _chipsNode.position;
                }
                // Used when this window has not built its top bar yet.
                return UISingletonWindow<UILobby>.Instance.ChipsIconNodePos;
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Each non-null panel is destroyed, and the dictionary is then emptied.
            foreach(var item in _panels)
            {
                if(item.Value != null)
                {
                    item.Value.Destroy();
                }
            }
            _panels.Clear();
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Every panel refreshes its data before closing, so it is current when the window
            // reopens.
            foreach (var item in _panels)
            {
                if (item.Value != null)
                {
                    item.Value.UpdateData();
                    item.Value.Close();
                }
            }
        }

        /// <summary>
        /// Public entry used to reload one tab's panel; a type with no panel is ignored.
        /// </summary>
        public void UpdatePanelData(VipFuncType vipFuncType)
        {
            if (_panels != null && _panels.ContainsKey(vipFuncType))
            {
                _panels[vipFuncType].UpdateData();
            }
        }
    }
}
