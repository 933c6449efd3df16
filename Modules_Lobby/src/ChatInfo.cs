/*
 * Static wrappers for the chat endpoints. Each method builds an HTTPReqData with a URL and form
 * fields and attaches a callback that reads retCode, then hands the request to EventCenter under
 * the HttpPost event name. On retCode 0 the callback updates local state where needed, such as
 * MyChatMgr's message records, the session list or the user's trumpet count, and then calls the
 * success callback. Any other code goes to the failure callback, with the response JSON where that
 * callback takes it. Image upload works differently: it reads a local file and runs an upload
 * coroutine directly. The remaining classes are plain field holders that LitJson's JsonMapper
 * fills from JSON.
 */
using System.IO;
using System;
using LitJson;
using UnityEngine.Events;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;
using Modules_Lobby;

namespace Modules_Lobby
{
    public class ChatInfo
    {
        /// <summary>
        /// Loads the full message history with one chat partner, but only once per partner. When
        /// MyChatMgr reports the detail for data.Uid as already pulled, the success callback runs
        /// at once and no request is sent. Results reach the caller only through the callbacks,
        /// never on return.
        /// </summary>
        public static void ChatList(PersonalChatRecord data, Action succeCallback = null, Action<JsonData> failCallback = null)
        {
            if (Singleton<MyChatMgr>.Instance.HasPullDetailByUid(data.Uid))
            {
                if(succeCallback!=null)
                {
                    succeCallback();
                }
                return;
            }
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "chat/session/detail";
            WWWForm form = new WWWForm();
            form.AddField("receiverId", data.Uid);
            httpData.wwwForm = form;
            // Runs when the response arrives. On retCode 0 the messages are refreshed and stored
            // before succeCallback runs. When info.messages is empty, nothing is stored but
            // success is still reported.
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // An empty messages string skips both parsing and storing.
                    if (!string.IsNullOrEmpty(StringUtils.ToString(jsonData["info"]["messages"])))
                    {
                        List<Message> messages = JsonMapper.ToObject<List<Message>>(StringUtils.ToString(jsonData["info"]["messages"]));
                        foreach (var item in messages)
                        {
                            // Each message carries a snapshot of the sender's profile in reserved.
                            // For the partner, that snapshot is replaced with the name, sPic and
                            // vipLevel from data.BaseData, so stored history shows the current
                            // profile rather than the one from when the message was sent.
                            if (item.uid == data.Uid)
                            {
                                // check user info change
                                if (item.reserved != null)
                                {
                                    if (item.reserved.name != data.BaseData.name || item.reserved.sPic != data.BaseData.sPic || item.reserved.vipLevel != data.BaseData.vipLevel)
                                    {
                                        item.reserved.name = data.BaseData.name;
                                        item.reserved.sPic = data.BaseData.sPic;
                                        item.reserved.vipLevel = data.BaseData.vipLevel;
                                    }
                                }
                            }
                            // Applies the same refresh to messages sent by the current user, using
                            // Global.user as the source. A message whose uid matches neither side
                            // keeps its reserved data as received.
                            if (item.uid == Global.user.UidStr)
                            {
                                // check user info change
                                if (item.reserved != null)
                                {
                                    if (item.reserved.name != Global.user.name || item.reserved.sPic != Global.user.sPic || item.reserved.vipLevel != Global.user.vipLevel)
                                    {
                                        item.reserved.name = Global.user.name;
                                        item.reserved.sPic = Global.user.sPic;
                                        item.reserved.vipLevel = Global.user.vipLevel;
                                    }
                                }
                            }
                        }
                        // Messages are stored only after every one of them has been refreshed.
                        Singleton<MyChatMgr>.Instance.InsertMessageRecords(messages);

                    }

                    if(succeCallback!=null)
                    {
                        succeCallback();
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback(jsonData);
                    }
                }

            };
            // MyChatMgr is changed only inside the callback on retCode 0, so a failed request
            // leaves local chat state untouched.
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }

        /// <summary>
        /// Deletes the whole session with targetId on the server. The session is removed locally
        /// from MyChatMgr only after retCode 0. On failure the local session stays and failCallback
        /// receives the response JSON.
        /// </summary>
        public static void ChatMsgDelete(string targetId, Action succeCallback = null, Action<JsonData> failCallback = null)
        {
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "chat/session/delete";
            WWWForm form = new WWWForm();
            form.AddField("other", targetId);
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    Singleton<MyChatMgr>.Instance.DeletePersonalChatByUID(targetId);
                    if (succeCallback != null)
                    {
                        succeCallback();
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback(jsonData);
                    }
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }

        /// <summary>
        /// Fetches the latest message of each chat session and passes the parsed list to
        /// MyChatMgr.OnAddNewMsgs before reporting success. Unlike ChatList, it parses
        /// info.messages without checking whether it is empty.
        /// </summary>
        public static void ChatLastMsgList(Action succeCallback = null, Action<JsonData> failCallback = null)
        {
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "chat/session/list";
            WWWForm form = new WWWForm();
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    List<ChatLastMessage> messages = JsonMapper.ToObject<List<ChatLastMessage>>(StringUtils.ToString(jsonData["info"]["messages"]));
                    Singleton<MyChatMgr>.Instance.OnAddNewMsgs(messages);
                    if (succeCallback != null)
                    {
                        succeCallback();
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback(jsonData);
                    }
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }

        /// <summary>
        /// Posts typ and the friend's id to chat/context. The response body is not read, so only
        /// success or failure reaches the caller.
        /// </summary>
        public static void ChatContext(int typ, string friendId, Action succeCallback = null, Action<JsonData> failCallback = null)
        {
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "chat/context";
            WWWForm form = new WWWForm();
            form.AddField("typ", typ);
            form.AddField("other", friendId);

            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    if (succeCallback != null)
                    {
                        succeCallback();
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback(jsonData);
                    }
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }

        /// <summary>
        /// Uploads a local image file to the chat upload endpoint. The file name is the text after
        /// the last '/': "photos/2/pic.jpg" gives "pic.jpg", and a path with no '/' is used whole.
        /// File.ReadAllBytes throws if the file cannot be read, before any request is built.
        /// </summary>
        public static void UploadImage(string path, DummyWorld.HTTPCallback uploadImageCallback)
        {
            byte[] bytes = File.ReadAllBytes(path);
            string[] file_names = path.Split('/');
            string file_name = file_names[file_names.Length - 1];
            CDebug.Log(DebugType.App, "[Chat ImagePicked] fileName = " + file_name);
            string url = NetUtils.FormatUploadCdnUrl("upload/chat");

            WWWForm form = new WWWForm();
            form.AddField("type", "chat");
            // The part is always labelled image/png, whatever the file's actual format.
            form.AddBinaryData("upload", bytes, file_name, "image/png");

            // The upload runs as a coroutine, so this method returns before the upload finishes
            // and uploadImageCallback is the only way the result comes back.
            CoroutineProxy.Start(HTTP.UploadImage(url, form, uploadImageCallback));
        }

        /// <summary>
        /// Sends a broadcast message. On success, the server's info.trumpet value overwrites
        /// Global.user.trumpet before succeCallback runs.
        /// </summary>
        public static void SpeakerSend(string msg, Action succeCallback = null, Action<JsonData> failCallback = null)
        {
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "chat/speaker";
            WWWForm form = new WWWForm();
            form.AddField("msg", msg);

            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    Global.user.trumpet = jsonData["info"]["trumpet"].ToInt(); ;
                    if (succeCallback != null)
                    {
                        succeCallback();
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback(jsonData);
                    }
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }

        /// <summary>
        /// Marks the session with uid as read on the server. No local state changes here, and
        /// unlike the other methods its failure callback receives no response data.
        /// </summary>
        public static void RequestFriendChatUpRead(string uid, Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "chat/session/set_read";
            WWWForm form = new WWWForm();
            form.AddField("otherId", uid);

            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    if (succeCallback != null)
                    {
                        succeCallback();
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback();
                    }
                }

            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }
    }

    /// <summary>
    /// One row of the chat/session/list response: the last message plus the partner's profile
    /// fields and read flag. JsonMapper fills the fields by name, so they must match the JSON keys.
    /// </summary>
    public class ChatLastMessage
    {
        public Message msg;
        public string uid;
        public string mPic;
        public string bPic;
        public string sPic;
        public string gender;
        public string name;
        public int vipLevel;
        public bool read;
    }

    public class ChatWorldRedEnvelopConfig
    {
        public List<int> chips;
        public List<int> count;
    }

    /// <summary>
    /// Red-envelope state as received from JSON, with its entries listed in history using the
    /// nested item type and alreadyReceived as the server sends it.
    /// </summary>
    public class ChatWorldRedEnvelopCompete
    {
        public long chips;
        public string sender;
        public List<RedEnvelopCompeteItem> history;
        public bool alreadyReceived;

        public class RedEnvelopCompeteItem
        {
            public string bPic;
            public long chips;
            public long createdAt;
            public string gender;
            public string mPic;
            public string name;
            public int rank;
            public string sPic;
            public string uid;
        }
    }
}
