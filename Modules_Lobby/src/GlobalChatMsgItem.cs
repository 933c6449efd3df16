/*
 * Renders one speech bubble inside a chat row, for either the local user or another player. Show
 * stores the message, the parent row's RectTransform and the emoji cache, then UpdateChatInfo
 * fills the name and avatar. It then picks one of three bodies: a user trumpet bubble, an emoji
 * image or a plain text bubble. UpdateChatSize measures text and trumpet bodies, caps their width
 * and sets the parent row's height from the wrapped label, while emoji bodies get a fixed size.
 * Clicking the avatar opens the sender's profile unless the message is a system message or has no
 * uid.
 */
using System;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using DummyWorld.DataBind;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine.Events;

namespace Modules_Lobby
{
        public class GlobalChatMsgItem
        {
                public GameObject chatMsgGameObject;

                private Button _avatarBtn;
                private Avatar _avatar;
                private Text _nameLabel;

                private RichText _contentLabel;
                private RectTransform _contentBg;
                private Image _bubble;

                private Image _emoji;
                private RectTransform _emojiBg;

                private RichText _trumpetLabel;
                private RectTransform _trumpetBg;
                private GameObject _trumpetIconsNode;

                private RectTransform _chatItemRect;

                private Message _itemData;

                private ObjectCache _emojiCache;

                /// <summary>
                /// Padding added to the label height when UpdateChatSize sets the row size for text
                /// and trumpet bubbles.
                /// </summary>
                private float _chatItemOffsetHeight = 46f;
                private float _timeLabelHeight = 30f;
                /// <summary>
                /// Anchored Y of this bubble inside the row. When a time label sits above the
                /// bubble it moves down to -60.
                /// </summary>
                private float _chatMagItemNormalY = -40f;
                private float _chatMagItemShowTimeY = -60f;

                private bool _isEmoji = false;

                public GlobalChatMsgItem(GameObject go)
                {
                        chatMsgGameObject = go;

                        BindUI();
                }

                private void BindUI()
                {
                        _nameLabel = chatMsgGameObject.transform.Find("name").GetComponent<Text>();
                        _contentBg = chatMsgGameObject.transform.Find("bubble").GetComponent<RectTransform>();
                        _avatar = new Avatar(chatMsgGameObject.transform.Find("Avatar"));
                        _avatarBtn = chatMsgGameObject.transform.Find("AvatarBtn").GetComponent<Button>();
                        _bubble = _contentBg.GetComponent<Image>();

                        _emoji = chatMsgGameObject.transform.Find("emoji_bg/emoji_icon").GetComponent<Image>();
                        _emojiBg = chatMsgGameObject.transform.Find("emoji_bg").GetComponent<RectTransform>();

                        _contentLabel = chatMsgGameObject.transform.Find("bubble/content_label").GetComponent<RichText>();

                        _trumpetBg = chatMsgGameObject.transform.Find("trumpetBubble").GetComponent<RectTransform>();
                        // The trumpet label and icons are looked up under the trumpet bubble, not
                        // under the regular bubble node.
                        _trumpetLabel = _trumpetBg.Find("content_label").GetComponent<RichText>();
                        _trumpetIconsNode = _trumpetBg.Find("trumpetIcons").gameObject;

                        _avatarBtn.onClick.AddListener(OnAvatarBtnClick);
                }

                /// <summary>
                /// Strips every emoji open and close tag and keeps the text between them. For
                /// example, "&lt;emoji&gt;7&lt;/emoji&gt;" gives "7".
                /// </summary>
                private string GetEmojiId(string text)
                {
                        string idStr = "";
                        idStr = text.Replace("<emoji>", "");
                        idStr = idStr.Replace("</emoji>", "");
                        return idStr;
                }
                public void Show(Message msg,RectTransform parentRect,ObjectCache emojiCache)
                {
                        chatMsgGameObject.SetActive(true);
                        _itemData = msg;
                        _chatItemRect = parentRect;
                        _emojiCache = emojiCache;
                        UpdateChatInfo();
                }

                public void Hide()
                {
                        chatMsgGameObject.SetActive(false);
                }
                
                private void SetUserInfo()
                {
                        // Name and avatar are refreshed only when reserved is present. Without it,
                        // this node keeps the name and avatar of the previous message shown on it.
                        if (_itemData.reserved != null)
                        {
                                _nameLabel.SetTextWithEllipsis(_itemData.reserved.name);
                        }
                        
                        if (_itemData.reserved != null)
                        {
                                _avatar.BindData(_itemData.reserved.sPic, _itemData.reserved.gender, true, _itemData.reserved.vipLevel);
                        }

                        if (_itemData.isSystem)
                        {
                               _avatar.ShowGameIcon(true);
                        }
                        
                }

