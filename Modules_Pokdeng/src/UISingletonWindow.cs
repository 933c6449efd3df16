/*
 * Generic window base that keeps one lazily created instance per window type T, since static
 * fields are separate for each constructed generic type. It also ties the lobby animation freeze
 * to the window lifecycle: the freeze turns on at start and show, and turns off at close only when
 * the popup stack is empty. Destroying the window clears the instance so the next Instance access
 * builds a new one.
 */
using System;
using DummyWorld;
using UnityEngine;

namespace Modules_Pokdeng
{
    public class UISingletonWindow<T> : UIWindow where T : UIWindow
    {
        /// <summary>
        /// 通过字段可以访问单实例对象
        /// </summary>
        protected static T ms_instance;
        /// <summary>
        /// 通过 Instance 自动创建单实例对象
        /// </summary>
        public static T Instance
        {
            get
            {
                if (ms_instance == null)
                {
                    // Activator.CreateInstance<T> needs a public parameterless constructor on T
                    // and throws otherwise; the null check and assignment are not synchronized.
                    ms_instance = Activator.CreateInstance<T>();
                }
                return ms_instance;
            }
        }
        protected override void OnStart()
        {
            base.OnStart();
            EventCenter.Invoke("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", true);
        }

        protected override void OnShow()
        {
            base.OnShow();
            EventCenter.Invoke("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", true);
        }

        protected override void OnClose()
        {
            base.OnClose();
            if(UIManager.Instance.PopupStsck.Count <= 0)
                EventCenter.Invoke("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", false);
        }

        protected override void OnDestroy()
        {
            ms_instance = null;
            base.OnDestroy();
        }
    }
}
