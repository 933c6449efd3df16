/*
 * Fills one task detail row with the invitee's id, name and date, then builds its reward icons.
 * The date comes from the entry's timestamp as day/month/year, and SetTextWithEllipsis shortens
 * the name. Reward creation is handed to PromoterCenterInfo.CreateBindReward, together with the
 * row's reward node and the PromoterRewardItem template found under PrefabNode.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterTaskDetailItem
    {
        private Transform _itemTransform;
        public Transform transform { get { return _itemTransform; } set { this._itemTransform = value; } }

        public GameObject gameObject { get { return transform.gameObject; } }

        private Text _idLabel;
        private Text _nameLabel;
        private Text _dateLabel;


        private GameObject _rewardItemPrefab;

        private Transform _rewardNode;


        public PromoterTaskDetailItem(Transform tr)
        {
            this._itemTransform = tr;


            _idLabel = transform.Find("user_id_label").GetComponent<Text>();
            _nameLabel = transform.Find("user_name_label").GetComponent<Text>();
            _dateLabel = transform.Find("date_label").GetComponent<Text>();
            _rewardNode = transform.Find("reward_node");


            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;

        }

        public void BindData(PromoterTaskDetailItemData agr)
        {
            _idLabel.text = agr.uid;

            _dateLabel.text = DateTimeUtils.ConvertTimestampToStr(agr.time, "dd/MM/yyyy");

            _nameLabel.SetTextWithEllipsis(agr.name);

            var rewardDatas = agr.GetRewardDatas();
            // When the entry has no reward data, the reward node is left untouched.
            if (rewardDatas == null)
                return;

            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(rewardDatas, _rewardNode, _rewardItemPrefab);

        }
    }
}