                private void UpdateChatInfo()
                {
                       string text = _itemData.text;
                       
                       SetUserInfo();
                       // All three bodies are hidden first so that only the chosen one stays
                       // active.
                       _emojiBg.gameObject.SetActive(false);
                       _contentBg.gameObject.SetActive(false);
                       _trumpetBg.gameObject.SetActive(false);
                       if (_itemData.type == (int)MessageType.TypeUserTrumpet)
                       {
                               _trumpetBg.gameObject.SetActive(true);
                               // Trumpet icons appear for player trumpets and are hidden when the
                               // message is flagged as a system message.
                               _trumpetIconsNode.SetActive(!_itemData.isSystem);
                               UpdateChatSize(_trumpetLabel.GetComponent<RectTransform>(),_trumpetLabel,_trumpetBg);
                       }
                       else
                       {
                               int emojiId = 0;
                               // A message counts as an emoji only if it starts with the open tag
                               // and the stripped remainder parses as an int. "<emoji>x</emoji>"
                               // fails the parse, so it falls back to the text bubble and shows
                               // the raw markup.
                               _isEmoji = text.StartsWith("<emoji>") && int.TryParse(GetEmojiId(text), out emojiId);
                               _emojiBg.gameObject.SetActive(_isEmoji);
                               _contentBg.gameObject.SetActive(!_isEmoji);
                               if (_isEmoji)
                               {
                                       // Sprite names are one-based while sent ids are zero-based:
                                       // id 0, sent by the first emoji button, loads chat_emoji_1.
                                       var emojiIndex = emojiId + 1;
                                       _emoji.sprite = _emojiCache.GetAltasSprite("Lobby_Chat_Emoji", "chat_emoji_" + emojiIndex);
                                       var labelHeight = _itemData.showTime ? _timeLabelHeight : 0;
                                       var iconSize = 120;
                                       // Emoji rows are 460 wide and 120 tall, plus 30 when a time
                                       // label is shown, which gives 150.
                                       Utils.SetRectTransformSize(_chatItemRect,new Vector2(460f,iconSize + labelHeight));
                                       chatMsgGameObject.GetComponent<RectTransform>().AnchoredPositionY(_itemData.showTime ? _chatMagItemShowTimeY : _chatMagItemNormalY);
                               }
                               else
                               {
                                       UpdateChatSize(_contentLabel.GetComponent<RectTransform>(),_contentLabel,_contentBg);
                               }
                       }
                }

                private void UpdateChatSize(RectTransform labelRect,Text targetText,RectTransform labelBg)
                {
                        // Sizing relies on a LayoutElement on the label. Setting preferredWidth to
                        // -1 clears any cap left from an earlier message, so the first rebuild
                        // measures the new text's natural width.
                        LayoutElement element = targetText.GetComponent<LayoutElement>();
                        
                        element.preferredWidth = -1;
                        
                        targetText.SetText(_itemData.text);
                        LayoutRebuilder.ForceRebuildLayoutImmediate(labelBg);
                        var bgWidth = labelBg.sizeDelta.x;
                        var txtWidth = targetText.preferredWidth;
                        
                        // Past 320 the label is capped to force wrapping, and the second rebuild
                        // recomputes the height for the wrapped lines. For example, text 500 wide
                        // wraps at 320 and grows taller.
                        if (bgWidth > 320 || txtWidth > 320)
                        {
                                element.preferredWidth = 320;
                        }
                        
                        LayoutRebuilder.ForceRebuildLayoutImmediate(labelBg);
                        
                        // Row height = label height + 46, + 30 if the time is shown, + 20 for
                        // trumpet types, + 20 always. For example, a label 60 tall with the time
                        // shown on a user trumpet gives 60 + 46 + 30 + 20 + 20 = 176.
                        float timeHeight = (_itemData.showTime ? _timeLabelHeight : 0);
                        float trumpet = (_itemData.type == (int)MessageType.TypeUserTrumpet || _itemData.type == (int)MessageType.TypeSystemTrumpet) ? 20f : 0f;
                        timeHeight += trumpet;
                        timeHeight += 20;//--安卓上文案大于两行会导致排版错误
                        CDebug.Log($"[GlobalChatMsgItem UpdateChatSize]labelRect.sizeDelta.y = {labelRect.sizeDelta.y} fixHeight = {timeHeight}");
                        Utils.SetRectTransformSize(_chatItemRect,new Vector2(460f,labelRect.sizeDelta.y + _chatItemOffsetHeight + timeHeight));
                        chatMsgGameObject.GetComponent<RectTransform>().AnchoredPositionY(_itemData.showTime ? _chatMagItemShowTimeY : _chatMagItemNormalY);
                }

                private void OnAvatarBtnClick()
                {
                        CDebug.Log($"[GlobalChatMsgItem OnAvatarBtnClick] _itemData.uid = {_itemData.uid}");
                        // Avatar clicks on system messages or on messages without a uid do
                        // nothing.
                        if (string.IsNullOrEmpty(_itemData.uid) || _itemData.isSystem)
                        {
                                
                        }
                        else
                        {
                                UISingletonWindow<UIProfile>.Instance.Open(_itemData.uid);
                        }
                }
        }
}
