// Stand-in for the Unity engine (not Unity's code): AssetBundle, Resources and the Profiler's memory query.
// Missing art: a bundle file that exists loads as a bundle whose assets are blank placeholders named as asked
// (an AudioClip lasts AssetBundle.NominalClipLength seconds); the file's bytes are not read. A missing file
// gives null, as does loading a file that is already loaded. A bundle hands out one asset per name and type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        /// <summary>The length of a clip loaded from a bundle (the audio itself is not shipped).</summary>
        public const float NominalClipLength = 1f;

        static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>();
        readonly Dictionary<(string, Type), Object> _assets = new Dictionary<(string, Type), Object>();
        readonly string _path;

        AssetBundle(string path)
        {
            _path = path;
            name = Path.GetFileName(path);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var full = Path.GetFullPath(path);
            if (s_loaded.ContainsKey(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            return s_loaded[full] = new AssetBundle(full);
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (_assets.TryGetValue((name, type), out var asset) && asset != null)
            {
                if (asset is AudioClip c) c.loadState = AudioDataLoadState.Loaded;
                return asset;
            }
            asset = Placeholder(name, type);
            if (asset != null) _assets[(name, type)] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            EngineLoop.Post(() =>
            {
                request.asset = Destroyed ? null : LoadAsset(name, typeof(T));
                request.Complete();
            });
            return request;
        }

        /// <summary>Unloads the bundle; with true its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var asset in _assets.Values) DestroyImmediate(asset);
            _assets.Clear();
            s_loaded.Remove(_path);
            Destroyed = true;
        }

        static Object Placeholder(string name, Type type)
        {
            if (type == typeof(AudioClip)) return new AudioClip(name, NominalClipLength);
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)
                || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                Debug.LogError("AssetBundle stand-in: no placeholder for an asset of type " + type.Name);
                return null;
            }
            var o = (Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, loaded assets included (objects live until collected).</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.Live().Where(type.IsInstanceOfType).ToArray();

        /// <summary>Frees an asset's data: a clip goes to Unloaded until its bundle loads it again.
        /// Other assets hold no data here.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is AudioClip c) c.loadState = AudioDataLoadState.Unloaded;
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>The native memory an object holds: a texture's pixels at 4 bytes each; other objects hold none here.</summary>
        public static long GetRuntimeMemorySizeLong(Object o) => o is Texture t ? (long)t.width * t.height * 4 : 0;
    }
}
