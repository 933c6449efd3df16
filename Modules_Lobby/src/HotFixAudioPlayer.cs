/*
 * Plays sound effects and music from audio asset bundles and caches their clips by name. A bundle
 * in persistent storage is preferred over the local one. Play registers a PlayingAudio under a
 * fresh id at once; a coroutine then loads the clip if needed, waits out any delay and takes a
 * pooled AudioSource. Stop runs the finish callback, returns the source to the pool and may mark
 * the clip for unloading. A coroutine started in the constructor stops finished non-looping sounds
 * every second and evicts the longest-stopped clip once more than 20 are waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DummyWorld;
using System;
using System.Linq;
using UnityEngine.Events;
using DG.Tweening;

namespace Modules_Lobby
{
    public class HotFixAudioPlayer : Singleton<HotFixAudioPlayer>
    {
        public const string LOGTAG = "HotFixAudioPlayer";

        /// <summary>
        /// Base volumes start at 0 until ChangeMusicVolume or ChangeSoundVolume sets them, so
        /// anything played before that starts silent.
        /// </summary>
        private float _musicVolume;
        private float _soundVolume;
        /// <summary>
        /// At most 8 idle AudioSource components are kept for reuse; extra ones returned by
        /// RecycleSource are destroyed.
        /// </summary>
        private const int SourcePoolSize = 8;
        /// <summary>
        /// Once more than 20 stopped, non-preloaded clips are waiting in _stopAudioDict, the
        /// periodic check unloads the oldest one per pass.
        /// </summary>
        private const int MaxCacheAudioNum = 20;
        /// <summary>
        /// Multiplier set by DownMusic and UpMusic. It persists, so later ChangeMusicVolume calls
        /// and newly started music are scaled by it too; music volume 0.8 with rate 0.5 plays at
        /// 0.4.
        /// </summary>
        float MusicVolumeRate = 1;
        private GameObject _gameObject;
        /// <summary>
        /// Names of clips that stay cached: they are never stamped for expiry on stop, and they are
        /// the ones UnloadAll releases.
        /// </summary>
        List<string> _preloadList = new List<string>();
        private readonly WaitForSeconds _checkInterval = Yielders.GetWaitForSeconds(1);
        /// <summary>
        /// Keyed by the bundle file name (the last path segment), which is also the second-to-last
        /// segment of a clip name.
        /// </summary>
        Dictionary<string, AssetBundle> _loadedBundleDict = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Every requested sound, keyed by id, from the Play call until Stop. Entries exist before
        /// their clip loads and may have no Source yet.
        /// </summary>
        Dictionary<int, PlayingAudio> _playingAudioDict = new Dictionary<int, PlayingAudio>();
        /// <summary>
        /// Clip cache keyed by the full clip name as passed to Play, e.g. "sfx/ui/click".
        /// </summary>
        Dictionary<string, AudioClip> _loadedClipDict = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Maps a clip name to the Time.time when its last playing request stopped. Removing a name
        /// here on replay protects the clip from eviction.
        /// </summary>
        Dictionary<string, float> _stopAudioDict = new Dictionary<string, float>();
        private Stack<AudioSource> _audioSourcePool = new Stack<AudioSource>();

        /// <summary>
        /// 标记id播放音效
        /// </summary>
        Dictionary<string, int> _dictAudioId = new Dictionary<string, int>();

        /// <summary>
        /// Represents one play request. Ids come from a static counter that starts at 1, so valid
        /// ids are always positive and 0 can signal that nothing was played.
        /// </summary>
        private class PlayingAudio
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public bool IsPause { get; set; }
            public AudioSource Source { get; set; }
            public HotFixAudioType Type { get; set; }
            public UnityAction<bool> FinishCallBack { get; set; }

            static int increment = 0;
            public PlayingAudio(HotFixAudioParms parms, UnityAction<bool> callBack = null)
            {
                Type = parms.type;
                Name = parms.name;
                FinishCallBack = callBack;
                Id = ++increment;
            }
        }

        /// <summary>
        /// Reuses a scene object named NativeAudioPlayer or creates a persistent one; every pooled
        /// AudioSource is added to it. The expiry coroutine starts here, so it runs for the
        /// singleton's whole life.
        /// </summary>
        public HotFixAudioPlayer()
        {
            LobbyLog.Log(LOGTAG, "Creator");

            _gameObject = GameObject.Find("NativeAudioPlayer");
            if (_gameObject == null)
            {
                _gameObject = new GameObject("NativeAudioPlayer");
                _gameObject.AddComponent<DummyWorld.NativeAudioPlayer>();
                GameObject.DontDestroyOnLoad(_gameObject);
            }
            CoroutineProxy.Start(CheckExpiredToUnload());
        }

        /// <summary>
        /// Unloads every loaded bundle together with the assets loaded from it, then empties the
        /// bundle map.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var kv in _loadedBundleDict)
            {
                AssetBundle bundle = kv.Value;
                bundle.Unload(true);
            }
            _loadedBundleDict.Clear();
        }

        /// <summary>
        /// Loads a bundle from persistentDataPath/AssetBundles/&lt;platform folder&gt;/&lt;path&gt;
        /// and returns false if the file is absent or fails to load. The map key is the last path
        /// segment, so "audio/lobby" gives "lobby"; through LoadAssetBundle the path is already
        /// lowercased.
        /// </summary>
        public bool LoadHotFixAssetBundle(string path)
        {
            //去掉文件夹路径
            string[] fileNameSp = path.Split('/');
            string fileName = fileNameSp[fileNameSp.Length - 1];
            string bundlePath = System.IO.Path.Combine(Application.persistentDataPath, "AssetBundles");
            bundlePath = System.IO.Path.Combine(bundlePath, Utils.GetPlatformFolder());
            bundlePath = System.IO.Path.Combine(bundlePath, path);

            if (!System.IO.File.Exists(bundlePath))
            {
                CDebug.Log(DebugType.RED, "hotfix audio assetbundle not exist, path = " + bundlePath);
                return false;
            }

            CDebug.Log(DebugType.RED, "load hotfix audio assetbundle start, path = " + bundlePath);
            if (_loadedBundleDict.ContainsKey(fileName))
            {
                _loadedBundleDict[fileName].Unload(true);
                _loadedBundleDict.Remove(fileName);
                // Cached clips from the replaced bundle are dropped so they reload from the new
                // one. ToList copies the matching keys first, because removing from a dictionary
                // while enumerating it throws.
                foreach (var key in _loadedClipDict.Keys.Where(k => { var sp = k.Split('/'); return sp.Length > 1 && sp[sp.Length - 2].ToLower() == fileName; }).ToList())
                    _loadedClipDict.Remove(key);
            }
            var bundle = AssetBundle.LoadFromFile(bundlePath);
            if (null != bundle)
            {
                _loadedBundleDict.Add(fileName, bundle);
                CDebug.Log(DebugType.RED, "load hotfix audio assetbundle succ");
                return true;
            }
            else
            {
                CDebug.Log(DebugType.RED, "load hotfix audio assetbundle failed, path = " + bundlePath);
                return false;
            }
        }

        /// <summary>
        /// Lowercases the path and does nothing if a bundle with the same file name is already
        /// loaded. It tries the persistent copy first and falls back to the local bundle path only
        /// when that fails. In the editor a missing local file skips loading entirely, even if a
        /// persistent copy exists.
        /// </summary>
        public void LoadAssetBundle(string path)
        {
            path = path.ToLower();
            //去掉文件夹路径
            string[] fileNameSp = path.Split('/');
            string fileName = fileNameSp[fileNameSp.Length - 1];
            if (_loadedBundleDict.ContainsKey(fileName))
                return;

            string bundlePath = AssetBundleManager.GetLocalAssetBundlePath(path);
            if (Application.isEditor && !System.IO.File.Exists(bundlePath))
            {
                return;
            }

            //先加载热更声音资源
            bool hotFixLoadSucc = LoadHotFixAssetBundle(path);
            if (hotFixLoadSucc)
            {
                return;
            }

            CDebug.Log(DebugType.RED, "load local audio assetbundle start, path = " + bundlePath);
            var bundle = AssetBundle.LoadFromFile(bundlePath);

            if (null == bundle)
            {
                CDebug.Log(DebugType.ERROR, "load local audio assetbundle failed, path = " + bundlePath);
            }
            else
            {
                _loadedBundleDict.Add(fileName, bundle);
            }
        }

        /// <summary>
        /// 看下这个声音的AB是否已经加载进来了
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsAudioABLoaded(string name)
        {
            //去掉路径不需要外部传路径
            var nameArr = name.Split('/');
            // Clip names need at least two '/'-separated parts: "sfx/ui/click" checks for bundle
            // "ui".
            string bundleName = nameArr[nameArr.Length - 2].ToLower();
            return _loadedBundleDict.ContainsKey(bundleName);
        }

        /// <summary>
        /// Duplicate names are ignored. A new name is loaded right away if its bundle is already in
        /// memory.
        /// </summary>
        public void AddPreloadAudioName(string name)
        {
            if (_preloadList.Exists(t => t == name))
                return;
            _preloadList.Add(name);
            PreLoadAudio(name);
        }

        /// <summary>
        /// Retries every preload name, for example after bundles have been loaded; names already
        /// cached or whose bundle is missing are skipped.
        /// </summary>
        public void Preload()
        {
            foreach (var name in _preloadList)
            {
                PreLoadAudio(name);
            }
        }

        /// <summary>
        /// Synchronous counterpart of LoadAudioAsync with the same name split and skip rules; it
        /// logs a warning if the bundle lacks the asset.
        /// </summary>
        private void PreLoadAudio(string name)
        {
            if (IsLoaded(name) || !IsAudioABLoaded(name))
                return;

            //去掉路径不需要外部传路径
            var nameArr = name.Split('/');
            string bundleName = nameArr[nameArr.Length - 2].ToLower();
            string audioName = nameArr[nameArr.Length - 1];
            var asset = _loadedBundleDict[bundleName].LoadAsset<AudioClip>(audioName);
            if (null == asset)
            {
                CDebug.Log(DebugType.WARNING, "load audio from assetbundle failed, name=" + name);
                return;
            }
            else
                _loadedClipDict[name] = asset;
        }

        /// <summary>
        /// Lowers playing music to half by default with a 0.2 s fade, so music volume 0.6 fades to
        /// 0.3.
        /// </summary>
        public void DownMusic(float musicVolumeRate = 1 / 2f)
        {
            MusicVolumeRate = musicVolumeRate;
            float fVolume = _musicVolume * MusicVolumeRate;
            TweenMusicVolume(fVolume);
        }

        /// <summary>
        /// Sets the rate back to 1 by default and fades playing music to the base volume.
        /// </summary>
        public void UpMusic(float musicVolumeRate = 1f)
        {
            MusicVolumeRate = musicVolumeRate;
            TweenMusicVolume(_musicVolume * MusicVolumeRate);
        }

        /// <summary>
        /// Fades only sources already assigned. Music that is still loading picks up the stored
        /// rate when PlayInternal sets its volume.
        /// </summary>
        private void TweenMusicVolume(float volume)
        {
            var iter = _playingAudioDict.GetEnumerator();
            while (iter.MoveNext())
            {
                var audio = iter.Current.Value;
                if (audio.Type == HotFixAudioType.Music)
                {
                    if (audio.Source != null)
                    {
                        audio.Source.DOFade(volume, 0.2f);
                    }
                }
            }
        }

        //生命周期到了未播放的卸载
        private IEnumerator CheckExpiredToUnload()
        {
            // Runs once per second. Finished sources are collected first and stopped after the
            // loop, because Stop removes entries from _playingAudioDict and changing it during
            // enumeration would throw.
            List<int> keyToStop = new List<int>();
            while (true)
            {
                //删除超时的声音播放器
                keyToStop.Clear();
                var iter1 = _playingAudioDict.GetEnumerator();
                while (iter1.MoveNext())
                {
                    var audio = iter1.Current.Value;
                    // Paused and looping sounds are kept. Sounds still loading have no Source yet
                    // and are kept too.
                    if (!audio.IsPause && audio.Source != null && !audio.Source.isPlaying && !audio.Source.loop)
                    {
                        keyToStop.Add(iter1.Current.Key);
                    }
                }
                for (int i = 0; i < keyToStop.Count; i++)
                {
                    Stop(keyToStop[i]);
                }

                //删除多余的audio资源
                if (_stopAudioDict.Count > MaxCacheAudioNum)
                {
                    // The search starts from the current time, so only entries stamped strictly
                    // earlier can be chosen. One clip is unloaded per pass, so 23 waiting clips
                    // take three passes to get back to 20.
                    float eldestTime = Time.time;
                    string eldestName = "";
                    var iter2 = _stopAudioDict.GetEnumerator();
                    while (iter2.MoveNext())
                    {
                        if (iter2.Current.Value < eldestTime)
                        {
                            eldestTime = iter2.Current.Value;
                            eldestName = iter2.Current.Key;
                        }
                    }
                    if (!string.IsNullOrEmpty(eldestName))
                    {
                        Unload(eldestName);
                        _stopAudioDict.Remove(eldestName);
                    }
                }
                yield return _checkInterval;
            }
        }

        /// <summary>
        /// 播放引导音效,回调可以绑定延时方法
        /// </summary>
        /// <param name="audioName"></param>
        /// <param name="callBack"></param>
        /// <param name="delay">延时调用</param>
        /// <returns></returns>
        public static int PlayGuide(string name, UnityAction<bool> callBack = null, float delay = 0)
        {
            // The callback runs from Stop, which passes true whether the sound finished, was
            // stopped early or failed to load.
            return Instance.Play(new HotFixAudioParms(name).Delay(delay), callBack);
        }

        public static int DelayPlay(string name, float delay = 0)
        {
            return Instance.Play(new HotFixAudioParms(name).Delay(delay));
        }

        public static int Play(string name)
        {
            return Instance.PlayByName(name);
        }

        /// <summary>
        /// 调用静态方法Play播放
        /// </summary>
        /// <param name="audioName"></param>
        /// <returns></returns>
        public int PlayByName(string name)
        {
            return Play(new HotFixAudioParms(name));
        }

        /// <summary>
        /// Returns 0 and plays nothing for an empty name. Otherwise the request is registered
        /// before any loading, so the returned id can be passed to Stop at once; IsPlaying stays
        /// false until a source is assigned.
        /// </summary>
        public int Play(HotFixAudioParms parms, UnityAction<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(parms.name))
            {
                return 0;
            }

            var audio = new PlayingAudio(parms, callBack);
            _playingAudioDict.Add(audio.Id, audio);
            // Takes the name off the expiry list so its clip is not unloaded while this request is
            // pending.
            OnPlayAudio(audio);

            CoroutineProxy.Start(PlayInternal(audio, parms));
            return audio.Id;
        }

        //声音播放得等资源加载进来
        private IEnumerator PlayInternal(PlayingAudio audio, HotFixAudioParms parms)
        {
            // The clip is looked up or loaded before the delay, so the delay counts from when the
            // clip is ready.
            AudioClip clip;
            if (!_loadedClipDict.TryGetValue(parms.name, out clip))
            {
                yield return LoadAudio(audio.Name);

                // A failed load, such as a missing bundle or asset, ends the request through Stop,
                // which still fires the callback.
                if (!_loadedClipDict.ContainsKey(parms.name) || null == _loadedClipDict[parms.name])
                {
                    Stop(audio.Id);
                    yield break;
                }

                clip = _loadedClipDict[parms.name];
            }

            if (parms.delay > 0)
            {
                yield return Yielders.GetWaitForSeconds(parms.delay);
            }

            //防止未来得及加载就调用了Stop
            if (!_playingAudioDict.ContainsKey(audio.Id))
            {
                yield break;
            }

            // Volume is read here, after any delay: sounds use the sound volume, and music uses
            // the base volume times the current rate.
            float volume = parms.type == HotFixAudioType.Sound ? _soundVolume : _musicVolume * MusicVolumeRate;
            //要播放的声音可能还没load进来
            while (clip == null)
            {
                Stop(audio.Id);
                yield break;
            }

            // Waits frame by frame until the clip's audio data has loaded before assigning it.
            while (clip.loadState != AudioDataLoadState.Loaded)
            {
                yield return null;
            }

            // Pooled sources stay disabled and are enabled only here, after the clip, loop and
            // volume are set.
            AudioSource source = RetriveSource();
            source.clip = clip;
            source.loop = parms.loop;
            source.volume = volume;
            source.enabled = true;
            source.Play();
            audio.Source = source;
        }

        /// <summary>
        /// Public wrapper so callers can yield on loading a clip into the cache.
        /// </summary>
        public IEnumerator LoadAudio(string name)
        {
            yield return LoadAudioAsync(name);
        }

        //异步加载
        private IEnumerator LoadAudioAsync(string name)
        {
            // Does nothing if the clip is already cached. If its bundle is not loaded the name
            // stays uncached, which PlayInternal treats as a failed load.
            if (IsLoaded(name) || !IsAudioABLoaded(name))
            {
                yield break;
            }

            //去掉路径不需要外部传路径
            var nameArr = name.Split('/');
            string bundleName = nameArr[nameArr.Length - 2].ToLower();
            string audioName = nameArr[nameArr.Length - 1];
            var request = _loadedBundleDict[bundleName].LoadAssetAsync<AudioClip>(audioName);
            yield return request;
            if (null != request.asset)
            {
                _loadedClipDict[name] = request.asset as AudioClip;
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="id"></param>
        public void Stop(int id)
        {
            // Ids of 0 or below, such as the result of Play with an empty name, are ignored. An
            // unknown id does nothing and fires no callback.
            if (id <= 0)
                return;

            PlayingAudio audio;
            if (_playingAudioDict.TryGetValue(id, out audio))
            {
                if (null != audio.FinishCallBack)
                {
                    // The argument is always true.
                    audio.FinishCallBack(true);
                }
                // Source is still null for a sound that never started; RecycleSource ignores null.
                RecycleSource(audio.Source);
                _playingAudioDict.Remove(id);

                // Runs after the removal so the scan in OnStopAudio does not find this request
                // itself.
                OnStopAudio(audio);
            }
        }

        public bool Pause(int id)
        {
            return PauseAudio(id, true);
        }

        public bool UnPause(int id)
        {
            return PauseAudio(id, false);
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pause"></param>
        /// <returns></returns>
        private bool PauseAudio(int id, bool pause)
        {
            // Fails for unknown ids and for sounds whose source is not assigned yet. Setting
            // IsPause keeps a paused sound from being treated as finished by the periodic check.
            if (id <= 0 || !_playingAudioDict.ContainsKey(id))
                return false;

            PlayingAudio audio = _playingAudioDict[id];
            if (audio == null || null == audio.Source)
                return false;

            if (pause)
                audio.Source.Pause();
            else
                audio.Source.UnPause();

            audio.IsPause = pause;
            return true;
        }

        /// <summary>
        /// 通过名称停止播放
        /// </summary>
        /// <param name="audioName"></param>
        public void StopByName(string audioName)
        {
            // Ids are collected first and stopped afterwards, because Stop removes entries from
            // the dictionary being scanned.
            List<int> tarKeys = new List<int>();
            var iter = _playingAudioDict.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value.Name == audioName)
                {
                    tarKeys.Add(iter.Current.Key);
                }
            }

            var listIter = tarKeys.GetEnumerator();
            while (listIter.MoveNext())
            {
                Stop(listIter.Current);
            }
        }

        /// <summary>
        /// 停止所有 除了......
        /// </summary>
        /// <param name="audioName"></param>
        public void StopAll(string audioName)
        {
            // Stops every request whose name differs from audioName; every instance of that name
            // keeps playing.
            List<int> tarKeys = new List<int>();
            var iter = _playingAudioDict.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value.Name != audioName)
                {
                    tarKeys.Add(iter.Current.Key);
                }
            }

            var listIter = tarKeys.GetEnumerator();
            while (listIter.MoveNext())
            {
                Stop(listIter.Current);
            }
        }

        public void StopAll()
        {
            List<int> tarKeys = new List<int>();
            var iter = _playingAudioDict.GetEnumerator();
            while (iter.MoveNext())
            {
                tarKeys.Add(iter.Current.Key);
            }

            var listIter = tarKeys.GetEnumerator();
            while (listIter.MoveNext())
            {
                Stop(listIter.Current);
            }
        }

        public void UnloadAll()
        {
            // Clears all expiry stamps, then unloads only clips in the preload list; other cached
            // clips stay in _loadedClipDict.
            _stopAudioDict.Clear();
            List<string> temp = new List<string>();
            var clipIter = _loadedClipDict.GetEnumerator();
            while (clipIter.MoveNext())
            {
                if (_preloadList.Exists(t => t == clipIter.Current.Key))
                {
                    temp.Add(clipIter.Current.Key);
                }
            }

            var tempIter = temp.GetEnumerator();
            while (tempIter.MoveNext())
            {
                Unload(tempIter.Current);
            }
        }

        /// <summary>
        /// Removes the clip from the cache and releases it with Resources.UnloadAsset. Unknown
        /// names do nothing.
        /// </summary>
        private void Unload(string name)
        {
            AudioClip clip;
            if (_loadedClipDict.TryGetValue(name, out clip))
            {
                _loadedClipDict.Remove(name);
                Resources.UnloadAsset(clip);
            }
        }

        private bool IsLoaded(string name)
        {
            return _loadedClipDict.ContainsKey(name);
        }

        /// <summary>
        /// 声音将被播放
        /// </summary>
        /// <param name="audio"></param>
        private void OnPlayAudio(PlayingAudio audio)
        {
            if (_stopAudioDict.ContainsKey(audio.Name))
                _stopAudioDict.Remove(audio.Name);
        }

        /// <summary>
        /// 声音将停止
        /// </summary>
        /// <param name="audio"></param>
        private void OnStopAudio(PlayingAudio audio)
        {
            // Marks a clip as a candidate for unloading only if it is not preloaded, is cached and
            // has no remaining request with the same name. With two overlapping plays of one clip,
            // the time recorded is when the second one stops.
            if (_preloadList.Exists(t => t == audio.Name))
                return;
            if (!_loadedClipDict.ContainsKey(audio.Name))
                return;

            var iter = _playingAudioDict.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value.Name == audio.Name)
                    return;
            }

            _stopAudioDict[audio.Name] = Time.time;
        }

        private AudioSource RetriveSource()
        {
            AudioSource source;

            // Pooled sources are reused last-in first-out. New ones are added to the shared game
            // object and start disabled.
            if (_audioSourcePool.Count > 0)
            {
                source = _audioSourcePool.Pop();
            }
            else
            {
                source = _gameObject.AddComponent<AudioSource>();
                source.enabled = false;
            }
            return source;
        }

        private void RecycleSource(AudioSource source)
        {
            if (null == source)
                return;

            // When 8 sources are already pooled, the returned one is destroyed instead of kept.
            if (_audioSourcePool.Count >= SourcePoolSize)
            {
                MonoBehaviour.Destroy(source);
                return;
            }

            source.enabled = false;
            source.clip = null;

            _audioSourcePool.Push(source);
        }

        public void ChangeSoundVolume(float volume)
        {
            _soundVolume = volume;
            ChangeAudioVolume(volume, HotFixAudioType.Sound);
        }

        /// <summary>
        /// Stores the base volume and applies it times the current rate, so 1.0 after DownMusic()
        /// sets playing music to 0.5.
        /// </summary>
        public void ChangeMusicVolume(float musicVolume)
        {
            _musicVolume = musicVolume;
            ChangeAudioVolume(musicVolume * MusicVolumeRate, HotFixAudioType.Music);
        }

        //更改声音类型的音量
        private void ChangeAudioVolume(float volume, HotFixAudioType audioType)
        {
            var iter = _playingAudioDict.GetEnumerator();
            while (iter.MoveNext())
            {
                var audio = iter.Current.Value;
                if (audio.Type == audioType)
                {
                    if (audio.Source != null)
                    {
                        audio.Source.volume = volume;
                    }
                }
            }
        }

        //获取Music音量
        public float GetMusicVolume()
        {
            float volume = 0;
            var iter = _playingAudioDict.GetEnumerator();
            // Returns the volume of the last music request with a source met in dictionary order,
            // or 0 if there is none. During a fade this is the mid-fade value.
            while (iter.MoveNext())
            {
                var audio = iter.Current.Value;
                if (audio.Type == HotFixAudioType.Music)
                {
                    if (audio.Source != null)
                    {
                        volume = audio.Source.volume;
                    }
                }
            }
            return volume;
        }

        //获取音效时长 单位s
        public float GetAudioClipDuration(string name)
        {
            // Returns 0 for a clip that is not yet cached.
            if (!_loadedClipDict.ContainsKey(name))
                return 0;
            return _loadedClipDict[name].length;
        }

        /// <summary>
        /// 播放声音不播放重叠声音(遍历所有声音,如果不存在这个声音,播,如果存在正在播放,什么也不做,如果存在不播放,stop后再播)
        /// </summary>
        public void PlayWithoutCover(string audioName)
        {
            // Starts a new play when the name has no remembered id or that id is not playing. Not
            // playing includes stopped, still-loading and paused sounds.
            if (!_dictAudioId.ContainsKey(audioName) || !IsPlaying(_dictAudioId[audioName]))
            {
                _dictAudioId[audioName] = Play(audioName);
            }
        }

        public void PlayObvious(string audioName)
        {
            // Ducks music to half for this sound and restores rate 1 when the sound's Stop runs,
            // whether or not the sound played.
            DownMusic();
            Play(new HotFixAudioParms(audioName), succ =>
            {
                UpMusic();
            });
        }

        /// <summary>
        /// 声音是否正在播放
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsPlaying(int id)
        {
            PlayingAudio audio;
            if (_playingAudioDict.TryGetValue(id, out audio))
            {
                return audio != null && audio.Source != null && audio.Source.isPlaying;
            }
            return false;
        }
    }
}
