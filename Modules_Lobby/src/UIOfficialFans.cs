/*
 * Shows the fan-activity rewards window. It pre-builds three rows, asks OfficialFansInfo for the
 * list, and resizes and rebinds the rows each time a list arrives, cached or fresh. A row click
 * only records the entry's type. The reward is claimed when the app gets focus back after being
 * away at least _maxPauseTime stamp units. On success, matching entries are marked status 1 and
 * rebound. The focus handler is added and removed together with the window's event listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class UIOfficialFans : UISingletonWindow<UIOfficialFans>
    {
        Button _closeBtn;
        Transform _itemNode;
        GameObject _itemPrefab;
        List<OfficialFansItem> _itemList = new List<OfficialFansItem>();
        long _onPauseTimeStamp = 0; // 失去焦点时间
        long _maxPauseTime = 5; // 判断失去焦点多长时间做判断
        /// <summary>
        /// -1 means no claim is pending; otherwise this is the type of the last clicked status 0
        /// entry.
        /// </summary>
        int _goToType = -1;
        MiniLoading _miniLoading;

        /// <summary>
        /// This is the same list object that OfficialFansInfo caches, so setting status here also
        /// changes what its next cached callback delivers.
        /// </summary>
        List<OfficialFansItemData> _itemDateList;
        public override WinType WinType => WinType.lockWidth;

        public override string Bundle => "Modules_Lobby/OfficialFansModule/UIOfficialFans";

        protected override void OnStart()
        {
            base.OnStart();
            _itemNode = transform.Find("content/item_node");
            _itemPrefab = transform.Find("content/PrefabNode/OfficialFansItem").gameObject;
            _closeBtn = transform.Find("content/close_btn").GetComponent<Button>();
            _miniLoading = new MiniLoading(transform.Find("content/MiniLoading"));
            _closeBtn.onClick.AddListener(Close);
            // Three rows exist before any data arrives; the success callback later grows or trims
            // them to the real count.
            for (int i=0; i<3; i++)
            {
                GameObject go = GameObject.Instantiate(_itemPrefab);
                OfficialFansItem item = new OfficialFansItem(go.transform, OnItemClickCallback, OnLoadImageCallback);
                item.transform.SetParent(_itemNode, false);
                _itemList.Add(item);
            }

            Singleton<OfficialFansInfo>.Instance.GetOfficialFansInfo(RequestOfficialFansInfoSucceCallback, null);
            if (_miniLoading != null)
                _miniLoading.PlayLoadingAnim();
        }

        protected override void OnShow()
        {
            base.OnShow();

        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            MonoSingleton<AppManager>.Instance.AddGameFocusEvent(OnGameFocusEvent);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            MonoSingleton<AppManager>.Instance.RemoveGameFocusEvent(OnGameFocusEvent);
        }

        void RequestOfficialFansInfoSucceCallback(List<OfficialFansItemData> agr, bool isCache)
        {
            _itemDateList = agr;
            // An empty list starts no image load, so the loading animation is stopped here
            // instead.
            if (_itemDateList.Count == 0)
                OnLoadImageCallback();
            
            // Trimming runs from the end so that indices stay valid while removing. Afterwards
            // _itemList.Count equals agr.Count, so row i stays paired with entry i.
            if (_itemList.Count > agr.Count)
            {
                for (int i = _itemList.Count - 1; i >= agr.Count; i--)
                {
                    GameObject.Destroy(_itemList[i].gameObject);
                    _itemList.RemoveAt(i);
                }
            }
            else
            {
                for (int i = _itemList.Count; i<agr.Count; i++)
                {
                    GameObject go = GameObject.Instantiate(_itemPrefab);
                    OfficialFansItem item = new OfficialFansItem(go.transform, OnItemClickCallback, OnLoadImageCallback);
                    item.transform.SetParent(_itemNode, false);
                    _itemList.Add(item);
                }
            }

            for (int i = 0; i < agr.Count; i++)
            {
                if(_itemList[i] != null)
                {
                    _itemList[i].BindData(agr[i]);
                }
            }

        }


        void OnItemClickCallback(int type)
        {
            _goToType = type;
        }

        void OnLoadImageCallback()
        {
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }

        /// <summary>
        /// False marks the moment focus is lost and true marks its return. The
        /// gap between the two is in the units of GetCurrentStamp.
        /// </summary>
        void OnGameFocusEvent(bool hasFocus)
        {
            if (hasFocus == false)
            {
                _onPauseTimeStamp = DateTimeUtils.GetCurrentStamp();
            }
            else
            {
                long timeStamp = DateTimeUtils.GetCurrentStamp();
                // Example: focus lost at stamp 1000 and regained at 1003 gives 3, which is below
                // 5, so nothing is claimed and _goToType stays pending. Regaining at 1007 gives 7
                // and sends the claim.
                int detTime = (int)(timeStamp - _onPauseTimeStamp);
                _onPauseTimeStamp = timeStamp;
                if (detTime >= _maxPauseTime)
                {
                    if(_goToType >= 0)
                        OfficialFansInfo.RequestGetReward(_goToType, RequestRewardSucceCallback);
                }
            }
            CDebug.Log(DebugType.Info, "[UIOfficialFans OnGameFocusEvent] _goToType  =  {0}", _goToType);
        }

        void RequestRewardSucceCallback(RewardDatas agr)
        {
            UIReward.Show(agr);
       
            // Every entry with a matching type is updated, and a row is rebound only if one exists
            // at the same index.
            if (_itemDateList == null) return;
            for (int i = 0; i < _itemDateList.Count; i++)
            {
                if(_itemDateList[i].type == _goToType)
                {
                    // Status 1 hides the reward heading, and further clicks on this entry no
                    // longer set _goToType.
                    _itemDateList[i].status = 1;
                    if(_itemList.Count > i && _itemList[i] != null)
                    {
                        _itemList[i].BindData(_itemDateList[i]);
                    }
                }
            }
            // Cleared only after a successful claim; a skipped or unanswered request leaves the
            // type pending for the next focus return.
            _goToType = -1;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the loading animation in case no image ever arrived.
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }
    }
}
