/*
 * Window where the player sends feedback text and one optional picked image, and reads the
 * replies. Chat history is fetched from FeedbackInfo when the window finishes showing, when the
 * red-dot event reports new feedback, and after each send; ShowChatList then resets the looping
 * list's count and scrolls to the last message. The list calls OnListViewItem for each index it
 * needs. That method picks a right or left prefab by isPlayer and reuses a FeedbackChatItem
 * wrapper keyed by the row object's instance ID. _imagePath holds the picked image from picking
 * until upload, and is cleared on show, on delete and after a successful upload.
 */
using System.Collections.Generic;
using DummyWorld;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

namespace Modules_Lobby
{
    public class UIFeedback : UISingletonWindow<UIFeedback>
    {
        private InputField _inputField;
        private Button _sendBtn;
        private Button _closeBtn;
        private Button _addImageBtn;
        private Button _delImageBtn;
        private LoopListView2 _chatList;

        private Image _uploadImage;
        private MiniLoading _miniLoading;
        
        /// <summary>
        /// Wrappers keyed by the list item's instance ID, so a row object the list reuses keeps its
        /// wrapper and its child lookups are done only once.
        /// </summary>
        private Dictionary<int,FeedbackChatItem> _itemList=new Dictionary<int, FeedbackChatItem>();
        

        /// <summary>
        /// An empty path means no image is selected; a non-empty path makes OnClickSendBtn upload
        /// it.
        /// </summary>
        private string _imagePath = string.Empty;
        public override string Bundle
        {
            get { return "Modules_Lobby/FeedbackModule/FeedbackPrefab/UIFeedback"; }
        }

        public override WinType WinType
        {
            get { return WinType.Normal; }
        }
        protected override void OnStart()
        {
            base.OnStart();
            
            Transform content = transform.Find("content");
            _inputField = content.Find("inputField").GetComponent<InputField>();
            _chatList = content.Find("chatList").GetComponent<LoopListView2>();
            _sendBtn = content.Find("sendBtn").GetComponent<Button>();
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _addImageBtn = content.Find("addImageBtn").GetComponent<Button>();
            _uploadImage = content.Find("uploadImage").GetComponent<Image>();
            _delImageBtn = content.Find("uploadImage/delImageBtn").GetComponent<Button>();

            Transform miniLoadNode = content.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadNode);
            
            // The list starts empty; its count is set by ShowChatList once history arrives.
            _chatList.InitListView(0, OnListViewItem,null);
            
            _sendBtn.onClick.AddListener(OnClickSendBtn);
            _closeBtn.onClick.AddListener(OnClickCloseBtn);

