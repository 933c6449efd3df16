/*
 * Holds one payout line from the help info.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class RoomSlotOddData
    {
        public List<string> lineSlotPic;
        public int odds;
    }
}
