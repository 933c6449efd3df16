/*
 * Shows one public prize record in the lucky card feed: winner name and avatar, product image and
 * name, and the full date and time of the win. Tapping the avatar opens the winner's profile using
 * the uid stored by the latest Show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class LuckyCardRecordItem
    {
        private Transform transform;
        private Text _userName;
        private Text _goodsName;
        private Text _dateTime;
        private UINetImage _goodsIcon; 
        private Avatar _avatar;
        private Button _avatarBtn;

        /// <summary>
        /// Set by Show and read by the avatar click, so the click always targets the row's current
        /// record.
        /// </summary>
        private LuckyCardRecordData _data;


        public LuckyCardRecordItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }
        
        private void InitUI()
        {
            var image = transform.Find("icon").GetComponent<Image>();
            _goodsIcon = new UINetImage(image);
            _userName = transform.Find("userName").GetComponent<Text>();
            _goodsName = transform.Find("goodsName").GetComponent<Text>();
            _dateTime = transform.Find("dateTime").GetComponent<Text>();
            _avatar = new Avatar(transform.Find("avatarBtn/Avatar"));
            _avatarBtn = transform.Find("avatarBtn").GetComponent<Button>();
            _avatarBtn.onClick.AddListener(OnClickAvatarBtn);
        }


        public void Show(LuckyCardRecordData data)
        {
            _data = data;
            _userName.SetTextWithEllipsis(_data.name);
            _avatar.BindData(data.head, _data.gender, true, _data.vipLevel);
            // The icon is hidden before the new URL is requested, so a reused row does not keep
            // the previous product visible.
            _goodsIcon.gameObject.SetActive(false);
			_goodsIcon.ShowImage(_data.productUrl);
			_goodsName.SetTextWithEllipsis(_data.productName);
            // The timestamp includes the time down to seconds, unlike the player's own records,
            // which show the date only.
            _dateTime.text = DummyWorld.DateTimeUtils.ConvertTimestampToStr(_data.time, "yyyy/MM/dd HH:mm:ss");
        }

        // 点击头像信息
        private void OnClickAvatarBtn()
        {
            UISingletonWindow<UIProfile>.Instance.Open(_data.uid);
        }
    }
}
