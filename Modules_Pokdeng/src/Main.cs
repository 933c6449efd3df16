/*
 * Entry point of the Pokdeng module. Initialize registers the sub-module listeners, sets up
 * PokdengGameMgr and then loads the module's audio bundle. When an OpenSubModule event carries
 * this module's name, OnShow opens the room list and announces the show with OnSubModuleShow.
 * OnClose announces the close the same way. The instance and its sub event center are created
 * lazily on first access.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class Main
    {
        public const string MODULE_NAME = "Modules_Pokdeng";

        /// <summary>
        /// Created on the first read of Instance, and not cleared anywhere in this class.
        /// </summary>
        private static Main s_instance = null;

        public static Main Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new Main();
                return s_instance;
            }
        }

        private EventCenter _subEvtCenter = null;

        /// <summary>
        /// This is a separate EventCenter object. The listeners below use the static EventCenter
        /// methods, not this instance.
        /// </summary>
        public EventCenter SubEvtCenter
        {
            get
            {
                if (_subEvtCenter == null)
                    _subEvtCenter = new EventCenter();
                return _subEvtCenter;
            }
        }

        /// <summary>
        /// Listeners are registered before the game manager and the assets, then the audio bundle
        /// is requested last.
        /// </summary>
        public static void Initialize()
        {
            Instance.AddEventListener();
            PokdengGameMgr.Instance.Init();
            Instance.PreLoadAsset();

            Instance.InitializeFinish();
        }

        public void PreLoadAsset()
        {
        }

        public void LoadAsset()
        {
        }

        public void AddEventListener()
        {
            // Of these handlers, only OnModuleOpened acts. The others have empty bodies.
            EventCenter.AddListener(EventNames.SetSubModuleEnable, OnSetModuleEnable);
            EventCenter.AddListener(EventNames.OpenSubModule, OnModuleOpened);
            EventCenter.AddListener(EventNames.CloseSubModule, OnModuleClosed);
            EventCenter.AddListener(EventNames.SubModuleDispose, Dispose);
            EventCenter.AddListener(EventNames.GlobalBroadcast, OnGlobalBroadcast);
        }

        void InitializeFinish()
        {
            HotFixAudioPlayer.Instance.LoadAssetBundle("assets/Modules_Pokdeng/PokdengAudios");
        }

        public void OnShow()
        {
            UISingletonWindow<UIPokdengRoomList>.Instance.Open();
            EventCenter.Invoke(EventNames.OnSubModuleShow, MODULE_NAME);
        }

        public void OnClose()
        {
            EventCenter.Invoke(EventNames.OnSubModuleClose, MODULE_NAME);
        }

        public void OnEnterPokdeng(object data)
        {
            Debug.Log("[HotFix_Pokdeng] OnEnterPokdeng");
        }

        void OnGlobalBroadcast(object data)
        {
        }

        void OnSetModuleEnable(object data)
        {
        }

        void OnModuleOpened(object data)
        {
            // The event is raised for every sub-module, so the payload is compared with
            // MODULE_NAME. The window opens only for this module.
            if (StringUtils.ToString(data, "") == MODULE_NAME)
            {
                OnShow();
            }
        }

        void OnModuleClosed(object data)
        {
        }

        void Dispose(object data)
        {
        }
    }
}
