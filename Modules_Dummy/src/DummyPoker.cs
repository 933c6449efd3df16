/*
 * Defines the string keys that the Dummy card module passes through its event system, a small
 * touch-event record, and DummyPoker, which wraps one card's Transform. DummyPoker finds the
 * card's child nodes, draws its face from a packed card value, and runs its flip, deal and
 * highlight effects. A caller builds DummyPoker with the card's Transform and must call Init
 * before any other member, because Init fills every node field and wires the EventListener
 * handlers. SetPokerValue splits the value into suit and number, picks sprite names and loads them
 * from the ObjectCache atlas. Pointer input becomes PokerTouchEvent positions local to the parent
 * rect, which are passed with the card value to the callback set by BindTouchEvent.
 */
namespace Modules_Dummy
{

    using DummyWorld;
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Most keys are "DummyEvent." followed by the field name. DummyCliReady and DummyStatusReady
    /// are the exceptions: their string values differ from their field names. Senders and listeners
    /// should refer to these fields rather than retype the text.
    /// </summary>
    public class DummyEvent
    {
        /// <summary>
        /// ---请求登录
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqLogin = "DummyEvent.ReqLogin";
        /// <summary>
        /// ---请求匹配桌子
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqSwitchTable = "DummyEvent.ReqSwitchTable";
        public static readonly string ReqLogout = "DummyEvent.ReqLogout";
        /// <summary>
        /// ---请求牌
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqCard = "DummyEvent.ReqCard";
        /// <summary>
        /// ---请求生成牌
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqCreCard = "DummyEvent.ReqCreCard";
        /// <summary>
        /// ---请求任意出牌
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqDropCard = "DummyEvent.ReqDropCard";
        /// <summary>
        /// ---请求热牌
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqStoreCard = "DummyEvent.ReqStoreCard";
        /// <summary>
        /// ---请求丢弃座牌
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqDummyDiscard = "DummyEvent.ReqDummyDiscard";
        public static readonly string ReqDummyHomeFore = "DummyEvent.ReqDummyHomeFore";
        /// <summary>
        /// ---请求取消托管
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqDummyCancelAuto = "DummyEvent.ReqDummyCancelAuto";
        public static readonly string ReqDummyAutoHu = "DummyEvent.ReqDummyAutoHu";
        /// <summary>
        /// ---请求取消匹配
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqCancelMatch = "DummyEvent.ReqCancelMatch";
        /// <summary>
        /// ---退出桌子
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqHomeBack = "DummyEvent.ReqHomeBack";
        public static readonly string ReqUserTableBroadcast = "DummyEvent.ReqUserTableBroadcast";
        /// <summary>
        /// ---请求快速开始
        /// </summary>
        /// <returns></returns>
        public static readonly string ReqFastStart = "DummyEvent.ReqFastStart";
        public static readonly string ReqDummyReady = "DummyEvent.ReqDummyReady";
        /// <summary>
        /// ---通知登录代入模块成功
        /// </summary>
        /// <returns></returns>
        public static readonly string LoginSuccess = "DummyEvent.LoginSuccess";
        /// <summary>
        /// Failure key paired with LoginSuccess.
        /// </summary>
        public static readonly string LoginFail = "DummyEvent.LoginFail";
        /// <summary>
        /// ---通知登出代入模块成功
        /// </summary>
        /// <returns></returns>
        public static readonly string LogoutSuccess = "DummyEvent.LogoutSuccess";
        /// <summary>
        /// Failure key paired with LogoutSuccess.
        /// </summary>
        public static readonly string LogoutFail = "DummyEvent.LogoutFail";
        /// <summary>
        /// ---通知重连代入模块桌子成功
        /// </summary>
        /// <returns></returns>
        public static readonly string ReLoginTableSuccess = "DummyEvent.ReLoginTableSuccess";
        /// <summary>
        /// ---通知-游戏开始
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyGameStart = "DummyEvent.DummyGameStart";
        /// <summary>
        /// ---服务器返回座牌-准备游戏
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyReadyToStart = "DummyEvent.DummyReadyToStart";
        /// <summary>
        /// ---通知-游戏开始-服务器发牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyDealCard = "DummyEvent.DummyDealCard";
        /// <summary>
        /// ---通知-某玩家说话
        /// </summary>
        /// <returns></returns>
        public static readonly string DummySpeak = "DummyEvent.DummySpeak";
        /// <summary>
        /// ---2Q检测
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyShow2Q = "DummyEvent.DummyShow2Q";
        public static readonly string DummyShow2QFail = "DummyEvent.DummyShow2QFail";
        /// <summary>
        /// ---只有1个玩家时处理玩家头顶的UI状态
        /// </summary>
        /// <returns></returns>
        public static readonly string DummySpeakFirstPhrase = "DummyEvent.DummySpeakFirstPhrase";
        /// <summary>
        /// ---请求牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyRequestCard = "DummyEvent.DummyRequestCard";
        /// <summary>
        /// Failure key paired with DummyRequestCard. The other ...Fail keys sit beside their
        /// success keys in the same way.
        /// </summary>
        public static readonly string DummyRequestCardFail = "DummyEvent.DummyRequestCardFail";
        /// <summary>
        /// ---生成牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyCreateCard = "DummyEvent.DummyCreateCard";
        public static readonly string DummyCreateCardFail = "DummyEvent.DummyCreateCardFail";
        /// <summary>
        /// ---出牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyDropCard = "DummyEvent.DummyDropCard";
        public static readonly string DummyDropCardFail = "DummyEvent.DummyDropCardFail";
        /// <summary>
        /// ---埋牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummySaveCard = "DummyEvent.DummySaveCard";
        public static readonly string DummySaveCardFail = "DummyEvent.DummySaveCardFail";
        /// <summary>
        /// ---弃牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyDiscard = "DummyEvent.DummyDiscard";
        /// <summary>
        /// ---本轮游戏玩家发牌完成
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyDealCardFail = "DummyEvent.DummyDealCardFail";
        public static readonly string DummyAwardPackage = "DummyEvent.DummyAwardPackage";
        public static readonly string DummyPunishPackage = "DummyEvent.DummyPunishPackage";
        /// <summary>
        /// ---本轮游戏结束
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyGameOver = "DummyEvent.DummyGameOver";
        /// <summary>
        /// ---守家超时
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyHomeForeFail = "DummyEvent.DummyHomeForeFail";
        /// <summary>
        /// ---收到玩家托管消息
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyPlayerTrust = "DummyEvent.DummyPlayerTrust";
        /// <summary>
        /// ---聊天信息
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyUserTableBroadcast = "DummyEvent.DummyUserTableBroadcast";
        public static readonly string DummySysTableBroadcast = "DummyEvent.DummySysTableBroadcast";
        /// <summary>
        /// ---玩家入座通知
        /// </summary>
        /// <returns></returns>
        public static readonly string DummySitDown = "DummyEvent.DummySitDown";
        /// <summary>
        /// ---玩家入座失败
        /// </summary>
        /// <returns></returns>
        public static readonly string DummySitDownFail = "DummyEvent.DummySitDownFail";
        public static readonly string DummyOtherPlayerLoginTable = "DummyEvent.DummyOtherPlayerLoginTable";
        public static readonly string DummyAutoHuSucce = "DummyEvent.DummyAutoHuSucce";
        /// <summary>
        /// ---自动赢牌失败
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyAutoHuFail = "DummyEvent.DummyAutoHuFail";
        /// <summary>
        /// ---匹配中玩家入座
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyMatchingPlayerSitDown = "DummyEvent.DummyMatchingPlayerSitDown";
        /// <summary>
        /// ---匹配中玩家离开
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyMatchingPlayerLeave = "DummyEvent.DummyMatchingPlayerLeave";
        /// <summary>
        /// ---延迟说动作
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyDelaySpeak = "DummyEvent.DummyDelaySpeak";
        /// <summary>
        /// ---结算表结束
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyOntPokerGameOver = "DummyEvent.DummyOntPokerGameOver";
        /// <summary>
        /// ---玩家点击准备
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyPlayerIsReady = "DummyEvent.DummyPlayerIsReady";
        /// <summary>
        /// ---玩家点击快速开始
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyPlayerFastStart = "DummyEvent.DummyPlayerFastStart";
        /// <summary>
        /// ---快速开始倒计时
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyFastStartCountdown = "DummyEvent.DummyFastStartCountdown";
        /// <summary>
        /// ---系统提示消息
        /// </summary>
        /// <returns></returns>
        public static readonly string SysTableBroadcast = "DummyEvent.SysTableBroadcast";
        /// <summary>
        /// ---用户提示消息
        /// </summary>
        /// <returns></returns>
        public static readonly string UserTableBroadcast = "DummyEvent.UserTableBroadcast";
        /// <summary>
        /// ---玩家点击快速开始失败
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyPlayerFastStartFaill = "DummyEvent.DummyPlayerFastStartFaill";
        /// <summary>
        /// ---清除快速开始倒计时
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyClearStartCountdown = "DummyEvent.DummyClearStartCountdown";
        /// <summary>
        /// ---存牌区点击
        /// </summary>
        /// <returns></returns>
        public static readonly string DummySaveCardRegionClick = "DummyEvent.DummySaveCardRegionClick";
        /// <summary>
        /// ---生成牌区点击
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyCreateCardSwitch = "DummyEvent.DummyCreateCardSwitch";
        /// <summary>
        /// ---放牌区点击
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyLayCardSwitch = "DummyEvent.DummyLayCardSwitch";
        /// <summary>
        /// ---收到惩罚是检测是否有惩罚
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyCheckIsPunish = "DummyEvent.DummyCheckIsPunish";
        /// <summary>
        /// ---请求延迟存牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyReqDelaySpeak = "DummyEvent.DummyReqDelaySpeak";
        /// <summary>
        /// 请求结算表记录
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyReqPokerRecord = "DummyEvent.DummyReqPokerRecord";
        public static readonly string DummyReturnTable = "DummyEvent.DummyReturnTable";
        /// <summary>
        /// 请求取消自动操作
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyCancelUseAutoComplete = "DummyEvent.DummyCancelUseAutoComplete";
        /// <summary>
        ///确认使用自动赢牌
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyConfirmUseAutoComplete = "DummyEvent.DummyConfirmUseAutoComplete";
        /// <summary>
        /// 是否清空快速开始请求队列
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyEmptyReadyQyeue = "DummyEvent.DummyEmptyReadyQyeue";
        /// <summary>
        /// 展示胡牌牌型动画
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyShowHuCardEnd = "DummyEvent.DummyShowHuCardEnd";
        public static readonly string DummyPlayGetHandCardAnimEnd = "DummyEvent.DummyPlayGetHandCardAnimEnd";
        /// <summary>
        /// 播放手牌减分动画
        /// </summary>
        /// <returns></returns>
        public static readonly string DummyPlayMinusScoreHandCard = "DummyEvent.DummyPlayMinusScoreHandCard";
        /// <summary>
        /// The value is "DummyEvent.EVT_CLI_READY", not "DummyEvent.DummyCliReady", so a listener
        /// built from the field name would not match.
        /// </summary>
        public static readonly string DummyCliReady = "DummyEvent.EVT_CLI_READY";
        /// <summary>
        /// The value is "DummyEvent.STATUS_READY", which also breaks the field-name pattern.
        /// </summary>
        public static readonly string DummyStatusReady = "DummyEvent.STATUS_READY";

