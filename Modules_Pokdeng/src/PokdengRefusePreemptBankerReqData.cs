/*
 * Request holding only the login key. Encode writes that single string into a new Packet.
 * PokdengPreemptBankerMgr sends it as the cancel-banker request.
 */
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class PokdengRefusePreemptBankerReqData : GameDataBase
    {
        public string loginKey;

        public PokdengRefusePreemptBankerReqData(string _loginKey)
        {
            this.loginKey = _loginKey;
        }

        public override Packet Encode()
        {
            Packet packet = new Packet();

            packet.WriteString(this.loginKey);

            return packet;
        }
    }
}
