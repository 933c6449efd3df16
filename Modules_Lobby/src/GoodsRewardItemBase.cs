/*
 * Binds a reward-item view under a Transform to a GoodsRewardItem. Init caches the "icon" and
 * "count" children and an optional Button on the root. Show then fills them in one of two ways: a
 * common reward icon with a formatted count, or an image loaded by URL with the item's
 * description. Init must run before Show, Hide or SetCountText, because those use the cached
 * references. A click passes the last shown item to onItemClick.
 */
using System;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class GoodsRewardItemBase
    {
        public Transform transform;
        protected Image _icon;
        protected Text _count;
        protected Button _itemBtn;

        public Action<GoodsRewardItem> onItemClick;

        protected GoodsRewardItem _data;

        public GoodsRewardItemBase()
        {
        }
        public GoodsRewardItemBase(Transform tr)
        {
            Init(tr);
        }
        
        public virtual void Init(Transform tr)
        {
            transform = tr;
            _icon = transform.Find("icon").GetComponent<Image>();
            _count = transform.Find("count").GetComponent<Text>();
            _itemBtn = transform.GetComponent<Button>();
            if (_itemBtn != null)
            {
                _itemBtn.onClick.AddListener(OnItemClick);
            }
        }

        public virtual void Show(GoodsRewardItem data)
        {
            _data = data;
            transform.gameObject.SetActive(true);

            // Game props use the common reward icon and the numeric count; any other item loads
            // its picture from the pic URL and shows desc as its text.
            if (_data.IsGameProp())
            {
                RewardData comData = _data.ToCommonRewardData();
                _icon.sprite = comData.GetIcon();
                _count.text = _data.count.FormatBigInt();
            }
            else
            {
                LoadImageCache.LoadImage(_data.pic, (Sprite s, string url) =>
                {
                    // The image arrives later, so the URL is compared with the current item's pic;
                    // if Show has meanwhile bound another item, the late sprite from the earlier
                    // one is dropped.
                    if (url == _data.pic && _icon != null)
                    {
                        _icon.sprite = s;
                    }
                });
                _count.text = _data.desc;
            }
        }
        
        public void SetCountText(string text)
        {
            _count.text = text;
        }

        public virtual void Hide()
        {
            transform.gameObject.SetActive(false);
        }

        protected virtual void OnItemClick()
        {
            // Before any Show, _data is still null and that null is what the listener receives.
            onItemClick?.Invoke(_data);
        }
    }
}
