/*
 * Drives a room's rank-activity entry button. The constructor binds to the given transform,
 * rewires the click to open the rank activity window for its type, and immediately requests the
 * player's rank. A successful reply shows the node with the rank and a failed one hides it, while
 * Dispose cancels pending requests to "integralRank/getGameRank".
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class RoomRankActivityEnter {
        private Transform _itemTransform;
        private Text _rankLabel;
        private Button _btn;
        private RankActivityType _currType;
        public Transform transform {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }

        public GameObject gameObject {
            get { return transform.gameObject; }
        }

        public RoomRankActivityEnter(Transform t, RankActivityType type) {
            _itemTransform = t;
            _currType = type;
            _rankLabel = transform.Find("Text").GetComponent<Text>();
            _btn = transform.GetComponent<Button>();
            // Existing listeners are removed first so binding the same button again does not stack
            // click handlers.
            _btn.onClick.RemoveAllListeners();
            _btn.onClick.AddListener(OnClick);
            // Requesting from the constructor means each new instance issues a request at once.
            UpdateRankActivityData();
        }

        public void UpdateRankActivityData() {
            CommonFuncInfo.RequestRoomRankActivityDataByType(_currType, OnRequestSucceCallback, OnRequestFailCallback);
        }

        private void OnRequestSucceCallback(int rank) {
            gameObject.SetActive(true);
            // Ranks from 1 to 1000 are shown as numbers, and 0, negative ranks and anything over
            // 1000 show "1000+"; 1000 shows "1000" and 1001 shows "1000+".
            if (rank > 0 && rank <= 1000) {
                _rankLabel.text = rank.ToString("");
            }
            else {
                _rankLabel.text = "1000+";
            }
        }

        private void OnRequestFailCallback() {
            gameObject.SetActive(false);
        }

        private void OnClick() {
            UIRankActivity.Instance.Open(_currType);
        }

        public void Dispose() {
            EventCenter.Invoke("EventNames.CancelHttpRequest",
                "integralRank/getGameRank");
        }
    }
}
