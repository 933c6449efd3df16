/*
 * Drives one row of the global chat list and picks one of four forms: a tip line, a system trumpet
 * block, or a self or other speech bubble, based on message type and sender. UpdateSetDataToItem
 * stores the message and calls ShowItem, which hides every form and then turns one on. The row's
 * RectTransform and ObjectCache are handed to the chosen sub-item, which resizes the row to fit
 * its content. The row height therefore comes from whichever form was shown last.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using DummyWorld.DataBind;
using Sfs2X.Entities;

namespace Modules_Lobby
{
        public class GlobalChatItem
        {
                public GameObject gameObject;

                private GlobalChatMsgItem _selfChatItem;
                private GlobalChatMsgItem _otherChatItem;
                private Text _timeLabel;

                private RectTransform _chatItemRect;
                private Text _tipMsg;

                private GlobalChatTrumpetItem _systemChatItem;

                /// <summary>
                /// Taken from the row's own GameObject and shared with the sub-items, which load
                /// emoji sprites from it.
                /// </summary>
                private ObjectCache _emojiCache;
                private Message _itemData;
                private bool _isSelfSpeak;
                private Color _normalTipColor = new Color32(175, 127, 112, 255);
                private Color _notEnoughTipColor = new Color32(242, 76, 25, 255);
                
                public GlobalChatItem(GameObject go)
                {
                       gameObject = go;
                       BindUI();
                }

                private void BindUI()
                {
                        // The two bubble wrappers and the trumpet wrapper are built once here and
                        // reused for every later message passed to UpdateSetDataToItem.
                        _selfChatItem = new GlobalChatMsgItem(gameObject.transform.Find("SelfNode").gameObject);
                        _otherChatItem = new GlobalChatMsgItem(gameObject.transform.Find("OtherNode").gameObject);
                        _timeLabel = gameObject.transform.Find("time_label").GetComponent<Text>();
                        _chatItemRect = gameObject.GetComponent<RectTransform>();
                        _tipMsg = gameObject.transform.Find("tip_msg").GetComponent<Text>();
                        _systemChatItem = new GlobalChatTrumpetItem(gameObject.transform.Find("system_msg"));
                        _emojiCache = gameObject.GetComponent<ObjectCache>();
                }

                private void Awake()
                {
                     
                }

                public void UpdateSetDataToItem(Message data)
                {
                        _itemData = data;
                        ShowItem();
                }

                public void ShowItem()
                {
                        // When showTime is false the time text is cleared, not hidden, so a reused
                        // row never keeps the previous message's time.
                        _timeLabel.SetText(_itemData.showTime ? DateTimeUtils.ConvertTimestampToStrWithHMS(_itemData.createdAt) : "");
                        // Everything is hidden first so that a row which held another form before
                        // shows only the new one.
                        _otherChatItem.Hide();
                        _selfChatItem.Hide();
                        _systemChatItem.gameObject.SetActive(false);
                        _tipMsg.gameObject.SetActive(false);

                        if (_itemData.type == 1)//tips
                        {
                                _tipMsg.gameObject.SetActive(true);
                                // Tip rows get a fixed 460 by 40 size and are not measured from
                                // their text.
                                Utils.SetRectTransformSize(_chatItemRect,new Vector2(460f,40f));
                                _tipMsg.SetText(GetTipsMsg());
                                // Only SpeakTimeNotEnough gets the warning colour. Every other ret
                                // value, including ones GetTipsMsg does not handle, gets the
                                // normal colour.
                                _tipMsg.color = _itemData.ret == (int)ChatRetCode.SpeakTimeNotEnough? _notEnoughTipColor : _normalTipColor;
                        }
                        else if(_itemData.type == (int)MessageType.TypeSystemTrumpet)//systemMsg Trumpet
                        {
                                _systemChatItem.Show(_itemData,_chatItemRect,_emojiCache);
                        }
                        else
                        {
                                // Compares the message uid string with the local user's uid turned
                                // into a string. For example, uid "1001" matches local uid 1001,
                                // so the self bubble is shown.
                                _isSelfSpeak = _itemData.uid == Global.user.uid.ToString();
                                if (_isSelfSpeak)
                                {
                                        _selfChatItem.Show(_itemData,_chatItemRect,_emojiCache);
                                }
                                else
                                {
                                        _otherChatItem.Show(_itemData,_chatItemRect,_emojiCache);
                                }
                        }
                }

                /// <summary>
                /// Maps the tip's ret code to localized text. Any ret other than the three handled
                /// codes returns an empty string, so the tip line shows blank.
                /// </summary>
                private string GetTipsMsg()
                {
                        string tipMsg = "";
                        if (_itemData.ret == (int)ChatRetCode.SpeakTimeLowerThanFive)
                        {
                                tipMsg = Language.GetText("Chat.speakTimeLowerThanFive");
                        }else if (_itemData.ret == (int)ChatRetCode.SpeakTooQuick)
                        {
                                tipMsg = Language.GetText("Chat.sendMsgTooQuick");
                        }else if(_itemData.ret == (int)ChatRetCode.SpeakTimeNotEnough)
                        {
                                tipMsg = Language.GetText("Chat.sendMsgTimesNotEnough");
                        }
                        return tipMsg;
                }
                
                private void OnContentClick()
                {
                }
        }
}
