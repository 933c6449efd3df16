/*
 * Plays a one-shot magic emoji effect: a Spine animation travels from one local point to another,
 * bursts, plays a sound and then destroys its own GameObject. Init must run before
 * PlayMagicAnimation, because it fetches the ObjectCache and the spine child that every animation
 * path uses. PlayMagicAnimation loads the skeleton data for the magic index. It routes Tomato and
 * Bomb to their own motion, and every other type takes the general straight-line move. Each path
 * calls moveCompleteCallback when travel ends, and calls completeCallback after the burst
 * animation finishes and the object is destroyed.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using System;
using ValleZo;
using DG.Tweening;

namespace Modules_Lobby
{
    public class MagicEmoji
    {
        /// <summary>
        /// Rebuilt on every play by adding a new SkeletonGraphic component to the spine child.
        /// </summary>
        private SkeletonGraphic _magicSpine;
		private ObjectCache _assetCache;
        private SkeletonDataAsset _skeletonData;
        private GameObject _magicSpineGameObject;
        private Transform _magicTransform;
        public Transform transform { get { return _magicTransform; } set { _magicTransform = value; } }
		public GameObject gameObject {get { return transform.gameObject; } }


        /// <summary>
        /// Maps each magic type to its burst sound. Applause reuses the like clip, and a type
        /// absent here plays no burst sound.
        /// </summary>
        private Dictionary<MagicType, string> _magicAudioNameConfig = new Dictionary<MagicType, string>()
        {
            {MagicType.Kiss,"MagicAudios/magic_kiss.ogg"},
            {MagicType.Like,"MagicAudios/magic_like.ogg"},
            {MagicType.Rose,"MagicAudios/magic_rose.ogg"},
            {MagicType.Beer,"MagicAudios/magic_beer.ogg"},
            {MagicType.Tomato,"MagicAudios/magic_tomato.ogg"},
            {MagicType.Bomb,"MagicAudios/magic_bomb.ogg"},  
            {MagicType.Applause,"MagicAudios/magic_like.ogg"}                                  
        };

        public MagicEmoji(Transform t)
        {
            _magicTransform = t;
        }

        public void Init()
        {
            // The ObjectCache on the same object supplies the skeleton data that
            // PlayMagicAnimation looks up by name.
            _assetCache = transform.GetComponent<ObjectCache>();

            // Transform.Find returns null when the child is missing, so this line throws if the
            // object has no child named magic_spine_anim.
            _magicSpineGameObject = transform.Find("magic_spine_anim").gameObject; 
        }


        public void PlayMagicAnimation(Vector2 fromPoint ,Vector2 toPoint,int magicIndex,Action completeCallback = null,Action moveCompleteCallback = null)
        {
            // The asset name is "Magic" plus the index, e.g. index 3 looks up "Magic3". The lookup
            // happens before the index is validated.
            _skeletonData = _assetCache.GetSkeletonData("Magic" + magicIndex);

            CDebug.Log(DebugType.Lobby,"[MagicEmoji PlayMagicAnimation] fromPoint = {0} {1} {2} skeletonData = {3}",fromPoint,toPoint,magicIndex,_skeletonData);

            // An index of zero or below, or a missing asset, ends the call silently: neither
            // callback is invoked and the object is left in place.
            if(magicIndex <= 0 || _skeletonData == null)
                return;

            switch((MagicType)magicIndex)
            {
                case MagicType.Tomato:
                // Tomato and Bomb have dedicated trajectories; every other type, including
                // Applause, uses the general straight move.
                PalyMagicTomatoAnimation(fromPoint,toPoint,magicIndex,3f,completeCallback,moveCompleteCallback);
                break;
                case MagicType.Bomb:
                PlayMagicBombAnimation(fromPoint,toPoint,magicIndex,3f,completeCallback,moveCompleteCallback);
                break;
                default:
                PlayMagicGeneralAnimation(fromPoint,toPoint,magicIndex,3f,completeCallback,moveCompleteCallback);
                break;
            }            
        }

        private void PlayMagicGeneralAnimation(Vector2 fromPoint ,Vector2 toPoint,int magicIndex,float animationTime,Action completeCallback = null,Action moveCompleteCallback = null)
        {
            MagicType magicIdx = (MagicType)magicIndex;

            CDebug.Log(DebugType.Lobby,"[MagicEmoji PlayMagicGeneralAnimation] fromPoint = {0} {1} {2}",fromPoint,toPoint,magicIndex);
            // Starts at fromPoint. The tween later moves the same transform, so both points are in
            // its parent's local space.
            transform.localPosition = fromPoint;
            float distance = Vector2.Distance(fromPoint,toPoint);
            // Duration scales with distance at 1280 units per second, e.g. a 640-unit trip takes
            // 0.5 s.
            float dur = distance / 1280;
            _magicSpineGameObject.SetActive(true); 
            // A fresh material with the Spine/SkeletonGraphic shader is created for each play.
            _magicSpine = SkeletonGraphic.AddSkeletonGraphicComponent(_magicSpineGameObject, _skeletonData, new Material(Shader.Find("Spine/SkeletonGraphic")));

            _magicSpine.AnimationState.SetAnimation(0, "play", false);

            // Travel starts after a 0.25 s delay with an OutCubic ease, so most of the distance is
            // covered early.
            transform.DOLocalMove(toPoint, dur).SetEase(Ease.OutCubic).SetDelay(0.25f).OnComplete(() =>
            {
                moveCompleteCallback?.Invoke();

                // A 0.1 s pause separates arrival from the burst.
                ValleZo.CoroutineProxy.Start(DelayTime(0.1f,()=>{

                    // Plays boom once. Its Complete handler hides the spine, destroys the whole
                    // emoji object and only then notifies the caller.
                    _magicSpine.AnimationState.SetAnimation(0, "boom", false).Complete += (evt) =>
                    {
                        _magicSpine.gameObject.SetActive(false);
                        GameObject.Destroy(_magicTransform.gameObject);

                        completeCallback?.Invoke();
                    };                      
                    // The burst sound starts together with the boom animation, not after it.
                    PlayMagicSound(magicIdx);


                }));
           

            });
        }

        private void PlayMagicBombAnimation(Vector2 fromPoint ,Vector2 toPoint,int magicIndex,float animationTime,Action completeCallback = null,Action moveCompleteCallback = null)
        {
            MagicType magicIdx = (MagicType)magicIndex;

            CDebug.Log(DebugType.Lobby,"[MagicEmoji PlayMagicBombAnimation] fromPoint = {0} {1} {2}",fromPoint,toPoint,magicIndex);

            _magicSpineGameObject.SetActive(true); 
            transform.localPosition = fromPoint;
            float distance = Vector2.Distance(fromPoint,toPoint);
            // Bomb travel has a fixed 1 s duration whatever the distance.
            float dur = 1f;
            _magicSpine = SkeletonGraphic.AddSkeletonGraphicComponent(_magicSpineGameObject, _skeletonData, new Material(Shader.Find("Spine/SkeletonGraphic")));

            // fly loops while the bomb is in the air, alongside its own flight sound.
            _magicSpine.AnimationState.SetAnimation(0, "fly", true);

            HotFixAudioPlayer.Play("MagicAudios/magic_bomb_fly.ogg");


            // Only local Y is tweened, toward 720 minus the target y (a target y of 200 gives
            // 520), after a 0.2 s delay. X stays at fromPoint.x until the snap below.
            transform.DOLocalMoveY(720 - toPoint.y, dur).SetEase(Ease.OutCubic).SetDelay(0.2f).OnComplete(() =>
            {
                moveCompleteCallback?.Invoke();

                // Requires a CanvasGroup on the emoji. It is made invisible for 0.2 s while the
                // object jumps to toPoint and the boom starts.
                transform.GetComponent<CanvasGroup>().alpha = 0;

                ValleZo.CoroutineProxy.Start(DelayTime(0.2f,()=>{

                    transform.GetComponent<CanvasGroup>().alpha = 1;
                }));

                // Snaps to the real target so the burst plays at toPoint.
                transform.localPosition = toPoint;

                // boom is set to loop, so Complete fires at the end of its first pass; the handler
                // destroys the object there.
                _magicSpine.AnimationState.SetAnimation(0, "boom", true).Complete += (evt) =>
                {
                    _magicSpineGameObject.SetActive(false);
                    GameObject.Destroy(_magicTransform.gameObject);

                    completeCallback?.Invoke();
                };                      
                PlayMagicSound(magicIdx);

            });
        }

        private void PalyMagicTomatoAnimation(Vector2 fromPoint ,Vector2 toPoint,int magicIndex,float animationTime,Action completeCallback = null,Action moveCompleteCallback = null)
        {
            MagicType magicIdx = (MagicType)magicIndex;

            

            _magicSpineGameObject.SetActive(true);

            transform.localPosition = fromPoint;


            float distance = Vector2.Distance(fromPoint,toPoint);
             

            // Tomato flight lasts a fixed 0.5 s.
            float dur = 0.5f;

            // The curve passes through a midpoint raised by 16% of the distance, e.g. from (0,0)
            // to (400,0) the apex point is (200,64), which gives an arc into toPoint.
            Vector3[] path = new Vector3[]{
           new Vector3((fromPoint.x + toPoint.x) * 0.5f,(fromPoint.y + toPoint.y) * 0.5f + distance * 0.16f),
            toPoint
            }; 



            _magicSpine = SkeletonGraphic.AddSkeletonGraphicComponent(_magicSpineGameObject, _skeletonData, new Material(Shader.Find("Spine/SkeletonGraphic")));

            _magicSpine.AnimationState.SetAnimation(0, "play", false);

            HotFixAudioPlayer.Play("MagicAudios/magic_tomato_fly.ogg");

            // A CatmullRom path through the two points with resolution 10. InQuart makes the throw
            // start slow and accelerate into the hit.
            transform.DOLocalPath(path,dur,PathType.CatmullRom,PathMode.Full3D,10).SetEase(Ease.InQuart).OnComplete(() =>
            {
                moveCompleteCallback?.Invoke();

                // boom loops as with the bomb; the first completed pass triggers cleanup and
                // completeCallback.
                _magicSpine.AnimationState.SetAnimation(0, "boom", true).Complete += (evt) =>
                {
                    _magicSpineGameObject.SetActive(false);
                    GameObject.Destroy(_magicTransform.gameObject);

                    completeCallback?.Invoke();
                };                     
                 PlayMagicSound(magicIdx);

            });

        }

        


        private SkeletonDataAsset LoadSpineAsset(string path)
        {
            return null;
        }


        private void PlayMagicSound(MagicType magicIdx)
        {
            // Plays nothing when the type has no entry or its path is empty.
            if(_magicAudioNameConfig.ContainsKey(magicIdx) && !string.IsNullOrEmpty(_magicAudioNameConfig[magicIdx]))
            {
                string audioUrl = _magicAudioNameConfig[magicIdx];

                HotFixAudioPlayer.Play(audioUrl);
            }
        } 

        /// <summary>
        /// Waits with WaitForSeconds, which follows Time.timeScale, then runs the callback. It is
        /// run through CoroutineProxy since this plain class cannot start coroutines itself.
        /// </summary>
        IEnumerator DelayTime(float time, Action callback)
        {
            yield return new WaitForSeconds(time);
            callback?.Invoke();
        }
    }
}
