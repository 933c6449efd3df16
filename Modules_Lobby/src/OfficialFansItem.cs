/*
 * Wraps one instantiated fan-activity row. The constructor finds the row's child nodes by fixed
 * paths and wires its button. BindData fills the row from an OfficialFansItemData, and clicks go
 * back to the owner through the callbacks it was given. The row is set active only from the
 * image-load callback, so it appears once its picture has arrived.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class OfficialFansItem
    {
        Transform _itemTransform;
        Image _itemIcon;
        Button _btn;                        // 按钮
        Action<int> _clickCallback;
        Action _loadImageCallback;

        OfficialFansItemData _itemData;

        // 奖励
        GameObject _rewardTitleNode;
        Text _rewardLabel;

        //创建时得到此物
        public Transform transform
        {
            get
            {
                return _itemTransform;
            }
            set
            {
                _itemTransform = value;
            }
        }
        public GameObject gameObject
        {
            get
            {
                return transform.gameObject;
            }
        }

        public OfficialFansItem(Transform t, Action<int> callback=null, Action loadImageCallback=null)
        {
            _itemTransform = t;
            _clickCallback = callback;
            _loadImageCallback = loadImageCallback;
            _itemIcon = transform.Find("Image").GetComponent<Image>();
            _btn = transform.Find("CommonBtn").GetComponent<Button>();

            _rewardTitleNode = transform.Find("reward_title").gameObject;
            _rewardLabel = transform.Find("reward_title/reward_label").GetComponent<Text>();

            _btn.onClick.RemoveAllListeners();
            _btn.onClick.AddListener(OnBtnClick);

        }

        public void BindData(OfficialFansItemData agr)
        {
            _itemData = agr;
            // The reward heading is visible only for status 0, but the chip amount below it is
            // filled in for every status.
            _rewardTitleNode.SetActive(_itemData.status == 0);
            _rewardLabel.text = NumUtils.ToBigInt(_itemData.GetRewardDatas().GetRewardCountByType(RewardItemType.chips), 2);

            LoadImageCache.LoadImage(agr.img, (Sprite s, string url) =>
            {
                // The check against agr.img drops a late image for a URL this row no longer shows,
                // for example after BindData was called again with another entry.
                if(agr.img == url && s != null && _itemIcon != null)
                {
                    gameObject.SetActive(true);
                    _itemIcon.sprite = s;
                    _loadImageCallback?.Invoke();
                }
            });
            _btn.GetComponent<NormalButton>().SetButtonLabel(agr.button);
        }

        //按钮回调
        void OnBtnClick()
        {
            if (_itemData == null) return;

            JumpToActionMgr.JumpTo(_itemData.action);
            // The jump runs for every status, but only a status 0 entry reports its type, which
            // UIOfficialFans keeps as the reward to claim.
            if (_itemData.status != 0) return;
            _clickCallback?.Invoke(_itemData.type);
        }

    }
}
