/*
 * Represents one quick-reply chat button and its data. Init binds a RoomQuickReplyData, shows its
 * message and wires the click. The click builds a QuickReply RoomChatMessage carrying the message
 * text and reply id, and raises EvtSendChatMessageClick through EventCenter for whichever listener
 * sends it.
 */
using UnityEngine;
using ValleZo;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class QuickChatListItem
    {
        private GameObject _selectBg;
        private Text _label;
        private Button _button;
        private RoomQuickReplyData _quickChatData;
        private Transform _itemTransform;

        public Transform transform { get { return _itemTransform; } set { _itemTransform = value; } }
        public GameObject gameObject { get { return transform.gameObject; } }

        public QuickChatListItem(Transform t)
        {
            _itemTransform = t;
        }

        public void Init(RoomQuickReplyData agr)
        {
            _quickChatData = agr;
            // Init expects children named Text and select_bg, and a Button on the item itself.
            _label = transform.Find("Text").GetComponent<Text>();
            _button = gameObject.GetComponent<Button>();
            _selectBg = transform.Find("select_bg").gameObject;
            SetText(agr.message);
            _button.onClick.AddListener(OnClick);
        }

        public void SetText(string text)
        {
            _label.text = text;
        }

        private void OnClick()
        {
            CDebug.Log(DebugType.Lobby, "[QuickChatListItem OnClick] id = {0}", _quickChatData.id);

            RoomChatMessage msg = new RoomChatMessage();
            msg.msg = _quickChatData.message;
            msg.msgType = RoomChatBroadcastType.QuickReply;
            // The reply id travels with the text as quickReplyIndex.
            msg.quickReplyIndex = _quickChatData.id;
            EventCenter.Invoke(RoomBeanEvent.EvtSendChatMessageClick, msg);
        }
    }


    public class RoomQuickReplyData
    {
        public int id;
        public string message;
    }


}
