/*
 * Collects a phone number and verification code in a popup and sends them to ProfileInfo to bind
 * the phone. Value-changed handlers on the two input fields validate the text and mirror it into
 * _phoneNumStr and _verifyCodeStr, which the button handlers read. Requesting a code disables its
 * button and starts a 60-second countdown coroutine. StopVerifyCodeDownCount stops that coroutine
 * and restores the button; it runs when the count ends, before a new count starts and on Close.
 * Confirm sends both values and closes the popup from the success callback.
 */
using System.Collections;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;
using Modules_Lobby;

namespace Modules_Lobby
{
    //绑定手机号弹窗
    public class UIProfileBindPhone : UISingletonWindow<UIProfileBindPhone>
    {
        public override string Bundle
        {
            get { return "Modules_Lobby/ProfileModule/ProfilePrefab/UIProfileBindPhone"; }
        }

        public override WinType WinType
        {
            get { return WinType.Popup; }
        }

        private Button _colseBtn;
        /// <summary>
        /// Mirrors of the input texts. The value-changed handlers keep them in step, and the
        /// get-code and confirm actions read them.
        /// </summary>
        private string _phoneNumStr = "";
        private string _verifyCodeStr = "";
        private InputField _phoneNumEdit;
        private InputField _verifyCodeEdit;
        private Button _getVerifyCodeBtn;
        private Button _confirmBtn;
        /// <summary>
        /// Handle of the running countdown, or null when none runs; StopVerifyCodeDownCount uses it
        /// to stop the coroutine.
        /// </summary>
        private Coroutine _verifyCodeDownCountHandle = null;
        private List<string> _profileLabelList = new List<string>();

        protected override void OnStart()
        {
            base.OnStart();

            _colseBtn = transform.Find("close_btn").GetComponent<Button>();
            
            var content = this.transform.Find("content");
            //bind ui
            _phoneNumEdit = content.Find("phone_num_node/phone_num_edit").GetComponent<InputField>();
            _verifyCodeEdit = content.Find("verify_code_node/verify_code_edit").GetComponent<InputField>();
            _getVerifyCodeBtn = content.Find("verify_code_node/get_verify_code_btn")
                .GetComponent<Button>();
            _confirmBtn = content.Find("CommonBtn").GetComponent<Button>();

            //event
            _colseBtn.onClick.AddListener(Close);
            // onValueChanged fires on every edit, so both handlers run on each keystroke rather
            // than once when editing ends.
            _phoneNumEdit.onValueChanged.AddListener(OnPhoneNumEditEnd);
            _verifyCodeEdit.onValueChanged.AddListener(OnVerifyCodeEditEnd);
            _confirmBtn.onClick.AddListener(OnConfirmClick);
            _getVerifyCodeBtn.onClick.AddListener(OnGetVerifyCodeClick);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // The window instance is reused, so the fields and their mirrors are reset on each
            // show.
            _phoneNumEdit.text = "";
            _phoneNumStr = "";
            _verifyCodeEdit.text = "";
            _verifyCodeStr = "";
        }

        private void OnPhoneNumEditEnd(string agr)
        {
            CDebug.Log(DebugType.Normal, "[UIProfileInfoEdit OnPhoneNumEditEnd] agr = {0} agr.IndexOf('0') = {1}", agr,agr.IndexOf('0'));
            if (string.IsNullOrEmpty(agr))
            {
                _phoneNumEdit.text = "";
                _phoneNumStr = "";
            }
            else
            {
                // A number must start with '0', so "08" is kept while "8" clears the field and
                // shows a tip. Setting text to "" re-enters this handler with an empty string,
                // which takes the first branch.
                if (agr.IndexOf('0') != 0)
                {
                    _phoneNumEdit.text = "";
                    _phoneNumStr = "";
                    UITopTip.Show(Language.GetText("Profile.enterCorrectPhoneNumber"));
                }
                else
                {
                    _phoneNumEdit.text = agr;
                    _phoneNumStr = agr;
                }
            }
        }

        private void OnVerifyCodeEditEnd(string agr)
        {
            if (string.IsNullOrEmpty(agr))
            {
                _verifyCodeEdit.text = "";
                _verifyCodeStr = "";
            }
            else
            {
                _verifyCodeEdit.text = agr;
                _verifyCodeStr = agr;
            }
        }

        private void OnGetVerifyCodeClick()
        {
            if (string.IsNullOrEmpty(_phoneNumStr))
            {
                UITopTip.Show(Language.GetText("Profile.inputPhoneNum"));
            }
            else
            {
                // Stops any earlier countdown first, so only one coroutine runs and
                // _verifyCodeDownCountHandle points at it.
                StopVerifyCodeDownCount();

                _getVerifyCodeBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Disabled;
                _getVerifyCodeBtn.GetComponent<NormalButton>().SetButtonDisabled();
                ProfileInfo.Instance.RequestVerifyCode(_phoneNumStr);
                _verifyCodeDownCountHandle = CoroutineProxy.Start(VerifyCodeDownCount());
            }
        }

        /// <summary>
        /// Trace: the label shows "60s" at once, then counts 59s down to 0s, one second apart. One
        /// second after "0s" the count reaches -1 and StopVerifyCodeDownCount restores the button,
        /// about 61 seconds in all.
        /// </summary>
        IEnumerator VerifyCodeDownCount()
        {
            var downCount = 60;
            _getVerifyCodeBtn.GetComponent<NormalButton>().SetButtonLabel(downCount+"s");
            while (downCount >= 0)
            {
                yield return new WaitForSeconds(1f);
                downCount--;

                if (downCount < 0)
                {
                    // Called from inside the coroutine itself. It stops this coroutine through its
                    // handle, and the yield break ends it in any case.
                    StopVerifyCodeDownCount();
                    yield break;
                }

                _getVerifyCodeBtn.GetComponent<NormalButton>().SetButtonLabel(downCount+"s");
            }
        }

        private void StopVerifyCodeDownCount()
        {
            if (_verifyCodeDownCountHandle != null)
            {
                CoroutineProxy.Stop(_verifyCodeDownCountHandle);
                _verifyCodeDownCountHandle = null;
            }

            // The button is restored even when no countdown was running, for example on Close.
            _getVerifyCodeBtn.GetComponent<NormalButton>().SetButtonEnabled();
            _getVerifyCodeBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Active3;
            _getVerifyCodeBtn.GetComponent<NormalButton>().SetButtonLabel(Language.GetText("Profile.verifyCode"));
        }

        private void OnConfirmClick()
        {
            ChackNotInputInfo();
            ProfileInfoEditData requestData = new ProfileInfoEditData();
            
            requestData.phone = _phoneNumStr;

            // On success a tip is shown and the popup closes; no failure callback is passed.
            ProfileInfo.Instance.RequestBindPhone(_phoneNumStr, _verifyCodeStr, () =>
            {
                UITopTip.Show(Language.GetText("Donate.SettingChangeSuccess"));
                Close();
            });

        }

        private void ChackNotInputInfo()
        {
            if (!string.IsNullOrEmpty(_phoneNumStr))
            {
                if (string.IsNullOrEmpty(_verifyCodeStr))
                {
                    UITopTip.Show(Language.GetText("Profile.inputVerifyNum"));
                }
            }
        }

        /// <summary>
        /// Stopping the countdown after base.Close re-enables the button, so the next open starts
        /// with it active.
        /// </summary>
        public override void Close()
        {
            base.Close();

            StopVerifyCodeDownCount();
        }

    }
}
