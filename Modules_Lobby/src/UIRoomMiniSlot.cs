/*
 * Drives a small three-reel slot widget in the lobby room UI. The constructor finds child nodes by
 * fixed paths and sets the vertical position for the current scene. PlayRollAnim puts the result
 * sprites into each reel strip, then starts a coroutine that spins the three reels one after
 * another and waits on a shared counter until all have settled. It then plays a chip-win animation
 * and, after it, a pot-reward animation when those amounts are positive. Show and Hide slide the
 * widget sideways, and Dispose stops a roll coroutine that is still running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using Spine.Unity;
using DG.Tweening;

namespace Modules_Lobby
{
    public class UIRoomMiniSlot
    {
        /// <summary>
        /// Time for one pass of a reel strip while it spins.
        /// </summary>
        private const float ROLL_TIME = 0.2f;
        private const float FINAL_ROLL_TIME = 0.5f;
        /// <summary>
        /// Used both as the number of images in each reel strip and as the spin loop count, so one
        /// spin takes 10 × 0.2 = 2 seconds before the settle step.
        /// </summary>
        private const int LOOP_TIME = 10;

        public Transform transform;
        public GameObject gameObject;

        private Transform _contentNode;
        private Transform _winPotNode;
        private RectTransform _slotRect;
        private RectTransform _leftRollRect;
        private RectTransform _midRollRect;
        private RectTransform _rightRollRect;
        private Image _bg;
        private Image _potImg;

        private Image[] _leftImgArr;
        private Image[] _midImgArr;
        private Image[] _rightImgArr;
        private Text _winChipsText;
        private SkeletonGraphic _rockSp;
        private SkeletonGraphic _winSp;
        private SkeletonGraphic _bgSp;
        private ObjectCache _objCache;

        private Coroutine _rollSlotCoroutineHandler;
        /// <summary>
        /// Number of reels still moving: set to 3 before spinning, lowered by each reel's settle
        /// callback, and polled by PlayInternal until it reaches zero.
        /// </summary>
        private int _rollingCnt = 0;

        private Button _button;
        private System.Action _clickCallback;

        public UIRoomMiniSlot(Transform t, ObjectCache _cache)
        {
            transform = t;
            gameObject = transform.gameObject;
            _objCache = _cache;

            BindUI();
            UpdatePos();
        }

        /// <summary>
        /// Scene types other than the four listed keep the current Y position.
        /// </summary>
        public void UpdatePos()
        {
            if (Global.CurrentSceneType == SceneType.Nineke)
                _slotRect.AnchoredPositionY(70);
            else if (Global.CurrentSceneType == SceneType.Dummy)
                _slotRect.AnchoredPositionY(32);
            else if (Global.CurrentSceneType == SceneType.Pokdeng)
                _slotRect.AnchoredPositionY(80);
            else if (Global.CurrentSceneType == SceneType.Baccarat)
                _slotRect.AnchoredPositionY(110);
        }

        /// <summary>
        /// Each reel node must have children Image1 to Image10, one for each of the LOOP_TIME array
        /// slots.
        /// </summary>
        private void BindUI()
        {
            _bg = transform.Find("Bg").GetComponent<Image>();
            _slotRect = transform.GetComponent<RectTransform>();
            _button = transform.Find("Button").GetComponent<Button>();

            _button.onClick.AddListener(OnMiniSlotBtnClicked);

            _contentNode = transform.Find("Content");
            _winPotNode = transform.Find("Content/WinPotNode");
            _potImg = transform.Find("Content/WinPotNode/PotImg").GetComponent<Image>();
            _winChipsText = transform.Find("Content/WinPotNode/WinChips").GetComponent<Text>();
            _bgSp = transform.Find("Content/BgAnim").GetComponent<SkeletonGraphic>();
            _rockSp = transform.Find("Content/RockerAnim").GetComponent<SkeletonGraphic>();
            _winSp = transform.Find("Content/WinAnim").GetComponent<SkeletonGraphic>();

            _leftImgArr = new Image[LOOP_TIME];
            _midImgArr = new Image[LOOP_TIME];
            _rightImgArr = new Image[LOOP_TIME];
            for(int i = 0; i < LOOP_TIME; i++)
            {
                _leftImgArr[i] = transform.Find($"Content/RollNode/RollBg/LeftRoll/Image{i + 1}").GetComponent<Image>();
                _midImgArr[i] = transform.Find($"Content/RollNode/RollBg/MidRoll/Image{i + 1}").GetComponent<Image>();
                _rightImgArr[i] = transform.Find($"Content/RollNode/RollBg/RightRoll/Image{i + 1}").GetComponent<Image>();
            }
            _leftRollRect = transform.Find("Content/RollNode/RollBg/LeftRoll").GetComponent<RectTransform>();
            _midRollRect = transform.Find("Content/RollNode/RollBg/MidRoll").GetComponent<RectTransform>();
            _rightRollRect = transform.Find("Content/RollNode/RollBg/RightRoll").GetComponent<RectTransform>();
        }

        /// <summary>
        /// slotPic is read as [row][column] with rows 0 to 2 and columns left, middle, right. The
        /// results go into indices 7 to 9, the last three images of each strip, before any spinning
        /// starts.
        /// </summary>
        public void PlayRollAnim(RoomSlotRollData rollData)
        {
            _bg.gameObject.SetActive(false);
            _contentNode.gameObject.SetActive(true);

            for (int row = 0; row < 3; row++)
            {
                _leftImgArr[row + 7].sprite = _objCache.GetSprite(rollData.slotPic[row][0]);
                _midImgArr[row + 7].sprite = _objCache.GetSprite(rollData.slotPic[row][1]);
                _rightImgArr[row + 7].sprite = _objCache.GetSprite(rollData.slotPic[row][2]);
            }

            // The handle is kept so Dispose can stop the roll; PlayInternal clears it when it
            // finishes.
            _rollSlotCoroutineHandler = CoroutineProxy.StartWithoutStop(PlayInternal(rollData));
        }

        private IEnumerator PlayInternal(RoomSlotRollData rollData)
        {
            _rockSp.AnimationState.SetAnimation(0, "play2", false);

            // The counter must be set before the tweens start, because each reel's settle callback
            // decrements it.
            _rollingCnt = 3;
            PlayRollSingNodeAnim(_leftRollRect);
            // Delays of 0, 0.25 and 0.5 seconds make the reels start left to right. The right reel
            // therefore settles about 0.5 + 2 + 0.5 = 3 seconds after the call.
            PlayRollSingNodeAnim(_midRollRect, 0.25f);
            PlayRollSingNodeAnim(_rightRollRect, 0.5f);

            yield return new WaitUntil(() => _rollingCnt == 0);

            // The same result sprites also go into the first three images, so both ends of each
            // strip carry the result.
            for (int row = 0; row < 3; row++)
            {
                _leftImgArr[row].sprite = _objCache.GetSprite(rollData.slotPic[row][0]);
                _midImgArr[row].sprite = _objCache.GetSprite(rollData.slotPic[row][1]);
                _rightImgArr[row].sprite = _objCache.GetSprite(rollData.slotPic[row][2]);
            }

            // potReward is checked only inside PlayWinAnim, so a pot reward is shown only when
            // winChips is also positive.
            if (rollData.winChips > 0)
            {
                yield return PlayWinAnim(rollData);
            }

            yield return Yielders.GetWaitForSeconds(0.5f);

            _rollSlotCoroutineHandler = null;
        }

        /// <summary>
        /// Timeline: over 0.5 s the win text rises 50 units and fades in, it holds until the 1 s
        /// mark, then fades out over 0.5 s. If there is a pot reward, the code waits for that fade
        /// and then plays the pot animation.
        /// </summary>
        private IEnumerator PlayWinAnim(RoomSlotRollData rollData)
        {
            _potImg.gameObject.SetActive(false);
            _winSp.gameObject.SetActive(true);
            _winSp.AnimationState.SetAnimation(0, "SlotMiniPotWin", false);

            _winChipsText.gameObject.SetActive(true);
            _winPotNode.gameObject.SetActive(true);
            _winPotNode.GetComponent<CanvasGroup>().alpha = 1;
            _winPotNode.GetComponent<RectTransform>().AnchoredPositionY(0);

            _winChipsText.text = "+" + rollData.winChips.FormatBigInt();
            // Pausing tweens on the text before resetting Y to 0 keeps a rise left over from an
            // earlier win from moving it again.
            _winChipsText.rectTransform.DOPause();
            _winChipsText.rectTransform.AnchoredPositionY(0);
            _winChipsText.rectTransform.DOAnchorPosY(50, 0.5f);
            _winChipsText.DOFade(1, 0.5f);


            yield return Yielders.GetWaitForSeconds(1.0f);

            _winChipsText.DOFade(0, 0.5f);

            if (rollData.potReward > 0)
            {
                yield return Yielders.GetWaitForSeconds(0.5f);
                yield return PlayWinPotAnimWhenSlotHide(rollData.potReward);
            }
        }

        /// <summary>
        /// Reuses the win text for the pot amount. Setting it to white restores full alpha after
        /// the earlier fade to 0.
        /// </summary>
        private IEnumerator PlayWinPotAnimWhenSlotHide(long reward)
        {
            _winChipsText.text = "+" + reward.FormatBigInt();
            _winChipsText.rectTransform.AnchoredPositionY(0);
            _winChipsText.color = Color.white;

            _potImg.gameObject.SetActive(true);
            var winPotNodeRect = _winPotNode.GetComponent<RectTransform>();
            winPotNodeRect.DOPause();
            winPotNodeRect.AnchoredPositionY(0);
            winPotNodeRect.DOAnchorPosY(50, 0.5f);
            // The node starts fully transparent, so the pot fades in while it rises from 0 to 50.
            _winPotNode.GetComponent<CanvasGroup>().alpha = 0;
            _winPotNode.GetComponent<CanvasGroup>().DOFade(1, 0.5f);

            yield return Yielders.GetWaitForSeconds(1.0f);

            winPotNodeRect.DOAnchorPosY(50, 0.5f);
            _winPotNode.GetComponent<CanvasGroup>().DOFade(0, 0.5f);

            yield return Yielders.GetWaitForSeconds(0.5f);

            // Only the pot image and the text are hidden; the win node and the win animation stay
            // active.
            _potImg.gameObject.SetActive(false);
            _winChipsText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the strip from -11 to -131.5 in ROLL_TIME and restarts it linearly LOOP_TIME
        /// times. It then snaps back to -11 and eases to -131.5 over 0.5 s with an OutBack
        /// overshoot, then marks the reel as settled. The delay applies before the looping begins.
        /// </summary>
        private void PlayRollSingNodeAnim(RectTransform rect, float delay = 0)
        {
            rect.DOPause();
            rect.AnchoredPositionY(-11);
            rect.DOAnchorPosY(-131.5f, ROLL_TIME).SetLoops(LOOP_TIME, LoopType.Restart).SetEase(Ease.Linear).SetDelay(delay)
                .OnComplete(() => {
                    rect.AnchoredPositionY(-11);
                    rect.DOAnchorPosY(-131.5f, 0.5f).SetEase(Ease.OutBack)
                        .OnComplete(() => {
                            _rollingCnt--;
                        });
                });
        }

        public void Show()
        {
            // Pausing first keeps a Hide slide still in progress from fighting this one.
            _slotRect.DOPause();
            _slotRect.DOAnchorPosX(-523, 0.5f);
        }

        public void Hide()
        {
            _slotRect.DOPause();
            // Slides to x = 140 in 0.3 s, faster than Show's 0.5 s slide to -523.
            _slotRect.DOAnchorPosX(140, 0.3f).SetEase(Ease.OutCirc);
        }

        private void OnMiniSlotBtnClicked()
        {
            _clickCallback?.Invoke();
        }

        /// <summary>
        /// Replaces any earlier callback; passing null makes clicks do nothing, since the handler
        /// uses ?.Invoke.
        /// </summary>
        public void SetClickCallback(System.Action cb)
        {
            _clickCallback = cb;
        }

        /// <summary>
        /// Clears the handle after stopping, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_rollSlotCoroutineHandler != null)
            {
                CoroutineProxy.Stop(_rollSlotCoroutineHandler);
                _rollSlotCoroutineHandler = null;
            }
        }
    }
}
