/*
 * Defines the shared card, meld and player records, plus the response types that decode server
 * packets into them. Each Decode reads fields strictly in wire order from the Packet, so adding,
 * removing or reordering a read shifts every later field. Counts read as single bytes size the
 * arrays and lists that follow. Several blocks are present only when an earlier flag or status
 * byte allows it, such as the public cards while Playing or the private cards when isSelf is 1.
 * Card ids arrive as bytes and are widened to int.
 */
using System.Collections.Generic;
using Modules_Lobby;
namespace Modules_Dummy
{
    //通用数据结构
    public class DummyCardData
    {
        /// <summary>
        /// Filled from a single byte during decode, so it holds 0 to 255.
        /// </summary>
        public int cardId;
        /// <summary>
        /// Also read as one byte, immediately after cardId.
        /// </summary>
        public int fromSeatId;
    }

    public class DummyCardListData
    {
        /// <summary>
        /// Read before the cards and used both as the list capacity and as the loop bound, so after
        /// decode it equals cards.Count.
        /// </summary>
        public int cardCount;
        public List<DummyCardData> cards;
        public int score;
    }

    /// <summary>
    /// Public pile state, filled by the login response only while the game status is Playing.
    /// </summary>
    public class DummyPublicCard
    {
        public byte headCardId;
        public byte heapLeftCount;
        public byte publicCardCount;
        /// <summary>
        /// Its length equals publicCardCount after decode; each entry is one widened byte.
        /// </summary>
        public int[] cards;
    }

    /// <summary>
    /// Own hand. The login decoder fills cards only on the row whose isSelf is 1, sized by that
    /// row's handCardCount.
    /// </summary>
    public class DummySelfHandCard
    {
        public int hasUpDummy;
        public int[] cards;
    }
    
    /// <summary>
    /// One seated player's snapshot from the login response; the decoder builds a new instance per
    /// player row.
    /// </summary>
    public class DummyPlayerData
    {
        public uint uid;
        public string gender;
        public uint exp;
        public string userName;
        public ulong userChips;
        public ulong seatChips;
        public string pic;
        public ushort giftId;
        public byte seatId;
        public uint vip;
        public uint vipLevel;
        public uint cardBackId;
        public uint headWearId;
        public byte isTrust;
        /// <summary>
        /// Cast from one byte. The login decoder checks it against the speak range to decide
        /// whether a timer byte follows.
        /// </summary>
        public DummyPlayerStatus playStatus;
        
        public byte handCardCount;
        public int score;
        public byte dummyCount;
        public List<DummyCardListData> dummys;
        /// <summary>
        /// club2 and spadeQ are read only when this is exactly 1; otherwise they stay 0 on the
        /// fresh instance.
        /// </summary>
        public byte isShow2Q;
        public byte club2;
        public byte spadeQ;
        public byte isSelf;
        /// <summary>
        /// Created with the object so the decoder can assign cards without a null check; cards
        /// stays null for rows whose isSelf is not 1.
        /// </summary>
        public DummySelfHandCard selfHandCard = new DummySelfHandCard();
        /// <summary>
        /// Read only for the self row, and only when playStatus lies in the speak range; otherwise
        /// it stays 0.
        /// </summary>
        public byte leftSpeadTime;
        
        public byte isLadder; // 是否开启天梯 若为0时以下字段无效
        public byte mainLevel; //0=字段无效 1趣味 2竞技
        public byte ladderLevel; // 0青铜一? 字段无效
        public byte totleLadderStar;
        public byte ladderStar;
        public int totleLevelPoint;//该等级下最大星星数
        public int levelPoint;  // 该等级下星星数
        public int rankPoint;   // 排名积分
        public int skillPoint;  //技巧积分
        public int winStreakPoint; //连胜积分
        public int winStreak;   //连胜次数
        public int winStreakPr; //连胜积分比例
    }
    
    /// <summary>
    /// A laid meld held as a byte card array with its count and score.
    /// </summary>
    public class DummyDownDummyData
    {
        public byte cardCount;
        public byte[] cards;
        public int score;
    }

    /// <summary>
    /// One deposit: a card placed on meld toDummyId of seat toSeatId, with its score.
    /// </summary>
    public class DummyDepositData
    {
        public int card;
        public byte toSeatId;
        public byte toDummyId;
        public int score;
    }
    
