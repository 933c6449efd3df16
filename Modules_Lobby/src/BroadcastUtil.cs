/*
 * Routes server push messages into client state and UI. SystemMulticast handles messages that
 * concern this user, such as chips, gems, bankruptcy, payment delivery, switches and the exchange
 * guide. SystemBroadcast handles messages sent to everyone, such as speaker announcements,
 * jackpots, lucky-pay periods and hot-fix updates. Both parse the JSON, cast its "type" field to
 * an enum and dispatch to a private handler or an EventCenter event. Bankruptcy and exchange-guide
 * payloads that arrive when they cannot be shown are held in two fields. They are handed on later,
 * when the listeners registered in Init fire.
 */
using System;
using Common.Define;
using DummyWorld;
using DummyWorld.LobbySystem;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

namespace Modules_Lobby {
	
	public class BroadcastUtil : Singleton<BroadcastUtil> {
		
		/// <summary>
		/// Bankruptcy payload received outside the lobby, kept until CheckBankrupt or
		/// CheckBankruptWithMinBet consumes it; a newer message overwrites an unconsumed one.
		/// </summary>
		private JsonData bankrupData = null;
		
		/// <summary>
		/// Exchange-guide payload waiting for a moment when the notice can open; it is cleared only
		/// once the notice is actually shown.
		/// </summary>
		private JsonData exchangGuideData = null;
		
		/// <summary>
		/// Drops both pending payloads so nothing queued before the reset is shown afterwards.
		/// </summary>
		public void ClearAllData() {
			this.bankrupData = null;
			this.exchangGuideData = null;
		}
		
		/// <summary>
		/// Wires the pending-data checks to lobby events; until this runs, stored bankruptcy data
		/// is delivered only by direct calls, and the guide is retried only when another trigger
		/// message arrives.
		/// </summary>
		public void Init() {
			EventCenter.AddListener("LobbyEventNames.EvtCheckBankrupt", this.CheckBankrupt);
			EventCenter.AddListener("LobbyEventNames.EvtCheckBankruptWithMinBet", this.CheckBankruptWithMinBet);
			EventCenter.AddListener("LobbyEventNames.EvtOnLobbyWindowClose", this.OnWindowClose);
		}
		
		/// <summary>
		/// Each lobby window close is a retry point for the exchange guide, because a closed popup
		/// may leave the popup stack empty.
		/// </summary>
		private void OnWindowClose(object data) {
			this.CheckExchangeGuide();
		}
		
		/// <summary>
		/// Shows the guide only in the lobby, outside the novice guide, with the lucky-card feature
		/// on and no popup open. If any condition fails, or "product" is empty, the data stays
		/// pending for the next window close.
		/// </summary>
		public void CheckExchangeGuide() {
			if ( Global.CurrentSceneType == SceneType.Lobby && !NoviceGuideInfo.NeedShowGuide && this.exchangGuideData != null && LobbyMgr.Instance.IsShowLuckyCardFunc() ) {
				int count = UIManager.Instance.PopupStsck.Count;
				Debug.Log((" CheckExchangeGuide UIManager.Instance.PopupStsck.Count=" + count));
				if ( count == 0 ) {
					string text = StringUtils.ToString(this.exchangGuideData["product"], "");
					if ( !string.IsNullOrEmpty(text) ) {
						LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_1;
						LuckyCardGoodsItemData item = JsonMapper.ToObject<LuckyCardGoodsItemData>(text);
						UISingletonWindow<UILuckyCardNotice>.Instance.Open(item);
						// Cleared after opening so the notice appears once per trigger message.
						this.exchangGuideData = null;
					}
				}
			}
		}
		
		/// <summary>
		/// An absent or empty "chips" field leaves the balance untouched. During the novice-gift
		/// step with the guide open, the value is stored but the change event is suppressed.
		/// </summary>
		private void UpdateChips(JsonData msgObj) {
			if ( string.IsNullOrEmpty(StringUtils.ToString(msgObj["chips"], "")) ) {
				return;
			}
			Global.user.chips = StringUtils.ToLong(msgObj["chips"], 0L);
			if ( NoviceGuideInfo.CurStep == NoviceGuideStep.NoviceGift && UISingletonWindow<UINoviceGuide>.Instance.IsOpened ) {
				return;
			}
			EventCenter.Invoke("LobbyEventNames.EvtUserChipsChange", null);
		}
		
