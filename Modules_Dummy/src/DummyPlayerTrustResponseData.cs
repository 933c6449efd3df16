/*
 * Decodes a trust-status change for one player: uid, seat, then a one-byte status value.
 */
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyPlayerTrustResponseData : GameDataBase
    {
        // 托管玩家的uid
        public uint uid;

        public byte seatId;

        public byte trustStatus;

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            trustStatus = packet.ReadUByte();
        }
    }
}
