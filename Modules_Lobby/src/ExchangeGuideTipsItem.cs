/*
 * Runs one step of a guided tip overlay. The constructor looks up the child nodes and wires three
 * buttons once. Show stores a data object and starts a coroutine that fades the tip in and then
 * types its text. Button clicks only forward to callbacks held in that data, so a click uses
 * whatever data the latest Show supplied. Hide stops the running coroutine and deactivates the
 * whole root.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class ExchangeGuideTipsItem
    {
        /// <summary>
        /// Root of the tip prefab; every child lookup in Init is made relative to it.
        /// </summary>
        private Transform transform;

        private Transform _tipNode;
        private Transform _tipFinger;
        private Transform _tipNextTips;
        private Transform _maskNode;
        private Text _tipText;     
        private Button _executeBtn;
        private Button _nextBtn;
        private Button _maskBtn;

        /// <summary>
        /// Handle of the reveal coroutine, kept so Hide can stop a sequence that is still fading or
        /// typing.
        /// </summary>
        private Coroutine _showCoroutine;
        private ExchangeGuideTipsItemData _data;

        public ExchangeGuideTipsItem(Transform tr)
        {
            transform = tr;
            Init();
        }

        private void Init()
        {
            _tipNode = transform.Find("tipNode");
            _tipFinger = _tipNode.Find("fingerSp");
            _tipNextTips = _tipNode.Find("nextTips");
            _maskNode = transform.Find("maskNode");
            _tipText = _tipNode.Find("bg/text").GetComponent<Text>();
            _nextBtn = _tipNode.Find("nextTips").GetComponent<Button>();
            _executeBtn = transform.Find("executeBtn").GetComponent<Button>();
            _maskBtn = transform.Find("maskNode/masked").GetComponent<Button>();
            _executeBtn.onClick.AddListener(OnExecuteBtnClick);
            _nextBtn.onClick.AddListener(OnNextBtnClick);
            _maskBtn.onClick.AddListener(OnMaskBtnClick);
        }
        private void OnMaskBtnClick()
        {
            _data.maskClickCallback?.Invoke();
        }
        private void OnExecuteBtnClick()
        {
            _data.executeCallback?.Invoke();
        }

        private void OnNextBtnClick()
        {
            _data.nextCallback?.Invoke();
        }

        public void Show(ExchangeGuideTipsItemData data)
        {
            // Data must be stored before the coroutine starts, because the coroutine reads its
            // visibility flags and text from this field.
            _data = data;
            _showCoroutine = CoroutineProxy.Start(ShowGuideTips());
        }

        public void Hide()
        {
            if (_showCoroutine != null)
            {
                CoroutineProxy.Stop(_showCoroutine);
            }
            transform.gameObject.SetActive(false);
        }

        private IEnumerator ShowGuideTips()
        {
            transform.gameObject.SetActive(true);
            _maskNode.gameObject.SetActive(_data.showMask);
            _executeBtn.gameObject.SetActive(_data.showExecuteBtn);

            // The next-tips prompt stays hidden until the text has finished typing, so the player
            // cannot advance before the full message appears; the data's flag is applied only at
            // the end.
            _tipNextTips.gameObject.SetActive(false);
            _tipFinger.gameObject.SetActive(_data.showFinger);
            
            _tipNode.gameObject.SetActive(true);
            // Alpha is reset to zero before the half-second fade, so each Show starts from
            // invisible even if an earlier tip left the group opaque.
            _tipNode.GetComponent<CanvasGroup>().alpha = 0;


            Tween twn = _tipNode.GetComponent<CanvasGroup>().DOFade(1, 0.5f);

            // The text is cleared before the wait so the old message is not seen during the fade;
            // DOText then types the new content over one second with linear easing.
            _tipText.text = "";
            yield return twn.WaitForCompletion();
            Debug.Log("_data.contentText=" + _data.contentText);
            twn = _tipText.DOText(_data.contentText, 1).SetEase(Ease.Linear);

            yield return twn.WaitForCompletion();

            _tipNextTips.gameObject.SetActive(_data.showNextTips);
        }
    }
}
