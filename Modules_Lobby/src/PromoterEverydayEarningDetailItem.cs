/*
 * Fills one row of a day's earnings detail with its clock time, uid, source channel and reward
 * icons cloned from a template inside the row. The constructor caches the child nodes once, and
 * BindData can then be called to redraw the row.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterEverydayEarningDetailItem
    {
        protected          Transform _itemTransform = null;
        
        public Transform transform{get{return _itemTransform;} set{_itemTransform = value;}}
        
        private            Text      _timeLabel;
        private            Text      _idLabel;
        private            Text      _channleLabel;
        
        private            GameObject      _rewardItemPrefab;
        private            Transform       _rewardNode;
        
        public GameObject gameObject { get { return transform.gameObject; }  }
        
        public PromoterEverydayEarningDetailItem(Transform tr)
        {
            _itemTransform = tr;

            _timeLabel = transform.Find("time_label").GetComponent<Text>();
            _idLabel = transform.Find("id_label").GetComponent<Text>();
            _channleLabel = transform.Find("channel_label").GetComponent<Text>();
            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;
            _rewardNode = transform.Find("reward_node");
        }
        
        /// <summary>
        /// Only the clock-time part of the timestamp is shown; unlike the earnings row, the reward
        /// data is not checked for null before the icons are built.
        /// </summary>
        public void BindData(PromoterEverydayEarningDetailItemData agr)
        {
            _timeLabel.text = agr.time.ConvertTimestampToStr("HH:mm:ss");
            _idLabel.text = agr.uid.ToString();
            _channleLabel.text = agr.source;
            // Old icons are removed before new ones are created, so rebinding the same row does
            // not stack reward icons.
            _rewardNode.gameObject.RemoveAllChildren();
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(agr.GetRewardDatas(),  _rewardNode, _rewardItemPrefab,false);
        }
    }
}