        public static readonly string DummyQuitToLobby = "DummyEvent.DummyQuitToLobby";

        public static readonly string DummySwitchTable = "DummyEvent.DummySwitchTable";

        public static readonly string DummyChackAutoOperate = "DummyEvent.DummyChackAutoOperate";

        public static readonly string DummySeatStandUpEnd = "DummyEvent.DummySeatStandUpEnd";
    }
}


namespace Modules_Dummy
{
    using DummyWorld;
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    /// <summary>
    /// Carries one pointer event from a card. The name is "begin", "move", "end" or "click", as set
    /// by CreatPointerEvent. x and y are the pointer position in the local space of the card's
    /// parent RectTransform.
    /// </summary>
    public class PokerTouchEvent
    {
        public string name;
        public float x;
        public float y;
    }
    
    
    /// <summary>
    /// This is a plain class, not a MonoBehaviour. It reaches Unity objects through the wrapped
    /// Transform, and its own transform and gameObject properties stand in for the component ones.
    /// </summary>
    public class DummyPoker
    {

        /// <summary>
        /// Back face. ShowBackNode only turns this on; ShowFrontNode turns it off.
        /// </summary>
        private Transform _backBg;
        /// <summary>
        /// Front face. FlipPoker reads its active state to decide whether a flip is needed.
        /// </summary>
        private Transform _frontBg;

