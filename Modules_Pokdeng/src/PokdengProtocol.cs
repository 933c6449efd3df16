/*
 * Numeric command codes for the Pokdeng wire protocol, grouped into client requests, server
 * replies and broadcasts, and table broadcasts. PokdengSocket stamps these values onto outgoing
 * packets and uses them as dictionary keys to route incoming packets to decoders or failure
 * events. Each value must therefore match the server's number exactly. Within one routing table no
 * two entries can share a code.
 */
using UnityEngine;

namespace Modules_Pokdeng
{
    /// <summary>
    /// Holds only const ushort fields. C# compiles const values into every assembly that reads
    /// them, so changing a value needs those assemblies rebuilt too.
    /// </summary>
    public class PokdengProtocol
    {
        #region 0x80XX 新增请求命令
        /// <summary>
        /// Client requests sit in 0x80xx, and many share their low byte with the server answer in
        /// 0x90xx. For example POK_CLI_BET 0x8008 pairs with POK_BROADCAST_BET 0x9008 and
        /// POK_SVR_BET_FAIL 0x9009.
        /// </summary>
        public const ushort POK_CLI_LOGIN                       = 0x8000;       // 玩家请求登录
        public const ushort POK_CLI_LOGOUT                      = 0x8002;       // 玩家请求退出
        public const ushort POK_CLI_BET                         = 0x8008;       // 玩家下注
        public const ushort POK_CLI_REQ_CARD                    = 0x800c;       // 玩家跟牌
        public const ushort POK_CLI_DONOT_REQ_CARD              = 0x800e;       // 玩家不跟牌（停牌）
        /// <summary>
        /// PokdengSocket sends this code under two event names, ReqPlayerPok and ReqPok, so both
        /// produce the same 0x8010 packet.
        /// </summary>
        public const ushort POK_CLI_POK                         = 0x8010;       // 玩家开乌（亮第三张牌）
        public const ushort POK_CLI_PK                          = 0x8012;       // 玩家比牌
        public const ushort POK_CLI_READY                       = 0x8018;       // 玩家准备
        /// <summary>
        /// This request goes through PokdengSocket.OnSwitchTable rather than the generic encoder,
        /// because that method also raises the set-game-id event before sending.
        /// </summary>
        public const ushort POK_CLI_SWITCH                      = 0x801c;       // 玩家请求换桌
        public const ushort POK_USER_CLI_TABLE_BROADCAST        = 0x801e;       // 玩家大厅请求获取开桌信息
        public const ushort POK_CLI_HOME_FORE                   = 0x8024;       // 玩家请求返回大厅
        public const ushort POK_CLI_PREEMPT_BANKER              = 0x8026;       // 玩家抢庄请求
        /// <summary>
        /// Source order is not numeric order (0x8040 sits between 0x8026 and 0x8034). Only the
        /// values matter, so check the whole list for clashes when adding a code.
        /// </summary>
        public const ushort POK_CLI_CANCEL_PREEMPT_BANKER       = 0x8040;       // 玩家取消抢庄请求
        public const ushort POK_CLI_RACE_RESULT_ACK             = 0x8034;       // 玩家发送收到竞速模式结果包
        public const ushort POK_CLI_STAND_UP                    = 0x803a;       // 玩家站起
        public const ushort POK_CLI_SIT_DOWN                    = 0x803c;       // 玩家坐下
        public const ushort POK_CLI_REFUSE_PREEMPT_BANKER       = 0x8042;       // 玩家取消上庄抢庄
        public const ushort POK_CLI_PREEMPT_BANKER_LIST         = 0x8064;       // 玩家请求上庄列表
        public const ushort POK_CLI_DRAW_CARD                   = 0x8068;       // 玩家发牌动画播完
        public const ushort POK_CLI_REPEAT_BET                  = 0x806a;       // 玩家重复投注
        public const ushort POK_CLI_MAX_BET                     = 0x806c;       // 玩家最大投注
        #endregion