    /// <summary>
    /// Full table snapshot decoded on login: table header, the optional public pile, then one
    /// record per seated player with melds, show state and, for the receiving player, the hand.
    /// </summary>
    public class DummyLoginResponseData: GameDataBase
    {
        public uint classId;
        public uint tid;
        public byte tableType; //0=字段无效 1趣味 2竞技
        public byte tableLevel;
        public byte maxSeat;
        public ulong buyin;
        public ulong blind;
        public ushort kickoutOdds;
        public ulong reserved1;
        public ulong reserved2;
        public byte dealerSeatId;
        public byte readyTime;
        public byte speakTime;
        /// <summary>
        /// Compared with DummyGameStatus.Playing to decide whether the public pile block is present
        /// on the wire.
        /// </summary>
        public DummyGameStatus gameStatus;
        public byte direction; //主副说方向：0 主说  1 副说
        public DummyPublicCard dummyPublic;
        public byte playerCount;
        public List<DummyPlayerData> players;

        /// <summary>
        /// Set on the response itself rather than on a player, from the row whose isSelf is 1; if
        /// no row has isSelf 1, it keeps its prior value.
        /// </summary>
        public byte hasUpDummy;
        public override void Decode(Packet packet)
        {
            // Table header: ids, type, level, seat count, buy-in, blind, kick-out odds and two
            // reserved 64-bit values, in this fixed order.
            classId = packet.ReadUInt();
            tid = packet.ReadUInt();
            tableType = packet.ReadUByte();  //0=字段无效  
            tableLevel = packet.ReadUByte();
            maxSeat = packet.ReadUByte();
            buyin = packet.ReadULong();
            blind = packet.ReadULong();
            kickoutOdds = packet.ReadUShort();
            reserved1 = packet.ReadULong();
            reserved2 = packet.ReadULong();
            dealerSeatId = packet.ReadUByte();
            readyTime = packet.ReadUByte();
            speakTime = packet.ReadUByte();
            // The byte is cast straight to the enum, so an unknown value becomes an unnamed enum
            // value rather than an error.
            gameStatus = (DummyGameStatus)packet.ReadUByte();
            direction = packet.ReadUByte();
            // The pile block is on the wire only while Playing. In other states dummyPublic stays
            // null, and the next byte read is playerCount.
            if (gameStatus == DummyGameStatus.Playing)
            {
                dummyPublic = new DummyPublicCard();
                dummyPublic.headCardId = packet.ReadUByte();
                dummyPublic.heapLeftCount = packet.ReadUByte();
                dummyPublic.publicCardCount = packet.ReadUByte();
                // The array is sized from the count byte; a count of 3 reads exactly three card
                // bytes.
                dummyPublic.cards = new int[dummyPublic.publicCardCount];
                for (int j = 0; j < dummyPublic.publicCardCount; j++)
                {
                    dummyPublic.cards[j] = packet.ReadUByte();
                }
            }
            playerCount = packet.ReadUByte();
            // Always a new list, so an empty table yields an empty list rather than null.
            players = new List<DummyPlayerData>();
            for (int i = 0; i < playerCount; i++)
            {
                // Object initializer members run in written order, so this list mirrors the wire
                // order of the player header. vip is read from one byte even though it is declared
                // uint.
                DummyPlayerData data = new DummyPlayerData()
                {
                    uid = packet.ReadUInt(),
                    gender = packet.ReadString(),
                    exp = packet.ReadUInt(),
                    userName = packet.ReadString(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong(),
                    pic = packet.ReadString(),
                    giftId = packet.ReadUShort(),    
                    seatId = packet.ReadUByte(),
                    vip = packet.ReadUByte(),
                    vipLevel = packet.ReadUInt(),
                    cardBackId = packet.ReadUInt(),
                    headWearId = packet.ReadUInt(),
                    isTrust = packet.ReadUByte(),
                    playStatus = (DummyPlayerStatus)packet.ReadUByte(),
                    handCardCount = packet.ReadUByte(),
                    score = packet.ReadInt(),
                    dummyCount = packet.ReadUByte()
                };
                // Each meld is a cardCount byte, then cardCount pairs of (card, fromSeat) bytes. A
                // count of 3 consumes 1 + 3 * 2 = 7 bytes.
                data.dummys = new List<DummyCardListData>(data.dummyCount);
                for (int j = 0; j < data.dummyCount; j++)
                {
                    DummyCardListData dummyCardList = new DummyCardListData();
                    dummyCardList.cardCount = packet.ReadUByte();
                    dummyCardList.cards = new List<DummyCardData>(dummyCardList.cardCount);
                    for (int k = 0; k < dummyCardList.cardCount; k++)
                    {
                        DummyCardData dummyCard = new DummyCardData()
                        {
                            cardId = packet.ReadUByte(),
                            fromSeatId = packet.ReadUByte()
                        };
                        dummyCardList.cards.Add(dummyCard);
                    }
                    data.dummys.Add(dummyCardList);
                }

                // The two show bytes follow only when isShow2Q is exactly 1; any other value skips
                // them.
                data.isShow2Q = packet.ReadUByte();
                if (data.isShow2Q == 1)
                {
                    data.club2 = packet.ReadUByte();
                    data.spadeQ = packet.ReadUByte();
                }

                // Only the self row carries the hasUpDummy byte, the hand card bytes and possibly
                // a timer byte. handCardCount from the header sets how many card bytes follow.
                data.isSelf = packet.ReadUByte();
                if (data.isSelf == 1)
                {
                    hasUpDummy = packet.ReadUByte();
                    data.selfHandCard.cards = new int[data.handCardCount];
                    for (int j = 0; j < data.handCardCount; j++)
                    {
                        data.selfHandCard.cards[j] = packet.ReadUByte();
                    }

                    // The speak timer byte is present only for statuses from SpeakFirstPhrase up to,
                    // but not including, SpeakLastPhrase.
                    if (data.playStatus >= DummyPlayerStatus.SpeakFirstPhrase && data.playStatus < DummyPlayerStatus.SpeakLastPhrase)
                    {
                        data.leftSpeadTime = packet.ReadUByte();
                    }
                }

                players.Add(data);
            }
        }
    }
    
