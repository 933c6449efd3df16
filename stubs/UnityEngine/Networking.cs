// Stand-in for the Unity engine (not Unity's code): WWWForm and UnityWebRequest.
// Requests are real: http(s) URLs go through HttpClient, other URLs and plain paths read the local file.
// The request runs on a worker thread; the coroutine that yields it resumes once isDone is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string fileName, string mime)> _files = new List<(string, byte[], string, string)>();
        const string Boundary = "----StandInFormBoundary";

        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { _files.Add((fieldName, contents ?? new byte[0], fileName, mimeType)); }

        public IReadOnlyList<KeyValuePair<string, string>> Fields => _fields;

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = _files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary
        };

        public byte[] data
        {
            get
            {
                if (_files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in _fields) W("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in _files)
                {
                    W("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.field + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        /// <summary>The body as sent over HTTP (used by the host's HTTP layer).</summary>
        public HttpContent ToHttpContent()
        {
            var content = new ByteArrayContent(data);
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", headers["Content-Type"]);
            return content;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] Bytes;
        public virtual byte[] data => Bytes;
        public virtual string text => Bytes == null ? null : Encoding.UTF8.GetString(Bytes);
        public bool isDone { get; internal set; }
        internal virtual void Receive(byte[] bytes) { Bytes = bytes; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string _path;
        public DownloadHandlerFile(string path) { _path = path; }
        public bool removeFileOnAbort { get; set; }
        public override byte[] data => null;
        internal override void Receive(byte[] bytes)
        {
            var dir = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(_path, bytes);
        }
    }
    public class UploadHandler : IDisposable { public void Dispose() { } }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { Data = data; } internal byte[] Data; }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public float downloadProgress { get; private set; }
        public ulong downloadedBytes { get; private set; }
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        HttpContent _body;

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), _body = form.ToHttpContent() };
        public void SetRequestHeader(string name, string value) { _headers[name] = value; }
        public string GetResponseHeader(string name) => null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                byte[] bytes = null;
                try { bytes = await Fetch(); }
                catch (Exception e)
                {
                    isNetworkError = true;
                    result = Result.ConnectionError;
                    error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
                }
                EngineLoop.Post(() =>
                {
                    if (bytes != null && downloadHandler != null && !isHttpError)
                    {
                        try { downloadHandler.Receive(bytes); }
                        catch (Exception e) { isNetworkError = true; error = e.Message; result = Result.DataProcessingError; }
                        downloadHandler.isDone = true;
                    }
                    if (!isNetworkError && !isHttpError) result = Result.Success;
                    downloadProgress = 1f;
                    isDone = true;
                    op.Complete();
                });
            });
            return op;
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        async Task<byte[]> Fetch()
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var req = new HttpRequestMessage(new HttpMethod(method), url) { Content = _body };
                if (uploadHandler is UploadHandlerRaw raw) req.Content = new ByteArrayContent(raw.Data);
                foreach (var h in _headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var cts = new System.Threading.CancellationTokenSource();
                if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                using var resp = await Client.SendAsync(req, cts.Token);
                responseCode = (long)resp.StatusCode;
                var body = await resp.Content.ReadAsByteArrayAsync();
                downloadedBytes = (ulong)body.Length;
                if (responseCode >= 400)
                {
                    isHttpError = true;
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
                return body;
            }
            var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            if (!File.Exists(path))
            {
                isNetworkError = true;
                result = Result.ConnectionError;
                error = "Cannot connect to destination host (no file " + path + ")";
                return null;
            }
            responseCode = 200;
            var bytes = File.ReadAllBytes(path);
            downloadedBytes = (ulong)bytes.Length;
            return bytes;
        }

        public void Abort() { }
        public void Dispose() { }
    }
}