        #region 0x90XX 新增响应命令
        /// <summary>
        /// Server replies sit in 0x90xx. Each failure code in PokdengSocket's failure table is odd
        /// and usually one above its success or broadcast code, e.g. login success 0x9000 and login
        /// failure 0x9001. All of those failures decode as PokdengRequestFailData.
        /// </summary>
        public const ushort POK_SVR_LOGIN_SUCC                  = 0x9000;       // 服务器回复登录成功
        public const ushort POK_SVR_LOGIN_FAIL                  = 0x9001;       // 服务器回复登录失败
        public const ushort POK_SVR_LOGOUT_SUCC                 = 0x9002;       // 服务器回复退出成功
        public const ushort POK_SVR_LOGOUT_FAIL                 = 0x9003;       // 服务器回复退出失败
        public const ushort POK_BROADCAST_GAME_START            = 0x9004;       // 服务器广播游戏开始
        public const ushort POK_BROADCAST_SPEAK                 = 0x9006;       // 服务器广播玩家发言
        public const ushort POK_BROADCAST_BET                   = 0x9008;       // 服务器广播玩家下注
        public const ushort POK_SVR_BET_FAIL                    = 0x9009;       // 服务器回复下注失败
        public const ushort POK_BROADCAST_DEAL_CARDS            = 0x900a;       // 服务器广播发前两张牌
        public const ushort POK_BROADCAST_DEAL_ONE_CARD         = 0x900c;       // 服务器广播发第三张牌
        public const ushort POK_BROADCAST_DONOT_REQ_CARD        = 0x900e;       // 服务器广播跟牌（停牌）
        public const ushort POK_SVR_DONOT_REQ_CARD_FAIL         = 0x900f;       // 服务器回复不跟牌失败
        public const ushort POK_BROADCAST_POK                   = 0x9010;       // 服务器广播开乌（亮第三张牌）
        public const ushort POK_SVR_POK_FAIL                    = 0x9011;       // 服务器回复开乌失败
        public const ushort POK_BROADCAST_PK_RESULT             = 0x9012;       // 服务器广播比牌
        public const ushort POK_SVR_PK_REQ_FAIL                 = 0x9013;       // 服务器回复比牌失败
        public const ushort POK_BROADCAST_GAME_OVER             = 0x9014;       // 服务器广播游戏结束
        /// <summary>
        /// READY_TO_START and QUICK_READY_TO_START (0x9028) decode to the same
        /// PokdengReadyToStartData but raise different events, so listeners can tell a normal
        /// countdown from one that skips the deal animation.
        /// </summary>
        public const ushort POK_BROADCAST_READY_TO_START        = 0x9016;       // 服务器广播倒计时开始
        public const ushort POK_BROADCAST_PLAYER_IS_READY       = 0x9018;       // 服务器广播玩家准备
        public const ushort POK_SVR_READY_REQ_FAIL              = 0x9019;       // 服务器回复准备失败
        public const ushort POK_BROADCAST_PLAYER_LOGIN          = 0x901a;       // 服务器广播游戏玩家
        public const ushort POK_SVR_POK_SPEAK                   = 0x9022;       // 服务器喊话(有3个赢法（包含4个特殊赢法）)
        public const ushort POK_SVR_PREEMPT_BANKER_RESULT       = 0x9026;       // 服务器回抢庄的结果-失败庄家未变化
        public const ushort POK_SVR_PREEMPT_BANKER_FAIL         = 0x9027;       // 服务器回玩家抢庄-失败
        public const ushort POK_BROADCAST_QUICK_READY_TO_START  = 0x9028;       // 服务器广播跳过发牌动画
        public const ushort POK_SVR_RACE_USER_RANK              = 0x902a;       // 服务器回复当前竞速模式的排名
        /// <summary>
        /// RACE_BLIND and RACE_ALLOCATE_TABLE (0x902e) are both routed to the RaceBlind event with
        /// the same data type. A listener therefore cannot tell them apart by event name.
        /// </summary>
        public const ushort POK_BROADCAST_RACE_BLIND            = 0x902c;       // 服务器回复比盲广播
        public const ushort POK_BROADCAST_RACE_ALLOCATE_TABLE   = 0x902e;       // 服务器回复转桌广播
        public const ushort POK_BROADCAST_RACE_ALLOCATE_TABLE_END = 0x9030;     // 服务器回复转桌结束广播
        public const ushort POK_SVR_CANCEL_PREEMPT_BANKER_FAIL  = 0x9031;       // 服务器回玩家取消抢庄
        public const ushort POK_BROADCAST_RACE_USER_STAND_UP    = 0x9032;       // 服务器回复站起比盲广播
        public const ushort POK_SVR_USER_RACE_RESULT            = 0x9034;       // 服务器回复竞速模式结果
        public const ushort POK_SVR_USER_RACE_START_COUNTDOWN   = 0x9036;       // 服务器回复开始倒计时
        public const ushort POK_BROADCAST_RACE_END              = 0x9038;       // 服务器回复竞速模式结束
        public const ushort POK_BROADCAST_USER_STAND_UP         = 0x903a;       // 服务器广播玩家站起
        public const ushort POK_BROADCAST_USER_STAND_UP_FAIL    = 0x903b;       // 服务器广播玩家站起失败
        public const ushort POK_SVR_SIT_DOWN_FAIL               = 0x903d;       // 服务器回复玩家坐下失败
        public const ushort POK_SVR_CANCEL_PREEMPT_BANKER_RESULT       = 0x9040;       // 玩家取消抢庄
        public const ushort POK_SVR_CANCEL_PREEMPT_BANKER_RESULT_FAIL  = 0x9041;       // 玩家取消抢庄失败
        public const ushort POK_SVR_NOTIFY_BANKER_AUTO_BUYIN    = 0x9048;       // 通知庄家已经自动下注
        public const ushort POK_SVR_NOTIFY_BANKER_NOT_ENOUGH    = 0x9049;       // 通知庄家金额不足
        public const ushort SVR_HOME_FORE_FAIL                  = 0x9025;       // 服务器返回返回大厅失败
        public const ushort POK_SYS_TABLE_BROADCAST             = 0x2210;       // 玩家大厅请求获取开桌信息(系统广播OBJ_SYS)
        public const ushort POK_BROADCAST_PREEMPT_RESULT        = 0x9044;       // 服务器广播玩家抢庄结果
        public const ushort POK_SVR_REFUSE_PREEMPT_BANKER_SUCC  = 0x9042;       // 服务器回玩家取消抢庄
        public const ushort POK_SVR_REFUSE_PREEMPT_BANKER_FAIL  = 0x9043;       // 服务器回玩家取消抢庄
        public const ushort POK_BROADCAST_ASK_FOR_CARD          = 0x9046;       // 服务器广播玩家询问是否跟牌
        public const ushort POK_SVR_PREEMPT_BANKER_LIST_SUCC    = 0x9064;       // 服务器回玩家上庄列表
        public const ushort POK_SVR_PREEMPT_BANKER_LIST_FAIL    = 0x9065;       // 服务器回玩家上庄列表失败
        /// <summary>
        /// The deal sequence uses three codes. 0x9070 carries the deal data, the client answers
        /// with POK_CLI_DRAW_CARD (0x8068) once its animation ends, and 0x9068 broadcasts that the
        /// animation phase is finished.
        /// </summary>
        public const ushort POK_SVR_START_DRAW_CARD             = 0x9070;       // 服务器广播开始发牌数据
        public const ushort POK_SVR_START_DRAW_CARD_FINISH      = 0x9068;       // 服务器广播发牌动画结束
        public const ushort POK_SVR_REPEAT_BET_FAIL             = 0x906b;       // 服务器返回重复下注失败
        public const ushort POK_SVR_MAX_BET_FAIL                = 0x906d;       // 服务器返回最大下注失败
        #endregion

        /// <summary>
        /// The 0xC0xx codes are table broadcasts. PokdengSocket uses USER_TABLE_BROADCAST both as
        /// the outgoing request code and as the incoming response key, so one value serves both
        /// directions.
        /// </summary>
        public const ushort SYS_TABLE_BROADCAST                 = 0xC002;       // 系统桌子广播
        public const ushort USER_TABLE_BROADCAST                = 0xC004;   // 玩家大厅请求获取开桌信息
    }
}