		private void UpdateGem(JsonData msgObj) {
			if ( string.IsNullOrEmpty(StringUtils.ToString(msgObj["gem"], "")) ) {
				return;
			}
			Global.user.gem = StringUtils.ToLong(msgObj["gem"], 0L);
			EventCenter.Invoke("LobbyEventNames.EvtUserGemChange", null);
		}
		
		/// <summary>
		/// Same pattern as chips and gems: update only when the field is present, then raise the
		/// lucky-card change event.
		/// </summary>
		private void UpdateFoca(JsonData msgObj) {
			if ( string.IsNullOrEmpty(StringUtils.ToString(msgObj["foca"], "")) ) {
				return;
			}
			Global.user.foca = StringUtils.ToLong(msgObj["foca"], 0L);
			EventCenter.Invoke("LobbyEventNames.EvtUserLuckyCardChange", null);
		}
		
		/// <summary>
		/// The bankrupt event fires in every scene, but the bankruptcy handling itself runs at once
		/// only in the lobby; elsewhere the payload waits in bankrupData.
		/// </summary>
		private void UpdateBankrupt(JsonData msgObj) {
			EventCenter.Invoke("LobbyEventNames.EvtUserBankrupt", msgObj);
			if ( Global.CurrentSceneType != SceneType.Lobby ) {
				this.bankrupData = msgObj;
			} else {
				BankruptInfo.OnReceiveBankrupt(msgObj);
			}
		}
		
		/// <summary>
		/// The optional bool says the player is below the minimum buy-in. Stored bankruptcy data
		/// takes priority and is consumed once; only without it does the flag lead to the
		/// lower-table tip.
		/// </summary>
		public void CheckBankrupt(object data = null) {
			bool isLessThanMinBuyin = false;
			if ( data != null ) {
				isLessThanMinBuyin = (bool)data;
			}
			CDebug.Log("CheckBankrupt");
			if ( this.bankrupData != null ) {
				CDebug.Log("CheckBankrupt  has bankrupData");
				BankruptInfo.OnReceiveBankrupt(this.bankrupData);
				this.bankrupData = null;
			} else if ( isLessThanMinBuyin ) {
				CDebug.Log("CheckBankrupt  isLessThanMinBuyin");
				BankruptInfo.ChangeLowerTableTips();
			}
		}
		
		/// <summary>
		/// Like CheckBankrupt, but stored data is handed to the bankruptcy handler only when its
		/// "bankrupt" field is -1. For example, with bankrupt = 0 and the flag true, the
		/// lower-table tip is shown instead. In every case the stored data is discarded.
		/// </summary>
		public void CheckBankruptWithMinBet(object data = null) {
			bool isLessThanMinBuyin = false;
			if ( data != null ) {
				isLessThanMinBuyin = (bool)data;
			}
			CDebug.Log("CheckBankruptWithMinBet");
			if ( this.bankrupData != null ) {
				int bankrupt = StringUtils.ToInt(this.bankrupData["bankrupt"], 0);
				if ( bankrupt == -1 ) {
					BankruptInfo.OnReceiveBankrupt(this.bankrupData);
				} else if ( isLessThanMinBuyin ) {
					CDebug.Log("CheckBankruptWithMinBet  isLessThanMinBuyin");
					BankruptInfo.ChangeLowerTableTips();
				}
				this.bankrupData = null;
			} else if ( isLessThanMinBuyin ) {
				CDebug.Log("CheckBankruptWithMinBet  isLessThanMinBuyin");
				BankruptInfo.ChangeLowerTableTips();
			}
		}
		
		/// <summary>
		/// True while a bankruptcy payload is waiting to be consumed.
		/// </summary>
		public bool GetBankruptStatus() {
			return this.bankrupData != null;
		}
		
