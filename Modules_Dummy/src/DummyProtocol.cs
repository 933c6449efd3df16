/*
 * Holds the numeric command codes of the Dummy table protocol as ushort constants, split into
 * client requests and server replies or broadcasts. Most server codes are the matching client code
 * plus 0x1000: DUM_CLI_LOGIN 0x8400 pairs with DUM_SVR_LOGIN_SUCC 0x9400. Failure replies take the
 * odd value one above a success slot, for example 0x9400 and 0x9401. Table broadcasts sit in a
 * separate 0xC0xx range.
 */
namespace Modules_Dummy
{
    /// <summary>
    /// Holds constants only, with no behavior; callers compare packet commands against these
    /// values.
    /// </summary>
    public class DummyProtocol
    {
        // 玩家==>服务器
        public const ushort DUM_CLI_LOGIN = 0x8400;             // 登入牌桌请求
        /// <summary>
        /// The failure reply to this request is DUM_SVR_SWITCH_FAIL at 0x9403, one above the 0x9402
        /// slot that 0x8402 + 0x1000 gives.
        /// </summary>
        public const ushort DUM_CLI_SWITCH = 0x8402;            // 切换牌桌请求
        public const ushort DUM_CLI_LOGOUT = 0x8404;            // 登出牌桌请求
        public const ushort DUM_CLI_READY = 0x8408;             // 玩家请求准备
        public const ushort DUM_CLI_SHOW2Q = 0x8410;            // 玩家请求2Q配牌
        public const ushort DUM_CLI_REQ_CARD = 0x8414;          // 玩家请求抓牌
        public const ushort DUM_CLI_CRE_CARD = 0x8416;          // 玩家请求创牌
        public const ushort DUM_CLI_DROP_CARD = 0x8418;         // 玩家请求丢牌
        public const ushort DUM_CLI_SAVE_CARD = 0x841A;         // 玩家请求存牌
        public const ushort DUM_CLI_DEAL_CARD = 0x841C;         // 玩家请求发牌
        public const ushort DUM_CLI_HOME_FORE = 0x8426;         // 回家相关(主动退出，不能重新进来)
        public const ushort DUM_CLI_CANCEL_AUTO = 0x842A;         // 取消自动操作
        public const ushort DUM_CLI_REQ_FAST_START = 0x842C;       // 请求快速开局
        /// <summary>
        /// This code lies outside the 0x84xx range used by the other client requests.
        /// </summary>
        public const ushort DUM_USER_CLI_TABLE_BROADCAST = 0x801E; // 用户广播消息
        public const ushort DUM_REVIEW_GAME_RESULT = 0x8430;       // 请求回顾对局结果
        public const ushort DUM_REQ_SIT_DOWN = 0x8432;             // 请求坐下中途加入游戏
        public const ushort DUM_REQ_AUTO_HU = 0x8440;              // 玩家请求自动胡牌
        

