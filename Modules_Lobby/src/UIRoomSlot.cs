/*
 * Drives a slide-in slot machine panel in the lobby, paired with a mini slot shown while the panel
 * is hidden. BindUI wires the buttons, then requests slot info; its callback fills the three bet
 * toggles and the jackpot pot. A lever press or auto roll asks RoomSlotInfo to roll, and
 * OnRollSlotCallback loads the result symbols and starts PlayRollAnimInternal. That coroutine
 * spins the three reels, waits for all of them to stop, plays win and pot-win animations, then
 * counts the pot text up to its new value. _isPlayingRollAnim blocks new rolls until the sequence
 * finishes, and sounds play only while the panel is shown.
 */
using DG.Tweening;
using ValleZo;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Modules_Lobby
{
    public class UIRoomSlot : UIPanel
    {
        const float HIDE_POS_X = 523;   //開啟時參考場景左側物件做的偏移量
        const float SHOW_POS_X = 0;

        const float ROLL_TIME = 0.2f;
        const float FINAL_ROLL_TIME = 0.5f;
        /// <summary>
        /// Used as the number of images per reel, the number of spin loops per reel, and the odds
        /// threshold for the big-win animation.
        /// </summary>
        const int LOOP_TIME = 10;

        Transform _contentNode;
        Transform _mainNode;
        Transform _potTipNode;
        Transform _potLockNode;

        RectTransform _slotRect;
        RectTransform _leftRollRect;
        RectTransform _midRollRect;
        RectTransform _rightRollRect;

        Button _entranceBtn;       //進入slot的主要按鈕
        Button _closeBtn;
        Button _helpBtn;
        Button _potBtn;
        Button _rollBtn;
        Button _emptyBetBtnMask;
        Image[] _leftImgArr;
        Image[] _midImgArr;
        Image[] _rightImgArr;
        SkeletonGraphic _potSp;
        SkeletonGraphic _rockSp;
        SkeletonGraphic _winSp;
        Text _potText;
        Text _winChipsText;
        Text _highestRewardText;

        Toggle[] _betBtns;
        Text[] _betBtnTexts;
        Toggle _autoRoll;
        Image _winPotImg;

        ObjectCache _slotImgCache;
        UIRoomMiniSlot _miniSlot;

        List<long> _betLv = null;
        /// <summary>
        /// Reels still spinning; set to 3 at roll start and decremented as each reel's final tween
        /// completes.
        /// </summary>
        int _rollingCnt = 0;
        long _curBetChips = 0;
        long _potChips = 0;
        long _maxJackpotWin = 0;
        bool _isPlayingRollAnim = false;    //連續拉桿動畫播完前不會中斷並檢查下個狀態，該變數紀錄該過程
        int _loopSoundHandler = 0;
        Coroutine _rollSlotCoroutineHandler = null;

        Coroutine _potTipHandler;
        RoomSlotData _slotData = null;
        public override string Bundle { get => "Modules_Lobby/RoomSlotModule/RoomSlotPrefab/UIRoomSlot"; }
        public bool IsSitDown { get; set; } = false;
        public bool IsShow { get; set; } = false;

        public UIRoomSlot(Transform parent) : base(parent) { }
        protected override void OnStart()
        {
            BindUI();
            // Starts parked at the hidden offset; Show and Hide tween between the two X positions.
            _slotRect.AnchoredPositionX(HIDE_POS_X);
        }
        void BindUI()
        {
            _slotRect = transform.GetComponent<RectTransform>();
            _slotImgCache = transform.GetComponent<ObjectCache>();
            _miniSlot = new UIRoomMiniSlot(transform.Find("MiniSlot"), _slotImgCache);
            // Clicking the mini slot opens this full panel.
            _miniSlot.SetClickCallback(this.Show);

            _contentNode = transform.Find("Content");
            _entranceBtn = _contentNode.Find("Entrance").GetComponent<Button>();

            _mainNode = _contentNode.Find("MainNode");
            _closeBtn = _mainNode.Find("CloseBtn/Button").GetComponent<Button>();
            _helpBtn = _mainNode.Find("HelpBtn").GetComponent<Button>();
            _potBtn = _mainNode.Find("PotNode/JackpotDetailBtn").GetComponent<Button>();
            _rollBtn = _mainNode.Find("Rocker").GetComponent<Button>();
            _entranceBtn.onClick.AddListener(OnEntranceBtnClicked);
            _closeBtn.onClick.AddListener(OnCloseBtnClicked);
            _helpBtn.onClick.AddListener(OnHelpBtnClicked);
            _potBtn.onClick.AddListener(OnPotBtnClicked);
            _rollBtn.onClick.AddListener(OnRockerBtnClicked);

            _potText = _mainNode.Find("PotNode/PotNum").GetComponent<Text>();
            _highestRewardText = _mainNode.Find("HighestReward").GetComponent<Text>();
            _winChipsText = _mainNode.Find("WinAnim/BoneFollower/Text").GetComponent<Text>();
            _potTipNode = _mainNode.Find("PotNode/PotTipNode");
            _potLockNode = _mainNode.Find("PotNode/JackpotLockNode");
            _potSp = _mainNode.Find("PotNode/PotBg").GetComponent<SkeletonGraphic>();
            _rockSp = _mainNode.Find("Rocker").GetComponent<SkeletonGraphic>();
            _winSp = _mainNode.Find("WinAnim").GetComponent<SkeletonGraphic>();
            // Initialized before the subscription below so its AnimationState can be used.
            _winSp.Initialize(false);
            // Fires for every animation that completes on the win skeleton, including the pot-win
            // one.
            _winSp.AnimationState.Complete += OnWinAnimComplete;

            _betBtns = new Toggle[3];
            _betBtnTexts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                // A per-iteration copy, because the lambda would otherwise capture the shared loop
                // variable and every toggle would report index 3.
                int index = i;
                _betBtns[i] = _mainNode.Find($"ButtonNode/BetBtn{i + 1}").GetComponent<Toggle>();
                _betBtns[i].onValueChanged.AddListener((isOn) => OnBetBtnValueChanged(isOn, index));

                EventListener el = _betBtns[i].GetComponent<EventListener>();
                el.mOnPointerDownHandler = OnPointerDown;

                _betBtnTexts[i] = _mainNode.Find($"ButtonNode/BetBtn{i + 1}/Label").GetComponent<Text>();
            }
            _autoRoll = _mainNode.Find("ButtonNode/AutoToggle").GetComponent<Toggle>();
            _autoRoll.onValueChanged.AddListener(OnAutoRollValueChanged);
            _emptyBetBtnMask = _mainNode.Find("ButtonNode/EmptyMask").GetComponent<Button>();

            _leftImgArr = new Image[LOOP_TIME];
            _midImgArr = new Image[LOOP_TIME];
            _rightImgArr = new Image[LOOP_TIME];
            for(int i = 0; i < LOOP_TIME; i++)
            {
                _leftImgArr[i] = _mainNode.Find($"RollNode/RollBg/RollList1/LeftRoll/Image{i + 1}").GetComponent<Image>();
                _midImgArr[i] = _mainNode.Find($"RollNode/RollBg/RollList2/MidRoll/Image{i + 1}").GetComponent<Image>();
                _rightImgArr[i] = _mainNode.Find($"RollNode/RollBg/RollList3/RightRoll/Image{i + 1}").GetComponent<Image>();
            }

            _leftRollRect = _mainNode.Find("RollNode/RollBg/RollList1/LeftRoll").GetComponent<RectTransform>();
            _midRollRect = _mainNode.Find("RollNode/RollBg/RollList2/MidRoll").GetComponent<RectTransform>();
            _rightRollRect = _mainNode.Find("RollNode/RollBg/RollList3/RightRoll").GetComponent<RectTransform>();

            RoomSlotInfo.RequestSlotInfo(OnRequestSlotInfoCallback);
            // Fetched here without a callback; the odds table window requests it again with its
            // own callback.
            RoomSlotInfo.RequestSlotHelpInfo(null);

            // The main node stays inactive until Show; the outer content keeps the entrance button
            // visible.
            _mainNode.gameObject.SetActive(false);
        }

        void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            HotFixAudioPlayer.Play($"CommonAudios/tab_btn_click.ogg");
        }

        void OnBetBtnValueChanged(bool isOn, int index)
        {
            // Toggle changes are ignored until slot info has arrived and filled _betLv.
            if (_betLv == null) return;
            if (isOn)
            {
                _curBetChips = _betLv[index];
                _highestRewardText.text = Language.GetText("Nineke.highestPrize", _maxJackpotWin.FormatThousands());
                // The jackpot lock shows whenever the chosen bet is below the minimum bet that
                // qualifies for the jackpot.
                _potLockNode.gameObject.SetActive(_curBetChips < _slotData.minJackpotBet);
            }
        }

        public void OnRequestSlotInfoCallback(RoomSlotData data)
        {
            _slotData = data;
            _potText.text = data.pot.FormatThousands();
            _potChips = data.pot;
            _betLv = data.betLv;
            // Assumes the server sends at least three bet levels, one per toggle.
            for(int i = 0; i < 3; i++)
            {
                _betBtnTexts[i].text = _betLv[i].FormatBigInt();
            }
            // Turning on the first toggle can also raise OnBetBtnValueChanged; _betLv is already
            // set, so that handler runs and applies the same values as the lines below.
            _betBtns[0].isOn = true;
            _curBetChips = _betLv[0];
            _maxJackpotWin = data.maxJackpotWin;
            _highestRewardText.text = Language.GetText("Nineke.highestPrize", _maxJackpotWin.FormatThousands());
            _potLockNode.gameObject.SetActive(_curBetChips < _slotData.minJackpotBet);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The show parameter must be a boxed int; it sets this panel's sibling order among the
            // other UI.
            int layer = (int)param;
            transform.SetSiblingIndex(layer);
        }

        void OnWinAnimComplete(Spine.TrackEntry trackEntry)
        {
            _winSp.gameObject.SetActive(false);
            CommonFuncInfo.ReqeustSyncChips();
        }

        /// <summary>
        /// Turning auto on covers the bet toggles with a mask and starts a roll at once; later
        /// rolls chain from the end of PlayRollAnimInternal.
        /// </summary>
        void OnAutoRollValueChanged(bool isOn)
        {
            if (isOn)
            {
                SetBetBtnsEnable(false);
                OnRockerBtnClicked();
            }
            else
            {
                SetBetBtnsEnable(true);
            }
        }

        void SetBetBtnsEnable(bool enable)
        {
            // Blocks the bet toggles with a mask, unlike SetBetBtnEnable, which switches their
            // interactable flag during a spin.
            _emptyBetBtnMask.gameObject.SetActive(!enable);
        }

        void OnEntranceBtnClicked()
        {
            if (!IsShow)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        public void Show()
        {
            IsShow = true;
            _mainNode.gameObject.SetActive(true);
            // Pausing the running slide also keeps a paused Hide tween's OnComplete from later
            // deactivating the main node.
            _slotRect.DOPause();
            _slotRect.DOAnchorPosX(SHOW_POS_X, 0.3f).SetEase(Ease.OutBack);

            _miniSlot.Hide();
            _potTipNode.gameObject.SetActive(false);
            _potTipNode.GetComponent<CanvasGroup>().alpha = 0;
            // The pot tip plays only on the first opening: the pref defaults to 1 and is then set
            // to 0.
            if (UserPrefs.GetInt("IsFirstOpenRoomSlot", 1) == 1)
            {
                // Return early while a tip coroutine handle is still held, so a second one never
                // starts.
                if (_potTipHandler != null) return;
                _potTipHandler = CoroutineProxy.Start(PlayShowPotTipAnim());
                UserPrefs.SetInt("IsFirstOpenRoomSlot", 0);
            }
        }

        /// <summary>
        /// Timeline: wait 0.3 s for the slide, fade in over 0.5 s, hold 3 s, fade out over 0.5 s,
        /// then hide.
        /// </summary>
        IEnumerator PlayShowPotTipAnim()
        {
            yield return Yielders.GetWaitForSeconds(0.3f);
            _potTipNode.gameObject.SetActive(true);
            _potTipNode.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            yield return Yielders.GetWaitForSeconds(3f);
            _potTipNode.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
            yield return Yielders.GetWaitForSeconds(0.5f);
            _potTipNode.gameObject.SetActive(false);
        }

        public void Hide()
        {
            // Stopping the tip coroutine here keeps it from re-showing the tip on a hidden panel.
            if (_potTipHandler != null)
            {
                CoroutineProxy.Stop(_potTipHandler);
                _potTipHandler = null;
            }
            IsShow = false;
            _miniSlot.Show();
            _slotRect.DOPause();
            // The main node is deactivated only after the slide-out finishes, so its content stays
            // visible during the tween.
            _slotRect.DOAnchorPosX(HIDE_POS_X, 0.3f).SetEase(Ease.OutCirc).OnComplete(()=> {
                _mainNode.gameObject.SetActive(false);
            });
        }

        void OnCloseBtnClicked()
        {
            Hide();
        }        

        void OnHelpBtnClicked()
        {
            UIRoomSlotOddTable.Instance.Open();
        }
        void OnPotBtnClicked()
        {
            UIRoomSlotPot.Instance.Open(_curBetChips < _slotData.minJackpotBet);
        }

        void OnRockerBtnClicked()
        {
            if (!CheckCanRollSlot()) return;
            int isAuto = _autoRoll.isOn ? 1 : 0;
            RoomSlotInfo.StartRollSlot(_curBetChips, isAuto, OnRollSlotCallback, OnRollSlotFailCallback);
        }

        bool CheckCanRollSlot()
        {
            // A running roll sequence blocks every new roll, including auto-roll chaining.
            if (_isPlayingRollAnim) return false;
            else if(Global.CurrentSceneType == SceneType.Nineke || Global.CurrentSceneType == SceneType.Pokdeng)
            {
                // Only the Nineke and Pokdeng scenes need the player seated; in any other scene
                // the roll is allowed.
                return CheckIsSit();
            }
            return true;
        }

        bool CheckIsSit()
        {
            if (IsSitDown) return true;
            else
            {
                UITopTip.Show(Language.GetText("Nineke.slotNotSit", true), null, 2f, true);
                // Turning auto off here also raises OnAutoRollValueChanged, which removes the bet
                // mask.
                _autoRoll.isOn = false;
                return false;
            }
        }
        void OnRollSlotCallback(RoomSlotRollData rollData)
        {
            _isPlayingRollAnim = true;
            // Toggles are made non-interactable for the spin and re-enabled in
            // PlayRollAnimInternal.
            SetBetBtnEnable(false);
            _miniSlot.PlayRollAnim(rollData);
            
            // slotPic is indexed [row][column], with column 0, 1, 2 for the left, mid and right
            // reels; before the spin the result goes into images 8 to 10 of each reel.
            for(int i = 0; i < 3; i++)
            {
                _leftImgArr[i + 7].sprite = _slotImgCache.GetSprite(rollData.slotPic[i][0]);
                _midImgArr[i + 7].sprite = _slotImgCache.GetSprite(rollData.slotPic[i][1]);
                _rightImgArr[i + 7].sprite = _slotImgCache.GetSprite(rollData.slotPic[i][2]);
            }
            _rollSlotCoroutineHandler = CoroutineProxy.Start(PlayRollAnimInternal(rollData));
        }

        void OnRollSlotFailCallback()
        {
            // A failed request switches auto off so no further rolls chain.
            _autoRoll.isOn = false;
        }

        IEnumerator PlayRollAnimInternal(RoomSlotRollData rollData)
        {
            StopLoopSound();
            PlayAudio("CommonAudios/room_slot_start.ogg");
            _rockSp.AnimationState.SetAnimation(0, "play2", false);
            _potSp.AnimationState.SetAnimation(0, "light2", true);
            _rollingCnt = 3;
            PlayAudio("CommonAudios/room_slot_loop.ogg");
            PlayRollAnim(_leftRollRect, 0);
            PlayRollAnim(_midRollRect, 0.25f);
            // Staggered starts: each reel loops 10 × 0.2 s = 2 s, then takes a 0.5 s final roll,
            // so the left reel stops at 2.5 s and the right at 3.0 s.
            PlayRollAnim(_rightRollRect, 0.5f);

            yield return new WaitUntil(() => { return _rollingCnt == 0; });
            // Captured so that only this run clears the handle; an auto roll started below can
            // store a newer coroutine in the field before this one ends.
            Coroutine selfHandler = _rollSlotCoroutineHandler;
            //左中右list
            for(int i = 0; i < 3; i++)
            {
                // After the reels stop, the same result is also written into the first three
                // images of each reel.
                _leftImgArr[i].sprite = _slotImgCache.GetSprite(rollData.slotPic[i][0]);
                _midImgArr[i].sprite = _slotImgCache.GetSprite(rollData.slotPic[i][1]);
                _rightImgArr[i].sprite = _slotImgCache.GetSprite(rollData.slotPic[i][2]);
            }
            if (rollData.winChips > 0)
            {
                yield return PlayWinAnim(rollData);
            }
            yield return Yielders.GetWaitForSeconds(0.5f);
            // Cleared before the auto-roll check so that CheckCanRollSlot lets the next roll
            // through.
            _isPlayingRollAnim = false;
            SetBetBtnEnable(true);
            _potSp.AnimationState.SetAnimation(0, "light1", true);
            if (_autoRoll.isOn) OnRockerBtnClicked();

            // When hidden, the pot text jumps to the final value without counting.
            if(IsShow)
                yield return PlayPotTextRollAnim(rollData.pot);
            else
                _potText.text = rollData.pot.FormatThousands();

            if (_rollSlotCoroutineHandler == selfHandler)
                _rollSlotCoroutineHandler = null;
        }

        IEnumerator PlayWinAnim(RoomSlotRollData rollData)
        {
            PlayAudio("CommonAudios/room_slot_win.ogg");
            if(IsShow)
                yield return PlayWinAnimWhenSlotShow(rollData);
            else
                CommonFuncInfo.ReqeustSyncChips();
        }

        IEnumerator PlayPotTextRollAnim(long target)
        {
            if (_potChips == target) yield break;
            // The step spreads the climb over about 30 frames; e.g. from 1,000 to 1,300 the step
            // is 10. A gap under 30 gives step 0, raised to 1, so 20 takes 20 frames. A target
            // below the current value skips the loop and is set directly.
            long step = (target - _potChips) / 30;
            if (step < 1) step = 1;
            while(_potChips < target)
            {
                yield return Yielders.EndOfFrame;
                _potChips += step;
                _potText.text = _potChips.FormatThousands();
            }
            // Snaps to the exact target, since the last step may overshoot.
            _potChips = target;
            _potText.text = _potChips.FormatThousands();
        }

        IEnumerator PlayWinAnimWhenSlotShow(RoomSlotRollData rollData)
        {
            _potSp.AnimationState.SetAnimation(0, "light1", true);
            _winSp.gameObject.SetActive(true);
            _winChipsText.color = Color.white;
            _winChipsText.text = rollData.winChips.FormatThousands();
            // Odds of 10 or more pick the big-win animation.
            if (rollData.odds >= LOOP_TIME)
                _winSp.AnimationState.SetAnimation(0, "SlotBigWin", false);
            else
                _winSp.AnimationState.SetAnimation(0, "SlotWin", false);
            yield return Yielders.GetWaitForSeconds(2.6f);
            // The text fade starts as the wait ends; PlayWinPotAnimWhenSlotShow kills it and
            // resets the color.
            _winChipsText.DOFade(0, 0.3f);
            if (rollData.potReward > 0)
                yield return PlayWinPotAnimWhenSlotShow(rollData.potReward);
        }

        IEnumerator PlayWinPotAnimWhenSlotShow(long reward)
        {
            PlayAudio("CommonAudios/room_slot_win.ogg");
            _potSp.AnimationState.SetAnimation(0, "light1", true);
            _winSp.gameObject.SetActive(true);
            _winSp.AnimationState.SetAnimation(0, "SlotPotWin", false);
            _winChipsText.DOKill();
            _winChipsText.text = reward.FormatThousands();
            _winChipsText.color = Color.white;
            yield return Yielders.GetWaitForSeconds(2.6f);
            _winChipsText.DOFade(0, 0.3f);
        }

        /// <summary>
        /// Each loop moves the strip from Y -44 to -646, then restarts at -44.
        /// </summary>
        void PlayRollAnim(RectTransform rect, float delay = 0)   //-44 ~ -646
        {
            rect.DOPause();
            rect.AnchoredPositionY(-44);
            rect.DOAnchorPosY(-646, ROLL_TIME).SetLoops(LOOP_TIME, LoopType.Restart).SetEase(Ease.Linear)
                .SetDelay(delay)
                .OnComplete(() => 
                {
                    // One more pass from -44 with an overshooting ease; the first reel to finish
                    // stops the loop sound, and every reel decrements _rollingCnt.
                    rect.AnchoredPositionY(-44);
                    PlayAudio("CommonAudios/room_slot_end.ogg");
                    rect.DOAnchorPosY(-646, FINAL_ROLL_TIME).SetEase(Ease.OutBack).OnComplete(()=> {
                        StopLoopSound();
                        _rollingCnt--;
                    });
                });
        }

        void PlayAudio(string name)
        {
            // All slot sounds are muted while the panel is hidden.
            if (!IsShow) return;
            int handle = HotFixAudioPlayer.Play(name);
            // Only the loop sound's handle is kept, so StopLoopSound can cut it off.
            if (name == "CommonAudios/room_slot_loop.ogg")
                _loopSoundHandler = handle;
        }

        void StopLoopSound()
        {
            HotFixAudioPlayer.Instance.Stop(_loopSoundHandler);
        }

        void SetBetBtnEnable(bool status)
        {
            for(int i = 0; i < _betBtns.Length; i++)
            {
                _betBtns[i].interactable = status;
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Closing tears down the roll coroutine, mini slot, loop sound and cached slot data.
            Dispose();
        }

        public void Dispose()
        {
            // Only the handle held in the field is stopped.
            if(_rollSlotCoroutineHandler != null)
            {
                CoroutineProxy.Stop(_rollSlotCoroutineHandler);
                _rollSlotCoroutineHandler = null;
            }
            _miniSlot.Dispose();
            StopLoopSound();
            // Clears the shared slot data held by RoomSlotInfo.
            RoomSlotInfo.Instance.ClearData();
        }

    }
}
