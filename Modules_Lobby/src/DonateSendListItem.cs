/*
 * Wraps one recycled row of the sent-donations list. It binds a DonateRecord's name, chip amount,
 * formatted time and avatar, and opens that user's profile when the avatar is clicked. SetItemData
 * runs again each time the row is reused, so the wrapper keeps the latest record for the click
 * handler.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    class DonateSendListItem
    {
        public GameObject gameObject;
        Text nameTxt;
        Text chipTxt;
        Text timeTxt;
        Avatar _avatar;
        Button _avatarBtn;

        private DonateRecord _data;

        public DonateSendListItem(GameObject go)
        {
            gameObject = go;
            BindUI();
        }

        private void BindUI()
        {
            nameTxt = gameObject.transform.Find("Name").GetComponent<Text>();
            chipTxt = gameObject.transform.Find("ChipLayout/Text").GetComponent<Text>();
            timeTxt = gameObject.transform.Find("TimeText").GetComponent<Text>();
            var avatarRoot = gameObject.transform.Find("Avatar");
            _avatar = new Avatar(avatarRoot);
            _avatarBtn = avatarRoot.GetComponent<Button>();
            // The listener is added once at construction, not in SetItemData, so rebinding a
            // reused row does not stack handlers.
            _avatarBtn.onClick.AddListener(OnClickAvatar);
        }

        public void SetItemData(DonateRecord record)
        {
            _data = record;
            nameTxt.SetTextWithEllipsis(record.name);
            chipTxt.text = record.chips.FormatToThousands();
            // The timestamp is shown as year/month/day with 24-hour time to the second.
            timeTxt.text = DateTimeUtils.ConvertTimestampToStr(record.time, "yyyy/MM/dd HH:mm:ss");
            _avatar.BindData(record.avatar, record.gender, true, record.vipLevel);
        }

        private void OnClickAvatar()
        {
            UISingletonWindow<UIProfile>.Instance.Open(_data.uid);
        }
    }
}