        /// <summary>
        /// Parent of the three face images: big suit, small suit and number.
        /// </summary>
        private Transform _content;

        private Transform _bigType;

        private Transform _smallType;

        private Transform _number;

        /// <summary>
        /// Overlay shown by CheckDummySpecialCard for the two special values.
        /// </summary>
        private Transform _dummySpecialCardBg;

        /// <summary>
        /// Save-region background whose sprite is chosen by ShowDummySaveCard.
        /// </summary>
        private Transform _dummySaveCardBg;

        /// <summary>
        /// Spine graphic under the front face, driven by ShowDummyFirstCardIcon and
        /// PlayDummyFirstCardAnim.
        /// </summary>
        private SkeletonGraphic _dummyFristCardAnim;

        /// <summary>
        /// Spine graphic directly under the card root, driven by PlayDummyHuCardAnim.
        /// </summary>
        private SkeletonGraphic _dummyShowWinCardAnim;

        /// <summary>
        /// Cover node. GetPokerCoverActive reads it back.
        /// </summary>
        private Transform _pokerCover;

        // 扑克牌上挪的像素
        private Vector2 _deltaTypePos = new Vector2(9.6f, -16.6f);

        /// <summary>
        /// Big-suit position for numbers 10 and below. _deltaTypePos, used above 10, sits 8.4 units
        /// higher (-16.6 against -25).
        /// </summary>
        private Vector2 _narmolTypePos = new Vector2(9.6f, -25f);


