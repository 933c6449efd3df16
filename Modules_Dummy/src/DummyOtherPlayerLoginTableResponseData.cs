/*
 * Decodes the packet announcing another player who has joined the table. It fills the
 * DummyPlayerData created with this object, field by field, in a fixed order: identity, profile
 * strings and numbers, chip balances, cosmetic ids, and finally the play status byte cast to
 * DummyPlayerStatus.
 */
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyOtherPlayerLoginTableResponseData : GameDataBase
    {
        /// <summary>
        /// The player object is created once with the response. Decode writes into it rather than
        /// replacing it, so a second Decode on the same response overwrites the same instance.
        /// </summary>
        public DummyPlayerData player = new DummyPlayerData();

        public override void Decode(Packet packet)
        {
            player.uid = packet.ReadUInt();
            player.seatId = packet.ReadUByte();
            player.gender = packet.ReadString();
            player.exp = packet.ReadUInt();
            player.userName = packet.ReadString();
            player.userChips = packet.ReadULong();
            player.seatChips = packet.ReadULong();
            player.pic = packet.ReadString();
            player.giftId = packet.ReadUShort();
            player.vip = packet.ReadUByte();
            player.vipLevel = packet.ReadUInt();
            player.cardBackId = packet.ReadUInt();
            player.headWearId = packet.ReadUInt();
            // The status is one unsigned byte, so only byte values are possible for
            // DummyPlayerStatus here.
            player.playStatus = (DummyPlayerStatus)packet.ReadUByte();
        }
    }
}
