/*
 * Two decoders for score-change notices, one for awards and one for penalties. Each overrides
 * Decode on GameDataBase and reads fields in a fixed order: seat id as an unsigned byte, running
 * score and change as ints, then a cause code read as an unsigned int and cast to its enum.
 */
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyAwardPackageResponseData : GameDataBase
    {
        public byte seatId;

        public int score;

        public int delta;

        public DummyAwardPackageCause cause;

        public byte isSuitsOnceAction; // 是否连续动作
        
        public override void Decode(Packet packet)
        {
            seatId = packet.ReadUByte();
            score = packet.ReadInt();
            delta = packet.ReadInt();
            cause = (DummyAwardPackageCause)packet.ReadUInt();
            isSuitsOnceAction = packet.ReadUByte();
            // A value of 1 means a second record follows in the same four-field layout. Its values
            // are written into the same fields, so after Decode they hold the second record, not
            // the first.
            if (isSuitsOnceAction == 1)
            {
                seatId = packet.ReadUByte();
                score = packet.ReadInt();
                delta = packet.ReadInt();
                cause = (DummyAwardPackageCause)packet.ReadUInt();
            }
        }
    }

    public class DummyPunishPackageResponseData : GameDataBase
    {
        public byte seatId;

        public int score;

        public int delta;

        public DummyPunishPackageCause cause;

        public override void Decode(Packet packet)
        {
            seatId = packet.ReadUByte();
            score = packet.ReadInt();
            delta = packet.ReadInt();
            cause = (DummyPunishPackageCause)packet.ReadUInt();
        }
    }
}
