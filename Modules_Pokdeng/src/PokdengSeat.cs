/*
 * Drives one seat of the Pokdeng table UI. The constructor takes the seat node and its separate
 * bet node, and Init looks up fixed child names, builds the avatar, clock and shown-hand helpers,
 * and wires the click and Spine event handlers. Assigning Player fills in the name, chips and
 * avatar and places the shown hand, while VirtualSeatId picks the table side for the face-down
 * cards and the bet label. During a round the caller drives deals, reveals, result animations and
 * chip deltas through the seat, which passes face-up card work to PokdengShowPoker and tweens the
 * face-down cards itself with DOTween. ResetSeatStatus and ClearData return the seat to a bare
 * state between rounds or when a player stands up.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using Modules_Lobby;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng{
    public class PokdengSeat
    {
        /// <summary>
        /// Taken from the seat node in the constructor and exposed so callers can read the seat's
        /// layout rectangle.
        /// </summary>
        public RectTransform rectTransform;
        //座位节点
        Transform _seatTransform;
        //筹码下注
        Transform _betTransform;
        //可以坐下节点
        Transform _emptyNode;
        //信息节点
        Transform _infoNode;
        //玩家信息节点
        Transform _userInfoNode;
        //方向节点
        Transform _arrowNode;
        //头像节点
        Transform _avatarNode;
        //等待节点
        Transform _waittingNode;
        /// <summary>
        /// Ask-card and no-ask-card flags are mutually exclusive: ShowAskCardFlag turns exactly one
        /// on, and HideAskCardFlag turns both off.
        /// </summary>
        Transform _askCardNode;
        Transform _noAskCardNode;
        //头像
        Modules_Lobby.Avatar _avatar;
        //名字
        Text _userName;
        //玩家金额
        Text _userChipsText;

        //坐下按钮
        Button _sitDownBtn;
        //玩家信息
        Button _userInfoBtn;
        //发牌Node
        List<Transform> _dealPokerList;
        /// <summary>
        /// Parent of the face-down cards; its CanvasGroup alpha shows or hides them all at once,
        /// and _dealPokerList holds its children in sibling order, so list index equals the card
        /// round 0 to 2 used in Deal.
        /// </summary>
        Transform _dealPokerNode;
        //翻出来的牌Node
        Transform _showPokerNode;
        //下注
        Text _betChipsText;
        //差额
        Text _detalChipsText;
        //赢
        Text _winChipsText;
        //输
        Text _lostChipsText;
        //下注筹码图标
        Transform _betIcon;
        //胜利动画
        SkeletonGraphic _gameResultAnim;
        //下方文字动画
        SkeletonGraphic _winAnim;
        /// <summary>
        /// Started with "play1" by ShowMaxWinAnim; its "over" event switches it to "play2" in
        /// MaxWinAnimEvent.
        /// </summary>
        SkeletonGraphic _maxWinAnim;
        PokdengSeatClock _seatClock;
        PokdengShowPoker _showPoker;
        /// <summary>
        /// Last value passed to SetUserChips, exposed through UserChips and set to 0 by ClearData.
        /// </summary>
        ulong _userChips;
        /// <summary>
        /// Indexes PokdengConfig.setaPos and betPos; values up to 4 use the left-side layout for
        /// face-down cards and bet text, higher values the mirrored layout.
        /// </summary>
        public int VirtualSeatId { get; private set; }
        public Transform BetTransform{
            get{ return _betTransform; }
        }
        private List<Vector3> _endPos = new List<Vector3>();
        public byte SeatId { get; private set; }
        /// <summary>
        /// Init runs at once, so both transforms must already hold every child Init looks up; a
        /// missing child makes Find return null and the following GetComponent call throw.
        /// </summary>
        public PokdengSeat(Transform setTr, Transform betTr)    {
            _seatTransform = setTr;
            _betTransform = betTr;
            rectTransform = _seatTransform.GetComponent<RectTransform>();
            Init();
        }
        ///初始化
        public void Init(){
            _emptyNode = _seatTransform.Find("emptyNode");
            _infoNode = _seatTransform.Find("infoNode");
            _userInfoNode = _infoNode.Find("userInfo");
            _userName = _infoNode.Find("userInfo/userName").GetComponent<Text>();
            _userChipsText = _infoNode.Find("userInfo/userChips").GetComponent<Text>();
            _avatarNode = _infoNode.Find("userInfo/Avatar");
            _avatar = new Modules_Lobby.Avatar(_avatarNode);
            _userInfoNode.gameObject.SetActive(false);
            _winChipsText = _seatTransform.Find("winChips").GetComponent<Text>();
            _winChipsText.gameObject.SetActive(false);
            _lostChipsText = _seatTransform.Find("lostChips").GetComponent<Text>();
            _lostChipsText.gameObject.SetActive(false);
            _waittingNode = _userInfoNode.Find("waitting");
            _askCardNode = _infoNode.Find("askCard");
            _noAskCardNode = _infoNode.Find("noAskCard");
            _seatClock = new PokdengSeatClock(_userInfoNode.Find("downTime"));
            _sitDownBtn = _emptyNode.GetComponent<Button>();
            _userInfoBtn = _infoNode.Find("userInfo").GetComponent<Button>();
            _dealPokerNode = _infoNode.Find("dealPoker");
            _dealPokerList = new List<Transform>();
            // Copies children in sibling order so that index i is the i-th dealt card for Deal,
            // ShowAllDealPoker and ResetOtherDealPokerPos.
            for (int i = 0; i < _dealPokerNode.childCount; i++) {
                Transform childNode = _dealPokerNode.GetChild(i);
                _dealPokerList.Add(childNode);
            }
            _showPokerNode = _infoNode.Find("showPoker");
            _showPoker = new PokdengShowPoker();
            _showPoker.Init(_showPokerNode);
            _sitDownBtn.onClick.AddListener(OnClickSitDownBtn);
            _userInfoBtn.onClick.AddListener(OnClickUserInfoBtn);
            _betChipsText = _betTransform.Find("betValue").GetComponent<Text>();
            _betIcon = _betTransform.Find("icon");
            _gameResultAnim = _seatTransform.Find("gameResultAnim").GetComponent<SkeletonGraphic>();
            _gameResultAnim.Initialize(false);
            _gameResultAnim.AnimationState.Event += ResultAnimEvent;
            Transform winAnimNode = _userInfoNode.Find("winAnim");
            // The win animation may sit under userInfo or directly under infoNode; checking both
            // lets either prefab layout work.
            if (winAnimNode == null)
            {
                winAnimNode = _infoNode.Find("winAnim");
            }
            _winAnim = winAnimNode.GetComponent<SkeletonGraphic>();
            _winAnim.Initialize(false);
            _gameResultAnim.gameObject.SetActive(false);
            _winAnim.gameObject.SetActive(false);
            _arrowNode = _seatTransform.Find("arrow");
            _arrowNode.gameObject.SetActive(false);
            _maxWinAnim = _seatTransform.Find("maxWinAnim").GetComponent<SkeletonGraphic>();
            _maxWinAnim.Initialize(false);
            _maxWinAnim.AnimationState.Event += MaxWinAnimEvent;
        }

        ///是否已激活
        public bool IsActive{
            // Uses activeSelf, so a seat whose parent is inactive still counts as active; returns
            // false when there is no seat node.
            get{ if (_seatTransform != null) return _seatTransform.gameObject.activeSelf; else return false; }
        }

        ///是否是空座位
        public bool IsEmpty {
            // Depends only on whether a player is assigned; the setter ignores its value, so
            // emptiness changes only through Player.
            get { return _player == null; }
            private set { }
        }

        ///座位上的玩家
        PokdengPlayer _player;

        /// <summary>
        /// Assigning null, or a player without PlayerData, only stores the value and leaves the UI
        /// unchanged, which is why ClearData resets the visuals itself.
        /// </summary>
        public PokdengPlayer Player{
            get{ return _player; }
            set{
                _player = value;
                if (_player != null && _player.PlayerData != null){
                    SetUserInfo();
                    SetSelf();
                }
            }
        }

        /// <summary>
        /// For the local user the shown hand moves right, to x 135 as banker and x 170 otherwise,
        /// and the bet label is repositioned; every other player's hand returns to the local
        /// origin.
        /// </summary>
        void SetSelf(){
            if (_player != null && _player.PlayerData.uid == Global.user.uid){
                if (UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker){
                    _showPokerNode.localPosition = new Vector3(135f, 0, 0);
                }
                else{
                    _showPokerNode.localPosition = new Vector3(170f, 0, 0);
                }
                SetBeChipsPosition();
            }
            else{
                _showPokerNode.localPosition = Vector3.zero;
            }
        }

        public void SetSeatId(byte value){
            SeatId = value;
        }

        /// <summary>
        /// Stores the id before the layout helpers run, because both read VirtualSeatId to choose a
        /// side.
        /// </summary>
        public void SetVirtualSeatId(int value){
            VirtualSeatId = value;
            SetDealPokerPosition();
            SetBetChipsTextPos();
        }
        /// <summary>
        /// 设置座位为空
        /// </summary>
        public void SetSeatEmpty()
        {
            _emptyNode.gameObject.SetActive(true);
            _infoNode.gameObject.SetActive(false);
            HideBetLabel();
        }

        /// <summary>
        /// Leaves the info node as it is, so the seat can show neither node.
        /// </summary>
        public void HideEmptyNode()
        {
            _emptyNode.gameObject.SetActive(false);
        }
        public void ShowSeatContent() {
            _emptyNode.gameObject.SetActive(false);
            _infoNode.gameObject.SetActive(true);
        }

        public void HideSeatContent() {
            _emptyNode.gameObject.SetActive(true);
            _infoNode.gameObject.SetActive(false);
        }

        /// <summary>
        /// The waiting child is optional, so both wait methods do nothing when it was not found.
        /// </summary>
        public void ShowWait() {
            if (_waittingNode == null) return;
            _waittingNode.gameObject.SetActive(true);
        }

        public void HideWait() {
            if (_waittingNode == null) return;
            _waittingNode.gameObject.SetActive(false);
        }

        public void ShowAskCardFlag(bool isAskCard) {
            if (isAskCard) {
                _askCardNode.gameObject.SetActive(true);
                _noAskCardNode.gameObject.SetActive(false);
            }
            else {
                _askCardNode.gameObject.SetActive(false);
                _noAskCardNode.gameObject.SetActive(true);
            }
        }

        public void HideAskCardFlag() {
            _askCardNode.gameObject.SetActive(false);
            _noAskCardNode.gameObject.SetActive(false);
        }

        /// 开始倒数
        public void StartCountDown(float betTime, int leftSpeakTime = 0){
            _seatClock.StartCountDown(betTime, leftSpeakTime);
        }

        /// 结束倒数
        public void StopCoutDown() {
            _seatClock.ClearData();
        }

        /// <summary>
        /// Kept so a new ShowArrowAnim call can kill a loop that is still running before it starts
        /// another.
        /// </summary>
        private Sequence _arrowQuence;

        //显示方向箭头动画
        void ShowArrowAnim() {
            _arrowNode.DOKill();
            if (_arrowQuence != null) {
                _arrowQuence.Kill();
            }
            _arrowNode.gameObject.SetActive(true);
            _arrowNode.localPosition = new Vector3(0, 165, 0);
            _arrowQuence = DOTween.Sequence();
            _arrowQuence.Append(_arrowNode.DOLocalMove(new Vector3(0, 135, 0), 0.5f));
            _arrowQuence.Append(_arrowNode.DOLocalMove(new Vector3(0, 165, 0), 0.2f));
            _arrowQuence.SetLoops(4);
            _arrowQuence.OnComplete(() => { _arrowNode.gameObject.SetActive(false); });
            _arrowQuence.PlayForward();
        }

        /// <summary>
        /// Does nothing for an inactive seat. The target is setaPos[VirtualSeatId], or SelfSeatPos
        /// for the local user; the seat starts 50 units lower and slides up in 0.5 s. It reads
        /// _player before the tween, so a player must be assigned, while the completion check is
        /// repeated because the seat may be cleared during the slide.
        /// </summary>
        public void PlayAppearAnim(){
            if (!_seatTransform.gameObject.activeSelf) return;
            Vector3 pos = PokdengConfig.setaPos[VirtualSeatId];
            if (_player.PlayerData.uid == Global.user.uid){
                pos = PokdengConfig.SelfSeatPos;
            }
            _seatTransform.transform.localPosition=new Vector3(pos.x, pos.y - 50, pos.z);
            _seatTransform.DOLocalMove(pos, 0.5f).OnComplete(() =>{
                if (_player != null && _player.PlayerData != null && _player.PlayerData.uid == Global.user.uid){
                    ShowArrowAnim();
                }
            });
            ShowSeatContent();
        }

        /// <summary>
        /// Snaps to the local user's spot with no tween, then reapplies the hand and bet offsets.
        /// </summary>
        public void MoveToSelfPos()
        {
            _seatTransform.localPosition=PokdengConfig.SelfSeatPos;
            SetSelf();
        }

        /// <summary>
        /// Tweens to 20 units above the banker position. SetSelf runs only on arrival, so the hand
        /// offset uses IsSelfBanker as it stands then, while the bet node is hidden at once.
        /// </summary>
        public void MoveToBankerPos(float time, Action onComplete){
            _seatTransform.DOLocalMove(PokdengConfig.BankerSeatPos+new Vector3(0,20,0), time)
            .OnComplete(()=>{
                SetSelf();
                onComplete?.Invoke();
            });
            _betTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Snaps to the given virtual seat's slot and slides to the exact banker position in 0.5 s,
        /// with no offset or callback.
        /// </summary>
        public void MoveBankerPosFromVid(int startVid)
        {
            _seatTransform.localPosition = PokdengConfig.setaPos[startVid];
            _seatTransform.DOLocalMove(PokdengConfig.BankerSeatPos, 0.5f);
            _betTransform.gameObject.SetActive(false);
        }

        ///显示
        public void Show(){
            _seatTransform.gameObject.SetActive(true);
        }

        ///隐藏
        public void Hide() {
            _seatTransform.gameObject.SetActive(false);
            HideBetLabel();
        }

        public ulong UserChips => _userChips;

        //更新玩家信息
        public void SetUserInfo(){
            if (_player.PlayerData.uid == PokdengConfig.SysBankerUid){
                _userInfoNode.gameObject.SetActive(false);
                HideSeatContent();
            }
            else{
                _userInfoNode.gameObject.SetActive(true);
                ShowSeatContent();
            }
            SetUserName(_player.PlayerData.name);
            SetUserChips(_player.PlayerData.userChips);
            _avatar.BindData(_player.PlayerData.pic, _player.PlayerData.gender, true, (int) _player.PlayerData.vipLevel);
        }

        /// <summary>
        /// Stores the raw amount for UserChips and shows it through ToBigInt(2).
        /// </summary>
        public void SetUserChips(ulong chips)
        {
            _userChips = chips;
            _userChipsText.text = chips.ToBigInt(2);
        }

        //设置玩家的vip等级
        public void SetUserVipLevel(int vipLevel){
            _avatar.ShowVipIcon(vipLevel);
        }

        public void SetUserName(string userName){
            _userName.SetTextWithEllipsis(userName);
        }
        
        //隐藏下注筹码
        public void HideBetLabel()
        {
            _betTransform.gameObject.SetActive(false);
        }

        ///显示下注筹码
        public void ShowBetLabel()
        {
            _betTransform.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Each call makes the bet label visible again before writing the formatted amount.
        /// </summary>
        public void SetBetChips(ulong chips){
            if (_betChipsText == null) return;
            ShowBetLabel();
            _betChipsText.text = chips.FormatBigInt();
        }

        // 坐下按钮点击事件
        void OnClickSitDownBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            if (IsEmpty){
                var reqSitDown = new PokdengSitDownReqData(SeatId);
                Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqSitDown", reqSitDown);
            }
        }

        // 玩家信息点击事件
        void OnClickUserInfoBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            var roomInfoOpen = new RoomProfileOpenData{
                uid = _player.PlayerData.uid,
                type = 3,
                classId = Singleton<PokdengGameMgr>.Instance.loginResponseData.classId,
                sitDownPlayers = UISingletonWindow<UIPokdeng>.Instance.GetSitDownPlayers()
            };
            CommonUIMgr.ShowRoomProfile(roomInfoOpen);
        }

        /// <summary>
        /// ClearData already shows the empty node; if the local user is in the game the whole seat
        /// is then hidden instead.
        /// </summary>
        public void PlayStandUpAnim()
        {
            ClearData();
            if (UISingletonWindow<UIPokdeng>.Instance.IsSelfInGame)
                Hide();
            else
                HideSeatContent();
        }

        public void DrawCard(byte downTime, int round){
            _showPoker.DrawCard(downTime, round);
        }

        public void ShowCardType(PokdengHandPokerData handPoker, bool playAudio=false){
            _showPoker.ShowCardType(handPoker,playAudio);
        }
        
        /// <summary>
        /// Hides the face-down cards, loads the values, and shows the hand type only after the
        /// reveal animation's callback.
        /// </summary>
        public void ShowAllHandPoker(PokdengHandPokerData handPoker){
            HideDealPokerNode();
            _showPoker.SetPokerValue(handPoker.pokers);
            _showPoker.ShowAllHandPoker(handPoker.pokers.Length,Player.IsSelf,() =>{
                _showPoker.ShowCardType(handPoker);
            });
        }

        /// <summary>
        /// Sets the group alpha to 0 and also deactivates each card, so a later Deal or
        /// ShowAllDealPoker must turn cards back on.
        /// </summary>
        public void HideDealPokerNode()
        {
            if (_dealPokerNode == null) return;
            _dealPokerNode.GetComponent<CanvasGroup>().alpha = 0;
            foreach (Transform node in _dealPokerList){
                node.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same flow as ShowAllHandPoker but with the pok animation, and the hand type plays its
        /// audio.
        /// </summary>
        public void PlayPokAnim(PokdengHandPokerData handPoker){
            HideDealPokerNode();
            _showPoker.SetPokerValue(handPoker.pokers);
            _showPoker.ShowPokAnim(Player.IsSelf, () =>{
                _showPoker.ShowCardType(handPoker, true);
            });
        }

        /// <summary>
        /// A count of 3 uses the three-card positions and rotations, and any other count the
        /// two-card ones. For 2, cards 0 and 1 are placed and card 2 hidden. A count larger than
        /// the child list or the config arrays throws.
        /// </summary>
        public void ShowAllDealPoker(int cardCount){
            var canvasGroup = _dealPokerNode.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1;
            var otherDealPokerPos = PokdengConfig.OtherDealPokerTwoPos;
            var showPokerRotatePos = PokdengConfig.ShowPokerTwoRotate;
            if (cardCount == 3){
                otherDealPokerPos = PokdengConfig.OtherDealPokerThreePos;
                showPokerRotatePos = PokdengConfig.ShowPokerThreeRotate;
            }
            for (int i = 0; i < cardCount; i++){
                _dealPokerList[i].gameObject.SetActive(true);
                _dealPokerList[i].DOKill();
                _dealPokerList[i].localPosition = otherDealPokerPos[i];
                _dealPokerList[i].localRotation = Quaternion.Euler(showPokerRotatePos[i]);
            }
            for (int i = cardCount; i < _dealPokerList.Count; i++){
                _dealPokerList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Eases the first three cards to the three-card positions and OtherDealPokerThreeRotation
        /// over 0.3 s; needs at least three children.
        /// </summary>
        private void ResetOtherDealPokerPos()
        {
            for (int i = 0; i < 3; i++)
            {
                _dealPokerList[i].gameObject.SetActive(true);
                _dealPokerList[i].transform.DOKill();
                _dealPokerList[i].transform.DOLocalMove(PokdengConfig.OtherDealPokerThreePos[i], 0.3f);
                _dealPokerList[i].transform.DOLocalRotate(PokdengConfig.OtherDealPokerThreeRotation[i], 0.3f);
            }
        }

        /// <summary>
        /// Skips a missing player and the three statuses that mean the player is not dealt into
        /// this round.
        /// </summary>
        public void DealSelfPoker(int round, float delay, Action callback){
            if (Player == null || Player.PlayerStatus == PokdengPlayerStatus.SitDownButNotInGame ||
                Player.PlayerStatus == PokdengPlayerStatus.InGameButNotBet ||
                Player.PlayerStatus == PokdengPlayerStatus.HasReady) return;
            _showPoker.DealSelfPoker(round, delay,callback);
        }

        /// <summary>
        /// The banker's face-down cards use the same animation as other players'.
        /// </summary>
        public void DealBankerPoker(int round, float delay, Action callback){
            Deal(round,delay,callback);
        }
        
        /// <summary>
        /// round is the card index, 0 to 2. Cards after the one being dealt are hidden, so round 0
        /// hides cards 1 and 2 and round 1 hides card 2, while cards already dealt stay. Rounds 0
        /// and 1 aim at the two-card layout and round 2 at the three-card layout.
        /// </summary>
        public void Deal(int round, float delay, Action callback)
        {
            if (Player == null || Player.PlayerStatus == PokdengPlayerStatus.SitDownButNotInGame ||
                Player.PlayerStatus == PokdengPlayerStatus.InGameButNotBet ||
                Player.PlayerStatus == PokdengPlayerStatus.HasReady) return;
            var canvasGroup = _dealPokerNode.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1;
            if (round == 0){
                _dealPokerList[1].gameObject.SetActive(false);
                _dealPokerList[2].gameObject.SetActive(false);
            }
            else if (round == 1){
                _dealPokerList[2].gameObject.SetActive(false);
            }
            var otherDealPokerPos = PokdengConfig.OtherDealPokerTwoPos;
            var otherDealPokerRotatePos = PokdengConfig.ShowPokerTwoRotate;
            if (round == 2){
                otherDealPokerPos = PokdengConfig.OtherDealPokerThreePos;
                otherDealPokerRotatePos = PokdengConfig.ShowPokerThreeRotate;
            }
            // DealPokerStackPos is used as a world point and converted into the deal node's local
            // space, so the card starts at the deck wherever the seat is.
            Vector3 stackPos=_dealPokerNode.InverseTransformPoint(PokdengConfig.DealPokerStackPos);
            _dealPokerList[round].localPosition = stackPos;
            // Starts face-down, turned 180 degrees about z, and unrotates as it flies.
            _dealPokerList[round].localEulerAngles = new Vector3(0, 0, 180);
            // The card is activated only when the delayed move starts. With delay 0.2, card 1
            // appears at the deck at 0.2 s and lands at 0.7 s. Sorting is overridden during the
            // flight so it draws above other cards.
            _dealPokerList[round].DOLocalMove(otherDealPokerPos[round], 0.5f).SetDelay(delay).OnStart(() =>{
                _dealPokerList[round].gameObject.SetActive(true);
                _dealPokerList[round].GetComponent<Canvas>().overrideSorting = true;
            });
            // The callback fires when the rotation ends, the sorting override is cleared, and
            // after the third card all three are eased into the three-card layout.
            _dealPokerList[round].DOLocalRotate(otherDealPokerRotatePos[round], 0.5f).
                SetDelay(delay).OnComplete(() =>{
                callback?.Invoke();
                _dealPokerList[round].GetComponent<Canvas>().overrideSorting = false;
                if (round == 2){
                    ResetOtherDealPokerPos();
                }
            });
        }

        /// <summary>
        /// The values are only loaded into the shown-hand helper here, not displayed.
        /// </summary>
        public void SetSelfPokerValue(int[] values){
            _showPoker.SetPokerValue(values);
        }

        public void ShowSelfSecondPoker(){
            _showPoker.ShowSecondPoker();
        }

        public void ShowPokerNode(){
            _showPoker.ShowPokerNode();
        }

        //显示座押筹码位置
        public void SetBeChipsPosition(){
            if (Player!=null&&Player.PlayerData.uid == Global.user.uid && !UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker){
                _betTransform.localPosition = PokdengConfig.selfBetPos;
            }else{
                _betTransform.localPosition = PokdengConfig.betPos[VirtualSeatId];
            }
        }

        /// 播放比赛结果的动画
        public void PlayGameResultAnim(long deltaChips){
            if (_gameResultAnim.AnimationState == null) // 非骨骼资源有些要 下载后再创建
                _gameResultAnim.gameObject.SetActive(false);
            else if (deltaChips > 0){
                _gameResultAnim.gameObject.SetActive(true);
                _gameResultAnim.AnimationState.SetAnimation(0, "play1", false);
                if (Player.IsSelf){
                    HotFixAudioPlayer.Play("PokdengAudios/pd_win_bgm1.ogg");
                }
                _showPoker.SetGray(false);
            }
            else if (deltaChips < 0){
                _gameResultAnim.gameObject.SetActive(false);
                ShowAvatarMask();
                _showPoker.SetGray(true);
            }
        }

        /// <summary>
        /// Reacts to any event from the result animation, whatever its name, by looping the win
        /// animation and, for the local user, playing the second win sound.
        /// </summary>
        public void ResultAnimEvent(TrackEntry trackEntry, Spine.Event e){
            _winAnim.gameObject.SetActive(true);
            _winAnim.AnimationState.SetAnimation(0, "play", true);
            if (Player.IsSelf){
                HotFixAudioPlayer.Play("PokdengAudios/pd_win_bgm.ogg");
            }
        }

        //播放当前结果差额动画
        public void PlayDeltaChipsAnima(long deltaChips,bool playMaxWin)
        {
            if (deltaChips <= 0) return;
            var delaValue = deltaChips.ToBigInt(2);
            _detalChipsText = _lostChipsText;
            if (deltaChips > 0){
                _detalChipsText = _winChipsText;
            }
            _detalChipsText.gameObject.SetActive(true);
            _detalChipsText.text = delaValue; 
            _detalChipsText.DOFade(1, 0);
            _detalChipsText.transform.localPosition = new Vector3(0, 70);
            _detalChipsText.transform.DOLocalMoveY(130, 0.5f);
            _detalChipsText.DOFade(0, 0.5f).SetDelay(1.8f);
            if (playMaxWin){
                ShowMaxWinAnim();
            }
        }

        /// <summary>
        /// Chains the max-win animation from "play1" into a single "play2" when the "over" event
        /// fires.
        /// </summary>
        private void MaxWinAnimEvent(TrackEntry trackEntry, Spine.Event e){
            if (e.Data.Name == "over"){
                _maxWinAnim.AnimationState.SetAnimation(0, "play2", false);
            }
        }

        private void ShowMaxWinAnim(){
            _maxWinAnim.gameObject.SetActive(true);
            _maxWinAnim.AnimationState.SetAnimation(0, "play1", false);
        }

        /// <summary>
        /// With VirtualSeatId up to 4 the face-down cards sit at x -63, otherwise at x 57, both at
        /// y 46.
        /// </summary>
        public void SetDealPokerPosition()
        {
            if (VirtualSeatId <= 4)
            {
                _dealPokerNode.localPosition = new Vector3(-55-8, 46);
            }
            else
            {
                _dealPokerNode.localPosition = new Vector3(55+2, 46);
            }
        }

        /// <summary>
        /// Mirrors the bet label: with VirtualSeatId up to 4 the icon is at x -43.7, left of the
        /// text at 8.94; otherwise the icon is at 41.7, right of the text at -10.3.
        /// </summary>
        private void SetBetChipsTextPos()
        {
            if (VirtualSeatId <= 4)
            {
                _betChipsText.transform.localPosition = new Vector3(8.94f, 3.2f, 0);
                _betIcon.transform.localPosition = new Vector3(-43.7f, 1.6f, 0);
            }
            else
            {
                _betChipsText.transform.localPosition = new Vector3(-10.3f, 3.2f, 0);
                _betIcon.transform.localPosition = new Vector3(41.7f, 1.6f, 0);
            }
        }

        /// <summary>
        /// The mask is also turned on by PlayGameResultAnim for a loss.
        /// </summary>
        public void ShowAvatarMask(){
            _avatar.SetAvatarMaskActive(true);
        }

        public void HideAvatarMask(){
            _avatar.SetAvatarMaskActive(false);
        }

        //清除座位信息
        public void ResetSeatStatus(){
            HideDealPokerNode();
            HideBetLabel();
            _showPoker.Hide();
            _showPoker.SetGray(false);
            _gameResultAnim.gameObject.SetActive(false);
            _winAnim.gameObject.SetActive(false);
            _maxWinAnim.gameObject.SetActive(false);
        }

        /// <summary>
        /// Setting Player to null does not touch the UI, so the round visuals and seat content are
        /// reset here explicitly and the arrow is hidden.
        /// </summary>
        public void ClearData()
        {
            Player = null;
            _userChips = 0;
            ResetSeatStatus();
            HideSeatContent();
            _arrowNode.gameObject.SetActive(false);
        }
    }
}
