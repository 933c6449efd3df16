// Stand-in for the main app's HTTP layer (not the app's code): real HTTP POSTs of a WWWForm to the CGI base URL
// of the settings (an HTTPOperation is yielded by a coroutine until the reply arrives), image uploads to the
// upload CDN and picture downloads from the CDN.
using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace DummyWorld
{
    public class HTTPOperation : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        Action<HTTPOperation> _onFail;
        bool _done, _failed;
        public string Url { get; }
        public string SendParam { get; }
        public string Error { get; private set; }
        public string Text { get; private set; }
        public bool IsDone => _done;
        public override bool keepWaiting => !_done;

        internal HTTPOperation(string url, WWWForm form)
        {
            Url = url;
            SendParam = Encoding.UTF8.GetString(form.data);
            var content = form.ToHttpContent();
            Task.Run(async () =>
            {
                string text = null, error = null;
                try
                {
                    using var resp = await s_client.PostAsync(url, content);
                    text = await resp.Content.ReadAsStringAsync();
                    if (!resp.IsSuccessStatusCode) error = "HTTP " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { error = e.GetBaseException().Message; }
                EngineLoop.Post(() => Finish(text, error));
            });
        }

        void Finish(string text, string error)
        {
            Text = error == null ? text : null;
            Error = error;
            _done = true;
            if (error != null)
            {
                Debug.Log("[HTTP] " + Url + " failed: " + error);
                _failed = true;
                _onFail?.Invoke(this);
            }
        }

        public void SetFailCallback(Action<HTTPOperation> onFail)
        {
            _onFail = onFail;
            if (_failed) onFail?.Invoke(this);
        }

        /// <summary>The reply as JSON, or null when it failed or is not JSON.</summary>
        public JsonData GetJsonData()
        {
            if (string.IsNullOrEmpty(Text)) return null;
            try { return JsonMapper.ToObject(Text); }
            catch (LitJson.JsonException) { return null; }
        }

        public void Dispose() { }
    }

    public class HTTP
    {
        static string FullUrl(string url) => NetUtils.Join(GameGlobal.CgiBaseUrl, url);

        public static HTTPOperation Submit(string url, WWWForm form, bool showWaiting = true) => new HTTPOperation(FullUrl(url), form ?? new WWWForm());

        /// <summary>Posts the form (with its file) to the URL, with the session's uid and loginKey when signed in, and calls
        /// back with the JSON reply; a failed request or a reply that is not JSON gives {"ret": -1}.</summary>
        public static IEnumerator UploadImage(string url, WWWForm form, HTTPCallback callback)
        {
            if (GameGlobal.uid > 0 && !string.IsNullOrEmpty(GameGlobal.loginKey))
            {
                form.AddField("uid", GameGlobal.uid);
                form.AddField("loginKey", GameGlobal.loginKey);
            }
            var request = UnityWebRequest.Post(FullUrl(url), form);
            yield return request.SendWebRequest();
            JsonData reply = null;
            if (NetUtils.IsWebRequestSuccess(request))
            {
                try { reply = JsonMapper.ToObject(request.downloadHandler.text); }
                catch (LitJson.JsonException) { }
            }
            if (reply == null)
            {
                Debug.Log("[HTTP] upload to " + url + " failed: " + (request.error ?? "the reply is not JSON"));
                reply = new JsonData();
                reply["ret"] = -1;
            }
            callback?.Invoke(reply);
        }
    }

    public delegate void HTTPCallback(JsonData data);

    /// <summary>Downloads pictures with a real GET. Missing art: whatever the server answers (a picture, or a 404 for art
    /// that is not shipped) gives a blank texture named after the address; only a failed connection gives null.</summary>
    public class DownloadHelper
    {
        public static DownloadHelper Instance { get; } = new DownloadHelper();

        public void DownloadTexture(string url, Action<Texture2D, string> callback, int timeoutSeconds = 30)
        {
            CoroutineProxy.StartWithoutStop(Download(url, callback, timeoutSeconds));
        }

        static IEnumerator Download(string url, Action<Texture2D, string> callback, int timeoutSeconds)
        {
            var request = UnityWebRequest.Get(url);
            request.timeout = timeoutSeconds;
            yield return request.SendWebRequest();
            Texture2D texture = null;
            if (request.isNetworkError) Debug.Log("[DownloadHelper] " + url + " failed: " + request.error);
            else
            {
                texture = new Texture2D(4, 4) { name = url.Split('/').Last() };
                if (request.downloadHandler.data != null) texture.LoadImage(request.downloadHandler.data);
            }
            callback?.Invoke(texture, url);
        }
    }
}

namespace ValleZo
{
    public delegate void HTTPCallback(JsonData data);

    public class DownloadHelper : DummyWorld.DownloadHelper { }

    public class HTTP : DummyWorld.HTTP
    {
        public static IEnumerator UploadImage(string url, WWWForm form, HTTPCallback callback)
            => DummyWorld.HTTP.UploadImage(url, form, callback == null ? null : new DummyWorld.HTTPCallback(callback));
    }
}