        /// <summary>
        /// Suit codes compared against value &gt;&gt; 4 in UpdateBigTypeSpriteName. Any other suit
        /// leaves every sprite name empty, so the face images receive null sprites.
        /// </summary>
        const int _pokerTypeDiamond = 1; // 方块
        const int _pokerTypeClud = 2; // 梅花
        const int _pokerTypeHeart = 3; // 红桃
        const int _pokerTypeSpade = 4; // 黑桃

        // 扑克值 1Q
        private int pokerValue;

        /// <summary>
        /// Compared against the whole packed value, not against its suit or number, in
        /// CheckDummySpecialCard and ShowDummySaveCard.
        /// </summary>
        private int _dummySpecialCard2 = 34;
        private int _dummySpecialCardQ = 76;
        // 花色 1方块
        private int _suit = -1;
        // 点数 CardNumber.Q
        private int _pokerNum = -1;

        //存牌的花色顺序
        private List<string> _narmolSaveCardSpritesName = new List<string>(){
            "card_front_green","card_front_orange","card_front_purple","card_front_blue"
        };
        /// <summary>
        /// Indexed in parallel with _narmolSaveCardSpritesName. Both lists must keep the same
        /// length and colour order, because ShowDummySaveCard bounds-checks only the normal list.
        /// </summary>
        private List<string> _specialSaveCardSpritesName = new List<string>(){
            "save_card_special_green","save_card_special_orange","save_card_special_purple","save_card_special_blue"
        };

        /// <summary>
        /// Set by BindTouchEvent. Until then every pointer handler does nothing, because each one
        /// uses ?.Invoke.
        /// </summary>
        private Action<PokerTouchEvent, int> _dummyPokerMoveCallback;

