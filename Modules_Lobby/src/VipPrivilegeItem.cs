/*
 * A single privilege row. The constructor finds the icon, description, background and arrow. Show
 * fills them from a VipPrivilegeData and makes the row visible, and Hide deactivates it so the
 * owning list can reuse it later.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using Spine.Unity;

namespace Modules_Lobby
{
    public class VipPrivilegeItem
    {
        public Transform transform;
        private UINetImage _icon;
        private Text _desc;
        private GameObject _bg;
        private GameObject _arrow;

        private VipPrivilegeData _data;

        public VipPrivilegeItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }

        private void InitUI()
        {
            _icon = new UINetImage(transform.Find("icon").GetComponent<Image>());
            _desc = transform.Find("desc").GetComponent<Text>();
            _bg = transform.Find("bg").gameObject;
            _arrow = transform.Find("arrow").gameObject;
        }

        public void Show(VipPrivilegeData data, int index)
        {
            _data = data;

            transform.gameObject.SetActive(true);
            // The background shows only on even indexes (0, 2, 4 …), which gives alternating
            // striped rows.
            _bg.SetActive(index % 2 == 0);
            _desc.text = _data.desc;
            _icon.gameObject.SetActive(false);
            _icon.SetNativeSize();
            _icon.ShowImage(data.icon);
            // The arrow shows only when status is 1.
            _arrow.SetActive(data.status == 1);
        }

        public void Hide()
        {
            transform.gameObject.SetActive(false);
        }
    }
}
