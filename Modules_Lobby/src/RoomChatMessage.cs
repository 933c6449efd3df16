// 房间聊天广播

using DummyWorld;
using UnityEngine;
using LitJson;

namespace Modules_Lobby
{
    /// <summary>
    /// LitJson maps this from the message string of a RoomUserTableBroadcastData in
    /// RoomBroadcastUtil.ParseUserBroadcastMessage, so field names must match the JSON keys.
    /// msgType decides which event the whole object is raised with, and an unregistered type only
    /// logs an error.
    /// </summary>
    public class RoomChatMessage
    {
        /*** 消息类型 */
        public RoomChatBroadcastType msgType;

        /*** 游戏类型值，这里数值应该是动态的，动态的定义在gameConfig.xml文件的无网络游戏名字和id对应关系里，这个编号0~n连续递增，是动态分配的 */
        public byte gameType;

        /*** 发消息人的uid */
        public uint uid;

        /*** 头像小图，一般在聊天区域显示的那个 */
        public string sPic;

        /*** 头像中图，一般在头像选择区域显示的那个 */
        public string mPic;

        /*** 头像大图，一般在个人信息查看界面显示的那个 */
        public string bPic;

        /*** 用户名 */
        public string name;

        /*** 头像地址 */
        public string pic;

        /*** 性别,0男,1女 */
        public string gender;

        /*** 座位号 */
        public int seatId;

        /*** 消息体 */
        public string msg;

        /*** 时间戳 */
        public long timeStamp;

        /** 这里继续扩展两个字段，一个是带emoji表情聊天发出的emoji表情的id，一个是快捷回复聊天发出的快捷回复的编号 */
        public int quickReplyIndex;
        public int emojiIndex;

        /*** true说明这条消息是喇叭消息;false 不是喇叭消息（用于弹幕显示的判定） */
        public bool isTrumpet;

        /*** 是否为系统消息 */
        public bool isSystem;

        public int vipLevel;
    }
}
