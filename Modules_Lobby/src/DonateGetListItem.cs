/*
 * Drives one row of the received-donations list. The constructor finds the row's child widgets by
 * path and wires its buttons, and SetItemData fills them from a DonateRecord and keeps that record
 * for the click handlers. The claim button asks for the record to be received and, on success,
 * switches the row to its received state. The avatar opens the sender's profile.
 */
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    internal class DonateGetListItem
    {
        /// <summary>
        /// Root of the row prefab; every widget is looked up under it, so the child paths in BindUI
        /// must match the prefab.
        /// </summary>
        public GameObject gameObject;

        private Text nameTxt;
        private Text chipTxt;
        private Text timeTxt;
        private Button getBtn;
        private Button _avatarBtn;
        /// <summary>
        /// Badge shown in place of the claim button once a record is no longer claimable; its text
        /// says whether it was received or expired.
        /// </summary>
        private GameObject getedItem;
        private Text getedText;
        private Avatar _avatar;
        private DonateRecord _record;

        public DonateGetListItem(GameObject go)
        {
            gameObject = go;
            BindUI();
        }

        private void BindUI()
        {
            nameTxt = gameObject.transform.Find("Name").GetComponent<Text>();
            chipTxt = gameObject.transform.Find("ChipLayout/Text").GetComponent<Text>();
            timeTxt = gameObject.transform.Find("TimeText").GetComponent<Text>();
            getBtn = gameObject.transform.Find("GetBtn").GetComponent<Button>();
            getedItem = gameObject.transform.Find("GetedImg").gameObject;
            getBtn.onClick.AddListener(OnGetBtnClicked);
            getedText = gameObject.transform.Find("GetedImg/Text").GetComponent<Text>();

            Transform avatarTrans = gameObject.transform.Find("Avatar");
            _avatar = new Avatar(avatarTrans);
            _avatarBtn = avatarTrans.GetComponent<Button>();
            _avatarBtn.onClick.AddListener(OnClickAvatar);
        }

        public void SetItemData(DonateRecord record)
        {
            _record = record;
            nameTxt.SetTextWithEllipsis(record.name);
            chipTxt.text = record.chips.FormatToThousands();
            // The timestamp is shown on two lines, date above time.
            timeTxt.text = DateTimeUtils.ConvertTimestampToStr(record.time, "yyyy/MM/dd\nHH:mm:ss");
            // Only UnGet shows the claim button. Any other status shows the badge, with Geted read
            // as received and every other value read as expired.
            if (record.status == (int)DonateInfo.DonateRecordStatus.UnGet) {
                getBtn.gameObject.SetActive(true);
                getedItem.SetActive(false);
            } else {
                getBtn.gameObject.SetActive(false);
                getedItem.SetActive(true);
                if (record.status == (int)DonateInfo.DonateRecordStatus.Geted) {
                    getedText.text = Language.GetText("Common.hadGet");
                } else {
                    getedText.text = Language.GetText("Common.hadExpired");
                }
            }
            _avatar.BindData(record.avatar, record.gender, true, record.vipLevel);
        }

        private void OnClickAvatar()
        {
            UIProfile.Instance.Open(_record.uid);
        }

        private void OnGetBtnClicked()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // The row changes only inside the success callback, so a failed request leaves the
            // claim button in place.
            DonateInfo.RequestReceiveChip(_record.id, () =>
            {
                getBtn.gameObject.SetActive(false);
                getedItem.SetActive(true);
                getedText.text = Language.GetText("Common.hadGet");
            });
        }
    }
}
