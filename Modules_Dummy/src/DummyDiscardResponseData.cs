/*
 * Decodes the packet for a discard. It reads the acting player's uid and seat, the remaining pile
 * count, the whole public pile as a count-prefixed byte list, then the card just added and a
 * discard-type byte.
 */
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyDiscardResponseData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public byte heapLeftCount;
        public byte publicCardCount;
        public int[] publicCards;
        public byte deltaPublicCardId;
        public byte discardType;

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            heapLeftCount = packet.ReadUByte();
            publicCardCount = packet.ReadUByte();
            publicCards = new int[publicCardCount];
            for (int i = 0; i < publicCardCount; i++)
            {
                publicCards[i] = packet.ReadUByte();
            }
            // This is a single card id, not a list. The full pile above already includes the
            // current state.
            deltaPublicCardId = packet.ReadUByte(); 
            discardType = packet.ReadUByte();
        }
    }
}
