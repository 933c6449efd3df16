// Stand-in for the game's servers (not their code): the TCP proxy, with its back ends emulated.
// Proxy commands, as Modules_Lobby's SocketMgr sends and reads them:
//   0x3000 {str ip, u16 port, i32 hash} -> 0x4000 {u8 newLink, i32 hash}, a fresh link per back-end request
//   0x3002 {i32 seq, u64 ts}            -> 0x4002 echoing both
//   0x3004 (header link)                -> that link is forgotten
//   0x300A (header link, gameApp)       -> accepted; marks the client's game link
//   0x5000 {i32 uid, str loginKey}      -> 0x6000 (empty); marks the client's broadcast link
//   CloseGame (the "close" command)     -> 0x4006 on the game link, which is forgotten
// Any other command is a game request, answered with the packets of tcp/0x<cmd>.json.
// Replies go out on the request's link with the request's gameApp byte.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GameServer
{
    sealed class ProxyFront : IDisposable
    {
        readonly StandInServer _server;
        readonly TcpListener _listener;
        readonly List<ProxyClient> _clients = new List<ProxyClient>();
        int _lastId;

        public int Port { get; private set; }

        ProxyFront(StandInServer server, int port)
        {
            _server = server;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static ProxyFront Start(StandInServer server, int port)
        {
            var front = new ProxyFront(server, port);
            front._listener.Start();
            front.Port = ((IPEndPoint)front._listener.LocalEndpoint).Port;
            Task.Run(front.AcceptLoop);
            return front;
        }

        public ProxyClient[] Clients { get { lock (_clients) return _clients.ToArray(); } }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; } // stopped
                ProxyClient client;
                lock (_clients)
                {
                    client = new ProxyClient(++_lastId, tcp, _server);
                    _clients.Add(client);
                }
                StandInServer.Log("tcp client " + client.Id + " connected");
                var _ = Task.Run(() =>
                {
                    client.Run();
                    lock (_clients) _clients.Remove(client);
                    StandInServer.Log("tcp client " + client.Id + " disconnected");
                });
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            foreach (var client in Clients)
                client.Close();
        }
    }

    sealed class ProxyClient
    {
        public readonly int Id;
        readonly TcpClient _tcp;
        readonly NetworkStream _stream;
        readonly StandInServer _server;
        readonly object _lock = new object();
        readonly HashSet<byte> _links = new HashSet<byte>();
        byte _lastLink;
        byte _broadcastLink, _broadcastApp, _gameLink, _gameApp;

        public ProxyClient(int id, TcpClient tcp, StandInServer server)
        {
            Id = id;
            _tcp = tcp;
            _stream = tcp.GetStream();
            _server = server;
        }

        public void Run()
        {
            var splitter = new PacketSplitter();
            var buffer = new byte[8192];
            try
            {
                int n;
                while ((n = _stream.Read(buffer, 0, buffer.Length)) > 0)
                    foreach (var packet in splitter.Feed(buffer, n))
                        Handle(packet);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            Close();
        }

        public void Close() { _tcp.Close(); }

        void Handle(WirePacket p)
        {
            if (p.Cmd != 0x3002)
                _server.Record(new PacketRecord { Client = Id, Cmd = p.Cmd, Link = p.Link, GameApp = p.GameApp, Body = p.Body });
            try
            {
                switch (p.Cmd)
                {
                    case 0x3000:
                    {
                        var r = new BodyReader(p.Body);
                        string ip = r.Str();
                        ushort port = r.U16();
                        int hash = r.I32();
                        byte link = NewLink();
                        Log("0x3000 connect back end " + ip + ":" + port + " -> 0x4000 link " + link);
                        var body = new byte[5];
                        body[0] = link;
                        BinaryPrimitives.WriteInt32BigEndian(body.AsSpan(1), hash);
                        Reply(p, 0x4000, body);
                        break;
                    }
                    case 0x3002:
                        Reply(p, 0x4002, p.Body);
                        break;
                    case 0x3004:
                        Log("0x3004 close link " + p.Link);
                        lock (_lock)
                        {
                            _links.Remove(p.Link);
                            if (_broadcastLink == p.Link) _broadcastLink = 0;
                            if (_gameLink == p.Link) _gameLink = 0;
                        }
                        break;
                    case 0x300A:
                        Log("0x300A game " + p.GameApp + " on link " + p.Link);
                        SetGameLink(p);
                        break;
                    case 0x5000:
                    {
                        var r = new BodyReader(p.Body);
                        int uid = r.I32();
                        r.Str();
                        Log("0x5000 broadcast login uid " + uid + " on link " + p.Link + " -> 0x6000");
                        lock (_lock)
                        {
                            _broadcastLink = p.Link;
                            _broadcastApp = p.GameApp;
                        }
                        Reply(p, 0x6000, new byte[0]);
                        break;
                    }
                    default:
                    {
                        SetGameLink(p);
                        string name = "tcp/0x" + p.Cmd.ToString("x4") + ".json";
                        var script = _server.GameScript(p.Cmd, p.Body);
                        Log("0x" + p.Cmd.ToString("x4") + " game " + p.GameApp + " link " + p.Link + ", " + p.Body.Length + " bytes -> "
                            + (script == null ? "no reply (no usable " + name + ")" : string.Join(" ", script.ConvertAll(s => "0x" + s.Cmd.ToString("x4")))));
                        if (script != null)
                            foreach (var s in script)
                                Reply(p, s.Cmd, s.Body);
                        break;
                    }
                }
            }
            catch (InvalidDataException e)
            {
                Log("bad 0x" + p.Cmd.ToString("x4") + ": " + e.Message);
            }
        }

        /// <summary>Sends script packets: broadcast pushes on the broadcast link, the others on the game link.</summary>
        public void Push(List<WirePacket> packets)
        {
            foreach (var p in packets)
            {
                bool broadcast = p.Cmd == 0x600A || p.Cmd == 0x600C;
                byte link, app;
                lock (_lock)
                {
                    link = broadcast ? _broadcastLink : _gameLink;
                    app = broadcast ? _broadcastApp : _gameApp;
                }
                Send(new WirePacket { Cmd = p.Cmd, Link = link, GameApp = app, Body = p.Body });
            }
        }

        /// <summary>Sends 0x4006 on the game link, if there is one, and forgets it.</summary>
        public bool CloseGameLink()
        {
            byte link, app;
            lock (_lock)
            {
                link = _gameLink;
                app = _gameApp;
                _links.Remove(link);
                _gameLink = 0;
            }
            if (link == 0) return false;
            Log("close game link " + link + " -> 0x4006");
            Send(new WirePacket { Cmd = 0x4006, Link = link, GameApp = app });
            return true;
        }

        void SetGameLink(WirePacket p)
        {
            lock (_lock)
            {
                _gameLink = p.Link;
                _gameApp = p.GameApp;
            }
        }

        /// <summary>Link ids go round 1..255, skipping those still open.</summary>
        byte NewLink()
        {
            lock (_lock)
            {
                for (int i = 0; i < 255; i++)
                {
                    _lastLink = (byte)(_lastLink % 255 + 1);
                    if (!_links.Contains(_lastLink))
                        break;
                }
                _links.Add(_lastLink);
                return _lastLink;
            }
        }

        void Reply(WirePacket request, ushort cmd, byte[] body)
        {
            Send(new WirePacket { Cmd = cmd, Link = request.Link, GameApp = request.GameApp, Body = body });
        }

        void Send(WirePacket packet)
        {
            try
            {
                var bytes = packet.ToBytes();
                lock (_stream)
                    _stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Log("send 0x" + packet.Cmd.ToString("x4") + " failed: " + e.Message);
            }
        }

        void Log(string message) { StandInServer.Log("tcp client " + Id + ": " + message); }
    }
}