		/// <summary>
		/// The props-change event fires even when "trumpet" is absent, so listeners refresh
		/// regardless.
		/// </summary>
		private void UpdatePropsCount(JsonData msgObj) {
			if ( !string.IsNullOrEmpty(StringUtils.ToString(msgObj["trumpet"], "")) ) {
				Global.user.trumpet = StringUtils.ToLong(msgObj["trumpet"], 0L);
			}
			EventCenter.Invoke("LobbyEventNames.EvtUserPropsChange", null);
		}
		
		/// <summary>
		/// A delivery without "reward" is logged and ignored. Otherwise any open webview is closed
		/// and the reward is shown, with a chip fly animation only when chips were granted and the
		/// player is in the lobby or has the payment window open.
		/// </summary>
		private void OnPayDeliverd(JsonData msgObj) {
			if ( string.IsNullOrEmpty(StringUtils.ToString(msgObj["reward"], "")) ) {
				CDebug.Log(DebugType.ERROR, "[BroadcastUtil OnPayDeliverd] not reward");
				return;
			}
			if ( UISingletonWindow<UIWebview>.Instance.IsOpened ) {
				UISingletonWindow<UIWebview>.Instance.Close();
			}
			RewardDatas rewardInfoData = new RewardDatas(StringUtils.ToString(msgObj["reward"], ""));
			long num = rewardInfoData.Chips;
			// Plain reward display when no chips were granted, or outside the lobby with no
			// payment window to animate toward.
			if ( rewardInfoData.Chips <= 0L || ( Global.CurrentSceneType != SceneType.Lobby && !UISingletonWindow<UIPayment>.Instance.IsOpened ) ) {
				UIReward.Show(rewardInfoData, null);
			} else {
				CDebug.Log(DebugType.DEBUG, "[BroadcastUtil OnPayDeliverd] UIPayment.Instance.IsOpened = {0}", new object[]{
				UISingletonWindow<UIPayment>.Instance.IsOpened
				});
				// The animation target defaults to the lobby chip icon; the payment window wins
				// over the VIP window when both are open.
				Vector3 moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos;
				if ( UISingletonWindow<UIPayment>.Instance.IsOpened ) {
					moveTargetPos = UISingletonWindow<UIPayment>.Instance.ChipsIconNodePos;
				} else if ( UISingletonWindow<UIVip>.Instance.IsOpened ) {
					moveTargetPos = UISingletonWindow<UIVip>.Instance.ChipsIconNodePos;
				}
				// The animation counts up to the current balance from that balance minus the
				// granted chips. For example, with a balance of 5000 and 1000 chips granted, it
				// runs from 4000 to 5000.
				ChipsAnimData chipsAnimData = new ChipsAnimData {
					openWindow = "Modules_Lobby/PaymentModule/PaymentPrefab/UIPayment",
					moveTargetPos = moveTargetPos,
					isShow = true,
					startChips = Global.user.chips - num,
					endChips = Global.user.chips
				};
				UIReward.Show(rewardInfoData, chipsAnimData);
			}
			EventCenter.Invoke("LobbyEventNames.EvtUserChipsChange", null);
			EventCenter.Invoke("LobbyEventNames.EvtUserGemChange", null);
			EventCenter.Invoke("LobbyEventNames.EvtOnPayDeliverd", null);
			// "price" is divided by 100 before reporting revenue; for example, 499 is reported as
			// 4.99.
			AdjustSDK.TrackRevenueEvent(StringUtils.ToString(msgObj["orderId"], ""), StringUtils.ToLong(msgObj["price"], 0L) / 100f, StringUtils.ToString(msgObj["currency"], ""));
		}
		
		private void OnFuncSwitch(JsonData msgObj) {
			LobbyMgr.Instance.UpdateSwitchInfo(msgObj);
			EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyInfo", null);
		}
		
		private void UpdateFocaTask(JsonData msgObj) {
			EventCenter.Invoke("LobbyEventNames.EvtLuckyCardTaskUpdate", msgObj["info"]);
		}
		
		private void LocalPaySwitch(JsonData msgObj) {
			if ( string.IsNullOrEmpty(StringUtils.ToString(msgObj["enableLocalPay"], "")) ) {
				return;
			}
			Global.user.enableLocalPay = StringUtils.ToInt(msgObj["enableLocalPay"], 0);
			EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyBtns", null);
		}
		
