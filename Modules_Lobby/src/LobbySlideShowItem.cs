/*
 * Drives one banner of the lobby slideshow. Init takes the item's Button and the Image on its
 * child named "Image" and hooks the click. BindData stores a LobbyNotificationsData and loads its
 * icon asynchronously, and a click passes the stored action to JumpToActionMgr. If the image has
 * not been found when loading finishes, the sprite is dropped.
 */
using ValleZo;
using ValleZo.Success.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Modules_HotFix;

namespace Modules_Lobby
{
    public class LobbySlideShowItem
    {
        Button _itemBtn;
        Image _itemImage;
        private Transform _itemTransform;

        private LobbyNotificationsData _data;

        public Transform transform
        {
            get { return _itemTransform; }
            set
            {
                _itemTransform = value;
            }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public LobbySlideShowItem(Transform t)
        {
            _itemTransform = t;
        }

        public void Init()
        {
            _itemBtn = transform.GetComponent<Button>();
            _itemImage = transform.Find("Image").GetComponent<Image>();
            _itemBtn.onClick.AddListener(OnSlideshowClick);
        }

        public void BindData(LobbyNotificationsData agr)
        {
            _data = agr;
            LoadImageCache.LoadImage(agr.icon, (Sprite s, string url) =>
            {
                if (_itemImage == null) return;
                _itemImage.sprite = s;
            });
        }

        /// <summary>
        /// 处理目标跳转
        /// </summary>
        private void OnSlideshowClick()
        {
            // Banners without an action do nothing when clicked.
            if (_data.action != null)
            {
                CDebug.Log(DebugType.Success, "[LobbySlideShowItem OnSlideshowClick] _data.action.typ = {0}", _data.action.typ);
                JumpToActionMgr.JumpTo(_data.action);
            }
        }



    }
}
