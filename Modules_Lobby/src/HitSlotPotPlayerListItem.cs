/*
 * Fills one row of the slot jackpot winner list from a HitSlotPotPlayerData. The constructor finds
 * the row's child nodes once. UpdateSetDataToItem then writes the name, reward, avatar, time and
 * card-type images into them. Card-type sprites come from an ObjectCache shared with other rows
 * and passed in by the caller, and are looked up by one character of the cardType string each.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class HitSlotPotPlayerListItem
    {
        public Transform transform;
        public GameObject gameObject;

        private Avatar _avatar;
        private Image _line;

        private Text _nameText;
        private Text _winChipsText;

        private Text _timeText;
        private List<Image> _slotImgs;
        private ObjectCache _slotImgCache;
        private int _index;

        public HitSlotPotPlayerListItem(Transform t, int index, ObjectCache slotImgCache)
        {
            this.transform = t;
            gameObject = transform.gameObject;
            this._index = index;
            this._slotImgCache = slotImgCache;
            BindUI();
        }

        private void BindUI()
        {
            // The Avatar wrapper and every Find path below assume the row prefab has children with
            // exactly these names; a missing child makes GetComponent fail on null.
            _avatar = new Avatar(transform.Find("Avatar"));
            _nameText = transform.Find("Name").GetComponent<Text>();
            _winChipsText = transform.Find("WinChips").GetComponent<Text>();
            _timeText = transform.Find("Time").GetComponent<Text>();
            _line = transform.Find("Line").GetComponent<Image>();

            _slotImgs = new List<Image>() 
            {
                transform.Find("CardTypeNode/Image1").GetComponent<Image>(),
                transform.Find("CardTypeNode/Image2").GetComponent<Image>(),
                transform.Find("CardTypeNode/Image3").GetComponent<Image>(),
            };
        }

        public void UpdateSetDataToItem(HitSlotPotPlayerData data, int index)
        {
            if (data == null) return;
            _nameText.SetTextWithEllipsis(data.name);
            _winChipsText.text = data.reward.FormatBigInt();

            _avatar.BindData(data.pic, data.gender, true, data.vipLevel);

            // The timestamp is shown as month/day and 24-hour time, for example "03/07 14:05".
            _timeText.text = DateTimeUtils.ConvertTimestampToStr(data.time, "MM/dd HH:mm");

            // Each character of cardType is a sprite name in the cache and sets the image at the
            // same position; for "abc", Image1 gets sprite "a", Image2 "b" and Image3 "c".
            char[] typeList = data.cardType.ToCharArray();
            for(int i = 0; i < typeList.Length; i++)
            {
                _slotImgs[i].sprite = _slotImgCache.GetSprite(typeList[i].ToString());
            }
        }
    }
}
