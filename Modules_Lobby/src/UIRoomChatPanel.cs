/*
 * Runs a room chat window with three tabs (emoji picker, quick replies and chat history) plus a
 * text input. It turns user choices into RoomChatMessage objects raised through EventCenter as
 * RoomBeanEvent.EvtSendChatMessageClick. OnStart binds the UI nodes, applies the skin from the
 * UIRoomChatData in param, and builds the emoji and quick-reply items once. OnShow reloads the
 * skin only when the skin number changes and rebuilds the history from the player messages. The
 * history uses a LoopListView2 whose OnGetItemByIndex callback reads _chatMsgListData, so that
 * list must be filled before the view asks for items.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DummyWorld;
using SuperScrollView;


namespace Modules_Lobby
{
    public class UIRoomChatPanel : UISingletonWindow<UIRoomChatPanel>
    {
        private Button _sendBtn;
        private Toggle _emojiBtn;
        private Toggle _quickChatBtn;
        private Toggle _chatRecordBtn;

        private GameObject _emojiSelectIcon;
        private GameObject _quickChatSelectIcon;
        private GameObject _chatRecordSelectIcon;

        /// <summary>
        /// Atlas in _assetCache that holds the emoji sprites. Its sprite count decides how many
        /// emoji buttons CreateChatEmojiList shows.
        /// </summary>
        private string _emojiAltasName = "Lobby_Chat_Emoji";

        private Transform _emojiScrollContent;
        private Transform _quickChatListContent;
        

        private LoopListView2 _chatListView;
        private InputField _inputField;


        /// <summary>
        /// Quick replies for Dummy scenes and for any scene CreateQuickReplyList does not match.
        /// The texts come from Language when the panel object is constructed.
        /// </summary>
        private List<RoomQuickReplyData> _dummyRoomQuickReplyData = new List<RoomQuickReplyData>()
        {
            new RoomQuickReplyData(){ id = 1, message = Language.GetText("Dummy.quickChat_01")},
            new RoomQuickReplyData(){ id = 2, message = Language.GetText("Dummy.quickChat_02")},
            new RoomQuickReplyData(){ id = 3, message = Language.GetText("Dummy.quickChat_03")},
            new RoomQuickReplyData(){ id = 4, message = Language.GetText("Dummy.quickChat_04")},
            new RoomQuickReplyData(){ id = 5, message = Language.GetText("Dummy.quickChat_05")},
            new RoomQuickReplyData(){ id = 6, message = Language.GetText("Dummy.quickChat_06")},
            new RoomQuickReplyData(){ id = 7, message = Language.GetText("Dummy.quickChat_07")},
            new RoomQuickReplyData(){ id = 8, message = Language.GetText("Dummy.quickChat_08")},
            new RoomQuickReplyData(){ id = 9, message = Language.GetText("Dummy.quickChat_09")},
            new RoomQuickReplyData(){ id = 10, message = Language.GetText("Dummy.quickChat_10")},
            new RoomQuickReplyData(){ id = 11, message = Language.GetText("Dummy.quickChat_11")},
            new RoomQuickReplyData(){ id = 11, message = Language.GetText("Dummy.quickChat_12")},
        };


        /// <summary>
        /// Used only when Global.CurrentSceneType is Pokdeng.
        /// </summary>
        private List<RoomQuickReplyData> _pokdengRoomQuickReplyData = new List<RoomQuickReplyData>()
        {
            new RoomQuickReplyData(){ id = 1, message = Language.GetText("Pokdeng.quickChat01")},
            new RoomQuickReplyData(){ id = 2, message = Language.GetText("Pokdeng.quickChat02")},
            new RoomQuickReplyData(){ id = 3, message = Language.GetText("Pokdeng.quickChat03")},
            new RoomQuickReplyData(){ id = 4, message = Language.GetText("Pokdeng.quickChat04")},
            new RoomQuickReplyData(){ id = 5, message = Language.GetText("Pokdeng.quickChat05")},
            new RoomQuickReplyData(){ id = 6, message = Language.GetText("Pokdeng.quickChat06")},
            new RoomQuickReplyData(){ id = 7, message = Language.GetText("Pokdeng.quickChat07")},
            new RoomQuickReplyData(){ id = 8, message = Language.GetText("Pokdeng.quickChat08")},
            new RoomQuickReplyData(){ id = 9, message = Language.GetText("Pokdeng.quickChat09")},
            new RoomQuickReplyData(){ id = 10, message = Language.GetText("Pokdeng.quickChat10")},
            new RoomQuickReplyData(){ id = 11, message = Language.GetText("Pokdeng.quickChat11")},
            new RoomQuickReplyData(){ id = 12, message = Language.GetText("Pokdeng.quickChat12")},
        };

        /// <summary>
        /// Shared by the Nineke, Elephant, Baccarat and Hilo scenes.
        /// </summary>
        private List<RoomQuickReplyData> _ninekeRoomQuickReplyData = new List<RoomQuickReplyData>()
        {
            new RoomQuickReplyData(){ id = 1, message = Language.GetText("Nineke.quickChat01")},
            new RoomQuickReplyData(){ id = 2, message = Language.GetText("Nineke.quickChat02")},
            new RoomQuickReplyData(){ id = 3, message = Language.GetText("Nineke.quickChat03")},
            new RoomQuickReplyData(){ id = 4, message = Language.GetText("Nineke.quickChat04")},
            new RoomQuickReplyData(){ id = 5, message = Language.GetText("Nineke.quickChat05")},
            new RoomQuickReplyData(){ id = 6, message = Language.GetText("Nineke.quickChat06")},
            new RoomQuickReplyData(){ id = 7, message = Language.GetText("Nineke.quickChat07")},
            new RoomQuickReplyData(){ id = 8, message = Language.GetText("Nineke.quickChat08")},
            new RoomQuickReplyData(){ id = 9, message = Language.GetText("Nineke.quickChat09")},
            new RoomQuickReplyData(){ id = 10, message = Language.GetText("Nineke.quickChat10")},
            new RoomQuickReplyData(){ id = 11, message = Language.GetText("Nineke.quickChat11")},
            new RoomQuickReplyData(){ id = 12, message = Language.GetText("Nineke.quickChat12")},
            new RoomQuickReplyData(){ id = 13, message = Language.GetText("Nineke.quickChat13")},
          
        };

        /// <summary>
        /// Template cloned for each quick reply. LoadSkin restyles this template, so a skin reaches
        /// only the clones made after that LoadSkin call.
        /// </summary>
        private GameObject _quickChatPrefab;
        private GameObject _chatEmojiPrefab;

        // 皮肤相关
        private int _skinType = 1;
        /// <summary>
        /// The ObjectCache on the panel root, and the source of every atlas sprite used for emoji
        /// and skins.
        /// </summary>
        private ObjectCache _assetCache;

        // 聊天记录相关
        private List<RoomChatItemData> _chatMsgListData;
        /// <summary>
        /// Emoji buttons made so far. CreateChatEmojiList reuses an entry by index before it
        /// instantiates a new one.
        /// </summary>
        private List<GameObject> _emojiItemList;

        // 聊天面板切换相关
       private Dictionary<RoomChaTabType, GameObject> _chatPanelContentNodeList = new Dictionary<RoomChaTabType, GameObject>();

        public override string Bundle => "Modules_Lobby/ChatModule/ChatPrefab/UIRoomChatPanel";

        public override WinType WinType => WinType.Middle; // 逻辑上是 Bottom 模式，但是升级配置表是统一的，所以用 Middle

        /// <summary>
        /// Opens the singleton window. OnStart and OnShow cast param to UIRoomChatData, and null
        /// there means skin 1 and an empty history.
        /// </summary>
        public static void Show(object data = null)
        {
            UIRoomChatPanel.Instance.Open(data);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _emojiItemList = new List<GameObject>();

            Transform contentNode = transform.Find("bg/ContentNode");
            Transform prefab_node = transform.Find("prefab_node");
            _quickChatPrefab = prefab_node.Find("QuickChatListItem").gameObject;
            _chatEmojiPrefab = prefab_node.Find("ChatEmojiItem").gameObject;

            _emojiBtn = contentNode.Find("ChatTab/chat_face_btn").GetComponent<Toggle>();
            _quickChatBtn = contentNode.Find("ChatTab/chat_msg_btn").GetComponent<Toggle>();
            _chatRecordBtn = contentNode.Find("ChatTab/chat_record_btn").GetComponent<Toggle>();

            _emojiSelectIcon = _emojiBtn.transform.Find("select_icon").gameObject;
            _quickChatSelectIcon = _quickChatBtn.transform.Find("select_icon").gameObject;
            _chatRecordSelectIcon = _chatRecordBtn.transform.Find("select_icon").gameObject;
            
            // Cleared first because Dictionary.Add throws on a key that is already present.
            _chatPanelContentNodeList.Clear();
            _chatPanelContentNodeList.Add(RoomChaTabType.Emoji, contentNode.Find("FaceNode").gameObject);
            _chatPanelContentNodeList.Add(RoomChaTabType.QuickChat, contentNode.Find("QuickChatNode").gameObject);
            _chatPanelContentNodeList.Add(RoomChaTabType.ChatRecord, contentNode.Find("ChatRecordNode").gameObject);

            _emojiScrollContent = contentNode.Find("FaceNode/Viewport/Content");
            _quickChatListContent = contentNode.Find("QuickChatNode/Viewport/Content");
            // ChatRecordNode carries the LoopListView2 and is also the history tab's content node
            // in the dictionary above.
            _chatListView = contentNode.Find("ChatRecordNode").GetComponent<LoopListView2>();


            _sendBtn = transform.Find("bg/InputNode/sendBtn").GetComponent<Button>();
            _inputField = transform.Find("bg/InputNode/InputField").GetComponent<InputField>();

            // Fetched before LoadSkin, which reads every sprite through it.
            _assetCache = transform.GetComponent<ObjectCache>();

            // Skin 1 is the default when param is null; a param of another type makes this cast
            // throw InvalidCastException.
            _skinType = 1;
            if (param != null)
            {
                UIRoomChatData data = (UIRoomChatData)param;
                _skinType = data.skinType;
            }
            // Runs after _quickChatPrefab is found, because it restyles that template, and before
            // CreateQuickReplyList clones it, so the clones carry the skin.
            LoadSkin(_skinType);

            _emojiBtn.onValueChanged.AddListener(OnEmojiTabChanged);
            _quickChatBtn.onValueChanged.AddListener(OnQuickChatTabChanged);
            _chatRecordBtn.onValueChanged.AddListener(OnChatRecordTabChanged);

            _sendBtn.onClick.AddListener(OnSendBtnClicked);

            // 初始化
            _chatListView.InitListView(0, OnGetItemByIndex);
            // Built once here; OnShow does not rebuild the emoji or quick-reply items.
            CreateChatEmojiList();
            CreateQuickReplyList();

            _inputField.onValueChanged.AddListener(OnInputFieldValueChanged);
            // Set last, after the listeners are attached, so the change fires OnEmojiTabChanged
            // and FaceNode becomes the visible content. Unity raises onValueChanged only when the
            // value actually changes.
            _emojiBtn.isOn = true;
        }

        protected override void OnShow()
        {
            base.OnShow();
            UIRoomChatData data = (UIRoomChatData)param;
            // Sprites are reassigned only when the new skin number differs from the one last
            // loaded.
            if(data != null && _skinType != data.skinType )
            {
                _skinType = data.skinType;
                LoadSkin(_skinType);
            }

            // The history is rebuilt from data.playerMsgList on every show; null data gives an
            // empty history.
            _chatMsgListData = data != null ? ProcessChatMessage(data.playerMsgList) : new List<RoomChatItemData>();
            _chatListView.SetListItemCount(_chatMsgListData.Count);
            _chatListView.ResetListView();
            // Scrolls to the last index so the newest message is in view; with 5 messages this is
            // item 4 at offset 0.
            _chatListView.MovePanelToItemIndex(_chatMsgListData.Count - 1, 0);
        }

        /// <summary>
        /// The select icon follows the toggle both on and off, but the content swaps only on
        /// turn-on. When tabs change, the old toggle's false event then cannot hide the panel the
        /// new toggle just showed, whatever the order of the two events.
        /// </summary>
        private void OnEmojiTabChanged(bool isOn)
        {
            _emojiSelectIcon.SetActive(isOn);
            if(isOn) {
                UpdateChatPanelContentView(RoomChaTabType.Emoji);
            }
        }

        private void OnQuickChatTabChanged(bool isOn)
        {
            _quickChatSelectIcon.SetActive(isOn);
             if(isOn) {
                UpdateChatPanelContentView(RoomChaTabType.QuickChat);
            }
        }

        private void OnChatRecordTabChanged(bool isOn)
        {
            _chatRecordSelectIcon.SetActive(isOn);
             if(isOn) {
                UpdateChatPanelContentView(RoomChaTabType.ChatRecord);
                // Refreshes the history each time this tab opens, from the _chatMsgListData set by
                // the last OnShow, so OnShow must have run first.
                _chatListView.SetListItemCount(_chatMsgListData.Count, true);
                _chatListView.ResetListView();
                _chatListView.MovePanelToItemIndex(_chatMsgListData.Count - 1, 0);
            }
        }

        /// <summary>
        /// Hides all three content nodes, then shows the chosen one. An unknown type returns early
        /// and leaves the current view as it is.
        /// </summary>
        private void UpdateChatPanelContentView(RoomChaTabType type)
        {
            if(!_chatPanelContentNodeList.ContainsKey(type)) return;
            foreach(GameObject go in _chatPanelContentNodeList.Values)
            {
                go.SetActive(false);
            }
            _chatPanelContentNodeList[type].SetActive(true);
        }

        /// <summary>
        /// 表情没有对应的位置信息，是一段固定异的 Altas
        /// </summary>
        private void CreateChatEmojiList()
        {
            int count = _assetCache.GetAltasSpriteCount(_emojiAltasName);
            // An atlas with no sprites builds no buttons.
            if( count <= 0 ) return;
            for(int i = 0; i<count; i++)
            {
                // A per-iteration copy, so each click lambda captures its own value; capturing the
                // loop variable i would give every button the final value.
                int index = i;
                GameObject go;
                // Reuses the button at this index if one exists and instantiates only the missing
                // ones.
                if(index >= _emojiItemList.Count)
                {
                    go = Object.Instantiate<GameObject>(_chatEmojiPrefab);
                    go.transform.SetParent(_emojiScrollContent, false);
                    _emojiItemList.Add(go);
                }
                else
                {
                    go = _emojiItemList[index];
                }
                CDebug.Log("[UIRoomChatPanel CreateChatEmojiList] go = {0}", go);
                CDebug.Log("[UIRoomChatPanel CreateChatEmojiList] _chatEmojiPrefab = {0}", _chatEmojiPrefab);
                go.SetActive(true);
                // Sprite names are numbered from 1, so index 0 loads "chat_emoji_1".
                go.GetComponent<Image>().sprite = _assetCache.GetAltasSprite(_emojiAltasName, "chat_emoji_" + (index+1));

                // The click sends index + 1, the same number as the sprite; the third button
                // (index 2) sends 3. ProcessChatMessage treats any emojiIndex above zero as an
                // emoji.
                go.GetComponent<Button>().onClick.AddListener(()=> {
                    CDebug.Log("[UIRoomChatPanel CreateChatEmojiList] index = {0}", index);
                    OnEmojiClick(index + 1);
                });
            }
        }

        /// <summary>
        /// Fills only emojiIndex and msgType. Sending is left to the listeners of
        /// EvtSendChatMessageClick.
        /// </summary>
        private void OnEmojiClick(int index)
        {
            CDebug.Log("[UIRoomChatPanel OnEmojiClick] index = {0}", index);
            RoomChatMessage message = new RoomChatMessage();
            message.emojiIndex = index;
            message.msgType = RoomChatBroadcastType.Emoji;
            EventCenter.Invoke(RoomBeanEvent.EvtSendChatMessageClick, message);
        }

        private void CreateQuickReplyList()
        {
            // Starts with the Dummy list and overwrites it per scene: Pokdeng gets its own list,
            // and Baccarat gets the Nineke list. A scene named in none of the checks keeps the
            // Dummy list.
            List<RoomQuickReplyData> dataList = _dummyRoomQuickReplyData;
            if (Global.CurrentSceneType == SceneType.Pokdeng) {
                dataList = _pokdengRoomQuickReplyData;
            }

            if (Global.CurrentSceneType == SceneType.Dummy) {
                dataList = _dummyRoomQuickReplyData;
            }

            if (Global.CurrentSceneType == SceneType.Nineke || 
                Global.CurrentSceneType == SceneType.Elephant || 
                Global.CurrentSceneType == SceneType.Baccarat || 
                Global.CurrentSceneType == SceneType.Hilo) {
                dataList = _ninekeRoomQuickReplyData;
            }


            // Each entry gets a fresh clone wrapped by QuickChatListItem. The clone is parented
            // under the list content with its local layout kept (worldPositionStays false).
            for (int i = 0; i < dataList.Count; i++) {
                int index = i;
                GameObject go = Object.Instantiate<GameObject>(_quickChatPrefab);
                go.SetActive(true);
                QuickChatListItem item = new QuickChatListItem(go.transform);
                item.transform.SetParent(_quickChatListContent, false);
                item.Init(dataList[i]);
            }
        }

        private void OnSendBtnClicked()
        {
            // A null or empty input sends nothing.
            if(string.IsNullOrEmpty(_inputField.text)) return;
            RoomChatMessage message = new RoomChatMessage();
            message.msg = _inputField.text.Trim();
            message.msgType = RoomChatBroadcastType.Message;
            EventCenter.Invoke(RoomBeanEvent.EvtSendChatMessageClick, message);
            // After sending, the input is cleared and the whole panel closes.
            _inputField.text = "";
            Close();
        }

        private void OnInputFieldValueChanged(string text)
        {
            // Keeps the send button usable only while the input holds text.
            _sendBtn.interactable = !string.IsNullOrEmpty(text);
        }


        // 列表相关
        // 聊天的填充数据
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            // Returns null for indexes outside the history or for null entries.
            if(index < 0 || index >=  _chatMsgListData.Count)
            {
                return null;
            }
            RoomChatItemData itemData = _chatMsgListData[index];
            if(itemData == null) {
                return null;
            }

            // 设置 Item
            LoopListViewItem2 item = null;
            // Skin 2 uses the blue row prefab and skin 3 the green one; skin 1 and any other
            // number fall back to the red one.
            if( _skinType == 2) {
                 item = listView.NewListViewItem("RoomChatListItemBule");
            } else if(_skinType == 3) {
                 item = listView.NewListViewItem("RoomChatListItemGreen");
            }
            else {
                 item = listView.NewListViewItem("RoomChatListItemRed");
            }
            
            // A new wrapper is built on each request and fills the pooled item with this entry's
            // data.
            RoomChatListItem itemScript = new RoomChatListItem(item.transform);
            if (item.IsInitHandlerCalled == false)
            {
                item.IsInitHandlerCalled = true;
            }
            itemScript.UpdateSetDataToItem(itemData, index);
            return item;
        }

        /// <summary>
        /// Converts server messages one to one into row data. isSelf compares the sender uid with
        /// Global.user.uid as strings, and isSysMsg takes the parameter's value for every row.
        /// </summary>
        private List<RoomChatItemData> ProcessChatMessage(List<RoomChatMessage> messageList, bool isSysMsg = false)
        {
            List<RoomChatItemData> list = new List<RoomChatItemData>();
            for(int i = 0; i < messageList.Count; i++)
            {
                RoomChatMessage message = messageList[i];
                RoomChatItemData itemData = new RoomChatItemData();
                itemData.pic = message.pic;
                itemData.gender = message.gender;
                itemData.isSysMsg = isSysMsg;
                itemData.isSelf = message.uid.ToString() == Global.user.uid.ToString();
                itemData.chatContent = message.msg;
                itemData.name = message.name;
                itemData.sPic = message.sPic;
                itemData.timeStamp = message.timeStamp;
                itemData.isEmoji = message.emojiIndex > 0;
                itemData.emojiIndex = message.emojiIndex;

                itemData.isTrumpet = message.isTrumpet;
                itemData.isSystem = message.isSystem;
                itemData.vipLevel = message.vipLevel;
                // The first row keeps the default isShowTime. A later row shows its time only when
                // it is more than 60 timestamp units after the previous message; with stamps 100,
                // 150 and 220 the second row hides it (gap 50) and the third shows it (gap 70).
                if(i > 0)
                {
                    long timeStamp1 = message.timeStamp;
                    long timeStamp2 = messageList[i - 1].timeStamp;
                    if(timeStamp1 - timeStamp2 > 60) 
                        itemData.isShowTime = true;
                    else 
                        itemData.isShowTime = false;
                }
                list.Add(itemData);
            }
            return list;
        }

        /// <summary>
        /// Appends the skin number to the base name, so "room_chat_bg_" with skin 2 reads
        /// "room_chat_bg_2" from the "Lobby_Room_Chat" atlas.
        /// </summary>
        private Sprite GetSkinSprite(string spriteName, int skinType)
        {
            return _assetCache.GetAltasSprite("Lobby_Room_Chat", spriteName + skinType);
        }

        /// <summary>
        /// 聊天面板换皮
        /// </summary>
        /// <param name="skinType"></param>
        public void LoadSkin(int skinType)
        {
            // 底色
            transform.Find("bg").GetComponent<Image>().sprite = GetSkinSprite("room_chat_bottom_bg_", skinType);

            // 内容区底色
            Transform contentNode = transform.Find("bg/ContentNode");
            contentNode.GetComponent<Image>().sprite = GetSkinSprite("room_chat_bg_", skinType);

            Transform chatTab = contentNode.Find("ChatTab");
            chatTab.GetComponent<Image>().sprite = GetSkinSprite("room_chat_left_tab_bg_", skinType);

            // Face Node
            Transform chatEmoji = contentNode.Find("ChatTab/chat_face_btn");
            chatEmoji.Find("Background").GetComponent<Image>().sprite = GetSkinSprite("room_chat_face_nm_", skinType);
            // Each tab's Checkmark uses the top, middle or bottom tab-button sprite according to
            // its place in the tab column.
            chatEmoji.Find("Background/Checkmark").GetComponent<Image>().sprite = GetSkinSprite("room_chat_left_tab_btn_top_", skinType);
            chatEmoji.Find("select_icon").GetComponent<Image>().sprite = GetSkinSprite("room_chat_face_hl_", skinType);

            // Quick chat
            Transform quikChat = contentNode.Find("ChatTab/chat_msg_btn");
            quikChat.Find("Background").GetComponent<Image>().sprite = GetSkinSprite("room_chat_msg_nm_",skinType);
            quikChat.Find("Background/Checkmark").GetComponent<Image>().sprite = GetSkinSprite("room_chat_left_tab_btn_middle_", skinType);
            quikChat.Find("select_icon").GetComponent<Image>().sprite = GetSkinSprite("room_chat_msg_hl_", skinType);

            // Chat Record
            Transform record = contentNode.Find("ChatTab/chat_record_btn");
            record.Find("Background").GetComponent<Image>().sprite = GetSkinSprite("room_chat_record_nm_",skinType);
            record.Find("Background/Checkmark").GetComponent<Image>().sprite = GetSkinSprite("room_chat_left_tab_btn_bottom_", skinType);
            record.Find("select_icon").GetComponent<Image>().sprite = GetSkinSprite("room_chat_record_hl_", skinType);

            // 输入区底色
            Transform inputNode = transform.Find("bg/InputNode");
            inputNode.GetComponent<Image>().sprite = GetSkinSprite("room_chat_input_bg_", skinType);

            // 快捷消息
            _quickChatPrefab.transform.Find("select_bg").GetComponent<Image>().sprite = GetSkinSprite("room_chat_quick_chat_select_", skinType);
            // These change the template, not existing clones; only quick replies instantiated
            // afterwards get the new select and separator sprites.
            _quickChatPrefab.transform.Find("sep_line").GetComponent<Image>().sprite = GetSkinSprite("room_chat_left_tab_sep_line_", skinType);

            // 输入框字体颜色
            if (skinType == 1)
            {
                // Skin 1 uses its own colour for the input and quick-reply text.
                transform.Find("bg/InputNode/InputField/Text").GetComponent<Text>().color = new Color32(222,109,133,255);
                _quickChatPrefab.transform.Find("Text").GetComponent<Text>().color = new Color32(222,109,133,255);
            }
            else
            {
                // Every skin number other than 1 shares this second text colour.
                transform.Find("bg/InputNode/InputField/Text").GetComponent<Text>().color = new Color32(64,182,173,255);
                _quickChatPrefab.transform.Find("Text").GetComponent<Text>().color = new Color32(64,182,173,255);

            }
        }
    }
}
