/*
 * A lobby panel where the player types a redeem code and submits it through
 * RedeemCodeInfo.CodeChange, with two more buttons that open the Facebook page and the Line
 * account taken from the settings config. OnStart looks up the input field and buttons under
 * "content" and wires their click handlers, and OnShow clears the input each time the panel
 * appears. The control references sit in static fields so that static helpers can report positions
 * and set the input text from outside the panel. Those helpers need OnStart to have run, and they
 * refer to whichever instance ran it last.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    /// <summary>
    /// 兑换码
    /// </summary>
    public class RedeemCodePanel : UIPanel {
        public override string Bundle {
            get { return "Modules_Lobby/RedeemCodeModule/RedeemCodePrefab/RedeemCodePanel"; }
        }

        public override string Name {
            get { return Language.GetText("RedeemCode.redeemCode", true); }
        }

        //FB文案按钮
        private static Button _fbBtn;

        //Line文案按钮
        private static Button _lineBtn;

        //兑换按钮
        private static Button _exchangeBtn;
        
        //输入框
        private static InputField _inputField;

        public RedeemCodePanel(Transform parent) : base(parent) {
        }

        /// <summary>
        /// Lookups are by child name, so renaming a node in the prefab makes Find return null and
        /// the GetComponent call throw.
        /// </summary>
        protected override void OnStart() {
            base.OnStart();
            Transform t = transform.Find("content");
            _inputField = t.Find("inputField").GetComponent<InputField>();
            _fbBtn = t.Find("fbBtn").GetComponent<Button>();
            _lineBtn = t.Find("lineBtn").GetComponent<Button>();
            _exchangeBtn = t.Find("exchangeBtn").GetComponent<Button>();
            _fbBtn.onClick.AddListener(OnClickFbBtn);
            _lineBtn.onClick.AddListener(OnClickLineBtn);
            _exchangeBtn.onClick.AddListener(OnClickExchangeBtn);
        }

        protected override void OnShow() {
            base.OnShow();
            _inputField.text = "";
        }

        private void OnClickFbBtn() {
            NativeInterface.OpenFacebookPages(Global.settingConfig.fansUrl,
                string.Format("fb://page/{0}", Global.settingConfig.fansPageId));
        }

        private void OnClickLineBtn() {
            NativeInterface.OpenChatWindowWithLineId(Global.settingConfig.lineFansUrl);
        }

        private void OnClickExchangeBtn() {
            // Trimming makes a code of only spaces count as empty, which shows a hint and sends no
            // request.
            string text = _inputField.text.Trim();
            if (string.IsNullOrEmpty(text)) {
                UITopTip.Show(Language.GetText("RedeemCode.inputCode"));
                return;
            }
            // Only a success callback is given, so after a failed redemption the typed code stays
            // in the field for correction.
            RedeemCodeInfo.CodeChange(text,
                () => {
                    // The callback runs only when the HTTP reply arrives, so the field is checked
                    // before it is cleared.
                    if (_inputField != null) {
                        _inputField.text = "";
                    }
                });
        }

        /// <summary>
        /// The static helpers read fields set in OnStart, and they throw a NullReferenceException
        /// if called before any panel has started.
        /// </summary>
        public static Vector3 GetInputPos() {
            return _inputField.transform.position;
        }
        
        public static void SetInputText(string input) {
            _inputField.text = input;
        }

        public static Vector3 GetExchangeBtnPos() {
            return _exchangeBtn.transform.position;
        }

        public static Vector3 GetFbBtnPos() {
            return _fbBtn.transform.position;
        }
    }
}
