/*
 * Encodes a drop-card request as a count byte followed by that many card bytes, taken from the
 * front of cards.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyDropCardReqData: GameDataBase
    {
        public byte cardCount;
        public byte[] cards;

        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUByte(cardCount);
            for (int i = 0; i < cardCount; i++)
            {
                packet.WriteUByte(cards[i]);
            }
            return packet;
        }
    }
}
