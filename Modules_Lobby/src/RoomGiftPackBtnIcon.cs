/*
 * Shows a gift-pack button only while LobbyMgr reports the gift center open, checking at
 * construction and on each "LobbyEventNames.EvtRefreshLobbyBtns" event. A click raises the event
 * that opens gift pack payment. Dispose removes the refresh listener the constructor added.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class RoomGiftPackBtnIcon
    {
        private Button _btn;
        private Transform transform;

        public RoomGiftPackBtnIcon(Transform tr)
        {
            transform = tr;
            // The search includes the root and its children, and the click listener is skipped if
            // no Button is found.
            _btn = transform.GetComponentInChildren<Button>();
            if (_btn != null)
            {
                _btn.onClick.AddListener(OnClickGiftPackBtn);
            }

            OnRefreshBtn();
            DummyWorld.EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyBtns", OnRefreshBtn);
        }

        private void OnClickGiftPackBtn()
        {
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenGiftPackPayment");
        }

        private void OnRefreshBtn(object data = null)
        {
            if (transform != null)
            {
                transform.gameObject.SetActive(LobbyMgr.Instance.IsGiftCenterOpen());
            }
        }

        public void Dispose()
        {
            DummyWorld.EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyBtns", OnRefreshBtn);
        }
    }
}
