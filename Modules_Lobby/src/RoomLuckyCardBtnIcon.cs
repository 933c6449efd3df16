/*
 * Lobby button for the lucky card. A click raises the CommonUIEvent.OpenLuckyCard event. The
 * button's object is shown or hidden from LobbyMgr.IsShowLuckyCardFunc, once at construction and
 * again on every lobby-button refresh event. Dispose removes that listener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 游戏大厅导航子项 - 幸运卡
    /// </summary>
 public class RoomLuckyCardBtnIcon {
        private Button _btn;
        Transform transform;

        public RoomLuckyCardBtnIcon(Transform tr)
        {
            transform = tr;
            _btn = transform.GetComponentInChildren<Button>();
            if (_btn != null)
            {
                _btn.onClick.AddListener(OnClickLuckyCardBtn);
            }
 
            // Sets visibility at once instead of waiting for the first refresh event.
            OnRefreshBtn(null);
      
            DummyWorld.EventCenter.AddListener(LobbyEventNames.EVT_REFRESH_LOBBY_BTNS, OnRefreshBtn);
        }

        private void OnClickLuckyCardBtn()
        {
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenLuckyCard");
        }

        private void OnRefreshBtn(object data = null)
        {
            if (transform != null)
            {
                transform.gameObject.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            }
        }

        public void Dispose()
        {
            DummyWorld.EventCenter.RemoveListener(LobbyEventNames.EVT_REFRESH_LOBBY_BTNS, OnRefreshBtn);
     
        }
    }
}
