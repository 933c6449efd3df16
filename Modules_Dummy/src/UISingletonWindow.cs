/*
 * Generic base that gives each window type one lazily created instance through Activator and tells
 * the lobby to freeze its animations when the window starts or shows. On close, the freeze is
 * lifted only if the popup stack is empty. OnDestroy clears the instance so the next Instance
 * access creates a new one.
 */
using System;
using DummyWorld;


namespace Modules_Dummy {

    public class UISingletonWindow<T>: UIWindow where T : UIWindow
    {
        protected static T ms_instance = null;

        public static T Instance {
            get {
                if (ms_instance == null) {
                    ms_instance = Activator.CreateInstance<T>();
                }
                return ms_instance;
            }
        }

        protected override void OnStart() {
            base.OnStart();
            EventCenter.Invoke("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", true);
        }

        protected override void OnShow() {
            base.OnShow();
            EventCenter.Invoke("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", true);
        }

        protected override void OnClose() {
            base.OnClose();
            if (UIManager.Instance.PopupStsck.Count <= 0) {
                EventCenter.Invoke("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", false);
            }
        }

        protected override void OnDestroy() {
            ms_instance = null;
            base.OnDestroy();
        }
    }
}
