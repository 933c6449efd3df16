/*
 * Provides a confirm/cancel dialog shown in one reused window. Callers pass a UIDialogNormalData,
 * either directly or through the static Show overloads. OnShow copies its callbacks into fields,
 * sets the text, button labels and styles, and hides the cancel and x buttons for confirm-only
 * dialogs. Each button runs its callback and then closes the window, and OnClose runs the close
 * callback only if no button has cleared it first.
 */
using System;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIDialogNormalData
    {
        /// <summary>
        /// Starts empty, which is what a dialog opened without data displays.
        /// </summary>
        public string content = string.Empty;

        public Action confirmCallback;
        public Action cancelCallback;
        /// <summary>
        /// Confirm is orange and cancel is yellow unless the caller sets other styles.
        /// </summary>
        public NormalBtnStyle confirmBtnStyle = NormalBtnStyle.ORANGE;
        public NormalBtnStyle cancelBtnStyle = NormalBtnStyle.YELLOW;
        public string confirmText;
        public string cancelText;
        /// <summary>
        /// When true, only the confirm button is shown; cancel and x are hidden.
        /// </summary>
        public bool isOnlyConfirmBtn = false; 
		public Action closeCallback;

        public UIDialogNormalData(){}

        public UIDialogNormalData(string content, Action confirmCallback = null,Action cancelCallback = null)
        {
            this.content = content;
            this.confirmCallback = confirmCallback;
            this.cancelCallback = cancelCallback;
        }

        /// <summary>
        /// The bool overload is for confirm-only dialogs and sets no cancel callback.
        /// </summary>
        public UIDialogNormalData(string content, bool isOnlyConfirmBtn, Action confirmCallback = null )
        {
            this.content = content;
            this.confirmCallback = confirmCallback;
            this.isOnlyConfirmBtn = isOnlyConfirmBtn;
        }
    }
    
    public class UIDialogNormal : UISingletonWindow<UIDialogNormal>
    {
        private Button _confirmBtn = null;
        private Button _cancelBtn = null;
        private Button _closeBtn = null;
        private Text _confirmBtnText = null;
        private Text _cancelBtnText = null;
        private RichText _dialogText = null;
        private Action _confirmCallback;
        private Action _cancelCallback;
		private Action _closeCallback;
        private UIDialogNormalData _data;

        public override WinType WinType
        {
            get { return WinType.TipWindow; }
        }

        public override string Bundle
        {
            get { return "Modules_Lobby/CommonUI/UIDialogNormal"; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _confirmBtn = content.Find("btns/confirmBtn").GetComponent<Button>();
            _cancelBtn = content.Find("btns/cancelBtn").GetComponent<Button>();
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _confirmBtnText = _confirmBtn.GetComponentInChildren<Text>();
            _cancelBtnText = _cancelBtn.GetComponentInChildren<Text>();
            _dialogText = content.Find("dialogText").GetComponent<RichText>();
            _confirmBtn.onClick.AddListener(OnClickConfirmBtn);
            _cancelBtn.onClick.AddListener(OnClickCancelBtn);
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // A null param falls back to a default data object: empty text, default labels and
            // styles, all three buttons shown and no callbacks.
            if (param != null)
            {
                _data = (UIDialogNormalData) param;
            }
            else
            {
                _data = new UIDialogNormalData();
            }
            
            transform.SetAsLastSibling();
            // Callbacks are copied into fields so the handlers act on the data of the current
            // opening.
            _confirmCallback = _data.confirmCallback;
            _cancelCallback = _data.cancelCallback;
            _closeCallback = _data.closeCallback;
            _dialogText.SetText(_data.content);
            // An empty or null label falls back to the localized common confirm or cancel text.
            _confirmBtnText.text = string.IsNullOrEmpty(_data.confirmText)?Language.GetText("Common.confirm"):_data.confirmText;
            _cancelBtnText.text = string.IsNullOrEmpty(_data.cancelText)?Language.GetText("Common.cancel"):_data.cancelText;
            _confirmBtn.GetComponent<NormalButton>().ButtonType = _data.confirmBtnStyle;
            _cancelBtn.GetComponent<NormalButton>().ButtonType = _data.cancelBtnStyle;
            
            // Visibility is set on every opening because the window is reused and otherwise keeps
            // the previous dialog's state.
            _confirmBtn.gameObject.SetActive(true);
            _cancelBtn.gameObject.SetActive(!_data.isOnlyConfirmBtn);
            _closeBtn.gameObject.SetActive(!_data.isOnlyConfirmBtn);
        }
        /// <summary>
        /// 点击对话框【确定】按钮
        /// </summary>
        private void OnClickConfirmBtn()
        {
            // Clearing the close callback first stops OnClose from running it after the confirm
            // callback.
            _closeCallback = null;
            _confirmCallback?.Invoke();
            Close();
        }

        /// <summary>
        /// 点击对话框【取消】按钮
        /// </summary>
        private void OnClickCancelBtn()
        {
            _closeCallback = null;
            _cancelCallback?.Invoke();
            Close();
        }
        /// <summary>
        /// 点击对话框【x】按钮
        /// </summary>
        private void OnClickCloseBtn()
        {
            // The x button runs the close callback when one was given and otherwise behaves like
            // cancel. It then clears the callback so OnClose does not run it a second time.
            if (_closeCallback != null)
            {
                _closeCallback?.Invoke();
            }
            else
            {
                _cancelCallback?.Invoke();
            }
            _closeCallback = null;
            Close();
        }
        
        public static void Show(string content, Action confirmCallback = null, Action cancelCallback = null)
        {
            UIDialogNormalData data = new UIDialogNormalData(content, confirmCallback, cancelCallback);
            Show(data);
        }
        
        public static void Show(string content, bool isOnlyConfirmBtn, Action confirmCallback = null )
        {
            UIDialogNormalData data = new UIDialogNormalData(content, isOnlyConfirmBtn ,confirmCallback);
            Show(data);
        }

        public static void Show(UIDialogNormalData data)
        {
            Instance.Open(data);
        }

        /// <summary>
        /// Returns false before any dialog has been shown; otherwise returns the current data's
        /// confirm-only flag.
        /// </summary>
        public bool CheckOnlyConfirmStatus()
        {
            if (_data == null)
                return false;
            return _data.isOnlyConfirmBtn;
        }
		
		/// <summary>
		/// A close that comes from no button (Back) runs the close callback, as x does; the buttons
		/// clear it first, so it runs once.
		/// </summary>
		protected override void OnClose()
        {
            base.OnClose();
            _closeCallback?.Invoke();
        }
    }
}
