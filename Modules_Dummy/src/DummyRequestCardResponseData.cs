/*
 * Decodes the packet for drawing a card from the pile. Every receiver gets the drawer's uid, seat,
 * the remaining pile count and the hand size. Only the drawer's own packet continues with
 * hasUpDummy, a single card byte, the full hand and an optional auto-hu block of dummy groups,
 * deposits and a hu card.
 */
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyRequestCardResponseData : GameDataBase
    {
        public uint uid;
        public byte seatId;
        public byte heapLeftCount;
        public byte handCardCount;
        public byte isSelf;
        public byte hasUpDummy;
        public byte oneCard;
        public int[] cards;
        
        public byte isAutoHu;
        public DummyAutoHuData dummyAutoHu;

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            heapLeftCount = packet.ReadUByte();
            handCardCount = packet.ReadUByte();
            isSelf = packet.ReadUByte();
            // Other players stop reading after isSelf. In that case oneCard, cards and dummyAutoHu
            // are not assigned.
            if (isSelf == 1)
            {
                hasUpDummy = packet.ReadUByte();
                // oneCard sits between hasUpDummy and the hand list on the wire, so its read must
                // stay in this position.
                oneCard = packet.ReadUByte();
                // The array length comes from handCardCount, read before the isSelf flag.
                cards = new int[handCardCount];
                for (int i = 0; i < handCardCount; i++)
                {
                    cards[i] = packet.ReadUByte();
                }

                // 自动胡
                isAutoHu = packet.ReadUByte();
                // With isAutoHu equal to 1, the block that follows is dummy groups, then deposits,
                // then one hu card. Each list is prefixed by a one-byte count.
                if (isAutoHu == 1)
                {
                    dummyAutoHu = new DummyAutoHuData();
                    dummyAutoHu.autoDummyCount = packet.ReadUByte();
                    dummyAutoHu.autoDummyCards = new List<DummyDownDummyData>(dummyAutoHu.autoDummyCount);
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
                    // Deposit entries are three bytes each, so autoSaveCount 2 consumes 6 bytes
                    // after the count.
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

                    // The hu card is the final byte of the packet and is read only inside the
                    // auto-hu branch.
                    dummyAutoHu.huCard = packet.ReadUByte();
                }
            }
        }
    }
}
