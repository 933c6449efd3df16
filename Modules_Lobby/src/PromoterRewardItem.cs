/*
 * Fills one reward row: it shows either the chips icon or the foca icon for the reward type and
 * writes the amount as text. Amounts below 10000 use thousands formatting and amounts of 10000 or
 * more use the big-number format, so 9999 and 10000 fall into different formats.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterRewardItem
    {
        private Transform _itemTransform;
        public Transform transform { get { return _itemTransform; } set { this._itemTransform = value; } }

        public GameObject gameObject { get { return transform.gameObject; } }

        private Text _valueLabel;

        private GameObject _chipsNode;
        private GameObject _focaNode;


        public PromoterRewardItem(Transform tr)
        {
            this._itemTransform = tr;

            _valueLabel = transform.Find("value_label").GetComponent<Text>();

            _chipsNode = transform.Find("chips").gameObject;
            _focaNode = transform.Find("foca").gameObject;
        }

        public void BindData(RewardData agr)
        {

            _chipsNode.SetActive(agr.rewardType == RewardItemType.chips);
            // For any other reward type both icon nodes are hidden.
            _focaNode.SetActive(agr.rewardType == RewardItemType.foca);

            _valueLabel.text = agr.count < 10000 ? StringUtils.ToString(CustomExtensions.FormatThousands(agr.count)) : StringUtils.ToString(CustomExtensions.FormatBigInt(agr.count));

        }
    }
}
