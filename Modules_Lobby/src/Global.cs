/*
 * Process-wide static state for the lobby module: the current user, scene type, server endpoint
 * lists, connection flags and settings. ClearData resets user, connection and server fields. The
 * scene, login type, CDN URL and settings are kept.
 */
using System.Collections.Generic;
using Modules_Lobby;
using UnityEngine;

namespace Modules_Lobby {
	
	public class Global {
		
		public static UserData user = new UserData();
		
		public static int loginType;
		
		public static SceneType CurrentSceneType;
		
		public static SceneType ExitFromSceneType = SceneType.Lobby;
		
		public static TableListType CurrentTableListType;
		
		public static string CdnUrl;
		
		private static Transform mMainScene;
		
		public static long gameAppProcessKey;
		
		private static int s_socketConnectionID = 0;
		
		public static List<NetWorkEndPoint> serverBroadcastData;
		
		public static bool enterForegroundFlag;
		
		public static int EnterNinekeTableListType {
			get;
			set;
		}
		
		/// <summary>
		/// Lazily creates a root object named "Main Scene" whenever the cached transform is null,
		/// including after Unity destroys it.
		/// </summary>
		public static Transform MainScene {
			get {
				if ( mMainScene == null ) {
					GameObject gameObject = new GameObject("Main Scene");
					mMainScene = gameObject.transform;
				}
				return mMainScene;
			}
		}
		
		public static SettingConfig settingConfig = new SettingConfig();
		
		/// <summary>
		/// Each read increments the counter, so reads yield 1, 2, 3 and so on; every read consumes
		/// a new ID.
		/// </summary>
		public static int SocketConnectionID {
			get {
				s_socketConnectionID++;
				return s_socketConnectionID;
			}
		}
		
		public static ServerInfoData serverData = new ServerInfoData();
		
		public static bool IsProxyConnected {
			get;
			set;
		}
		
		public static bool IsGameConnected {
			get;
			set;
		}
		
		/// <summary>
		/// Reporting is on only in a release environment and when the user data enables it.
		/// </summary>
		public static bool IsReportTa {
			get {
				return DummyWorld.GameSettings.Instance.IsReleaseEnv && user.enableReportTa;
			}
		}
		
		public static void ClearData() {
			user = new UserData();
			IsProxyConnected = false;
			IsGameConnected = false;
			Global.serverData = new ServerInfoData();
			Global.serverBroadcastData = null;
			Global.enterForegroundFlag = false;
		}
	}
}
