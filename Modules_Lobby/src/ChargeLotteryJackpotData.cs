/*
 * Holds the data for one jackpot hit record and the list row that shows it. The row looks up its
 * child widgets once when it is built, and UpdateSetDataToItem writes one record's name, chips,
 * avatar and time into them.
 */
using ValleZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Engine;

namespace Modules_Lobby
{
    public class ChargeLotteryJackpotData
    {
        public string uid;
        public long chips;
        public long time;
        public string mPic;
        public string name;
        public string gender;
        public int vipLevel;
    }

    /// <summary>
    /// One row of the jackpot winner list, built over an existing row Transform.
    /// </summary>
    public class ChargeLotteryHitPotPlayerListItem
    {
        public Transform transform;
        public GameObject gameObject;

        private Avatar _avatar;
        private Image _line;
        private Text _nameText;
        private Text _winChipsText;
        private Text _timeText;
        private int _index;

        public ChargeLotteryHitPotPlayerListItem(Transform t, int index)
        {
            transform = t;
            gameObject = t.gameObject;
            _index = index;
            BindUI();
        }

        /// <summary>
        /// The row prefab must have children named Avatar, Name, WinChips, Time and Line; a missing
        /// one makes Find return null and the call after it throw.
        /// </summary>
        private void BindUI()
        {
            _avatar = new Avatar(transform.Find("Avatar"));
            _nameText = transform.Find("Name").GetComponent<Text>();
            _winChipsText = transform.Find("WinChips").GetComponent<Text>();
            _timeText = transform.Find("Time").GetComponent<Text>();
            _line = transform.Find("Line").GetComponent<Image>();
        }

        /// <summary>
        /// A null record returns early and leaves whatever the row showed before. The name is
        /// shortened with an ellipsis, the chips are shown in short big-number form, and the time
        /// stamp is formatted as month/day hour:minute.
        /// </summary>
        public void UpdateSetDataToItem(ChargeLotteryJackpotData data, int index)
        {
            if(data == null) return;
            _nameText.SetTextWithEllipsis(data.name);
            _winChipsText.text = data.chips.FormatBigInt();
            _avatar.BindData(data.mPic, data.gender, true, data.vipLevel);
            _timeText.text = DateTimeUtils.ConvertTimestampToStr(data.time, "MM/dd HH:mm");
        }
   }
}
