/*
 * Shows the queue of players asking to become banker and lets the local player join or leave it.
 * Each time the window opens, it hides both action buttons, redraws any list it already holds,
 * shows the minimum stake from the login response and asks the server for the list. The server's
 * reply comes back through EventCenter into PreemptListResp, which stores it and calls ShowList to
 * fill pooled rows and pick the join or cancel button. When a join or leave succeeds, a tip is
 * shown and the list is requested again, so the rows refresh through the same broadcast handler.
 */
using System.Collections.Generic;
using DummyWorld;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    /// <summary>
    /// 抢庄列表UI
    /// </summary>
    public class UIBankPreemptList : UISingletonWindow<UIBankPreemptList>
    {
        private Transform _contentNode;
        private Transform _listParent;

        private Button _preemptBtn;
        private Button _cancelBtn;
        private Button _closeBtn;
        private Text _minPreemptText;

        /// <summary>
        /// Template row, switched off in OnStart; every list row is a clone of it.
        /// </summary>
        private GameObject _playerItemPrefab;
        /// <summary>
        /// Last list the server sent. It is kept after the window closes, so the next OnShow can
        /// redraw at once, before the fresh reply arrives.
        /// </summary>
        private PokdengPreemptListData _listData;
        /// <summary>
        /// Row pool that only ever grows; rows past the current list length are hidden, not
        /// destroyed.
        /// </summary>
        private List<PlayerItem> _itemList = new List<PlayerItem>();
        /// <summary>
        /// Set in OnShow from the login response and checked against the player's seat chips when
        /// the preempt button is clicked.
        /// </summary>
        private ulong _minPreempt;
        public override WinType WinType
        {
            get { return WinType.LockingWin; }
        }

        public override string Bundle
        {
            get { return "Modules_Pokdeng/PokdengUI/UIBankerPreemptList"; }
        }

        /// <summary>
        /// Looks up child nodes by fixed path names, so these paths must match the prefab loaded
        /// from Bundle.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            _contentNode = transform.Find("content");
            _listParent = _contentNode.Find("list/Viewport/Content");
            _preemptBtn = _contentNode.Find("preemptBtn").GetComponent<Button>();
            _cancelBtn = _contentNode.Find("cancelBtn").GetComponent<Button>();
            _closeBtn = _contentNode.Find("closeBtn").GetComponent<Button>();
            _minPreemptText = _contentNode.Find("minPreempt").GetComponent<Text>();
            _playerItemPrefab = _contentNode.Find("playerItem").gameObject;
            // Clones copy this inactive state, which is why PlayerItem.Show switches each row on.
            _playerItemPrefab.SetActive(false);

            _preemptBtn.onClick.AddListener(OnClickPreemptBtn);
            _cancelBtn.onClick.AddListener(OnClickCancelBtn);
            _closeBtn.onClick.AddListener(Close);
            _itemList = new List<PlayerItem>();
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // Each handler below gets the raw event payload as an object; only PreemptListResp
            // reads it.
            EventCenter.AddListener("PokdengEvent.BroadcastPreemptList", PreemptListResp);
            EventCenter.AddListener("PokdengEvent.PreemptBankerResult", PreemptBankerResult);
            EventCenter.AddListener("PokdengEvent.RemoveFromPreemptListSucc", CancelPreemptListSucc);
            EventCenter.AddListener("PokdengEvent.CancelPreemptBankerFail", CancelPreemptBankerFail);
            EventCenter.AddListener("PokdengEvent.PreemptBankerFail", PreemptBankerFail);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("PokdengEvent.BroadcastPreemptList", PreemptListResp);
            EventCenter.RemoveListener("PokdengEvent.PreemptBankerResult", PreemptBankerResult);
            EventCenter.RemoveListener("PokdengEvent.RemoveFromPreemptListSucc", CancelPreemptListSucc);
            EventCenter.RemoveListener("PokdengEvent.CancelPreemptBankerFail", CancelPreemptBankerFail);
            EventCenter.RemoveListener("PokdengEvent.PreemptBankerFail", PreemptBankerFail);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Both buttons stay hidden until ShowList knows whether the local uid is in the queue,
            // so neither shows before that is settled.
            _preemptBtn.gameObject.SetActive(false);
            _cancelBtn.gameObject.SetActive(false);
            if (_listData != null)
            {
                ShowList();
            }
            this._minPreempt = Singleton<PokdengGameMgr>.Instance.loginResponseData.minPreempt;
            _minPreemptText.text = Language.GetText("Pokdeng.preemptBankerTips", _minPreempt.FormatBigInt());
            // The list request is keyed by the local uid cast to uint, while the join and leave
            // requests send the login key instead.
            PokdengPreemptBankerListReqData reqData = new PokdengPreemptBankerListReqData((uint)Global.user.uid);
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqPreemptBankerList", reqData);
        }

        private void PreemptListResp(object recvData)
        {
            _listData = recvData as PokdengPreemptListData;
            ShowList();
        }

        private void PreemptBankerResult(object recvData)
        {
            CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.preemptBankerSuccess", true), 2f, true);
            // After a successful join, the list is requested again so the new row and the swap to
            // the cancel button arrive through PreemptListResp.
            PokdengPreemptBankerListReqData reqData = new PokdengPreemptBankerListReqData((uint)Global.user.uid);
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqPreemptBankerList", reqData);
        }

        private void PreemptBankerFail(object recvData)
        {
            CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.preemptBankerFail", true), 2f, true);
        }

        private void CancelPreemptListSucc(object recvData)
        {
            CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.CancelPreemptBankerSucc", true), 2f, true);
            // Same refresh after leaving, which brings the preempt button back once the broadcast
            // no longer holds the local uid.
            PokdengPreemptBankerListReqData reqData = new PokdengPreemptBankerListReqData((uint)Global.user.uid);
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqPreemptBankerList", reqData);
        }

        private void CancelPreemptBankerFail(object recvData)
        {
            CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.CancelPreemptBankerFail", true), 2f, true);
        }

        /// <summary>
        /// Fills rows in list order and reuses pooled rows before cloning new ones. For example, 3
        /// entries with 5 pooled rows reuse rows 0–2 and hide rows 3 and 4; 6 entries with 5 rows
        /// clone one more. If the local uid appears anywhere, the cancel button shows, otherwise
        /// the preempt button.
        /// </summary>
        private void ShowList()
        {
            bool isPreemptPlayer = false;
            List<PokdengPreemptListPlayerData> listData = _listData.playerList;
            for (int i = 0; i < listData.Count; i++)
            {
                PlayerItem playerItem;
                if (i < _itemList.Count)
                {
                    playerItem = _itemList[i];
                }
                else
                {
                    GameObject itemGo = GameObject.Instantiate(_playerItemPrefab);
                    // Passing false keeps the prefab's local layout under the scroll content
                    // instead of keeping its world position; the scale is then reset to one.
                    itemGo.transform.SetParent(_listParent, false);
                    itemGo.transform.localScale = Vector3.one;

                    playerItem = new PlayerItem();
                    playerItem.Init(itemGo.transform);
                    _itemList.Add(playerItem);
                }

                playerItem.Show(listData[i], i);
                if (listData[i].uid == Global.user.uid)
                {
                    isPreemptPlayer = true;
                }
            }
            // Starts at the list length, so an empty list hides every pooled row and leaves the
            // preempt button showing.
            for (int i = listData.Count; i < _itemList.Count; i++)
            {
                _itemList[i].Hide();
            }
            _preemptBtn.gameObject.SetActive(!isPreemptPlayer);
            _cancelBtn.gameObject.SetActive(isPreemptPlayer);
        }

        private void OnClickPreemptBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            ulong playerChips = UIPokdeng.Instance.PlayerSelf.SeatChips;
            //检测金额是否足够
            if (playerChips < _minPreempt)
            {
                CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.preemptBankerNotEnough", _minPreempt), 2f, true);
            }
            else
            {
                PokdengPreemptBankerReqData reqData = new PokdengPreemptBankerReqData(Global.user.loginKey);
                Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqAddToPreemptList", reqData);
            }
        }

        private void OnClickCancelBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            PokdengCancelPreemptBankerReqData reqData = new PokdengCancelPreemptBankerReqData(Global.user.loginKey);
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqRemoveFromPreemptList", reqData);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        /// <summary>
        /// Wraps one cloned row and caches its text fields and avatar, so Show only sets values.
        /// </summary>
        private class PlayerItem
        {
            public Transform transform;
            private Text _rankText;
            private Text _playerNameText;
            private Text _chipsText;
            private Avatar _avatar;
            public void Init(Transform tr)
            {
                transform = tr;
                _rankText = transform.Find("rank").GetComponent<Text>();
                _playerNameText = transform.Find("playerName").GetComponent<Text>();
                _chipsText = transform.Find("chips").GetComponent<Text>();
                Transform avatarTr = transform.Find("Avatar");
                _avatar = new Avatar(avatarTr);
            }

            public void Show(PokdengPreemptListPlayerData data, int index)
            {
                transform.gameObject.SetActive(true);

                // Name and avatar are set only when UIPokdeng finds a player with this uid;
                // otherwise those fields are left as they were.
                PokdengPlayer player = UIPokdeng.Instance.GetPlayerByUid(data.uid);
                if (player != null)
                {
                    _playerNameText.text = player.PlayerData.name;
                    _avatar.BindData(player.PlayerData.pic, player.PlayerData.gender, true, (int)player.PlayerData.vipLevel);
                }
                
                // Rank is 1-based, so list index 0 shows "1".
                _rankText.text = StringUtils.ToString(index + 1, "");
                _chipsText.text = data.userChips.FormatBigInt();
            }

            public void Hide()
            {
                transform.gameObject.SetActive(false);
            }
        }
    }
}
