/*
 * Decodes the packet sent when the first speaking turn starts. Every receiver gets the speaker's
 * uid and seat, the pile count, the public pile, and one PlayerData per player with hand size,
 * score, dummy groups and an optional 2Q pair. The receiver's own packet then adds private cards,
 * a quick-speak time and an optional auto-hu block. That block, unlike the other packets, also
 * lists hand cards, the player's own public cards and the eaten public cards before the dummy
 * groups, deposits and hu card.
 */
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummySpeakFirstPhraseResponseData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public byte heapLeftCount;
        public byte publicCardCount;
        public int[] publicCards;
        public byte playerCount;
        public List<PlayerData> players;
        public byte isSelf;
        public byte privateCardCount;
        public int[] privateCards;
        public byte quickSpeakTime;
        public byte isAutoHu;
        public DummyAutoHuData dummyAutoHu;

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

            // Player records are read one after another. Each contains nested counts, so every
            // record must be read in full to reach the next.
            playerCount = packet.ReadUByte();
            players = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                // Some PlayerData fields are wider than the bytes read into them, and those bytes
                // are widened implicitly. For example, a handCardCount byte of 7 is stored as uint
                // 7.
                PlayerData playerData = new PlayerData
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    handCardCount = packet.ReadUByte(),
                    score = packet.ReadInt(),
                    dummyCount = packet.ReadUByte()
                };
                // dummyCount is an int in this struct, but it was read from one byte, so it ranges
                // from 0 to 255.
                playerData.dummys = new List<DummyCardListData>(playerData.dummyCount);

                for (int j = 0; j < playerData.dummyCount; j++)
                {
                    DummyCardListData dummy = new DummyCardListData
                    {
                        cardCount = packet.ReadUByte()
                    };
                    dummy.cards = new List<DummyCardData>(dummy.cardCount);

                    for (int k = 0; k < dummy.cardCount; k++)
                    {
                        DummyCardData dummyCard = new DummyCardData
                        {
                            cardId = packet.ReadUByte(),
                            fromSeatId = packet.ReadUByte()
                        };
                        dummy.cards.Add(dummyCard);
                    }

                    playerData.dummys.Add(dummy);
                }

                // Each player carries its own 2Q flag. The two card bytes follow only when it is
                // 1, so records of different lengths can appear in one packet.
                playerData.isShow2Q = packet.ReadUByte();
                if (playerData.isShow2Q == 1)
                {
                    playerData.club2 = packet.ReadUByte();
                    playerData.spadeQ = packet.ReadUByte();
                }

                players.Add(playerData);
            }

            // Fields after this flag are present only in the receiving player's own packet.
            isSelf = packet.ReadUByte();
            if (isSelf == 1)
            {
                privateCardCount = packet.ReadUByte();
                privateCards = new int[privateCardCount];
                for (int i = 0; i < privateCardCount; i++)
                {
                    privateCards[i] = packet.ReadUByte();
                }

                // quickSpeakTime is a single byte read between the private cards and the auto-hu
                // flag.
                quickSpeakTime = packet.ReadUByte();

                isAutoHu = packet.ReadUByte();
                // The auto-hu block here begins with three count-prefixed byte lists before the
                // dummy groups. Reading it with the shorter layout used in the draw packet would
                // misalign every later read.
                if (isAutoHu == 1)
                {
                    dummyAutoHu = new DummyAutoHuData();
                    // The hand list inside the auto-hu block has its own count byte, separate from
                    // privateCardCount above.
                    dummyAutoHu.handCardCount = packet.ReadUByte();
                    dummyAutoHu.handCards = new int[dummyAutoHu.handCardCount];
                    for (int i = 0; i < dummyAutoHu.handCardCount; i++)
                    {
                        dummyAutoHu.handCards[i] = packet.ReadUByte();
                    }

                    // The player's own public cards and the eaten public cards are two separate
                    // lists, in that order.
                    dummyAutoHu.selfPublicCardCount = packet.ReadUByte();
                    dummyAutoHu.selfPublicCards = new int[dummyAutoHu.selfPublicCardCount];
                    for (int i = 0; i < dummyAutoHu.selfPublicCardCount; i++)
                    {
                        dummyAutoHu.selfPublicCards[i] = packet.ReadUByte();
                    }

                    // The eaten public cards list is read next, using the same one-byte count and
                    // byte-per-card layout.
                    dummyAutoHu.eatPublicCardCount = packet.ReadUByte();
                    dummyAutoHu.eatPublicCards = new int[dummyAutoHu.eatPublicCardCount];
                    for (int i = 0; i < dummyAutoHu.eatPublicCardCount; i++)
                    {
                        dummyAutoHu.eatPublicCards[i] = packet.ReadUByte();
                    }

                    // From here the layout matches the auto-hu block in the other packets: dummy
                    // groups of plain card ids.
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

                    // Deposit entries are card, target seat, target dummy, one byte each.
                    dummyAutoHu.autoSaveCount = packet.ReadUByte();
                    dummyAutoHu.autoSaveCards = new List<DummyDepositData>();
                    for (int i = 0; i < dummyAutoHu.autoSaveCount; i++)
                    {
                        DummyDepositData dummyDepositData = new DummyDepositData
                        {
                            card = packet.ReadUByte(),
                            toSeatId = packet.ReadUByte(),
                            toDummyId = packet.ReadUByte()
                        };
                        dummyAutoHu.autoSaveCards.Add(dummyDepositData);
                    }

                    // The hu card is read last and ends the packet.
                    dummyAutoHu.huCard = packet.ReadUByte();
                }
            }
        }

        /// <summary>
        /// This PlayerData is a struct separate from the one in the game-over response. Because it
        /// is a value type, each record is filled completely before being added to players.
        /// </summary>
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
            public uint handCardCount;
            public int score;
            public int dummyCount;
            public List<DummyCardListData> dummys;

            public uint isShow2Q;
            public uint club2;
            public uint spadeQ;
        }
    }
}
