/*
 * Shows the current lucky-charge period: the reward pack with its buy button, the period number,
 * the sell count, a countdown, and a scrolling brief list of records. OnStart binds the child
 * nodes and button handlers once. OnShow shows a delayed loading indicator and calls ReqAllData,
 * which asks LuckyChargeInfo for the result, the info and the records. Their callbacks read the
 * cached data back through LuckyChargeInfo's getters and fill ShowPackInfo, ShowLottery and the
 * list. Lobby events, countdown expiry and resuming from pause all request data again. All four
 * lobby-event handlers except ShowRedDot return early when the window is not opened.
 */
using System.Collections.Generic;
using ValleZo;
using WinType = DummyWorld.WinType;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using SuperScrollView;
using System;
using System.Linq;

namespace Modules_Lobby
{
	public class UILuckyCharge : UISingletonWindow<UILuckyCharge>
	{
		private Button _returnBtn;
		private Button _myRecordBtn;
		private Button _helpBtn;
		private Button _buyBtn;
		private Button _moreBtn;

		private Transform _recordBriefNode;
		private Text _periodsLb;
		private Text _sellCountLb;
		private UIDownTimeLabel _remainTimeLb;
		private UINetImage _lotteryRewardIcon;
		private GameObject _inLotteryNode;
		private SkeletonGraphic _waitingLotteryAnim;

		private Text _lotteryNumberLb;
		private Text _descLb;
		/// <summary>
		/// Pooled reward views that ShowPackInfo reuses in order; views beyond the current reward
		/// count are hidden, not destroyed.
		/// </summary>
		private List<GoodsRewardItemBase> rewardItems = new List<GoodsRewardItemBase>();
		private Transform _rewardParent;
		private Transform _rewardItemPrefab;
		private GameObject _myRecordRedDot;

		private Transform _recordParent;
		private Transform _recordItemPrefab;

		private LoopListView2 _loopListView;
		/// <summary>
		/// Keyed by the Unity instance ID of a list item, so a recycled list item keeps the same
		/// LuckChargeRecordBriefItem wrapper instead of getting a new one.
		/// </summary>
		private Dictionary<int, LuckChargeRecordBriefItem> _itemList = new Dictionary<int, LuckChargeRecordBriefItem>();
		private MiniLoading _miniLoading;

		public override string Bundle
		{
			get { return "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyCharge"; }
		}

		public override WinType WinType
		{
			get { return WinType.Bigger; }
		}

		protected override void OnStart()
		{
			base.OnStart();

			Transform content = transform.Find("content");
			_returnBtn = content.Find("returnBtn").GetComponent<UnityEngine.UI.Button>();
			_myRecordBtn = content.Find("myRecordBtn").GetComponent<UnityEngine.UI.Button>();
			_helpBtn = content.Find("helpBtn").GetComponent<UnityEngine.UI.Button>();
			_myRecordRedDot = content.Find("myRecordBtn/redDot").gameObject;

			Transform lotteryNode = content.Find("lotteryNode");
			_periodsLb = lotteryNode.Find("periods").GetComponent<UnityEngine.UI.Text>();
			_sellCountLb = lotteryNode.Find("sellCount").GetComponent<UnityEngine.UI.Text>();
			_remainTimeLb = lotteryNode.Find("remainTime").GetComponent<UIDownTimeLabel>();
			Image lotteryImage = lotteryNode.Find("reward").GetComponent<UnityEngine.UI.Image>();
			_lotteryRewardIcon = new UINetImage(lotteryImage);

			Transform packNode = content.Find("packNode");
			_lotteryNumberLb = packNode.Find("lotteryNumber").GetComponent<UnityEngine.UI.Text>();
			_descLb = packNode.Find("desc").GetComponent<UnityEngine.UI.Text>();
			_buyBtn = packNode.Find("buyBtn").GetComponent<UnityEngine.UI.Button>();
			_rewardParent = packNode.Find("rewardList/Viewport/Content");
			_rewardItemPrefab = packNode.Find("rewardList/RewardItem");
			// The template stays hidden; only the clones made in ShowPackInfo appear in the reward
			// list.
			_rewardItemPrefab.gameObject.SetActive(false);

			_recordBriefNode = content.Find("recordBriefNode");
			_moreBtn = _recordBriefNode.Find("moreBtn").GetComponent<UnityEngine.UI.Button>();
			_loopListView = _recordBriefNode.Find("briefList").GetComponent<LoopListView2>();
			// The list starts with zero items; ReqAllData sets the real count once the records
			// arrive.
			_loopListView.InitListView(0, OnGetItemByIndex);

			_returnBtn.onClick.AddListener(Close);
			_myRecordBtn.onClick.AddListener(OnClickRecordBtn);
			_helpBtn.onClick.AddListener(OnClickHelpBtn);
			_buyBtn.onClick.AddListener(OnClickBuyBtn);
			_moreBtn.onClick.AddListener(OnClickMoreBtn);

			Transform miniLoadingT = transform.Find("MiniLoading");
			_miniLoading = new MiniLoading(miniLoadingT);

			_inLotteryNode = content.Find("inLotteryNode").gameObject;
			_waitingLotteryAnim = content.Find("inLotteryNode/anim").GetComponent<SkeletonGraphic>();
			_waitingLotteryAnim.Initialize(false);
		}

