/*
 * Loads remote images as sprites and caches each one by its original URL for the life of the
 * process. LoadImage rejects empty URLs. DownloadTexture then serves the cache or downloads the
 * CDN-formatted URL, retrying on failure before calling the failure callback.
 */
using DummyWorld;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Modules_Lobby
{
    public class LoadImageCache
    {
        private const int MAX_RESET_COUNT = 3;
        /// <summary>
        /// No entry is ever removed, so repeated calls with one URL reuse the same Sprite.
        /// </summary>
        private static Dictionary<string, Sprite> _imageCacheList = new Dictionary<string, Sprite>();
        public static void LoadImage(string url, Action<Sprite, string> succeCallback = null, Action failCallback = null)
        {
            if (string.IsNullOrEmpty(url))
            {
                failCallback?.Invoke();
                return;
            }
            DownloadTexture(url, 0, succeCallback, failCallback);
        }

        private static void DownloadTexture(string url, int count, Action<Sprite, string> succeCallback = null, Action failCallback = null)
        {
            if (_imageCacheList.ContainsKey(url))
            {
                succeCallback?.Invoke(_imageCacheList[url], url);
                return;
            }
            DownloadHelper.Instance.DownloadTexture(NetUtils.FormatCdnUrl(url), (texture, _url) =>
            {
                // Ignores any callback whose URL differs from this request's formatted URL.
                if (_url != NetUtils.FormatCdnUrl(url)) return;
                if (texture != null)
                {
                    // Another request for the same URL may have cached it first; that sprite is
                    // reused.
                    if (!_imageCacheList.ContainsKey(url))
                        _imageCacheList.Add(url, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                    succeCallback?.Invoke(_imageCacheList[url], url);
                }
                else
                {
                    // count starts at 0 and a retry happens while it is below 3, so a URL gets up
                    // to four attempts before failCallback runs.
                    if (count < MAX_RESET_COUNT)
                    {
                        DownloadTexture(url, count + 1, succeCallback, failCallback);
                        return;
                    }
                    failCallback?.Invoke();
                }
            }, 20);
        }
    }
}
