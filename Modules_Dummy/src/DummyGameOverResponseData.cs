/*
 * Decodes the end-of-round settlement packet. It reads round-level data (settle time, end type
 * with an optional winning seat and card, and the public pile), then one PlayerData per player.
 * Each player carries chips, shown and hand cards, plus and minus scores, award and penalty lists
 * with their totals, and scored dummy groups. Each player record must be read in exactly this
 * field order, because nothing in the stream marks where one player ends and the next begins.
 */
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyGameOverResponseData : GameDataBase
    {
        public byte settleTime;
        public byte gameoverType;
        public byte winSeatId;
        public byte winCard;
        public byte heapLeftCount;
        public byte publicCardCount;
        public int[] publicCards;
        public byte playerCount;
        public List<PlayerData> players;

        public override void Decode(Packet packet)
        {
            settleTime = packet.ReadUByte();
            gameoverType = packet.ReadUByte();
            // winSeatId and winCard are on the wire only when gameoverType is 1. For other types
            // these two bytes are absent and the fields are not assigned here.
            if (gameoverType == 1)
            {
                winSeatId = packet.ReadUByte();
                winCard = packet.ReadUByte();
            }

            heapLeftCount = packet.ReadUByte();
            publicCardCount = packet.ReadUByte();
            publicCards = new int[publicCardCount];
            for (int i = 0; i < publicCardCount; i++)
            {
                publicCards[i] = packet.ReadUByte();
            }

            // Player records follow back to back, each with its own nested counts. A wrong count
            // in one record would misalign every record after it.
            playerCount = packet.ReadUByte();
            players = new List<PlayerData>(playerCount);
            for (int i = 0; i < playerCount; i++)
            {
                // Object-initializer reads run top to bottom: uid (4 bytes), seat (1), two
                // unsigned and one signed 64-bit chip values, then score.
                PlayerData playerData = new PlayerData
                {
                    uid = packet.ReadUInt(),
                    seatId = packet.ReadUByte(),
                    userChips = packet.ReadULong(),
                    seatChips = packet.ReadULong(),
                    deltaChips = packet.ReadLong(),
                    score = packet.ReadInt(),
                };

                // The shown cards and the hand cards are separate count-prefixed byte lists, split
                // by the plusScore int between them.
                playerData.showCardCount = packet.ReadUByte();
                playerData.showCards = new int[playerData.showCardCount];
                for (int j = 0; j < playerData.showCardCount; j++)
                {
                    playerData.showCards[j] = packet.ReadUByte();
                }

                playerData.plusScore = packet.ReadInt();

                playerData.handCardCount = packet.ReadUByte();
                playerData.handCards = new int[playerData.handCardCount];
                for (int j = 0; j < playerData.handCardCount; j++)
                {
                    playerData.handCards[j] = packet.ReadUByte();
                }

                playerData.minusScore = packet.ReadInt();

                playerData.awardCount = packet.ReadUByte();
                playerData.awardPackageList = new List<DummyAwardPackageData>(playerData.awardCount);
                for (int j = 0; j < playerData.awardCount; j++)
                {
                    // Here the award and penalty ids are read as signed ints before the enum cast.
                    // In the standalone award packet the cause is read as an unsigned int.
                    DummyAwardPackageData awardPackageData = new DummyAwardPackageData
                    {
                        awardId = (DummyAwardPackageCause)packet.ReadInt(),
                        awardScore = packet.ReadInt()
                    };
                    playerData.awardPackageList.Add(awardPackageData);
                }
                
                playerData.totalAwardScore = packet.ReadInt();

                playerData.punishCount = packet.ReadUByte();
                playerData.punishPackageList = new List<DummyPunishPackageData>(playerData.punishCount);
                for (int j = 0; j < playerData.punishCount; j++)
                {
                    DummyPunishPackageData punishPackageData = new DummyPunishPackageData
                    {
                        punishId = (DummyPunishPackageCause)packet.ReadInt(),
                        punishScore = packet.ReadInt()
                    };
                    playerData.punishPackageList.Add(punishPackageData);
                }
                
                playerData.totalPunishScore = packet.ReadInt();

                // Unlike in the other packets, each dummy group here ends with a score value after
                // its card pairs.
                playerData.dummyCount = packet.ReadUByte();
                playerData.dummys = new List<DummyCardListData>(playerData.dummyCount);
                for (int j = 0; j < playerData.dummyCount; j++)
                {
                    DummyCardListData listData = new DummyCardListData
                    {
                        cardCount = packet.ReadUByte()
                    };
                    listData.cards = new List<DummyCardData>(listData.cardCount);
                    for (int k = 0; k < listData.cardCount; k++)
                    {
                        DummyCardData dummyCard = new DummyCardData
                        {
                            cardId = packet.ReadUByte(),
                            fromSeatId = packet.ReadUByte()
                        };
                        listData.cards.Add(dummyCard);
                    }

                    // The unsigned value is cast to int in an unchecked context, so values above
                    // int.MaxValue wrap. For example, 4294967295 becomes -1.
                    listData.score = (int)packet.ReadUInt();
                    playerData.dummys.Add(listData);
                }

                players.Add(playerData);
            }
        }

        /// <summary>
        /// PlayerData is a struct, so the local copy is filled completely before Add. Any change
        /// after Add would not reach the element stored in the list.
        /// </summary>
        public struct PlayerData
        {
            public uint uid;
            public byte seatId;
            public ulong userChips;
            public ulong seatChips;
            public long deltaChips;
            public int score;
            public int settleScore;
            public byte showCardCount;
            public int[] showCards;
            public int plusScore;
            public byte handCardCount;
            public int[] handCards;
            public int minusScore;
            public byte awardCount;
            public List<DummyAwardPackageData> awardPackageList;
            public int totalAwardScore;
            public byte punishCount;
            public List<DummyPunishPackageData> punishPackageList;
            public int totalPunishScore;
            public byte dummyCount;
            public List<DummyCardListData> dummys;
        }
    }
}
