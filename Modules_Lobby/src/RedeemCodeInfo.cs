/*
 * Sends a redeem code to the "code/change" endpoint by packing it into a form and raising the
 * HttpPost event, and the reply comes back through the request's callback as a return code plus
 * JSON. CodeChange handles the reply itself: on success it shows the rewards, with a chip
 * animation when chips were granted, and on failure it shows a localized error dialog; the
 * caller's optional callback runs after either. GuideCodeChange posts the same request but only
 * passes the raw JSON or the return code on to the caller.
 */
using LitJson;
using UnityEngine;

namespace Modules_Lobby {
    /// <summary>
    /// 兑换码
    /// </summary>
    public class RedeemCodeInfo {
		/// <summary>
		/// 兑换码接口
		/// </summary>
		public static void CodeChange(string code, System.Action succeCallback = null, System.Action failCallback = null) {
			HTTPReqData reqData = new HTTPReqData();
			reqData.url = "code/change";
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("code", code);
			reqData.wwwForm = wwwForm;
			reqData.callback = (int retCode, JsonData jsonData) => {
				if (retCode == 0) {
					//成功
					RewardDatas rewardDatas = new RewardDatas(jsonData["reward"].ToString(""));
					long chips = rewardDatas.Chips;
					if (chips <= 0) {
						UIReward.Show(rewardDatas);
					} else {
						ChipsAnimData chipsAnimData = new ChipsAnimData {
							openWindow = "Modules_Lobby/RedeemCodeModule/RedeemCodePrefab/RedeemCodePanel",
							moveTargetPos = UILobby.Instance.ChipsIconNodePos,
							isShow = true,
							startChips = Global.user.chips - rewardDatas.Chips,
							endChips = Global.user.chips
						};
						UIReward.Show(rewardDatas, chipsAnimData);
					}
					if (succeCallback != null) {
						succeCallback.Invoke();
					}
				} else {
					//错误
					string text = Language.GetText("RedeemCode.exchangeFailTips_" + retCode);
					if (string.IsNullOrEmpty(text)) {
						text = Language.GetText("RedeemCode.exchangeFailTips");
					}
					UIDialogNormal.Show(text, true);
					if (failCallback != null) {
						failCallback.Invoke();
					}
				}
			};
			EventCenter.Invoke("EventNames.HttpPost", reqData);
		}
		
		/// <summary>
		/// 兑换码接口，返回两个结果
		/// retCode为0代表成功，具体有无领取奖励请看返回的json的内容
		/// retCode不为0代表失败，返回的失败id
		/// </summary>
		public static void GuideCodeChange(string code, System.Action<JsonData> succeCallback = null, System.Action<object> failCallback = null) {
			HTTPReqData reqData = new HTTPReqData();
			reqData.url = "code/change";
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("code", code);
			reqData.wwwForm = wwwForm;
			reqData.callback = (int retCode, JsonData jsonData) => {
				if (retCode == 0) {
					succeCallback?.Invoke(jsonData);
				} else {
					// The return code is boxed to object for the failure callback.
					failCallback?.Invoke(retCode);
				}
			};
			EventCenter.Invoke("EventNames.HttpPost", reqData);
		}
    }
}
