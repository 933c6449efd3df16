// Stand-in for the main app's event bus (not the app's code): one bus that dispatches by string name.
// DummyWorld and ValleZo are one framework under two names, so ValleZo.EventCenter is the same bus.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace DummyWorld
{
    public class EventCenter
    {
        static readonly Dictionary<string, List<(Delegate key, Action<object> call)>> s_listeners = new Dictionary<string, List<(Delegate, Action<object>)>>();

        static void Add(string name, Delegate key, Action<object> call)
        {
            if (key == null) return;
            if (!s_listeners.TryGetValue(name, out var list)) s_listeners[name] = list = new List<(Delegate, Action<object>)>();
            list.Add((key, call));
        }

        static void Remove(string name, Delegate key)
        {
            if (!s_listeners.TryGetValue(name, out var list)) return;
            int i = list.FindIndex(l => Equals(l.key, key));
            if (i >= 0) list.RemoveAt(i);
        }

        public static void AddListener(string name, UnityAction call) { Add(name, call, _ => call()); }
        public static void AddListener(string name, UnityAction<object> call) { Add(name, call, arg => call(arg)); }
        public static void AddListener<T>(string name, UnityAction<T> call) { Add(name, call, arg => call(arg == null ? default : (T)arg)); }
        public static void RemoveListener(string name, UnityAction call) { Remove(name, call); }
        public static void RemoveListener(string name, UnityAction<object> call) { Remove(name, call); }
        public static void RemoveListener<T>(string name, UnityAction<T> call) { Remove(name, call); }

        public static void Invoke(string name) { Invoke(name, (object)null); }
        public static void Invoke<T>(string name, T arg) { Invoke(name, (object)arg); }
        public static void Invoke(string name, object arg)
        {
            if (!s_listeners.TryGetValue(name, out var list) || list.Count == 0) return;
            foreach (var l in list.ToArray()) l.call(arg);
        }

        public static bool HasListener(string name) => s_listeners.TryGetValue(name, out var list) && list.Count > 0;
    }

    /// <summary>The host's event names; each value is "EventNames.&lt;Member&gt;", as the literals in the modules show.</summary>
    public class EventNames
    {
        public const string HttpPost = "EventNames.HttpPost";
        public const string HTTP_POST_WITHOUT_CANCEL = "EventNames.HTTP_POST_WITHOUT_CANCEL";
        public const string CancelHttpRequest = "EventNames.CancelHttpRequest";
        public const string SetSubModuleEnable = "EventNames.SetSubModuleEnable";
        public const string OpenSubModule = "EventNames.OpenSubModule";
        public const string CloseSubModule = "EventNames.CloseSubModule";
        public const string SubModuleDispose = "EventNames.SubModuleDispose";
        public const string SubModuleInitSucc = "EventNames.SubModuleInitSucc";
        public const string OnSubModuleShow = "EventNames.OnSubModuleShow";
        public const string OnSubModuleClose = "EventNames.OnSubModuleClose";
        public const string GlobalBroadcast = "EventNames.GlobalBroadcast";
        public const string EnterModule = "EventNames.EnterModule";
        public const string EnterPokdeng = "EventNames.EnterPokdeng";
        public const string ReqUserTableBroadcast = "EventNames.ReqUserTableBroadcast";
        public const string LoginSucce = "EventNames.LoginSucce";
        public const string BackPressed = "EventNames.BackPressed";
        public const string CloseWindow = "EventNames.CloseWindow";
    }

    /// <summary>The host's room broadcast events; each value is "RoomBeanEvent.&lt;Member&gt;".</summary>
    public class RoomBeanEvent
    {
        public const string EvtSendChatMessageClick = "RoomBeanEvent.EvtSendChatMessageClick";
        public const string EvtBroadcastUserChat = "RoomBeanEvent.EvtBroadcastUserChat";
        public const string EvtBroadcastUserEmoji = "RoomBeanEvent.EvtBroadcastUserEmoji";
        public const string EvtBroadcastMagicUse = "RoomBeanEvent.EvtBroadcastMagicUse";
        public const string EvtBroadcastUserSendChips = "RoomBeanEvent.EvtBroadcastUserSendChips";
        public const string EvtBroadcastTableUserChipsUpdate = "RoomBeanEvent.EvtBroadcastTableUserChipsUpdate";
        public const string EvtSvrTrumpet = "RoomBeanEvent.EvtSvrTrumpet";
        public const string EvtSystemBroadcast = "RoomBeanEvent.EvtSystemBroadcast";
    }
}

namespace ValleZo
{
    public class EventCenter : DummyWorld.EventCenter { }
    public class EventNames : DummyWorld.EventNames { }
    public class RoomBeanEvent : DummyWorld.RoomBeanEvent { }
}

// Some module files use these names without importing either namespace; the same bus and names, globally.
public class EventCenter : DummyWorld.EventCenter { }
public class EventNames : DummyWorld.EventNames { }
