/*
 * Entry point of the hot-fix module. Initialize creates the shared HotFixManager and registers
 * listeners on EventCenter. An OpenSubModule event carrying this module's name starts the manager
 * through OnShow. OnClose preloads startup assets, enters the Lobby module and then closes the
 * hot-fix window. Main and HotFixManager are lazily created singletons held in static fields.
 */
using System.Collections;
using UnityEngine;
using DummyWorld;
using DummyWorld.UI;
using Modules_HotFix;

namespace Modules_HotFix
{
    public class Main
    {
        public const string MODULE_NAME = "Modules_HotFix";
        private EventCenter _subEvtCenter = null;
        /// <summary>
        /// Created on first access. The listeners in this class use the static EventCenter methods
        /// instead of this instance.
        /// </summary>
        public EventCenter SubEvtCenter
        {
            get
            {
                if (_subEvtCenter==null)
                    _subEvtCenter = new EventCenter();
                return _subEvtCenter;
            }
        }
        private static Main s_instance = null;
        public static Main Instance
        {
            get
            {
                if (s_instance==null) s_instance = new Main();
                return s_instance;
            }
        }
        private static HotFixManager s_hotfixMgr = null;
        public static HotFixManager HotFixMgr
        {
            get
            {
                if (s_hotfixMgr==null) s_hotfixMgr = new HotFixManager();
                return s_hotfixMgr;
            }
        }

        public static void Initialize()
        {
            CDebug.Log("[HotFix_HotFix] Initialize");
            // Same lazy creation as HotFixMgr, done here so the manager exists before any listener
            // can fire.
            if (s_hotfixMgr==null)
            {
                s_hotfixMgr = new HotFixManager();
            }

            Instance.AddEventListener();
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
            EventCenter.AddListener("EventNames.OpenSubModule", OnModuleOpened);
            EventCenter.AddListener("EventNames.CloseSubModule", OnModuleClosed);
            EventCenter.AddListener("EventNames.SubModuleDispose", Dispose);
        }

        private void InitializeFinish()
        {

        }
        public void OnShow()
        {
            CDebug.Log("[HotFix_HotFix] OnShow");
            // The hot-fix run is started before listeners are told the module is shown.
            HotFixMgr.OnStart();
            EventCenter.Invoke("EventNames.OnSubModuleShow", MODULE_NAME);
        }

        public void OnClose()
        {
            // With hot-fix enabled, language data is reloaded from the persistent path before the
            // lobby starts, so text files updated there take effect.
            if (ModuleSettings.Instance.HotFixEnable)
            {
                LanguageController.LoadLanguageFromPersistentPath();
            }
            DummyWorld.CoroutineProxy.Start(CloseUIAsync());
        }
        IEnumerator CloseUIAsync()
        {
            yield return GameGlobal.Assets.PreloadOnStartup();

            yield return ILRuntimeManager.Instance.EnterModule("Modules_Lobby", "Modules_Lobby.Main", "Initialize", null);

            yield return Yielders.GetWaitForSeconds(0.4f);
            
            // The Lobby is opened while the hot-fix window is still up, and that window closes 0.4
            // s later, so it stays in place while the lobby appears.
            EventCenter.Invoke("EventNames.OpenSubModule", "Lobby");

            yield return Yielders.GetWaitForSeconds(0.4f);

            UISingletonWindow<UIHotFix>.Instance.Close();
        }

        void OnModuleOpened(object data)
        {
            // The cast throws InvalidCastException if the event payload is not a string. Only this
            // module's name triggers OnShow.
            var module = (string)data;
            if (module == MODULE_NAME)
                OnShow();
        }

        void OnModuleClosed(object data)
        {


        }


        void Dispose(object data)
        {

        }
    }
}
