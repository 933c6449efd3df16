namespace Modules_Lobby
{
    /// <summary>
    /// The event names used between screens. Only the string values are matched, so renaming a
    /// constant is safe, but changing a value breaks every listener that uses the old string.
    /// </summary>
    public class CommonUIEvent
    {
        /// <summary>
        /// 打开顶部Dialog提示框
        /// </summary>
        public const string OPEN_DIALOG_NORMAL = "CommonUIEvent.OpenDialogNormal";
        /// <summary>
        /// 打开中间蓝色Toast提示
        /// </summary>
        public const string OPEN_CENTER_TIP = "CommonUIEvent.OpenCenterTip";
        /// <summary>
        /// 关闭中间蓝色Toast提示
        /// </summary>
        public const string CLOSE_CENTER_TIP = "CommonUIEvent.CloseCenterTip";
        /// <summary>
        /// 打开顶部Toast提示
        /// </summary>
        public const string OPEN_TOP_TIP = "CommonUIEvent.OpenTopTip";
        /// <summary>
        /// 关闭顶部Toast提示
        /// </summary>
        public const string CLOSE_TOP_TIP = "CommonUIEvent.CloseTopTip";
        /// <summary>
        /// 打开大厅主场景
        /// </summary>
        public const string OPEN_LOBBY = "CommonUIEvent.OpenLobby";
        /// <summary>
        /// 关闭大厅主场景
        /// </summary>
        public const string CLOSE_LOBBY = "CommonUIEvent.CloseLobby";
        /// <summary>
        /// 打开领取奖励弹窗
        /// </summary>
        public const string OPEN_SHOW_REWARD = "CommonUIEvent.OpenShowReward";
        /// <summary>
        /// 打开系统设置界面，由RoomPanel和LobbyPanel统一进行调用
        /// </summary>
        public const string OPEN_SETTING = "CommonUIEvent.OpenSetting";
        /// <summary>
        /// 关闭系统设置
        /// </summary>
        public const string CLOSE_SETTING = "CommonUIEvent.CloseSetting";
        /// <summary>
        /// 打开支付面板
        /// </summary>
        public const string OPEN_PAYMENT = "CommonUIEvent.OpenPayment";
        /// <summary>
        /// 打开礼包商城
        /// </summary>
        public const string OPEN_GIFT_PACK_CENTER = "CommonUIEvent.OpenGiftPackPayment";
        /// <summary>
        /// 关闭礼包商城
        /// </summary>
        public const string CLOSE_GIFT_PACK_CENTER = "CommonUIEvent.CloseGiftPackPayment";
        /// <summary>
        /// 打开福利中心
        /// </summary>
        public const string OPEN_WELFARE_CENTER = "CommonUIEvent.OpenWelfareCenter";
        /// <summary>
        /// 打开个人信息
        /// </summary>
        public const string OPEN_PROFILE = "CommonUIEvent.OpenProfile";
        /// <summary>
        /// 关闭个人信息
        /// </summary>
        public const string CLOSE_PROFILE = "CommonUIEvent.CloseProfile";

        /// <summary>
        /// 打开房间内个人信息
        /// </summary>
        public const string OPEN_ROOM_PROFILE = "CommonUIEvent.OpenRoomProfile";

        /// <summary>
        /// 关闭房间内个人信息
        /// </summary>
        public const string CLOSE_ROOM_PROFILE = "CommonUIEvent.CloseRoomProfile";

        /// <summary>
        /// 打开聊天界面
        /// </summary>
        public const string OPEN_ROOM_CHAT = "CommonUIEvent.OpenRoomChat";

        /// <summary>
        /// 关闭聊天界面
        /// </summary>
        public const string CLOSE_ROOM_CHAT = "CommonUIEvent.CloseRoomChat";

        /// <summary>
        /// 打开房间内反馈
        /// </summary>
        public const string OPEN_ROOM_FEEDBACK = "CommonUIEvent.OpenRoomFeedback";
        /// <summary>
        /// 关闭房间内反馈
        /// </summary>
        public const string CLOSE_ROOM_FEEDBACK = "CommonUIEvent.CloseRoomFeedback";

        /// <summary>
        /// 显示场景加载界面
        /// </summary>
        public const string OPEN_SCENE_LOADING = "CommonUIEvent.OpenSceneLoading";
        /// <summary>
        /// 关闭场景加载界面
        /// </summary>
        public const string CLOSE_SCENE_LOADING = "CommonUIEvent.CloseSceneLoading";
        /// <summary>
        /// 关闭房间内所有窗口
        /// </summary>
        public const string CLOSE_ROOM_COMMON_WIN = "CommonUIEvent.CloseRoomCommonWin";
        /// <summary>
        /// 关闭大厅所有窗口
        /// </summary>
        public const string CLOSE_LOBBY_COMMON_WIN = "CommonUIEvent.CloseLobbyCommonWin";
        /// <summary>
        /// 显示场景切换动画
        /// </summary>
        public const string OPEN_SCENE_SWITCH_ANIM = "CommonUIEvent.OpenSceneSwitchAnim";
        /// <summary>
        /// 关闭场景切换动画
        /// </summary>
        public const string CLOSE_SCENE_SWITCH_ANIM = "CommonUIEvent.CloseSceneSwitchAnim";
        /// <summary>
        /// 手机短震动一次
        /// </summary>
        public const string VIBRATE_SHORT = "CommonUIEvent.VibrateShort";
        /// <summary>
        /// 手机短震动两次
        /// </summary>
        public const string VIBRATE_SHORT_TWICE = "CommonUIEvent.VibrateShortTwice";
        /// <summary>
        /// 手机中震动
        /// </summary>
        public const string VIBRATE_MIDDLE = "CommonUIEvent.VibrateMiddle";
        /// <summary>
        /// 手机长震动
        /// </summary>
        public const string VIBRATE_LONG = "CommonUIEvent.VibrateLong";

        /// <summary>
        /// 关闭所有窗口
        /// </summary>
        public const string CLOSE_ALL_WINDOW = "CommonUIEvent.CloseAllWindow";

        /// <summary>
        /// 更新房间内根据自动（退出/故障/机器人）的图标
        /// </summary>
        public const string UPDATE_AUTO_QUIT_ICON = "CommonUIEvent.UpdateAutoQuitIcon";

        /// <summary>
        /// 更新房间内根据自动换牌桌的图标
        /// </summary>
        public const string UPDATE_AUTO_SWITCH_ICON = "CommonUIEvent.UpdateAutoSwitchIcon";

        /// <summary>
        /// 更新房间内根据自动起立的图标
        /// </summary>
        public const string UPDATE_AUTO_STAND_ICON = "CommonUIEvent.UpdateAutoStandIcon";

        /// <summary>
        /// 打开福卡兑换场景
        /// </summary>
        public const string OPEN_LUCKY_CARD = "CommonUIEvent.OpenLuckyCard";

        /// <summary>
        /// 关闭福卡兑换场景
        /// </summary>
        public const string CLOSE_LUCKY_CARD = "CommonUIEvent.CloseLuckyCard";

        /// <summary>
        /// 打开商品兑换物品
        /// </summary>
        public const string OPEN_GOODS_DELIVER = "CommonUIEvent.OpenGoodsDeliver";

        /// <summary>
        /// 打开修改地址
        /// </summary>
        public const string OPEN_DELIVER_EDIT_ADD = "CommonUIEvent.OpenDeliverEditAddr";
        /// <summary>
        /// 打开修改手机号码
        /// </summary>
        public const string OPEN_DELIVER_EDIT_PHONE = "CommonUIEvent.OpenDeliverEditPhone";

        /// <summary>
        /// 绑定筹码飞行数据
        /// </summary>
        public const string BIND_MOVE_CHIPS_DATA = "CommonUIEvent.BindMoveChipsData";

        /// <summary>
        /// 播放筹码飞行动画
        /// </summary>
        public const string PLAY_CHIPS_MOVE_ANIM = "CommonUIEvent.PlayChipsMoveAnim";

        /// <summary>
        /// 玩家退出桌子列表之后
        /// </summary>
        public const string ON_TABLE_LIST_CLOSE = "CommonUIEvent.OnTableListClose";

        /// <summary>
        /// 打开福气码
        /// </summary>
        public const string ON_OPEN_LUCK_CARD = "CommonUIEvent.OnLuckCard";
        
    }
}
