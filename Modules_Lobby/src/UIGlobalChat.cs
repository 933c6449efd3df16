/*
 * Builds its three lists once, each empty at first, and from then on only tells them how many
 * items to show: the item callbacks read MyChatMgr's WorldMessages and PersonalRecords afresh each
 * time an item is drawn. The MyChatMgr events and ShowTab only reset those counts. TargetFriendUid
 * ties the parts together: selecting a partner sets it, the personal chat list draws that
 * partner's record from it, and sending, image upload and closing all check it before choosing
 * between the world and the partner.
 */
using System.Collections;
using System.Collections.Generic;
using DummyWorld;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// The lobby chat: tab 1 is the world chat (players, trumpets and system messages), tab 3 the
    /// personal chats (the list of partners, and the conversation with the chosen one). Messages come
    /// from MyChatMgr; the input, emoji panel and picked images send to the world, or to the chosen
    /// partner on tab 3 (chat/context tells the server which conversation is open); the trumpet
    /// button opens UITrumpetInputDialog.
    /// </summary>
    public class UIGlobalChat : UISingletonWindow<UIGlobalChat>
    {
        public const int WorldTab = 1;
        public const int PersonalTab = 3;

        public override string Bundle => WindowConfig.UIGlobalChat;
        public override WinType WinType => WinType.Normal;

        /// <summary>
        /// Kept while the window is closed, because OnShow reapplies this tab instead of going back
        /// to the world tab.
        /// </summary>
        public int CurTabType { get; private set; } = WorldTab;
        /// <summary>
        /// Null until a partner is selected or after that partner's conversation is deleted; while
        /// null, the personal chat list is empty and sends on the personal tab go to the world
        /// chat.
        /// </summary>
        public string TargetFriendUid { get; private set; }

        private Toggle _worldTab;
        private Toggle _personalTab;
        private GameObject _worldNode;
        private GameObject _personalNode;
        private LoopListView2 _worldList;
        private LoopListView2 _friendList;
        private LoopListView2 _personalList;
        private InputField _input;
        private GameObject _emojiPanel;
        /// <summary>
        /// Each recycled list item gets one wrapper, made the first time its GameObject is handed
        /// out and reused whenever that object is filled again.
        /// </summary>
        private readonly Dictionary<GameObject, GlobalChatItem> _chatItems = new Dictionary<GameObject, GlobalChatItem>();
        private readonly Dictionary<GameObject, GlobalFriendChatItem> _friendItems = new Dictionary<GameObject, GlobalFriendChatItem>();

        protected override void OnStart()
        {
            base.OnStart();
            _worldTab = transform.Find("Tabs/WorldTab").GetComponent<Toggle>();
            _personalTab = transform.Find("Tabs/PersonalTab").GetComponent<Toggle>();
            new ChatTabBtn(_worldTab.gameObject);
            new ChatTabBtn(_personalTab.gameObject);
            // Only the toggle being switched on acts; the one switching off in the same group
            // changes nothing.
            _worldTab.onValueChanged.AddListener(isOn => { if (isOn) ShowTab(WorldTab); });
            _personalTab.onValueChanged.AddListener(isOn => { if (isOn) ShowTab(PersonalTab); });
            _worldNode = transform.Find("WorldNode").gameObject;
            _personalNode = transform.Find("PersonalNode").gameObject;
            _worldList = _worldNode.transform.Find("ChatList").GetComponent<LoopListView2>();
            _friendList = _personalNode.transform.Find("FriendList").GetComponent<LoopListView2>();
            _personalList = _personalNode.transform.Find("ChatList").GetComponent<LoopListView2>();
            _worldList.InitListView(0, (view, i) => GetChatItem(view, i, MyChatMgr.Instance.WorldMessages));
            _friendList.InitListView(0, GetFriendItem);
            // This callback copies the selected partner's messages again on every item request, so
            // it always follows TargetFriendUid.
            _personalList.InitListView(0, (view, i) => GetChatItem(view, i, PersonalMessages()));
            _input = transform.Find("InputNode/InputField").GetComponent<InputField>();
            transform.Find("InputNode/SendBtn").GetComponent<Button>().onClick.AddListener(OnSendClick);
            // The lambda reads _emojiPanel when clicked, so it is enough that the field is set a
            // few lines below.
            transform.Find("InputNode/EmojiBtn").GetComponent<Button>().onClick.AddListener(() => _emojiPanel.SetActive(true));
            transform.Find("InputNode/TrumpetBtn").GetComponent<Button>().onClick.AddListener(() => UITrumpetInputDialog.Instance.Open());
            transform.Find("InputNode/ImageBtn").GetComponent<Button>().onClick.AddListener(OnImageClick);
            _emojiPanel = transform.Find("EmojiPanel").gameObject;
            new GlobalChatEmojiPanel(_emojiPanel);
            // Hidden until EmojiBtn is pressed; the GLOBAL_CHAT_CLOSE_EMOJI_BACK_AREE event hides
            // it again.
            _emojiPanel.SetActive(false);
            transform.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(Close);
        }

        /// <summary>
        /// Each listener added here needs its removal in RemoveEventListeners, with the same event
        /// name and handler.
        /// </summary>
        protected override void AddEventListeners()
        {
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_NEW_MSG, OnWorldChanged);
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_NEW_TRUMPET_MSG, OnWorldChanged);
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_SYSTEM_NEW_MSG, OnWorldChanged);
            // MyChatMgr does not store the type 1 tip in WorldMessages, so this event only redraws
            // the world list at its current count.
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_RESPONSE_MSG, OnWorldChanged);
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_FRIEND_UPDATE, OnPersonalChanged);
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_FRIEND_ITEM_Click, OnFriendClick);
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_FRIEND_ITEM_DELETE, OnFriendDelete);
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_CLOSE_EMOJI_BACK_AREE, OnCloseEmoji);
        }

        protected override void RemoveEventListeners()
        {
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_NEW_MSG, OnWorldChanged);
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_NEW_TRUMPET_MSG, OnWorldChanged);
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_SYSTEM_NEW_MSG, OnWorldChanged);
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_RESPONSE_MSG, OnWorldChanged);
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_FRIEND_UPDATE, OnPersonalChanged);
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_FRIEND_ITEM_Click, OnFriendClick);
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_FRIEND_ITEM_DELETE, OnFriendDelete);
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_CLOSE_EMOJI_BACK_AREE, OnCloseEmoji);
        }

        protected override void OnShow()
        {
            base.OnShow();
            ShowTab(CurTabType);
        }

        /// <summary>Opens the conversation with this player on the personal tab, pulling its history.</summary>
        public IEnumerator JumpToPersonal(UserData user)
        {
            var partner = new ChatLastMessage { uid = user.UidStr, name = user.name, sPic = user.sPic, gender = user.gender, vipLevel = user.vipLevel, read = true };
            PersonalChatRecord record = MyChatMgr.Instance.AddPersonalRecord(partner);
            // Setting isOn fires onValueChanged only when the value changes, so the explicit
            // ShowTab below also covers the case where the personal tab was already on.
            _personalTab.isOn = true;
            ShowTab(PersonalTab);
            bool done = false;
            // Both callbacks that SelectFriend passes to ChatInfo.ChatList call done, so the
            // coroutine ends once that request answers either way.
            SelectFriend(record, () => done = true);
            yield return new WaitUntil(() => done);
        }

        private void ShowTab(int tab)
        {
            CurTabType = tab;
            _worldNode.SetActive(tab == WorldTab);
            _personalNode.SetActive(tab == PersonalTab);
            // Both lists are recounted whichever tab is shown, so the hidden one is current when
            // it is switched to.
            OnWorldChanged(null);
            OnPersonalChanged(null);
        }

        private List<Message> PersonalMessages()
        {
            var messages = new List<Message>();
            PersonalChatRecord record = MyChatMgr.Instance.GetPersonalRecord(TargetFriendUid);
            // A null record, when no partner is selected or the conversation has gone, gives an
            // empty list.
            for (int i = 0; record != null && i < record.MsgCount; i++) messages.Add(record.GetMsg(i));
            return messages;
        }

        private void OnWorldChanged(object msg)
        {
            // The false keeps the current scroll position instead of jumping back to the first
            // item.
            _worldList.SetListItemCount(MyChatMgr.Instance.WorldMessages.Count, false);
        }

        private void OnPersonalChanged(object data)
        {
            _friendList.SetListItemCount(MyChatMgr.Instance.PersonalRecords.Count, false);
            _personalList.SetListItemCount(PersonalMessages().Count, false);
        }

        private LoopListViewItem2 GetChatItem(LoopListView2 view, int index, List<Message> messages)
        {
            // Returning null tells the list there is no item at this index, which covers a list
            // that has shrunk since its count was last set.
            if (index < 0 || index >= messages.Count) return null;
            LoopListViewItem2 item = view.NewListViewItem("GlobalChatItem");
            if (!_chatItems.TryGetValue(item.gameObject, out GlobalChatItem chatItem))
                _chatItems[item.gameObject] = chatItem = new GlobalChatItem(item.gameObject);
            chatItem.UpdateSetDataToItem(messages[index]);
            return item;
        }

        private LoopListViewItem2 GetFriendItem(LoopListView2 view, int index)
        {
            List<PersonalChatRecord> records = MyChatMgr.Instance.PersonalRecords;
            if (index < 0 || index >= records.Count) return null;
            LoopListViewItem2 item = view.NewListViewItem("GlobalFriendChatItem");
            if (!_friendItems.TryGetValue(item.gameObject, out GlobalFriendChatItem friendItem))
                _friendItems[item.gameObject] = friendItem = new GlobalFriendChatItem(item.gameObject);
            friendItem.UpdateSetDataToItem(records[index]);
            return item;
        }

        private void OnFriendClick(object data)
        {
            SelectFriend((PersonalChatRecord)data, null);
        }

        private void SelectFriend(PersonalChatRecord record, System.Action done)
        {
            // The target and the cleared hasNew flag are set before the refresh at the end, so the
            // partner's stored messages show at once and the refresh after the pull adds the rest.
            TargetFriendUid = record.Uid;
            record.hasNew = false;
            // The 1 marks this conversation as open; OnClose sends 0 for the partner still
            // selected when the window closes.
            ChatInfo.ChatContext(1, record.Uid);
            ChatInfo.RequestFriendChatUpRead(record.Uid);
            ChatInfo.ChatList(record, () => { OnPersonalChanged(null); done?.Invoke(); }, json => done?.Invoke());
            OnPersonalChanged(null);
        }

        private void OnFriendDelete(object data)
        {
            var record = (PersonalChatRecord)data;
            // Clearing the target empties the personal chat list and sends later messages to the
            // world chat. The record itself is not removed here but left to whatever
            // ChatInfo.ChatMsgDelete sets off.
            if (record.Uid == TargetFriendUid) TargetFriendUid = null;
            ChatInfo.ChatMsgDelete(record.Uid);
        }

        private void OnCloseEmoji(object data)
        {
            _emojiPanel.SetActive(false);
        }

        /// <summary>A picked photo goes up through upload/chat; its address is sent like a message, as type 2.</summary>
        private void OnImageClick()
        {
            NativeInterface.TakePhoto(path => ChatInfo.UploadImage((string)path, reply =>
            {
                // Any ret other than 0 shows the failure tip and sends nothing.
                if (reply["ret"].ToInt() != 0)
                {
                    UITopTip.Show(Language.GetText("Common.fail"));
                    return;
                }
                // Only the first address in info.urls is sent.
                string url = reply["info"]["urls"][0].ToString();
                // The same choice of target as for typed text: the partner only on the personal
                // tab with a partner selected, else the world.
                if (CurTabType == PersonalTab && !string.IsNullOrEmpty(TargetFriendUid))
                    MyChatMgr.Instance.SendMessagePersonal(url, 2, TargetFriendUid);
                else
                    MyChatMgr.Instance.SendMessageGlobal(url, 2);
            }), null);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Sent only if a partner was selected, matching the 1 sent in SelectFriend.
            if (!string.IsNullOrEmpty(TargetFriendUid)) ChatInfo.ChatContext(0, TargetFriendUid);
        }

        private void OnSendClick()
        {
            // Trimming first makes input of only spaces count as empty, so it gets the tip instead
            // of being sent.
            string text = _input.text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                UITopTip.Show(Language.GetText("Common.inputSendContent"));
                return;
            }
            // Type 0 is a plain text bubble.
            if (CurTabType == PersonalTab && !string.IsNullOrEmpty(TargetFriendUid))
                MyChatMgr.Instance.SendMessagePersonal(text, 0, TargetFriendUid);
            else
                MyChatMgr.Instance.SendMessageGlobal(text, 0);
            // The input is cleared even when MyChatMgr.Send drops the message for want of a
            // connected link, because Send reports nothing back.
            _input.text = "";
        }
    }
}
