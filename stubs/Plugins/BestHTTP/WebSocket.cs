// Stand-in for the BestHTTP WebSocket client (not its code): a small working client over
// System.Net.WebSockets.ClientWebSocket. Every callback is posted to the frame thread (EngineLoop.Post).
// Open connects once; sends go out in order; Close sends the close frame and OnClosed follows when the link
// is down. A failure raises OnError instead of OnClosed.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
    public class WebSocket
    {
        public Action<WebSocket> OnOpen;
        public Action<WebSocket, ushort, string> OnClosed;
        public Action<WebSocket, string> OnError;
        public Action<WebSocket, string> OnMessage;
        public Action<WebSocket, byte[]> OnBinary;
        /// <summary>Keep-alive interval in milliseconds, used when StartPingThread is set.</summary>
        public int PingFrequency { get; set; }
        public bool StartPingThread { get; set; }

        readonly Uri _uri;
        readonly string _origin;
        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        readonly object _gate = new object();
        ClientWebSocket _socket;
        Task _sending = Task.CompletedTask;
        volatile bool _closing;

        public WebSocket(Uri uri, string origin)
        {
            _uri = uri;
            _origin = origin;
        }

        public bool IsOpen => !_closing && _socket != null && _socket.State == WebSocketState.Open;

        public void Open()
        {
            if (_socket != null) return;
            _socket = new ClientWebSocket();
            if (!string.IsNullOrEmpty(_origin)) _socket.Options.SetRequestHeader("Origin", _origin);
            // ClientWebSocket's keep-alive sends unsolicited pong frames, where the plug-in's ping
            // thread sends ping frames.
            if (StartPingThread && PingFrequency > 0) _socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
            Task.Run(Run);
        }

        public void Send(string message) { Enqueue(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text); }
        public void Send(byte[] data) { Enqueue(data, WebSocketMessageType.Binary); }

        public void Close()
        {
            if (_socket == null || _closing) return;
            _closing = true;
            _cts.CancelAfter(TimeSpan.FromSeconds(5));
            if (_socket.State != WebSocketState.Open) { _cts.Cancel(); return; }
            Chain(() => _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", _cts.Token));
        }

        void Enqueue(byte[] data, WebSocketMessageType type)
        {
            if (!IsOpen) { Debug.LogWarning("[WebSocket stand-in] not open, dropped a message to " + _uri); return; }
            Chain(() => _socket.SendAsync(new ArraySegment<byte>(data), type, true, _cts.Token));
        }

        void Chain(Func<Task> send)
        {
            lock (_gate)
            {
                _sending = _sending.ContinueWith(async _ =>
                {
                    try { await send(); }
                    catch (Exception e) { if (!_closing) Post(() => OnError?.Invoke(this, e.Message)); }
                }).Unwrap();
            }
        }

        async Task Run()
        {
            try
            {
                await _socket.ConnectAsync(_uri, _cts.Token);
                Post(() => OnOpen?.Invoke(this));
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (true)
                {
                    var r = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cts.Token);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        _closing = true;
                        if (_socket.State == WebSocketState.CloseReceived)
                            Chain(() => _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
                        ushort code = (ushort)(r.CloseStatus ?? (WebSocketCloseStatus)1005);
                        string reason = r.CloseStatusDescription ?? "";
                        Post(() => OnClosed?.Invoke(this, code, reason));
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (r.MessageType == WebSocketMessageType.Text) Post(() => OnMessage?.Invoke(this, Encoding.UTF8.GetString(data)));
                    else Post(() => OnBinary?.Invoke(this, data));
                }
            }
            catch (Exception e)
            {
                if (_closing) Post(() => OnClosed?.Invoke(this, 1000, ""));
                else Post(() => OnError?.Invoke(this, e.Message));
            }
            finally
            {
                Task last;
                lock (_gate) last = _sending;
                await last;
                _socket.Dispose();
            }
        }

        static void Post(Action a) { EngineLoop.Post(a); }
    }
}
