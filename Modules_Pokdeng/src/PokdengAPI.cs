/*
 * Defines the Pokdeng game's network messages. A few request classes override Encode to write
 * their fields into a new Packet in a fixed order. Many response classes override Decode to read a
 * Packet field by field into public fields. In each Decode, the order of the Read calls and the
 * width of each one (UByte, UShort, UInt, ULong, Long, String) define the wire layout, so
 * reordering or retyping one read shifts every field after it. Counts read earlier size the lists
 * and arrays that follow, and flags or status values read earlier decide whether optional blocks
 * are present. Shared holders such as PokdengPlayerLoginData, PokdengHandPokerData and
 * PokdengPreemptListPlayerData are filled by several messages, and each message sets only the
 * fields it reads, leaving the rest at their defaults.
 */
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Pokdeng
{
    /// <summary>
    /// Request for switching tables. Encode writes the fields in an order that differs from their
    /// declaration order (classId comes right after uid, appKey after clientVer), and the server
    /// parses that written order.
    /// </summary>
    public class PokdengSwitchTableReqData : GameDataBase
    {
        // 请求
        public uint uid;
        public string loginKey;
        /// <summary>
        /// The field initializer reads Global.gameAppProcessKey when the object is constructed, so
        /// a later change to that global does not reach a request object that already exists.
        /// </summary>
        public uint appKey = (uint)Global.gameAppProcessKey;
        public uint classId = 0;
        public string clientVer;
        /// <summary>
        /// These three flags default to 1, 0 and 1 and are written with WriteUByte, so each holds
        /// one byte (0–255).
        /// </summary>
        public byte autoSit = 1, mustEmpty = 0, supportWatc = 1;

        /// <summary>
        /// Each call allocates a fresh Packet, so calling Encode twice yields two independent
        /// packets built from the field values current at each call.
        /// </summary>
        public override Packet Encode()
        {
            Packet sBuffer = new Packet();

            // The wire order is uid, classId, loginKey, autoSit, clientVer, appKey, mustEmpty,
            // supportWatc. Swapping any two of these writes changes which bytes the server reads
            // for each field.
            sBuffer.WriteUInt(uid);
            sBuffer.WriteUInt(classId);
            sBuffer.WriteString(loginKey);
            sBuffer.WriteUByte(autoSit);
            sBuffer.WriteString(clientVer);
            sBuffer.WriteUInt(appKey);
            sBuffer.WriteUByte(mustEmpty);
            sBuffer.WriteUByte(supportWatc);

            return sBuffer;
        }
    }

    /// <summary>
    /// The constructor stores the key, and Encode writes it as the packet's only field.
    /// </summary>
    public class PokdengHomeBackReqData : GameDataBase
    {
        // 请求
        public string loginKey;

        public PokdengHomeBackReqData(string _loginKey)
        {
            loginKey = _loginKey;
        }

        public override Packet Encode()
        {
            Packet sBuffer = new Packet();

            sBuffer.WriteString(loginKey);

            return sBuffer;
        }
    }

    /// <summary>
    /// Same shape as the home-back request. For the same key, the payloads of these three login-key
    /// requests are identical, so nothing in the body tells them apart.
    /// </summary>
    public class PokdengPreemptBankerReqData : GameDataBase
    {
        // 请求
        public string loginKey;

        public PokdengPreemptBankerReqData(string _loginKey)
        {
            loginKey = _loginKey;
        }

        public override Packet Encode()
        {
            Packet sBuffer = new Packet();

            sBuffer.WriteString(loginKey);

            return sBuffer;
        }
    }
    /// <summary>
    /// Encodes exactly like the preempt request above: a single login-key string and no other data.
    /// </summary>
    public class PokdengCancelPreemptBankerReqData : GameDataBase
    {
        // 请求
        public string loginKey;

        public PokdengCancelPreemptBankerReqData(string _loginKey)
        {
            loginKey = _loginKey;
        }

        public override Packet Encode()
        {
            Packet sBuffer = new Packet();

            sBuffer.WriteString(loginKey);

            return sBuffer;
        }
    }

    /// <summary>
    /// Sends a free-text message as the packet's only string.
    /// </summary>
    public class PokdengUserTableBroadcastReqData : GameDataBase
    {
        // 请求
        public string message;
        public override Packet Encode()
        {
            Packet sBuffer = new Packet();

            sBuffer.WriteString(message);

            return sBuffer;
        }
    }

    /// <summary>
    /// Decodes a failure reply: a 16-bit unsigned code, then a text message, read in that order.
    /// </summary>
    public class PokdengRequestFailData : GameDataBase
    {
        public ushort errorCode;
        public string errorMsg;

        public override void Decode(Packet packet)
        {
            errorCode = packet.ReadUShort();
            errorMsg = packet.ReadString();
        }
    }

    /// <summary>
    /// Shared hand holder filled by several Decode methods. pokers is sized from a card count read
    /// just before the cards, and each card is read as an unsigned byte widened to int, so its
    /// values stay within 0–255.
    /// </summary>
    public class PokdengHandPokerData
    {
        public int[] pokers;
        public int cardType;               // 牌型：0不符合，1基本牌，2单番，3双番，4三条，5牌王
        public int taem;                   // 点数：单位1；点数>=10，点数=0
        public int deng;                   // 搭：单位2 搭=0
        public int isFlush;              // 是否有同花：0无 1有
        public int isPair;                // 是否有对子：0无 1有
    }

    /// <summary>
    /// Per-seat player record. The login response, the sit-down broadcast and the system banker
    /// block each fill a different subset of it, and any field a message does not read keeps its
    /// default of 0 or null. For example, the system banker block sets only uid, seatId, playStatus
    /// and the card fields.
    /// </summary>
    public class PokdengPlayerLoginData
    {
        public uint uid;
        public string gender;
        public uint exp;
        public string name;
        public ulong userChips;
        public ulong seatChips;
        public string pic;
        public ushort giftId;
        public byte seatId;
        public byte vip;
        public byte online; //16    玩家在线状态：0：不在线  1：在线          
        public uint vipLevel; //17    Vip等级          
        public uint cardBackId; //18    牌背Id          
        public uint headWearId; //19    头饰Id   
        public ulong betChips;
        public PokdengPlayerStatus playStatus;

        public ulong maxBet;              // 加速筹码
        public ulong[] fastBets;           // 加速筹码
                                           // 摊牌状态
        public int cardCount;              // 手牌数量
        /// <summary>
        /// Decode compares this against exactly 1. Any other value means no cards were sent, and
        /// handPoker stays null.
        /// </summary>
        public byte isFlipedCard;         // 是否亮牌
        public PokdengControlStatus status;             // 操作状态            
        public PokdengHandPokerData handPoker;                    // 手牌数据
    }

    // 游戏展示登录 上行 1 1
    public class PokdengLoginResponseData : GameDataBase
    {
        public uint classId;       // 房间ID
        public uint tid;           // 桌子ID
        public byte tableType;
        public byte tableLevel;
        public byte maxSeat;           // 最大坐座
        public ulong minBuyin;          // 最小买入
        public ulong blind;             // 底注    
        public byte bankerSeatId;      // 庄家座位号   
        public byte speakTime;         // 玩家操作时间
        public byte betTime;           // 下注倒计时操作时间  
        public PokdengGameStatus gameStatus;        // 游戏状态：0：准备时间 1：开始下注 2：玩家操作 3：庄家操作 4：结算(牌局结束)   
        public byte totalPlayerCount;  // 坐座人数 【补充】
        public List<PokdengPlayerLoginData> playerList = null;
        public byte playerCount;       // 【补充】
        public uint remainPlayerSpeakTime; // 玩家本身操作剩余时间（操作自动发生在玩家断线的情况下）
        public uint remainBankerSpeakTime; // 庄家本身操作剩余时间（操作自动发生在玩家断线的情况下）
        public byte hurryTime;         // 催促多少秒，前端显示

        // 系统庄问家数据
        public byte isSysBanker;           // 是否是系统坐庄
        public PokdengPlayerLoginData sysBanker;  // 庄家信息
        public uint templateId;        // 模板ID
        public uint raceId;          // 锦标赛ID
        public ulong minPreempt;      // 抢庄最小金额
        public byte firstDrawTime;     // 第一次摸牌时间
        public byte secondDrawTime;    // 第二次摸牌时间
        public byte remainActionTime;  // 剩余操作时间（自动操作，由服务器自动发起）
        public long repeatBet;        // 续投

        /// <summary>
        /// Reads in this sequence: table settings, one record per seated player, an optional system
        /// banker, the template, tournament and draw timers, a second per-player block, and finally
        /// remainActionTime and repeatBet. Every later read lands in the right place only if the
        /// conditional blocks consumed exactly what the server wrote.
        /// </summary>
        public override void Decode(Packet packet)
        {
            classId = packet.ReadUInt();
            tid = packet.ReadUInt();
            tableType = packet.ReadUByte();
            tableLevel = packet.ReadUByte();
            maxSeat = packet.ReadUByte();
            minBuyin = packet.ReadULong();
            blind = packet.ReadULong();
            bankerSeatId = packet.ReadUByte();
            speakTime = packet.ReadUByte();
            betTime = packet.ReadUByte();
            // Casting to an enum does not validate in C#. An unknown byte becomes an unnamed
            // PokdengGameStatus value rather than an error.
            gameStatus = (PokdengGameStatus)packet.ReadUByte();
            playerCount = packet.ReadUByte();

            // playerCount sizes this list and drives both per-player loops. A count of 0 skips
            // both loops and leaves an empty list.
            playerList = new List<PokdengPlayerLoginData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                // Object initializer assignments run in the order written, so this sequence of
                // reads is the per-player order on the wire, not the class's declaration order.
                PokdengPlayerLoginData playerData = new PokdengPlayerLoginData()
                {
                    uid = packet.ReadUInt(),
                    gender = packet.ReadString(),
                    exp = packet.ReadUInt(),
                    name = packet.ReadString(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong(),
                    pic = packet.ReadString(),
                    giftId = packet.ReadUShort(),
                    seatId = packet.ReadUByte(),
                    vip = packet.ReadUByte(),
                    online = packet.ReadUByte(),
                    betChips = packet.ReadULong(),
                    playStatus = (PokdengPlayerStatus)packet.ReadUByte()
                };

                // A player who is only seated (SitDownButNotInGame) sends no card data. Every
                // other player sends a card count and a flip flag, followed by the cards only when
                // the flag is 1. Example: cardCount 3 with isFlipedCard 1 reads three card bytes,
                // then cardType, taem and deng. With isFlipedCard 0 nothing more is read and
                // handPoker stays null.
                if (playerData.playStatus != PokdengPlayerStatus.SitDownButNotInGame)
                {
                    playerData.cardCount = packet.ReadUByte();
                    playerData.isFlipedCard = packet.ReadUByte();
                    if (playerData.isFlipedCard == 1)
                    {
                        playerData.handPoker = new PokdengHandPokerData();
                        playerData.handPoker.pokers = new int[playerData.cardCount];
                        for (int p = 0; p < playerData.cardCount; p++)
                        {
                            playerData.handPoker.pokers[p] = packet.ReadUByte();
                        }

                        playerData.handPoker.cardType = packet.ReadUByte();
                        playerData.handPoker.taem = packet.ReadUByte();
                        playerData.handPoker.deng = packet.ReadUByte();
                    }
                }

                // Bet limits are present only for a player who is betting and is not in the banker
                // seat. The banker and non-betting players keep maxBet 0 and fastBets null.
                if (playerData.playStatus == PokdengPlayerStatus.IsBetting && playerData.seatId != bankerSeatId)
                {
                    playerData.maxBet = packet.ReadULong();
                    // A fastCount of 0 gives an empty array, whereas a skipped block leaves
                    // fastBets null, so callers can see either.
                    byte fastCount = packet.ReadUByte();
                    playerData.fastBets = new ulong[fastCount];
                    for (int p = 0; p < fastCount; p++)
                    {
                        playerData.fastBets[p] = packet.ReadULong();
                    }
                }

                // The control status is read only for the player currently speaking. This test
                // sits outside the card block, so for that player it reads after any card bytes.
                if (playerData.playStatus == PokdengPlayerStatus.IsSpeaking)
                {
                    playerData.status = (PokdengControlStatus)packet.ReadUByte();
                }

                playerList.Add(playerData);
            }

            //============== 系统庄家
            isSysBanker = packet.ReadUByte();
            // The system banker block is present only when the flag is exactly 1. It carries uid,
            // seat and status, plus cards when in game, but no name, chips or other profile
            // fields, which stay at their defaults.
            if (isSysBanker == 1)
            {
                sysBanker = new PokdengPlayerLoginData();
                sysBanker.uid = packet.ReadUInt();
                sysBanker.seatId = packet.ReadUByte();
                sysBanker.playStatus = (PokdengPlayerStatus)packet.ReadUByte();
                if (sysBanker.playStatus != PokdengPlayerStatus.SitDownButNotInGame)
                {
                    sysBanker.cardCount = packet.ReadUByte();
                    sysBanker.isFlipedCard = packet.ReadUByte();
                    if (sysBanker.isFlipedCard == 1)
                    {
                        sysBanker.handPoker = new PokdengHandPokerData();
                        sysBanker.handPoker.pokers = new int[sysBanker.cardCount];
                        for (int p = 0; p < sysBanker.cardCount; p++)
                            sysBanker.handPoker.pokers[p] = packet.ReadUByte();

                        sysBanker.handPoker.cardType = packet.ReadUByte();
                        sysBanker.handPoker.taem = packet.ReadUByte();
                        sysBanker.handPoker.deng = packet.ReadUByte();
                    }

                    // This read is nested in the in-game branch. Because IsSpeaking differs from
                    // SitDownButNotInGame, it reads the same bytes as the separate test used for
                    // seated players.
                    if (sysBanker.playStatus == PokdengPlayerStatus.IsSpeaking)
                        sysBanker.status = (PokdengControlStatus)packet.ReadUByte();
                }
            }

            // These values follow the banker block, so they come out right only if the conditional
            // reads above matched what was sent.
            templateId = packet.ReadUInt();
            raceId = packet.ReadUInt();
            minPreempt = packet.ReadULong();
            firstDrawTime = packet.ReadUByte();
            secondDrawTime = packet.ReadUByte();
            // Second pass over playerCount records carrying VIP level, card back and headwear.
            // Each record starts with a uid and is matched to a player by that uid rather than by
            // position, so these records need not follow the first loop's order.
            for (int i = 0; i < playerCount; i++)
            {
                uint uid = packet.ReadUInt();
                PokdengPlayerLoginData player = playerList.Find(item => uid == item.uid);
                player.vipLevel = packet.ReadUInt();
                player.cardBackId = packet.ReadUInt();
                player.headWearId = packet.ReadUInt();
            }

            remainActionTime = packet.ReadUByte();
            // repeatBet is read as a signed 64-bit value, unlike the unsigned chip amounts
            // elsewhere in this message.
            repeatBet = packet.ReadLong();
        }
    }

    public class PokdengLogoutData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public LogoutErrorCode reason;
        /// <summary>
        /// The 16-bit reason is cast to LogoutErrorCode. A value with no named member is kept as a
        /// raw number rather than rejected.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            reason = (LogoutErrorCode)packet.ReadUShort();
        }
    }

    /// <summary>
    /// Same layout as the logout message, but the reason here stays a raw ushort instead of an
    /// enum.
    /// </summary>
    public class PokdengPlayerStandUpData : GameDataBase
    {// 玩家站起广播
        public uint uid;
        public byte seatId;
        public ushort reason;
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            reason = packet.ReadUShort();
        }
    }

    public class PokdengCancelPreemptBankerResultData : GameDataBase
    {
        public uint uid;
        /// <summary>
        /// Carries nothing but a uid.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
        }
    }

    public class PokdengNotifyBankerAutoBuyinData : GameDataBase
    {// 提示玩家上庄自动买入成功
        public uint uid;
        public byte seatId;
        public ulong seatChips;
        public ulong userChips;
        public ulong buyinChips;
        public ulong minPreempt;
        /// <summary>
        /// After the seat byte, reads four unsigned 64-bit values: seat chips, user chips, the
        /// bought-in amount and the banker minimum, in that order.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            seatChips = packet.ReadULong();
            userChips = packet.ReadULong();
            buyinChips = packet.ReadULong();
            minPreempt = packet.ReadULong();
        }
    }

    public class PokdengNotifyBankerNotEnoughData : GameDataBase
    {//  提示玩家上庄失败，且无法买入，未坐或坐的位置少于下个级别；
        public ulong minPreempt;
        /// <summary>
        /// The whole payload is the banker minimum as one unsigned 64-bit value.
        /// </summary>
        public override void Decode(Packet packet)
        {
            minPreempt = packet.ReadULong();
        }
    }

    public class RoomUserTableBroadcastData : GameDataBase
    {
        public string message;
        /// <summary>
        /// Payload has the same shape as the one PokdengUserTableBroadcastReqData encodes: a single
        /// string.
        /// </summary>
        public override void Decode(Packet packet)
        {
            message = packet.ReadString();
        }
    }

    /// <summary>
    /// Game-start message. It reads the hand id, banker seat, bet timer and table max bet, then
    /// each player's chips and fast-bet amounts, then the system banker flag and banker uid, then a
    /// second per-player pass of bet limits.
    /// </summary>
    public class PokdengGameStartData : GameDataBase
    {
        public class PlayerData
        {
            public uint uid;
            public byte seatId;
            public ulong userChips;
            public ulong seatChips;
            public byte autoBuyin;
            public ulong[] fastBets;
            public long minBet;       // 最小投注
            public long maxBet;       // 最大投注
            public long repeatBet;    // 续投
        }

        // 游戏开始
        public string handId;             // 开局ID  long
        public byte isSysBanker;          // byte
        public byte bankerSeatId;         // 庄家座位号   byte
        public byte betTime;              // 风驰电掣计时器 - 下注倒计时 byte
        public ulong maxBet;               // 加速筹码
        public byte playerCount;          // 玩家个数
        /// <summary>
        /// This initial empty list is replaced in Decode by a new list with capacity playerCount.
        /// </summary>
        public List<PlayerData> playerList = new List<PlayerData>();
        public uint bankerId;             // 庄家UID

        public override void Decode(Packet packet)
        {
            handId = packet.ReadString();
            bankerSeatId = packet.ReadUByte();
            betTime = packet.ReadUByte();
            maxBet = packet.ReadULong();
            playerCount = packet.ReadUByte();

            playerList = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                PlayerData data = new PlayerData()
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong(),
                    autoBuyin = packet.ReadUByte()
                };

                // fs counts the fast-bet amounts that follow. At 0 nothing is read and fastBets
                // stays null, unlike the login response, which creates an empty array.
                byte fs = packet.ReadUByte();
                if (fs > 0)
                {
                    data.fastBets = new ulong[fs];
                    for (int j = 0; j < fs; j++)
                        data.fastBets[j] = packet.ReadULong();
                }
                playerList.Add(data);
            }

            // 系统坐庄
            isSysBanker = packet.ReadUByte();
            // bankerId is read whether or not isSysBanker is 1.
            bankerId = packet.ReadUInt();
            // 新增续投字段
            for (int i = 0; i < playerCount; i++)
            {
                // This pass matches by position: the i-th triple of minBet, maxBet and repeatBet
                // belongs to the i-th player from the first loop, so both loops must keep the same
                // order. PlayerData is a class, so setting fields on the reference taken from the
                // list updates the stored entry.
                PlayerData data = playerList[i];
                data.minBet = packet.ReadLong();
                data.maxBet = packet.ReadLong();
                data.repeatBet = packet.ReadLong();
            }
        }
    }

    public class PokdengPlayerSpeakData : GameDataBase
    {// 玩家操作回调
        public uint uid;
        public byte seatId;
        public byte state;                 // 玩家选择  1叫不叫 2叫牌，补牌
        public byte leftTime;              // 剩余操作时间
        /// <summary>
        /// Four fixed fields: uid, seat, the choice byte and the seconds left, with no optional
        /// parts.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            state = packet.ReadUByte();
            leftTime = packet.ReadUByte();
        }
    }

    public class PokdengPlayerBetData : GameDataBase
    {// 玩家下注
        public uint uid;
        public byte seatId;                // 座位号
        public ulong betChips;
        public ulong userChips;
        public ulong seatChips;
        /// <summary>
        /// The wire order is userChips, seatChips, betChips, which differs from the declaration
        /// order above, so keep these reads in this order.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            userChips = packet.ReadULong();
            seatChips = packet.ReadULong();
            betChips = packet.ReadULong();
        }
    }

    /// <summary>
    /// PlayerData here is a struct. dealPlayerList stores copies, so changing a field on an element
    /// taken from the list does not alter the list.
    /// </summary>
    public class PokdengDealHandPokerData : GameDataBase
    {
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
        }

        public byte direction;             // 发牌方向
        public byte isSysBanker;
        public byte bankerSeatId;
        public List<PlayerData> dealPlayerList = null;
        public byte oldCardCount;           // 发牌之前玩家手牌数量
        public byte dealCardCount;          // 发手牌数量（只发第一张牌时为1，其他时候为2）
        public byte isSelf;                // 是否自己的牌
        public PokdengHandPokerData selfHandPoker;        // 自己的牌
        public PokdengControlStatus status;
        public byte playerCount;

        /// <summary>
        /// bankerSeatId is read first and isSysBanker last, whatever their declaration order.
        /// </summary>
        public override void Decode(Packet packet)
        {
            bankerSeatId = packet.ReadUByte();
            direction = packet.ReadUByte();
            playerCount = packet.ReadUByte();
            dealPlayerList = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                // Each dealt-to entry is just a uid and a seat byte.
                PlayerData data = new PlayerData() { uid = packet.ReadUInt(), seatId = packet.ReadUByte() };
                dealPlayerList.Add(data);
            }

            oldCardCount = packet.ReadUByte();
            dealCardCount = packet.ReadUByte();
            isSelf = packet.ReadUByte();
            // Card values are sent only for the receiving player's own deal. For everyone else,
            // selfHandPoker stays null and status keeps its default.
            if (isSelf == 1)
            {
                selfHandPoker = new PokdengHandPokerData();
                // The array holds only the dealCardCount cards of this deal, for example 2 when
                // dealCardCount is 2. The oldCardCount earlier cards are not included.
                selfHandPoker.pokers = new int[dealCardCount];
                for (int i = 0; i < dealCardCount; i++)
                {
                    selfHandPoker.pokers[i] = packet.ReadUByte();
                }
                selfHandPoker.cardType = packet.ReadUByte();
                selfHandPoker.taem = packet.ReadUByte();
                selfHandPoker.deng = packet.ReadUByte();
                status = (PokdengControlStatus)packet.ReadUByte();
            }

            isSysBanker = packet.ReadUByte();
        }
    }

    public class PokdengPlayerPokData : GameDataBase
    {// 玩家摊牌
        public uint uid;
        public byte seatId;
        public PokdengHandPokerData handPoker;

        /// <summary>
        /// Showdown message: a uid and seat, then a card count and, when that count is non-zero,
        /// the cards and hand values.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            byte cardCount = packet.ReadUByte();
            // A zero count leaves handPoker null and reads no cardType, taem or deng bytes.
            if (cardCount > 0)
            {
                handPoker = new PokdengHandPokerData();
                handPoker.pokers = new int[cardCount];
                for (int i = 0; i < cardCount; i++)
                {
                    handPoker.pokers[i] = packet.ReadUByte();
                }

                handPoker.cardType = packet.ReadUByte();
                handPoker.taem = packet.ReadUByte();
                handPoker.deng = packet.ReadUByte();
            }
        }
    }

    public class PokdengDealThirdPokerData : GameDataBase
    {
        public byte bankerSeatId;          // 庄家座位号
        public uint uid;                    // 拿牌玩家UID
        public byte seatId;                // 拿牌玩家座位号
        public byte poker;                 // 拿到的牌 0 没有第三张牌 (指令数据有差别-当是自己的时候)
        public byte cardCount;             // 手牌数量
        public byte isSelf;                // 是否自己的牌
        public PokdengHandPokerData selfHandPoker;        // 自己的牌

        public override void Decode(Packet packet)
        {
            bankerSeatId = packet.ReadUByte();
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            // poker is read for every player, while the full hand follows only when isSelf is 1.
            poker = packet.ReadUByte();
            cardCount = packet.ReadUByte();
            isSelf = packet.ReadUByte();
            if (isSelf == 1)
            {
                selfHandPoker = new PokdengHandPokerData();
                // The array is sized by cardCount, the whole hand count. The deal message, by
                // contrast, sizes it by the cards dealt in that step.
                selfHandPoker.pokers = new int[cardCount];
                for (int i = 0; i < cardCount; i++)
                {
                    selfHandPoker.pokers[i] = packet.ReadUByte();
                }

                selfHandPoker.cardType = packet.ReadUByte();
                selfHandPoker.taem = packet.ReadUByte();
                selfHandPoker.deng = packet.ReadUByte();
            }
        }
    }

    public class PokdengDonotAskPokerData : GameDataBase
    {// 玩家不要第三张牌
        public uint uid;               // 拿牌玩家UID
        public byte seatId;            // 拿牌玩家座位号
        /// <summary>
        /// Two fixed fields: uid, then seat.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
        }
    }

    // 游戏结束
    public class PokdengGameOverData : GameDataBase
    {
        /// <summary>
        /// PlayerData is a struct, so each settlement entry in playerList is a value copy.
        /// </summary>
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
            public ulong userChips;
            public ulong seatChips;
            public ulong betChips;
            public PokdengHandPokerData handPoker;
            public long deltaChips;            // 变化筹码(负数为赔钱)
            public byte deltaExp;
        }

        public struct DeltaChipsWithFees
        {
            public uint uid;
            public long deltaChipsWithFee;
        }

        public string playId;               // 牌局ID  long *
        public byte isSysBanker;           // 是否系统坐庄 byte *
        public byte bankerSeatId;          // 庄家座位号 byte *
        public List<PlayerData> playerList = null;
        public byte playerCount;           // 结算玩家数量 byte *
        public int bankerWinStreak;       // 庄家连胜 -1 *
        public List<DeltaChipsWithFees> deltaChipsWithFees = null;

        public PlayerData sysBankder;     // 结算玩家详情

        /// <summary>
        /// Reads in this sequence: banker seat and player count, a settlement block per player, a
        /// second block of fee-adjusted deltas, then the optional system banker.
        /// </summary>
        public override void Decode(Packet packet)
        {
            bankerSeatId = packet.ReadUByte();
            playerCount = packet.ReadUByte();
            playerList = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                // Reads uid and seat, then the signed deltaChips, then user, seat and bet chips
                // and deltaExp. deltaChips comes second on the wire even though it is declared
                // later.
                PlayerData player = new PlayerData
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    deltaChips = packet.ReadLong(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong(),
                    betChips = packet.ReadULong(),
                    deltaExp = packet.ReadUByte()
                };

                byte cardCount = packet.ReadUByte();
                // When the count is 0, handPoker stays null and no hand values are read for this
                // player.
                if (cardCount > 0)
                {
                    player.handPoker = new PokdengHandPokerData();
                    player.handPoker.pokers = new int[cardCount];
                    for (int j = 0; j < cardCount; j++)
                    {
                        player.handPoker.pokers[j] = packet.ReadUByte();
                    }

                    player.handPoker.cardType = packet.ReadUByte();
                    player.handPoker.taem = packet.ReadUByte();
                    player.handPoker.deng = packet.ReadUByte();
                }

                // Add stores a copy of the struct, so handPoker must be assigned on the local
                // before this call. Assigning it afterwards would not reach the list entry.
                playerList.Add(player);
            }

            // Second pass of playerCount pairs, each a uid and a fee-adjusted delta, kept in a
            // separate list in wire order. They are not merged into playerList, so pair them with
            // players by uid.
            deltaChipsWithFees = new List<DeltaChipsWithFees>();
            for (int i = 0; i < playerCount; i++)
            {
                DeltaChipsWithFees pl = new DeltaChipsWithFees();
                pl.uid = packet.ReadUInt();
                pl.deltaChipsWithFee = packet.ReadLong();
                deltaChipsWithFees.Add(pl);
            }

            isSysBanker = packet.ReadUByte();
            // Unless the flag is exactly 1, sysBankder stays a default struct with uid 0 and
            // handPoker null.
            if (isSysBanker == 1)
            {
                // Only uid, seat, deltaChips and userChips are read for the system banker. Its
                // seatChips, betChips and deltaExp stay 0.
                sysBankder = new PlayerData()
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    deltaChips = packet.ReadLong(),
                    userChips = packet.ReadULong()
                };

                // Unlike regular players, the system banker's hand object is always allocated, and
                // with cardCount 0 it still reads cardType, taem and deng.
                byte cardCount = packet.ReadUByte();
                sysBankder.handPoker = new PokdengHandPokerData();
                sysBankder.handPoker.pokers = new int[cardCount];
                for (int i = 0; i < cardCount; i++)
                {
                    sysBankder.handPoker.pokers[i] = packet.ReadUByte();
                }

                sysBankder.handPoker.cardType = packet.ReadUByte();
                sysBankder.handPoker.taem = packet.ReadUByte();
                sysBankder.handPoker.deng = packet.ReadUByte();
            }
        }
    }

    // 游戏准备
    public class PokdengReadyToStartData : GameDataBase
    {
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
            public ulong userChips;
            public ulong seatChips;
        }
        public string handId;          // 开局ID-只有开局后该值才有意义 string
        public byte playerCount;       // 玩家数量
        public byte countdown;         // 游戏开始倒计时      
        public List<PlayerData> playerList = null;

        public byte preemptEnable; // 抢庄开关状态  0：关闭（正常是0的话，除下面的字段外，后面的字段不传）
        public byte preemptState;  // 抢庄状态：1：抢庄中   2： 已抢庄完成
        public ulong chipsThreshold;    // 抢庄下限（抢庄开关为1，抢庄状态为0时有此字段）
        public uint bankerUid;      // 13 庄家UID（抢庄开关为1，抢庄状态为1或2时有此字段，此字段为0时表示系统坐庄）
        public byte bankerSeatId;   // 庄家座位号Id
        public byte leftCount;      // 庄家连庄剩余次数
        /// <summary>
        /// Reads the hand id, player count and countdown, then each player's chips, then an
        /// optional banker-preemption section whose shape depends on two bytes.
        /// </summary>
        public override void Decode(Packet packet)
        {
            handId = packet.ReadString();
            playerCount = packet.ReadUByte();
            countdown = packet.ReadUByte();
            playerList = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                // Per player, reads uid, seat, user chips and seat chips, with no optional parts.
                PlayerData playerData = new PlayerData()
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong()
                };
                playerList.Add(playerData);
            }

            // Anything other than 1 ends the message here, and all preempt fields stay 0.
            preemptEnable = packet.ReadUByte();
            if (preemptEnable == 1)
            {
                preemptState = packet.ReadUByte();
                // Example: preemptState 2 reads bankerUid, bankerSeatId and leftCount, while
                // chipsThreshold stays 0. preemptState 0 reads only chipsThreshold. Any other
                // state reads nothing more.
                if (preemptState == 0)
                {
                    chipsThreshold = packet.ReadULong();
                }
                else if (preemptState == 1 || preemptState == 2)
                {
                    bankerUid = packet.ReadUInt();
                    bankerSeatId = packet.ReadUByte();
                    leftCount = packet.ReadUByte();
                }
            }
        }
    }

    public class PokdengPlayerIsReadyData : GameDataBase
    {// 玩家有准备
        public uint uid;
        public byte seatId;            // 座位号

        public override void Decode(Packet packet)
        {
            // Two fixed fields: uid, then seat.
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
        }
    }

    public class PokdengUserLoginData : GameDataBase
    {
        // 玩家坐下广播
        public PokdengPlayerLoginData player;

        /// <summary>
        /// Sit-down broadcast: seat comes right after uid here, whereas the login response reads
        /// seat after giftId. VIP level, card back and headwear are read inline rather than in a
        /// second pass. playStatus and all card fields stay at their defaults.
        /// </summary>
        public override void Decode(Packet packet)
        {
            player = new PokdengPlayerLoginData()
            {
                uid = packet.ReadUInt(),
                seatId = packet.ReadUByte(),
                gender = packet.ReadString(),
                exp = packet.ReadUInt(),
                name = packet.ReadString(),
                userChips = packet.ReadULong(),
                seatChips = packet.ReadULong(),
                pic = packet.ReadString(),
                giftId = packet.ReadUShort(),
                vip = packet.ReadUByte(),
                vipLevel = packet.ReadUInt(),
                cardBackId = packet.ReadUInt(),
                headWearId = packet.ReadUInt()
            };
        }
    }

    public class PokdengPokSpeakData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public PokdengControlStatus state;             // 玩家操作状态
        public override void Decode(Packet packet)
        {
            // The state byte is cast to PokdengControlStatus, and values without a named member
            // are kept as raw numbers.
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            state = (PokdengControlStatus)packet.ReadUByte();
        }
    }

    public class PokdengPreemptBankerResultData : GameDataBase
    {
        public uint uid;
        public byte success;   // 0 失败 1成功 2 失败并被强制站起
        public byte leftCount; // 庄家剩余连庄次数

        /// <summary>
        /// success and leftCount are raw bytes with no enum conversion.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            success = packet.ReadUByte();
            leftCount = packet.ReadUByte();
        }
    }

    public class PokdengRaceUserRankData : GameDataBase
    {
        public uint rank;
        public int left;
        public int total;
        /// <summary>
        /// left and total are read as signed 32-bit values, while rank is unsigned.
        /// </summary>
        public override void Decode(Packet packet)
        {
            rank = packet.ReadUInt();
            left = packet.ReadInt();
            total = packet.ReadInt();
        }
    }

    public class PokdengRaceBlindData : GameDataBase
    {
        public long minBet;
        public long nextBet;
        public int time;

        /// <summary>
        /// Two signed 64-bit amounts, then a signed 32-bit time, in that order.
        /// </summary>
        public override void Decode(Packet packet)
        {
            minBet = packet.ReadLong();
            nextBet = packet.ReadLong();
            time = packet.ReadInt();
        }
    }

    /// <summary>
    /// Shared by two messages that fill different fields. The preempt-result notice sets uid,
    /// seatId and success. The preempt list sets uid, userChips and seatChips. Fields a message
    /// does not read stay 0.
    /// </summary>
    public class PokdengPreemptListPlayerData
    {
        public byte seatId;
        public uint uid;
        public ulong userChips;
        public ulong seatChips;
        public byte success;
    }

    public class PokdengNoticePreemptResultData : GameDataBase
    {
        //当前抢庄玩家信息
        public uint uid;       // 当前抢庄玩家UID

        // 抢庄列表玩家数据
        public List<PokdengPreemptListPlayerData> playerList;
        public byte preemptCount;   // 当前抢庄玩家数量
        public byte dealerSeatId;   // 成为庄的玩家座位ID，6表示无玩家抢庄最终为系统坐庄
        public byte isLastDealer;   // 此次为庄的玩家是否为上次为庄的玩家。0：不是  1：是（此数据用于，客户端处理谁显示庄家图标，避免连庄2次闪烁的问题）

        /// <summary>
        /// The header comes first (current uid, preemptCount, dealer seat, last-dealer flag), then
        /// preemptCount entries. A count of 0 reads no entries and leaves an empty list.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            preemptCount = packet.ReadUByte();
            dealerSeatId = packet.ReadUByte();
            isLastDealer = packet.ReadUByte();
            playerList = new List<PokdengPreemptListPlayerData>(preemptCount);
            for (int i = 0; i < preemptCount; i++)
            {
                // Each entry reads uid before seatId, and userChips and seatChips stay 0 in this
                // message.
                PokdengPreemptListPlayerData preemptPlayerData = new PokdengPreemptListPlayerData()
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    success = packet.ReadUByte()
                };

                playerList.Add(preemptPlayerData);
            }
        }
    }

    public class PokdengRefusePreemptBankerSuccData : GameDataBase
    {
        public uint uid;               // 当前抢庄玩家UID
        public byte success;           // 是否有庄家： 0 没有庄 1 有庄
        /// <summary>
        /// A uid followed by a single flag byte.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            success = packet.ReadUByte();
        }
    }

    public class PokdengAskForCardData : GameDataBase
    {
        public byte askPokerCount;                                          // 可以申请补牌数量
        public List<PlayerData> askPokerPlayers = null;                   // 可以申请补牌玩家队列
        public struct PlayerData { public uint uid; public byte seatId; public byte state; }

        public override void Decode(Packet packet)
        {
            // askPokerCount both sizes the list and sets how many three-field records follow.
            askPokerCount = packet.ReadUByte();
            askPokerPlayers = new List<PlayerData>(askPokerCount);
            for (int i = 0; i < askPokerCount; i++)
            {
                // The struct local is not created with new, so C# requires every field to be
                // assigned before Add can use it. A field added to this PlayerData must therefore
                // also be read here, or the code will not compile.
                PlayerData player;
                player.uid = packet.ReadUInt();
                player.seatId = packet.ReadUByte();
                player.state = packet.ReadUByte();  // 玩家操作选项： 按位操作 0x00:不补牌 0x01:补牌  置0代表禁用该选项
                //                                                         0x02:不要牌  置0代表禁用该选项
                askPokerPlayers.Add(player);
            }
        }
    }

    public class PokdengPreemptListData : GameDataBase
    {
        public uint bankerUid;     // 庄家UID
        public ulong bankerUserChips; // 庄家钻石数
        public ulong bankerSeatChips; // 庄家桌面筹码

        public byte preemptCount;                                           // 抢庄人数
        public List<PokdengPreemptListPlayerData> playerList = null;

        /// <summary>
        /// Reads the current banker's uid and chip totals, then preemptCount entries of uid, user
        /// chips and seat chips. seatId and success stay 0 in each entry.
        /// </summary>
        public override void Decode(Packet packet)
        {
            bankerUid = packet.ReadUInt();
            bankerUserChips = packet.ReadULong();
            bankerSeatChips = packet.ReadULong();
            preemptCount = packet.ReadUByte();

            playerList = new List<PokdengPreemptListPlayerData>(preemptCount);
            for (int i = 0; i < preemptCount; i++)
            {
                PokdengPreemptListPlayerData player = new PokdengPreemptListPlayerData()
                {
                    uid = packet.ReadUInt(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong()
                };

                playerList.Add(player);
            }
        }
    }

    public class StartDrawCardData : GameDataBase
    {
        public byte stage;

        /// <summary>
        /// A single stage byte.
        /// </summary>
        public override void Decode(Packet packet)
        {
            stage = packet.ReadUByte();
        }
    }

    public class DrawCardFinishData : GameDataBase
    {
        public uint uid;
        public byte index;

        /// <summary>
        /// A uid followed by a one-byte index.
        /// </summary>
        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            index = packet.ReadUByte();
        }
    }

    public class RoomSysTableBroadcastData : GameDataBase
    {
        public byte gameApp;
        public uint tid;
        public string message;
        public override void Decode(Packet packet)
        {
            // gameApp comes through GetGameApp rather than one of the sequential Read calls used
            // for tid and message.
            gameApp = packet.GetGameApp();
            tid = packet.ReadUInt();
            message = packet.ReadString();
        }
    }
}
