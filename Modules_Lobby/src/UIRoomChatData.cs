/*
 * Holds a room chat's player message list, which starts empty, and a skin type that defaults to 1.
 */
using System.Collections.Generic;

namespace Modules_Lobby
{
    public class UIRoomChatData
    {
        public List<RoomChatMessage> playerMsgList;
        public int skinType = 1;

        public UIRoomChatData()
        {
            playerMsgList = new List<RoomChatMessage>();
        }
    }
}
