/*
 * Drives one row of the feedback chat list. The constructor looks up the row's child nodes once,
 * and SetItemData fills them for one message and sets the row's height. Type 0 messages show text,
 * and the row height comes from the laid-out text. Type 1 messages show an image that is
 * downloaded asynchronously and fitted into a square box; its click handler is attached only once
 * the texture arrives. _itemData records the message currently bound, so a late download for an
 * earlier message is dropped. A row whose time is not today shows a date label above the content
 * and grows by that label's height.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class FeedbackChatItem
    {
        private Transform transform;

        private RectTransform _textMsgNode;
        private RectTransform _imageMsgNode;
        private RectTransform _content;

        private Text _timeLabel;
        private Text _dateLabel;
        private Image _chatImage;

        private RichText _richText;

        private Transform _avatarNode;
        private Avatar _avatar;

        private Sprite _defaltAvatarSprite;

        private FeedbackChatMsg _itemData;

        /// <summary>
        /// Text rows take the bubble height minus 31, plus this value, but never less than
        /// _itemMinHeight.
        /// </summary>
        private int _itemExtraHeight = 80;
        private int _itemMinHeight = 130;
        /// <summary>
        /// Edge of the square box that downloaded images are scaled to fit inside, keeping their
        /// aspect ratio.
        /// </summary>
        private int _imageSize = 90;

        /// <summary>
        /// Height reserved above the content for the date label, both as a top inset and as extra
        /// row height.
        /// </summary>
        private int _timeLbHeight = 26;
        /// <summary>
        /// Every child path looked up here must exist under the row, otherwise the GetComponent
        /// call on the missing Transform throws.
        /// </summary>
        public FeedbackChatItem(Transform tr)
        {
            transform=tr;
            _content = transform.Find("content").GetComponent<RectTransform>();
            _textMsgNode = _content.Find("chatLabelBg").GetComponent<RectTransform>();
            _imageMsgNode = _content.Find("chatImageBg").GetComponent<RectTransform>();
            _timeLabel = _content.Find("timeLabel").GetComponent<Text>();
            _richText = _textMsgNode.Find("chatLabel").GetComponent<RichText>();
            
            _chatImage = _imageMsgNode.Find("chatImage").GetComponent<Image>();
            _dateLabel = transform.Find("dateLabel").GetComponent<Text>();

            _avatarNode = _content.Find("Avatar");
            // Read before Avatar wraps the node, so it holds the sprite the prefab was built with.
            _defaltAvatarSprite = _avatarNode.GetComponent<Image>().sprite;
            _avatar = new Avatar(_avatarNode);
        }
        
        public void SetItemData(FeedbackChatMsg data,int index){
            _itemData = data;

            // Type 0 is text and type 1 is an image; any other value hides both nodes yet still
            // follows the image branch below.
            _textMsgNode.gameObject.SetActive(data.type == 0);
            _imageMsgNode.gameObject.SetActive(data.type == 1);

            float itemHeight = _itemMinHeight;
            
            _timeLabel.text = DateTimeUtils.ConvertTimestampToStrWithHM(_itemData.time);
            
            if (data.type == 0){
                // Setting the preferred width to -1 clears any cap left from a previous message,
                // so the first rebuild measures the text's natural width.
                var _layout = _richText.GetComponent<LayoutElement>();
                _layout.preferredWidth = -1;
                
                _richText.text = _itemData.content;
                RectTransform content = _textMsgNode.GetComponent<RectTransform>();
                LayoutRebuilder.ForceRebuildLayoutImmediate(content);

                // Text wider than 340 is capped so it wraps, and the second rebuild recomputes the
                // now taller bubble; e.g. a line measuring 500 wide becomes 340 wide over several
                // lines.
                if (content.sizeDelta.x > 340){
                    _layout.preferredWidth = 340;
                }
                
                LayoutRebuilder.ForceRebuildLayoutImmediate(content);
                // Example: a 100 px bubble gives 100 - 31 + 80 = 149, above the 130 minimum; a 60
                // px bubble gives 109, so the row uses 130.
                float h = content.sizeDelta.y - 31 + _itemExtraHeight;
                itemHeight = h > _itemMinHeight ? h : _itemMinHeight;
                
            }else{
                // Image rows use a fixed height whatever the texture's size.
                itemHeight = 150;

                string imgUrl = NetUtils.FormatCdnUrl(_itemData.content);
                // Clearing the sprite and click listeners stops a recycled row from showing or
                // opening the previous image while the new download is pending.
                _chatImage.sprite = null;
                _chatImage.GetComponent<Button>().onClick.RemoveAllListeners();
                
                DownloadHelper.Instance.DownloadTexture(imgUrl, (texture, resUrl) =>
                {
                    // The row may have been recycled for another message before the download
                    // returned; a result for a different message or URL is dropped so it does not
                    // overwrite the new content.
                    if (_itemData != data || imgUrl != resUrl)
                    {
                        return;
                    }
                    if (texture != null)
                    {
                        _chatImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        
                        // The scale is the smaller of 90/width and 90/height; e.g. a 180x90
                        // texture gives min(0.5, 1) = 0.5 and is drawn at 90x45.
                        float imgMinRadio = (float) _imageSize / texture.width <(float) _imageSize / texture.height?(float) _imageSize / texture.width: (float) _imageSize / texture.height;
                        _chatImage.rectTransform.sizeDelta = new Vector2(texture.width * imgMinRadio, texture.height * imgMinRadio);

                        OnAddImageClick(_chatImage, texture);
                    }
                }, 20);
            }

            if (_itemData.isPlayer)
            {
                // Player messages show the current user's avatar; all other messages get a null
                // picture, gender "f" and VIP level 0.
                _avatar.BindData(Global.user.sPic,Global.user.gender, true, Global.user.vipLevel);
            }
            else
            {
                _avatar.BindData(null,"f", true, 0);
            }

            if (DateTimeUtils.IsToday(_itemData.time))
            {
                _dateLabel.gameObject.SetActive(false);
                // The edge calls pin the anchors to one edge; with size 0 here and the anchors
                // stretched again below, the content fills the whole row.
                _content.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top,0,0);
                _content.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom,0,0);
            }
            else
            {
                _dateLabel.gameObject.SetActive(true);
                _dateLabel.text = DateTimeUtils.ConvertTimestampToStrWithYMD(_itemData.time);
                // After the anchors are stretched below, this leaves a 26 px top inset for the
                // date label and no bottom inset.
                _content.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top,_timeLbHeight,-_timeLbHeight);
                
                itemHeight += _timeLbHeight;
            }

            // The edge calls above move the anchors to a single edge, so they are reset to full
            // stretch for the size offsets to act as insets.
            _content.anchorMin = Vector2.zero;
            _content.anchorMax = Vector2.one;
            // Row width is fixed at 795; only the height varies per message.
            Utils.SetRectTransformSize(transform.GetComponent<RectTransform>(),new Vector2(795,itemHeight));
        }

        /// <summary>
        /// Listeners are removed first so that binding the same image again does not stack several
        /// viewers on one click.
        /// </summary>
        private void OnAddImageClick(Image image, Texture2D texture)
        {
            image.GetComponent<Button>().onClick.RemoveAllListeners();
            image.GetComponent<Button>().onClick.AddListener(()=>{
                UISingletonWindow<UIShowImage>.Instance.Open(texture);
            });
        }
    }

}
