/*
 * Static helpers for the hot-fix flow: comparing dotted version strings, listing remote ABMD5
 * entries that the local manifest lacks or records with another hash, and checking a downloaded
 * file's hash against the remote manifest. GetDiffMD5File picks the files to fetch, and MD5Check
 * verifies each file afterwards against the same remote ABMD5. ModuleDownloadData bundles a module
 * name with progress and completion callbacks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Modules_HotFix
{
    class ModuleDownloadData
    {
        public string moduleName;
        public Action<float> OnProgress;
        public Action<bool> OnComplete;
    }

    class HotFixUtils
    {

        // 版本是否低于某版本
        public static bool versionLowerToOrigin(string local, string origin)
        {
            // Parts are compared as integers, so "1.10" is higher than "1.9". int.Parse throws
            // FormatException on any non-numeric part, such as "1.0a".
            string[] localArr = local.Split('.');
            string[] originArr = origin.Split('.');
            bool isLower = false;
            // When the part counts differ and the shared leading parts are equal, the longer
            // version is higher. So "1.2" against "1.2.0" returns true, and "1.2.0" against "1.2"
            // returns false.
            if (localArr.Length != originArr.Length)
            {
                int n = Math.Min(localArr.Length, originArr.Length);
                for (int i = 0; i < n; i++)
                {
                    if (int.Parse(localArr[i]) < int.Parse(originArr[i]))
                    {
                        return true;
                    }
                    else if (int.Parse(localArr[i]) > int.Parse(originArr[i]))
                    {
                        return false;
                    }
                }

                return originArr.Length > localArr.Length;
            }
            else
            {
                // If the counts are equal and every part matches, isLower stays false, so
                // identical versions are not reported as lower.
                for (int i = 0; i < localArr.Length; i++)
                {
                    if (int.Parse(localArr[i]) < int.Parse(originArr[i]))
                    {
                        isLower = true;
                        break;
                    }
                    else if (int.Parse(localArr[i]) > int.Parse(originArr[i]))
                    {
                        isLower = false;
                        break;
                    }
                }

                return isLower;
            }


        }

        /// <summary>
        /// 比较两个ABMD5文件返回不同文件读取路径
        /// </summary>
        public static List<ABMD5Base> GetDiffMD5File(ABMD5 originABMD5, ABMD5 localABMD5)
        {
            // Each remote entry is searched for linearly in the local list, so the cost grows with
            // the product of both sizes. Entries that exist only locally are never reported.
            List<ABMD5Base> diffMd5FileList = new List<ABMD5Base>();
            foreach (var originMd5f in originABMD5.ABMD5FileList)
            {
                // md5文件本身不需要下载
                if (originMd5f.RelativePath.Contains("ABMD5.bytes"))
                {
                    continue;
                }
                bool isFind = false;
                foreach (var localmd5f in localABMD5.ABMD5FileList)
                {
                    if (localmd5f.RelativePath == originMd5f.RelativePath)
                    {
                        isFind = true;
                        if (localmd5f.MD5 != originMd5f.MD5)
                        {
                            diffMd5FileList.Add(originMd5f);
                            CDebug.Log(DebugType.Default,
                                "[HotFixUtils GetDiffMD5File] diff file relative path:{0}", originMd5f.RelativePath);

                        }
                        break;
                    }
                }
                // A remote entry with no local counterpart is new and must be downloaded.
                if (!isFind)
                {
                    diffMd5FileList.Add(originMd5f);
                }
            }

            return diffMd5FileList;
        }

        /// <summary>
        /// MD5校验
        /// </summary>
        public static bool MD5Check(ABMD5 abmd5, string relativePath, string filePath)
        {
            // A missing or empty remote manifest fails every check instead of passing it.
            if (abmd5 == null || abmd5.ABMD5FileList.Count <= 0)
            {
                CDebug.Log(DebugType.Error, "远程MD5没有获取，无法校验！");
                return false;
            }

            foreach (var md5f in abmd5.ABMD5FileList)
            {
                if (md5f.RelativePath == relativePath)
                {
                    // The hash of the file on disk is compared with the manifest value by plain
                    // string equality, so both sides must use the same text format.
                    string md5 = MD5Manager.BuildFileMd5(filePath);
                    if (md5f.MD5 == md5)
                        return true;
                    else
                    {
                        CDebug.Log(DebugType.Error, "文件md5校验失败，file relativePath:[" +
                                                                   relativePath +
                                                                   "] origin md5:[" + md5f.MD5 +
                                                                   "] download md5:[" + md5 + "]");
                        return false;
                    }
                }
            }

            // A relativePath that does not appear in the manifest also fails, and nothing is
            // logged.
            return false;
        }

    }
}
