/*
 * Reconnection target data: address, port, a type string and a tid defaulting to 0.
 */
namespace Modules_Lobby {
	public class ReconnentData {
		
		public string ip;
		
		public ushort port;
		
		public string type;
		
		public uint tid = 0u;
		
	}
}
