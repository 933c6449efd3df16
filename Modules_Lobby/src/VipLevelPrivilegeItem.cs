/*
 * Shows one VIP level's card: "V" plus the level, an optional level-up button with its price, and
 * a scrolling list of privilege rows cloned from a hidden template. Show hides every existing row,
 * then reuses rows in order for data.rights and clones the template only when more are needed.
 * Rows are therefore pooled across calls and never destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DummyWorld;
using DG.Tweening;

namespace Modules_Lobby
{
    public class VipLevelPrivilegeItem
    {
        public Transform transform;
        private Text _vipLevel;
        private Text _levelUpPrice;
        private Button _levelUpBtn;
        private Transform _privilegeItem;
        private Transform _listParent;
        private ScrollRect _scrollRect;
        private VipLevelPrivilegeData _data;
        private List<VipPrivilegeItem> _itemList = new List<VipPrivilegeItem>();
        /// <summary>
        /// Fixed at construction; when false, the level-up nodes are never looked up and Show skips
        /// them.
        /// </summary>
        private bool _hasGift = false;

        public VipLevelPrivilegeItem(Transform tr, bool hasGift = false)
        {
            transform = tr;
            _hasGift = hasGift;

            InitUI();
        }

        private void InitUI()
        {
            _vipLevel = transform.Find("vipLevel").GetComponent<Text>();
            if (_hasGift)
            {
                _levelUpPrice = transform.Find("levelUpBtn/levelUpPrice").GetComponent<Text>();
                _levelUpBtn = transform.Find("levelUpBtn").GetComponent<Button>();
                _levelUpBtn.onClick.AddListener(OnClickLevelUpBtn);
                _levelUpBtn.gameObject.SetActive(false);
            }
            _privilegeItem = transform.Find("Item");
            _listParent = transform.Find("privilegeList/Viewport/Content");
            _scrollRect = transform.Find("privilegeList").GetComponent<ScrollRect>();

            // The template stays hidden so that only its clones appear in the list.
            _privilegeItem.gameObject.SetActive(false);
        }

        public void Show(VipLevelPrivilegeData data)
        {
            _data = data;
            _vipLevel.text = "V" + data.level;
            if (_hasGift)
            {
                // remain is divided by 100 and the currency is appended: remain 1999 with "USD"
                // gives "19.99USD", and remain 500 gives "5USD".
                _levelUpPrice.text = (data.remain / 100.0) + data.currency;
                // The level-up button shows only when status is 0.
                _levelUpBtn.gameObject.SetActive(data.status == 0);
            }

            // Rows are hidden first so leftovers stay hidden: with 5 rows built and 3 rights, rows
            // 4 and 5 remain hidden.
            for (int i = 0; i < _itemList.Count; i++)
            {
                _itemList[i].Hide();
            }

            // Null rights leave every row hidden.
            if (data.rights != null)
            {
                for (int i = 0; i < data.rights.Count; i++)
                {
                    VipPrivilegeItem privilegeItem = null;
                    if (i < _itemList.Count)
                    {
                        privilegeItem = _itemList[i];
                    }
                    else
                    {
                        Transform item = GameObject.Instantiate(_privilegeItem);
                        // Passing false keeps the clone's local layout instead of its world
                        // position.
                        item.SetParent(_listParent, false);
                        item.gameObject.SetActive(true);
                        privilegeItem = new VipPrivilegeItem(item);
                        _itemList.Add(privilegeItem);
                    }

                    privilegeItem.Show(data.rights[i], i);
                }
            }

            // Scrolls the list back to the top, where 1 is the upper end.
            _scrollRect.verticalNormalizedPosition = 1f;
        }
        private void OnClickLevelUpBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");

            VipInfo.GoToCharge();
        }
    }
}
