/*
 * Decodes the packet for placing one card onto a dummy group. It reads the acting player's score
 * change, the target seat and dummy index, the player's full set of dummy groups, and the placed
 * card id. A self-only hand list follows at the end.
 */
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummySaveCardResponseData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public byte handCardCount;
        public int score;
        public int deltaScore;
        public byte toSeatId;
        public byte toDummyId;
        public byte dummyCount;
        public List<DummyCardListData> dummys;
        public byte deltaCardId;
        public byte isSelf;
        public byte hasUpDummy;
        public int[] cards;
        
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            handCardCount = packet.ReadUByte();
            score = packet.ReadInt();
            deltaScore = packet.ReadInt();
            // The target seat and dummy index come before the dummy list, so they identify a group
            // by position within that list.
            toSeatId = packet.ReadUByte();
            toDummyId = packet.ReadUByte();

            dummyCount = packet.ReadUByte();
            dummys = new List<DummyCardListData>(dummyCount);
            for (int i = 0; i < dummyCount; i++)
            {
                DummyCardListData listData = new DummyCardListData
                {
                    cardCount = packet.ReadUByte()
                };
                listData.cards = new List<DummyCardData>(listData.cardCount);
                for (int j = 0; j < listData.cardCount; j++)
                {
                    DummyCardData dummyCard = new DummyCardData
                    {
                        cardId = packet.ReadUByte(),
                        fromSeatId = packet.ReadUByte()
                    };
                    listData.cards.Add(dummyCard);
                }
                dummys.Add(listData);
            }
            // One card id, read after all dummy groups, with no count prefix.
            deltaCardId = packet.ReadUByte();

            isSelf = packet.ReadUByte();
            // As in the other card packets, hand contents follow only for the acting player.
            if (isSelf == 1)
            {
                hasUpDummy = packet.ReadUByte();

                cards = new int[handCardCount];
                for (int i = 0; i < handCardCount; i++)
                {
                    cards[i] = packet.ReadUByte();
                }
            }
        }
    }
}
