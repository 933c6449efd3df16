/*
 * Shows the slot odds table as a transparent singleton window. Each show displays a loading
 * indicator after a 0.5 s delay and requests the help info; the response clears the list and
 * clones one row per entry with positive odds from a template node, drawing sprites from the
 * window's ObjectCache. Closing stops the loading animation.
 */
using ValleZo;
using WinType = DummyWorld.WinType;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Modules_Lobby
{
    public class UIRoomSlotOddTable : UISingletonWindow<UIRoomSlotOddTable>
    {
        Transform _contentNode;
        Transform _oddItemPrefab;
        Button _closeBtn;
        MiniLoading _miniLoading;

        ObjectCache _slotSpriteCache;
        public override string Bundle { get => "Modules_Lobby/RoomSlotModule/RoomSlotPrefab/UIRoomSlotOddsTable"; }
        public override WinType WinType { get => WinType.Transparent; }
        protected override void OnStart()
        {
            BindUI();
        }
        void BindUI()
        {
            _slotSpriteCache = transform.GetComponent<ObjectCache>();
            _oddItemPrefab = transform.Find("RoomSlotOddTableItem");
            _closeBtn = transform.Find("WinBg/CloseBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(OnCloseBtnClicked);
            _contentNode = transform.Find("WinBg/Content");
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
        }
        protected override void OnShow()
        {
            base.OnShow();
            _miniLoading.DelayShowLoading(0.5f);
            RoomSlotInfo.RequestSlotHelpInfo(OnRequestHelpInfo);
        }

        void OnRequestHelpInfo(List<RoomSlotOddData> oddInfoList)
        {
            _miniLoading.StopLoadingAnim();
            // Rows from any earlier showing are removed, since every show requests and rebuilds
            // the list.
            _contentNode.gameObject.RemoveAllChildren();
            for(int i = 0; i < oddInfoList.Count; i++)
            {
                // Entries with zero or negative odds get no row.
                if (oddInfoList[i].odds <= 0) continue;
                Transform item = Object.Instantiate(_oddItemPrefab, _contentNode);
                RoomSlotOddTableItem itemObject = new RoomSlotOddTableItem(item, _slotSpriteCache);
                // Each clone is activated explicitly after it is copied from the template.
                itemObject.gameObject.SetActive(true);
                itemObject.SetData(oddInfoList[i]);
            }
        }

        void OnCloseBtnClicked()
        {
            Close();
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Stops the indicator if the window closes before the response arrives.
            _miniLoading.StopLoadingAnim();
        }
    }
}
