/*
 * Tabbed gift-package window. GiftPackCenterConfig holds a position and scale per package type for
 * the shared panel parent. UIGiftPackCenter lists the offered packages as toggle tabs in a
 * LoopListView2. On show it empties the list, requests the center data and, in ShowInfo, picks a
 * valid current type and sets the tab count. The list then builds each tab, and the tab matching
 * _currentType turns on, which opens or lazily creates that type's panel. Panels are cached per
 * type in _panels, closed when their tab turns off or the window closes, and destroyed with the
 * window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DummyWorld;
using SuperScrollView;

namespace Modules_Lobby
{
	public class GiftPackCenterConfig
	{
		/// <summary>
		/// Every type that can become an active tab needs an entry in both dictionaries; OnTabClick
		/// indexes them directly and throws KeyNotFoundException otherwise.
		/// </summary>
		public static Dictionary<GiftPackageType, Vector3> panelPositions = new Dictionary<GiftPackageType, Vector3>()
		{
			{ GiftPackageType.FirstCharge, new Vector3(72, 0) },
			{ GiftPackageType.FlashSale, new Vector3(124, -9) },
			{ GiftPackageType.JoyPlay, new Vector3(79, 0) },
        };

		public static Dictionary<GiftPackageType, Vector3> panelScales = new Dictionary<GiftPackageType, Vector3>()
		{
			{ GiftPackageType.FirstCharge, Vector3.one },
			{ GiftPackageType.FlashSale, new Vector3(0.9f, 0.9f) },
			{ GiftPackageType.JoyPlay, Vector3.one },
        };
	}

	public class UIGiftPackCenter : UISingletonWindow<UIGiftPackCenter>
	{
		public override WinType WinType
		{
			get { return WinType.FadeLarge; }
		}

		public override string Bundle
		{
			get { return "Modules_Lobby/GiftPackCenterModule/UIGiftPackCenter"; }
		}

		Dictionary<GiftPackageType, UIPanel> _panels;
		Transform _panelParent;
		LoopListView2 loopList;
		ToggleGroup _toggleGroup;
		MiniLoading _miniLoading;
		Button _closeBtn;
		bool _isBankrupt = false;
		GiftPackageType _currentType = GiftPackageType.FirstCharge;

		protected override void OnStart()
		{
			base.OnStart();

			var content = transform.Find("content");
			_closeBtn = content.Find("closeBtn").GetComponent<Button>();
			_closeBtn.onClick.AddListener(OnClickCloseBtn);

			loopList = content.Find("tabList").GetComponent<LoopListView2>();
			_panelParent = content.Find("panel");

			_toggleGroup = content.Find("tabList").GetComponent<ToggleGroup>();
			_panels = new Dictionary<GiftPackageType, UIPanel>();

			Transform loadTrans = content.Find("MiniLoading");
			_miniLoading = new MiniLoading(loadTrans);

			// Starts with zero items; ShowInfo sets the real count.
			loopList.InitListView(0, GetTabItemByIndex);
			popup.OnShowComplete += OnShowComplete;
		}

		void OnShowComplete()
		{
			// Turns scrolling back on only after the show animation, undoing the disable in
			// OnShow.
			loopList.GetComponent<ScrollRect>().enabled = true;
		}

		protected override void AddEventListeners()
		{
			base.AddEventListeners();
			EventCenter.AddListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, RefreshGiftPkgCenter);
			EventCenter.AddListener(LobbyEventNames.EVT_FLASE_SALE_TIME_END, RefreshGiftPkgCenter);
		}

		protected override void RemoveEventListeners()
		{
			base.RemoveEventListeners();
			EventCenter.RemoveListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, RefreshGiftPkgCenter);
			EventCenter.RemoveListener(LobbyEventNames.EVT_FLASE_SALE_TIME_END, RefreshGiftPkgCenter);
		}

		/// <summary>
		/// While open, a payment delivery or the sale ending re-requests the center data and
		/// rebuilds the tabs.
		/// </summary>
		void RefreshGiftPkgCenter(object data)
		{
			if (IsOpened)
			{
				GiftPackageInfo.GiftpkgCenter(ShowInfo);
			}
		}

		protected override void OnShow()
		{
			base.OnShow();
			if (param != null)
			{
				_isBankrupt = (bool)param;
			}
			//这里这样处理是为了解决安卓打开ui的ios掉帧问题
			loopList.GetComponent<ScrollRect>().enabled = false;
			loopList.SetListItemCount(0);
			_miniLoading.DelayShowLoading(0.5f);
			// Success and failure both go to ShowInfo, so the loading indicator always stops and
			// an empty list closes the window.
			GiftPackageInfo.GetGiftpkgCenter(ShowInfo, ShowInfo);
		}

		LoopListViewItem2 GetTabItemByIndex(LoopListView2 listView, int index)
		{
			var tabConfig = GiftPackageInfo.GetCenterInfoList();
			// Returns null for an index outside the current list.
			if (index < 0 || index >= tabConfig.Count)
			{
				return null;
			}
			var itemData = tabConfig[index];
			if (itemData == null)
			{
				return null;
			}
			LoopListViewItem2 item = listView.NewListViewItem("TabItem");
			RefreshTabItem(item.transform, itemData);
			return item;
		}

		void RefreshTabItem(Transform tab, GiftPackBaseInfo itemData)
		{
			GiftPackageType type = (GiftPackageType)itemData.type;
			Toggle toggle = tab.GetComponent<Toggle>();
			toggle.transform.Find("unCheckText").GetComponent<Text>().text = Language.GetText($"GiftPackCenter.packName_{type}");
			toggle.transform.Find("checkText").GetComponent<Text>().text = Language.GetText($"GiftPackCenter.packName_{type}");
			toggle.group = _toggleGroup;
			// Clears old handlers so repeated refreshes of the same Toggle don't stack OnTabClick
			// calls.
			toggle.onValueChanged.RemoveAllListeners();
			toggle.onValueChanged.AddListener((bool isOn) => { OnTabClick(type, isOn, toggle); });
			// Setting false first makes the current type's tab go from off to on, so
			// onValueChanged fires and OnTabClick opens its panel.
			toggle.isOn = false;
			toggle.isOn = type == _currentType;
			var eventListener = tab.GetComponent<ClickEventListener>();
			eventListener.SetPointerDownHandler(OnTabClick);
		}

		void OnTabClick(GameObject go)
		{
			HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
		}

		void ShowInfo()
		{
			_miniLoading.StopLoadingAnim();

			List<GiftPackBaseInfo> giftPkgList = GiftPackageInfo.GetCenterInfoList();
			// FindIndex returns -1 when the current type is no longer offered.
			var giftPkgIndex = giftPkgList.FindIndex((GiftPackBaseInfo item) => { return item.type == (int)_currentType; });
			// Closes the panel of a type that has dropped out of the list.
			if (giftPkgIndex < 0 && _panels.ContainsKey(_currentType))
			{
				_panels[_currentType].Close();
			}
			if (giftPkgList.Count > 0)
			{
				if (giftPkgIndex < 0)
				{
					// Falls back to the first offered package.
					_currentType = (GiftPackageType)giftPkgList[0].type;
				}
			}
			else
			{
				UITopTip.Show(Language.GetText("GiftPackCenter.withoutGiftPack"), null, 2);
				Close();
				return;
			}

			// Setting the count makes the list rebuild its visible tabs through GetTabItemByIndex.
			loopList.SetListItemCount(giftPkgList.Count);
		}

		void SetToggleLabel(Toggle toggle)
		{
			if (toggle == null)
				return;

			toggle.transform.Find("unCheckText").gameObject.SetActive(!toggle.isOn);
			toggle.transform.Find("checkText").gameObject.SetActive(toggle.isOn);
		}

		public UIPanel GetPanelByType(GiftPackageType type)
		{
			UIPanel categoryPanel = null;
			// Other types get null, and OnTabClick then caches nothing.
			if (type == GiftPackageType.FirstCharge)
			{
				categoryPanel = new FirshChargePanel(_panelParent);
			}
			else if (type == GiftPackageType.JoyPlay)
			{
				categoryPanel = new JoyPlayGiftPackPanel(_panelParent);
			}
			else if (type == GiftPackageType.FlashSale)
			{
				categoryPanel = new FlashSalePanel(_panelParent);
			}
			return categoryPanel;
		}

		void OnTabClick(GiftPackageType type, bool isOn, Toggle toggle)
		{
			if (isOn)
			{
				if (_panels.ContainsKey(type))
				{
					_panels[type].Open(true);
				}
				else
				{
					UIPanel categoryPanel = GetPanelByType(type);
					if (categoryPanel != null)
					{
						// Created once per type and reused on later tab switches and reopenings.
						_panels[type] = categoryPanel;
						categoryPanel.Open(true);
					}
				}
				_currentType = type;
				// Example: FlashSale sets scale 0.9 and position (124, -9) on the shared parent.
				_panelParent.localScale = GiftPackCenterConfig.panelScales[type];
				_panelParent.localPosition = GiftPackCenterConfig.panelPositions[type];
			}
			else
			{
				if (_panels.ContainsKey(type))
				{
					_panels[type].Close();
				}
			}
			SetToggleLabel(toggle);
		}

		void OnClickCloseBtn()
		{
			if (_isBankrupt)
			{
				EventCenter.Invoke(LobbyEventNames.EVT_BANKRUPT_QUIT_GAME);
			}

			_isBankrupt = false;
			Close();
		}

		protected override void OnClose()
		{
			base.OnClose();
			_isBankrupt = false;
			// Panels are closed but kept in _panels, so the next show reuses them.
			foreach (var item in _panels)
			{
				item.Value.Close();
			}

			if (_miniLoading != null)
			{
				_miniLoading.StopLoadingAnim();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			foreach (var item in _panels)
			{
				if (item.Value != null)
				{
					item.Value.Destroy();
				}
			}
			_panels.Clear();
		}

		public static void PendingShow()
		{
			// Queues the singleton with whatever param it currently holds.
			PopupMgr.Instance.AddToPendingQueue(UISingletonWindow<UIGiftPackCenter>.Instance, UISingletonWindow<UIGiftPackCenter>.Instance.param);
		}
	}
}