    /// <summary>
    /// Decodes a logout notice: user id, seat byte, then the reason.
    /// </summary>
    public class DummyLogoutResponseData: GameDataBase
    {
        public uint uid;
        public byte seatId;
        public LogoutErrorCode reason;
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            // Read as a signed 16-bit value; the enum cast keeps any number, including ones
            // LogoutErrorCode does not name.
            reason = (LogoutErrorCode)packet.ReadShort();
        }
    }

    /// <summary>
    /// Decodes the game-start message: hand id string, banker seat, direction-switch flag and
    /// direction, then one fixed-size entry per player.
    /// </summary>
    public class DummyGameStartResponseData : GameDataBase
    {
        public string handId;
        public byte bankerSeatId;
        public byte isSwitchDirection;
        public byte direction;
        public byte playerCount;

        /// <summary>
        /// A value type, so each entry is fully built in the initializer before it is copied into
        /// the list.
        /// </summary>
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
            public ulong userChips;
            public ulong seatChips;
        }
        public List<PlayerData> players;

        public override void Decode(Packet packet)
        {
            handId = packet.ReadString();
            bankerSeatId = packet.ReadUByte();
            isSwitchDirection = packet.ReadUByte();
            direction = packet.ReadUByte();
            playerCount = packet.ReadUByte();
            // Capacity comes from playerCount; a count of 0 leaves an empty list.
            players = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                PlayerData player = new PlayerData()
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong()
                };
                players.Add(player);
            }
        }
    }

    /// <summary>
    /// Decodes the deal: banker, direction and player seats, then heap state and the card count.
    /// Card ids follow only in the receiving player's copy, where isSelf is 1.
    /// </summary>
    public class DummyDealCardsResponseData:GameDataBase
    {
        public byte bankerSeatId;
        public byte direction;
        public byte playerCount;
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
        }
        public List<PlayerData> players;
        public byte headCardId;
        public byte heapLeftCount;
        public byte cardCount;
        public byte isSelf;
        public int[] cards;

        public override void Decode(Packet packet)
        {
            bankerSeatId = packet.ReadUByte();
            direction = packet.ReadUByte();
            playerCount = packet.ReadUByte();
            players = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                 PlayerData player = new PlayerData()
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte()
                };
                players.Add(player);
            }

            headCardId = packet.ReadUByte();
            heapLeftCount = packet.ReadUByte();
            // cardCount is always on the wire, but the card bytes follow only when isSelf is 1.
            // Otherwise cards stays null and cardCount is just a number.
            cardCount = packet.ReadUByte();
            isSelf = packet.ReadUByte();
            if (isSelf == 1)
            {
                // Its length equals cardCount; a count of 13 reads 13 bytes, each widened to int.
                cards = new int[cardCount];
                for (int i = 0; i < cardCount; i++)
                {
                    cards[i] = packet.ReadUByte();
                }
            }
        }
    }

    /// <summary>
    /// Decodes a speak-turn update: the public pile, each player's table state with melds and show
    /// bytes, and then the private hand for the receiving player.
    /// </summary>
    public class DummySpeakResponseData : GameDataBase
    {
        public byte heapLeftCount;
        public byte publicCardCount;
        public int[] publicCards;
        public byte playerCount;
        /// <summary>
        /// Held by value in the list, so every field, including dummys, must be set on the local
        /// copy before Add. Changes made after Add would not reach the stored entry.
        /// </summary>
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
            /// <summary>
            /// Declared uint but read from one byte, so it holds 0 to 255.
            /// </summary>
            public uint handCardCount;
            public int score;
            public int dummyCount;
            public List<DummyCardListData> dummys;
            public uint isShow2Q; //1为显示2Q
            public uint club2;
            public uint spadeQ;
            
        }
        public List<PlayerData> players;
        public byte isSelf;
        public byte privateCardCount;
        public int[] privateCards;

        public override void Decode(Packet packet)
        {
            heapLeftCount = packet.ReadUByte();
            publicCardCount = packet.ReadUByte();
            // Unlike the login response, the public cards here are always present, with no status
            // gate.
            publicCards = new int[publicCardCount];
            for (int i = 0; i < publicCardCount; i++)
            {
                publicCards[i] = packet.ReadUByte();
            }
            playerCount = packet.ReadUByte();
            players = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                PlayerData player = new PlayerData()
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    handCardCount = packet.ReadUByte(),
                    score = packet.ReadInt(),
                    dummyCount = packet.ReadUByte()
                };
                // Same meld layout as the login response: for each meld, a count byte, then (card,
                // fromSeat) byte pairs.
                player.dummys = new List<DummyCardListData>(player.dummyCount);
                for (int j = 0; j < player.dummyCount; j++)
                {
                    DummyCardListData dummyCardList = new DummyCardListData();
                    dummyCardList.cardCount = packet.ReadUByte();
                    dummyCardList.cards = new List<DummyCardData>(dummyCardList.cardCount);
                    for (int k = 0; k < dummyCardList.cardCount; k++)
                    {
                        DummyCardData dummyCard = new DummyCardData()
                        {
                            cardId = packet.ReadUByte(),
                            fromSeatId = packet.ReadUByte()
                        };
                        dummyCardList.cards.Add(dummyCard);
                    }
                    player.dummys.Add(dummyCardList);
                }
                // The flag is read as a byte into a uint; club2 and spadeQ follow only when it
                // equals 1.
                player.isShow2Q = packet.ReadUByte();
                if (player.isShow2Q == 1)
                {
                    player.club2 = packet.ReadUByte();
                    player.spadeQ = packet.ReadUByte();
                }
                players.Add(player);
            }
            // Private cards come last, only when isSelf is 1, with their own count byte; otherwise
            // privateCards stays null.
            isSelf = packet.ReadUByte();
            if (isSelf == 1)
            {
                privateCardCount = packet.ReadUByte();
                privateCards = new int[privateCardCount];
                for (int j = 0; j < privateCardCount; j++)
                {
                    privateCards[j] = packet.ReadUByte();
                }
            }
        }
    }

    /// <summary>
    /// Decodes a show announcement for one seat; the two score ints follow only when isShow is 1.
    /// </summary>
    public class DummyShow2QResponseData: GameDataBase
    {
        public uint uid;
        public byte seatId;
        public uint isShow; //是否亮2Q的统一
        public int score; //show2Q score = 0;show1Q score = 5;showJoker score = 100
        public int deltaScore; //completeShow2Q deltScore = score * 3; showJoker deltaScore = score * 2

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            isShow = packet.ReadUByte();
            // When isShow is not 1, the packet ends after the flag, and score and deltaScore stay
            // 0 on a new instance.
            if (isShow == 1)
            {
                score = packet.ReadInt();
                deltaScore = packet.ReadInt();
            }
        }
    }
}
