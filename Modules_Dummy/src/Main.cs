/*
 * Entry point of the Dummy module. Initialize subscribes to the sub-module open event, initializes
 * the game and recommendation managers, loads the two audio bundles and then registers the preload
 * names. When the open event carries this module's name, the table list window opens and a show
 * event is broadcast. OnClose only broadcasts the close event.
 */
using Modules_Lobby;
using UnityEngine.UI;

namespace Modules_Dummy
{
    public class Main
    {
        public const string MODULE_NAME = "Modules_Dummy";

        static Main s_instance = null;

        public static Main Instance
        {
            get
            {
                // Created on first access, with no locking.
                if (s_instance == null)
                    s_instance = new Main();
                return s_instance;
            }
        }

        public static void Initialize()
        {
            CDebug.Log(DebugType.Normal, "[HotFix_Dummy Initialize]");
            Instance.AddEventListener();

            DummyGameMgr.Instance.Init();//初始化播放牌局类
            DummyPokerRecommend.Instance.Init();//初始化斗米推荐牌

            Instance.InitializeFinish();

            //预加载音效
            DummyAudioNames.PreloadAudio();
        }

        private void InitializeFinish()
        {
            HotFixAudioPlayer.Instance.LoadAssetBundle(DummyAudioNames.DummyAudioBundleName);
            HotFixAudioPlayer.Instance.LoadAssetBundle(DummyAudioNames.RoomDiscardAudioBundleName);
        }

        public void AddEventListener()
        {
            DummyWorld.EventCenter.AddListener("EventNames.OpenSubModule", OnModuleOpened);
        }

        public void OnShow()
        {
            UISingletonWindow<UIDummyTableList>.Instance.Open();

            DummyWorld.EventCenter.Invoke("EventNames.OnSubModuleShow", MODULE_NAME);
        }

        public void OnClose()
        {
            DummyWorld.EventCenter.Invoke("EventNames.OnSubModuleClose", MODULE_NAME);
        }

        // 当子模块打开
        void OnModuleOpened(object data)
        {
            // Open events for other modules' names are ignored.
            if (DummyWorld.StringUtils.ToString(data) == MODULE_NAME)
            {
                CDebug.Log(DebugType.Normal, "[HotFix_Dummy OnModuleOpened] MODULE_NAME = {0}", MODULE_NAME);
                OnShow();
            }
        }
    }
}
