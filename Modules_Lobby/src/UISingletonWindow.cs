/*
 * Window base that keeps one static instance per window type and freezes lobby animation while
 * windows are open. Start and show send freeze true. Close clears param and unfreezes only once
 * the popup stack is empty, so stacked windows keep the lobby frozen. Destroy clears the instance,
 * so the next Instance access creates a new window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UISingletonWindow<T> : DummyWorld.UIWindow where T : DummyWorld.UIWindow
    {
        protected static T ms_instance = default(T);
        public static T Instance
        {
            get
            {
                if (ms_instance == null)
                {
                    ms_instance = Activator.CreateInstance(typeof(T)) as T;
                }
                return ms_instance;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE, true);
        }

        protected override void OnShow()
        {
            base.OnShow();
            DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE, true);
        }

        protected override void OnClose()
        {
            base.OnClose();
            param = null;
            DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_ON_LOBBY_WINDOW_CLOSE);
            if (DummyWorld.UIManager.Instance.PopupStsck.Count <= 0)
            {
                DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE, false);
            }
        }


        protected override void OnDestroy()
        {
            ms_instance = default(T);
            base.OnDestroy();
        }

    }
}
