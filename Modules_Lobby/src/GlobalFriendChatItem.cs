/*
 * Shows one conversation in the friend chat list: avatar, name, last-message preview and an unread
 * red dot. These sit inside a horizontal ScrollRect that slides aside to reveal a delete button.
 * UpdateSetDataToItem binds a PersonalChatRecord. Tapping the row or the delete button clears the
 * record's hasNew flag, refreshes the dot and raises an event carrying the record, so
 * UpdateSetDataToItem must run before either is clicked.
 */
using System;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using DummyWorld.DataBind;
using Sfs2X.Entities;

namespace Modules_Lobby
{
        class GlobalFriendChatItem
        {
                public GameObject gameObject;
                private ScrollRect _scrollRect;
                private Transform _content;

                private Avatar _avatar;
                private Text _name;
                private Text _latestChat;
                private Button _selectBtn;
                private Button _deleteBtn;
                 
                private PersonalChatRecord _record;
                /// <summary>
                /// Slide behaviour on the ScrollContent node. A tap resets it so the row returns to
                /// its normal position before the click event fires.
                /// </summary>
                private SlideToSide _slideToSide;
                private GameObject _redDot;
                public GlobalFriendChatItem(GameObject go)
                {
                        gameObject = go;

                        BindUI();
                }

                private void BindUI()
                {
                        _selectBtn = gameObject.GetComponent<Button>();
                        _scrollRect = gameObject.transform.Find("ScrollContent").GetComponent<ScrollRect>();
                        _content = gameObject.transform.Find("ScrollContent/Viewport/Content");
                        _avatar= new Avatar(_content.Find("ChatInfo/Avatar"));
                        _redDot= _content.Find("ChatInfo/RedDot").gameObject;
                        _name= _content.Find("ChatInfo/Name").GetComponent<Text>();
                        _latestChat= _content.Find("ChatInfo/ChatTxt").GetComponent<Text>();
                        _deleteBtn= _content.Find("DeleteBtn").GetComponent<Button>();
                        _slideToSide = gameObject.transform.Find("ScrollContent").GetComponent<SlideToSide>();
                        _selectBtn.onClick.AddListener(OnItemTouched);
                        _deleteBtn.onClick.AddListener(OnDeleteBtnClicked);
                }

                private void OnItemTouched()
                {
                    _slideToSide.ResetPos();
                    _record.hasNew = false;
                    UpdateRedDotStatus();
                    EventCenter.Invoke("LobbyEventNames.GLobalChatFriendItemClick", _record);
                }

                private void OnDeleteBtnClicked()
                {
                        CDebug.Log("删除聊天记录 " + _record.Uid);
                        _record.hasNew = false;
                        UpdateRedDotStatus();                        
                        EventCenter.Invoke("LobbyEventNames.GLobalChatFriendItemDelete", _record);
                        // Scrolls the row back to its start after the delete event is raised.
                        _scrollRect.horizontalNormalizedPosition = 0;
                }

                public void UpdateSetDataToItem(PersonalChatRecord data)
                {
                    // A null record leaves the previous binding and display unchanged.
                    if (data == null)
                    {
                        return;
                    }
                    
                    _record = data;

                    if (data.MsgCount > 0)
                    {
                        // The preview uses the last message. Text containing "emoji" anywhere past
                        // index 0 shows the localized emoji label instead; for example,
                        // "<emoji>3</emoji>" has it at index 1.
                        Message msg = data.GetMsg(data.MsgCount-1);
                        _latestChat.text = msg.text.IndexOf("emoji") > 0 ? Language.GetText("Common.emoji") : msg.text;

                    }
                    else
                    {
                        _latestChat.text = "";
                    }
                    UpdateRedDotStatus();
                    // The preview and red dot are updated before this check. A record without base
                    // data therefore keeps the old name and avatar.
                    if (data.BaseData == null) return;
                    // Falls back to the uid when the name is empty.
                    _name.text = string.IsNullOrEmpty(data.BaseData.name) ? data.BaseData.uid.ToString() : data.BaseData.name;
                    _avatar.BindData(data.BaseData.sPic, data.BaseData.gender, true, data.BaseData.vipLevel);
                }

                private void UpdateRedDotStatus()
                {
                    _redDot.SetActive(_record.hasNew);
                }
                
        }
}
