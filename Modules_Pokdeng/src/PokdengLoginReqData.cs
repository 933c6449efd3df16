/*
 * Login request for joining a table. Encode writes fields in a fixed order, so they must not be
 * reordered: user id, login key, client version, app key, table id, password and then
 * systemSelect. When systemSelect is 1, table type, level and class id follow, plus the blind only
 * when classId is 0. For example, classId 5 writes the class id and no blind. Template id, race id
 * and the watch and version flags come last, with one extra byte when newVersion is 1.
 */
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class PokdengLoginReqData : GameDataBase
    {
        public NetWorkEndPoint svrInfo;

        public string enterType;

        public uint uid;

        public string loginKey;

        public string clientVer;

        /// <summary>
        /// Read from Global.gameAppProcessKey when the object is constructed.
        /// </summary>
        public uint appKey = (uint)Global.gameAppProcessKey;

        public uint templateId;

        public uint tid = 0;

        public string password = "";

        public byte systemSelect = 0;

        public byte tableType = 0;

        public byte tableLevel = 0;

        public uint classId = 0;

        public ulong blind = 0;

        public uint raceId;

        public byte supportWatch = 1;

        public byte newVersion = 1;

        public override Packet Encode()
        {
            Packet packet = new Packet();

            //基本属性
            packet.WriteUInt(this.uid);
            packet.WriteString(this.loginKey);
            packet.WriteString(this.clientVer);
            packet.WriteUInt(this.appKey);
            packet.WriteUInt(this.tid);
            packet.WriteString(this.password);
            packet.WriteUByte(this.systemSelect);
            // The receiver only finds these fields when the flag is 1, which LoginTable sets when
            // tid is 0.
            if (this.systemSelect == 1)
            {
                packet.WriteUByte(this.tableType);
                packet.WriteUByte(this.tableLevel);
                packet.WriteUInt(this.classId);
                if (classId == 0)
                {
                    packet.WriteULong(this.blind);
                }
            }
            packet.WriteUInt(this.templateId);
            packet.WriteUInt(this.raceId);
            packet.WriteUByte(this.supportWatch);
            packet.WriteUByte(this.newVersion);
            if (this.newVersion == 1)
            {
                packet.WriteUByte(15);
            }

            return packet;
        }
    }
}
