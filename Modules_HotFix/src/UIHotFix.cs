/*
 * Defines the hot-fix step, error, status and module-status enums, and the global hot-fix window.
 * The window shows a status line, a download progress bar and one reusable confirm/cancel dialog.
 * Callers drive it through SetHotfixStep and SetProgress, and open the dialog with
 * ShowHotfixError, ShowHotfixDialog, ShowRestartDialog or GotoStore. Each of these rewrites the
 * dialog text, button visibility and stored actions before showing it. A button press plays the
 * closing animation and then runs the stored action, and the clear button deletes local hot-fix
 * files and restarts the hot-fix.
 */
using System;
using System.Collections;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using DummyWorld;
using DummyWorld.UI;

using UnityEngine.Events;
using Modules_HotFix;

namespace Modules_HotFix
{
    /// <summary>
    /// Stages that SetHotfixStep maps to status texts; only DownloadFile also reveals the progress
    /// bar.
    /// </summary>
    public enum HotFixStep
    {
        GetMD5,
        CheckFile,
        DownloadFile,
        End
    }

    /// <summary>
    /// Error kinds for ShowHotfixError. NetError gets one dialog, MD5CheckFalied and
    /// VersionTooHight share a second, and all other kinds get a third.
    /// </summary>
    public enum HotFixError
    {
        None,
        NetError,                  // 网络错误
        RequestFalied,             // 请求异常
        RequestMD5Falied,          // 请求ABMD5异常
        DownloadFalied,            // 文件下载异常
        MD5CheckFalied,            // md5校验异常
        MD5ReadFalied,             // md5文件读取错误
        VersionTooHight            // 线上资源版本号比本地高
    }
    public enum HotFixStatus
    {
        Request,            // 首次请求
        ForceCheck,         // 强检
        MD5Download,
        ModuleCheck,        // 分包查询
        VersionCheck,
        ModuleMD5Download,
        Download,    
        SilenceDownload,    // 静默热更
        Compare,
        Success,            // 热更成功    修复完成
        Noneed,             // 不需要热更   修复无损
        ReStart,            // 线上更新了新版本
        ForceStore,         // 强制要求前往商店下载新的版本
        Error,              // 出错
    }
    public enum HotFixModuleStatus
    {
        Normal,    //  不需要热更新分包状态
        Download,
        Forbid,
        None
    }

    public class UIHotFix : UISingletonWindow<UIHotFix>
    {
        /// <summary>
        /// Hidden by InitUI and shown only once SetHotfixStep reaches DownloadFile.
        /// </summary>
        UnityEngine.UI.Slider _progressSlider  = null;
        Text _contentText = null;

        // dialog
        GameObject _dialogMask = null;
        GameObject _dialogContent = null;
        DummyWorld.RichText _dialogText = null;
        Button _closeBtn = null;

        Button _okBtn = null;
        Text _okBtnText = null;

        Button _cancelBtn = null;
        Text _cancelBtnText = null;

        /// <summary>
        /// These actions run after the dialog's closing animation. Each method that opens the
        /// dialog reassigns _comfirmAction, and both the close button and the cancel button run
        /// _cancelAction.
        /// </summary>
        Action _comfirmAction = null;
        Action _cancelAction = null;


        Button _clearHotFixBtn = null;

        public override string Bundle { get { return "Modules_hotfix/HotFixUI/UIHotFix"; } }
        public override WinType WinType { get { return WinType.Global; } }

        /// <summary>
        /// BindUI must run before InitUI, because InitUI hooks listeners onto the fields BindUI
        /// fills.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            BindUI();
            InitUI();
            isPlayCloseAudio = false;
        }

        void BindUI()
        {
            // Paths are relative to the window root. A missing child makes Find return null, and
            // the following GetComponent call then throws.
            _progressSlider = transform.Find("Slider").GetComponent<UnityEngine.UI.Slider>();
            _contentText = transform.Find("Text").GetComponent<Text>();

            _clearHotFixBtn = transform.Find("clearHotFixBtn").GetComponent<Button>();

            _dialogMask = transform.Find("dialogMask").gameObject;
            _dialogContent = transform.Find("content").gameObject;
            _dialogText = _dialogContent.transform.Find("dialogText").GetComponent<DummyWorld.RichText>();

            _closeBtn = _dialogContent.transform.Find("closeBtn").GetComponent<Button>();

            _okBtn = _dialogContent.transform.Find("btns/confirmBtn").GetComponent<Button>();
            _okBtnText = _dialogContent.transform.Find("btns/confirmBtn/Text").GetComponent<Text>();

            _cancelBtn = _dialogContent.transform.Find("btns/cancelBtn").GetComponent<Button>();
            _cancelBtnText = _dialogContent.transform.Find("btns/cancelBtn/Text").GetComponent<Text>();

        }