		/// <summary>
		/// A missing "type" field becomes 0. Unknown types are only logged.
		/// </summary>
		public void SystemMulticast(string messageData) {
			Debug.Log(("[SystemMulticast] messageData= " + messageData));
			JsonData jsonData = JsonMapper.ToObject(messageData);
			BroadcastTypeScopeCompatible broadcastTypeScopeCompatible = (BroadcastTypeScopeCompatible)StringUtils.ToInt(jsonData["type"], 0);
			Debug.Log(("[SystemMulticast] type = " + broadcastTypeScopeCompatible));
			switch ( broadcastTypeScopeCompatible ) {
			case BroadcastTypeScopeCompatible.Chips:
				this.UpdateChips(jsonData);
				break;
			case BroadcastTypeScopeCompatible.Gem:
				this.UpdateGem(jsonData);
				break;
			case BroadcastTypeScopeCompatible.Bankrupt:
				Debug.Log("BroadcastTypeScopeCompatible.Bankrupt 收到破产补助推送");
				this.UpdateBankrupt(jsonData);
				break;
			case BroadcastTypeScopeCompatible.RedDot:
				LobbyMgr.Instance.UpdateLobbyRedDotValue(jsonData);
				break;
			case BroadcastTypeScopeCompatible.Delivered:
				this.OnPayDeliverd(jsonData);
				break;
			case BroadcastTypeScopeCompatible.Switch:
				this.OnFuncSwitch(jsonData);
				break;
			case BroadcastTypeScopeCompatible.LogSwitch:
				CDebug.EnableDebugLog(StringUtils.ToBool(jsonData["switch"], false));
				break;
			case BroadcastTypeScopeCompatible.Props:
				this.UpdatePropsCount(jsonData);
				break;
			case BroadcastTypeScopeCompatible.Foca:
				this.UpdateFoca(jsonData);
				break;
			case BroadcastTypeScopeCompatible.FocaTask:
				this.UpdateFocaTask(jsonData);
				break;
			case BroadcastTypeScopeCompatible.VipExtReward:
				VipInfo.VipExtReward(jsonData);
				break;
			case BroadcastTypeScopeCompatible.LocalPay:
				this.LocalPaySwitch(jsonData);
				break;
			case BroadcastTypeScopeCompatible.UploadLog:
				LogWriter.Instance.UploadAll();
				break;
			// The payload is stored first so that, if it cannot be shown now, CheckExchangeGuide
			// can retry on a later window close.
			case BroadcastTypeScopeCompatible.ExchangeGuideTrigger:
				this.exchangGuideData = jsonData;
				this.CheckExchangeGuide();
				break;
			default:
				Debug.Log(("[BroadcastUtil] SystemMulticast msgType = " + broadcastTypeScopeCompatible));
				break;
			}
		}
		
		/// <summary>
		/// Nothing is shown on the login scene. The lobby closes the room tip before showing its
		/// own, and every other scene uses the room tip.
		/// </summary>
		private void ShowBroadcastTip(string msg, bool isHitPot) {
			if ( Global.CurrentSceneType == SceneType.Login ) {
				return;
			}
			if ( Global.CurrentSceneType == SceneType.Lobby ) {
				UISingletonWindow<UIRoomBroadcastTip>.Instance.Close();
				UIBroadcastTip.Show(msg, isHitPot, null, 0f, true);
			} else {
				UIRoomBroadcastTip.Show(msg, isHitPot, null, 0f, true);
			}
		}
		
		/// <summary>
		/// A positive start countdown is used; otherwise the end countdown. For example,
		/// startRemain 0 and endRemain 3600 sets 3600.
		/// </summary>
		private void OnLuckyPayNextPeriodOpen(JsonData msgObj) {
			long num = StringUtils.ToLong(msgObj["startRemain"], 0L);
			long num2 = StringUtils.ToLong(msgObj["endRemain"], 0L);
			if ( num > 0L ) {
				LobbyMgr.Instance.SetLuckyChargeTime(num);
			} else {
				LobbyMgr.Instance.SetLuckyChargeTime(num2);
			}
			EventCenter.Invoke("LobbyEventNames.EvtLuckyPayNextPeriodOpen", null);
		}
		
