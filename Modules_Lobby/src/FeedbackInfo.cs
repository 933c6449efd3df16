/*
 * Sends feedback chat messages and fetches the chat history as HTTP posts raised through the
 * EventCenter. The last fetched history is kept in a static list that other code reads through
 * GetChatMsgList. Both requests carry the same login-type, device-key and access-token fields.
 * Replies come back as a return code plus JSON, and only code 0 counts as success. A successful
 * history fetch also fills the global CDN addresses while they are still empty, and ClearAllData
 * resets the list.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using LitJson;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Modules_Lobby {
	public class FeedbackInfo {
		/// <summary>
		/// Shared by every caller; a successful history fetch replaces it as a whole rather than
		/// adding to it.
		/// </summary>
		static List<FeedbackChatMsg> chatMsgList = new List<FeedbackChatMsg>();

		/// <summary>
		/// 发送聊天信息
		/// </summary>
		/// <param name="type">信息类型</param>
		public static void FeedbackChatMessage(int type, string content, Action successCallback = null, Action failCallback = null) {
			HTTPReqData reqData = new HTTPReqData();
			reqData.url = "feedback/chat_message";
			WWWForm form = new WWWForm();
			form.AddField("type", type);
			form.AddField("content", content);
			form.AddField("loginType", Global.loginType);
			form.AddField("key", LoginInfo.Instance.GetFinalDeviceKey(NativeInterface.DeviceUniqueIdentifier));
			form.AddField("accessToken", LoginInfo.Instance.ReadCacheFbOrLineAccessToken());
			reqData.wwwForm = form;
			// On any non-zero code the send-failure tip is shown before the fail callback runs, so
			// callers need not show their own message.
			reqData.callback = (int retCode, JsonData jsonData) => {
				if (retCode == 0) {
					if (successCallback != null) {
						successCallback();
					}
				} else {
					UITopTip.Show(Language.GetText("Feedback.sendMsgFail"));
					if (failCallback != null) {
						failCallback();
					}
				}
			};
			// Posted through the no-cancel event, while the history request below uses plain
			// HttpPost.
			EventCenter.Invoke(EventNames.HTTP_POST_WITHOUT_CANCEL, reqData);
		}

		/// <summary>
		/// 聊天记录
		/// </summary>
		public static void FeedbackChatHistory(Action succeCallback = null, Action failCallback = null) {
			HTTPReqData reqData = new HTTPReqData();
			reqData.url = "feedback/chat_history";
			WWWForm form = new WWWForm();
			form.AddField("key", LoginInfo.Instance.GetFinalDeviceKey(NativeInterface.DeviceUniqueIdentifier));
			form.AddField("loginType", Global.loginType);
			form.AddField("accessToken", LoginInfo.Instance.ReadCacheFbOrLineAccessToken());
			reqData.wwwForm = form;
			reqData.callback = (int retCode, JsonData jsonData) => {
				if (retCode == 0) {
					// The value under info.list is turned back into a JSON string and parsed into
					// FeedbackChatMsg objects, which replace the previous list.
					chatMsgList = JsonMapper.ToObject<List<FeedbackChatMsg>>(StringUtils.ToString(jsonData["info"]["list"], ""));
					// The reply's CDN values are written only while the global ones are null or
					// empty, so an address already set elsewhere is kept.
					if (string.IsNullOrEmpty(GameGlobal.cdn)) {
						GameGlobal.cdn = StringUtils.ToString(jsonData["info"]["cdn"], "");
					}
					if (string.IsNullOrEmpty(GameGlobal.cdnUpload)) {
						GameGlobal.cdnUpload = StringUtils.ToString(jsonData["info"]["cdnUpload"], "");
					}
					if (succeCallback != null) {
						succeCallback();
					}
				} else {
					if (failCallback != null) {
						failCallback();
					}
				}
			};
			EventCenter.Invoke(EventNames.HttpPost, reqData);
		}

		/// <summary>
		/// 获取聊天列表
		/// </summary>
		public static List<FeedbackChatMsg> GetChatMsgList() {
			// Callers get the shared list itself, so changes they make to it affect the stored
			// history; a null field yields a fresh empty list instead.
			if (chatMsgList != null) {
				return chatMsgList;
			}
			return new List<FeedbackChatMsg>();
		}

		// 清除本地数据
		public static void ClearAllData() {
			chatMsgList = new List<FeedbackChatMsg>();
		}
	}

	/// <summary>
	/// One history entry, filled by JsonMapper from the reply, so field names have to match the
	/// JSON keys.
	/// </summary>
	public class FeedbackChatMsg {
		public int id;
		public int type; // 信息类型
		public string content; // 发送内容
		public bool isPlayer; // 是否是玩家
		public long time; // 发送时间
		public bool isFinish; // 是否发送完成
	}
}