        void InitUI()
        {
            _progressSlider.gameObject.SetActive(false);
            _contentText.gameObject.SetActive(false);

            _closeBtn.onClick.AddListener(OnCloseDialog);
            _okBtn.onClick.AddListener(OnDialogComfirm);
            _cancelBtn.onClick.AddListener(OnDialogCancel);
            _clearHotFixBtn.onClick.AddListener(OnClearHotFixClick);
        }

        private void OnCloseDialog()
        {
            DummyWorld.CoroutineProxy.Start(DialogClose(_cancelAction));
        }

        void OnDialogComfirm()
        {
            DummyWorld.CoroutineProxy.Start(DialogClose(_comfirmAction));
        }

        void OnDialogCancel()
        {
            DummyWorld.CoroutineProxy.Start(DialogClose(_cancelAction));
        }

        // 弹框弹出动画
        private void DialogShow()
        {
            // The dialog starts at 60% size and grows to full size over 0.2 s, the reverse of
            // DialogClose.
            _dialogContent.transform.localScale = Vector3.one * 0.6f;
            _dialogContent.transform.DOScale(Vector3.one, 0.2f);
            _dialogContent.SetActive(true);
            _dialogMask.SetActive(true);
        }

        private void ResetButtonsTextNormal()
        {
            _okBtnText.text = Language.GetText("Common.confirm");
            _cancelBtnText.text = Language.GetText("Common.cancel");
        }
            
        private void ResetButtonsTextFix()
        {
            _okBtnText.text = Language.GetText("Common.confirm");
            _cancelBtnText.text = Language.GetText("Common.cancel");
        }
        private void ResetButtonsTextToStore()
        {
            _okBtnText.text = Language.GetText("HotFix.GotoStore");
            _cancelBtnText.text = Language.GetText("Common.cancel");
        }

        // 弹框和mask关闭动画
        private IEnumerator DialogClose(Action act)
        {
            // Waits for the shrink tween to finish and hides the content and mask, and only then
            // invokes act. That way an action that reopens the dialog is not hidden again by this
            // close.
            var t = _dialogContent.transform.DOScale(Vector3.one * 0.6f, 0.2f);
            yield return t.WaitForCompletion();
            _dialogContent.SetActive(false);
            _dialogMask.SetActive(false);
            act?.Invoke();
        }


        public void SetHotfixStep(HotFixStep step)
        {
            switch (step)
            {
                case HotFixStep.GetMD5:
                    _contentText.gameObject.SetActive(true);
                    _contentText.SetText(Language.GetText("HotFix.md5fileRequest"));
                    break;
                case HotFixStep.CheckFile:
                    _contentText.gameObject.SetActive(true);
                    _contentText.text = Language.GetText("HotFix.md5fileCheck");
                    break;
                // Only this step shows the progress bar; later steps leave it as it is.
                case HotFixStep.DownloadFile:
                    _contentText.gameObject.SetActive(true);
                    _contentText.text = Language.GetText("HotFix.startDownload");
                    _progressSlider.gameObject.SetActive(true);
                    break;
                case HotFixStep.End:
                    _contentText.gameObject.SetActive(true);
                    _contentText.text = Language.GetText("HotFix.luanchLobby");
                    break;
            }
        }

        public void SetProgress(float progress, float total)
        {
            // Both values are read as kilobytes. Progress 512 and total 2048 give a slider value
            // of 0.25, with "512.00KB" and "2.00MB" inserted into the localized downloadingTxt
            // pattern.
            float p = progress / total;
            _progressSlider.value = p;
            string pc = progress >= 1024 ? ((float)progress / 1024f).ToString("0.00") + "MB" : progress.ToString("0.00") + "KB";
            string tc = total >= 1024 ? ((float)total / 1024f).ToString("0.00") + "MB" : total.ToString("0.00") + "KB";
            string content = string.Format(Language.GetText("HotFix.downloadingTxt"), pc, tc);
            _contentText.SetText(content);
        }

