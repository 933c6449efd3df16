/*
 * Sets up the "Lobby" module. Initialize creates the shared Main, SocketMgr and EventCenter,
 * subscribes to module events, and starts the UI, controller, HTTP and other services in a fixed
 * order. It announces SubModuleInitSucc and switches to the login scene partway through that
 * sequence. The Instance, SubEvtCenter and SocketMgr getters create their objects lazily if read
 * before Initialize, which then replaces them with new ones. The module shows itself only when
 * OpenSubModule carries its own name.
 */
using ValleZo;
using UnityEngine;

namespace Modules_Lobby
{
    public class Main
    {
        public const string MODULE_NAME = "Lobby";

        private static Main s_instance = null;
        public static Main Instance
        {
            get
            {
                if (s_instance == null) s_instance = new Main();
                return s_instance;
            }
        }

        /// <summary>
        /// A static backing field behind an instance property, so every Main instance shares one
        /// EventCenter.
        /// </summary>
        private static EventCenter s_subEvtCenter = null;
        public EventCenter SubEvtCenter
        {
            get
            {
                if (s_subEvtCenter == null) s_subEvtCenter = new EventCenter();
                return s_subEvtCenter;
            }
        }
        
        private static SocketMgr s_socketMgr = null;
        public SocketMgr SocketMgr
        {
            get
            {
                if (s_socketMgr == null) s_socketMgr = new SocketMgr();
                return s_socketMgr;
            }
        }

        public static void Initialize()
        {
            s_instance = new Main();
            s_socketMgr = new SocketMgr();
            s_subEvtCenter = new EventCenter();
            Instance.AddEventListener();
            Instance.PreLoadAsset();
            CommonUIMgr.Instance.Init();
            GameController.Instance.Init();
            HttpManager.Instance.Init();
            // InitializeFinish raises SubModuleInitSucc and switches to the login scene before
            // LogWriter, Settings, music, broadcast and analytics are initialized below.
            Instance.InitializeFinish();
            LogWriter.Instance.Init();
            Settings.Init();
            BackgroundMusic.Instance.Init();
            BroadcastUtil.Instance.Init();
            ThinkingAnalyticsSDK.Init();
            MatchScreen();
            AdjustSDK.AddTaProperties();
        }

        private static void MatchScreen()
        {
            // In CanvasScaler, matchWidthOrHeight 0 scales by width and 1 by height. Pads match
            // width, other devices match height, and the value is applied to all four canvas
            // layers.
            float matchScreen = CommonUtils.IsPad() ? 0 : 1;
            Debug.Log("match==="+matchScreen);
            ValleZo.CanvasSingleton.GetCanvas().Bottom.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = matchScreen;
            ValleZo.CanvasSingleton.GetCanvas().Content.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = matchScreen;
            ValleZo.CanvasSingleton.GetCanvas().Popup.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = matchScreen;
            ValleZo.CanvasSingleton.GetCanvas().TopPopup.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = matchScreen;
        } 


        public void PreLoadAsset()
        {
        }

        public void LoadAsset()
        {
          
        }

        public void AddEventListener()
        {
            EventCenter.AddListener(EventNames.SetSubModuleEnable, OnSetModuleEnable);
            EventCenter.AddListener(EventNames.OpenSubModule, OnModuleOpened);
            EventCenter.AddListener(EventNames.CloseSubModule, OnModuleClosed);
            EventCenter.AddListener(EventNames.SubModuleDispose, Dispose);
            EventCenter.AddListener(EventNames.GlobalBroadcast, OnGlobalBroadcast);
        }
        
        private void InitializeFinish()
        {
            EventCenter.Invoke(EventNames.SubModuleInitSucc, MODULE_NAME);
            LobbyMgr.Instance.Init();
            AvatarUtils.Instance.Init();
            HotFixAudioPlayer.Instance.LoadAssetBundle("assets/CommonAudios");
            HotFixAudioPlayer.Instance.LoadAssetBundle("assets/MagicAudios");
            HotFixAudioPlayer.Instance.LoadAssetBundle("assets/GuideAudios");
            LoginInfo.Instance.ChangeToLoginScene();
        }

        private bool _enable = false;

        public void OnShow()
        {
            EventCenter.Invoke(EventNames.OnSubModuleShow, MODULE_NAME);
        }

        public void OnClose()
        {
            EventCenter.Invoke(EventNames.OnSubModuleClose, MODULE_NAME);
        }
        
        private void OnGlobalBroadcast(object data)
        {
        }

        private void OnSetModuleEnable(object data)
        {
            // data must be a boxed bool; any other type makes the cast throw.
            _enable = (bool)data;
        }
        
        private void OnModuleOpened(object data)
        {
            string module = (string)data;
            // Only an OpenSubModule event carrying "Lobby" raises OnSubModuleShow.
            if (module == MODULE_NAME) OnShow();
        }

        private void OnModuleClosed(object data)
        {

        }

        private void Dispose(object data)
        {

        }
    }
}
