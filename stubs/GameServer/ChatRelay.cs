// Stand-in for the game's chat server (not its code): the web socket that user/login's websocketUrl names
// (${WS}/chat on the HTTP front). Every text message a player sends is handed to every connected player,
// the sender included, as the chat server would.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    sealed class ChatRelay
    {
        // Each player's link with its send gate: a socket takes one send at a time, and several senders may be handed on at once.
        readonly Dictionary<WebSocket, SemaphoreSlim> _players = new Dictionary<WebSocket, SemaphoreSlim>();

        public async Task Serve(HttpListenerContext context)
        {
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            lock (_players) _players.Add(socket, new SemaphoreSlim(1));
            StandInServer.Log("chat: a player joined");
            var buffer = new byte[8192];
            var message = new List<byte>();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                        break;
                    message.AddRange(new ArraySegment<byte>(buffer, 0, r.Count));
                    if (!r.EndOfMessage || r.MessageType != WebSocketMessageType.Text)
                        continue;
                    var text = message.ToArray();
                    message.Clear();
                    StandInServer.Log("chat: " + Encoding.UTF8.GetString(text));
                    KeyValuePair<WebSocket, SemaphoreSlim>[] players;
                    lock (_players) players = new List<KeyValuePair<WebSocket, SemaphoreSlim>>(_players).ToArray();
                    foreach (var player in players)
                        await Send(player.Key, player.Value, text);
                }
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception e) { StandInServer.Log("chat: a link failed: " + e.Message); }
            finally
            {
                lock (_players) _players.Remove(socket);
                socket.Dispose();
            }
        }

        static async Task Send(WebSocket player, SemaphoreSlim gate, byte[] text)
        {
            await gate.WaitAsync();
            try { await player.SendAsync(new ArraySegment<byte>(text), WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception) { } // that player has gone
            finally { gate.Release(); }
        }
    }
}
