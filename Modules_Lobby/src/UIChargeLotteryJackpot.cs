/*
 * A horizontal singleton window that shows the recharge lottery jackpot total, its percentage and
 * a scrolling list of players who hit the pot. OnStart binds the view and starts the list with
 * zero items. Each OnShow requests jackpot data, and the callback fills the texts and resizes the
 * list. The list then pulls its rows through OnGetItemByIndex.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIChargeLotteryJackpot: UISingletonWindow<UIChargeLotteryJackpot>
    {
        public override WinType WinType => WinType.Hor;
        public override string Bundle => "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/UIChargeLotteryJackpot";
        // View
        private Transform _contentNode;
        private Transform _playerListNode;
        private Button _closeBtn;
        private Text _jackpotText;
        private Text _potProfitConfigText;
        private Text _partitionPotText;
        private LoopListView2 _playerList;
        private Dictionary<int, ChargeLotteryHitPotPlayerListItem> _itemList;
        private List<ChargeLotteryJackpotData> _dataList;

        protected override void OnStart()
        {
            base.OnStart();
            _contentNode = transform.Find("Content");
            _closeBtn = _contentNode.Find("CloseBtn").GetComponent<Button>();
            _jackpotText = _contentNode.Find("Text").GetComponent<Text>();
            _potProfitConfigText = _contentNode.Find("ProfitText").GetComponent<Text>();
            _partitionPotText = _contentNode.Find("ConfigNode/Layout/ThreeKindNode/Percentage").GetComponent<Text>();
            
            _playerListNode = _contentNode.Find("HitPotPlayerListNode");
            _playerList = _playerListNode.Find("PlayerList").GetComponent<LoopListView2>();
            _closeBtn.onClick.AddListener(Close);
            // Starts with zero items so no rows are requested before data arrives.
            _playerList.InitListView(0, OnGetItemByIndex);
        }

        protected override void OnShow()
        {
            base.OnShow();
            Singleton<ChargeLotteryInfo>.Instance.GetChargeLotteryJackpot(OnRequesDataCallback);
        }

        private void OnRequesDataCallback(ChargeLotteryJackpotInfoData data)
        {
            // Zero-pads the jackpot to 10 digits before formatting. For example, 12345 becomes
            // "0000012345".
            _jackpotText.text = Utils.FormatThousands(data.currentJackpot.ToString().PadLeft(10,'0'));
            _partitionPotText.text = $"{data.jackpotPercent}%";
            _dataList = data.logs;
            // The list view is refilled with the new entries, and cleared when there are none.
            _playerList.SetListItemCount(_dataList.Count);
            _playerList.ResetListView();
        }
        
        
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            // Indices out of range and null entries return null, so no row is produced for them.
            if (index < 0 || index >= _dataList.Count)
            {
                return null;
            }
            ChargeLotteryJackpotData itemData = _dataList[index];
            if (itemData == null)
            {
                return null;
            }
            LoopListViewItem2 item = listView.NewListViewItem("ChargeLotteryHitPotPlayerListItem");
            // A new wrapper is created on each request and bound to the pooled item's transform
            // and the current index.
            ChargeLotteryHitPotPlayerListItem itemScript = new ChargeLotteryHitPotPlayerListItem(item.transform, index);
            if (!item.IsInitHandlerCalled)
            {
                item.IsInitHandlerCalled = true;
            }
            itemScript.UpdateSetDataToItem(itemData,index);
            return item;
        }
    }
}
