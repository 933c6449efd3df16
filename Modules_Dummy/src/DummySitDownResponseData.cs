/*
 * Decodes the packet for a player taking a seat into the DummyPlayerData held by this response.
 * Its field order differs from the table-login packet: vip comes right after gender, seat chips
 * and play status are absent, and user chips come last. Each read has to follow this exact
 * sequence.
 */
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummySitDownResponseData : GameDataBase
    {
        public DummyPlayerData player = new DummyPlayerData();

        public override void Decode(Packet packet)
        {
            // The same DummyPlayerData instance is reused across calls. Fields this packet does
            // not carry keep whatever value they already had.
            player.uid = packet.ReadUInt();
            player.seatId = packet.ReadUByte();
            player.gender = packet.ReadString();
            player.vip = packet.ReadUByte();
            player.exp = packet.ReadUInt();
            player.userName = packet.ReadString();
            player.pic = packet.ReadString();
            player.giftId = packet.ReadUShort();
            player.vipLevel = packet.ReadUInt();
            player.cardBackId = packet.ReadUInt();
            player.headWearId = packet.ReadUInt();
            player.userChips = packet.ReadULong();
        }
    }
}
