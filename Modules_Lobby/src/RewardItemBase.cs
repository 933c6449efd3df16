/*
 * Binds a reward-item view to a RewardData. Init, called directly or by the Transform constructor,
 * caches the "icon" and "count" children and an optional root Button, and must come before Show
 * and Hide. Show fills the icon and count, and a click passes the last shown data to onItemClick.
 */
using System;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class RewardItemBase
    {
        protected Transform transform;
        protected Image _icon;
        protected Text _count;
        protected Button _itemBtn;

        public Action<RewardData> onItemClick;

        protected RewardData _data;

        public RewardItemBase()
        {
        }

        public RewardItemBase(Transform tr)
        {
            Init(tr);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="tr"></param>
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

        public virtual void Show(RewardData data)
        {
            _data = data;
            transform.gameObject.SetActive(true);
            _icon.sprite = _data.GetIcon();
            // Counts below 100000 use thousands formatting, while 100000 and above use ToBigInt
            // with argument 2, so 99999 and 100000 are formatted differently.
            if (_data.count < 100000)
                _count.text = _data.count.FormatToThousands();
            else
                _count.text = _data.count.ToBigInt(2);
        }

        public virtual void Hide()
        {
            transform.gameObject.SetActive(false);
        }

        protected virtual void OnItemClick()
        {
            // Invoked with null if the button is clicked before any Show.
            onItemClick?.Invoke(_data);
        }
    }
}
