/*
 * Shows the slot room jackpot window. On each show it reads a bool from param, starts the loading
 * indicator and requests the jackpot history. The callback fills the pot total, the rule texts,
 * three tiers of card-symbol images with their percentages, and the winner list. The winner list
 * is a recycling LoopListView2 whose rows OnGetItemByIndex builds on demand from _dataList. BindUI
 * runs once in OnStart and finds every node by a fixed path in the prefab, so renaming a prefab
 * node breaks binding.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;
using ValleZo;
using WinType = DummyWorld.WinType;
using MarSlot;
using SuperScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIRoomSlotPot : UISingletonWindow<UIRoomSlotPot>
    {
        public override string Bundle
        {
            get { return "Modules_Lobby/RoomSlotModule/RoomSlotPrefab/UIRoomSlotJackpot"; }
        }
        public override WinType WinType
        {
            get { return WinType.Normal; }
        }

        private Transform _contentNode;
        private Transform _configNode;
        private Transform _playerListNode;

        private Text _ruleText1;
        private Text _ruleText2;
        private Text _ruleText3;
        private Text _jackpotText;
        private Text _bigPercent;
        private Text _midPercent;
        private Text _smallPercent;
        private List<Image> _bigImgList;
        private List<Image> _midImgList;
        private List<Image> _smallImgList;
        private Button _closeBtn;

        private LoopListView2 _playerList;
        private ObjectCache _slotImgCache;
        private MiniLoading _miniLoading;
        
        /// <summary>
        /// Maps the instance id of each pooled row view to its wrapper; it grows with the number of
        /// distinct pooled views, not with the data.
        /// </summary>
        private Dictionary<int, HitSlotPotPlayerListItem> _itemList;
        private List<HitSlotPotPlayerData> _dataList;

        /// <summary>
        /// Set from the window param on each show; when true, every tier shows the
        /// RoomSlot.dontJoin text instead of its percentage.
        /// </summary>
        private bool _isLessMinJackpotBet;
        protected override void OnStart()
        {
            BindUI();
            _itemList = new Dictionary<int, HitSlotPotPlayerListItem>();
        }

        private void BindUI()
        {
            _slotImgCache = transform.GetComponent<ObjectCache>();
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _contentNode = transform.Find("Content");
            _configNode = _contentNode.Find("ConfigNode");
            _jackpotText = _contentNode.Find("Text").GetComponent<Text>();
            _ruleText1 = _contentNode.Find("RuleTitle1").GetComponent<Text>();
            _ruleText2 = _configNode.Find("RuleContent1").GetComponent<Text>();
            _ruleText3 = _configNode.Find("RuleContent2").GetComponent<Text>();
            _bigPercent = _configNode.Find("BigPercentage").GetComponent<Text>();
            _bigImgList = new List<Image>()
            {
                _configNode.Find("BigNode/Image1").GetComponent<Image>(),
                _configNode.Find("BigNode/Image2").GetComponent<Image>(),
                _configNode.Find("BigNode/Image3").GetComponent<Image>()
            };
            _midPercent = _configNode.Find("MiddlePercentage").GetComponent<Text>();
            _midImgList = new List<Image>()
            {
                _configNode.Find("MiddleNode/Image1").GetComponent<Image>(),
                _configNode.Find("MiddleNode/Image2").GetComponent<Image>(),
                _configNode.Find("MiddleNode/Image3").GetComponent<Image>()
            };
            _smallPercent = _configNode.Find("SmallPercentage").GetComponent<Text>();
            _smallImgList = new List<Image>()
            {
                _configNode.Find("SmallNode/Image1").GetComponent<Image>(),
                _configNode.Find("SmallNode/Image2").GetComponent<Image>(),
                _configNode.Find("SmallNode/Image3").GetComponent<Image>()
            };
            _closeBtn = _contentNode.Find("CloseBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(OnCloseBtnClicked);
            
            _playerListNode = _contentNode.Find("HitPotPlayerListNode");
            _playerList = _playerListNode.Find("PlayerList").GetComponent<LoopListView2>();
            // Starts with zero rows, so the factory is not asked for rows before the request
            // callback fills _dataList.
            _playerList.InitListView(0, OnGetItemByIndex);
        }

        /// <summary>
        /// Row factory for the winner list. Row objects are cached per pooled view, so a recycled view
        /// reuses its own wrapper and only has its data refreshed.
        /// </summary>
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index > _dataList.Count)
            {
                return null;
            }
            
            HitSlotPotPlayerData data = _dataList[index];
            if (data == null)
                return null;
            LoopListViewItem2 item = listView.NewListViewItem("HitSlotPotPlayerListItem");
            HitSlotPotPlayerListItem rankItem = null;
            int itemKey = item.GetInstanceID();
            if (_itemList.ContainsKey(itemKey))
            {
                rankItem = _itemList[itemKey];
            }
            else
            {
                // A wrapper is built once per pooled view, with the index it was first created
                // for.
                rankItem = new HitSlotPotPlayerListItem(item.transform, index, _slotImgCache);
                _itemList.Add(itemKey, rankItem);
            }
            if (item.IsInitHandlerCalled == false)
            {
                item.IsInitHandlerCalled = true;
            }
            // Data and index are pushed on every call, since a reused wrapper may have shown
            // another row.
            rankItem.UpdateSetDataToItem(data, index);
            return item;
        }

        private void OnCloseBtnClicked()
        {
            Close();
        }

        protected override void OnShow()
        {
            base.OnShow();
            _miniLoading.DelayShowLoading(0.5f);
            // param must be a boxed bool; any other value, including null, throws here before the
            // request is sent.
            _isLessMinJackpotBet = (bool)param;
            RoomSlotInfo.RequestSlotJackpotHistory(OnRequestCallback);
        }

        private void OnRequestCallback(RoomSlotJackpotData data)
        {
            _miniLoading.StopLoadingAnim();
            _jackpotText.text = CustomExtensions.FormatThousands(data.pot);
            // Percentages arrive as integers and are divided here by 10000, e.g. a winPercent of
            // 2500 gives 0.25 for the rule text.
            float rule1Percent = data.winPercent / 10000f;
            _ruleText1.text = Language.GetText("RoomSlot.potRule1", rule1Percent);
            _ruleText2.text = Language.GetText("RoomSlot.potRule2", CustomExtensions.FormatBigInt(data.minJackpotBet));
            // The third rule reuses the first tier's percent, rounded to three decimals. potInfo
            // needs at least three entries for the tier updates below.
            float rule2Percent = data.potInfo[0].percent / 10000f;
            _ruleText3.text = Language.GetText("RoomSlot.potRule3", Math.Round(rule2Percent, 3));

            UpdatePotInfo(_bigImgList, _bigPercent, data.potInfo[0]);
            UpdatePotInfo(_midImgList, _midPercent, data.potInfo[1]);
            UpdatePotInfo(_smallImgList, _smallPercent, data.potInfo[2]);
            _dataList = data.list;
            // The row count always follows the winner list, including when it is empty.
            _playerList.SetListItemCount(_dataList.Count);
            if (_dataList.Count > 0)
            {
                _playerList.ResetListView();
            }
        }

        /// <summary>
        /// Sets one sprite per character of cardType, looked up in the ObjectCache by that
        /// character. cardType must not be longer than the three images, and a shorter one leaves
        /// the remaining images with their previous sprites. The percent is divided by 10000 and
        /// rounded, e.g. 1234 gives 0.123, shown as "0.123%".
        /// </summary>
        private void UpdatePotInfo(List<Image> list, Text potText, HitSlotPotCardTypeData potInfo)
        {
            char[] cardTypes = potInfo.cardType.ToCharArray();
            for (int i = 0; i < cardTypes.Length; i++)
            {
                list[i].sprite = _slotImgCache.GetSprite(cardTypes[i].ToString());
            }

            if (_isLessMinJackpotBet)
            {
                potText.text = Language.GetText("RoomSlot.dontJoin", true);
            }
            else
            {
                float percent = potInfo.percent / 10000f;
                potText.text = Math.Round(percent, 3) + "%";
            }
        }
        
        protected override void OnClose()
        {
            base.OnClose();
            // Stops the indicator in case the window closes before the request callback has done
            // so.
            _miniLoading.StopLoadingAnim();
        }
    }
}
