// Stand-in for the game's servers (not their code): one object that serves a data folder on 127.0.0.1.
//   http/<path>.json   answers POST /<path>            cdn/<rest>   is served for GET /cdn/<rest>
//   http/<path>/<field>=<value>.json   answers POST /<path> with that form field, before http/<path>.json
//   tcp/0x<cmd>.json   answers game request <cmd>      push/*.json  is sent by Push; CloseGame closes the game links
//   tcp/0x<cmd>/<body in hex>.json   answers game request <cmd> with that body, before tcp/0x<cmd>.json
// In served JSON text ${HTTP}, ${WS}, ${HOST} and ${TCP_PORT} become this server's addresses.
// No game logic: the proxy commands are answered by the protocol, everything else comes from the files.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
    /// <summary>An HTTP request that arrived: method, path without the leading '/', form fields and uploaded files.</summary>
    public sealed class HttpRecord
    {
        public string Method { get; internal set; }
        public string Path { get; internal set; }
        public IReadOnlyDictionary<string, string> Form { get; internal set; }
        public IReadOnlyDictionary<string, byte[]> Files { get; internal set; }
        public override string ToString() { return Method + " /" + Path; }
    }

    /// <summary>A packet a client sent (every packet but heartbeats): which connection, header fields and body.</summary>
    public sealed class PacketRecord
    {
        public int Client { get; internal set; }
        public ushort Cmd { get; internal set; }
        public byte Link { get; internal set; }
        public byte GameApp { get; internal set; }
        public byte[] Body { get; internal set; }
        public override string ToString() { return "client " + Client + " 0x" + Cmd.ToString("x4") + " link " + Link + " app " + GameApp; }
    }

    public sealed class StandInServer : IDisposable
    {
        public const string Host = "127.0.0.1";

        /// <summary>The data folder shipped next to the assembly.</summary>
        public static string DefaultDataDir { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

        readonly List<HttpRecord> _httpRecords = new List<HttpRecord>();
        readonly List<PacketRecord> _packetRecords = new List<PacketRecord>();
        HttpFront _http;
        ProxyFront _proxy;

        public string DataDir { get; private set; }
        public int HttpPort { get { return _http.Port; } }
        public int TcpPort { get { return _proxy.Port; } }
        public string HttpBase { get { return "http://" + Host + ":" + HttpPort; } }

        /// <summary>Snapshot of the HTTP requests so far, oldest first.</summary>
        public IReadOnlyList<HttpRecord> HttpRequests { get { lock (_httpRecords) return _httpRecords.ToArray(); } }

        /// <summary>Snapshot of the packets received so far (all connections, heartbeats left out), oldest first.</summary>
        public IReadOnlyList<PacketRecord> Packets { get { lock (_packetRecords) return _packetRecords.ToArray(); } }

        StandInServer(string dataDir) { DataDir = dataDir; }

        /// <summary>Starts both listeners; a port of 0 picks a free one.</summary>
        public static StandInServer Start(string dataDir, int httpPort = 0, int tcpPort = 0)
        {
            if (!Directory.Exists(dataDir))
                throw new DirectoryNotFoundException("no data folder " + dataDir);
            var server = new StandInServer(Path.GetFullPath(dataDir));
            try
            {
                server._proxy = ProxyFront.Start(server, tcpPort);
                server._http = HttpFront.Start(server, httpPort);
            }
            catch
            {
                server.Dispose();
                throw;
            }
            return server;
        }

        /// <summary>
        /// Sends the packets of a push file (a path, or a name in data/push/, ".json" optional) to every connected client:
        /// 0x600A and 0x600C on its broadcast link, the rest on its latest game link. Returns the number of clients.
        /// </summary>
        public int Push(string file)
        {
            var path = File.Exists(file) ? file : Path.Combine(DataDir, "push", file);
            if (!File.Exists(path) && File.Exists(path + ".json")) path += ".json";
            if (!File.Exists(path))
                throw new FileNotFoundException("no push file " + file, path);
            var packets = Script.Parse(Fill(File.ReadAllText(path)));
            var clients = _proxy.Clients;
            foreach (var client in clients)
                client.Push(packets);
            Log("push " + file + ": " + packets.Count + " packet(s) to " + clients.Length + " client(s)");
            return clients.Length;
        }

        public void Dispose()
        {
            if (_http != null) _http.Dispose();
            if (_proxy != null) _proxy.Dispose();
        }

        internal string Fill(string json)
        {
            return json.Replace("${HTTP}", HttpBase).Replace("${WS}", "ws://" + Host + ":" + HttpPort).Replace("${HOST}", Host).Replace("${TCP_PORT}", TcpPort.ToString());
        }

        /// <summary>The file data/&lt;folder&gt;/&lt;relative&gt;, or null if it is missing or outside that folder.</summary>
        internal string DataFile(string folder, string relative)
        {
            var root = Path.GetFullPath(Path.Combine(DataDir, folder)) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, relative));
            return full.StartsWith(root, StringComparison.Ordinal) && File.Exists(full) ? full : null;
        }

        /// <summary>Closes the game link of every connected client, as a game back end that goes down: the proxy tells
        /// the client with 0x4006 on that link. Returns the number of links closed.</summary>
        public int CloseGame()
        {
            int closed = 0;
            foreach (var client in _proxy.Clients)
                if (client.CloseGameLink()) closed++;
            Log("close: " + closed + " game link(s)");
            return closed;
        }

        /// <summary>The reply packets scripted for a game request, or null if the script is missing or bad (logged).</summary>
        internal List<WirePacket> GameScript(ushort cmd, byte[] request)
        {
            // A request's own answer (by its body) comes before the command's answer.
            var name = "0x" + cmd.ToString("x4") + "/" + Convert.ToHexString(request ?? new byte[0]).ToLowerInvariant() + ".json";
            var file = request != null && request.Length > 0 ? DataFile("tcp", name) : null;
            if (file == null)
                file = DataFile("tcp", name = "0x" + cmd.ToString("x4") + ".json");
            if (file == null)
                return null;
            try
            {
                return Script.Parse(Fill(File.ReadAllText(file)), request);
            }
            catch (Exception e)
            {
                Log("bad script tcp/" + name + ": " + e.Message);
                return null;
            }
        }

        internal void Record(HttpRecord record) { lock (_httpRecords) _httpRecords.Add(record); }
        internal void Record(PacketRecord record) { lock (_packetRecords) _packetRecords.Add(record); }

        internal static void Log(string message) { Console.Error.WriteLine("[GameServer] " + message); }
    }
}
