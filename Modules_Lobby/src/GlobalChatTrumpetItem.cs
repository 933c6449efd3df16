/*
 * Lays out a system trumpet block inside a chat row. Show turns the node on and stores the
 * message, the parent row rect and the emoji cache. It then sizes the bubble to the text and
 * resizes the parent row to match. Sizing uses the same two-pass width cap as player bubbles, but
 * with its own padding values, and only the bubble's width decides the cap.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using DummyWorld.DataBind;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Modules_Lobby
{
        public class  GlobalChatTrumpetItem
        {
                private RectTransform _chatItemRect;

                private Text _nameLabel;

                private RectTransform _bubbleRect;
                private Text _contentLabel;
                private ObjectCache _emojiCache;
                private Message _itemData;

                /// <summary>
                /// Both gameObject and transform come from the Transform passed to the constructor.
                /// The setter can repoint them, but the fields Init looked up stay bound to the
                /// first Transform.
                /// </summary>
                public GameObject gameObject => transform.gameObject;
                private Transform _chatTransform;
                public Transform transform
                {
                        get => _chatTransform;
                        set { _chatTransform = value; }
                }
        
                /// <summary>
                /// Padding added below the label, larger than the player bubble's 46.
                /// </summary>
                private float _chatItemOffsetHeight = 70f;
                private float _timeLabelHeight = 30f;
                private float _chatMagItemNormalY = -40f;
                private float _chatMagItemShowTimeY = -60f;
                
                public GlobalChatTrumpetItem(Transform t)
                {
                       _chatTransform = t;

                       Init();
                }

                private void Init()
                {
                	_nameLabel = transform.Find("name").GetComponent<Text>();
                	_bubbleRect = transform.Find("bubble").GetComponent<RectTransform>();
                	_contentLabel = _bubbleRect.Find("content_label").GetComponent<Text>();
                }
                
                
                public void Show(Message msg,RectTransform parentRect,ObjectCache emojiCache)
                {
                        gameObject.SetActive(true);
                        _itemData = msg;
                        _chatItemRect = parentRect;
                        _emojiCache = emojiCache;

                        UpdateChatInfo();
                }

                private void UpdateChatInfo()
                {
                       UpdateChatSize(_contentLabel.GetComponent<RectTransform>(),_contentLabel,_bubbleRect);
                }

                private void UpdateChatSize(RectTransform labelRect,Text targetText,RectTransform labelBg)
                {
                        LayoutElement element = targetText.GetComponent<LayoutElement>();
                        
                        // Clearing preferredWidth lets the first rebuild report the unwrapped
                        // width of the new text.
                        element.preferredWidth = -1;
                        
                        targetText.SetText(_itemData.text);
                        LayoutRebuilder.ForceRebuildLayoutImmediate(labelBg);
                        var size = labelBg.sizeDelta.x;
                        // Only the background width is checked. Above 320 the label is capped and
                        // rebuilt so that it wraps.
                        if (size > 320)
                        {
                                element.preferredWidth = 320;
                        }
                        
                        LayoutRebuilder.ForceRebuildLayoutImmediate(labelBg);
                        // Row height = label height + 70, + 30 if the time is shown, + 10 for the
                        // user trumpet type. For example, a label 40 tall on a system trumpet with
                        // no time gives 110.
                        float timeHeight = (_itemData.showTime ? _timeLabelHeight : 0);
                        timeHeight += _itemData.type == (int)MessageType.TypeUserTrumpet ? 10 : 0;
                        Utils.SetRectTransformSize(_chatItemRect,new Vector2(460f,labelRect.sizeDelta.y + _chatItemOffsetHeight + timeHeight));
                        gameObject.GetComponent<RectTransform>().AnchoredPositionY(_itemData.showTime ? _chatMagItemShowTimeY : _chatMagItemNormalY);
                }
        }
}
