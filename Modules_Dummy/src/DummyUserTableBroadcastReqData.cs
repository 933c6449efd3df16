/*
 * Encodes a broadcast request carrying only the message string.
 */
using Modules_Lobby;

namespace Modules_Dummy 
{ 
    public class DummyUserTableBroadcastReqData : GameDataBase
    {
        public string message;
        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteString(message);
            return packet;
        }
    }
}
