// Stand-in for the main app's HTTP layer (not the app's code): real HTTP POSTs of a WWWForm to the CGI base URL
// of the settings. An HTTPOperation is yielded by a coroutine until the reply arrives.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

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
        static string FullUrl(string url)
            => url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                ? url : GameGlobal.CgiBaseUrl.TrimEnd('/') + "/" + url.TrimStart('/');

        public static HTTPOperation Submit(string url, WWWForm form, bool showWaiting = true) => new HTTPOperation(FullUrl(url), form ?? new WWWForm());
    }
}