		protected override void AddEventListeners()
		{
			base.AddEventListeners();
			EventCenter.AddListener("LobbyEventNames.EvtLuckyPayOpen", LuckyPayOpen);
			EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowRedDot);
			EventCenter.AddListener("LobbyEventNames.EvtLuckyPayNextPeriodOpen", LuckyPayNextPeriodOpen);
			EventCenter.AddListener("LobbyEventNames.EvtLuckyPayCodeSoldOut", LuckyPaySoldOut);
			EventCenter.AddListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
		}

		protected override void RemoveEventListeners()
		{
			base.RemoveEventListeners();
			EventCenter.RemoveListener("LobbyEventNames.EvtLuckyPayOpen", LuckyPayOpen);
			EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowRedDot);
			EventCenter.RemoveListener("LobbyEventNames.EvtLuckyPayNextPeriodOpen", LuckyPayNextPeriodOpen);
			EventCenter.RemoveListener("LobbyEventNames.EvtLuckyPayCodeSoldOut", LuckyPaySoldOut);
			EventCenter.RemoveListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
		}

		/// <summary>
		/// Requests everything again with isTimeEnd true and closes the payment selector if it is
		/// open.
		/// </summary>
		private void LuckyPayOpen(object data)
		{
			if (!IsOpened) {
				return;
			}
			ReqAllData(true);
			UISingletonWindow<UIPaymentSelect>.Instance.Close();
		}

		/// <summary>
		/// Only the period info is refreshed here; the record list is not requested again.
		/// </summary>
		private void LuckyPayNextPeriodOpen(object data)
		{
			if (!IsOpened) {
				return;
			}
			ReqLuckyChargeInfo();
			UISingletonWindow<UIPaymentSelect>.Instance.Close();
		}

		private void LuckyPaySoldOut(object data)
		{
			if (!IsOpened) {
				return;
			}
			ReqLuckyChargeInfo();
			UISingletonWindow<UIPaymentSelect>.Instance.Close();
		}

		/// <summary>
		/// A delivered payment refreshes only the info, which updates the buy button and sell
		/// count; the payment selector is left alone.
		/// </summary>
		private void OnPayDeliverd(object data)
		{
			if (!IsOpened) {
				return;
			}
			ReqLuckyChargeInfo();
		}

		/// <summary>
		/// The null default lets OnShow call this directly as well as use it as an event handler.
		/// </summary>
		private void ShowRedDot(object data = null)
		{
			_myRecordRedDot.SetActive(LobbyMgr.Instance.GetLobbyRedDotValue("luckyPay"));
		}

		protected override void OnShow()
		{
			base.OnShow();
			// Both the success and the failure callback of ReqLuckyChargeInfo stop this indicator.
			ShowMiniLoad();
			ReqAllData(false);
			ShowRedDot();

			// This pause listener is removed in OnClose, so it is active only while the window is
			// shown.
			AppManager.Instance.AddGamePauseEvent(OnGamePauseEvent);
		}

		/// <summary>
		/// Both panels are redrawn only on success; on failure only the loading indicator is
		/// stopped and the old contents stay.
		/// </summary>
		private void ReqLuckyChargeInfo()
		{
			LuckyChargeInfo.ReqLuckyChargeInfo(() =>
			{
				LuckyChargeData data = LuckyChargeInfo.GetLuckyChargeData();
				StopMiniLoad();
				ShowPackInfo();
				ShowLottery();
			}, () =>
			{
				StopMiniLoad();
			});
		}

		/// <summary>
		/// isTimeEnd is passed straight to ReqLuckyChargeResult. It is false on the first show and
		/// true after countdown expiry, the open event or resuming. The result request has no
		/// callback here.
		/// </summary>
		private void ReqAllData(bool isTimeEnd)
		{
			LuckyChargeInfo.ReqLuckyChargeResult(isTimeEnd);

			ReqLuckyChargeInfo();
			LuckyChargeInfo.ReqLuckyChargeRecord(() =>
			{
				List<LuckyChargeRecordData> recordList = LuckyChargeInfo.GetLuckyChargeRecord();
				// The brief section is hidden when there are no records. The list is moved back to
				// the first item before its count is reset.
				_recordBriefNode.gameObject.SetActive(recordList.Count > 0);
				_loopListView.MovePanelToItemIndex(0, 0);
				_loopListView.SetListItemCount(recordList.Count);
			});
		}

		/// <summary>
		/// For example, 3 rewards with 5 pooled views reuse views 0 to 2 and hide views 3 and 4.
		/// With 6 rewards and 5 pooled views, one new clone is made and added to the pool.
		/// </summary>
		private void ShowPackInfo()
		{
			LuckyChargeData data = LuckyChargeInfo.GetLuckyChargeData();
			List<GoodsRewardItem> rewardList = data.GetRewardItem();
			for (int i = 0; i < rewardList.Count; i++) {
				GoodsRewardItemBase rewardItem = null;
				if (i < rewardItems.Count) {
					rewardItem = rewardItems[i];
				} else {
					Transform itemT = UnityEngine.Object.Instantiate(_rewardItemPrefab);
					rewardItem = new GoodsRewardItemBase(itemT);
					// The false argument keeps the clone's local layout values instead of its
					// world position; its scale is then reset to one.
					itemT.SetParent(_rewardParent, false);
					itemT.localScale = Vector3.one;
					rewardItems.Add(rewardItem);
				}
				rewardItem.Show(rewardList[i]);
			}
			for (int i = rewardList.Count; i < rewardItems.Count; i++) {
				rewardItems[i].Hide();
			}

			_lotteryNumberLb.text = Language.GetText("LuckyCharge.luckyCode", data.lotteryCount);
			_descLb.text = Language.GetText("LuckyCharge.giveTimes", data.lotteryCount);

			NormalButton normalBtn = _buyBtn.GetComponent<NormalButton>();
			Text btnText = _buyBtn.GetComponentInChildren<Text>();
			// The buy button is enabled only when the status is Running, the pack is not sold out
			// and remainTime is above zero. Every other case shows a grey, disabled button with a
			// waiting or sold-out label.
			if (data.status != (int)LuckyChargeStatus.Running) {
				normalBtn.ButtonType = NormalBtnStyle.GrayWithShadow;
				btnText.text = Language.GetText("LuckyCharge.waitStart", true);
				_buyBtn.interactable = false;
			}
			else {
				if (!data.isSoldOut && data.remainTime > 0) {
					normalBtn.ButtonType = NormalBtnStyle.Orange;
					if (data.paymentList != null && data.paymentList.Count > 0) {
						// The price comes from the first payment entry only; the label is blank
						// when there are no payments.
						btnText.text = Language.GetText("LuckyCharge.luckyChargePrice", Utils.FormatTHB(data.paymentList[0].price) + data.paymentList[0].currency);
					} else {
						btnText.text = "";
					}
					_buyBtn.interactable = true;
				} else {
					normalBtn.ButtonType = NormalBtnStyle.GrayWithShadow;
					btnText.text = Language.GetText("LuckyCharge.soldOut", true);
					_buyBtn.interactable = false;
				}
			}
		}

		/// <summary>
		/// A Running period with time left starts a countdown that calls ReqAllData(true) when it
		/// ends. A Running period with no time left shows the drawing animation and closes the
		/// payment selector. WaitingNextPeriodes counts down startRemainTime and then refreshes
		/// only the info. Any other status clears the timer text.
		/// </summary>
		private void ShowLottery()
		{
			LuckyChargeData data = LuckyChargeInfo.GetLuckyChargeData();
			_periodsLb.text = Language.GetText("LuckyCharge.luckyPeriods", data.periods);
			_inLotteryNode.SetActive(false);
			if (data.status == (int)LuckyChargeStatus.Running) {
				// The lobby manager gets the same remaining time on every refresh.
				LobbyMgr.Instance.SetLuckyChargeTime(data.remainTime);
				if (data.remainTime > 0) {
					_remainTimeLb.StartDownTime(data.remainTime, Language.GetText("LuckyCharge.remainTime", true), () =>
					{
						ReqAllData(true);
					});
				}
				else {
					_inLotteryNode.SetActive(true);
					_waitingLotteryAnim.AnimationState.SetAnimation(0, "play", true);
					_remainTimeLb.SetText("");
					UISingletonWindow<UIPaymentSelect>.Instance.Close();
				}
			}
			else if (data.status == (int)(LuckyChargeStatus.WaitingNextPeriodes)) {
				// While waiting, the lobby manager gets the time until the next period starts
				// rather than remainTime.
				LobbyMgr.Instance.SetLuckyChargeTime(data.startRemainTime);
				if (data.startRemainTime > 0) {
					_remainTimeLb.StartDownTime(data.startRemainTime, Language.GetText("LuckyCharge.startRemainTime", true), () =>
					{
						ReqLuckyChargeInfo();
					});
				}
				else {
					_remainTimeLb.SetText("");
				}
			}
			else {
				_remainTimeLb.SetText("");
			}

			// The sell count is visible only while Running, but its text is updated in every
			// status.
			_sellCountLb.gameObject.SetActive(data.status == (int)LuckyChargeStatus.Running);
			_sellCountLb.text = Language.GetText("LuckyCharge.sellCount", data.sellCount);
			_lotteryRewardIcon.ShowImage(data.lotteryRewardUrl);
		}

		/// <summary>
		/// Returns null when the record list is missing or the index is past its end. Otherwise it
		/// takes a pooled item and fills it from the cached record at that index.
		/// </summary>
		private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
		{

			List<LuckyChargeRecordData> penRecordList = LuckyChargeInfo.GetLuckyChargeRecord();
			if (penRecordList == null || index >= penRecordList.Count) {
				return null;
			}
			LuckyChargeRecordData data = penRecordList[index];

			LoopListViewItem2 itemObj = listView.NewListViewItem("RecordItem");
			LuckChargeRecordBriefItem item = null;
			int instanceId = itemObj.GetInstanceID();
			if (_itemList.ContainsKey(instanceId)) {
				item = _itemList[instanceId];
			}
			else {
				item = new LuckChargeRecordBriefItem(itemObj.transform);
				_itemList.Add(instanceId, item);
			}

			item.Show(data);
			return itemObj;
		}

		#region Button Event

		private void OnClickRecordBtn()
		{
			HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
			UILuckyLotteryMyRecord.Instance.Open();
		}

		private void OnClickHelpBtn()
		{
			HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
			UILuckyChargeRule.Instance.Open();
		}

		private void OnClickBuyBtn()
		{
			// The payment list and pack name come from the cached data of the last successful info
			// request.
			LuckyChargeData data = LuckyChargeInfo.GetLuckyChargeData();
			UIPaymentSelectData selectData = new UIPaymentSelectData();
			selectData.payments = data.paymentList;
			selectData.goodsName = data.name;
			selectData.paymentType = MolCashcardPaymentType.shopGiftPkg;
			UIPaymentSelect.Instance.Open(selectData);
		}

		private void OnClickMoreBtn()
		{
			HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
			UILuckyLotteryRecord.Instance.Open();
		}

		#endregion

		private void ShowMiniLoad()
		{
			if (_miniLoading != null) {
				// Passes a 0.5 second delay to DelayShowLoading.
				_miniLoading.DelayShowLoading(0.5f);
			}
		}
		private void StopMiniLoad()
		{
			if (_miniLoading != null) {
				_miniLoading.StopLoadingAnim();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The null checks in ShowMiniLoad and StopMiniLoad make later calls do nothing after
			// this.
			_miniLoading = null;
		}

		private void OnGamePauseEvent(bool isOnPause)
		{
			// Only resuming (isOnPause false) triggers a refresh. It uses isTimeEnd true because a
			// countdown may have run out while the game was paused.
			if (!isOnPause) {
				ReqAllData(true);
			}
		}

		protected override void OnClose()
		{
			base.OnClose();
			AppManager.Instance.RemoveGamePauseEvent(OnGamePauseEvent);
			StopMiniLoad();
		}
	}
}
