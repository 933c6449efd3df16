/*
 * Binds one row of the mail list UI to a MailItemData. The constructor looks up the row's child
 * objects by fixed names and wires the row button. Show fills in the texts, then SetMailState
 * picks icons, backgrounds and colors from the read and reward flags. Clicking an unread row marks
 * it read locally, sends a read request and restyles the row, and every click opens the mail
 * content window with the same data object.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using UnityEngine.Events;
namespace Modules_Lobby
{
    public class MailItem
    {
        public Transform transform;

        private GameObject _unReadIcon;
        private GameObject _hasRewardIcon;
        private GameObject _alreadyReadIcon;
        private GameObject _unReadBg;
        private GameObject _alreadReadBg;

        private Text _title;
        private Text _sender;
        private Text _date;
        private Text _expireDay;
        private Button _itemBtn;
        
        private MailItemData _data;
        
        /// <summary>
        /// tr must have children named as in InitUI plus a Button; a missing child makes its lookup
        /// throw.
        /// </summary>
        public MailItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }
        
        private void InitUI()
        {
            _title = transform.Find("title").GetComponent<Text>();
            _sender = transform.Find("sender").GetComponent<Text>();
            _date = transform.Find("date").GetComponent<Text>();
            _expireDay = transform.Find("expireDay").GetComponent<Text>();
            _unReadIcon = transform.Find("unReadIcon").gameObject;
            _hasRewardIcon = transform.Find("hasRewardIcon").gameObject;
            _alreadyReadIcon = transform.Find("alreadyReadIcon").gameObject;
            _unReadBg = transform.Find("unReadBg").gameObject;
            _alreadReadBg = transform.Find("alreadReadBg").gameObject;
            _itemBtn = transform.GetComponent<Button>();
            _itemBtn.onClick.AddListener(OnClickItemBtn);
        }

        public void Show(MailItemData data)
        {
            // Keeps the caller's object rather than a copy, so the isRead change made on click is
            // seen by whoever else holds it.
            _data = data;
            _title.SetTextWithEllipsis(_data.title);
            _sender.text = _data.sender;
            // createdAt is passed as a timestamp and shown as day-month-year.
            _date.text = DateTimeUtils.ConvertTimestampToStr(_data.createdAt, "dd-MM-yyyy");
            _expireDay.text = Language.GetText("Mail.expireDay", _data.expireDay);
            SetMailState();
        }

        //设置邮件状态
        private void SetMailState()
        {
            _unReadBg.SetActive(_data.IsUnReadOrUnReceive());
            _alreadReadBg.SetActive(!_data.IsUnReadOrUnReceive());
            
            // The unread icon is only for unread mail with no attachment; an unclaimed attachment
            // shows the reward icon instead. Unread mail whose reward is already claimed shows no
            // icon, because IsUnReadOrUnReceive is still true.
            _unReadIcon.SetActive(_data.isRead == 0 && _data.isReward == 0);
            _hasRewardIcon.SetActive(_data.isReward == 1 && _data.rewardStatus == 0);
            _alreadyReadIcon.SetActive(!_data.IsUnReadOrUnReceive());

            // Unread or unclaimed rows use the lighter highlight colors, and all other rows use
            // the darker set.
            _title.color = _data.IsUnReadOrUnReceive() ? new Color32(146, 85, 50, 255) : new Color32(112, 64, 37, 255);
            _sender.color = _data.IsUnReadOrUnReceive() ? new Color32(146, 85, 50, 255) : new Color32(112, 64, 37, 255);
            _date.color = _data.IsUnReadOrUnReceive() ? new Color32(146, 85, 50, 255) : new Color32(98, 35, 33, 255);
            _expireDay.color = _data.IsUnReadOrUnReceive() ? new Color32(180, 134, 108, 255) : new Color32(95, 62, 46, 255);
        }

        //打开邮件详情
        private void OnClickItemBtn()
        {
            Debug.Log("_data=============OnClickItemBtn" + _data.id);
            // Marks the mail read before the server answers; MailRead gets no callbacks, so a
            // failed request does not undo the change.
            if (_data.isRead == 0)
            {
                _data.isRead = 1;
                MailInfo.MailRead(_data.id, 0);
                SetMailState();
            }
            UISingletonWindow<UIMailContent>.Instance.Open(_data);
        }
    }
}
