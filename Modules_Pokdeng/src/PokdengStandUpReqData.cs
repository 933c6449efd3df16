/*
 * Stand-up request carrying only the login key, which Encode writes as the single string in a new
 * Packet.
 */
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class PokdengStandUpReqData : GameDataBase
    {
        public string loginKey;

        public PokdengStandUpReqData(string _loginKey)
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
