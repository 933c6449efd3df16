/*
 * Decodes the packet sent when a player takes cards from the public pile and lays them down. It
 * reads, in order: the public pile and its newly changed cards, the player's score and change,
 * each dummy group with its card-and-origin pairs, and the changed dummy cards. An optional 2Q
 * pair follows. A self-only tail then carries the hand cards and an optional auto-hu block. Every
 * list is prefixed by a one-byte count, so any list holds at most 255 entries, and a count of 0
 * gives an empty array or list.
 */
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyCreateCardResponseData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public byte heapLeftCount;
        public byte publicCardCount;
        public int[] publicCards;
        public byte deltaPublicCardCount;
        public int[] deltaPublicCards;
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
        
        public byte isAutoHu;
        public DummyAutoHuData dummyAutoHu;

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            heapLeftCount = packet.ReadUByte();
            publicCardCount = packet.ReadUByte();
            // The array length comes from the count byte just read. Each card is one unsigned byte
            // widened to int, so values stay within 0 to 255.
            publicCards = new int[publicCardCount];
            for (int i = 0; i < publicCardCount; i++)
            {
                publicCards[i] = packet.ReadUByte();
            }
            deltaPublicCardCount = packet.ReadUByte();
            deltaPublicCards = new int[deltaPublicCardCount];
            for (int i = 0; i < deltaPublicCardCount; i++)
            {
                deltaPublicCards[i] = packet.ReadUByte();
            }
            handCardCount = packet.ReadUByte();
            score = packet.ReadInt();
            deltaScore = packet.ReadInt();

            dummyCount = packet.ReadUByte();
            // The count is only used as initial capacity. The loop below still adds one entry per
            // count, so dummys.Count ends equal to dummyCount.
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
                    // Each dummy card takes two bytes: the card id, then the seat it came from. A
                    // group with cardCount 3 therefore consumes 1 + 3 × 2 = 7 bytes.
                    DummyCardData dummyCard = new DummyCardData
                    {
                        cardId = packet.ReadUByte(),
                        fromSeatId = packet.ReadUByte()
                    };
                    listData.cards.Add(dummyCard);
                }
                dummys.Add(listData);
            }
            // The delta dummy cards are plain one-byte ids with no origin seat, unlike the grouped
            // cards above.
            deltaDummyCardCount = packet.ReadUByte();
            deltaDummyCards = new int[deltaDummyCardCount];
            for (int i = 0; i < deltaDummyCardCount; i++)
            {
                deltaDummyCards[i] = packet.ReadUByte();
            }

            isShow2Q = packet.ReadUByte();
            // club2 and spadeQ are present on the wire only when the flag is 1. Otherwise no bytes
            // are read and both fields are left as they were.
            if (isShow2Q == 1)
            {
                club2 = packet.ReadUByte();
                spadeQ = packet.ReadUByte();
            }

            isSelf = packet.ReadUByte();
            // Everything after isSelf is sent only in the receiving player's own packet. For other
            // players reading stops here, and cards and dummyAutoHu are not assigned.
            if (isSelf == 1)
            {
                hasUpDummy = packet.ReadUByte();

                // The hand array is sized by handCardCount, which was read earlier in the packet.
                // That count has to match the number of hand card bytes that follow, or every
                // later read shifts.
                cards = new int[handCardCount];
                for (int i = 0; i < handCardCount; i++)
                {
                    cards[i] = packet.ReadUByte();
                }

                // 自动胡
                isAutoHu = packet.ReadUByte();
                // In the auto-hu block, dummy groups are plain card-id lists with no origin seat.
                // Deposits are three bytes each: card, target seat, target dummy. The single hu
                // card comes last.
                if (isAutoHu == 1)
                {
                    dummyAutoHu = new DummyAutoHuData();
                    dummyAutoHu.autoDummyCount = packet.ReadUByte();
                    dummyAutoHu.autoDummyCards = new List<DummyDownDummyData>();
                    for (int i = 0; i < dummyAutoHu.autoDummyCount; i++)
                    {
                        DummyDownDummyData dummyDownDummyData = new DummyDownDummyData();
                        dummyDownDummyData.cardCount = packet.ReadUByte();
                        dummyDownDummyData.cards = new byte[dummyDownDummyData.cardCount];
                        for (int j = 0; j < dummyDownDummyData.cardCount; j++)
                        {
                            dummyDownDummyData.cards[j] = packet.ReadUByte();
                        }
                        dummyAutoHu.autoDummyCards.Add(dummyDownDummyData);
                    }

                    dummyAutoHu.autoSaveCount = packet.ReadUByte();
                    dummyAutoHu.autoSaveCards = new List<DummyDepositData>();
                    for (int i = 0; i < dummyAutoHu.autoSaveCount; i++)
                    {
                        // The three object-initializer reads run in written order, which matches
                        // the wire order: card, then seat, then dummy index.
                        DummyDepositData dummyDepositData = new DummyDepositData
                        {
                            card = packet.ReadUByte(),
                            toSeatId = packet.ReadUByte(),
                            toDummyId = packet.ReadUByte()
                        };
                        dummyAutoHu.autoSaveCards.Add(dummyDepositData);
                    }

                    dummyAutoHu.huCard = packet.ReadUByte();
                }
            }
        }
    }
}
