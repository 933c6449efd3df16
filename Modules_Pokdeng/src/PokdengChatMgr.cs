/*
 * Runs chat and social effects at the Pokdeng table. Init wires the chat button and subscribes
 * handlers to room events on EventCenter, and Clear undoes the subscriptions. Received chat,
 * trumpet, system and emoji messages are appended to one history in _roomChatData, which the chat
 * button hands to the chat panel; table chat also shows a bubble over the sender's seat. Magic
 * items and chip tips spawn tweened objects on the animation layer, and when they are aimed at the
 * system banker they trigger dealer Spine animations. SetDealerAnim, SetAnimLayer and the prefab
 * setters must be called before those effects run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG;
using ValleZo;
using LitJson;
using Modules_Lobby;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Debug = UnityEngine.Debug;

namespace Modules_Pokdeng
{
    public class PokdengChatMgr
    {
        /// <summary>
        /// Incoming messages with a different gameType are ignored, and outgoing messages are
        /// stamped with this value.
        /// </summary>
        private const int PokdengGameType = 3;
        /// <summary>
        /// This bubble index replaces the sender's seat when the local player is the banker, and it
        /// also carries the dealer's thank-you text; ShowChatBubble shows it only if there are at
        /// least ten bubbles.
        /// </summary>
        private const int DealerSeatId = 9;

        /// <summary>
        /// One bubble per virtual seat, indexed by seat id.
        /// </summary>
        private RoomChatBubble[] _bubbles = null; //聊天气泡
        private Button _chatBtn;
        /// <summary>
        /// Received messages are appended to its playerMsgList, and this same object goes to the
        /// chat panel each time the chat button is clicked.
        /// </summary>
        private UIRoomChatData _roomChatData = null; //聊天输入数据

        private Transform _animLayer = null;
        private GameObject _magicPrefab;
        private GameObject _emojiPrfab;

        private SkeletonGraphic _dealerAnim;
        /// <summary>
        /// Set by PlayDealerAnim and cleared in OnDealerAnimEvent by deal_end_complete or by any
        /// unlisted event; while it is set, PlayDealerAnim drops new requests.
        /// </summary>
        bool _isPlayingDealerAnim = false;

        /// <summary>
        /// Pairs with Clear: each EventCenter subscription made here is removed there through
        /// RemoveListener.
        /// </summary>
        public void Init(Button chatBtn, RoomChatBubble[] bubbles)
        {
            _chatBtn = chatBtn;
            _bubbles = bubbles;

            _chatBtn.onClick.AddListener(OnChatBtnClicked);

            //注册监听
            EventCenter.AddListener(RoomBeanEvent.EvtBroadcastUserChat, OnReceiveUserTableBroadcast); //用户聊天
            EventCenter.AddListener(RoomBeanEvent.EvtSvrTrumpet, OnReceiveTrumpetSpeaker); //喇叭扩音
            EventCenter.AddListener(RoomBeanEvent.EvtSendChatMessageClick, OnSendChatMessageClick);
            EventCenter.AddListener(RoomBeanEvent.EvtBroadcastUserEmoji, OnBroadcastUserEmoji);
            EventCenter.AddListener(RoomBeanEvent.EvtSystemBroadcast, OnReceiveSysBroadcast);
            EventCenter.AddListener(RoomBeanEvent.EvtBroadcastUserSendChips, OnBroadcastUserSendChips);
            EventCenter.AddListener(RoomBeanEvent.EvtBroadcastMagicUse, OnBroadcastMagicUse);


            // Each Init creates a fresh history, so messages from an earlier Init are not carried
            // over.
            _roomChatData = new UIRoomChatData();
            _roomChatData.skinType = 1; //大厅风格
        }

        private void RemoveListener()
        {
            EventCenter.RemoveListener(RoomBeanEvent.EvtBroadcastUserChat, OnReceiveUserTableBroadcast); //用户聊天
            EventCenter.RemoveListener(RoomBeanEvent.EvtSvrTrumpet, OnReceiveTrumpetSpeaker); //喇叭扩音
            EventCenter.RemoveListener(RoomBeanEvent.EvtSendChatMessageClick, OnSendChatMessageClick);
            EventCenter.RemoveListener(RoomBeanEvent.EvtBroadcastUserEmoji, OnBroadcastUserEmoji);
            EventCenter.RemoveListener(RoomBeanEvent.EvtSystemBroadcast, OnReceiveSysBroadcast);
            EventCenter.RemoveListener(RoomBeanEvent.EvtBroadcastUserSendChips, OnBroadcastUserSendChips);
            EventCenter.RemoveListener(RoomBeanEvent.EvtBroadcastMagicUse, OnBroadcastMagicUse);
        }

        /// <summary>
        /// Hooks both Spine callbacks onto the dealer skeleton. PlayDealerAnim and the tip response
        /// use _dealerAnim, so it must be set before them.
        /// </summary>
        public void SetDealerAnim(SkeletonGraphic dealer)
        {
            _dealerAnim = dealer;

            _dealerAnim.AnimationState.Complete += OnDealerAnimComplete;
            _dealerAnim.AnimationState.Event += OnDealerAnimEvent;
        }

        /// <summary>
        /// Drives the dealer from Spine events on track 0: deal_begin_complete switches to the
        /// looping deal2, deal_loop_complete changes nothing, and deal_end_complete or any other
        /// event name returns to the looping eye idle and clears the busy flag.
        /// </summary>
        private void OnDealerAnimEvent(TrackEntry trackEntry, Spine.Event e)
        {
            switch (e.Data.Name)
            {
                case "deal_begin_complete":
                    _dealerAnim.AnimationState.SetAnimation(0, "deal2", true);
                    break;
                case "deal_loop_complete":
                    break;
                case "deal_end_complete":
                    _dealerAnim.AnimationState.SetAnimation(0, "eye", true);
                    _isPlayingDealerAnim = false;
                    break;
                default:
                    _dealerAnim.AnimationState.SetAnimation(0, "eye", true);
                    _isPlayingDealerAnim = false;
                    break;
            }
        }

        private void OnDealerAnimComplete(TrackEntry trackEntry)
        {
        }

        public void SetAnimLayer(Transform layer)
        {
            _animLayer = layer;
        }

        public void SetMagicPrefab(GameObject prefab)
        {
            _magicPrefab = prefab;
        }
        public void SetEmojiPrefab(GameObject prefab)
        {
            _emojiPrfab = prefab;
        }

        /// <summary>
        /// 收到用户广播
        /// </summary>
        /// <param name="recvData"></param>
        private void OnReceiveUserTableBroadcast(object recvData)
        {
            RoomChatMessage retData = (RoomChatMessage)recvData;

            if (retData.gameType != PokdengGameType)
                return;

            // The sender's uid is mapped to a virtual seat id, which indexes _bubbles.
            int vid = UISingletonWindow<UIPokdeng>.Instance.GetSeatVirtualIdByUid(retData.uid);
            CDebug.Log($"UIPokdeng.Instance.IsSelfUid(retData.uid) = {UISingletonWindow<UIPokdeng>.Instance.IsSelfUid(retData.uid)}");
            CDebug.Log($"UIPokdeng.Instance.IsSelfBanker = {UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker}");
            // When the sender is the local player and that player is the banker, the bubble
            // appears at the dealer position instead of the player's seat.
            if (UISingletonWindow<UIPokdeng>.Instance.IsSelfUid(retData.uid) && UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker)
            {
                vid = DealerSeatId;
            }

            // With no seat there is no bubble, and because of this early return there is no
            // history entry either.
            if (vid == -1)
                return;
            CDebug.Log($"OnReceiveUserTableBroadcast=======virtualSeatId{vid}");
            //显示文本
            ShowChatBubble(vid, retData.msg);

            //show list
            _roomChatData.playerMsgList.Add(retData);
        }

        /// <summary>
        /// 收到系统广播
        /// </summary>
        /// <param name="recvData"></param>
        private void OnReceiveSysBroadcast(object recvData)
        {
            Message retData = (Message)recvData;
            // System messages only go into the history and show no bubble. The uid string is
            // parsed with ToUint(0) and is also reused as the display name.
            RoomChatMessage roomMsgData = new RoomChatMessage
            {
                gameType = PokdengGameType,
                uid = retData.uid.ToUint(0),
                name = retData.uid, //服务器没有返回
                pic = retData.image,
                timeStamp = retData.createdAt,
                msg = retData.text,
                isSystem = retData.isSystem,
                isTrumpet = true //置为true，这样peep可以弹出来
            };

            //show list
            _roomChatData.playerMsgList.Add(roomMsgData);
        }

        /// <summary>
        /// 其他人广播表情
        /// </summary>
        /// <param name="recvData"></param>
        private void OnBroadcastUserEmoji(object agr)
        {
            // The history entry is added for any gameType, while ShowUserEmoji drops emojis from
            // other game types.
            RoomChatMessage retData = (RoomChatMessage)agr;
            CDebug.Log(DebugType.NORMAL, "[PokdengChatMgr OnBroadcastUserEmoji] uid = {0}", retData.uid);
            ShowUserEmoji(retData);
            //show list
            _roomChatData.playerMsgList.Add(retData);
        }

        private void ShowUserEmoji(RoomChatMessage data)
        {
            if (data.gameType != PokdengGameType)
                return;

            PokdengPlayer target;
            // Emojis from players who are not found at this table are not shown.
            bool isFind = UISingletonWindow<UIPokdeng>.Instance.TryGetPlayer(data.uid, out target);
            if (isFind)
            {
                PokdengSeat targetSeat = target.Seat;
                // The emoji is placed 50 units above the seat, in the seat's local coordinates.
                // SetParent with false below keeps those local values under _animLayer.
                Vector2 targetPos = new Vector2(targetSeat.rectTransform.localPosition.x,
                        targetSeat.rectTransform.localPosition.y + 50);

                GameObject emojiObj = GameObject.Instantiate(_emojiPrfab);
                emojiObj.SetActive(true);

                ChatEmoji _myEmoji = new ChatEmoji(emojiObj.transform);

                _myEmoji.transform.SetParent(_animLayer, false);
                _myEmoji.Init();

                ChatEmojiData m_data = new ChatEmojiData();
                m_data.emojiType = 0;
                m_data.emojiId = data.emojiIndex;
                m_data.targetPos = targetPos;
                _myEmoji.PlayEmojiAnimation(m_data);
            }
        }

        /// <summary>
        /// 接受到扩音
        /// </summary>
        /// <param name="agr"></param>
        private void OnReceiveTrumpetSpeaker(object agr)
        {
            Message retData = (Message)agr;
            // Unlike system broadcasts, trumpet messages also carry sPic and, when reserved is
            // present, VIP level and gender.
            RoomChatMessage userMessageData = new RoomChatMessage
            {
                gameType = PokdengGameType,
                uid = retData.uid.ToUint(0),
                name = retData.uid, //服务器没有返回
                pic = retData.image,
                sPic = retData.sPic,
                timeStamp = retData.createdAt,
                msg = retData.text,
                isSystem = retData.isSystem,
                isTrumpet = true,//本架构中，extra.isTrumpet代表是否是大厅中的Trumpet,// 本模块中不需要
            };

            if (retData.reserved != null)
            {
                userMessageData.vipLevel = retData.reserved.vipLevel;
                userMessageData.gender = retData.reserved.gender;
            }

            CDebug.Log(DebugType.NORMAL, "[OnReceiveTrumpetSpeaker] uid = {0}", userMessageData.uid);

            //show list
            _roomChatData.playerMsgList.Add(userMessageData);
        }

        private void OnBroadcastMagicUse(object agr)
        {
            // The untyped payload is converted by serialising it to JSON and parsing it back as
            // RoomSysTableBroadcastData; its message field is itself a JSON string with the magic
            // details.
            RoomSysTableBroadcastData retData = JsonMapper.ToObject<RoomSysTableBroadcastData>(JsonMapper.ToJson(agr));
            CDebug.Log(DebugType.NORMAL, "[PokdengChatMgr OnBroadcastMagicUse] data.message = {0}", retData.message);
            PlayMagicMessage playMagicMessageData = JsonMapper.ToObject<PlayMagicMessage>(retData.message);

            if (PokdengGameType != playMagicMessageData.gameType.ToInt())
                return;

            // dstUids is a comma-separated uid list: "101,202" gives two targets, and one flying
            // magic is spawned for each target found at the table. Each entry must parse as a
            // uint, or Convert.ToUInt32 throws.
            string[] dstUids = playMagicMessageData.dstUids.Split(',');

            // This stays Vector2.zero when the sender is not found, and the zero value then stops
            // every animation in the loop below.
            Vector2 fromPoint = Vector2.zero;
            Vector2 endPoint;

            PokdengPlayer srcPlayer;
            bool isFoundSrcPlayer = UISingletonWindow<UIPokdeng>.Instance.TryGetPlayer(Convert.ToUInt32(playMagicMessageData.uid), out srcPlayer);
            if (isFoundSrcPlayer)
            {
                Vector3 src = srcPlayer.Seat.rectTransform.localPosition;
                fromPoint = new Vector2(src.x, src.y + 40);
            }

            for (int i = 0; i < dstUids.Length; i++)
            {
                uint dstUid = Convert.ToUInt32(dstUids[i]);

                PokdengPlayer dstPlayer;
                bool isFoundTarPlayer = UISingletonWindow<UIPokdeng>.Instance.TryGetPlayer(dstUid, out dstPlayer);
                if (isFoundTarPlayer && fromPoint != Vector2.zero)
                {
                    endPoint = new Vector2(dstPlayer.Seat.rectTransform.localPosition.x, dstPlayer.Seat.rectTransform.localPosition.y + 40);

                    var prefab = GameObject.Instantiate(_magicPrefab);
                    prefab.SetActive(true);

                    var magicEmoji = new MagicEmoji(prefab.transform);

                    magicEmoji.transform.SetParent(_animLayer, false);
                    magicEmoji.Init();

                    // When the flight ends, the callback lets the dealer react if this target was
                    // the system banker.
                    magicEmoji.PlayMagicAnimation(fromPoint, endPoint, playMagicMessageData.magicId.ToInt(),
                         () =>
                         {
                             OnDealerResponseMagic(playMagicMessageData.uid.ToUint(), dstUid, (MagicType)playMagicMessageData.magicId.ToInt());
                         });
                }
            }
        }

        /// <summary>
        /// Magic types that make the dealer react happily. This list and the next one share no
        /// entry, so at most one reaction branch runs for a magic.
        /// </summary>
        static List<MagicType> s_dealerLikeMagic = new List<MagicType>
        {
            MagicType.MAGIC_TYPE_TULIP,
            MagicType.Kiss,
            MagicType.MAGIC_TYPE_VIRGIN,
            MagicType.MAGIC_TYPE_WIND,
            MagicType.MAGIC_TYPE_THUNDERBOLT,
        };

        /// <summary>
        /// Magic types that make the dealer react angrily.
        /// </summary>
        static List<MagicType> s_dealerUnLikeMagic = new List<MagicType>
        {
            MagicType.MAGIC_TYPE_BEMENDPOT,
            MagicType.MAGIC_TYPE_EGG
        };

        private void OnDealerResponseMagic(uint scrUid, uint dstUid, MagicType dealerRecvMagicId)
        {
            // Only magic aimed at the system banker uid gets a response.
            if (dstUid != PokdengConfig.SysBankerUid)
                return;

            if (s_dealerLikeMagic.Contains(dealerRecvMagicId))
            {
                //爱心和亲亲，庄家有特殊回应
                if (dealerRecvMagicId == MagicType.Kiss || dealerRecvMagicId == MagicType.MAGIC_TYPE_TULIP)
                {
                    //找出被亲的那个玩家位置
                    var player = UISingletonWindow<UIPokdeng>.Instance.GetPlayerByUid(scrUid);
                    // If the sender has left the table, nothing plays, not even the dealer
                    // animation.
                    if (player == null)
                    {
                        return;
                    }
                    PlayDealerAnim("kiss");

                    GameObject prefab = GameObject.Instantiate(_magicPrefab);
                    prefab.SetActive(true);

                    MagicEmoji magicEmoji = new MagicEmoji(prefab.transform);
                    magicEmoji.transform.SetParent(_animLayer, false);
                    magicEmoji.Init();

                    var endPoint = new Vector2(player.Seat.rectTransform.localPosition.x, player.Seat.rectTransform.localPosition.y + 40);
                    // The kiss flies back from the fixed banker position to the sender's seat. No
                    // completion callback is passed, so this flight does not chain another
                    // response.
                    magicEmoji.PlayMagicAnimation(PokdengConfig.BankerSeatPos, endPoint, (int)MagicType.Kiss);
                }
                else
                {
                    //其他爱心类型，随机2个表情
                    var face = UnityEngine.Random.Range(1, 3);
                    // Random.Range with int bounds leaves out the upper bound, so face is 1 or 2
                    // and the animation is happy1 or happy2.
                    var emotion = string.Format("happy{0}", face);
                    PlayDealerAnim(emotion);
                }
            }
            if (s_dealerUnLikeMagic.Contains(dealerRecvMagicId))
            {
                //随机3个表情
                var face = UnityEngine.Random.Range(1, 4);
                // face is 1 to 3 here, which gives angry1, angry2 or angry3.
                var emotion = string.Format("angry{0}", face);
                PlayDealerAnim(emotion);
            }
        }

        /// <summary>
        /// Plays animName once on track 0 and marks the dealer busy. Calls made while the dealer is
        /// busy are dropped, not queued.
        /// </summary>
        public void PlayDealerAnim(string animName)
        {
            if (_isPlayingDealerAnim)
            {
                return;
            }
            _dealerAnim.AnimationState.SetAnimation(0, animName, false);
            _isPlayingDealerAnim = true;
        }


        private void OnBroadcastUserSendChips(object agr)
        {
            // This uses the same JSON round trip as OnBroadcastMagicUse: the message string, read
            // with an empty-string fallback, is parsed as SendChipsToDealerData.
            string json = JsonMapper.ToJson(agr);
            RoomSysTableBroadcastData recvData = JsonMapper.ToObject<RoomSysTableBroadcastData>(json);
            SendChipsToDealerData sendData = JsonMapper.ToObject<SendChipsToDealerData>(StringUtils.ToString(recvData.message, ""));
            if (PokdengGameType != sendData.gameType.ToInt())
            {
                return;
            }

            Vector2 startPoint = Vector2.zero;
            PokdengPlayer srcPlayer;
            bool isFoundSrcPlayer = UISingletonWindow<UIPokdeng>.Instance.TryGetPlayer(Convert.ToUInt32(sendData.uid), out srcPlayer);
            if (isFoundSrcPlayer)
            {
                // The chip starts 40 units above the sender's seat.
                startPoint = srcPlayer.Seat.rectTransform.localPosition + new Vector3(0, 40, 0);
            }

            // Tips from players not found at the table show no animation and get no dealer
            // response.
            if (srcPlayer == null)
            {
                return;
            }

            Vector2 endPoint = PokdengConfig.BankerSeatPos;

            // The sender's bet display is cloned to serve as the flying chip, and its label shows
            // the tipped amount as formatted by FormatBigInt.
            var go = GameObject.Instantiate(srcPlayer.Seat.BetTransform);
            go.gameObject.SetActive(true);
            var betText = go.Find("betValue").GetComponent<Text>();
            betText.color = new Color32(237, 212, 134, 255);
            betText.text = sendData.chips.ToLong(0).FormatBigInt();
            go.SetParent(_animLayer, false);
            go.localPosition = startPoint;

            // The move waits 0.5 s and then takes 0.5 s, so the chip arrives at about 1.0 s.
            go.DOLocalMove(endPoint, 0.5f).SetDelay(0.5f);
            // This scale tween acts as the timer. At 1.5 s, after the chip has landed, it destroys
            // the clone and starts the thank-you coroutine through CoroutineProxy, because this
            // class is not a MonoBehaviour.
            go.DOScale(Vector3.one, 1.5f)
                .OnComplete(() =>
                {
                    UnityEngine.Object.Destroy(go.gameObject);
                    CoroutineProxy.Start(PlayDealerResponseSendChips(sendData));
                });
        }

        IEnumerator PlayDealerResponseSendChips(SendChipsToDealerData sendData)
        {
            // The kiss is set directly, not through PlayDealerAnim, so it plays whatever the busy
            // flag says and leaves the flag unchanged.
            _dealerAnim.AnimationState.SetAnimation(0, "kiss", false);

            // index is 1 to 4 and picks one of four localised thank-you texts, formatted with the
            // tipper's name and shown in the dealer bubble.
            var index = UnityEngine.Random.Range(1, 5);
            ShowChatBubble(DealerSeatId, Language.GetText(string.Format("Pokdeng.DealerThanksForTips{0}", index), sendData.name));

            yield return Yielders.GetWaitForSeconds(0.5f);

            // The sender is looked up again after the wait. If they left during those 0.5 s, the
            // returning kiss is skipped.
            PokdengPlayer srcPlayer = UISingletonWindow<UIPokdeng>.Instance.GetPlayerByUid(sendData.uid.ToUint());
            if (srcPlayer == null)
            {
                yield break;
            }

            Vector3 fromPoint = PokdengConfig.BankerSeatPos;
            Vector3 endPoint = new Vector2(srcPlayer.Seat.rectTransform.localPosition.x, srcPlayer.Seat.rectTransform.localPosition.y + 40);

            GameObject prefab = GameObject.Instantiate(_magicPrefab);
            prefab.SetActive(true);

            var magic = new MagicEmoji(prefab.transform);
            magic.transform.SetParent(_animLayer, false);
            magic.Init();
            magic.PlayMagicAnimation(fromPoint, endPoint, (int)MagicType.Kiss);
        }

        /// <summary>
        /// Opens the chat panel with the history object, so the panel sees the messages recorded so
        /// far.
        /// </summary>
        public void OnChatBtnClicked()
        {
            CDebug.Log(DebugType.NORMAL, "[PokdengChatMgr OnChatBtnClicked] _roomChatData = {0}", _roomChatData);
            CommonUIMgr.ShowRoomChat(_roomChatData);
        }

        /// <summary>
        /// Fills in the local user's identity, seat, time and game type on the message and sends it
        /// as JSON in a table-broadcast request. No bubble is shown here; bubbles come from
        /// OnReceiveUserTableBroadcast.
        /// </summary>
        private void OnSendBtnClicked(object data)
        {
            RoomChatMessage chatMsg = data as RoomChatMessage;
            CDebug.Log(DebugType.NORMAL, $"[PokdengChatMgr OnSendBtnClicked] chatMsg = {chatMsg}");

            //自己没有坐下不能发送
            if (UISingletonWindow<UIPokdeng>.Instance.PlayerSelf == null)
            {
                // A player who is not seated gets a tip only for emojis; text messages are dropped
                // without a tip.
                if (chatMsg.msgType == RoomChatBroadcastType.Emoji)
                {
                    CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.sendEmojiMustSitDown", true), 2.0f, true);
                }
                return;
            }

            if (chatMsg == null)
                return;

            int vid = UISingletonWindow<UIPokdeng>.Instance.SelfSeatId;
            // A SelfSeatId of 255 also stops the send, with no tip.
            if (vid == 255)
                return;

            chatMsg.uid = Convert.ToUInt32(Global.user.uid);
            chatMsg.name = Global.user.name;
            chatMsg.sPic = Global.user.sPic;
            chatMsg.gender = Global.user.gender;
            chatMsg.timeStamp = ValleZo.DateTimeUtils.GetCurrentStamp();
            chatMsg.seatId = vid;
            chatMsg.gameType = PokdengGameType;
            chatMsg.vipLevel = Global.user.vipLevel;

            //发送逻辑
            PokdengUserTableBroadcastReqData reqData = new PokdengUserTableBroadcastReqData();

            reqData.message = JsonMapper.ToJson(chatMsg);
            CDebug.Log(DebugType.NORMAL, "[PokdengChatMgr OnSendBtnClicked] reqData.message = {0}", reqData.message);

            PokdengSocket.Instance.SendPacket(EventNames.ReqUserTableBroadcast, reqData);
        }

        private void OnSendChatMessageClick(object agr)
        {
            RoomChatMessage data = (RoomChatMessage)agr;
            OnSendBtnClicked(data);
            CDebug.Log(DebugType.NORMAL, "[PokdengChatMgr OnSendChatMessageClick] msgType = {0}", data.msgType);
            // The chat panel closes after every send attempt, including attempts rejected in
            // OnSendBtnClicked.
            CommonUIMgr.CloseRoomChat();
        }

        /// <summary>
        /// 显示气泡聊天
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="text"></param>
        private void ShowChatBubble(int vid, string text)
        {
            // Only the upper bound is checked. With ten bubbles Length - 1 is 9, so vid 9 shows
            // and vid 10 returns; the seat-lookup caller filters out -1 before calling.
            if (vid > _bubbles.Length - 1)
                return;

            _bubbles[vid].SetLimitHeght(88);
            _bubbles[vid].SetText(text);
            _bubbles[vid].ShowBubble(vid);
        }

        /// <summary>
        /// 隐藏所有气泡
        /// </summary>
        public void HideAllBubble()
        {
            foreach (var bubble in _bubbles)
            {
                bubble.Hide();
            }
        }
        /// <summary>
        /// Undoes what Init set up: it unsubscribes the room events and disposes and drops the
        /// bubbles, so Init must run again before the bubbles are used.
        /// </summary>
        public void Clear()
        {
            RemoveListener();
            foreach (var bubble in _bubbles)
            {
                bubble.Dispose();
            }
            _bubbles = null;
        }
    }
}
