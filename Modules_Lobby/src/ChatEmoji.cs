/*
 * Plays a one-shot Spine chat-emoji animation on a UI object and destroys that object when the
 * animation ends. ChatEmojiData carries the emoji id and the local position to show it at. Init
 * must run first to find the SkeletonGraphic on the child named emoji_anim. PlayEmojiAnimation
 * then checks the id, moves the object and starts the animation.
 */
using DummyWorld;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class ChatEmojiData
    {
        public ChatEmojiType emojiType;
        public int emojiId;
        public Vector2 targetPos;
    }

    public class ChatEmoji
    {
        /// <summary>
        /// Only the keys are consulted, as the set of playable ids 1 to 16. An id outside that set
        /// makes play return false and shows nothing.
        /// </summary>
        private Dictionary<int, string> _normalEmojiNameCanfig = new Dictionary<int, string> {
            {1,"Crazy" },
            {2,"ByeBye"},
            {3,"Kiss"},
            {4,"Saliva"},
            {5,"Angry"},
            {6,"HI"},
            {7,"Cool"},
            {8,"Applause"},
            {9,"Thanks"},
            {10,"Cry"},
            {11,"Proud"},
            {12,"Laugh"},
            {13,"Zan"},
            {14,"Despise"},
            {15,"Bye"},
            {16,"GoNuts"},
        };
        private SkeletonGraphic _emojiSpine;
        private Transform _emojiTransform;
        public Transform transform
        {
            get { return _emojiTransform; }
            set { _emojiTransform = value; }
        }
        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public ChatEmoji(Transform t)
        {
            _emojiTransform = t;
        }

        public void Init()
        {
            _emojiSpine = transform.Find("emoji_anim").GetComponent<SkeletonGraphic>();
        }

        public bool PlayEmojiAnimation(ChatEmojiData agr) 
        {
            return PlayEmojiBubbleAnim(agr);
        }

        private bool PlayEmojiBubbleAnim(ChatEmojiData agr)
        {
            if (!_normalEmojiNameCanfig.ContainsKey(agr.emojiId))
            {
                return false;
            }
            transform.localPosition = agr.targetPos;
            _emojiSpine.gameObject.SetActive(true);
            CDebug.Log(DebugType.RED, Utils.Format("[ChatEmoji PlayEmojiBubbleAnim]  agr.emojiId = {0}", agr.emojiId));
            // The Spine animation name is built from the id, so id 5 plays "play5" once on track
            // 0. On completion the object is destroyed and the transform is cleared, so each
            // instance plays once.
            _emojiSpine.AnimationState.SetAnimation(0, "play"+agr.emojiId, false).Complete += (evt) =>
            {
                _emojiSpine.gameObject.SetActive(false);
                GameObject.Destroy(_emojiTransform.gameObject);
                _emojiTransform = null;
            };
            return true;
        }
    }
}