		/// <summary>
		/// Same dispatch pattern as SystemMulticast, but for messages sent to every client; an
		/// unknown type is only logged.
		/// </summary>
		public void SystemBroadcast(string messageData) {
			JsonData jsonData = JsonMapper.ToObject(messageData);
			BroadcastTypeWideCompatible broadcastTypeWideCompatible = (BroadcastTypeWideCompatible)StringUtils.ToInt(jsonData["type"], 0);
			Debug.Log(("[SystemBroadcast] data = " + messageData));
			string text;
			switch ( broadcastTypeWideCompatible ) {
			// An empty "data" text ends processing. A non-empty "kind" marks a pot hit. The
			// "{chips}" placeholder is replaced by an image tag and the formatted amount only when
			// "chips" parses above zero.
			case BroadcastTypeWideCompatible.AllSystemSpeaker: {
				text = StringUtils.ToString(jsonData["data"], "");
				if ( string.IsNullOrEmpty(text) ) {
					return;
				}
				bool isHitPot = false;
				string value = StringUtils.ToString(jsonData["kind"], "");
				if ( !string.IsNullOrEmpty(value) ) {
					isHitPot = true;
				}
				string text2 = StringUtils.ToString(jsonData["chips"], "");
				text2 = (string.IsNullOrEmpty(text2) ? "0" : text2);
				long num = Convert.ToInt64(text2);
				if ( num > 0L ) {
					string arg = "<quadType=image id=0 assetId=ChipIcon assetType=globalAssets scale=0.6/>";
					text = text.Replace("{chips}", arg + CustomExtensions.FormatBigInt(num));
				}
				// Written back so that the serialized message handed to chat carries the
				// substituted text.
				jsonData["data"] = text;
				if ( LobbyMgr.Instance.IsLocalPayAndUnReview() ) {
					Singleton<MyChatMgr>.Instance.AddNewTrumpetMsg(StringUtils.ToString(jsonData, ""));
					this.ShowBroadcastTip(text, isHitPot);
				}
				break;
			}
			case BroadcastTypeWideCompatible.Update:
				CommonFuncInfo.RequsetServerInfo(null, null);
				Singleton<MyChatMgr>.Instance.AddNewSystemMsg(messageData);
				break;
			case BroadcastTypeWideCompatible.HundredHiloInRoomJackpot:
				EventCenter.Invoke("LobbyEventNames.HundredInRoomJackpot", jsonData);
				break;
			case BroadcastTypeWideCompatible.WildDragonHitJackpot:
				EventCenter.Invoke("LobbyEventNames.BroWildDragonHitJackpot", messageData);
				break;
			case BroadcastTypeWideCompatible.WildDragonBigWin:
				EventCenter.Invoke("LobbyEventNames.BroWildDragonBigWin", messageData);
				break;
			case BroadcastTypeWideCompatible.JungleSlotsHitJackpot:
				EventCenter.Invoke("LobbyEventNames.BroJungleSlotsHitJackpot", messageData);
				break;
			case BroadcastTypeWideCompatible.JungleSlotsBigWin:
				EventCenter.Invoke("LobbyEventNames.BroJungleSlotsBigWin", messageData);
				break;
			case BroadcastTypeWideCompatible.NewDay:
				EventCenter.Invoke("LobbyEventNames.BroadcastNewDay", messageData);
				break;
			case BroadcastTypeWideCompatible.ChargeLotteryJackpot:
				EventCenter.Invoke("LobbyEventNames.EvtRefreshChargeLotteryJackpot", messageData);
				break;
			case BroadcastTypeWideCompatible.LuckyPayOpen:
				EventCenter.Invoke("LobbyEventNames.EvtLuckyPayOpen", messageData);
				break;
			case BroadcastTypeWideCompatible.LuckyPayNextPeriodOpen:
				this.OnLuckyPayNextPeriodOpen(jsonData);
				break;
			case BroadcastTypeWideCompatible.LuckyPayCodeSoldOut:
				LobbyMgr.Instance.RefreshLobbyInfo();
				EventCenter.Invoke("LobbyEventNames.EvtLuckyPayCodeSoldOut", null);
				break;
			case BroadcastTypeWideCompatible.HotFixUpdate: {
				string hotUpdateData = StringUtils.ToString(jsonData, "");
				if ( string.IsNullOrEmpty(hotUpdateData) ) {
					return;
				}
				// Only the CDN-change and hot-update kinds are acted on, and only when "os"
				// matches this platform's name.
				HotFixUpdateType msgType = (HotFixUpdateType)StringUtils.ToInt(jsonData["msgType"], 0);
				if ( msgType != HotFixUpdateType.CDNConfigChanged && msgType != HotFixUpdateType.HotUpdate ) {
					return;
				}
				string cdnConfig = StringUtils.ToString(jsonData["cdnConfig"], "");
				string os = StringUtils.ToString(jsonData["os"], "");
				CDebug.Log(DebugType.DEBUG, "[BroadcastUtil SystemBroadcast] HotFixUpdate new cdn path = {0} os = {1} Application.platform = {2}", new object[]{
				cdnConfig,
				os,
				Utils.GetPlatform(Application.platform)
				});
				if ( os != Utils.GetPlatform(Application.platform) ) return;
				Modules_HotFix.HotFixManager hotfixManager = Modules_HotFix.Main.HotFixMgr;
				// The type comes from the referenced updater module (Type.GetType with a bare name
				// searches only this assembly and mscorlib).
				Type hotfixType  = typeof(Modules_HotFix.HotFixManager);
				// The new CDN address is applied to both globals before the hot-fix manager is
				// notified, by a reflective call to its OnCdnDownloadChanged method. Exceptions
				// are logged, not rethrown.
				if ( msgType == HotFixUpdateType.CDNConfigChanged && !string.IsNullOrEmpty(cdnConfig) ) {
					// 直接替换cdn动态地址
					GameGlobal.cdn = cdnConfig;
					Global.user.cdn = cdnConfig;
					try {
						System.Reflection.MethodInfo cdnDownloadChanged = hotfixType.GetMethod("OnCdnDownloadChanged");
						CDebug.Log(DebugType.DEBUG, "[BroadcastUtil SystemBroadcast] CDNConfigChanged hotfixType = {0} cdnDownloadChanged = {1}", new object[] {
						hotfixType,
						cdnDownloadChanged
						});
						if ( hotfixType == null || cdnDownloadChanged == null ) break;
						cdnDownloadChanged.Invoke(hotfixManager, null);
					}
					catch ( Exception ex ) {
						CDebug.Log(DebugType.DEBUG, "[BroadcastUtil SystemBroadcast] OnCdnDownloadChanged err = {0}", new object[] {
						ex.Message
						});
					}
				}
				// CheckCurrentWhetherHotFix is found by name through reflection and invoked on the
				// shared manager after the random delay; failures are logged.
				if ( msgType == HotFixUpdateType.HotUpdate ) {
					try {
						System.Reflection.MethodInfo checkCurrentWhetherHotFix = hotfixType.GetMethod("CheckCurrentWhetherHotFix");
						CDebug.Log(DebugType.DEBUG, "[BroadcastUtil SystemBroadcast] HotFixUpdate hotfixType = {0} checkCurrentWhetherHotFix = {1}", new object[] {
						hotfixType,
						checkCurrentWhetherHotFix
						});
						if ( hotfixType == null || checkCurrentWhetherHotFix == null ) break;
						// A random delay of 0 to 2999 ms spreads the update checks so that clients
						// receiving the same broadcast do not all check at once.
						float time = new System.Random().Next(0, 3000) / 1000f;
						GameController.StartDelayCallback(delegate {
							if ( hotfixType == null || checkCurrentWhetherHotFix == null ) return;
							checkCurrentWhetherHotFix.Invoke(hotfixManager, null);
						}, time);
					}
					catch ( Exception ex ) {
						CDebug.Log(DebugType.DEBUG, "[BroadcastUtil SystemBroadcast] CheckCurrentWhetherHotFix err = {0}", new object[] {
						ex.Message
						});
					}
				}
				break;
			}
			default:
				Debug.Log(("[BroadcastUtil] SystemBroadcast msgType = " + broadcastTypeWideCompatible));
				break;
			}
		}
		
	}
	
}
