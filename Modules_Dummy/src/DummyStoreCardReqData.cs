/*
 * Encodes a deposit request as three bytes in fixed order: the card, the target seat, then
 * toDummyId.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyStoreCardReqData: GameDataBase
    {
        public byte oneCard;
        public byte toSeatId;
        public byte toDummyId;
        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUByte(oneCard);
            packet.WriteUByte(toSeatId);
            packet.WriteUByte(toDummyId);
            return packet;
        }
    }
}