        /// <summary>
        /// The card's parent rect, taken in Init. Touch positions are converted into its local
        /// space.
        /// </summary>
        private RectTransform _dummySeatPokerRect;
        /// <summary>
        /// Only stores the Transform. Node fields stay null until Init runs, so SetPokerValue or
        /// any show/hide call made earlier throws NullReferenceException.
        /// </summary>
        public DummyPoker(Transform t)
        {
            _pokerTransform = t;
        }

        /// <summary>
        /// Filled by UpdateBigTypeSpriteName. A negative value returns early there, so these names
        /// keep the previous card's sprites.
        /// </summary>
        private string _bigTypeSpriteName;
        private string _smallTypeSpriteName;
        private string _numberSpriteName;

        /// <summary>
        /// Atlas name passed to ObjectCache.GetAltasSprite for every face and save sprite.
        /// </summary>
        private const string _pokerAltasName = "HotFix_Dummy_Card";
        private ObjectCache _pokerAssetCache;
        /// <summary>
        /// Activates the card first, then finds nodes by fixed child names. If DummyFistCardAnim or
        /// ShowWinCard is absent, the GetComponent call on the null result throws before the
        /// handlers are wired.
        /// </summary>
        public void Init()
        {

            Show();
            // 拿到背景
            _backBg = this.transform.Find("BackBg");
            _frontBg = this.transform.Find("FrontBg");

            _content = _frontBg.Find("Content");

            // 扑克牌的大花色节点
            _bigType = _content.Find("VarietyBig");
            // 扑克牌的小花色节点
            _smallType = _content.Find("VarietySmall");
            // 数字节点
            _number = _content.Find("Number");
            _dummySpecialCardBg = _frontBg.Find("DummySpecialBlack");
            _dummySaveCardBg = _frontBg.Find("DummySaveBlack");
            _dummyFristCardAnim = _frontBg.Find("DummyFistCardAnim").GetComponent<SkeletonGraphic>();
            _dummyShowWinCardAnim = transform.Find("ShowWinCard").GetComponent<SkeletonGraphic>();
            _pokerCover = transform.Find("PokerCover");

            // The ObjectCache must sit on the card root itself; GetPokerSprite uses it for every
            // sprite lookup.
            _pokerAssetCache = transform.GetComponent<ObjectCache>();
            _dummySeatPokerRect = transform.parent.GetComponent<RectTransform>();

            // Handlers are assigned, not added, so calling Init again replaces them rather than
            // stacking them. OnPointerDown and OnBeginDrag both report "begin", so a press
            // followed by a drag yields two "begin" events.
            var touchEvent = transform.GetComponent<EventListener>();
            touchEvent.mOnBeginDragHandler = OnBeginDrag;
            touchEvent.mOnEndDragHandler = OnEndDrag;
            touchEvent.mOnDragHandler = OnDrag;
            touchEvent.mOnPointerDownHandler = OnPointerDown;
            touchEvent.mOnPointerUpHandler = OnPointerUp;
        }

        private Transform _pokerTransform;
        /// <summary>
        /// 本地节点的方法
        /// </summary>
        /// <value></value>
        public new Transform transform { get { return _pokerTransform; } set { _pokerTransform = value; } }


        /// <summary>
        /// Read through transform, so it follows whatever Transform is currently bound.
        /// </summary>
        public new GameObject gameObject { get { return transform.gameObject; } }

