/*
 * A plain server address: an IP string and a port held as ushort, so the port stays within 0 to
 * 65535.
 */
using System.Net.Sockets;
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby {
	public class NetWorkEndPoint {
		
		public string ip;
		
		public ushort port;
		
		public NetWorkEndPoint(string _ip, ushort _port) {
			this.ip = _ip;
			this.port = _port;
		}
		
		public NetWorkEndPoint() {
		}
	}
}
