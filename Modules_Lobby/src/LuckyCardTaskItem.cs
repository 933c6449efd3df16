/*
 * Shows one way to earn lucky cards: a description, a network icon and a go-to button. The button
 * works only while the lobby scene is current. Tapping it jumps to the task's action and closes
 * both lucky card windows.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class LuckyCardTaskItem
    {
        private Transform transform;
        private Text _desc;
        private UINetImage _taskIcon;
        private Button _goToBtn;

        private LuckyCardTaskData _data;
        
        public LuckyCardTaskItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }

        private void InitUI()
        {
            var image = transform.Find("icon").GetComponent<Image>();
            _taskIcon = new UINetImage(image);
            _desc = transform.Find("desc").GetComponent<Text>();
            _goToBtn = transform.Find("goToBtn").GetComponent<Button>();

            _goToBtn.onClick.AddListener(OnClickGoToBtn);
        }

        public void Show(LuckyCardTaskData data)
        {
            _data = data;
            _desc.SetText(_data.desc);
            _taskIcon.gameObject.SetActive(false);
            _taskIcon.SetNativeSize();
            _taskIcon.ShowImage(_data.iconUrl);
            
            var normalBtn = _goToBtn.GetComponent<NormalButton>();
            // Outside the lobby the button is greyed and made non-interactable, so OnClickGoToBtn
            // cannot be triggered there.
            if (Global.CurrentSceneType == SceneType.Lobby)
            {
                _goToBtn.interactable = true;
                normalBtn.ButtonType = NormalBtnStyle.green;
            }
            else
            {
                _goToBtn.interactable = false;
                normalBtn.ButtonType = NormalBtnStyle.grey;
            }
        }

        private void OnClickGoToBtn()
        {
            // A task without an action does nothing, and both windows stay open.
            if (_data.action != null)
            {
                JumpToActionMgr.JumpTo(_data.action);
                // Both windows are closed after the jump so they do not cover the destination.
                UISingletonWindow<UILuckyCardTask>.Instance.Close();
                UISingletonWindow<UILuckyCard>.Instance.Close();
            }
        }
    }
}
