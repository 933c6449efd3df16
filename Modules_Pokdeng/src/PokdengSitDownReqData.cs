/*
 * Sit-down request. Encode writes the seat id as one unsigned byte, then the buy-in amount as an
 * unsigned long, which stays 0 unless the caller sets it.
 */
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class PokdengSitDownReqData : GameDataBase
    {
        public byte seatId;

        public ulong buyinChips = 0;

        public PokdengSitDownReqData(byte _seatId)
        {
            this.seatId = _seatId;
        }

        public override Packet Encode()
        {
            Packet packet = new Packet();

            packet.WriteUByte(this.seatId);
            packet.WriteULong(this.buyinChips);

            return packet;
        }
    }
}
