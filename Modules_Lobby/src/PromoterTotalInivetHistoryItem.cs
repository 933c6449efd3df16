/*
 * Wraps one daily invite history row, which shows the date and the number of people invited. A
 * click on its info button raises an event that carries the row's data.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterTotalInivetHistoryItem
    {
        private Transform _itemTransform;
        public Transform transform { get { return _itemTransform; } set { this._itemTransform = value; } }

        public GameObject gameObject { get { return transform.gameObject; } }

        private Text _timeLabel;
        private Text _inviteCountLabel;

        private Button _infoBtn;

        private PromoterTotalInivetHistoryItemData _itemData;

        public PromoterTotalInivetHistoryItem(Transform tr)
        {
            this._itemTransform = tr;

            _timeLabel = transform.Find("time_label").GetComponent<Text>();
            _inviteCountLabel = transform.Find("invite_count_label").GetComponent<Text>();

            _infoBtn = transform.Find("Button").GetComponent<Button>();

            // Clearing first drops handlers left by an earlier wrapper on the same row object, so
            // one click calls only this wrapper's OnInfoClick.
            _infoBtn.onClick.RemoveAllListeners();
            _infoBtn.onClick.AddListener(OnInfoClick);

        }

        public void BindData(PromoterTotalInivetHistoryItemData agr)
        {
            _itemData = agr;
            _timeLabel.text = agr.date;
            _inviteCountLabel.text = StringUtils.ToString(agr.person);

        }

        private void OnInfoClick()
        {
            // Before BindData runs there is no data, so the click does nothing.
            if (_itemData == null)
                return;

            CDebug.Log("[PromoterTotalInivetHistoryItem OnInfoClick]");

            // Listeners must subscribe with this exact string to receive the clicked row's data.
            EventCenter.Invoke("LobbyEventNames.EvtCheckEverydayIniverHistory", _itemData);
        }
    }
}