        // 服务器==>玩家
        public const ushort DUM_SVR_LOGIN_SUCC = 0x9400;        // 登入牌桌请求成功后信息
        /// <summary>
        /// Failure replies are odd: 0x9401 follows the 0x9400 success code, the same as 0x9415
        /// after 0x9414.
        /// </summary>
        public const ushort DUM_SVR_LOGIN_FAIL = 0x9401;        // 登入牌桌请求失败
        public const ushort DUM_SVR_SWITCH_FAIL = 0x9403;       // 切换牌桌请求失败
        public const ushort DUM_SVR_LOGOUT_SUCC = 0x9404;       // 登出牌桌成功
        public const ushort DUM_SVR_LOGOUT_FAIL = 0x9405;       // 登出牌桌失败
        public const ushort DUM_BROADCAST_PLAYER_IS_READY = 0x9408; // 玩家已经准备好开始游戏广播
        public const ushort DUM_SVR_READY_REQ_FAIL = 0x9409;        // 服务器回复玩家准备请求失败信息
        /// <summary>
        /// The list is not in numeric order (0x9406 comes after 0x9409), so the whole list must be
        /// checked for clashes when a code is added.
        /// </summary>
        public const ushort DUM_BROADCAST_READY_TO_START = 0x9406;  // 通知所有玩家可以开始游戏
        public const ushort DUM_BROADCAST_GAME_START = 0x940A;   // 游戏正式开始广播
        public const ushort DUM_BROADCAST_DEAL_CARDS = 0x940C;   // 发牌广播
        public const ushort DUM_BROADCAST_SPEAK = 0x940E;   // 发言阶段接收的广播
        public const ushort DUM_BROADCAST_SHOW2Q_SUCC = 0x9410;   // 玩家2Q配牌后广播
        public const ushort DUM_BROADCAST_SHOW2Q_FAIL = 0x9411;   // 玩家2Q配牌失败后回复
        public const ushort DUM_BROADCAST_SPEAK_FIRST_PHRASE = 0x9412;   // 发言首轮阶段接收的广播 
        public const ushort DUM_BROADCAST_REQ_CARD = 0x9414;         // 玩家请求抓牌广播 
        public const ushort DUM_BROADCAST_REQ_CARD_FAIL = 0x9415;    // 玩家请求抓牌失败广播
        public const ushort DUM_BROADCAST_CRE_CARD_SUCC = 0x9416;     // 玩家请求创牌成功广播
        public const ushort DUM_BROADCAST_CRE_CARD_FAIL = 0x9417;     // 玩家请求创牌失败广播
        public const ushort DUM_BROADCAST_DROP_CARD = 0x9418;         // 广播玩家丢牌结果
        public const ushort DUM_BROADCAST_DROP_CARD_FAIL = 0x9419;    // 广播玩家丢牌失败
        public const ushort DUM_BROADCAST_SAVE_CARD = 0x941A;         // 广播玩家存牌结果
        public const ushort DUM_BROADCAST_SAVE_CARD_FAIL = 0x941B;    // 广播玩家存牌失败
        public const ushort DUM_BROADCAST_DISCARD = 0x941C;           // 广播给所有玩家弃牌结果
        public const ushort DUM_BROADCAST_DISCARD_FAIL = 0x941D;      // 广播玩家弃牌失败
        public const ushort DUM_BROADCAST_AWARD_PACK = 0x941E;        // 广播奖包打出
        public const ushort DUM_BROADCAST_PUNISH_PACK = 0x9420;       // 广播惩包打出
        public const ushort DUM_BROADCAST_GAME_OVER = 0x9422;         // 广播玩家游戏结束
        public const ushort DUM_BROADCAST_OTHER_LOG_IN = 0x9424;      // 玩家在其他终端登入
        /// <summary>
        /// The failure reply to DUM_CLI_HOME_FORE 0x8426 sits one above its pairing slot, at
        /// 0x9427.
        /// </summary>
        public const ushort SVR_HOME_FORE_FAIL = 0x9427;              // 回家相关(主动退出，不能重新进来)
        public const ushort SVR_BROADCAST_AUTO = 0x9428;              // 服务器广播是否重连上游戏还是自动操作广播
        public const ushort SVR_BROADCAST_PLAYER_FAST_START = 0x942C; // 玩家快速开始请求通过
        public const ushort SVR_BROADCAST_PLAYER_FAST_START_FAIL = 0x942D;// 玩家快速开始请求不通过
        /// <summary>
        /// This countdown has no client request; it lies between the fast-start reply codes
        /// 0x942C/0x942D and the sit-down codes.
        /// </summary>
        public const ushort SVR_BROADCAST_FAST_START_COUNTDOWN = 0x942E; // 快速开局倒计时广播
        public const ushort SVR_BROADCAST_SITDOWN_SUCC = 0x9432;        // 广播玩家坐下加入游戏成功
        public const ushort SVR_BROADCAST_SITDOWN_FAIL = 0x9433;        // 广播玩家坐下加入游戏失败
        public const ushort SVR_BROADCAST_STAND_UP = 0x9434;            // 广播玩家站起
        public const ushort DUM_BROADCAST_AUTO_HU_SUCCE = 0x9440;       // 广播自动胡牌成功
        public const ushort DUM_BROADCAST_AUTO_HU_FAIL = 0x9441;       // 广播自动胡牌失败
        public const ushort DUM_BROADCAST_GAME_START_COUNTDOWN = 0x9442;       // 广播开始倒计时
        public const ushort DUM_BROADCAST_CLEAR_GAME_START_COUNTDOWN = 0x9444;       // 广播清除开始倒计时
        /// <summary>
        /// These countdown and game-over broadcasts come from the server without a client request
        /// at the matching 0x84xx code.
        /// </summary>
        public const ushort DUM_BROADCAST_ONT_POKER_GAME_OVER = 0x9450;       // 一张牌结束广播

        /// <summary>
        /// 0xC004 and 0xC002 form their own broadcast range, apart from the 0x94xx table replies.
        /// </summary>
        public const ushort DUM_USER_TABLE_BROADCAST = 0xC004; // 广播给牌桌内用户消息

        public const ushort DUM_SYS_TABLE_BROADCAST = 0xC002; // gw发给 loginserver广播给牌桌用户消息
    }
}
