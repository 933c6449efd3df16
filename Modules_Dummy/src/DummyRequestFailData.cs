/*
 * Decodes a failed-request reply: a signed short error code, then the message string.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyRequestFailData : GameDataBase
    {
        public short errorCode;
        public string errorMsg;
        public override void Decode(Packet packet)
        {
            errorCode = packet.ReadShort();
            errorMsg = packet.ReadString();
        }
    }
}
