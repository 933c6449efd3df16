/*
 * Spins a loading indicator transform by coroutine, optionally after a delay. DelayShowLoading
 * schedules PlayLoadingAnim. PlayLoadingAnim first stops any spin or pending delay, then shows the
 * node and rotates it each frame. StopLoadingAnim cancels both, resets the rotation and hides the
 * node.
 */
using UnityEngine;
using ValleZo;

namespace Modules_Lobby
{
    // 跟随gameobject动效
    public class MiniLoading
    {
        private Coroutine _loadingHandle = null;
        private Coroutine _delayHandle = null;
        
        private Transform _loadingTransform = null;

        public Transform transform
        {
            get { return _loadingTransform; }
            set { _loadingTransform = value; }
        }

        public GameObject gameObject
        {
            get
            {
                return transform.gameObject;
            }
        }

        public MiniLoading(Transform t)
        {
            _loadingTransform = t;
        }
        
        /// <summary>
        /// Restarting replaces any pending delay, so repeated calls show the spinner delay seconds
        /// after the last call.
        /// </summary>
        public void DelayShowLoading(float delay = 0.5f)
        {
            if(_delayHandle != null) CoroutineProxy.Stop(_delayHandle);
            _delayHandle = CoroutineProxy.Start(DelayShowInternal(delay));
        }

        private System.Collections.IEnumerator DelayShowInternal(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);
            PlayLoadingAnim();
        }

        public void PlayLoadingAnim()
        {
            StopLoadingAnim();
            _loadingHandle = CoroutineProxy.Start(LoadingRotationAnim());
        }

        private System.Collections.IEnumerator LoadingRotationAnim()
        {
            if(_loadingTransform == null) yield break;
            _loadingTransform.gameObject.SetActive(true);
            // Turns 10 degrees clockwise per frame, so speed depends on frame rate: 36 frames per
            // turn, about 0.6 s at 60 fps. At -360 the angle wraps to 0 before the next step,
            // which is the same orientation.
            float rotationAngle = 0;
            while (true)
            {
                yield return Yielders.EndOfFrame;
                if(_loadingTransform == null) yield break;
                rotationAngle = rotationAngle <= -360 ? 0 : rotationAngle;
                rotationAngle -= 10;
                _loadingTransform.localRotation = Quaternion.Euler(0f,0f,rotationAngle);
            }
        }

        /// <summary>
        /// Also cancels a pending delayed show, so calling this before the delay elapses keeps the
        /// spinner hidden.
        /// </summary>
        public void StopLoadingAnim()
        {
            if (_loadingHandle != null)
            {
                CoroutineProxy.Stop(_loadingHandle);
                _loadingHandle = null;
            }

            if (_delayHandle != null)
            {
                CoroutineProxy.Stop(_delayHandle);
                _delayHandle = null;
            }
            
            if(_loadingTransform == null) return;
            _loadingTransform.localRotation = Quaternion.Euler(0f,0f,0f);
            _loadingTransform.gameObject.SetActive(false);
        }
    }
}
