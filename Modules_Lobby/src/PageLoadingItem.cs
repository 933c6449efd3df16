/*
 * Drives a load-more indicator under a root node that holds a text, an arrow and a waiting icon.
 * ShowWaitRelease shows the arrow with the release prompt, ShowWaitLoad shows the spinning icon
 * with the loading text, and Hide hides the root. Init must be called first to find the children.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ValleZo;
using DG.Tweening;

namespace Modules_Lobby
{
    public class PageLoadingItem
    {
        Transform transform;
        GameObject _root;
        Text _text;
        GameObject _arrow;
        GameObject _waitingIcon;
        /// <summary>
        /// This many degrees per second are added to the icon's z rotation; -200 turns it clockwise
        /// once in about 1.8 s, whatever the frame rate.
        /// </summary>
        public float speed = -200;

        Coroutine _waitingCorountine;

        public void Init(Transform tr)
        {
            transform = tr;
            _root = transform.Find("root").gameObject;
            _text = _root.transform.Find("text").GetComponent<Text>();
            _arrow = _root.transform.Find("arrow").gameObject;
            _waitingIcon = _root.transform.Find("waitingIcon").gameObject;
        }

        IEnumerator RotateWaitingIcon()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                // Rotation is skipped while the icon is hidden or destroyed, but the loop keeps
                // running until it is stopped.
                if (_waitingIcon && _waitingIcon.activeSelf)
                {
                    Vector3 rot = _waitingIcon.transform.localEulerAngles;
                    rot.z += speed * Time.deltaTime;
                    _waitingIcon.transform.localEulerAngles = rot;
                }
            }
        }

        public void Hide()
        {
            if (_root != null)
            {
                _root.SetActive(false);
            }

            CoroutineProxy.Stop(_waitingCorountine);
        }

        public void ShowWaitRelease()
        {
            _root.SetActive(true);
            _text.text = Language.GetText("Common.releaseToLoadMore");
            _arrow.SetActive(true);
            _waitingIcon.SetActive(false);

            CoroutineProxy.Stop(_waitingCorountine);
        }

        public void ShowWaitLoad()
        {
            _root.SetActive(true);
            _arrow.SetActive(false);
            _waitingIcon.SetActive(true);
            _text.text = Language.GetText("Common.loading");

            // Any earlier rotation is stopped before a new one starts, so only one coroutine
            // rotates the icon.
            CoroutineProxy.Stop(_waitingCorountine);
            _waitingCorountine = CoroutineProxy.Start(RotateWaitingIcon());
        }
    }
}
