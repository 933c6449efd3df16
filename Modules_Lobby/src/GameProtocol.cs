/*
 * Numeric constants shared with the server: byte game identifiers, and ushort command codes that
 * fit the Packet header's two-byte command field.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Modules_Lobby
{
	public class GameProtocol
	{
		public const byte NINEKE = 8;
		public const byte BACCARAT = 18;
		public const byte POKDENG = 3;
		public const byte DUMMY = 24;
		public const byte ELEPHANT = 9;
		public const byte WILDDRAGON = 11;
		public const byte JUNGLESLOT = 12;
		public const byte HILO = 5;
		public const byte DRAGONTIGER = 4;
		/// <summary>
		/// A reply code is its request plus 0x1000 with the same low bits, and a failure code is
		/// its success code plus one: PROXY_CLI_CONNECT_BACKEND 0x3000 is answered by 0x4000 or
		/// 0x4001, CLI_LOGIN_BROADCAST 0x5000 by 0x6000 or 0x6001.
		/// </summary>
		public const ushort PROXY_CLI_CONNECT_BACKEND = 12288;
		public const ushort PROXY_CLI_HEARTBEAT = 12290;
		public const ushort PROXY_CLI_CLOSE_BACKEND = 12292;
		public const ushort PROXY_SET_GAME_ID = 12298;
		public const ushort PROXY_SVR_CONNECT_BACKEND_SUCCESS = 16384;
		public const ushort PROXY_SVR_CONNECT_BACKEND_FAIL = 16385;
		public const ushort PROXY_SVR_HEARTBEAT = 16386;
		public const ushort PROXY_SVR_CLOSE_BACKEND_SUCCESS = 16388;
		public const ushort PROXY_SVR_CLOSE_BACKEND_FAIL = 16389;
		public const ushort PROXY_SVR_BACKEND_CLOSE = 16390;
		public const ushort PROXY_SVR_SET_GAME_ID_SUCCESS = 16394;
		public const ushort CLI_LOGIN_BROADCAST = 20480;
		public const ushort CLI_TRANSMIT_MULTICAST = 20484;
		public const ushort CLI_TRANSMIT_BROADCAST = 20486;
		public const ushort CLI_LOGOUT_BROADCAST = 20482;
		public const ushort SVR_LOGIN_BROADCAST_SUCCESS = 24576;
		public const ushort SVR_LOGIN_BROADCAST_FAIL = 24577;
		public const ushort SVR_TRANSMIT_MULTICAST = 24580;
		public const ushort SVR_TRANSMIT_BROADCAST = 24582;
		/// <summary>
		/// The SVR_SYSTEM codes and the two 0xC000-range codes below have no client-sent
		/// counterpart in this list.
		/// </summary>
		public const ushort SVR_SYSTEM_MULTICAST = 24586;
		public const ushort SVR_SYSTEM_BROADCAST = 24588;
		public const ushort SVR_LOGOUT_BROADCAST_SUCCESS = 24578;
		public const ushort SYS_TABLE_BROADCAST = 49154;
		public const ushort USER_TABLE_BROADCAST = 49156;
	}
}
