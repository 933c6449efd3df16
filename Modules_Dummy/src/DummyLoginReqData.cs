/*
 * Builds the table login request. Identity and client fields are written first, then a variable
 * tail chosen by systemSelect and classId. ip and port are not written into the packet.
 */
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyLoginReqData : GameDataBase
    {
        public string ip;
        public ushort port;
        public uint uid;
        public string loginKey;
        public string clientVer;
        /// <summary>
        /// Taken from Global.gameAppProcessKey when the object is constructed.
        /// </summary>
        public uint appKey = (uint)Global.gameAppProcessKey;
        public uint tid = 0;
        public string password = "";
        public byte systemSelect = 1;
        public byte tableType = 1;
        public byte tableLevel = 1;
        public uint classId = 0;
        public ulong blind = 0;
        
        public override Packet Encode()
        {
            Packet packet = new Packet();
            packet.WriteUInt(uid);
            packet.WriteString(loginKey);
            packet.WriteString(clientVer);
            packet.WriteUInt(appKey);
            packet.WriteUInt(tid);
            packet.WriteString(password);
            packet.WriteUByte(systemSelect);
            // Table type, level and classId follow only when systemSelect is 1; any other value
            // ends the packet after the selector byte.
            if(systemSelect == 1)
            {
                packet.WriteUByte(tableType);
                packet.WriteUByte(tableLevel);
                packet.WriteUInt(classId);
                // blind is written only for classId 0. With the defaults (systemSelect 1, classId
                // 0), the packet ends with a blind of 0.
                if (classId == 0)
                {
                    packet.WriteULong(blind);
                }
            }
            return packet;
        }
    }
}
