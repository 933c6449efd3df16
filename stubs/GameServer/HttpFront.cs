// Stand-in for the game's servers (not their code): the HTTP API and the CDN.
//   POST /<path>      -> data/http/<path>/<field>=<value>.json for the first form field that has such a file
//                        (e.g. http/table/lobby/type=9.json), else data/http/<path>.json (placeholders filled), 404 if missing;
//                        ${form:<field>} in it becomes that field of the request
//   GET  /cdn/<rest>  -> the bytes of data/cdn/<rest>, 404 if missing
//   a web socket request (${WS}/chat) -> the chat link (ChatRelay)
// The form (url-encoded or multipart, as the client's WWWForm sends it) is decoded and recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
    sealed class HttpFront : IDisposable
    {
        readonly StandInServer _server;
        readonly HttpListener _listener = new HttpListener();
        readonly ChatRelay _chat = new ChatRelay();

        public int Port { get; private set; }

        HttpFront(StandInServer server) { _server = server; }

        public static HttpFront Start(StandInServer server, int port)
        {
            // HttpListener cannot take port 0, so a free port is looked up first (and again if it was taken meanwhile).
            for (int attempt = 0; ; attempt++)
            {
                var front = new HttpFront(server) { Port = port != 0 ? port : FreePort() };
                front._listener.Prefixes.Add("http://" + StandInServer.Host + ":" + front.Port + "/");
                try
                {
                    front._listener.Start();
                    Task.Run(front.Loop);
                    return front;
                }
                catch (HttpListenerException)
                {
                    if (port != 0 || attempt == 10) throw;
                }
            }
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; } // stopped
                var _ = context.Request.IsWebSocketRequest ? _chat.Serve(context) : Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            try
            {
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                var form = new Dictionary<string, string>();
                var files = new Dictionary<string, byte[]>();
                if (request.HttpMethod == "POST")
                    DecodeForm(request.ContentType, body.ToArray(), form, files);
                _server.Record(new HttpRecord { Method = request.HttpMethod, Path = path, Form = form, Files = files });

                if (request.HttpMethod == "POST")
                {
                    string name = path + ".json";
                    foreach (var field in form)
                        if (_server.DataFile("http", path + "/" + field.Key + "=" + field.Value + ".json") != null)
                        {
                            name = path + "/" + field.Key + "=" + field.Value + ".json";
                            break;
                        }
                    var file = _server.DataFile("http", name);
                    StandInServer.Log("POST /" + path + (file == null ? " -> 404 (no http/" + name + ")" : " -> http/" + name));
                    if (file == null)
                        Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("no http/" + name));
                    else
                        Reply(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(Echo(_server.Fill(File.ReadAllText(file)), form)));
                }
                else if (request.HttpMethod == "GET" && path.StartsWith("cdn/", StringComparison.Ordinal))
                {
                    var file = _server.DataFile("cdn", path.Substring(4));
                    StandInServer.Log("GET /" + path + (file == null ? " -> 404" : ""));
                    if (file == null)
                        Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("no " + path));
                    else
                        Reply(context, 200, "application/octet-stream", File.ReadAllBytes(file));
                }
                else
                {
                    StandInServer.Log(request.HttpMethod + " /" + path + " -> 404");
                    Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not served"));
                }
            }
            catch (Exception e)
            {
                StandInServer.Log(request.HttpMethod + " " + request.Url + " failed: " + e.Message);
                try { Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
            }
        }

        /// <summary>${form:name} in a reply becomes the request's form field of that name (JSON-escaped), so that a reply
        /// carries what the client sent, e.g. the edited profile.</summary>
        static string Echo(string json, Dictionary<string, string> form)
        {
            return Regex.Replace(json, @"\$\{form:([^}]+)\}", m =>
                form.TryGetValue(m.Groups[1].Value, out var value) ? JavaScriptEncoder.UnsafeRelaxedJsonEscaping.Encode(value) : "");
        }

        static void Reply(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        static void DecodeForm(string contentType, byte[] body, Dictionary<string, string> form, Dictionary<string, byte[]> files)
        {
            var boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
            if ((contentType ?? "").StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary.Success)
            {
                DecodeMultipart(body, boundary.Groups[1].Value, form, files);
                return;
            }
            foreach (var pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Unescape(key)] = Unescape(value);
            }
        }

        static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        /// <summary>Parts are "--boundary CRLF headers CRLF CRLF data CRLF"; the last delimiter ends with "--".</summary>
        static void DecodeMultipart(byte[] body, string boundary, Dictionary<string, string> form, Dictionary<string, byte[]> files)
        {
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var headEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, start);
                if (next < 0)
                    break;
                int dataStart = IndexOf(body, headEnd, start) + headEnd.Length;
                int dataEnd = next - 2;
                if (dataStart >= headEnd.Length && dataStart <= dataEnd)
                {
                    string head = Encoding.UTF8.GetString(body, start, dataStart - headEnd.Length - start);
                    var name = Regex.Match(head, "[;\\s]name=\"?([^\";\r\n]*)", RegexOptions.IgnoreCase);
                    var fileName = Regex.Match(head, "filename=\"?([^\";\r\n]*)", RegexOptions.IgnoreCase);
                    var data = new byte[dataEnd - dataStart];
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    if (name.Success && fileName.Success)
                        files[name.Groups[1].Value] = data;
                    else if (name.Success)
                        form[name.Groups[1].Value] = Encoding.UTF8.GetString(data);
                }
                pos = next;
            }
        }

        static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (int i = Math.Max(from, 0); i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                    j++;
                if (j == needle.Length)
                    return i;
            }
            return -1;
        }

        public void Dispose()
        {
            try { _listener.Close(); } catch (Exception) { }
        }
    }
}
