/*
 * Wraps one row of the per-day invite history and fills its number, uid and name labels from a
 * record.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class PromoterEverydayInivetHistoryItem
    {
        private Transform _itemTransform;
        private Text _numberLabel;
        private Text _uidLabel;
        private Text _nameLabel;
       
        public Transform transform
        {
            set { _itemTransform = value; }
            get { return _itemTransform; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public PromoterEverydayInivetHistoryItem(Transform tr)
        {
            _itemTransform = tr;
            // Label paths are relative to the row root and are looked up once for each wrapper.
            _numberLabel = transform.Find("number_label").GetComponent<Text>();
            _uidLabel = transform.Find("id_label").GetComponent<Text>();
            _nameLabel = transform.Find("name_label").GetComponent<Text>();
        }

        public void BindData(PromoterEverydayInivetHistoryItemData agr)
        {
            // The number label shows the record's id field. Only the name goes through
            // SetTextWithEllipsis; the other two are set directly.
            _numberLabel.text = StringUtils.ToString(agr.id);
            _uidLabel.text = StringUtils.ToString(agr.uid);
            _nameLabel.SetTextWithEllipsis(agr.name);
        }
    }
}
