/*
 * Drives one cell of the charge lottery frame. The cell holds four child nodes, one per cell type,
 * and shows only the one picked by BindType. BindData then fills that node from the item's reward:
 * chip counts for normal, entity and big chips cells, the percent for a jackpot cell. Call
 * BindType before BindData, because BindData switches on the type set there and the entity labels
 * are looked up only in BindType. UpdateMoveNodeStatus toggles the moving highlight of the active
 * node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Engine;
using ValleZo;

namespace Modules_Lobby
{
    public class ChargeLotteryFrameItem
    {
        public Transform transform;
        public GameObject gameObject;

        private Transform _normalNode;
        private Transform _entityNode;
        private Transform _jackpotNode;
        private Transform _jackpotNode1;

        private Text _normalLabel;
        private Text _normalMoveLabel;
        private Text _jackpotLabel;
        private Text _jackpotLabel1;
        private Text _entityLabel;
        private Text _entityMoveLabel;
        private Image _entityIcon;

        private ChargeLotteryFrameItemType _curType;

        private ChargeLotteryItemData _itemData;

        /// <summary>
        /// Filled in Init in the order normal, entity, jackpot, jackpot1; UpdateMoveNodeStatus
        /// indexes it by the type's integer value, so this order has to match the enum's numeric
        /// order.
        /// </summary>
        private List<GameObject> _moveNodeList = new List<GameObject>();

        public ChargeLotteryFrameItem(Transform t)
        {
            transform = t;
            gameObject = t.gameObject;
            Init();
        }

        private void Init()
        {
            // All four nodes and their children must exist in the prefab; Find returns null
            // otherwise, and the calls after it would throw.
            _normalNode = transform.Find("normal_node");
            _entityNode = transform.Find("entity_node");
            _jackpotNode = transform.Find("jackpot_node");
            _jackpotNode1 = transform.Find("jackpot_node1");

            _normalLabel = _normalNode.Find("Text").GetComponent<Text>();
            _normalMoveLabel = _normalNode.Find("move_bg/Text").GetComponent<Text>();
            _jackpotLabel = _jackpotNode.Find("Text").GetComponent<Text>();
            _jackpotLabel1 = _jackpotNode1.Find("Text").GetComponent<Text>();
            _entityIcon = _entityNode.Find("icon").GetComponent<Image>();

            _moveNodeList.Add(_normalNode.Find("move_bg").gameObject);
            _moveNodeList.Add(_entityNode.Find("move_bg").gameObject);
            _moveNodeList.Add(_jackpotNode.Find("move_bg").gameObject);
            _moveNodeList.Add(_jackpotNode1.Find("move_bg").gameObject);
        }

        public void BindData(ChargeLotteryItemData agr)
        {
            _itemData = agr;
            GoodsRewardItem reward = _itemData.GetRewardItem();
            RewardDatas rewardDatas = reward.ToCommonRewardDatas();
            switch (_curType)
            {
                case ChargeLotteryFrameItemType.Normal:
                    // Only the chips part of the reward is shown; with no chips the count is 0.
                    long count = rewardDatas.GetRewardCountByType(RewardItemType.chips);
                    _normalLabel.text = StringUtils.ToString(count.FormatBigInt());
                    _normalMoveLabel.text = StringUtils.ToString(count.FormatBigInt());
                    break;
                case ChargeLotteryFrameItemType.Entity:
                    //是否显示图片
                    _entityIcon.gameObject.SetActive((reward != null) && !string.IsNullOrEmpty(reward.pic));
                    if (reward != null && !string.IsNullOrEmpty(reward.pic))
                    {
                         // The callback checks that the loaded url is the requested picture and
                         // that the icon still exists before setting the sprite.
                         LoadImageCache.LoadImage(reward.pic, (s, url) => {
                            if (url == reward.pic && _entityIcon != null)
                            {
                                _entityIcon.sprite = s;
                            }
                        });
                    }
                    long count1 = rewardDatas.GetRewardCountByType(RewardItemType.chips);
                    // These labels are set only when BindType was called with Entity, so this null
                    // check skips the text otherwise.
                    if (_entityLabel != null && _entityMoveLabel != null)
                    {
                        _entityLabel.text = count1.FormatBigInt();
                        _entityMoveLabel.text = count1.FormatBigInt();
                        // With zero chips both labels are hidden, so an entity reward that is only
                        // a picture shows just the icon.
                        _entityLabel.gameObject.SetActive(count1 > 0);
                        _entityMoveLabel.gameObject.SetActive(count1 > 0);
                    }
                    break;
                case ChargeLotteryFrameItemType.Jackpot:
                    // The percent is shown as a whole number, e.g. 5 becomes "5%".
                    _jackpotLabel.text = _itemData.percent + "%";
                    break;
                case ChargeLotteryFrameItemType.BigChips:
                    long count2 = rewardDatas.GetRewardCountByType(RewardItemType.chips);
                    _jackpotLabel1.text = StringUtils.ToString(count2.FormatBigInt());
                    break;
            }
        }

        public void BindType(ChargeLotteryFrameItemType type)
        {
            // Exactly one node stays active, the one that matches the type.
            _curType = type;
            _normalNode.gameObject.SetActive(_curType == ChargeLotteryFrameItemType.Normal);
            _entityNode.gameObject.SetActive(_curType == ChargeLotteryFrameItemType.Entity);
            _jackpotNode.gameObject.SetActive(_curType == ChargeLotteryFrameItemType.Jackpot);
            _jackpotNode1.gameObject.SetActive(_curType == ChargeLotteryFrameItemType.BigChips);
            if(_curType == ChargeLotteryFrameItemType.Entity)
            {
                _entityLabel = _entityNode.Find("Text").GetComponent<Text>();
                _entityMoveLabel = _entityNode.Find("move_bg/Text").GetComponent<Text>();
            }
        }

        /// <summary>
        /// With the default false, this hides the highlight of the current type; the call does
        /// nothing when the index is past the end of the list.
        /// </summary>
        public void UpdateMoveNodeStatus(bool status = false)
        {
            int index = (int)_curType;
            if (_moveNodeList.Count <= 0 || !(_moveNodeList.Count > index)) return;
            _moveNodeList[index].SetActive(status);
        }
    }
}
