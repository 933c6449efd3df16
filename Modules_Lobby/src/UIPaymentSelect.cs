/*
 * Lets the player choose how to pay for a product. OnShow reads a UIPaymentSelectData from the
 * window parameter and splits its payments into two groups. Non-bank channels become PayTypeItem
 * rows. Bank channels sit behind one synthetic "iBanking" row, which opens a pop-up list of
 * BankTypeItem buttons. Every click goes to OnPayItemClick, which records analytics and starts
 * that channel's flow: a store purchase, the card input window, SMS, wallet, a bank payment, or
 * toggling the bank list. When local pay is off, or only one plain channel remains, the choice is
 * made automatically and the window closes.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Modules_Lobby
{
	/// <summary>
	/// One payment option. goodsId and productId are used only by their store's flow, and the
	/// two-argument constructor builds the synthetic iBanking row with only id and channel set.
	/// </summary>
	public class PaymentInfoItem
	{
		public string id;
		public string channel;
		public string goodsId; // appstore 用到
		public string productId; // 谷歌支付用
		public int price;
		public string currency;

		public PaymentInfoItem()
		{
		}

		public PaymentInfoItem(string id, string channel)
		{
			this.id = id;
			this.channel = channel;
		}
	}

	/// <summary>
	/// Read from the window parameter in OnShow; isNeedUpLoadCilck decides whether a non-bank click
	/// is also reported through CommonFuncInfo.PayPreClick.
	/// </summary>
	public class UIPaymentSelectData
	{
		public List<PaymentInfoItem> payments;
		public string goodsName;
		public string paymentOrigin;
		public MolCashcardPaymentType paymentType;
		public bool isNeedUpLoadCilck;
	}

	public class UIPaymentSelect : UISingletonWindow<UIPaymentSelect>
	{
		/// <summary>
		/// One row in the channel list. The arrow and selected background are used only by the
		/// iBanking row: Show shows the arrow only for that channel, and Select does nothing for
		/// other channels.
		/// </summary>
		class PayTypeItem
		{
			public Transform transform;
			public GameObject gameObject;
			Button _itemBtn;
			GameObject _bg;
			GameObject _selectBg;
			GameObject _arrow;
			Image _icon;
			ObjectCache _spriteCache;

			PaymentInfoItem _data;
			Action<PaymentInfoItem> _itemClickCallback;

			public PayTypeItem(Transform tr)
			{
				transform = tr;
				gameObject = tr.gameObject;
				_bg = transform.Find("bg").gameObject;
				_selectBg = transform.Find("selectBg").gameObject;
				_icon = transform.Find("icon").GetComponent<Image>();
				_arrow = transform.Find("arrow").gameObject;
				_spriteCache = transform.GetComponent<ObjectCache>();
				
				_itemBtn = transform.GetComponent<Button>();
				_itemBtn.onClick.AddListener(OnClickItemBtn);

				_selectBg.SetActive(false);
				_arrow.SetActive(false);
			}

			/// <summary>
			/// Empty before the first Show; GetPayTypeItem finds rows by this value.
			/// </summary>
			public string Channel
			{
				get
				{
					if (_data != null)
					{
						return _data.channel;
					}

					return "";
				}
			}

			public void Show(PaymentInfoItem data, Action<PaymentInfoItem> itemClickCallback)
			{
				_data = data;
				_itemClickCallback = itemClickCallback;

				_icon.sprite = _spriteCache.GetSprite("payment_type_" + data.channel);
				_icon.SetNativeSize();

				gameObject.SetActive(true);
				_arrow.SetActive(data.channel == IBANKING);
			}

			public void Hide()
			{
				gameObject.SetActive(false);
			}

			/// <summary>
			/// Turns the arrow to -90 degrees over 0.2 s; Select turns it back to 0.
			/// </summary>
			public void UnSelect()
			{
				_selectBg.SetActive(false);
				_arrow.transform.DOLocalRotate(new Vector3(0, 0, -90), 0.2f, RotateMode.Fast);
			}

			public void Select()
			{
				if (_data.channel == IBANKING)
				{
					_selectBg.SetActive(true);
					_arrow.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f, RotateMode.Fast);
				}
			}

			void OnClickItemBtn()
			{
				HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
				_itemClickCallback?.Invoke(_data);
			}
		}

		/// <summary>
		/// One bank button in the pop-up list. ShowBankList creates these anew each time and keeps
		/// no reference to them, so they exist only as children of the list.
		/// </summary>
		class BankTypeItem
		{
			public Transform transform;
			public GameObject gameObject;
			Button _itemBtn;
			Image _icon;
			ObjectCache _spriteCache;

			PaymentInfoItem _data;
			Action<PaymentInfoItem> _itemClickCallback;

			public BankTypeItem(Transform tr)
			{
				transform = tr;
				gameObject = tr.gameObject;
				_icon = transform.Find("icon").GetComponent<Image>();

				_spriteCache = transform.GetComponent<ObjectCache>();
				_itemBtn = transform.GetComponent<Button>();
				_itemBtn.onClick.AddListener(OnClickItemBtn);
			}

			public void Show(PaymentInfoItem data, Action<PaymentInfoItem> itemClickCallback)
			{
				_data = data;
				_itemClickCallback = itemClickCallback;

				_icon.sprite = _spriteCache.GetSprite("payment_type_" + data.channel);
				_icon.SetNativeSize();

				gameObject.SetActive(true);
			}

			void OnClickItemBtn()
			{
				HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
				_itemClickCallback?.Invoke(_data);
			}
		}

		Transform _content;

		Transform _payTypeParent;
		Transform _bankTypeParent;

		GameObject _payItemPrefab;
		GameObject _bankItemPrefab;

		List<PayTypeItem> _payTypeItems = new List<PayTypeItem>();

		Transform _bottomNode;

		List<PaymentInfoItem> _nonBankPayments;
		List<PaymentInfoItem> _bankPayments;

		UIPaymentSelectData _data;

		private const string IBANKING = "iBanking";

		public override string Bundle => "Modules_Lobby/PaymentModule/PaymentPrefab/UIPaymentSelect";
		public override WinType WinType => WinType.lockWidth;

		protected override void OnStart()
		{
			base.OnStart();

			// Moves the window to the end of its parent's children, which in Unity UI draws it
			// above its siblings.
			transform.SetAsLastSibling();

			_content = transform.Find("content");
			_payTypeParent = _content.Find("list/Viewport/Content");
			_bankTypeParent = _content.Find("bankList");

			_payItemPrefab = _content.Find("PayItem").gameObject;
			_bankItemPrefab = _content.Find("BankItem").gameObject;

			// This is the same list node that slides in on show and slides out on a mask click.
			_bottomNode = _content.Find("list");

			// The bank pop-up starts hidden and opens only from the iBanking row.
			_bankTypeParent.gameObject.SetActive(false);
		}

		protected override void AddEventListeners()
		{
			base.AddEventListeners();
			EventCenter.AddListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
		}

		protected override void RemoveEventListeners()
		{
			base.RemoveEventListeners();
			EventCenter.RemoveListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
		}

		void OnPayDeliverd(object data)
		{
			Close();
		}

		protected override void OnShow()
		{
			base.OnShow();

			if (param != null)
			{
				_data = param as UIPaymentSelectData;
				// Each show with a parameter builds fresh lists, so options from an earlier show
				// do not carry over.
				_nonBankPayments = new List<PaymentInfoItem>();
				_bankPayments = new List<PaymentInfoItem>();

				List<PaymentInfoItem> payments = _data.payments;
				var app = NativeInterface.GetAppPackageName();
				for (int i = 0; i < payments.Count; i++)
				{
					if (!PaymentInfo.Instance.CheckIsBankChannel(payments[i].channel))
					{		
						// With local pay on, every non-bank channel is listed unless filtered
						// below. With it off, no list is built and the platform store is picked
						// directly.
						if (LobbyMgr.Instance.IsLocalPayOpen()) // 后台控制 针对 apple store
						{
							// The first clause already requires GooglePlay, so the apple
							// alternative never holds here. A payment is dropped only when the
							// package name contains "official", the channel is GooglePlay and the
							// device is an iPhone.
							if ((app.IndexOf("official") >= 0 && payments[i].channel == "GooglePlay")
								&& (((payments[i].channel == "GooglePlay") && Utils.IsIPhone())
								|| (payments[i].channel == "apple" && Utils.IsAndroid())))
							{
								// 需要屏蔽支付方式
							}
							else
							{
								_nonBankPayments.Add(payments[i]);
							}

						}
						else
						{
							// The first apple payment on iPhone, or the first GooglePlay payment
							// elsewhere, is clicked at once and the window closed; the break ends
							// the scan, so later entries are ignored.
							if (Utils.IsIPhone())
							{
								if (payments[i].channel == "apple")
								{
									OnPayItemClick(payments[i]);
									Close();
									break;
								} 
							}
							else
							{
								if (payments[i].channel == "GooglePlay")
								{
									OnPayItemClick(payments[i]);
									Close();
									break;
								}
							}
						}
					}
					else
					{
						// Bank channels are collected only when local pay is on.
						if (LobbyMgr.Instance.IsLocalPayOpen())
						{
							_bankPayments.Add(payments[i]);
						}	
					}
				}
				// All bank channels share one iBanking row, added last with id "-1".
				if (_bankPayments.Count > 0)
				{
					_nonBankPayments.Add(new PaymentInfoItem("-1", IBANKING));
				}
			}

			// With no option the window closes, and a single plain option starts at once. A lone
			// iBanking row still shows, so the bank list can be opened.
			if(_nonBankPayments.Count == 0)
			{
				Close();
			}
			else if (_nonBankPayments.Count == 1 && _nonBankPayments[0].channel != IBANKING)
			{
				OnPayItemClick(_nonBankPayments[0]);
				Close();
			}

			var bottomRectTransform = _bottomNode.GetComponent<RectTransform>();			
			// The bottom panel starts at -120 and eases up to -2 over 0.2 s.
			bottomRectTransform.AnchoredPositionY(-120);
			bottomRectTransform.DOAnchorPosY(-2, 0.2f).SetEase(Ease.OutCirc);

			// Rows are pooled: existing ones are reused in order, new copies are made only when
			// the list is longer, and extra rows are hidden below.
			for (int i = 0; i < _nonBankPayments.Count; i++)
			{
				PayTypeItem item;
				if (i < _payTypeItems.Count)
				{
					item = _payTypeItems[i];
				}
				else
				{
					GameObject copyGo = Instantiate(_payItemPrefab);
					copyGo.transform.SetParent(_payTypeParent, false);

					item = new PayTypeItem(copyGo.transform);
					_payTypeItems.Add(item);
				}

				item.Show(_nonBankPayments[i], OnPayItemClick);
			}

			for (int i = _nonBankPayments.Count; i < _payTypeItems.Count; i++)
			{
				_payTypeItems[i].Hide();
			}
		}

		void OnPayItemClick(PaymentInfoItem payData)
		{
			Debug.Log(payData.channel);
			
			// The iBanking row only opens the list, so it is neither tracked nor reported. Every
			// other choice closes the bank list first.
			if (payData.channel != IBANKING)
			{
				HideOrShowBankList(false);
				//上传通过玩家选择通道上传支付安装
				ThinkingAnalyticsSDK.TrackClickProduct(Global.CurrentSceneType.ToString(), payData.id, payData.channel, payData.price);
				
				if (_data.isNeedUpLoadCilck)
				{
					CommonFuncInfo.PayPreClick(1, payData.id);
				}
			}

			if (payData.channel == "GooglePlay")
			{
			  // If Google Play is not supported, a tip is shown and nothing is bought, though the
			  // click was already tracked above.
			  if(!GooglePayManager.IsSupport())
			   {
					UITopTip.Show(Language.GetText("Common.notSupportGooglePay", true), null);
					return;
			   }
			  GooglePayManager.Purchase("", payData.id, payData.goodsId, StringUtils.ToString(Global.user.uid), _data.paymentOrigin, payData.price, "", UIPayment.Instance.enterType);
			}
			else if (payData.channel == "12call" || payData.channel == "truemoney")
			{
				UIPaymentCardInputData data = new UIPaymentCardInputData();
				data.goodsName = _data.goodsName;
				// The shown price is the Utils.FormatTHB result with the currency string added
				// after it.
				data.goodsPrice = Utils.FormatTHB(payData.price) + payData.currency;
				data.channel = payData.channel;
				data.paymentType = _data.paymentType;
				data.paymentId = payData.id;
				UIPaymentCardInput.Instance.Open(data);
			}
			else if(payData.channel == "psms")
			{
				PaymentInfo.Instance.GetMolSmsPayUrl(payData.id);
			}
			else if (payData.channel == "truewallet")
			{
				PaymentInfo.Instance.PayByMolTrueWallet(payData.id);
			}
			else if (PaymentInfo.Instance.CheckIsBankChannel(payData.channel))
			{
				PaymentInfo.Instance.PayByMolBank(payData.id);
			}
			else if (payData.channel == "apple")
			{
				IPhoneNative.StartApplePurchase(payData.goodsId);
			}
			else if (payData.channel == IBANKING)
			{
				// The iBanking row toggles the bank list: it opens when hidden and closes when
				// shown.
				if (!_bankTypeParent.gameObject.activeSelf)
				{
					ShowBankList();
				}
				else
				{
					HideOrShowBankList(false);
				}
			}
		}

		/// <summary>
		/// Searches every pooled row, hidden ones included, and returns the first whose Channel
		/// matches, or null.
		/// </summary>
		PayTypeItem GetPayTypeItem(string channel)
		{
			for (int i = 0; i < _payTypeItems.Count; i++)
			{
				if (_payTypeItems[i].Channel == channel)
				{
					return _payTypeItems[i];
				}
			}
			return null;
		}

		void ShowBankList()
		{
			// Old bank buttons are removed and rebuilt from _bankPayments each time the list
			// opens.
			_bankTypeParent.gameObject.RemoveAllChildren();
			RectTransform rectTransform = _bankTypeParent.GetComponent<RectTransform>();

			var channelItem = GetPayTypeItem(IBANKING);

			for (int i = 0; i < _bankPayments.Count; i++)
			{
				GameObject copyGo = Instantiate(_bankItemPrefab);
				copyGo.transform.SetParent(_bankTypeParent, false);
				copyGo.transform.localScale = Vector3.one;

				BankTypeItem item = new BankTypeItem(copyGo.transform);
				item.Show(_bankPayments[i], OnPayItemClick);
			}

			// ShowBankList is reached only from an iBanking click, so that row exists. The list is
			// placed at the row's world position converted into _content's local space.
			Vector3 pos = _content.InverseTransformPoint(channelItem.transform.position);
			rectTransform.localPosition = new Vector3(pos.x, pos.y);

			HideOrShowBankList(true);

			// The list starts one height below and rises to y 20 over 0.5 s. For example, a list
			// 300 units high starts at -300, and a zero height falls back to -584.
			float toY = rectTransform.sizeDelta.y == 0 ? -584 : -rectTransform.sizeDelta.y;
			
			rectTransform.AnchoredPositionY(toY);
			rectTransform.DOAnchorPosY(20, 0.5f);
		}

		void HideOrShowBankList(bool isShow)
		{
			// Besides showing or hiding the list, this sets the iBanking row's selected look; the
			// row may be absent, hence the null check.
			_bankTypeParent.gameObject.SetActive(isShow);
			var channelItem = GetPayTypeItem(IBANKING);
			if (channelItem != null)
			{
				if (isShow)
				{
					channelItem.Select();
				}
				else
				{
					channelItem.UnSelect();
				}
			}
		}

		protected override void OnClickMask()
		{
			// A mask click while the bank list is open only closes the list. With the list closed,
			// the bottom panel slides back to -120 and the window closes when that tween
			// completes.
			if (_bankTypeParent.gameObject.activeSelf)
			{
				HideOrShowBankList(false);
			}
			else
			{
				RectTransform tran = _bottomNode.GetComponent<RectTransform>();
				tran.DOAnchorPosY(-120, 0.2f).SetEase(Ease.OutCirc).OnComplete(() =>
				{
					Close();
				});
			}
		}    

	}
}
