// Stand-in for the UniWebView plug-in (not its code): there is no browser. Load logs and keeps the URL and
// reports the page as finished (status 200) on the next frame; Show only logs.
using UnityEngine;

public class UniWebView : Component
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public event PageFinishedDelegate OnPageFinished;

    public Rect Frame { get; set; }
    /// <summary>The last URL loaded.</summary>
    public string Url { get; private set; }

    public void Load(string url)
    {
        Url = url;
        Debug.Log("[UniWebView stand-in] Load " + url);
        EngineLoop.Post(() => OnPageFinished?.Invoke(this, 200, url));
    }

    public void Show() { Debug.Log("[UniWebView stand-in] Show " + Url); }
}
