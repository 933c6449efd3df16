/*
 * Downloads a list of hot-fix files from a CDN into a per-version temporary folder, one at a time
 * inside a coroutine, retrying failed requests and reporting progress and accumulated download
 * time. DownloadFileList walks the list, skips paths that would leave the temp folder, and yields
 * to DownloadFile for each entry. On error DownloadFile hands over to DownloadFail, which waits
 * and calls DownloadFile again until the shared retry budget runs out. _downloadingABMD5Base and
 * _downloadingWebRequest are shared with DownloadProgressUpdate, which interpolates progress each
 * frame while the list runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DummyWorld;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace Modules_HotFix
{
    internal class HotFixDownloader
    {
        #region Property

        private const int HotFixDownloadTimeOut = 60;
        public Action<float, float> _OnDownloadProgress1;
        public Action<float> _OnDownloadProgress2;

        public Action<float> OnDownloadAllFileFinished;

        /// <summary>
        /// Sum of Size over the list, computed once in InitData; it stays 0 when no list is given.
        /// </summary>
        public float TotalDownloadSize { get; private set; }

        private UnityWebRequest _downloadingWebRequest;
        private ABMD5Base _downloadingABMD5Base;

        private Coroutine _updateProgressCo;

        private Action<HotFixError, string> _OnDownloadFail;
        private Action<string, string> _OnSingleDownloadFinished;
            
        private List<ABMD5Base> _downLoadFileList;
        private string _CDNLink;
        /// <summary>
        /// Retry budget shared by all files. Each failure spends one retry and each successful
        /// request restores it to 5, so a file can fail up to five times in a row before
        /// _OnDownloadFail is raised.
        /// </summary>
        private int _reloadTime = 5;
        
        #endregion
        
        #region Init
        public HotFixDownloader(string CDNLink
            , List<ABMD5Base> downloadFileList = null
            , Action<string, string> OnSingleDownloadFinished = null
            , Action<HotFixError, string> OnDownloadFail = null
            , bool IsShowDownloadProgress = false)
        {
            _CDNLink = CDNLink;
            _downLoadFileList = downloadFileList;
            _OnDownloadFail = OnDownloadFail;
            _OnSingleDownloadFinished = OnSingleDownloadFinished;
         
            _isShowDownloadProgress = IsShowDownloadProgress;
            
            InitData();
        }

        private void InitData()
        {
            if (_downLoadFileList != null)
            {
                TotalDownloadSize = 0;
                for (int i = 0; i < _downLoadFileList.Count; i++)
                {
                    ABMD5Base aBMD5Base = _downLoadFileList[i];
                    TotalDownloadSize += aBMD5Base.Size;
                }
            }
        }
        #endregion

        #region Public Func

        private const string TotalDownloadTime = "TotalDownloadTime";
        /// <summary>
        /// Requires a non-null file list. The PlayerPrefs key comes from the local and origin
        /// versions, or from version and moduleName. The stored time is read first, so time spent
        /// in earlier runs keeps accumulating. A file that is skipped, or that fails after all
        /// retries, is not added to _progressSize, so OnDownloadAllFileFinished is not raised.
        /// </summary>
        public IEnumerator DownloadFileList(string version, string moduleName = "")
        {
            if(_isShowDownloadProgress)
                StartProgressUpdate();

            var key = string.IsNullOrEmpty(moduleName) ? TotalDownloadTime + Singleton<HotFixEnv>.Instance.GetLocalVersion() + "-" + Singleton<HotFixEnv>.Instance.GetOriginVersion() : TotalDownloadTime + version + "-" + moduleName;
            _totalDownloadTime = PlayerPrefs.GetFloat(key);
            Debug.Log("[HotFixDownloader DownloadFileList] _totalDownloadTime = " + _totalDownloadTime + "_downLoadFileList.Count = " + _downLoadFileList.Count);
            for (int i = 0; i < _downLoadFileList.Count; i++)
            {
                ABMD5Base aBMD5Base = _downLoadFileList[i];
                string tmpDir = FileUtil.GetHotFixTmpStorePath() + "/" + version;
                string tmpPath = tmpDir + "/" + aBMD5Base.RelativePath;
                tmpPath = tmpPath.Replace("\\", "/");
                if (!IsInsideFolder(tmpDir, tmpPath))
                {
                    Debug.Log("[HotFixDownloader DownloadFileList] Invalid relative path, skip! path = " + aBMD5Base.RelativePath);
                    continue;
                }
                
                // Set before the request so DownloadFile can credit this entry's Size and the
                // progress coroutine can interpolate within it; cleared afterwards.
                _downloadingABMD5Base = aBMD5Base;
                string cutPath = aBMD5Base.RelativePath;
                string url = FileUtil.UrlFormat(_CDNLink + "/" + cutPath);
                
                Debug.Log("[HotFixDownloader DownloadFileList] start download url = " + url);
                yield return DownloadFile(url, tmpPath, key);
                _downloadingABMD5Base = null;
                if (File.Exists(tmpPath))
                {
                    _OnSingleDownloadFinished?.Invoke(tmpPath, aBMD5Base.RelativePath);
                }
                else
                {
                    Debug.Log("[HotFixDownloader DownloadFileList] Download fail! url = " + url);
                }
            }
            Debug.Log("[HotFixDownloader DownloadFileList] _totalDownloadSize = " + TotalDownloadSize + " _progressSize = " + _progressSize);
            StopProgressUpdate();
            _OnDownloadProgress1?.Invoke(_progressSize,TotalDownloadSize);
            // With an empty list both sizes are 0, so this ratio is NaN while the equality below
            // holds and OnDownloadAllFileFinished still fires.
            _OnDownloadProgress2?.Invoke(_progressSize / TotalDownloadSize);

            if (_progressSize == TotalDownloadSize)
            {
                OnDownloadAllFileFinished?.Invoke(_totalDownloadTime);
            }
        }

        /// <summary>
        /// DownloadHandlerFile writes to downloadFileName as data arrives, so any previous file is
        /// deleted first and a partial file is deleted on error. On success the entry's Size is
        /// added to _progressSize. When downloadKey is given, the elapsed seconds are also added to
        /// _totalDownloadTime and saved under that key.
        /// </summary>
        public IEnumerator DownloadFile(string url, string downloadFileName, string downloadKey = "")
        {
            UnityWebRequest webRequest = UnityWebRequest.Get(url);
            if (File.Exists(downloadFileName))
            {
                File.Delete(downloadFileName);
            }
            _downloadingWebRequest = webRequest;
            webRequest.downloadHandler = new DownloadHandlerFile(downloadFileName);
            webRequest.timeout = HotFixDownloadTimeOut;
            long startStamp = DateTimeUtils.GetTimeStamp(true);
            yield return webRequest.SendWebRequest();

            if (webRequest.isDone && !webRequest.isNetworkError && !webRequest.isHttpError)
            {
                _reloadTime = 5;
            }
            
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                CDebug.Log(DebugType.ERROR,"[HotFixDownloader DownloadFile] isNetworkError error = {0} downloadFileName = {1}", webRequest.error, downloadFileName);
                if (File.Exists(downloadFileName))
                {
                    File.Delete(downloadFileName);
                }
                yield return DownloadFail(url, downloadFileName,HotFixError.DownloadFalied,webRequest.error);
                yield break;
            }

            if (!File.Exists(downloadFileName))
            {
                Debug.Log("[HotFixDownloader DownloadFile] Download file falied, name =" + downloadFileName + " url = " + url);
                    
                yield return DownloadFail(url, downloadFileName,HotFixError.DownloadFalied,"file not exists");
                yield break;
            }

            if (_downloadingABMD5Base != null)
                _progressSize += _downloadingABMD5Base.Size;

            if (!string.IsNullOrEmpty(downloadKey))
            {
                // The difference is divided by 1000, so the stamps are taken as milliseconds; for
                // example, 2500 becomes 2.5 seconds.
                var dowmloadTime = (DateTimeUtils.GetTimeStamp(true) - startStamp) / 1000f;
                _totalDownloadTime += dowmloadTime;
                PlayerPrefs.SetFloat(downloadKey, _totalDownloadTime);
                Debug.Log("[HotFixDownloader DownloadFile] Downlaod file success, name = " + downloadFileName + " _totalDownloadTime = "+ _totalDownloadTime + " dowmloadTime = " + dowmloadTime);
            }

            Debug.Log("[HotFixDownloader DownloadFile] Downlaod file success, name = " + downloadFileName + " url = " + url);
        }

        
        /// <summary>
        /// Resolves both paths, then checks the path against the base with a separator appended. So
        /// '../' segments cannot escape, and a sibling like 'tmp/1.0x' does not pass as inside
        /// 'tmp/1.0'. Example: 'tmp/1.0/../a' resolves to 'tmp/a' and returns false.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }

        /// <summary>
        /// Waits 3 seconds before retrying. The retry calls DownloadFile without a downloadKey, so
        /// time for a retried request is not added to the stored total.
        /// </summary>
        private IEnumerator DownloadFail(string url, string downloadFileName, HotFixError error, string errorMsg)
        {
            yield return new WaitForSeconds(3f);
            if (_reloadTime > 0)
            {
                _reloadTime--;
                CDebug.Log(DebugType.ERROR, "[HotFixDownloader DownloadFail] Downlaod file fail, name = {0} _reloadTime = {1}", url, _reloadTime);
                yield return DownloadFile(url, downloadFileName);
            }
            else
            {
                _OnDownloadFail?.Invoke(error, "url = " + url + " errorMsg = " + errorMsg);
            }
        }

        #endregion
        
        #region Update Progressbar
 
        bool _isShowDownloadProgress = false;
        private float _progressSize = 0;
        
        private void StartProgressUpdate()
        {
            // Stopping first keeps at most one progress coroutine running.
            StopProgressUpdate();
            _updateProgressCo = CoroutineProxy.Start(DownloadProgressUpdate());
        }

        private void StopProgressUpdate()
        {
            if (_updateProgressCo != null)
            {
                CoroutineProxy.Stop(_updateProgressCo);
            }

            _updateProgressCo = null;
        }

        private float _totalDownloadTime = 0;
        private IEnumerator DownloadProgressUpdate()
        {
            // Runs once per frame until completed sizes reach the total. Example: with 30 of 100
            // done and the current 20-unit file at 0.5 progress, it reports 40 of 100, or 0.4.
            while (_progressSize < TotalDownloadSize)
            {
                if (_downloadingABMD5Base != null && _downloadingWebRequest != null)
                {
                    float downloadingSize = _downloadingWebRequest.downloadProgress * _downloadingABMD5Base.Size;
                    _OnDownloadProgress1?.Invoke(_progressSize + downloadingSize,TotalDownloadSize);
                    float value = (_progressSize + downloadingSize) / TotalDownloadSize;
                    _OnDownloadProgress2?.Invoke(value);
                }
                yield return null;
            }
        }
        #endregion
    }
}
