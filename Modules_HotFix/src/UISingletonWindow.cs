/*
 * Gives a UIWindow subtype a static Instance created on first access via Activator. OnDestroy
 * clears it, so a later access creates a fresh window.
 */
using System;
using DummyWorld;
using UnityEngine;

namespace Modules_HotFix
{
    public class UISingletonWindow<T>:UIWindow where T:UIWindow
    {
        protected static T ms_instance = null;

        public static T Instance
        {
            get
            {
                if (ms_instance == null)
                {
                    ms_instance = Activator.CreateInstance<T>();
                }

                return ms_instance;
            }
        }

        protected override void OnDestroy()
        {
            ms_instance = null;
            base.OnDestroy();
        }
    }
}
