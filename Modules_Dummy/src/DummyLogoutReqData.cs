/*
 * Encodes a logout request as the user id followed by the login key string, in that order.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyLogoutReqData: GameDataBase
    {
        public uint uid;
        public string loginKey;

        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUInt(uid);
            packet.WriteString(loginKey);
            return packet;
        }
    }
}
