/*
 * Shows a lock notice window above the lobby. OnStart looks up two labels and two buttons under
 * the prefab's content node and wires the buttons. OnShow fills the labels from the LockDialogData
 * passed as param, or closes when there is none. The confirm button closes the window and raises
 * the room feedback event.
 */
using UnityEngine.UI;
using UnityEngine.Events;
namespace Modules_Lobby
{
    public class LockDialogData
    {
        public int uid;
        public string lineId;
    }

    public class UILockDialog : UISingletonWindow<UILockDialog>
    {
        private Text _contentLabel;
        private Text _lineIdLabel;
        private Button _confirmBtn;
        private Button _closeBtn;

        public override DummyWorld.WinType WinType
        {
            get { return DummyWorld.WinType.AboveLobby; }
        }

        public override string Bundle
        {
            get
            {
                return "Modules_Lobby/LoginModule/LoginPrefab/UILockDialog";
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // These child paths must exist in the prefab; otherwise Find returns null and the
            // GetComponent call throws.
            _contentLabel = transform.Find("content/content_label").GetComponent<Text>();
            _lineIdLabel = transform.Find("content/line_id_label").GetComponent<Text>();
            _confirmBtn = transform.Find("content/CommonBtn").GetComponent<Button>();
            _closeBtn = transform.Find("content/close_btn").GetComponent<Button>();

            _confirmBtn.onClick.AddListener(OnGoToFeedback);
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // A null param closes the window. A non-null param of another type makes the cast
            // throw.
            LockDialogData data = (LockDialogData)param;

            if (data == null)
            {
                Close();
                return;
            }

            // The uid is formatted into the localized lock message.
            _contentLabel.text = DummyWorld.Language.GetText("Login.userLockTip", data.uid);
            _lineIdLabel.text = "Line ID : " + data.lineId;
        }

        void OnGoToFeedback()
        {
            // The window closes first, then the feedback event is raised.
            Close();
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenRoomFeedback", null);
        }

    }
}
