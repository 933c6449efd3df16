/*
 * Runs the asset-bundle hotfix flow and on-demand game-module downloads. A shared HotFixEnv
 * singleton holds the versions, MD5 manifests and links. StartHotFix waits for the local MD5 data,
 * then CheckHotFixStatus walks a status machine from Request through the force-store, manifest,
 * module and version checks to Compare and Download. Each step sets the next status before it
 * runs, so OnHotFixFail, which the constructor registers with HotFixEnv, can overwrite it with
 * Error. Downloaded files go to a temp folder keyed by version and are MD5-checked when copied
 * into the hotfix path. OnHotiFixFinished then retries, restarts, opens the store or calls
 * Main.Instance.OnClose, while DownloadGameModule feeds a queue that one coroutine serves and
 * PlayerPrefs keys tie JSON reports to a version pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using LitJson;
using ThinkingAnalytics;
using System;

namespace Modules_HotFix
{
    public class HotFixManager
    {
        /// <summary>
        /// Current step of the machine. Request is where a fresh run begins, and ReTryHotFix and
        /// CheckCurrentWhetherHotFix set the status back to it.
        /// </summary>
        private HotFixStatus _status = HotFixStatus.Request;
        private HotFixError _error = HotFixError.None;

        /// <summary>
        /// Detail of the last failure, such as a message or a file path. Status uploads send it as
        /// downloadFailFileName, and the per-kind report filter stores it.
        /// </summary>
        private string _errorContent = null;

        /// <summary>
        /// Automatic restarts left after an Error. OnHotiFixFinished uses one per failure, so a new
        /// manager restarts six times before it shows the error dialog. Nothing in this class
        /// refills the count, so after ReTryHotFix any later failure goes straight to the dialog.
        /// </summary>
        private int _reloadTime = 6;

        /// <summary>
        /// Total time reported by the downloader's finish callback. It feeds totalDownloadTime and
        /// averageTime in status uploads.
        /// </summary>
        private double _totalDownloadTime = 0;

        /// <summary>
        /// Sum of ABMD5Base.Size over the files to fetch. It is also saved in PlayerPrefs, so a
        /// report sent after a restart still has the size.
        /// </summary>
        private float _totalDownloadSize = 0;

        /// <summary>
        /// File count sent in status uploads. On a resumed download it is replaced by the count
        /// saved when the start event was first reported.
        /// </summary>
        private long _totalDownloadCount = 0;
        /// <summary>
        /// PlayerPrefs key prefixes. The first, joined with the local and origin versions, marks
        /// that the start event was sent and holds its file count. The second, joined with a
        /// version, records a finished download so success is reported once. The third, joined with
        /// both versions, holds the total size.
        /// </summary>
        private const string StartDownloadVersion = "StartDownloadVersion_";
        private const string DownloadSucceVersion = "DownloadSucceVersion_";
        private const string DownloadSizeVersion = "DownloadSizeVersion";

        private Coroutine _hotFixDownloadTimewaitHandle;

        /// <summary>
        /// Files whose MD5 differs between the origin and local manifests and that are not yet in
        /// the temp folder. Compare fills it and DownloadDifferentFiles consumes it.
        /// </summary>
        private List<ABMD5Base> _downLoadFileList = new List<ABMD5Base>();

        /// <summary>
        /// Maps the temp path of each downloaded or already-verified file to its relative path. The
        /// relative path is where the file is copied under the hotfix folder and the key it is
        /// checked by in the origin manifest.
        /// </summary>
        private Dictionary<string, string> _loadedFileList = new Dictionary<string, string>();

        public int LoadFileCount { set; get; } = 0;

        /// <summary>
        /// Set by CheckCurrentWhetherHotFix for a background pre-download. It skips the size
        /// dialog, turns ReStart into Success without the restart dialog and keeps Main open.
        /// Nothing in this class sets it back to false.
        /// </summary>
        private bool _advanceDownloadHotFix = false;

        /// <summary>
        /// Holds the first reported message for network errors, with the two fields below doing the
        /// same for request failures and for MD5-request or download failures.
        /// CheckHotFixErrorUpload reports a kind only while its field is empty.
        /// </summary>
        private string _netErrorMeg  = "";

        private string _requestFaliedMeg = "";

        private string _downloadFaliedMeg = "";
        public HotFixManager()
        {
            // Passing OnHotFixFail here means a failure inside any HotFixEnv request switches this
            // manager to Error, and CheckHotFixStatus ends the run on its next pass.
            Singleton<HotFixEnv>.Instance.Initial(OnHotFixFail);
        }

        public void OnStart()
        {
            UnityEngine.Debug.Log("[HotFixManager OnStart]");
            DummyWorld.CoroutineProxy.Start(StartHotFix(true));
        }

        /// <summary>
        /// Resumes only once the window reports IsOpened, so later calls such as SetHotfixStep or
        /// ShowHotfixError act on an open view.
        /// </summary>
        private IEnumerator OpenHotfixView()            
        {
            UISingletonWindow<UIHotFix>.Instance.Open();
            yield return new WaitUntil(() => UISingletonWindow<UIHotFix>.Instance.IsOpened);
        }

        /// <summary>
        /// Entry point for each run, including every automatic retry. CheckCurrentWhetherHotFix
        /// passes false to run without opening the window.
        /// </summary>
        public IEnumerator StartHotFix(bool isShowHotFixView = true)
        {
            // Compare, the version checks and the finish step all read the local manifests, so
            // nothing may proceed before they are loaded.
            yield return new WaitUntil(() => Singleton<HotFixEnv>.Instance.LocalMD5Loaded());

            // With hotfix disabled the finish step runs with the status as it stands, Request on a
            // first run. That status has no case in OnHotiFixFinished, so it falls through to
            // recording the local version and closing Main.
            if (!DummyWorld.ModuleSettings.Instance.HotFixEnable)
            {
                yield return OnHotiFixFinished();
                yield break;
            }

            if (isShowHotFixView)
            {
                yield return OpenHotfixView();
            }

            // Having no network counts as a failure. OnHotFixFail records and reports it, then
            // OnHotiFixFinished spends one of the _reloadTime retries and starts over.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _status = HotFixStatus.Error;
                _error = HotFixError.NetError;
                OnHotFixFail(_error, "not network");
                yield return OnHotiFixFinished();
                yield break;
            }
            else
            {
                // A stale error code is cleared only when the status is not Error, so an error
                // that is still in force reaches the finish step intact.
                if (_status != HotFixStatus.Error)
                    _error = HotFixError.None;
            }

            yield return CheckHotFixStatus();
        }

        /// <summary>
        /// Recursive step loop. Each case sets the status for the following step, waits for the
        /// work, then calls itself. A failure callback during the work replaces that status with
        /// Error, and the five statuses tested here end the run in OnHotiFixFinished. The depth is
        /// bounded by the number of steps.
        /// </summary>
        private IEnumerator CheckHotFixStatus()
        {
            UnityEngine.Debug.Log("[HotFixManager CheckHotFixStatus] on status =  " + _status);
            if (_status != HotFixStatus.Noneed
                && _status != HotFixStatus.Success
                && _status != HotFixStatus.Error
                && _status != HotFixStatus.ReStart
                && _status != HotFixStatus.ForceStore)
            {
                switch (_status)
                {
                    case HotFixStatus.Request:
                        UISingletonWindow<UIHotFix>.Instance.SetHotfixStep(HotFixStep.GetMD5);
                        // Set before the request, so the next pass runs the force-store check
                        // unless the request failed and OnHotFixFail set Error.
                        _status = HotFixStatus.ForceCheck;
                        yield return Singleton<HotFixEnv>.Instance.RequestHotFixInfo();
                        yield return CheckHotFixStatus();
                        break;
                    case HotFixStatus.ForceCheck:
                        // The status that ForceStoreCheck returns becomes the next step directly,
                        // so HotFixEnv decides which case runs next or whether the run ends, for
                        // instance as ForceStore.
                        yield return _status = Singleton<HotFixEnv>.Instance.ForceStoreCheck();
                        yield return CheckHotFixStatus();
                        break;
                    case HotFixStatus.MD5Download:
                        _status = HotFixStatus.ModuleCheck;
                        yield return Singleton<HotFixEnv>.Instance.DownloadOriginABMD5();
                        yield return CheckHotFixStatus();
                        break;
                    case HotFixStatus.ModuleCheck:
                        _status = HotFixStatus.VersionCheck;
                        yield return Singleton<HotFixEnv>.Instance.ModuleCheck();
                        yield return CheckHotFixStatus();
                        break;
                    case HotFixStatus.VersionCheck:
                        // When VersionCheck passes, nothing more is fetched and the run ends as
                        // Noneed. Otherwise the module manifests are downloaded and compared.
                        if (Singleton<HotFixEnv>.Instance.VersionCheck())
                        {
                            _status = HotFixStatus.Noneed;
                        }
                        else
                        {
                            _status = HotFixStatus.ModuleMD5Download;
                        }
                        yield return CheckHotFixStatus();
                        break;
                    case HotFixStatus.ModuleMD5Download:
                        _status = HotFixStatus.Compare;
                        yield return Singleton<HotFixEnv>.Instance.ModuleMD5Download();
                        yield return CheckHotFixStatus();
                        break;
                    case HotFixStatus.Compare:
                        // The status moves to Download before Compare runs. Compare may change it
                        // to ReStart or Success when every changed file already sits verified in
                        // the temp folder, which skips the download.
                        _status = HotFixStatus.Download;
                        yield return Compare();
                        yield return CheckHotFixStatus();
                        break;
                    case HotFixStatus.Download:
                        // In the foreground path the player waits for the download and copy, then
                        // the local manifests are reloaded. In the silent path only the store tip
                        // can appear, since size 0 is passed and the dialog is skipped. The
                        // download then runs in a background coroutine, and the next pass sees
                        // SilenceDownload, which is not terminal, so the default case finishes at
                        // once.
                        if (!Singleton<HotFixEnv>.Instance.IsSilenceDownload())
                        {
                            yield return HotFixDownload(false);
                            yield return Singleton<HotFixEnv>.Instance.ReloadAllLocalMD5();
                        }
                        else
                        {
                            yield return ShowHotFixTips(0);
                            HotFixDownloadSilence();
                        }
                        yield return CheckHotFixStatus();
                        break;
                    // Reached by statuses that have no case here, such as SilenceDownload after a
                    // silent download has started.
                    default:
                        yield return OnHotiFixFinished();
                        break;
                }
            }
            else
            {
                yield return OnHotiFixFinished();
            }
        }

        /// <summary>
        /// Builds _downLoadFileList from the main manifest diff plus the diff of each usable
        /// module. It then drops files already downloaded for this origin version and records those
        /// in _loadedFileList.
        /// </summary>
        private IEnumerator Compare()
        {
            _downLoadFileList.Clear();
            _loadedFileList.Clear();
            List<ABMD5Base> diffList = HotFixUtils.GetDiffMD5File(Singleton<HotFixEnv>.Instance.originAbmd5, Singleton<HotFixEnv>.Instance.localAbmd5);
            // Both lists were just cleared, so this leaves _downLoadFileList holding the main
            // diff.
            _downLoadFileList = _downLoadFileList.Concat(diffList).ToList();

            List<ABMD5Module> moduleABMD5List = Singleton<HotFixEnv>.Instance.originAbmd5.ModuleABMD5List;
            Dictionary<string, ABMD5> originModuleABMD5Dict = Singleton<HotFixEnv>.Instance.originModuleABMD5Dict;
            Dictionary<string, ABMD5> localModuleABMD5Dict = Singleton<HotFixEnv>.Instance.localModuleABMD5Dict;

            for (int i = 0; i < moduleABMD5List.Count; i++)
            {
                ABMD5Module module = moduleABMD5List[i];
                // Only modules that exist locally and are not forbidden are compared. A module
                // also needs both an origin and a local manifest, otherwise it adds nothing to the
                // list.
                if (module.Exist && !module.Forbid)
                {
                    ABMD5 originModuleABMD5 = null;
                    ABMD5 localModuleABMD5 = null;
                    if (originModuleABMD5Dict.ContainsKey(module.ModuleName))
                    {
                        originModuleABMD5 = originModuleABMD5Dict[module.ModuleName];
                    }

                    if (localModuleABMD5Dict.ContainsKey(module.ModuleName))
                    {
                        localModuleABMD5 = localModuleABMD5Dict[module.ModuleName];
                    }

                    if (originModuleABMD5 != null && localModuleABMD5 != null)
                    {
                        List<ABMD5Base> moduleDiffList = HotFixUtils.GetDiffMD5File(originModuleABMD5, localModuleABMD5);
                        _downLoadFileList = _downLoadFileList.Concat(moduleDiffList).ToList();
                        CDebug.Log(DebugType.UI, "[HotFixManager Compare] Comprate module {0}, diff count {1}", module.ModuleName, moduleDiffList.Count);
                    }

                    originModuleABMD5 = null;
                    localModuleABMD5 = null;
                }
            }

            // 维护已经成功下载的文件， 防止已经下载的文件重复下载
            bool hasAlreadyDownloadedFile = false;
            // A file found at temp store/origin version/relative path, with backslashes turned
            // into slashes, whose MD5 equals the origin entry counts as already downloaded. Such a
            // file can be left by an interrupted or silent download. Dictionary.Add throws on a
            // duplicate temp path, so one relative path appearing in two diff lists would throw
            // here.
            List<ABMD5Base> missFieList = new List<ABMD5Base>();
            for (int i = 0; i < _downLoadFileList.Count; i++)
            {
                ABMD5Base ab = _downLoadFileList[i];
                string tmpPath = DummyWorld.FileUtil.GetHotFixTmpStorePath() + "/" + Singleton<HotFixEnv>.Instance.GetOriginVersion() + "/" + ab.RelativePath;
                tmpPath = tmpPath.Replace("\\", "/");
                if (File.Exists(tmpPath))
                {
                    string fileMD5 = MD5Manager.BuildFileMd5(tmpPath);
                    if (fileMD5 == ab.MD5)
                    {
                        hasAlreadyDownloadedFile = true;
                        _loadedFileList.Add(tmpPath, ab.RelativePath);
                        continue;
                    }
                }
                missFieList.Add(ab);
            }

            _downLoadFileList = missFieList;
            // When files were found and none are missing, they are installed at once. When the
            // diff itself was empty, nothing happens here, and the Download step later ends as
            // Noneed because its list is empty.
            if (hasAlreadyDownloadedFile && missFieList.Count == 0)
            {
                CDebug.Log(DebugType.UI, "[HotfixManager Compare] Download files all exist, will copy to hotfix path!");
                yield return CopyLoadedFile();
                yield break;
            }
        }

        /// <summary>
        /// Installs a fully downloaded version from the temp folder in one go. It sets ReStart when
        /// hotfix code or UI bundles changed and Success otherwise.
        /// </summary>
        private IEnumerator CopyLoadedFile()
        {
            CDebug.Log(DebugType.UI, "[HotfixManager CopyLoadedFile] Start copy loaded files");
            bool hasHotfixModuleUpdate = false;

            // 拷贝abmd5文件
            string downloadAbmd5Folder = DummyWorld.FileUtil.GetHotFixTmpStorePath() + "/" + Singleton<HotFixEnv>.Instance.GetOriginVersion();
            // The main ABMD5 is placed into the temp folder when it is missing there, so the
            // folder copy below installs the new manifest together with the bundles.
            downloadAbmd5Folder = Path.Combine(downloadAbmd5Folder, "AssetBundles", DummyWorld.Utils.GetPlatformFolder());
            string abmd5FilePath = downloadAbmd5Folder + "/ABMD5.bytes";
            abmd5FilePath = abmd5FilePath.Replace("\\", "/");
            string abmd5DownloadPath = Singleton<HotFixEnv>.Instance.GetABMD5DownloadPath();
            if (!File.Exists(abmd5FilePath) && abmd5DownloadPath != null)
                File.Copy(abmd5DownloadPath, abmd5FilePath);

            string tmpFolder = DummyWorld.FileUtil.GetHotFixTmpStorePath() + "/" + Singleton<HotFixEnv>.Instance.GetOriginVersion() + "/AssetBundles";
            tmpFolder = tmpFolder.Replace("\\", "/");
            string hotfixFolder = DummyWorld.FileUtil.GetHotFixPath();
            hotfixFolder = hotfixFolder.Replace("\\", "/");
            // The whole temp AssetBundles folder is copied over the hotfix path. If that folder
            // contains modules_hotfix_dll or hotfixui, the new content needs a restart rather than
            // a reload.
            DummyWorld.FileUtil.CopyFolder(tmpFolder, hotfixFolder);
            if (DummyWorld.FileUtil.FolderContained(tmpFolder, "modules_hotfix_dll") || DummyWorld.FileUtil.FolderContained(tmpFolder, "hotfixui"))
            {
                hasHotfixModuleUpdate = true;
            }
            // Once the temp folder is deleted, a later Compare finds no temp copies and will not
            // install this version again.
            DummyWorld.FileUtil.DeleteDir(tmpFolder);

            if (hasHotfixModuleUpdate)
            {
                _status = HotFixStatus.ReStart;
            }
            else
            {
                // The local manifests are reread before Success, so the local version reported
                // afterwards is the installed one.
                yield return Singleton<HotFixEnv>.Instance.ReadLocalMD5();
                _status = HotFixStatus.Success;
            }
        }

        /// <summary>
        /// The status is set before the coroutine starts. The downloader's finish callback later
        /// turns SilenceDownload into Success, and CheckHotFixStatus sees SilenceDownload straight
        /// away.
        /// </summary>
        private void HotFixDownloadSilence()
        {
            _status = HotFixStatus.SilenceDownload;
            DummyWorld.CoroutineProxy.StartWithoutStop(HotFixDownload(true));
        }

        /// <summary>
        /// Files are copied only when the download did not end in Error. After a failure the
        /// fetched files stay in the temp folder, and Compare on the retry counts them as
        /// downloaded.
        /// </summary>
        private IEnumerator HotFixDownload(bool isSilenceDownload)
        {
            yield return DownloadDifferentFiles(isSilenceDownload);

            if (_status != HotFixStatus.Error)
                CopyDownloadFiles();
        }

        private IEnumerator DownloadDifferentFiles(bool isSilenceDownload)
        {
            CDebug.Log(DebugType.UI, "[HotFixManager DownloadDifferentFiles] _downLoadFileList.count = {0} isSilenceDownload = {1}", _downLoadFileList.Count, isSilenceDownload);
            // An empty list means nothing changed, so the run ends as Noneed without any start
            // report or downloader.
            if (_downLoadFileList.Count <= 0)
            {
                _status = HotFixStatus.Noneed;
                yield break;
            }
            _totalDownloadCount = _downLoadFileList.Count;
            // The key joins the prefix with the local and origin versions; local A and origin B
            // give StartDownloadVersion_A-B. A stored count above zero means the start was already
            // reported for this pair.
            string key = StartDownloadVersion + Singleton<HotFixEnv>.Instance.GetLocalVersion() + "-" + Singleton<HotFixEnv>.Instance.GetOriginVersion();
            int isUpload = PlayerPrefs.GetInt(key);
            CDebug.Log(DebugType.UI, "[HotFixManager DownloadDifferentFiles] key = {0} isUpload = {1}", key, isUpload);
            if (isUpload <= 0)
            {
                // 播端下载启动统计
                PlayerPrefs.SetInt(key, _downLoadFileList.Count);
                // First attempt for this version pair: the file count is saved and the start event
                // is sent. Later retries skip this and reuse the saved count.
                _totalDownloadTime = 0;
                HotFixStartDownLoadUpload();
            }

            string CDNLink =  Singleton<HotFixEnv>.Instance.GetOriginDownloadLink();
            // Each finished file is recorded in _loadedFileList, failures go to OnHotFixFail, and
            // the last argument is true for foreground downloads.
            HotFixDownloader downloader = new HotFixDownloader(
                CDNLink,
                _downLoadFileList,
                (string tmpPath, string relativePath) =>
                {
                    _loadedFileList.Add(tmpPath, relativePath);
                },
                OnHotFixFail,
                !isSilenceDownload);
            // Runs when the downloader reports the list done. It stores the time, reports status
            // unless the run failed, and marks the origin version as downloaded.
            downloader.OnDownloadAllFileFinished = (totalDownloadTime) =>
            {
                _totalDownloadTime = totalDownloadTime;
                Debug.Log("[HotFixManager DownloadDifferentFiles] _totalDownloadTime = " + _totalDownloadTime);
                if (_status != HotFixStatus.Error)
                {
                    // On a resumed download the original total is reported. If the first attempt
                    // saved 40 files and this retry needs 10, the upload says 40.
                    _totalDownloadCount = isUpload > 0 ? isUpload : _totalDownloadCount;
                    _status = _status == HotFixStatus.SilenceDownload ? HotFixStatus.Success : _status;
                    HotFixStatusUpload();
                }
                // Written even after an error. HotFixUploadSuccessStatus later reads it under the
                // new local version to send one success report.
                PlayerPrefs.SetString(DownloadSucceVersion+Singleton<HotFixEnv>.Instance.GetOriginVersion(), Singleton<HotFixEnv>.Instance.GetOriginVersion());
            };

            // The size dialog and download step appear only in the foreground and outside advance
            // mode. The coroutine waits here until the player confirms.
            if (!Singleton<HotFixEnv>.Instance.IsSilenceDownload() && !_advanceDownloadHotFix)
            {
                yield return ShowHotFixTips(downloader.TotalDownloadSize);
                UISingletonWindow<UIHotFix>.Instance.SetHotfixStep(HotFixStep.DownloadFile);
            }

            // Progress reaches the window only while it is open and the download is not silent.
            downloader._OnDownloadProgress1 = (now, total) =>
            {
                if (UISingletonWindow<UIHotFix>.Instance.IsOpened)
                {
                    if (!Singleton<HotFixEnv>.Instance.IsSilenceDownload())
                        UISingletonWindow<UIHotFix>.Instance.SetProgress(now, total);
                }
            };

            yield return downloader.DownloadFileList(Singleton<HotFixEnv>.Instance.GetOriginVersion(), "");
        }

        /// <summary>
        /// Central failure handler, used by HotFixEnv, the downloader and local checks. It records
        /// the error, forces Error and reports the error kind at most once.
        /// </summary>
        private void OnHotFixFail(HotFixError error, string content)
        {
            _error = error;
            _status = HotFixStatus.Error;
            _errorContent = content;
            CDebug.Log(DebugType.UI, "[HotFixManager OnHotFixFail] error = {0} _errorContent = {1}", error, _errorContent);
            CheckHotFixErrorUpload(error, content);
        }

        private void CheckHotFixErrorUpload(HotFixError error, string content)
        {
            switch (error)
            {
                case HotFixError.NetError:
                    CDebug.Log(DebugType.UI, "[HotFixManager CheckHotFixErrorUpload] _netErrorMeg = {0} ", _netErrorMeg);
                    if (!string.IsNullOrEmpty(_netErrorMeg))
                        return;
                    // _errorContent was set to content by OnHotFixFail just before this, so the
                    // first message is stored and reported. An empty message leaves the field
                    // empty, so the next one is reported too.
                    _netErrorMeg = _errorContent;
                    HotFixStatusUpload();
                    break;
                case HotFixError.RequestFalied:

                    CDebug.Log(DebugType.UI, "[HotFixManager CheckHotFixErrorUpload] _requestFaliedMeg = {0} ", _requestFaliedMeg);
                    if (!string.IsNullOrEmpty(_requestFaliedMeg))
                        return;
                    _requestFaliedMeg = _errorContent;
                    HotFixStatusUpload();
                    break;
                // MD5-request and download failures share one stored message, so only the first of
                // either is reported.
                case HotFixError.RequestMD5Falied:
                    CDebug.Log(DebugType.UI, "[HotFixManager CheckHotFixErrorUpload]RequestMD5Falied _downloadFaliedMeg = {0} ", _downloadFaliedMeg);
                    if (!string.IsNullOrEmpty(_downloadFaliedMeg))
                        return;
                    _downloadFaliedMeg = _errorContent;
                    HotFixStatusUpload();
                    break;
                case HotFixError.DownloadFalied:
                    CDebug.Log(DebugType.UI, "[HotFixManager CheckHotFixErrorUpload]DownloadFalied _downloadFaliedMeg = {0} ", _downloadFaliedMeg);
                    if (!string.IsNullOrEmpty(_downloadFaliedMeg))
                        return;
                    _downloadFaliedMeg = _errorContent;
                    HotFixStatusUpload();
                    break;
                // VersionTooHight and None are never reported. Any other kind not listed is
                // reported on every occurrence.
                case HotFixError.VersionTooHight:
                    break;
                case HotFixError.None:
                    break;
                default:
                    HotFixStatusUpload();
                    break;
            }
        }

        /// <summary>
        /// Moves foreground downloads into the hotfix folder with an MD5 check per file, then
        /// places the main and module manifests.
        /// </summary>
        private void CopyDownloadFiles()
        {
            // With nothing recorded, the run counts as Success without copying any manifest.
            if (_loadedFileList.Count <= 0)
            {
                CDebug.Log(DebugType.Critical, "[HotFixManager] No downloaded hotfix file in download step");
                _status = HotFixStatus.Success;
            }
            else
            {
                bool hasHotfixModuleUpdate = false;
                // 当用非静默下载的时候 直接写入到热更地址下
                if (!Singleton<HotFixEnv>.Instance.IsSilenceDownload())
                {
                    // Each file overwrites its hotfix-path copy and is checked against the origin
                    // manifest entry for its relative path. On a match the temp copy is deleted,
                    // and a path containing modules_hotfix forces ReStart.
                    foreach (string tmpPath in _loadedFileList.Keys)
                    {
                        string relativePath = _loadedFileList[tmpPath];

                        string storagePath = DummyWorld.FileUtil.GetHotFixPath() + "/" + relativePath;
                        storagePath = storagePath.Replace("\\", "/");
                        DummyWorld.FileUtil.CreatePathDirectory(storagePath);
                        File.Copy(tmpPath, storagePath, true);
                        if (File.Exists(storagePath))
                        {
                            CDebug.Log(DebugType.Critical, "[HotFixManager CopyDownloadFiles]  file copy to hotfixPath = {0}", storagePath);
                            ABMD5 abmd = Singleton<HotFixEnv>.Instance.GetOriginABMD5WithRelativePath(relativePath);
                            if (HotFixUtils.MD5Check(abmd, relativePath, storagePath))
                            {
                                CDebug.Log(DebugType.Critical, "[HotFixManager CopyDownloadFiles]  success  hotfixPath = {0}", storagePath);
                                File.Delete(tmpPath);
                                if (relativePath.Contains("modules_hotfix"))
                                {
                                    hasHotfixModuleUpdate = true;
                                }
                            }
                            else
                            {
                                CDebug.Log(DebugType.Critical, "[HotFixManager CopyDownloadFiles]  fail  hotfixPath = {0}", storagePath);
                                // The loop stops at the first mismatch. Files already copied stay
                                // in place, later temp files are left, and no manifest is copied.
                                // OnHotFixFail repeats these assignments and reports the error.
                                _error = HotFixError.MD5CheckFalied;
                                _status = HotFixStatus.Error;
                                _errorContent = storagePath;
                                OnHotFixFail(_error, _errorContent);
                                return;
                            }
                        }
                        else
                        {
                            CDebug.Log(DebugType.UI, "[HotFixManager CopyDownloadFiles] Copy file not exit, path: {0}", storagePath);
                        }
                    }

                    if (hasHotfixModuleUpdate)
                    {
                        _status = HotFixStatus.ReStart;
                    }
                    else
                    {
                        _status = HotFixStatus.Success;
                    }
                }
                // In the silent path nothing above runs: the files stay in the temp folder for a
                // later Compare and the status is left as the callback set it. The manifests are
                // placed next to the files either way.
                _loadedFileList.Clear();
                CopyMainMD5File();
                CopyModuleMD5File();
            }
        }

        /// <summary>
        /// Moves the downloaded main ABMD5 next to where the bundles went. Silent downloads use the
        /// temp folder of the origin version, where CopyLoadedFile later installs it; foreground
        /// downloads use the hotfix AssetBundles/platform folder.
        /// </summary>
        private void CopyMainMD5File()
        {
            string storePath = Singleton<HotFixEnv>.Instance.GetABMD5DownloadPath();
            if (File.Exists(storePath))
            {
                string originMD5Path;
                if (Singleton<HotFixEnv>.Instance.IsSilenceDownload())
                {
                    string tmpPath = DummyWorld.FileUtil.GetHotFixTmpStorePath();
                    string abBasePath = Path.Combine(tmpPath, Singleton<HotFixEnv>.Instance.GetOriginVersion(), "AssetBundles");
                    originMD5Path = abBasePath + "/" + DummyWorld.Utils.GetPlatformFolder() + "/ABMD5.bytes";
                }
                else
                {
                    string persistentPath = DummyWorld.FileUtil.GetHotFixPath();
                    string abBasePath = Path.Combine(persistentPath, "AssetBundles");
                    originMD5Path = abBasePath + "/" + DummyWorld.Utils.GetPlatformFolder() + "/ABMD5.bytes";
                }

                originMD5Path = originMD5Path.Replace("\\", "/");
                DummyWorld.FileUtil.CreatePathDirectory(originMD5Path);
                File.Copy(storePath, originMD5Path, true);
                // The downloaded manifest is removed after copying. When it is missing, the step
                // is only logged.
                File.Delete(storePath);
            }
            else
            {
                CDebug.Log(DebugType.UI, "[HotFixManager CopyDownloadFiles] Copy MD5 file not exit, path: {0}", storePath);
            }
        }

        /// <summary>
        /// Does the same for each module manifest listed in the origin manifest, under assets/ plus
        /// modulePrefix plus the module name.
        /// </summary>
        private void CopyModuleMD5File()
        {
            ABMD5 originABMD5 = Singleton<HotFixEnv>.Instance.originAbmd5;
            Dictionary<string, string> originModuleABMD5DStoragePathDict = Singleton<HotFixEnv>.Instance.originModleABMD5DStoragePathDict;
            for (int i = 0; i < originABMD5.ModuleABMD5List.Count; i++)
            {
                ABMD5Module module = originABMD5.ModuleABMD5List[i];
                // A module is skipped when it does not exist locally or has no stored manifest
                // path.
                if (module.Exist)
                {
                    if (originModuleABMD5DStoragePathDict.ContainsKey(module.ModuleName))
                    {
                        string storePath = originModuleABMD5DStoragePathDict[module.ModuleName];
                        if (File.Exists(storePath))
                        {
                            string originMD5Path;
                            if (Singleton<HotFixEnv>.Instance.IsSilenceDownload())
                            {
                                string tmpPath = DummyWorld.FileUtil.GetHotFixTmpStorePath();
                                string abBasePath = Path.Combine(tmpPath, Singleton<HotFixEnv>.Instance.GetOriginVersion(), "AssetBundles");
                                originMD5Path = abBasePath + "/" + DummyWorld.Utils.GetPlatformFolder() + "/assets/" + DummyWorld.FileUtil.modulePrefix + module.ModuleName + "/ABMD5.bytes";
                            }
                            else
                            {
                                string persistentPath = DummyWorld.FileUtil.GetHotFixPath();
                                string abBasePath = Path.Combine(persistentPath, "AssetBundles");
                                originMD5Path = abBasePath + "/" + DummyWorld.Utils.GetPlatformFolder() + "/assets/" + DummyWorld.FileUtil.modulePrefix + module.ModuleName + "/ABMD5.bytes";
                            }

                            originMD5Path = originMD5Path.Replace("\\", "/");
                            DummyWorld.FileUtil.CreatePathDirectory(originMD5Path);
                            // Unlike the main manifest, the stored module manifest is not deleted
                            // here.
                            File.Copy(storePath, originMD5Path, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks on the store tip and then on the size dialog, as each applies.
        /// </summary>
        private IEnumerator ShowHotFixTips(float size)
        {
            // When HotFixEnv asks for the store tip, the coroutine waits until the tip's callback
            // runs before it goes on.
            if(Singleton<HotFixEnv>.Instance.IsShowGotoStoreTip())
            {
                bool cancel = false;
                UISingletonWindow<UIHotFix>.Instance.GotoStore(Singleton<HotFixEnv>.Instance.GetStoreLink(), () => { cancel = true; });
                yield return new WaitUntil(() => cancel);
            }
            
            // Silent downloads never show the size dialog.
            if (Singleton<HotFixEnv>.Instance.IsSilenceDownload())
            {
                yield break;
            }
            bool confirm = false;

            // The dialog's only callback sets confirm, so the coroutine resumes only after the
            // player accepts.
            UISingletonWindow<UIHotFix>.Instance.ShowHotfixDialog(size, () =>
            {
                confirm = true;
            });
            yield return new WaitUntil(() => confirm);
        }

        /// <summary>
        /// Acts on the final status. Error retries or shows the error dialog, ReStart prepares a
        /// restart, ForceStore opens the store, and the remaining statuses fall through to record
        /// the local version and close Main.
        /// </summary>
        private IEnumerator OnHotiFixFinished()
        {
            CDebug.Log(DebugType.UI, "[HotFixManager OnHotiFixFinished] _status = {0}", _status);
            switch (_status)
            {
                case HotFixStatus.Noneed:
                    CDebug.Log("[HotFixManager] Hotfix noneed");

                    UISingletonWindow<UIHotFix>.Instance.SetHotfixStep(HotFixStep.End);
                    break;
                // Sends the success report only when a finished download for the current local
                // version was recorded.
                case HotFixStatus.Success:
                    HotFixUploadSuccessStatus();
                    UISingletonWindow<UIHotFix>.Instance.SetHotfixStep(HotFixStep.End);
                    break;
                case HotFixStatus.SilenceDownload:

                    UISingletonWindow<UIHotFix>.Instance.SetHotfixStep(HotFixStep.End);
                    break;
                case HotFixStatus.Error:
                    CDebug.Log("[HotFixManager Error]:" + _error);
                    CDebug.Log(DebugType.UI, "[HotFixManager OnHotiFixFinished] Error = {0} _errorContent = {1}", _error, _errorContent);
                    // Trace with _reloadTime at 6: each failure lowers it and restarts from
                    // Request, so the seventh failure finds 0 and shows the dialog. The restart
                    // shows the view, since StartHotFix defaults to true.
                    if (_reloadTime > 0)
                    {
                        _reloadTime--;
                        _status = HotFixStatus.Request;
                        _error = HotFixError.None;
                        yield return StartHotFix();
                        yield break;
                    }
                    else
                    {
                        CDebug.Log("[HotFixManager Error] error over time!");
                        // The error dialog appears only if the window is open; otherwise the run
                        // just stops here. The callback can wipe hotfix files before retrying.
                        if (UISingletonWindow<UIHotFix>.Instance.IsOpened)
                        {
                            UISingletonWindow<UIHotFix>.Instance.ShowHotfixError(_error, _errorContent, (bool cleanCache) =>
                            {
                                if (cleanCache)
                                {
                                    DummyWorld.FileUtil.DeleteAllHotfixFiles();
                                }
                                ReTryHotFix();
                            });
                        }

                    }
                    yield break;
                case HotFixStatus.ReStart:
                    // In advance mode, files that need a restart are left installed and the run
                    // reports Success with no dialog.
                    if (_advanceDownloadHotFix)
                    {
                        _status = HotFixStatus.Success;
                        yield break;
                    }
                    // The local version is reread and saved as VersionCode before the restart
                    // dialog. Main is not closed on this path.
                    yield return Singleton<HotFixEnv>.Instance.ReadLocalMD5();
                    PlayerPrefs.SetString("VersionCode", Singleton<HotFixEnv>.Instance.GetLocalVersion());
                    CDebug.Log(DebugType.UI, "[HotFixManager OnHotiFixFinished] GetVersionCodeString = " + PlayerPrefs.GetString("VersionCode"));
                    CDebug.Log(DebugType.UI, "[HotFixManager OnHotiFixFinished] HotFixStatus.ReStart _localAbmd5.BundleVersion = {0}", Singleton<HotFixEnv>.Instance.GetLocalVersion());
                    yield return OpenHotfixView();
                    HotFixUploadSuccessStatus();
                    UISingletonWindow<UIHotFix>.Instance.ShowRestartDialog();
                    yield break;
                // Ends with the store page and does not close Main.
                case HotFixStatus.ForceStore:
                    UISingletonWindow<UIHotFix>.Instance.GotoStore(Singleton<HotFixEnv>.Instance.GetStoreLink(), null);
                    yield break;

            }

            // Shared tail for Noneed, Success, SilenceDownload and statuses without a case. The
            // local version, when known, becomes GameGlobal.hotfixVersion and VersionCode.
            if (Singleton<HotFixEnv>.Instance.GetLocalVersion() != null)
            {
                Debug.Log("[HotfixManager] Set GameGlobal.hotfixVersion _localAbmd5.BundleVersion = " +
                    Singleton<HotFixEnv>.Instance.GetLocalVersion());
                DummyWorld.GameGlobal.hotfixVersion = Singleton<HotFixEnv>.Instance.GetLocalVersion();
                PlayerPrefs.SetString("VersionCode", Singleton<HotFixEnv>.Instance.GetLocalVersion());
            }
            else
            {
                Debug.Log("[HotfixManager] Didnt set GameGlobal.hotfixVersion");
            }

            CDebug.Log(DebugType.UI, "[HotfixManager OnHotiFixFinished]_advanceDownloadHotFix = {0} ",_advanceDownloadHotFix);
            // Outside advance mode, finishing the hotfix closes Main.
            if (!_advanceDownloadHotFix)
            {
                Main.Instance.OnClose();
            }

        }
        /// <summary>
        /// Manual retry from the error dialog. Only the status is reset, while _reloadTime and
        /// _error are kept; StartHotFix clears _error once the network is reachable.
        /// </summary>
        public void ReTryHotFix()
        {
            /// 恢复到初始状态
            _status = HotFixStatus.Request;
            DummyWorld.CoroutineProxy.Start(StartHotFix());
        }

        /// <summary>
        /// Supplies DeviceId for every upload record.
        /// </summary>
        private ThinkingAnalytics.TDPresetProperties _presetProperties = ThinkingAnalyticsAPI.GetPresetProperties("");
        /// <summary>
        /// Pending module requests, served last in, first out, so the latest request is downloaded
        /// next.
        /// </summary>
        private Stack<ModuleDownloadData> _moduleDownloadStack = new Stack<ModuleDownloadData>();
       

        /// <summary>
        /// Statistics of the module download in progress, shared by its start and status uploads.
        /// </summary>
        private float _totalDownloadModuleSize = 0;
        private string  _downloadModuleFileName;
        private long    _totalDownloadModuleCount = 0;
        private double  _totalDownloadModuleTime = 0;
        /// <summary>
        /// Not null while DownloadModuleSerial runs, which keeps a second serial coroutine from
        /// starting.
        /// </summary>
        private Coroutine _moduleDownloadCo;

        /// <summary>
        /// Forbid wins over every other flag. An existing module needs download only when HasFix is
        /// set, and a missing module always needs download.
        /// </summary>
        private static HotFixModuleStatus GetModuleStatusWithModule(ABMD5Module module)
        {
            if (module.Forbid)
            {
                return HotFixModuleStatus.Forbid;
            }
            else if (module.Exist)
            {
                if (module.HasFix)
                {
                    return HotFixModuleStatus.Download;
                }
                else
                {
                    return HotFixModuleStatus.Normal;
                }
            }
            else
            {
                return HotFixModuleStatus.Download;
            }
        }

        /// <summary>
        /// Queues the request and starts the serial worker only when none is running; a running
        /// worker picks the new entry up on its next loop.
        /// </summary>
        public void DownloadGameModule(string gameModule, Action<float> OnProgress, Action<bool> OnComplete)
        {
            ModuleDownloadData data = new ModuleDownloadData();
            data.moduleName = gameModule;
            data.OnProgress = OnProgress;
            data.OnComplete = OnComplete;
            _moduleDownloadStack.Push(data);
            
            if(_moduleDownloadCo == null)
            {
                _moduleDownloadCo = DummyWorld.CoroutineProxy.StartWithoutStop(DownloadModuleSerial());
            }
        }

        /// <summary>
        /// Serves queued module requests one after another, each against its local-version
        /// manifest.
        /// </summary>
        private IEnumerator DownloadModuleSerial()
        {
            while (_moduleDownloadStack.Count > 0)
            {
                ModuleDownloadData data = _moduleDownloadStack.Pop();
                // When the CDN is newer, a silent download of the origin-version module starts
                // alongside and is not awaited. It only stages files and the manifest in the temp
                // folder.
                if (Singleton<HotFixEnv>.Instance.IsVersionLowerThanCDN())
                {
                    ABMD5 originABMD5 = Singleton<HotFixEnv>.Instance.GetOriginVersionModuleABMD5(data.moduleName);
                    DummyWorld.CoroutineProxy.StartWithoutStop(DownloadModule(data, originABMD5, null, null, true));
                    
                }
                yield return Singleton<HotFixEnv>.Instance.LoadLocalVersionModuleABMD5(data.moduleName);
                ABMD5 aBMD5 = Singleton<HotFixEnv>.Instance.GetLocalVersionModuleABMD5(data.moduleName);
                // Without a local manifest the request fails and the loop ends. Entries still
                // queued wait until the next DownloadGameModule call starts a worker.
                if(aBMD5 == null)
                {
                    data.OnComplete?.Invoke(false);
                    _moduleDownloadCo = null;
                    yield break;
                }
                // Awaited, so modules download one at a time.
                yield return DownloadModule(data, aBMD5, data.OnProgress, data.OnComplete);
            }
            _moduleDownloadCo = null;
            yield break;
        }

        /// <summary>
        /// Downloads every file listed in the given manifest. A silent download then stages the
        /// origin manifest; otherwise the files are copied and verified, and the module is marked
        /// downloaded.
        /// </summary>
        private IEnumerator DownloadModule(ModuleDownloadData moduleData, ABMD5 aBMD, Action<float> OnProgress = null, Action<bool> OnComplete = null, bool silence = false)
        {
            List<ABMD5Base> diffList = aBMD.ABMD5FileList;
            Dictionary<string, string> loadedFileList = new Dictionary<string, string>();
            // On download failure the inner coroutine calls OnComplete(false) and control comes
            // back here; the flag set by that call stops the module before any copy.
            bool downloadFailed = false;
            yield return DownloadModuleDifferentFiles(aBMD, diffList, loadedFileList, OnProgress, (bool result) =>
            {
                downloadFailed = true;
                OnComplete?.Invoke(result);
            }, silence, moduleData.moduleName);
            if (downloadFailed)
            {
                yield break;
            }
            // Silent downloads leave the files in the temp folder and stage only the manifest,
            // with no callback.
            if (silence)
            {
                CopyOriginModuleAbmd5ToDownloadPath(moduleData.moduleName);
                yield break;
            }
            /// 拷贝文件
            bool copySuccess = CopyModuleDownloadFiles(aBMD, moduleData.moduleName, loadedFileList);
            // A copy or MD5 failure, or having no downloaded files, reports false.
            if (!copySuccess)
            {
                OnComplete?.Invoke(false);
                yield break;
            }

            // Only a full copy with every checked file matching marks the module as downloaded and
            // reports true.
            Singleton<HotFixEnv>.Instance.SetModuleStatusDownloadSuccess(moduleData.moduleName);
            OnComplete?.Invoke(true);
        }

        /// <summary>
        /// Fetches the files into the temp area and records each in loadedFileList. It calls
        /// OnComplete(false) only when the downloader reported an error.
        /// </summary>
        private IEnumerator DownloadModuleDifferentFiles(ABMD5 aBMD, List<ABMD5Base> diffList, Dictionary<string, string> loadedFileList, Action<float> OnProgress, Action<bool> OnComplete, bool silence,string moduleName)
        {
            // An empty list returns without any callback. DownloadModule then sees no loaded files
            // and, outside silent mode, reports false.
            if (diffList.Count <= 0)
            {
                yield break;
            }
            _totalDownloadModuleTime = 0;
            StartDownloadModuleUpload(diffList, aBMD.BundleVersion);
            // Module files come from the download link plus the bundle version, not from the
            // origin link used for the main hotfix.
            string CDNLink = Singleton<HotFixEnv>.Instance.GetDownloadLink() + "/" + aBMD.BundleVersion;
            bool downloadSuccess = true;
            HotFixDownloader downloader = new HotFixDownloader(
                CDNLink,
                diffList,
                (string tmpPath, string relativePath) =>
                {
                    loadedFileList.Add(tmpPath, relativePath);
                },
                (HotFixError err, string content) => {
                    downloadSuccess = false;
                    DownLoadModuleStatusUpload(aBMD.BundleVersion, DummyWorld.StringUtils.ToString(err, ""), content);
                },
                !silence);
            downloader._OnDownloadProgress2 = OnProgress;
            downloader.OnDownloadAllFileFinished = (totalDownloadTime)=> {
                _totalDownloadModuleTime = totalDownloadTime;
                Debug.Log("[HotFixManager DownloadModuleDifferentFiles] OnDownloadAllFileFinished _totalDownloadModuleTime = " + _totalDownloadModuleTime);
                DownLoadModuleStatusUpload(aBMD.BundleVersion, "downloadModuleSucce");
            };
            yield return downloader.DownloadFileList(aBMD.BundleVersion, moduleName);
            // Checked after the whole list is processed, so one failed file fails the module.
            if (!downloadSuccess)
            {
                OnComplete?.Invoke(false);
                yield break;
            }
        }

        private bool CopyModuleDownloadFiles(ABMD5 aBMD, string moduleName, Dictionary<string, string> loadedFileList)
        {
            // No downloaded files counts as failure.
            if (loadedFileList.Count <= 0)
            {
                CDebug.Log(DebugType.Critical, "[HotFixManager CopyModuleDownloadFiles] hotfix fail  _loadedFileList.Count <= 0");
                return false;
            }

            foreach (string tmpPath in loadedFileList.Keys)
            {
                string relativePath = loadedFileList[tmpPath];
                string storagePath = DummyWorld.FileUtil.GetHotFixPath() + "/" + relativePath;
                storagePath = storagePath.Replace("\\", "/");
                DummyWorld.FileUtil.CreatePathDirectory(storagePath);
                File.Copy(tmpPath, storagePath, true);
                if (File.Exists(storagePath))
                {
                    UnityEngine.Debug.Log("[HotFixDebug] file copy to " + storagePath);
                    // Returns false at the first mismatch. That file's temp copy and any later
                    // ones are left, and no manifest is copied.
                    if (HotFixUtils.MD5Check(aBMD, relativePath, storagePath) == false)
                    {
                        return false;
                    }
                    File.Delete(tmpPath);
                }
            }

            /// Copy Module ABMD5
            string storePath = Singleton<HotFixEnv>.Instance.localModleABMD5DStoragePathDict[moduleName];
            // The local manifest path must be present for moduleName, otherwise the dictionary
            // indexer throws. The manifest moves into
            // hotfix/AssetBundles/platform/assets/modulePrefix plus the name.
            if (File.Exists(storePath))
            {
                string persistentPath = DummyWorld.FileUtil.GetHotFixPath();
                string abBasePath = Path.Combine(persistentPath, "AssetBundles");
                string originMD5Path = abBasePath + "/" + DummyWorld.Utils.GetPlatformFolder() + "/assets/" + DummyWorld.FileUtil.modulePrefix + moduleName + "/ABMD5.bytes";
                originMD5Path = originMD5Path.Replace("\\", "/");
                DummyWorld.FileUtil.CreatePathDirectory(originMD5Path);
                File.Copy(storePath, originMD5Path, true);
                File.Delete(storePath);
            }
            return true;
        }

        /// <summary>
        /// Stages the origin-version module manifest in the temp folder of the origin version,
        /// beside the files a silent download left there.
        /// </summary>
        private void CopyOriginModuleAbmd5ToDownloadPath(string moduleName)
        {
            ///拷贝 abmd5 byte
            string storePath = Singleton<HotFixEnv>.Instance.originModleABMD5DStoragePathDict[moduleName];
            // The origin manifest path must be present for moduleName, otherwise the indexer
            // throws. A missing file is only logged.
            if (File.Exists(storePath))
            {
                string tempPath = DummyWorld.FileUtil.GetHotFixTmpStorePath() + "/" + Singleton<HotFixEnv>.Instance.GetOriginVersion() + "/AssetBundles";
                string originMD5Path = tempPath + "/" + DummyWorld.Utils.GetPlatformFolder() + "/assets/" + DummyWorld.FileUtil.modulePrefix + moduleName + "/ABMD5.bytes";
                originMD5Path = originMD5Path.Replace("\\", "/");
                DummyWorld.FileUtil.CreatePathDirectory(originMD5Path);
                File.Copy(storePath, originMD5Path, true);
                File.Delete(storePath);
            }
            else
            {
                CDebug.Log(DebugType.UI, "下载高版本模块 拷贝失败 对应abmd5.byte文件不存在 path = {0}", storePath);
            }
        }

        /// <summary>
        /// Ignores an empty CDN value, so HotFixEnv keeps its previous link.
        /// </summary>
        public void OnCdnDownloadChanged()
        {
            Debug.Log(String.Format("[HotFixManager OnCdnDownloadChanged] GameGlobal.cdn ={0} ",DummyWorld.GameGlobal.cdn));
            if (string.IsNullOrEmpty(DummyWorld.GameGlobal.cdn))
                return;

            Singleton<HotFixEnv>.Instance.SetCdnLink(DummyWorld.GameGlobal.cdn);
        }

        public void CheckCurrentWhetherHotFix()
        {
            Debug.Log(String.Format("[HotFixManager CheckCurrentWhetherHotFix] _status:{0} ", _status));
            // A background check starts only from Noneed, Success or Error, so it never interrupts
            // a run in progress.
            if (_status != HotFixStatus.Noneed && _status != HotFixStatus.Success && _status != HotFixStatus.Error)
                 return;
            /// 恢复到初始状态
            _status = HotFixStatus.Request;
            // Advance mode plus no window: any download proceeds without dialogs and Main stays
            // open.
            _advanceDownloadHotFix = true;
            DummyWorld.CoroutineProxy.StartWithoutStop(StartHotFix(false));
        }


        /// <summary>
        /// Collects game modules from the local manifest, or from all modules in ModuleSettings
        /// when hotfix is disabled.
        /// </summary>
        public List<ABMD5Module> GetGameModuleList(bool prioritySort = false)
        {
            List<ABMD5Module> gameModuleList = new List<ABMD5Module>();
            List<ABMD5Module> localModuleList = Singleton<HotFixEnv>.Instance.localAbmd5.ModuleABMD5List;
            /// 当热删法开关关闭的时候 使用所有的模块
            if (!DummyWorld.ModuleSettings.Instance.HotFixEnable)
            {
                localModuleList = DummyWorld.ModuleSettings.Instance.GetAllABMD5Module();
            }
            foreach (ABMD5Module localModule in localModuleList)
            {
                if (localModule.IsGameModule)
                {
                    gameModuleList.Add(localModule);
                }
            }
            // Sorts by ascending Priority. List.Sort is not stable, so modules with equal priority
            // may change order.
            if (prioritySort)
            {
                gameModuleList.Sort((ABMD5Module left, ABMD5Module right) =>
                {
                    if(left.Priority > right.Priority)
                    {
                        return 1;
                    }else if(left.Priority == right.Priority)
                    {
                        return 0;
                    }else
                    {
                        return -1;
                    }
                });
            }
            return gameModuleList;
        }

        public bool ShouldDownloadModule(string moduleName)
        {
            if (!DummyWorld.ModuleSettings.Instance.HotFixEnable)
            {
                return false;
            }

            // A module not found in the local manifest gives None, so it is not downloaded.
            HotFixModuleStatus targetStatus = GetModuleStatus(moduleName);
            if (targetStatus == HotFixModuleStatus.Download)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取模块热更状态
        /// </summary>
        public HotFixModuleStatus GetModuleStatus(string moduleName)
        {
            // Linear search of the local manifest's module list; the first name match decides the
            // status.
            foreach (ABMD5Module module in Singleton<HotFixEnv>.Instance.localAbmd5.ModuleABMD5List)
            {
                if (module.ModuleName == moduleName)
                {
                    return GetModuleStatusWithModule(module);
                }
            }
            return HotFixModuleStatus.None;
        }

        /// <summary>
        /// Logs the version of a locally loaded module manifest and does nothing for an unknown
        /// module.
        /// </summary>
        public void DebugLogModuelVersion(string module)
        {
            if (Singleton<HotFixEnv>.Instance.localModuleABMD5Dict.ContainsKey(module))
            {
                ABMD5 md5 = Singleton<HotFixEnv>.Instance.localModuleABMD5Dict[module];
                Debug.Log(string.Format("[HotFixManager DebugLogModuelVersion] Moduel Name:{0} version={1} versionCode={2}",module, md5.BundleVersion, md5.BundleVersionCode));
            }
        }

        private void HotFixUploadSuccessStatus()
        {
            // After a download of version V finishes, DownloadSucceVersion_V holds V. Once the
            // local version becomes V this matches, the report goes out with V as targetVersion,
            // and the key is emptied so it is sent once.
            string hotfixSucceVersion = PlayerPrefs.GetString(DownloadSucceVersion + Singleton<HotFixEnv>.Instance.GetLocalVersion());
            CDebug.Log(DebugType.UI, "[HotFixManager HotFixUploadSuccessStatus] Hotfix success downloadVersion = {0}", hotfixSucceVersion);
            if (!string.IsNullOrEmpty(hotfixSucceVersion) 
                && hotfixSucceVersion == Singleton<HotFixEnv>.Instance.GetLocalVersion())
            {
                HotFixStatusUpload(hotfixSucceVersion);
                PlayerPrefs.SetString(DownloadSucceVersion + Singleton<HotFixEnv>.Instance.GetLocalVersion(), "");

            }
        }

        /// <summary>
        /// Sends the start event and saves the total size for this local/origin version pair.
        /// </summary>
        private void HotFixStartDownLoadUpload()
        {
            HotFixUploadData hotfixOB = new HotFixUploadData();
            hotfixOB.uid = PlayerPrefs.GetString("HotFixCacheUid");
            hotfixOB.currStatus = "Start";
            hotfixOB.downloadCount = _downLoadFileList.Count;
            hotfixOB.failReason = _error.ToString();
            hotfixOB.version = Singleton<HotFixEnv>.Instance.GetLocalVersion();
            hotfixOB.targetVersion = Singleton<HotFixEnv>.Instance.GetOriginVersion();
            hotfixOB.networkStatus = hotfixOB.networkStatus = GetNetworkStatus();
            hotfixOB.deviceId = _presetProperties.DeviceId;

            // File names are joined with a trailing comma each, e.g. "a,b,".
            _totalDownloadCount = _downLoadFileList.Count;
            _totalDownloadSize = 0;
            string downloadFileNames = "";
            for (int i = 0; i < _downLoadFileList.Count; i++)
            {
                ABMD5Base aBMD = _downLoadFileList[i];
                _totalDownloadSize += aBMD.Size;
                downloadFileNames += aBMD.Name + ",";
            }
            // The reported size divides the sum by 1024, so a sum of 3072 is sent as 3.
            hotfixOB.downloadSize = _totalDownloadSize / 1024f;
            hotfixOB.downloadFileName = downloadFileNames;
            PlayerPrefs.SetFloat(DownloadSizeVersion + Singleton<HotFixEnv>.Instance.GetLocalVersion() + "-" + Singleton<HotFixEnv>.Instance.GetOriginVersion(), _totalDownloadSize);
            UnityEngine.Debug.Log("[HotFixManager HotFixStartDownLoadUpload] data = " + JsonMapper.ToJson(hotfixOB));
            DummyWorld.CoroutineProxy.Start(Singleton<HotFixEnv>.Instance.RequestHotFixUpload(JsonMapper.ToJson(hotfixOB), "hotfix"));
        }

        /// <summary>
        /// Reports the current status, error and statistics. A non-empty argument replaces the
        /// origin version as targetVersion.
        /// </summary>
        private void HotFixStatusUpload(string hotfixSucceVersion = "")
        {
            /// 补丁下载完成后 上传热更状态
            HotFixUploadData hotfixOB = new HotFixUploadData();
            hotfixOB.uid = PlayerPrefs.GetString("HotFixCacheUid");
            hotfixOB.failReason = _error.ToString();
            hotfixOB.currStatus = DummyWorld.StringUtils.ToString(_status, "");
            hotfixOB.version = Singleton<HotFixEnv>.Instance.GetLocalVersion();
            hotfixOB.targetVersion = string.IsNullOrEmpty(hotfixSucceVersion) ? Singleton<HotFixEnv>.Instance.GetOriginVersion() : hotfixSucceVersion;
            hotfixOB.totalDownloadTime = _totalDownloadTime;
            hotfixOB.downloadFailFileName = _errorContent;
            hotfixOB.networkStatus = GetNetworkStatus();
            hotfixOB.downloadCount = _totalDownloadCount;
            hotfixOB.deviceId = _presetProperties.DeviceId;
            // Reads the size saved at start for this version pair, falling back to the in-memory
            // total, so a report after a restart still has it.
            _totalDownloadSize = PlayerPrefs.GetFloat(DownloadSizeVersion + Singleton<HotFixEnv>.Instance.GetLocalVersion() + "-" + Singleton<HotFixEnv>.Instance.GetOriginVersion(), _totalDownloadSize);
            if (_totalDownloadSize > 0)
            {
                // Time per 1024 size units: size 2048 and time 6 give 6 / 2 = 3. A size of zero
                // leaves averageTime unset.
                hotfixOB.averageTime = _totalDownloadTime / (_totalDownloadSize / 1024);
            }
            hotfixOB.downloadSize = _totalDownloadSize / 1024f;
            UnityEngine.Debug.Log("[HotFixManager HotFixStatusUpload] data = " + JsonMapper.ToJson(hotfixOB));
            DummyWorld.CoroutineProxy.Start(Singleton<HotFixEnv>.Instance.RequestHotFixUpload(JsonMapper.ToJson(hotfixOB), "hotfix"));
        }

        /// <summary>
        /// Any carrier connection is labelled "4G" and a local-area connection "WIFI"; anything
        /// else stays "NotReachable".
        /// </summary>
        private string GetNetworkStatus()
        {
            string networkStatus = "NotReachable";
            networkStatus = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ? "4G" : networkStatus;
            networkStatus = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? "WIFI" : networkStatus;
            return networkStatus;
        }

        /// <summary>
        /// Resets the module statistics for this download and sends its start event.
        /// </summary>
        private void StartDownloadModuleUpload(List<ABMD5Base> diffList,string version)
        {
            HotFixUploadData hotfixOB = new HotFixUploadData();
            hotfixOB.uid = PlayerPrefs.GetString("HotFixCacheUid");
            hotfixOB.failReason = _error.ToString();
            hotfixOB.currStatus = "StartDownLoadModle";
            hotfixOB.version = version;
            hotfixOB.totalDownloadTime = _totalDownloadModuleTime;
            hotfixOB.downloadFailFileName = _errorContent;
            hotfixOB.networkStatus = GetNetworkStatus();
            hotfixOB.downloadCount = diffList.Count;
            hotfixOB.deviceId = _presetProperties.DeviceId;

            _totalDownloadModuleCount = diffList.Count;
            _totalDownloadModuleSize = 0;
            _downloadModuleFileName = "";
            for (int i = 0; i < diffList.Count; i++)
            {
                ABMD5Base aBMD = diffList[i];
                _totalDownloadModuleSize += aBMD.Size;
                _downloadModuleFileName += aBMD.Name + ",";
            }
            hotfixOB.downloadSize = _totalDownloadModuleSize / 1024f;
            hotfixOB.downloadFileName = _downloadModuleFileName;
            UnityEngine.Debug.Log("[HotFixManager StartDownloadModuleUpload] data = " + JsonMapper.ToJson(hotfixOB));
            DummyWorld.CoroutineProxy.Start(Singleton<HotFixEnv>.Instance.RequestHotFixUpload(JsonMapper.ToJson(hotfixOB), "downloadModule"));
        }

        /// <summary>
        /// Reports a module download outcome. The status text fills both failReason and currStatus,
        /// and the statistics come from the last StartDownloadModuleUpload.
        /// </summary>
        private void DownLoadModuleStatusUpload(string version, string status,string downloadFailFileName = "")
        {
            /// 补丁下载完成后 上传热更状态
            HotFixUploadData hotfixOB = new HotFixUploadData();
            hotfixOB.uid = PlayerPrefs.GetString("HotFixCacheUid");
            hotfixOB.failReason = status;
            hotfixOB.currStatus = status;
            hotfixOB.version = version;
            hotfixOB.totalDownloadTime = _totalDownloadModuleTime;
            hotfixOB.downloadFailFileName = downloadFailFileName;
            hotfixOB.networkStatus = GetNetworkStatus();
            hotfixOB.downloadCount = _totalDownloadModuleCount;
            hotfixOB.deviceId = _presetProperties.DeviceId;
            hotfixOB.downloadSize = _totalDownloadModuleSize / 1024f;
            hotfixOB.downloadFileName = _downloadModuleFileName;
            if (_totalDownloadModuleSize > 0)
            {
                hotfixOB.averageTime = _totalDownloadModuleTime / (_totalDownloadModuleSize / 1024);
            }
            hotfixOB.downloadSize = _totalDownloadModuleSize / 1024f;
            UnityEngine.Debug.Log("[HotFixManager DownLoadModuleStatusUpload] data = " + JsonMapper.ToJson(hotfixOB));
            DummyWorld.CoroutineProxy.Start(Singleton<HotFixEnv>.Instance.RequestHotFixUpload(JsonMapper.ToJson(hotfixOB),"downloadModule"));
        }
    }
}
