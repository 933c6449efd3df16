/*
 * Fetches the setting options with an empty form. It stores the reply's info object as the global
 * SettingConfig and sets the Setting red dot from whether an APK update is needed.
 */
using System;
using LitJson;
using UnityEngine;
using DummyWorld;

namespace Modules_Lobby {
	public class SettingInfo {

		public static void SettingOptions(Action successCallback = null, Action failCallback = null) {
			HTTPReqData reqData = new HTTPReqData();
			reqData.url = "setting/options";
			WWWForm form = new WWWForm();
			reqData.wwwForm = form;
			reqData.callback = (int retCode, JsonData jsonData) => {
				if (retCode == 0) {
					// The red dot is worked out only after the whole global config has been
					// replaced by the parsed reply.
					Global.settingConfig = JsonMapper.ToObject<SettingConfig>(StringUtils.ToString(jsonData["info"], ""));
					bool needUpdateApk = LobbyMgr.Instance.NeedUpdateApk();
					LobbyMgr.Instance.UpdateLobbyRedDotValue(RedDotType.Setting, needUpdateApk);
					if (successCallback != null) {
						successCallback();
					}
				} else {
					if (failCallback != null) {
						failCallback();
					}
				}
			};
			EventCenter.Invoke(EventNames.HttpPost, reqData);
		}
	}

	/// <summary>
	/// Filled by field name from the info JSON; fansPageId starts empty when the key is absent.
	/// </summary>
	public class SettingConfig {
		public string latestVersion;
        
		public string fansPageId = "";
		public string fansUrl;
		public string storeUrl;
		public string lineFansUrl;
	}
}
