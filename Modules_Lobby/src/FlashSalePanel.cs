/*
 * Shows one flash-sale gift package inside a host window. On each show it hides the buy button,
 * starts a delayed loading indicator and requests the package info. When the reply arrives,
 * ShowInfo fills in the prices and chip count and starts a per-second countdown. The countdown
 * runs as a CoroutineProxy coroutine whose handle lives in _downTimeCor, so a later show, a close
 * or a destroy can stop it. When the count drops below zero it raises EVT_FLASE_SALE_TIME_END, and
 * buying reads the same package detail to open the payment selection.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

namespace Modules_Lobby
{
	public class FlashSalePanel : UIPanel
	{
		public override string Bundle
		{
			get { return "Modules_Lobby/FlashSaleModule/FlashSalePrefab/FlashSalePanel"; }
		}

		Button _buyBtn;
		Text _originalPrice;
		Text _hourText;
		Text _minuteText;
		Text _secondText;
		Text _chipsText;

		MiniLoading _miniLoading;
		/// <summary>
		/// Remaining time, treated as whole seconds: set once from the package end time, then
		/// lowered by one on each coroutine tick.
		/// </summary>
		long _downTime;
		Coroutine _downTimeCor;

		public FlashSalePanel(Transform parent) : base(parent)
		{
		}

		protected override void OnStart()
		{
			base.OnStart();
			_buyBtn = transform.Find("buyBtn").GetComponent<Button>();
			_originalPrice = transform.Find("originalPrice").GetComponent<Text>();
			_hourText = transform.Find("hourText").GetComponent<Text>();
			_minuteText = transform.Find("minuteText").GetComponent<Text>();
			_secondText = transform.Find("secondText").GetComponent<Text>();
			_chipsText = transform.Find("chipsText").GetComponent<Text>();

			_buyBtn.onClick.AddListener(OnClickBuyBtn);
			// The sound plays on pointer down, while the purchase runs from onClick, which fires
			// on release.
			_buyBtn.GetComponent<EventListener>().mOnPointerDownHandler = OnBuyClick;

			Transform loadTrans = transform.Find("MiniLoading");
			_miniLoading = new MiniLoading(loadTrans);
			// Stays hidden until ShowInfo has filled in real prices.
			_buyBtn.gameObject.SetActive(false);
		}

		void OnBuyClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			NativeAudioPlayer.Play("operate_btn_click.ogg");
		}

		protected override void OnShow()
		{
			base.OnShow();
			_buyBtn.gameObject.SetActive(false);
			_miniLoading.DelayShowLoading(0.5f);
			// On failure only the loading indicator stops, so the buy button stays hidden.
			GiftPackageInfo.ReqPackageInfoByType(GiftPackageType.FlashSale, ShowInfo, () => { _miniLoading.StopLoadingAnim(); });
		}

		void ShowInfo()
		{
			// The reply can arrive after the panel closed; returning here avoids filling closed UI
			// and starting a countdown after OnClose.
			if (!IsOpened)
				return;
			_miniLoading.StopLoadingAnim();
			var info = GiftPackageInfo.GetPackageDetailByType(GiftPackageType.FlashSale) as FlashPackageDetail;

			_originalPrice.text = Utils.FormatTHB(info.originPrice) + info.currency;
			_buyBtn.GetComponentInChildren<Text>().text = Utils.FormatTHB(info.discountPrice) + info.currency;
			_buyBtn.gameObject.SetActive(true);

			var rewards = info.GetRewardDatas();
			var chips = rewards.GetRewardCountByType(RewardItemType.chips);

			_chipsText.text = chips.FormatThousands();

			// Example: endTime 1000, now 940 gives 60, shown as 60 down to 0 (61 ticks) before the
			// end event. If the sale already ended, the loop never runs and the event fires at
			// once.
			_downTime = info.endTime - DateTimeUtils.GetTimeStamp();
			// Stops any earlier countdown so two coroutines never lower the shared _downTime
			// together.
			if (_downTimeCor != null)
			{
				CoroutineProxy.Stop(_downTimeCor);
			}

			_downTimeCor = CoroutineProxy.Start(DownTime());

			// Stores when the sale was viewed and clears the lobby red dot.
			UserPrefs.SetString("IsOpenFlashSaleToday", StringUtils.ToString(DateTimeUtils.GetTimeStamp()));
			LobbyMgr.Instance.UpdateFlashSaleRedDot(false);
		}

		IEnumerator DownTime()
		{
			while (_downTime >= 0)
			{
				var timeStr = DateTimeUtils.ConvertTime(_downTime);
				// The three colon-separated fields are read as hours, minutes and seconds.
				var times = timeStr.Split(':');
				_hourText.text = times[0];
				_minuteText.text = times[1];
				_secondText.text = times[2];
				_downTime -= 1;
				yield return new WaitForSeconds(1);
			}
			EventCenter.Invoke(LobbyEventNames.EVT_FLASE_SALE_TIME_END, null);
		}

		protected override void OnClose()
		{
			base.OnClose();
			// Stops the countdown so it neither updates hidden text nor fires the end event while
			// closed.
			if (_downTimeCor != null)
			{
				CoroutineProxy.Stop(_downTimeCor);
			}
			if (_miniLoading != null)
			{
				_miniLoading.StopLoadingAnim();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_downTimeCor != null)
			{
				CoroutineProxy.Stop(_downTimeCor);
			}
		}

		void OnClickBuyBtn()
		{
			// Reads the same detail ShowInfo used; the button is activated only in ShowInfo.
			FlashPackageDetail info = GiftPackageInfo.GetPackageDetailByType(GiftPackageType.FlashSale) as FlashPackageDetail;
			var fastShopParam = new UIPaymentSelectData();
			fastShopParam.payments = info.paymentList;
			fastShopParam.goodsName = Language.GetText($"GiftPackCenter.packName_{GiftPackageType.FlashSale}");
			fastShopParam.paymentType = MolCashcardPaymentType.shopGiftPkg;
			UIPaymentSelect.Instance.Open(fastShopParam);
		}
	}
}
