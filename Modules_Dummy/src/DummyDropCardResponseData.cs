/*
 * Decodes the packet for laying cards down from the hand without taking from the pile. The layout
 * matches the create-card packet minus the pile fields and the auto-hu block: score and change,
 * count-prefixed dummy groups of card-and-origin pairs, delta dummy ids, an optional 2Q pair, and
 * a self-only hand list.
 */
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyDropCardResponseData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public byte handCardCount;
        public int score;
        public int deltaScore;
        public byte dummyCount;
        public List<DummyCardListData> dummys;
        public byte deltaDummyCardCount;
        public int[] deltaDummyCards;
        public byte isShow2Q;
        public byte club2;
        public byte spadeQ;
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

            // Each group reads its own card count, then that many two-byte pairs, so groups can
            // differ in length.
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
            deltaDummyCardCount = packet.ReadUByte();
            deltaDummyCards = new int[deltaDummyCardCount];
            for (int i = 0; i < deltaDummyCardCount; i++)
            {
                deltaDummyCards[i] = packet.ReadUByte();
            }

            // The two bytes after the flag exist only when it equals 1. Any other value skips
            // them.
            isShow2Q = packet.ReadUByte();
            if (isShow2Q == 1)
            {
                club2 = packet.ReadUByte();
                spadeQ = packet.ReadUByte();
            }

            // Only the owning player's packet carries hasUpDummy and the hand cards. For others,
            // cards is not assigned by this call.
            isSelf = packet.ReadUByte();
            if (isSelf == 1)
            {
                hasUpDummy = packet.ReadUByte();

                // handCardCount was read near the top of the packet, before the dummy groups, and
                // it sizes the trailing hand list.
                cards = new int[handCardCount];
                for (int i = 0; i < handCardCount; i++)
                {
                    cards[i] = packet.ReadUByte();
                }
            }
        }
    }
}
