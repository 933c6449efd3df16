/*
 * Encodes the show request as a single flag byte.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyShow2QReqData : GameDataBase
    {
        public byte isShow;
        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUByte(isShow);
            return packet;
        }
    }
}
