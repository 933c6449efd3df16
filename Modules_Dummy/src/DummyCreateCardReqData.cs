/*
 * Serializes a create-card request as a count byte, that many card bytes, then a second count and
 * that many public-card bytes.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyCreateCardReqData: GameDataBase
    {
        public byte cardCount;
        public byte[] cards;
        public byte selPubCardCount; //选公共牌
        public byte[] pubCards;

        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUByte(cardCount);
            // The count field drives the loop rather than cards.Length, so cards must hold at
            // least cardCount entries or indexing throws.
            for (int i = 0; i < cardCount; i++)
            {
                packet.WriteUByte(cards[i]);
            }
            packet.WriteUByte(selPubCardCount);
            for (int i = 0; i < selPubCardCount; i++)
            {
                packet.WriteUByte(pubCards[i]);
            }
            return packet;
        }
    }
}
