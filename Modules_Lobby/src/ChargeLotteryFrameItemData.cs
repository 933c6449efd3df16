/*
 * Plain data for one charge lottery win record: user id, chips, time, name and picture.
 */
using UnityEngine;

namespace Modules_Lobby
{
    public class ChargeLotteryFrameItemData
    {
        public string uid;
        public long chips;
        public long time;
        public string name;
        public string pic;
    }
}
