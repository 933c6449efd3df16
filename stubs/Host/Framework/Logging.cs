// Stand-in for the main app's logger (not the app's code). CDebug and DebugType are global types of the app.
using System;
using UnityEngine;

public enum DebugType
{
    Info, Log, Temp, Normal, APP, UI, INFO, Error, Lobby, Critical, ERROR, HotUpdate, RED, System, NORMAL, Galdenor,
    Dump, DEBUG, Defalt, DEV, Zjl, Modules, View, Success, Package, UGUI, Debug, App, error, Login, Default, WARNING,
    Promoter, won, Altalix, USUAL
}

public static class CDebug
{
    /// <summary>The app's debug switch; off by default, as in a release build.</summary>
    public static bool enabled { get; private set; }

    public static void EnableDebugLog(bool enable) { enabled = enable; }

    static string Format(string format, object[] args)
    {
        if (args == null || args.Length == 0) return format;
        try { return string.Format(format, args); }
        catch (FormatException) { return format + " " + string.Join(", ", args); }
    }

    public static void Log(string format, params object[] args) { UnityEngine.Debug.Log(Format(format, args)); }
    public static void Log(object message) { UnityEngine.Debug.Log(message); }
    public static void Log(DebugType type, object message) { UnityEngine.Debug.Log("[" + type + "] " + message); }
    public static void Log(DebugType type, string format, params object[] args) { UnityEngine.Debug.Log("[" + type + "] " + Format(format, args)); }
    public static void LogError(string format, params object[] args) { UnityEngine.Debug.LogError(Format(format, args)); }
}
