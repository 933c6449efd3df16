/*
 * Encodes a table-switch request. The write order differs from the field order: appKey goes last,
 * after autoSit and clientVer. The packet layout follows the writes, not the declarations.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummySwitchTableReqData : GameDataBase
    {
        public uint uid;
        public uint classId;
        public string loginKey;
        /// <summary>
        /// Captured from Global.gameAppProcessKey when the object is constructed.
        /// </summary>
        public uint appKey = (uint)Global.gameAppProcessKey;
        public byte autoSit = 1;
        public string clientVer = "";

        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUInt(uid);
            packet.WriteUInt(classId);
            packet.WriteString(loginKey);
            packet.WriteUByte(autoSit);
            packet.WriteString(clientVer);
            packet.WriteUInt(appKey);
            return packet;
        }
    }
}