        public void Show()
        {
            this.transform.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// 根据数值计算出扑克的花色
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetPokerSuit(int value)
        {
            // The bits above the low four hold the suit. For example, 0x3C (60) >> 4 = 3, which
            // matches _pokerTypeHeart.
            return value >> 4;
        }

        /// <summary>
        /// The low four bits hold the number, 0 to 15, and 14 and 15 are reduced by 13. For
        /// example, 0x3C gives 12, while 0x1E (30) gives 14 and then 1.
        /// </summary>
        public static int GetPokerNum(int value)
        {
            int pokerNum = value & 0xF;

            if (pokerNum > 13) pokerNum = pokerNum - 13;

            return pokerNum;
        }

        public int GetPokerValue()
        {
            return pokerValue;
        }

        /// <summary>
        /// Redraws the face only. The special overlay, save background and cover are handled by
        /// CheckDummySpecialCard, ShowDummySaveCard and the cover methods, not here.
        /// </summary>
        public void SetPokerValue(int value)
        {

            pokerValue = value;

            // 设置花色
            _suit = GetPokerSuit(value);
            // 设置点数
            _pokerNum = GetPokerNum(value);
            // 获取花色的名字
            UpdateBigTypeSpriteName();
            var _bigTypeImg = _bigType.GetComponent<Image>();

            // Numbers above 10 lift the big suit. For example, 12 puts it at (9.6, -16.6), while 7
            // puts it at (9.6, -25).
            _bigTypeImg.transform.localPosition = _pokerNum > 10 ? _deltaTypePos : _narmolTypePos;

            _bigTypeImg.sprite = GetPokerSprite(_bigTypeSpriteName);
            // Each image is resized to its sprite's own size, because the sprite picked for one
            // value can differ in size from another.
            _bigTypeImg.SetNativeSize();

            var _smallTypeImg = _smallType.GetComponent<Image>();
            _smallTypeImg.sprite = GetPokerSprite(_smallTypeSpriteName);
            _smallTypeImg.SetNativeSize();

            var _numberImg = _number.GetComponent<Image>();
            _numberImg.sprite = GetPokerSprite(_numberSpriteName);
            _numberImg.SetNativeSize();


        }

        /// <summary>
        /// Returns at once while the front is showing, so repeated calls do not replay. Otherwise
        /// it squeezes X to 0 over 0.15 s, swaps faces while the card is edge-on, and widens back
        /// to 1, taking 0.3 s in total.
        /// </summary>
        public void FlipPoker()
        {
            if (_frontBg.gameObject.activeSelf)
            {
                return;
            }
            var seq = DOTween.Sequence();
            seq.Append(transform.DOScaleX(0, 0.15f));
            seq.AppendCallback(ShowFrontNode);
            seq.Append(transform.DOScaleX(1, 0.15f));
            seq.PlayForward();
        }

        public void ShowFrontNode()
        {
            _backBg.gameObject.SetActive(false);
            _frontBg.gameObject.SetActive(true);
        }

        /// <summary>
        /// Leaves _frontBg untouched. FlipPoker still returns early while the front is active, so
        /// this alone does not make the card flippable again.
        /// </summary>
        public void ShowBackNode()
        {
            _backBg.gameObject.SetActive(true);
        }

        public void ShowPokerCover()
        {
            _pokerCover.gameObject.SetActive(true);
        }

        public void HidePokerCover()
        {
            _pokerCover.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses activeInHierarchy, so it returns false whenever the whole card is hidden, even if
        /// the cover node itself is active.
        /// </summary>
        public bool GetPokerCoverActive()
        {
            return _pokerCover.gameObject.activeInHierarchy;
        }
        /// <summary>
        /// Compact layout that hides the big suit and enlarges and moves the small suit and number.
        /// SetPokerValue later resets the big suit's position but not its active state or the
        /// scales set here.
        /// </summary>
        public void SeatDummyRegionStatus()
        {
            _bigType.gameObject.SetActive(false);
            _smallType.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            _number.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            _smallType.transform.localPosition = new Vector2(-22f, -4f);
            _number.transform.localPosition = new Vector2(-24f, 39f);
        }

        /// <summary>
        /// Leaves all three names unchanged when suit or number is negative. The names are cleared
        /// before the switch, so an unmatched suit ends with empty names. For example, suit 3 with
        /// number 12 gives "card_variety_big_red_heart_12", "card_value_big_red_12" and
        /// "card_variety_small_red_heart".
        /// </summary>
        private void UpdateBigTypeSpriteName()
        {

            if (_suit < 0 || _pokerNum < 0)
            {
                return;
            }
            _bigTypeSpriteName = "";
            _numberSpriteName = "";
            _smallTypeSpriteName = "";
            switch (_suit)
            {
                case _pokerTypeDiamond:
                    _bigTypeSpriteName = _pokerNum > 10 && _pokerNum < 14 ? ("card_variety_big_red_diamond_" + _pokerNum) : "card_variety_big_red_diamond";
                    _numberSpriteName = "card_value_big_red_" + _pokerNum;
                    _smallTypeSpriteName = "card_variety_small_red_diamond";
                    break;
                case _pokerTypeClud:
                    _bigTypeSpriteName = _pokerNum > 10 && _pokerNum < 14 ? ("card_variety_big_black_club_" + _pokerNum) : "card_variety_big_black_club";
                    _numberSpriteName = "card_value_big_black_" + _pokerNum;
                    _smallTypeSpriteName = "card_variety_small_black_club";
                    break;
                case _pokerTypeHeart:
                    _bigTypeSpriteName = _pokerNum > 10 && _pokerNum < 14 ? ("card_variety_big_red_heart_" + _pokerNum) : "card_variety_big_red_heart";
                    _numberSpriteName = "card_value_big_red_" + _pokerNum;
                    _smallTypeSpriteName = "card_variety_small_red_heart";
                    break;
                case _pokerTypeSpade:
                    _bigTypeSpriteName = _pokerNum > 10 && _pokerNum < 14 ? ("card_variety_big_black_spade_" + _pokerNum) : "card_variety_big_black_spade";
                    _numberSpriteName = "card_value_big_black_" + _pokerNum;
                    _smallTypeSpriteName = "card_variety_small_black_spade";
                    break;
            }
        }

        private Sprite GetPokerSprite(string name)
        {

            // An empty name skips the cache lookup and yields a null sprite, which the face Image
            // then receives.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return _pokerAssetCache.GetAltasSprite(_pokerAltasName, name);
        }

        /// <summary>
        /// Call after SetPokerValue, because it tests the stored pokerValue.
        /// </summary>
        public void CheckDummySpecialCard()
        {
            if (pokerValue == _dummySpecialCard2 || pokerValue == _dummySpecialCardQ)
            {
                ShowDummySpecialCard();
            }
            else
            {
                HideDummySpecialCard();
            }
        }
        public void ShowDummySpecialCard()
        {
            _dummySpecialCardBg.gameObject.SetActive(true);
        }

        public void HideDummySpecialCard()
        {
            _dummySpecialCardBg.gameObject.SetActive(false);
        }

        public void ShowDummyFirstCardIcon()
        {
            // Logs the graphic first, then returns quietly when it is missing. Otherwise it plays
            // "play2" once, without the "play1" intro that PlayDummyFirstCardAnim uses.
            CDebug.Log(DebugType.Normal, "[DummyPoker ShowDummyFirstCardIcon] _dummyFristCardAnim = {0}", _dummyFristCardAnim);
            if (_dummyFristCardAnim == null) return;
            _dummyFristCardAnim.gameObject.SetActive(true);
            _dummyFristCardAnim.AnimationState.SetAnimation(0, "play2", false);
        }
        public void HideDummyFirstCardIcon()
        {
            _dummyFristCardAnim.gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示存牌的背景
        /// </summary>
        /// <param name="index"></param>
        public void ShowDummySaveCard(int index)
        {
            // Any index outside the four colour slots (0 to 3) leaves the save background as it
            // was.
            if (index < 0 || index >= _narmolSaveCardSpritesName.Count)
            {
                return;
            }
            // 需要显示的图片
            var _dummySaveSprite = GetPokerSprite(_narmolSaveCardSpritesName[index]);

            //是拽或者2的时候的颜色
            if (pokerValue == _dummySpecialCard2 || pokerValue == _dummySpecialCardQ)
            {
                _dummySaveSprite = GetPokerSprite(_specialSaveCardSpritesName[index]);
                // The special save sprite is used instead of the separate special overlay, so the
                // overlay is hidden here.
                _dummySpecialCardBg.gameObject.SetActive(false);
            }

            _dummySaveCardBg.GetComponent<Image>().sprite = _dummySaveSprite;
            _dummySaveCardBg.gameObject.SetActive(true);
        }

        /// <summary>
        /// Turns the card about Y in two halves of animTime: first to -90 with the back showing,
        /// then, after swapping to the front, on to -180. When it finishes it resets the rotations
        /// and pivot, moves to targetPos, sends the card to the first sibling slot and then runs
        /// the callback.
        /// </summary>
        public void DealDummyFirstCardAnim(Vector3 targetPos, float animTime, System.Action callback = null)
        {
            CDebug.Log(DebugType.Normal, "[Poker DealDummyFirstCardAnim] targetX = {0} animTime = {1} ", targetPos, animTime);
            this.ShowBackNode();
            // A pivot of (1, 0) makes the card turn about its bottom-right corner rather than its
            // centre during the flip.
            this.transform.GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
            // A large index moves the card to the end of its siblings, so it draws above them
            // while turning.
            this.transform.SetSiblingIndex(999);
            this.transform.DOLocalRotate(new Vector3(0, -90, 0), animTime * 0.5f, RotateMode.Fast).OnComplete(() =>
            {
                this.ShowFrontNode();
                this._frontBg.transform.localRotation = new Quaternion(0f, 180.0f, 0f, 0);
                this.transform.DOLocalRotate(new Vector3(0, -180, 0), animTime * 0.5f, RotateMode.Fast).OnComplete(() =>
                {
                    this._frontBg.transform.localRotation = Quaternion.identity;
                    this.transform.localRotation = Quaternion.identity;
                    this.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                    this.transform.localPosition = targetPos;
                    // Once settled, the card goes back behind its siblings.
                    this.transform.SetSiblingIndex(0);
                    callback?.Invoke();
                });
            });
        }

        /// <summary>
        /// "play2" starts from the AnimationState's Event callback, so it follows an animation
        /// event raised during "play1" rather than the end of "play1".
        /// </summary>
        public void PlayDummyFirstCardAnim()
        {
            _dummyFristCardAnim.gameObject.SetActive(true);
            _dummyFristCardAnim.AnimationState.SetAnimation(0, "play1", false);
            _dummyFristCardAnim.AnimationState.Event += (trackEntry, e) =>
            {
                _dummyFristCardAnim.AnimationState.SetAnimation(0, "play2", false);
            };
        }

        /// <summary>
        /// The caller supplies the Spine animation name, and it plays once without looping.
        /// </summary>
        public void PlayDummyHuCardAnim(string name)
        {
            _dummyShowWinCardAnim.gameObject.SetActive(true);
            _dummyShowWinCardAnim.AnimationState.SetAnimation(0, name, false);
        }

        public void BindTouchEvent(Action<PokerTouchEvent, int> callback)
        {

            // Enables raycasting on the front image so that presses over the face reach the card's
            // EventListener. Only one callback is kept, so binding again replaces the earlier one.
            _frontBg.GetComponent<Image>().raycastTarget = true;
            _dummyPokerMoveCallback = callback;
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            _dummyPokerMoveCallback?.Invoke(CreatPointerEvent("end", eventData), pokerValue);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dummyPokerMoveCallback?.Invoke(CreatPointerEvent("begin", eventData), pokerValue);
        }

        public void OnDrag(PointerEventData eventData)
        {
            _dummyPokerMoveCallback?.Invoke(CreatPointerEvent("move", eventData), pokerValue);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _dummyPokerMoveCallback?.Invoke(CreatPointerEvent("begin", eventData), pokerValue);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Every release reports "click", including one that ends a drag, so a drag also yields
            // both "end" and "click".
            _dummyPokerMoveCallback?.Invoke(CreatPointerEvent("click", eventData), pokerValue);
        }

        private PokerTouchEvent CreatPointerEvent(string name, PointerEventData eventData)
        {
            Vector2 uiOffsetPos;
            // Uses enterEventCamera for the conversion. For an overlay canvas that camera is null,
            // which this Unity utility accepts for screen-space overlay.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_dummySeatPokerRect, eventData.position, eventData.enterEventCamera, out uiOffsetPos);
            PokerTouchEvent touchEvent = new PokerTouchEvent()
            {
                name = name,
                x = uiOffsetPos.x,
                y = uiOffsetPos.y
            };
            return touchEvent;
        }
    }
}
