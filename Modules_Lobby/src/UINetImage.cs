/*
 * Wraps a UI Image that shows a sprite loaded from a URL through LoadImageCache, with an optional
 * default sprite. The last requested URL is kept in _url, and a load callback applies only when
 * its URL still matches it, so an older request that finishes late cannot overwrite a newer one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UINetImage
    {
        public GameObject gameObject;
        public Transform transform;

        Image _image;
        string _url;
        Sprite _defaultSprite;
        bool _setNativeSize = false;
        public Action<Sprite, string> OnFinish;

        public UINetImage(Image image, bool isNativeSize = false, Sprite defaultSprite = null)
        {
            _image = image;
            gameObject = image.gameObject;
            transform = image.transform;
            _setNativeSize = isNativeSize;
            _defaultSprite = defaultSprite;
        }

        public void SetNativeSize()
        {
            _setNativeSize = true;
        }

        public void ShowImage(string url)
        {
            if (_image == null)
            {
                return;
            }
            // An empty URL clears _url, which makes pending loads drop their results. Without a
            // default sprite, the current sprite and active state are left as they are.
            if (string.IsNullOrEmpty(url))
            {
                _url = "";
                if (_defaultSprite != null)
                {
                    _image.sprite = _defaultSprite;
                    gameObject.SetActive(true);
                }
                return;
            }
            _url = url;

            LoadImageCache.LoadImage(_url, (sprite, resUrl) =>
            {
                if (_url == resUrl)
                {
                    if (sprite != null)
                    {
                        _image.sprite = sprite;
                    }
                    else
                    {
                        // A failed load, which returns a null sprite, falls back to the default
                        // sprite if one was given; OnFinish still fires with the null sprite.
                        if (_defaultSprite != null)
                        {
                            _image.sprite = _defaultSprite;
                        }
                    }
                    if (_setNativeSize)
                    {
                        _image.SetNativeSize();
                    }
                    gameObject.SetActive(true);
                    OnFinish?.Invoke(sprite, url);
                }
            });
        }

        public void SetSprite(Sprite sprite)
        {
            // Clearing _url makes any load still in flight discard its result.
            _url = "";
            _image.sprite = sprite;
            if (_setNativeSize)
            {
                _image.SetNativeSize();
            }
        }
    }
}
