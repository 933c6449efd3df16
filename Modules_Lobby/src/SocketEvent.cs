/*
 * String names for socket and connection events raised through the event center, as ClientSocket
 * raises CONNECT_PROXY_FAIL when a connect to a proxy address fails.
 */
namespace Modules_Lobby
{
    /// <summary>
    /// Listeners match on the string value, not on the constant's name, and some differ:
    /// LOGIN_BROADCAST is "SocketEvent.ConnectBroadcast", and PACKETS_RECEVIED is
    /// "SocketEvent.OnPacketsReceived".
    /// </summary>
    public class SocketEvent
    {
        // proxy
		public const string CONNECT = "SocketEvent.Connect";
		/// <summary>
		/// Being const, each value is copied into calling code at compile time, so a changed value
		/// reaches other assemblies only when they are rebuilt.
		/// </summary>
		public const string CONNECT_PROXY = "SocketEvent.ConnectProxy";
        public const string CLOSE = "SocketEvent.Close";

		public const string CONNECT_PROXY_SUCC = "SocketEvent.ConnectProxySuccess";
		public const string CONNECT_PROXY_FAIL = "SocketEvent.ConnectProxyFail";
        public const string DISCONNECT_PROXY = "SocketEvent.DisconnectProxy";
		// game
        public const string CONNECT_GAME = "SocketEvent.ConnectGame";
        public const string CONNECT_GAME_SUCCESS = "SocketEvent.ConnectGameSuccess";

        public const string PACKETS_RECEVIED = "SocketEvent.OnPacketsReceived";

        // login broadcast
        public const string LOGIN_BROADCAST = "SocketEvent.ConnectBroadcast";
        public const string LOGIN_BROADCAST_SUCC = "SocketEvent.LoginBroadcastSuccess";
        public const string BACKEND_CLOSE = "SocketEvent.BackendClose";
        public const string BROADCAST_CLOSE = "SocketEvent.BroadcastClose";
        public const string BROADCAST_LOGOUT_SUCCESS = "SocketEvent.BroadcastLogoutSuccess";
        public const string BROADCAST_LOGIN_FAIL = "SocketEvent.BroadcastLoginFail";

        public const string PROXY_CLOSE = "SocketEvent.ProxyClose";

        public const string CONNECT_BANKEND_FAILED = "SocketEvent.ConnectBackendFailed";
        public const string CONNECT_BROADCAST_CLOSE_FAILED = "SocketEvent.ConnectBroadcastCloseFailed";

        public const string RECONNECT_PROXY = "SocketEvent.ReConnectProxy";
        public const string CLOSE_BROADCAST = "SocketEvent.CloseBroadcast";

        public const string CLOSE_GAME = "SocketEvent.CloseGame";
        public const string BROADCAST_INFO_UPDATE = "SocketEvent.BroadcastInfoUpdate";

        public const string SEND_PACKET = "SocketEvent.SendPacket";

        public const string REQUEST_SET_GAME_ID = "SocketEvent.RequestSetGameId";

        public const string GAME_PACKETS_RECEVIED = "SocketEvent.OnGamePacketsReceived";
    }
}