        public void ShowHotfixError(HotFixError err, string content, Action<bool> retry)
        {
            string dialogText = "";
            // Cancel starts hidden and both actions are cleared, so actions from a previous dialog
            // do not carry over; only the MD5/version branch shows cancel again.
            _cancelBtn.gameObject.SetActive(false);
            ResetButtonsTextNormal();
            _comfirmAction = null;
            _cancelAction = null;
            if (err == HotFixError.NetError)
            {
                // Network errors offer only confirm, which calls retry(false).
                dialogText = Language.GetText("Common.chackNetWork");
                _comfirmAction = () => {
                    retry(false);
                };
            }
            else if (err == HotFixError.MD5CheckFalied || err == HotFixError.VersionTooHight)
            {
                // A hash mismatch or a newer remote version appends the detail from content and
                // passes true to retry. Cancel quits the application.
                dialogText = Language.GetText("Common.requestFail") + "\n" + Language.GetText("HotFix.cleanCacheTips") + "\n" + content;
                _cancelBtn.gameObject.SetActive(true);
                _comfirmAction = () => {
                    retry(true);
                };
                _cancelAction = () => {
                    Application.Quit();
                };
            }
            else
            {
                dialogText = Language.GetText("HotFix.RequestFail");
                _comfirmAction = () => {
                    retry(false);
                };
                // Cancel stays hidden in this branch, so this quit action is reachable only
                // through the close button.
                _cancelAction = () => {
                    Application.Quit();
                };
            }
            _dialogText.text = dialogText;
            DialogShow();
        }
        public void ShowHotfixDialog(float size, Action confirm)
        {
            // Asks before downloading. Size is in kilobytes as in SetProgress, so 1536 shows as
            // 1.50MB. With cancel and close hidden, the dialog offers only confirm.
            ResetButtonsTextFix();
            _cancelBtn.gameObject.SetActive(false);
            _closeBtn.gameObject.SetActive(false);
            _comfirmAction = confirm;
            string sc = size >= 1024 ? ((float)size / 1024f).ToString("0.00") + "MB" : size.ToString("0.00") + "KB";
            _dialogText.text = string.Format(Language.GetText("HotFix.fixTips"), sc);
            DialogShow();
        }
        public void ShowRestartDialog()
        {
            _cancelBtn.gameObject.SetActive(false);
            _closeBtn.gameObject.SetActive(false);
            ResetButtonsTextNormal();
            _comfirmAction = () => {
                Debug.Log("[UIHotFix ShowRestartDialog] application restart");
                // On Android the app is restarted through AndroidNative; every other platform just
                // quits.
                if (Application.platform == RuntimePlatform.Android)
                {
                AndroidNative.RestartAPP();
                }
                else
                {
                    Application.Quit();
                }
            };
            _dialogText.text = Language.GetText("HotFix.RestartTips");
            DialogShow();
        }

        public void GotoStore(string link, Action cancelAcion = null)
        {
            // The cancel button is shown only when a cancel action is given; without one, the
            // dialog offers only going to the store.
            if (cancelAcion != null)
            {
                _cancelBtn.gameObject.SetActive(true);
            }
            else
            {
                _cancelBtn.gameObject.SetActive(false);
            }
            ResetButtonsTextToStore();
            _closeBtn.gameObject.SetActive(false);
            // Opens the store link and then quits the application.
            _comfirmAction = () => {
                Application.OpenURL(link);
                Application.Quit();
            };
            _cancelAction = cancelAcion;
            _dialogText.text = Language.GetText("Setting.notTheLatestVersion");
            DialogShow();
        }

        private void OnClearHotFixClick()
        {
            _cancelBtn.gameObject.SetActive(true);
            _closeBtn.gameObject.SetActive(true);

            _okBtnText.text = Language.GetText("HotFix.autoRepair");
            _cancelBtnText.text = Language.GetText("Common.cancel");
            // Deletes the local hot-fix files first, then asks the manager to run the hot-fix
            // again, so the new run starts after the deletion.
            _comfirmAction = () => {
                Debug.Log("[UIHotFix OnClearHotFixClick] clear hotfix data");
                FileUtil.DeleteAllHotfixFiles();
                Main.HotFixMgr.ReTryHotFix();
            };
            // Cancel and close only dismiss the dialog.
            _cancelAction = null;
            _dialogText.text = Language.GetText("HotFix.autoRepairTip");
            DialogShow();
        }

    }

}
