/*
 * Four small decoders for the pre-game phase: a player choosing fast start, a fast-start countdown
 * for a seat, a table-wide game-start countdown, and a player being marked ready. Each reads a
 * fixed, short sequence of fields with no counts or optional parts.
 */
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyPlayerFastStartResponseData : GameDataBase
    {
        public uint uid;

        public byte seatId;

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
        }
    }

    public class DummyFastStartCountDownResponseData : GameDataBase
    {
        public uint uid;

        public byte seatId;

        /// <summary>
        /// The remaining time is one unsigned byte, so it ranges from 0 to 255.
        /// </summary>
        public byte leftTime;

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
            leftTime = packet.ReadUByte();
        }
    }
    
    public class DummyGameStartCountDownResponseData : GameDataBase
    {
        /// <summary>
        /// This countdown carries no uid or seat, unlike the other three packets.
        /// </summary>
        public byte countdown;

        public override void Decode(Packet packet)
        {
            countdown = packet.ReadUByte();
        }
    }

    public class DummyCastPlayerReadyResponseData : GameDataBase
    {
        public uint uid;

        public byte seatId;

        public override void Decode(Packet packet)
        {
            uid = packet.ReadUInt();
            seatId = packet.ReadUByte();
        }
    }
}
