/*
 * Endpoint lists per game server, one list per game, filled from server info. Global.ClearData
 * replaces the whole object, leaving every list null.
 */
using System.Collections.Generic;

namespace Modules_Lobby {
	public class ServerInfoData {
		
		public List<NetWorkEndPoint> dummy;
		
		public List<NetWorkEndPoint> nineke;
		
		public List<NetWorkEndPoint> pokdeng;
		
		public List<NetWorkEndPoint> baccarat;
		
		public List<NetWorkEndPoint> elephant;
		
		public List<NetWorkEndPoint> dragonSlots;
		
		public List<NetWorkEndPoint> hundredHilo;
		
		public List<NetWorkEndPoint> jungleSlots;
		
		public List<NetWorkEndPoint> dragonTiger;
		
	}
}
