/*
 * Shows a rank-activity entry in the table list with a name, points, an avatar, a first-place
 * marker and a per-second countdown to the activity's end. ShowGameRankEnter requests the data,
 * and the reply fills the labels. When time remains, the reply restarts a countdown coroutine
 * whose handle is kept so it can be stopped before a new one starts, when time runs out, or on
 * Dispose. The entry hides itself when the rest time is zero or runs out, and Dispose also cancels
 * pending "integralRank/getUserRank" requests.
 */
using System.Collections;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class TableListRankActivtyEnter {
        private Transform _itemTransform;
        private Text _rankEnterNameLable;
        private Text _rankEnterChipsLable;
        private Text _rankEnterDowncountLable;
        private GameObject _firstRankNode;
        private Avatar _rankEnterAvatar;
        private Button _btn;
        /// <summary>
        /// Holds the running countdown; it is null when no countdown is active, which
        /// StopDowncountRankTime relies on.
        /// </summary>
        private Coroutine _downcountRankTimeHandle;
        private RankActivityType _currGameType;

        public Transform transform {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }

        public GameObject gameObject {
            get { return transform.gameObject; }
        }

        public TableListRankActivtyEnter(Transform t, RankActivityType type) {
            _itemTransform = t;
            _currGameType = type;
            _rankEnterNameLable = transform.Find("name_label").GetComponent<Text>();
            _rankEnterChipsLable = transform.Find("chips_label").GetComponent<Text>();
            _rankEnterDowncountLable = transform.Find("time_label").GetComponent<Text>();
            _firstRankNode = transform.Find("frist_rank_node").gameObject;
            _rankEnterAvatar = new Avatar(transform.Find("Avatar"));
            _btn = transform.GetComponent<Button>();
            _btn.onClick.RemoveAllListeners();
            _btn.onClick.AddListener(OnOpenRankView);
        }

        private void OnOpenRankView() {
            UIRankActivity.Instance.Open(_currGameType);
        }

        public void ShowGameRankEnter() {
            // No failure callback is passed, so a failed request leaves the entry as it was.
            CommonFuncInfo.GetTableListRankData(_currGameType, OnRequestGameRankCallback, null);
        }

        private void OnRequestGameRankCallback(object agr) {
            // A null reply returns early and leaves the entry as it was.
            TableListRankData listRankData = (TableListRankData) agr;
            if (listRankData == null) return;
            // Visibility follows the remaining time, yet the labels below are still filled when
            // the entry is hidden.
            gameObject.SetActive(listRankData.restTime > 0);
            _rankEnterNameLable.SetTextWithEllipsis(listRankData.name);
            _rankEnterChipsLable.text = NumUtils.ToBigInt(listRankData.integral , 2);
            _rankEnterAvatar.BindData(listRankData.sPic, listRankData.gender, true, listRankData.vip);
            // The first-place marker is shown only for rank 1.
            _firstRankNode.SetActive(listRankData.rank == 1);
            if(listRankData.restTime <= 0) return;
            // Stopping any earlier countdown first keeps two coroutines from updating the same
            // label after repeated replies.
            StopDowncountRankTime();
            _downcountRankTimeHandle = CoroutineProxy.Start(DowncountRankTime(listRankData.restTime));
        }
		
        private void OnRequestFailCallback() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The label shows the start value, then each second the count drops by one and the label
        /// refreshes; starting from 2 it reads 2, 1, 0, and on the next tick the count goes below
        /// zero, which stops the handle and hides the entry.
        /// </summary>
        private IEnumerator DowncountRankTime(long downcount) {
            _rankEnterDowncountLable.text = DateTimeUtils.ConvertTime(downcount, false);
            while (downcount >= 0) {
                yield return Yielders.GetWaitForSeconds(1f);
                if (--downcount < 0) {
                    StopDowncountRankTime();
                    gameObject.SetActive(false);
                    yield return null;
                }
                _rankEnterDowncountLable.text = DateTimeUtils.ConvertTime(downcount, false);
            }
        }

        /// <summary>
        /// The handle is cleared after stopping, so further calls do nothing until a new countdown
        /// starts.
        /// </summary>
        private void StopDowncountRankTime() {
            if (_downcountRankTimeHandle != null) {
                CoroutineProxy.Stop(_downcountRankTimeHandle);
                _downcountRankTimeHandle = null;
            }
        }
        
        public void Dispose() {
            StopDowncountRankTime();
            EventCenter.Invoke("EventNames.CancelHttpRequest",
                "integralRank/getUserRank");
        }
    }
}
