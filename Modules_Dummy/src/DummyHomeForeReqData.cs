/*
 * Encodes a request whose packet holds only the login key string.
 */
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyHomeForeReqData : GameDataBase
    {
        public string loginKey;

        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteString(loginKey);
            return packet;
        }
    }
}
