/*
 * Reads device facts: whether an iOS device is an iPad, the graphics API version string, and
 * memory figures. On Android the memory figures come from Java calls through AndroidJavaObject.
 * When those calls fail or the platform is not Android, GetTotalMemory falls back to Unity's
 * systemMemorySize. The other two memory methods return -1 in those cases.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
namespace Modules_Lobby
{
    public class CommonUtils
    {
        /// <summary>
        /// True only for the iOS player with a device model starting with "ipad", compared after
        /// lower-casing and trimming; the editor and Android give false.
        /// </summary>
        public static bool IsPad()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string modelStr = SystemInfo.deviceModel.ToLower().Trim();
                if (modelStr.StartsWith("ipad"))
                {
                    return true;
                }
            }
            return false;
        }
        public static string GetOpenGL()
        {
            return SystemInfo.graphicsDeviceVersion;
        }
        public static string GetTotalMemory()
        {
            try
            {
                // Reads only the first line of /proc/meminfo, which on Linux has the form
                // "MemTotal: 3825676 kB".
                AndroidJavaObject fileReader = new AndroidJavaObject("java.io.FileReader", "/proc/meminfo");
                AndroidJavaObject bufferedReader = new AndroidJavaObject("java.io.BufferedReader", fileReader, 2048);
                string cpu = bufferedReader.Call<string>("readLine");
                Debug.Log("mline= " + cpu);
                bufferedReader.Call("close");
                //读取mem
                cpu = cpu.Substring(cpu.IndexOf("MemTotal:"));
                cpu = Regex.Match(cpu, @"(\d+)").Groups[1].Value;
                // Takes the first run of digits and integer-divides by 1000, so "MemTotal: 3825676
                // kB" becomes "3825".
                int mem = int.Parse(cpu) / 1000;
                return mem.ToString();
            }
            catch (Exception e)
            {
                // Used when any Java call or parsing step throws, including every platform other
                // than Android; Unity reports this value in megabytes.
                int mem = SystemInfo.systemMemorySize;
                return mem.ToString();
            }
        }
        /// <summary>
        /// 获取当前Pss内存
        /// </summary>
        /// <returns></returns>
        public static int GetUsedPssMemory()
        {
            // -1 is returned when the platform is not Android or any Java call throws.
            int m = -1;
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    // Each using block disposes its Java reference in reverse order once the
                    // nested calls finish.
                    using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            using (AndroidJavaObject application = activity.Call<AndroidJavaObject>("getApplication"))
                            {
                                using (AndroidJavaObject am = application.Call<AndroidJavaObject>("getSystemService", "activity"))
                                {
                                    using (AndroidJavaObject process = new AndroidJavaClass("android.os.Process"))
                                    {
                                        int pid = process.CallStatic<int>("myPid");
                                        // Passing a single pid yields a one-element array;
                                        // getTotalPss reports kilobytes, so 153600 becomes 150
                                        // after integer division by 1024.
                                        AndroidJavaObject[] p = am.Call<AndroidJavaObject[]>("getProcessMemoryInfo",new int[] { pid });
                                        AndroidJavaObject info = p[0];
                                        int memInfo = info.Call<int>("getTotalPss");
                                        m = memInfo / 1024;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }

            return m;
        }
        /// <summary>
        /// 获取可用内存
        /// </summary>
        /// <returns></returns>
        public static int GetRemainMemory()
        {
            int m = -1;
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            using (AndroidJavaObject application = activity.Call<AndroidJavaObject>("getApplication"))
                            {
                                using (AndroidJavaObject am = application.Call<AndroidJavaObject>("getSystemService", "activity"))
                                {
                                    // The MemoryInfo object is filled in place by getMemoryInfo;
                                    // availMem is in bytes, so dividing by 1024 gives kibibytes,
                                    // e.g. 2147483648 becomes 2097152.
                                    AndroidJavaObject outInfo = new AndroidJavaObject("android.app.ActivityManager$MemoryInfo");
                                    am.Call("getMemoryInfo", outInfo);
                                    long avaliMem = outInfo.Get<long>("availMem");
                                    m = (int)(avaliMem / 1024);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }

            return m;
        }
    }
}
