/*
 * Runs a step-by-step tutorial overlay over the lucky card window, with its current step stored in
 * LuckyCardInfo.CurGuideStep. GoGuide reads that step and starts one coroutine per step, and each
 * coroutine records its step again. Each step hides the previous step's masks, then places a mask
 * and the tip bubble next to a target read from UILuckyCard.Instance as a world position and
 * converted into this window's local space. It fades the tip in, types out localized text and only
 * then enables the mask button. Clicking the mask advances Welcome → Exchange → MyRecord →
 * MyLuckyCard → Task and calls GoGuide again. From Task, or from the pass button, the step becomes
 * Done and the window closes.
 */
using System.Collections;
using DG.Tweening;
using ValleZo;
using WinType = DummyWorld.WinType;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary> 新手引导 </summary>
    public class UILuckyCardGuide : UISingletonWindow<UILuckyCardGuide>
    {
        public override string Bundle => "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardGuide";
        public override WinType WinType => WinType.Normal;

        private Transform _dealerNode;
        private Transform _tipNode;
        private Transform _tipFinger;
        private Transform _tipContinueTips;
        private Transform _dealerBubble;
        private Transform _bubbleContinueTips;
        private Text _bubbleText;
        private Text _tipText;
        private Button _taskBtn;
        /// <summary>
        /// Full-screen button whose interactable flag also gates progress: each step coroutine sets
        /// it true as its last action, and OnClickMaskBtn clears it first, so clicks during an
        /// animation do nothing.
        /// </summary>
        private Button _maskBtn;
        /// <summary>
        /// Skip button, made visible only at the end of the welcome animation and hidden again by
        /// the first mask click.
        /// </summary>
        private Button _passBtn;
        /// <summary>
        /// Highlight masks, one per step after Welcome; each step hides the masks of the earlier
        /// steps before showing its own.
        /// </summary>
        private Transform _exchangeMask;
        private Transform _myRecordMask;
        private Transform _myLuckyCardMask;
        private Transform _taskMask;
        private CanvasGroup _dealerBubbleGroup;
        private SkeletonGraphic _dealerSp;
        
        private const float DEALER_WELCOME_POS_X = -210; //Dealer入场后的目标位置

        /// <summary>
        /// Local X of the finger inside the tip node. Exchange and Task use the left value;
        /// MyRecord and MyLuckyCard use the right one and mirror the finger with scale X -1.
        /// </summary>
        private const float TIP_FINGER_LEFT_POS_X = -163;
        private const float TIP_FINGER_RIGHT_POS_X = 155;

        protected override void OnStart()
        {
            isPlayCloseAudio = false;
            var content = transform.Find("content");
            _dealerNode = content.Find("dealer");
            _dealerSp = _dealerNode.Find("dealerSp").GetComponent<SkeletonGraphic>();
            _dealerBubble = _dealerNode.Find("bubble");
            _bubbleText = _dealerBubble.Find("text").GetComponent<Text>();
            _dealerBubbleGroup = _dealerBubble.GetComponent<CanvasGroup>();
            _bubbleContinueTips = _dealerBubble.Find("tips");
            _taskBtn = content.Find("taskBtn").GetComponent<Button>();
            _exchangeMask = content.Find("exchangeMask");
            _myRecordMask = content.Find("myRecordMask");
            _myLuckyCardMask = content.Find("myLuckyCardMask");
            _taskMask = content.Find("taskMask");
            _tipNode = content.Find("tipNode");
            _tipText = _tipNode.Find("text").GetComponent<Text>();
            _tipFinger = _tipNode.Find("fingerSp");
            _tipContinueTips = _tipNode.Find("tips");
            _maskBtn = content.Find("maskBg").GetComponent<Button>();
            _taskBtn.onClick.AddListener(OnClickTaskBtn);
            _maskBtn.onClick.AddListener(OnClickMaskBtn);
            // Starts disabled so that nothing advances until the first step's coroutine finishes
            // and enables it.
            _maskBtn.interactable = false;
            _passBtn = content.Find("passBtn").GetComponent<Button>();
            _passBtn.onClick.AddListener(OnClickPassBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();
            GoGuide();
        }

        /// <summary>
        /// Dispatches on the stored step, so reopening the window resumes at the saved step instead
        /// of restarting. Done, or any other value without a case, closes the window immediately.
        /// </summary>
        private void GoGuide()
        {
            LuckyCardGuideStep _curStep = LuckyCardInfo.CurGuideStep;
            CDebug.Log(" UILuckyCardGuide OnShow _curStep = " + _curStep.ToString());
            switch (_curStep)
            {
                case LuckyCardGuideStep.Welcome:
                    CoroutineProxy.Start(ShowWelComeAnim());
                    break;
                case LuckyCardGuideStep.Exchange:
                    CoroutineProxy.Start(ShowExchangeGuide());
                    break;
                case LuckyCardGuideStep.MyRecord:
                    CoroutineProxy.Start(ShowMyRecordGuide());
                    break;
                case LuckyCardGuideStep.MyLuckyCard:
                    CoroutineProxy.Start(ShowMyLuckCardGuide());
                    break;
                case LuckyCardGuideStep.Task:
                    CoroutineProxy.Start(ShowTaskGuide());
                    break;
                default:
                    Close();
                    break;
            }
        }
        
        /// <summary>
        /// Ends the whole guide at once by storing Done, so a later GoGuide falls to the default
        /// branch and closes.
        /// </summary>
        private void OnClickPassBtn()
        {
            LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.Done;
            Close();
        }
        
        /// <summary>
        /// Slides the dealer in from the left, pops up the speech bubble, types the welcome text,
        /// then shows the continue hint, the skip button and the clickable mask.
        /// </summary>
        private IEnumerator ShowWelComeAnim()
        {
            LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.Welcome;
            _bubbleContinueTips.gameObject.SetActive(false);
            _dealerSp.DOFade(1, 0.5f);
            // Puts the dealer half the screen width to the left before the tween. For example,
            // with Screen.width 1080 it starts at -540 and moves to -210 over 0.5 s.
            _dealerNode.LocalPositionX(-Screen.width / 2);
            var twn = _dealerNode.DOLocalMoveX(DEALER_WELCOME_POS_X, 0.5f);
            yield return twn.WaitForCompletion();
            // The bubble scale tween is the one awaited; the alpha fade runs alongside it for the
            // same 0.3 s.
            twn = _dealerBubble.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            _dealerBubbleGroup.DOFade(1, 0.3f);
            // Cleared before the pop-up finishes so that DOText below types from an empty string
            // instead of showing old text.
            _bubbleText.text = "";
            yield return twn.WaitForCompletion();
            // Types the localized welcome string character by character at a constant rate over
            // 1.5 s.
            twn = _bubbleText.DOText(Language.GetText("LuckyCard.guideWelcome", true), 1.5f).SetEase(Ease.Linear);
            yield return twn.WaitForCompletion();
            _bubbleContinueTips.gameObject.SetActive(true);
            _passBtn.gameObject.SetActive(true);
            _maskBtn.interactable = true;
        }

        /// <summary>
        /// Points at the exchange tab. The tip appears below and to the right of the tab, and the
        /// finger is on the left side, unmirrored.
        /// </summary>
        private IEnumerator ShowExchangeGuide()
        {
            LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.Exchange;
            _dealerNode.gameObject.SetActive(false);
            _tipContinueTips.gameObject.SetActive(false);
            var exchangeTabWorldPos = UILuckyCard.Instance.GetExchangeTabWorldPos();
            // Converts the tab's world position into this window's local space so it can be
            // assigned to localPosition. For example, a result of (-300, 200) puts the mask at
            // (-290, 200) and the tip node at (-80, 70).
            var exchangeTabPos = transform.InverseTransformPoint(exchangeTabWorldPos);
            _exchangeMask.transform.localPosition =
                new Vector3(exchangeTabPos.x + 10, exchangeTabPos.y);
            _tipNode.localPosition = (exchangeTabPos + new Vector3(220, -130, 0));
            _tipFinger.LocalPositionX(TIP_FINGER_LEFT_POS_X);
            _tipFinger.LocalScaleX(1f);
            _tipNode.gameObject.SetActive(true);
            _exchangeMask.gameObject.SetActive(true);
            // The tip node is reused by every step, so its alpha is reset to 0 before each
            // fade-in; without this, a later step would start fully visible.
            _tipNode.GetComponent<CanvasGroup>().alpha = 0;
            var twn = _tipNode.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _tipText.text = "";
            yield return twn.WaitForCompletion();
            twn = _tipText.DOText(Language.GetText("LuckyCard.guideExchange", true), 1f).SetEase(Ease.Linear);
            yield return twn.WaitForCompletion();
            _tipContinueTips.gameObject.SetActive(true);
            _maskBtn.interactable = true;
        }

        /// <summary>
        /// Points at the "my record" button. The tip sits below and to the left, with the finger on
        /// the right and mirrored.
        /// </summary>
        private IEnumerator ShowMyRecordGuide()
        {
            LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.MyRecord; 
            _dealerNode.gameObject.SetActive(false);
            _exchangeMask.gameObject.SetActive(false);
            _tipContinueTips.gameObject.SetActive(false);
            var myRecordWorldPos = UILuckyCard.Instance.GetMyRecordBtnWorldPos();
            var myRecordPos = transform.InverseTransformPoint(myRecordWorldPos);
            // Unlike the other steps, the mask here uses the converted position with no offset.
            _myRecordMask.transform.localPosition = myRecordPos;
            _tipNode.localPosition = (myRecordPos + new Vector3(-184, -115, 0));
            _tipFinger.LocalPositionX(TIP_FINGER_RIGHT_POS_X);
            _tipFinger.LocalScaleX(-1f);
            _tipNode.gameObject.SetActive(true);
            _myRecordMask.gameObject.SetActive(true);
            _tipNode.GetComponent<CanvasGroup>().alpha = 0;
            var twn = _tipNode.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _tipText.text = "";
            yield return twn.WaitForCompletion();
            twn = _tipText.DOText(Language.GetText("LuckyCard.guideMyRecord", true), 1f).SetEase(Ease.Linear);
            yield return twn.WaitForCompletion();
            _tipContinueTips.gameObject.SetActive(true);
            _maskBtn.interactable = true;
        }

        /// <summary>
        /// Points at the player's lucky card area, with the mask shifted by (+80, +5) and the tip
        /// by (-120, -135) from the converted position.
        /// </summary>
        private IEnumerator ShowMyLuckCardGuide()
        {
            LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.MyLuckyCard;
            _dealerNode.gameObject.SetActive(false);
            _exchangeMask.gameObject.SetActive(false);
            _myRecordMask.gameObject.SetActive(false);
            _tipContinueTips.gameObject.SetActive(false);
            var myLuckyCardWorldPos = UILuckyCard.Instance.GetMyLuckyCardWorldPos();
            var myLuckyCardPos = transform.InverseTransformPoint(myLuckyCardWorldPos);
            _myLuckyCardMask.transform.localPosition = new Vector2(myLuckyCardPos.x + 80, myLuckyCardPos.y + 5);
            _tipNode.localPosition = new Vector2(myLuckyCardPos.x - 120, myLuckyCardPos.y - 135);
            _tipFinger.LocalPositionX(TIP_FINGER_RIGHT_POS_X);
            _tipFinger.LocalScaleX(-1f);
            _tipNode.gameObject.SetActive(true);
            _myLuckyCardMask.gameObject.SetActive(true);
            _tipNode.GetComponent<CanvasGroup>().alpha = 0;
            var twn = _tipNode.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _tipText.text = "";
            yield return twn.WaitForCompletion();
            twn = _tipText.DOText(Language.GetText("LuckyCard.guideMyLuckyCard", true), 1f).SetEase(Ease.Linear);
            yield return twn.WaitForCompletion();
            _tipContinueTips.gameObject.SetActive(true);
            _maskBtn.interactable = true;
        }

        /// <summary>
        /// Last step: it shows the task mask and also moves this window's own task button onto the
        /// real task button, so a click there goes to OnClickTaskBtn.
        /// </summary>
        private IEnumerator ShowTaskGuide()
        {
            LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.Task;
            _dealerNode.gameObject.SetActive(false);
            _exchangeMask.gameObject.SetActive(false);
            _myRecordMask.gameObject.SetActive(false);
            _myLuckyCardMask.gameObject.SetActive(false);
            _tipContinueTips.gameObject.SetActive(false);
            var taskBtnWorldPos = UILuckyCard.Instance.GetTaskBtnWorldPos();
            var taskBtnPos = transform.InverseTransformPoint(taskBtnWorldPos);
            _taskMask.transform.localPosition=taskBtnPos;
            // Aligning the overlay button with the target lets the player click where the real
            // button appears to be.
            _taskBtn.transform.localPosition = taskBtnPos;
            _tipNode.localPosition = taskBtnPos + new Vector3(130, -140, 0);
            _tipFinger.LocalPositionX(TIP_FINGER_LEFT_POS_X);
            _tipFinger.LocalScaleX(-1f);
            _tipNode.gameObject.SetActive(true);
            _taskMask.gameObject.SetActive(true);
            _taskBtn.gameObject.SetActive(true);
            _tipNode.GetComponent<CanvasGroup>().alpha = 0;
            var twn = _tipNode.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _tipText.text = "";
            yield return twn.WaitForCompletion();
            twn = _tipText.DOText(Language.GetText("LuckyCard.guideTask", true), 1f).SetEase(Ease.Linear);
            yield return twn.WaitForCompletion();
            _tipContinueTips.gameObject.SetActive(true);
            _maskBtn.interactable = true;
        }

        //点击空白处 进入下一步引导
        private void OnClickMaskBtn()
        {
            // Ignores clicks while a step is still animating or after a click has already been
            // taken for this step.
            if (!_maskBtn.interactable) return;
            _maskBtn.interactable = false;
            _passBtn.gameObject.SetActive(false);
            if (LuckyCardInfo.CurGuideStep == LuckyCardGuideStep.Task)
            {
                // At the last step, a click anywhere acts like pressing the task button: the guide
                // finishes and the task window opens.
                OnClickTaskBtn();
            }
            else
            {
                // Advances exactly one step. If the stored step has no branch here, it stays
                // unchanged and GoGuide handles it, closing on Done.
                if (LuckyCardInfo.CurGuideStep == LuckyCardGuideStep.Welcome)
                    LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.Exchange;
                else if (LuckyCardInfo.CurGuideStep == LuckyCardGuideStep.Exchange)
                    LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.MyRecord;
                else if (LuckyCardInfo.CurGuideStep == LuckyCardGuideStep.MyRecord)
                    LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.MyLuckyCard;
                else if (LuckyCardInfo.CurGuideStep == LuckyCardGuideStep.MyLuckyCard)
                    LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.Task;
                // Re-entering GoGuide starts the next step's coroutine, which hides the previous
                // step's mask and tip hint itself.
                GoGuide();
            }
        }
        
        /// <summary>
        /// Marks the guide finished before opening the task window and closing this one, so it is
        /// not shown again from GoGuide.
        /// </summary>
        private void OnClickTaskBtn()
        {
            LuckyCardInfo.CurGuideStep = LuckyCardGuideStep.Done;
            UILuckyCardTask.Instance.Open();
            Close();
        }
        
        /// <summary>
        /// Opens only when the window is not already open, so a second call does not open it again
        /// while a step is running.
        /// </summary>
        public static void Show()
        {
            if (!UILuckyCardGuide.Instance.IsOpened)
                UILuckyCardGuide.Instance.Open();
        }
    }
}
