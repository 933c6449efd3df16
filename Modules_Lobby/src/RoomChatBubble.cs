/*
 * Shows a timed chat bubble. SetText fills the text and sizes the bubble, and ShowBubble pops it
 * in, holds it, then shrinks it away and hides it. A hidden temp_Label measures the full text
 * height, while the visible label may be ellipsized once SetLimitHeght sets a cap. One coroutine
 * drives the show cycle at a time, and Dispose stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ValleZo;
using DG.Tweening;

namespace Modules_Lobby
{
    public class RoomChatBubble
    {
        private const string LOGTAG = "RoomChatBubble";

        private Text _bubbleText;
        private Text _tempText;
        private CanvasGroup _canvasGroup;
        private RectTransform _rect;
        private Transform _bubbleTransform;
        private Vector3 _originScale;
        /// <summary>
        /// -1 means no cap; any positive value limits the bubble's text height.
        /// </summary>
        private float _maxHeigth = -1;
        private Coroutine _showCoroutine;

        public Transform transform { get { return _bubbleTransform; } set { _bubbleTransform = value; } }
        public GameObject gameObject { get { return transform.gameObject; } }

        public RoomChatBubble(Transform t)
        {
            _bubbleTransform = t;
            _bubbleText = transform.Find("Text").GetComponent<Text>();
            _tempText = transform.Find("temp_Label").GetComponent<Text>();
            _canvasGroup = transform.GetComponent<CanvasGroup>();
            _rect = transform.GetComponent<RectTransform>();
            _originScale = transform.localScale;
        }

        public void SetLimitHeght(float maxHeigth)
        {
            _maxHeigth = maxHeigth;
        }

        public void SetText(string str)
        {
            _bubbleText.SetText(str);
            _tempText.SetText(str);

            UpdateBubbleSize();
            if (_maxHeigth > 0)
            {
                // The rebuild runs first so the label has its capped size before the ellipsis is
                // fitted to it.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
                _bubbleText.SetTextWithEllipsis(str);
            }
        }

        public void UpdateBubbleSize()
        {
            Vector2 rectSize = _rect.sizeDelta;
            float height = _tempText.preferredHeight;
            if (_maxHeigth > 0)
            {
                height = _tempText.preferredHeight > _maxHeigth ? _maxHeigth : _tempText.preferredHeight;
            }

            // Adds 38 for padding, and results below 55 become 50. For example, a preferred height
            // of 10 gives 48, which becomes 50, while 30 gives 68. With a cap of 100, a height of
            // 140 gives 138.
            height += 38;

            if (height < 55f)
                height = 50;

            _rect.sizeDelta = new Vector2(rectSize.x, height);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void ShowBubble(int vid)
        {
            Show();
            // Restarting cancels the pending hide, so a new message gets the full display time.
            if (_showCoroutine != null)
                CoroutineProxy.Stop(_showCoroutine);

            _showCoroutine = CoroutineProxy.Start(ShowBubbleInternal(vid));
        }

        IEnumerator ShowBubbleInternal(int vid)
        {
            // Killing running tweens stops an old fade or shrink from fighting the new pop-in.
            transform.DOKill();
            _canvasGroup.DOKill();
            
            _canvasGroup.alpha = 0f;
            _canvasGroup.DOFade(1, .3f);
            transform.localScale = Vector3.zero;
            transform.DOScale(_originScale, .3f);
            // Stays fully visible for 2.5 s after a 0.3 s pop-in, and the 0.3 s shrink follows,
            // about 3.1 s in total.
            yield return Yielders.GetWaitForSeconds(2.5f);

            _canvasGroup.DOFade(0, .3f);
            var t = transform.DOScale(Vector3.zero, .3f);
            yield return t.WaitForCompletion();
            // Scale is restored before hiding so a later Show starts at normal size.
            transform.localScale = _originScale;
            Hide();
        }

        public void Dispose()
        {
            if (_showCoroutine != null)
                CoroutineProxy.Stop(_showCoroutine);
        }
    }
}
