/*
 * Dialog for sending a trumpet chat message. OnStart wires the buttons, and OnShow clears the
 * input and enables sending only when the user has trumpets. A non-blank message is sent as an
 * event and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValleZo;
using WinType = DummyWorld.WinType;

namespace Modules_Lobby
{
    class UITrumpetInputDialog : UISingletonWindow<UITrumpetInputDialog>
    {
        private InputField _inputField;
        private Button _sendBtn;

        public override string Bundle
        {
            get { return "Modules_Lobby/ChatModule/ChatPrefab/UITrumpetInputDialog"; }
        }

        public override WinType WinType
        {
            get { return WinType.Normal; }
        }

        protected override void OnStart()
        {
            _inputField = transform.Find("content/bg2/InputField").GetComponent<InputField>();
            _sendBtn = transform.Find("content/btns/confirmBtn").GetComponent<Button>();
            _sendBtn.onClick.AddListener(OnSendButtonClicked);
            Button closeBtn = transform.Find("content/closeBtn").GetComponent<Button>();
            closeBtn.onClick.AddListener(OnCloseWindow);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // With no trumpets left, the button is disabled and drawn in the Shrink style; the
            // count is read on each show and not updated while the dialog is open.
            _sendBtn.interactable = Global.user.trumpet > 0;
            _sendBtn.GetComponent<NormalButton>().ButtonType = Global.user.trumpet > 0 ? NormalBtnStyle.Normal : NormalBtnStyle.Shrink;
            _inputField.text = "";
        }

        private void OnSendButtonClicked()
        {
            string msg = _inputField.text;
            // Whitespace-only text shows a prompt and keeps the dialog open; otherwise the
            // untrimmed text is sent.
            if (msg.Trim() == string.Empty)
            {
                UITopTip.Show(Language.GetText("LobbyChat.trumpetPlaceholder"));
            }
            else
            {
                EventCenter.Invoke("LobbyEventNames.GlobalChatSendTrumptMsg", msg);
                Close();
            }
        }

        private void OnCloseWindow()
        {
            Close();
        }

    }
}
