/*
 * Renders one row of the room chat list from a RoomChatItemData. The constructor caches two
 * mirrored subtrees, SelfNode and OtherNode, and UpdateSetDataToItem shows the one matching isSelf
 * and fills it. Each row holds an emoji image, a trumpet bubble or a plain text bubble, and that
 * content sets the row's own height. Emoji rows are a fixed 76 high, and text rows are measured by
 * UpdateChatSize. On the other-player side, system messages show a game icon instead of an avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using ValleZo;
using DG.Tweening;
using UnityEngine.UI.Extensions;

namespace Modules_Lobby
{
    public class RoomChatListItem
    {
        /// <summary>
        /// The atlas holding the emoji sprites, named chat_emoji_ plus the index.
        /// </summary>
        private string _emojiAtlasName = "Lobby_Chat_Emoji";
        /// <summary>
        /// Vertical space added to the measured label height when sizing a text row.
        /// </summary>
        private float _chatItemOffsetHeight = 50;

        private Transform _selfChatNode;
        private Transform _otherChatNode;
        private Avatar _otherAvatar;
        private Text _otherContentLabel;
        private Text _otherTrumpetContentLabel;
        private RectTransform _otherContentBg;
        private RectTransform _otherTrumpetRect;
        private GameObject _otherTrumpetIconNode;
        private Image _otherEmojiImage;

        private Avatar _selfAvatar;
        private Text _selfContentLabel;
        private Text _selfTrumpetContentLabel;
        private RectTransform _selfContentBg;
        private RectTransform _selfTrumpetRect;
        private Image _selfEmojiImage;

        private RoomChatItemData _itemData;
        private ObjectCache _assetCache;
        private Transform _itemTransform;
        private RectTransform _chatItemRect;

        public Transform transform { get { return _itemTransform; } set { _itemTransform = value; } }
        public GameObject gameObject { get { return transform.gameObject; } }

        public RoomChatListItem(Transform t)
        {
            _itemTransform = t;

            _selfChatNode = transform.Find("SelfNode");
            _otherChatNode = transform.Find("OtherNode");

            // Both sides need the same child names (Avatar, bubble, bubble/content_label,
            // emoji_icon, trumpetBubble); otherwise Find returns null and the constructor throws.
            _otherAvatar = new Avatar(_otherChatNode.Find("Avatar"));
            _otherContentBg = _otherChatNode.Find("bubble").GetComponent<RectTransform>();
            _otherContentLabel = _otherChatNode.Find("bubble/content_label").GetComponent<Text>();
            _otherEmojiImage = _otherChatNode.Find("emoji_icon").GetComponent<Image>();
            _otherTrumpetRect = _otherChatNode.Find("trumpetBubble").GetComponent<RectTransform>();
            _otherTrumpetIconNode = _otherTrumpetRect.Find("trumpetIcons").gameObject;
            _otherTrumpetContentLabel = _otherTrumpetRect.Find("content_label").GetComponent<Text>();

            _selfAvatar = new Avatar(_selfChatNode.Find("Avatar"));
            _selfContentBg = _selfChatNode.Find("bubble").GetComponent<RectTransform>();
            _selfContentLabel = _selfChatNode.Find("bubble/content_label").GetComponent<Text>();
            _selfEmojiImage = _selfChatNode.Find("emoji_icon").GetComponent<Image>();
            _selfTrumpetRect = _selfChatNode.Find("trumpetBubble").GetComponent<RectTransform>();
            _selfTrumpetContentLabel = _selfTrumpetRect.Find("content_label").GetComponent<Text>();

            // Supplies the emoji atlas sprites.
            _assetCache = transform.GetComponent<ObjectCache>();

            _chatItemRect = transform.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Re-fetches the RectTransform if the cached reference is null. UpdateChatSize uses the
        /// field directly instead.
        /// </summary>
        private RectTransform ChatItemRect
        {
            get
            {
                if (_chatItemRect == null)
                    _chatItemRect = transform.GetComponent<RectTransform>();

                return _chatItemRect;
            }
        }



        public void UpdateSetDataToItem(object data, int index)
        {
            // The cast throws InvalidCastException unless the data is a RoomChatItemData.
            _itemData = (RoomChatItemData)data;

            // Exactly one of the two sides is active for any row.
            _selfChatNode.gameObject.SetActive(_itemData.isSelf);
            _otherChatNode.gameObject.SetActive(!_itemData.isSelf);

            if (_itemData.isSelf)
            {
                UpdateSelfChatInfo();
            }
            else
            {
                UpdateOtherChatInfo();
            }
        }
        private void UpdateSelfChatInfo()
        {
            //头像
            _selfAvatar.BindData(_itemData.sPic, _itemData.gender, true,_itemData.vipLevel);

            //聊天内容
            _selfContentBg.gameObject.SetActive(!_itemData.isEmoji && !_itemData.isTrumpet);
            // The text bubble shows only for a plain message; emoji and trumpet each switch on
            // their own node.
            _selfContentLabel.gameObject.SetActive(!_itemData.isEmoji && !_itemData.isTrumpet);
            _selfEmojiImage.gameObject.SetActive(_itemData.isEmoji);
            _selfTrumpetRect.gameObject.SetActive(_itemData.isTrumpet);
            _selfTrumpetContentLabel.gameObject.SetActive(_itemData.isTrumpet);


            CDebug.Log(DebugType.Lobby, "[RoomChatListItem UpdateSelfChatInfo] _itemData.isEmoji = {0} _itemData.emojiIndex = {1}", _itemData.isEmoji, _itemData.emojiIndex);

            if (_itemData.isEmoji)
            {
                // E.g. emojiIndex 5 loads chat_emoji_5. The row then takes a fixed height of 76
                // and keeps its width.
                _selfEmojiImage.sprite = _assetCache.GetAltasSprite(_emojiAtlasName, "chat_emoji_" + _itemData.emojiIndex);

                Utils.SetRectTransformSize(ChatItemRect, new Vector2(ChatItemRect.rect.width, 76));
            }
            else if (_itemData.isTrumpet)
            {
                // No text is set here, because UpdateChatSize writes chatContent into the label
                // before measuring.
                UpdateChatSize(_selfTrumpetContentLabel.rectTransform, _selfTrumpetContentLabel, _selfTrumpetRect);
            }
            else
                UpdateChatSize(_selfContentLabel.rectTransform, _selfContentLabel, _selfContentBg);
        }

        private void UpdateOtherChatInfo()
        {
            // System messages show the game icon in place of a player avatar.
            if (_itemData.isSystem)
            {
                _otherAvatar.ShowGameIcon(true);
            }
            else
            {
                //头像
                _otherAvatar.BindData(_itemData.sPic, _itemData.gender, true,_itemData.vipLevel);
            }

            // The trumpet icon row is hidden for system messages, which also get no extra 20
            // height in UpdateChatSize.
            _otherTrumpetIconNode.SetActive(!_itemData.isSystem);

            //聊天内容
            _otherContentBg.gameObject.SetActive(!_itemData.isEmoji && !_itemData.isTrumpet);
            _otherContentLabel.gameObject.SetActive(!_itemData.isEmoji && !_itemData.isTrumpet);
            // Trumpet takes precedence over emoji here: with both flags set, only the trumpet
            // bubble is shown.
            _otherEmojiImage.gameObject.SetActive(_itemData.isEmoji && !_itemData.isTrumpet);
            _otherTrumpetRect.gameObject.SetActive(_itemData.isTrumpet);
            _otherTrumpetContentLabel.gameObject.SetActive(_itemData.isTrumpet);


            if (_itemData.isEmoji && !_itemData.isTrumpet)
            {
                _otherEmojiImage.sprite = _assetCache.GetAltasSprite(_emojiAtlasName, "chat_emoji_" + _itemData.emojiIndex);

                Utils.SetRectTransformSize(ChatItemRect, new Vector2(ChatItemRect.rect.width, 76));
            }
            else if (_itemData.isTrumpet)
            {
                _otherTrumpetContentLabel.SetText(_itemData.chatContent);

                
                UpdateChatSize(_otherTrumpetContentLabel.rectTransform, _otherTrumpetContentLabel, _otherTrumpetRect);
            }
            else
            {
                _otherContentLabel.SetText(_itemData.chatContent);
                UpdateChatSize(_otherContentLabel.rectTransform, _otherContentLabel, _otherContentBg);
            }
        }


        private void UpdateChatSize(RectTransform labelRect, Text targetText, RectTransform labelBg)
        {
            // The label needs a LayoutElement. Resetting preferredWidth to -1 lets the first
            // rebuild measure the text at its natural width.
            LayoutElement layout = targetText.GetComponent<LayoutElement>();
            layout.preferredWidth = -1;

            targetText.text = _itemData.chatContent;
            LayoutRebuilder.ForceRebuildLayoutImmediate(labelBg);

            // A background wider than 320 caps the text at 320 so it wraps, and the second rebuild
            // produces the wrapped height.
            if (labelBg.sizeDelta.x > 320)
            {
                layout.preferredWidth = 320;    
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(labelBg);
            // Non-system trumpet messages get 20 extra height. For example, a 60-high label gives
            // 60 + 50 + 20 = 130 for a trumpet row, and 110 for a plain one.
            float fixHeight = _itemData.isTrumpet && !_itemData.isSystem ? 20 : 0;
            CDebug.Log(DebugType.Lobby, "[GlobalChatMsgItem UpdateChatSize]labelRect.sizeDelta.y = {0} fixHeight = {1}", labelRect.sizeDelta.y, fixHeight);
            // Row width is fixed at 460; only the height follows the content.
            Utils.SetRectTransformSize(_chatItemRect, new Vector2(460, labelRect.sizeDelta.y + _chatItemOffsetHeight + fixHeight));
        }
    }


    /// <summary>
    /// Row data. The list item reads isSelf, isEmoji, emojiIndex, isTrumpet, isSystem, sPic,
    /// gender, vipLevel and chatContent.
    /// </summary>
    public class RoomChatItemData
    {
        public string chatContent;
        public string name;
        public string sPic;
        public string pic;
        public string gender;
        public long timeStamp;
        public bool isSysMsg = false;
        public bool isShowTime;
        public bool isSelf;
        public bool isEmoji = false;
        public int emojiIndex;
        public bool isTrumpet = false;
        public bool isSystem;
        public int vipLevel;
    }
}
