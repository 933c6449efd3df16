/*
 * Request carrying one player id. Encode writes just that uid as an unsigned 32-bit value into a
 * new Packet.
 */
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class PokdengPreemptBankerListReqData : GameDataBase
    {
        public uint uid;

        public PokdengPreemptBankerListReqData(uint _uid)
        {
            this.uid = _uid;
        }

        public override Packet Encode()
        {
            Packet packet = new Packet();

            packet.WriteUInt(uid);

            return packet;
        }
    }
}
