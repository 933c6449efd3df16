/*
 * Singleton popup made of one button. Show opens it if needed and stores a callback in a static
 * field; a click runs that callback, then closes the window. The callback stays stored across
 * opens until Show or BindClickCallback replaces it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIGlobalClick : UISingletonWindow<UIGlobalClick>
    {
        public override string Bundle => "Modules_Lobby/CommonUI/UIGlobalClick";
        public override DummyWorld.WinType WinType => DummyWorld.WinType.Popup;

        private Button _btn;

        private static Action _btnCallback;

        protected override void OnStart()
        {
            base.OnStart();
            _btn = transform.GetComponent<Button>();
            _btn.onClick.AddListener(OnBtnClick);
        }

        public static void Show(Action callback)
        {
            if (!Instance.IsOpened)
            {
                Instance.Open();
            }
            // Each call replaces the previous callback, so only the latest caller is notified.
            _btnCallback = callback;
        }

        public static void BindClickCallback(Action callback)
        {
            _btnCallback = callback;
        }

        private void OnBtnClick()
        {
            // The callback runs before the window closes.
            _btnCallback?.Invoke();
            if (Instance.IsOpened) Close();            
        }
    }
}