            _addImageBtn.onClick.AddListener(OnClickAddImageBtn);
            _delImageBtn.onClick.AddListener(OnClickDelImageBtn);
        }
        
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", OnHasNewMsg);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots",OnHasNewMsg);
        }

        private void OnHasNewMsg(object data)
        {
            // Events that arrive while the window is closed trigger no history fetch.
            if (!IsOpened)
                return;

            string key = (string)data;
            // A refetch needs both the "feedback" key and a red dot that is still set for
            // feedback.
            if(key == "feedback" && LobbyMgr.Instance.GetLobbyRedDotValue("feedback"))
            {
                FeedbackInfo.FeedbackChatHistory(ShowChatList);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Each time the window is shown, the input and any image picked during an earlier
            // opening are discarded.
            _imagePath = string.Empty;
            _inputField.text = "";
            _uploadImage.gameObject.SetActive(false);
            _addImageBtn.gameObject.SetActive(true);
        }

        protected override void OnShowComplete()
        {
            // The loading indicator is stopped by the success callback through ShowChatList, and
            // also by the second callback.
            _miniLoading.DelayShowLoading();
            FeedbackInfo.FeedbackChatHistory(ShowChatList,()=>
            {
                _miniLoading.StopLoadingAnim();
            });
        }

        private void ShowChatList()
        {
            _miniLoading.StopLoadingAnim();
            List<FeedbackChatMsg> msgList = FeedbackInfo.GetChatMsgList();

            _chatList.SetListItemCount(msgList.Count);
            _chatList.MovePanelToItemIndex(msgList.Count - 1, 0);
        }

        private LoopListViewItem2 OnListViewItem(LoopListView2 listView,int index)
        {
            List<FeedbackChatMsg> msgList = FeedbackInfo.GetChatMsgList();
            
            // Indexes outside the current message list, or null entries, make the list view
            // receive no item.
            if (index <0 || index >= msgList.Count)                  
            {
                return null;
            }
            
            
            FeedbackChatMsg data=msgList[index];
            
            if (data == null)
            {
                return null;
            }
            
            LoopListViewItem2 chatItem;

            if (data.isPlayer)
            {
                chatItem = listView.NewListViewItem("FeedbackChatItemRigth");
            }else{
                chatItem = listView.NewListViewItem("FeedbackChatItemLeft");
            }
            
            FeedbackChatItem item = null;
            // The row object's instance ID finds the wrapper created the first time this object
            // was handed out.
            int id = chatItem.GetInstanceID();
            if(_itemList.ContainsKey(id))
            {
                item=_itemList[id];
            }else{                            
                item = new FeedbackChatItem(chatItem.transform);
                _itemList.Add(id,item);
            }
                
            item.SetItemData(data,index);
            return chatItem;
        }
        private void OnClickSendBtn()
        {
            string text = _inputField.text;
            // With an image selected, its upload starts first; if the text is blank as well, the
            // method returns without the empty-input tip.
            if (!string.IsNullOrEmpty(_imagePath))
            {
                SendImage();
                if (string.IsNullOrEmpty(text.Trim()))
                    return;
            }
            if (string.IsNullOrEmpty(text.Trim()))
            {
                UITopTip.Show(DummyWorld.Language.GetText("Common.inputSendContent"));
                _inputField.text = "";
                return;
            }

            // Message type 0 is text; after it is sent, the input is cleared and the history is
            // fetched again.
            FeedbackInfo.FeedbackChatMessage(0,text,()=>{
                _inputField.text = "";
                FeedbackInfo.FeedbackChatHistory(ShowChatList);
            });
            
        }

        private void OnClickCloseBtn()
        {
            Close();
        }
        protected override void OnClose()
        {
            base.OnClose();
            // _miniLoading is only created in OnStart, so it is checked before use.
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        private void OnClickDelImageBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");

            // Also called by UploadImageCallback after a successful upload, so it plays the click
            // sound in that case too.
            _imagePath = string.Empty;
            _uploadImage.gameObject.SetActive(false);
            _addImageBtn.gameObject.SetActive(true);
        }
        
        private void OnClickAddImageBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            
            // When the read-photo permission check fails, the method returns with no message.
            if(!PermissionsUtils.CheckReadPhotoPermission())
                return;
            
            NativeInterface.TakePhoto(ImagePicked, OnTakePhotoFailCallback);    
        }

        private void ImagePicked(System.Object arg)
        {
            // A non-string or null argument falls back to "", and the file at that path is loaded
            // to build the preview sprite.
            _imagePath = StringUtils.ToString(arg, "");

            Texture2D tex = NativeInterface.LoadImageFromFile(_imagePath);

            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            _uploadImage.sprite = sprite;
            _uploadImage.gameObject.SetActive(true);
                        
            _addImageBtn.gameObject.SetActive(false);
        }

        private void SendImage()
        {
            _miniLoading.DelayShowLoading();
            // The loading indicator stays up until UploadImageCallback stops it.
            ImageUploadUtils.UploadImage(_imagePath,ImageUploadFuncType.feedback,UploadImageCallback);
        }
        private void OnTakePhotoFailCallback(object agr)
        {
            Debug.Log("[Chat OnTakePhotoFailCallback] agr = " + agr);
        }
        private void UploadImageCallback(JsonData arg)
        {
            _miniLoading.StopLoadingAnim();
            // ret 0 means success: the first URL in info.urls is sent as a type 1 message, and the
            // preview is hidden. On any other ret, only a failure tip is shown and _imagePath is
            // kept, so the next send tries the upload again.
            int ret = (int)arg["ret"];
            if (ret == 0)
            {
                _imagePath = string.Empty;
                string imgUrl = (string)arg["info"]["urls"][0];
                CDebug.Log("url=" + imgUrl);
                FeedbackInfo.FeedbackChatMessage(1,imgUrl,()=>{
                    FeedbackInfo.FeedbackChatHistory(ShowChatList);
                });
                OnClickDelImageBtn();
            }
            else
            {
                UITopTip.Show(DummyWorld.Language.GetText("Common.fail"));
            }
        }
    }
}
