/*
 * Address and port pair for a broadcast server entry.
 */
namespace Modules_Lobby {
	public class ServerBroadcastData {
		
		public string ip;
		
		public ushort port;
		
	}
}
