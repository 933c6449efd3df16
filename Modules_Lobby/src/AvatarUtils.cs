/*
 * Holds a process-wide cache of downloaded avatar sprites keyed by path, filled by
 * Avatar.DownloadTexture and read by Avatar.BindData. Init must run before any other call, since
 * it creates the dictionary; once the cache holds 1024 entries, the next insert first drops 20.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace Modules_Lobby {
    // 头像管理器
    public class AvatarUtils : Singleton<AvatarUtils>
    {
        private Dictionary<string,Sprite> _avatarSpriteCache;
        private int _avatarSpriteCacheMaxCount;
        private int _removeCount;

        public void Init()
        {
            _avatarSpriteCache = new Dictionary<string, Sprite>();
            _avatarSpriteCacheMaxCount = 1024;
            _removeCount = 20;
        }

        /// <summary>
        /// Eviction runs before the existence check, so it can happen even when name is already
        /// present. Example: at 1024 entries, 20 are removed and then the new one is added, leaving
        /// 1005.
        /// </summary>
        public void CacheAvatarSprite(string name,Sprite s)
        {
            CheckCacheIsOverflow();
            if (!CheckAvatarSpriteIsExist(name))
            {
                _avatarSpriteCache.Add(name,s);
            }
        }

        /// <summary>
        /// Throws for an unknown name, so callers check CheckAvatarSpriteIsExist first.
        /// </summary>
        public Sprite GetCacheAvatarSprite(string name)
        {
            return _avatarSpriteCache[name];
        }

        public bool CheckAvatarSpriteIsExist(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            else
            {
                return _avatarSpriteCache.ContainsKey(name);
            }
        }

        private void CheckCacheIsOverflow()
        {
            if (_avatarSpriteCache.Count >= _avatarSpriteCacheMaxCount)
            {
                int count = 0;
                // Keys are copied so that entries can be removed while iterating; which 20 are
                // removed depends on the dictionary's enumeration order.
                var keys = new List<string>(_avatarSpriteCache.Keys);
                foreach (var key in keys)
                {
                    _avatarSpriteCache.Remove(key);
                    count++;
                    if (count >= _removeCount)
                    {
                        break;
                    }
                }
            }
        }
    }
}
