/*
 * Three one-field request payloads for betting actions. Each Encode writes its single value into a
 * new Packet. The bet amount is written unsigned with WriteULong, while repeat bet and max bet are
 * written signed with WriteLong. The reader has to use the matching width and sign for each.
 */
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class PokdengBetReqData : GameDataBase
    {
        public ulong bet;

        public override Packet Encode()
        {
            Packet packet = new Packet();

            packet.WriteULong(this.bet);

            return packet;
        }
    }

    public class PokdengRepeatBetReqData : GameDataBase
    {
        public long repeatBet;

        public override Packet Encode()
        {
            Packet packet = new Packet();

            packet.WriteLong(this.repeatBet);

            return packet;
        }
    }

    public class PokdengMaxBetReqData : GameDataBase
    {
        public long maxBet;

        public override Packet Encode()
        {
            Packet packet = new Packet();

            packet.WriteLong(this.maxBet);

            return packet;
        }
    }
}
