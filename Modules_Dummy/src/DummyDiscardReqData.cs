/*
 * Encodes a discard request as a packet holding one unsigned card byte.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyDiscardReqData: GameDataBase
    {
        public byte oneCard;
        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUByte(oneCard);
            return packet;
        }
    }
}
