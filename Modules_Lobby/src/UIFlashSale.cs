/*
 * Standalone window that hosts one FlashSalePanel under content/panel and opens, closes and
 * destroys it along with itself. It closes when the sale countdown ends or a payment delivery
 * event arrives. An optional bool param marks a bankrupt context, in which the close button also
 * raises the bankrupt quit event.
 */
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
	public class UIFlashSale : UISingletonWindow<UIFlashSale>
	{
		public override string Bundle
		{
			get { return "Modules_Lobby/FlashSaleModule/FlashSalePrefab/UIFlashSale"; }
		}

		public override WinType WinType
		{
			get { return WinType.FadeLarge; }
		}

		Transform _panelParent;
		FlashSalePanel _salePanel;
		Button _closeBtn;
		bool _isBankrupt = false;
		
		protected override void AddEventListeners()
		{
			base.AddEventListeners();
			EventCenter.AddListener(LobbyEventNames.EVT_FLASE_SALE_TIME_END, OnFlashSaleTimeEnd);
			EventCenter.AddListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, OnPayDeliverd);
		}

		protected override void RemoveEventListeners()
		{
			base.RemoveEventListeners();
			EventCenter.RemoveListener(LobbyEventNames.EVT_FLASE_SALE_TIME_END, OnFlashSaleTimeEnd);
			EventCenter.RemoveListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, OnPayDeliverd);
		}

		void OnPayDeliverd(object data)
		{
			Close();
		}

		protected override void OnStart()
		{
			base.OnStart();
			var content = transform.Find("content");
			_closeBtn = content.Find("closeBtn").GetComponent<Button>();
			_panelParent = content.Find("panel");
			_salePanel = new FlashSalePanel(_panelParent);
			_closeBtn.onClick.AddListener(OnClickCloseBtn);
		}

		protected override void OnShow()
		{
			base.OnShow();
			if (param != null)
			{
				// Holds only until the window closes, because both close paths reset it.
				_isBankrupt = (bool)param;
			}
			_salePanel.Open();
		}

		void OnFlashSaleTimeEnd(object data)
		{
			// Ignores the event while the window is closed.
			if (IsOpened)
			{
				Close();
			}
		}

		void OnClickCloseBtn()
		{
			if (_isBankrupt)
			{
				// Raised only from the close button, not when the window closes itself.
				EventCenter.Invoke(LobbyEventNames.EVT_BANKRUPT_QUIT_GAME);
			}

			_isBankrupt = false;
			Close();
		}

		protected override void OnClose()
		{
			base.OnClose();
			_isBankrupt = false;
			_salePanel.Close();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_salePanel.Destroy();
			_salePanel = null;
		}
	}
}
