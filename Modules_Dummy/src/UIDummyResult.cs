/*
 * Shows the end-of-hand result window. A main panel shows the first result row in detail plus
 * three brief slots; a second panel with three detailed slots slides in on request. OnShow takes
 * the row list from the window parameter and records every score for rank lookup. It then binds
 * rows to slots by vid and starts a countdown coroutine on UIDummy. The countdown fills a progress
 * bar and label, raises an auto-operate event once, and closes the window on bankruptcy, low chips
 * or timeout; the start, return and switch buttons each run their action, stop the countdown and
 * close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using Modules_Lobby;
using DummyWorld;

namespace Modules_Dummy{
    public class UIDummyResult: UISingletonWindow<UIDummyResult>
    {
        #region 组件
        private Transform _mainResultPanel;
        private Transform _infoResultPanel;

        /// <summary>
        /// Three brief slots built in OnStart; a slot's index equals vid - 1 of the row bound to
        /// it.
        /// </summary>
        private List<DummyResultBriefItem> _mainBriefItemList = new List<DummyResultBriefItem>();
        /// <summary>
        /// Three detailed slots on the info panel, indexed the same way as the brief slots.
        /// </summary>
        private List<DummyResultDetailedItem> _infoDetailedItemList = new List<DummyResultDetailedItem>();
        private Button _moreBtn;
        private Button _returnMainBtn;
        private Button _startBtn;
        private Button _returnBtn;
        private Button _switchBtn;

        private SkeletonGraphic _resultTitleAnim;
        private Image _resultCountdownProgress;
        private Text _resultCountdownLabel;

        /// <summary>
        /// Detailed view of the first result row on the main panel. It wraps a child already in the
        /// window rather than a clone and uses slot index -1.
        /// </summary>
        private DummyResultDetailedItem _mainDetailedItem;
        private GameObject _dummyPrefab;
        private GameObject _awardPunsihPackPrefab;
        private GameObject _pokerPrefab;
        private GameObject _resultBriefItemPrefab;
        private GameObject _resultDetailedItemPrefab;

        /// <summary>
        /// Row list passed in as the window parameter. Row 0 drives the title animation, sound,
        /// countdown length and the main detailed view.
        /// </summary>
        private List<DummyResultItemData> _resultData;
        /// <summary>
        /// Countdown length: the first row's settleTime times 1000, in the same unit as
        /// DateTimeUtils.GetTimeStamp(true).
        /// </summary>
        private long _settleTime;
        /// <summary>
        /// Horizontal slide distance. When details are shown, the main panel moves to -1172 and the
        /// info panel to 0.
        /// </summary>
        private float _panelMoveX = 1172;
        /// <summary>
        /// True while the main panel is in view. UpdateResultPanelStatus compares against it, so a
        /// repeated click does nothing.
        /// </summary>
        private bool _isShowMainPanel = true;
        private float _movePanelTime = 0.3f;
        /// <summary>
        /// Compared with the countdown's loop counter, which rises by one per frame, so the
        /// auto-operate event fires on frame 312 rather than after a span of seconds.
        /// </summary>
        private float _chackAutoTime = 312f;
        /// <summary>
        /// Handle of the coroutine started on UIDummy; it is null whenever no countdown is running.
        /// </summary>
        private Coroutine _countdownHandle;

        //其他
        private List<int> _scoreList = new List<int>();
        #endregion

        #region Overrides
        public override string Bundle => "Modules_Dummy/DummyResult/UIDummyResult";

        /// <summary>
        /// Looks up every child node and prefab once, then builds the fixed slot objects. The count
        /// of 3 here must cover every vid that results can carry, because rows index the slot lists
        /// by vid - 1.
        /// </summary>
        protected override void OnStart()
        {
            _mainResultPanel = transform.Find("content_mask/MainResultPanel");
            _infoResultPanel = transform.Find("content_mask/ResultInfoPanel");
            _resultTitleAnim = transform.Find("dummy_result_title_anim").GetComponent<SkeletonGraphic>();
            _resultCountdownProgress = transform.Find("result_countdown_bg/result_countdown_progress").GetComponent<Image>();
            _resultCountdownLabel = transform.Find("result_countdown_bg/result_countdown_label").GetComponent<Text>();
            _moreBtn = transform.Find("more_info_btn").GetComponent<Button>();
            _returnMainBtn = transform.Find("return_main_btn").GetComponent<Button>();
            _startBtn = transform.Find("start_btn").GetComponent<Button>();
            _returnBtn = transform.Find("return_btn").GetComponent<Button>();
            _switchBtn = transform.Find("switch_btn").GetComponent<Button>();

            _dummyPrefab = transform.Find("prefab_node/DummyResultDummyItem").gameObject;
            _awardPunsihPackPrefab = transform.Find("prefab_node/DummyResultAwardPunishPackItem").gameObject;
            _pokerPrefab = transform.Find("prefab_node/DummyPoker").gameObject;
            _resultBriefItemPrefab = transform.Find("prefab_node/DummyResultBriefItem").gameObject;
            _resultDetailedItemPrefab = transform.Find("prefab_node/DummyResultDetailedItem").gameObject;

            GameObject mainDetailedItemPref = _mainResultPanel.Find("DummyResultDetailedItem").gameObject;
            Transform mainBriefItemListTrans = _mainResultPanel.Find("result_brief_list");
            // The window's own detailed item is activated and wrapped directly, not cloned like
            // the slots below.
            mainDetailedItemPref.SetActive(true);
            _mainDetailedItem = new DummyResultDetailedItem(mainDetailedItemPref.transform, _dummyPrefab, _awardPunsihPackPrefab, _pokerPrefab, -1); 
            for (int i = 0; i < 3; i++)
            {
                // Clones are parented with worldPositionStays false, so they take the list's local
                // layout instead of keeping their world position.
                GameObject pref = Instantiate(_resultBriefItemPrefab);
                pref.SetActive(true);
                DummyResultBriefItem item = new DummyResultBriefItem(pref.transform, i);
                item.transform.SetParent(mainBriefItemListTrans, false);
                _mainBriefItemList.Add(item);
            }

            for (int i = 0; i < 3; i++)
            {
                GameObject pref = Instantiate(_resultDetailedItemPrefab);
                pref.SetActive(true);
                DummyResultDetailedItem item = new DummyResultDetailedItem(pref.transform, _dummyPrefab, _awardPunsihPackPrefab, _pokerPrefab, i);
                item.transform.SetParent(_infoResultPanel, false);
                _infoDetailedItemList.Add(item);
            }

            _moreBtn.onClick.AddListener(OnMoreBtnClick);
            _returnMainBtn.onClick.AddListener(OnReturnMainBtnClick);
            _startBtn.onClick.AddListener(OnStartClick);
            _returnBtn.onClick.AddListener(OnReturnClick);
            _switchBtn.onClick.AddListener(OnSwitchClick);
        }

        /// <summary>
        /// Scores are collected before binding because GetRank reads _scoreList. A null parameter
        /// skips binding and goes through OnClose.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            _resultData = (List<DummyResultItemData>) param;
            CDebug.Log(DebugType.Debug, "[UIDummyResult OnShow] _resultData = {0}", _resultData);
            if (_resultData != null)
            {
                CDebug.Log(DebugType.Debug, "[UIDummyResult OnShow] _resultData Count = {0}", _resultData.Count);
                _scoreList.Clear();
                foreach (DummyResultItemData item in _resultData)
                {
                    _scoreList.Add(item.score);
                }
                UpdateResultItemData();
            }
            else
            {
                OnClose();
            }
            // 检查破产状态，禁用开始按钮
            _startBtn.interactable = !(BroadcastUtil.Instance.GetBankruptStatus() == true && 
                Global.user.chips < (long)Singleton<DummyGameMgr>.Instance.loginResponseData.buyin);
        }

        /// <summary>
        /// Binds row 0 to the main view and the remaining rows to slots chosen by vid, then starts
        /// the countdown.
        /// </summary>
        void UpdateResultItemData()
        {
            // With settleTime 15, _settleTime becomes 15000, and the label later divides by 1000
            // to count from 15 down to 0.
            _settleTime = _resultData[0].settleTime * 1000;
            // Win or lose is judged only by row 0's chip change, and zero counts as a win.
            string actionName = (_resultData[0].deltaChips >= 0) ? "play_win" : "play_lose";
            _resultTitleAnim.AnimationState.SetAnimation(0, actionName, true);
            HotFixAudioPlayer.Play(_resultData[0].deltaChips >=0 ? "DummyAudios/dummy_victory.ogg" : "DummyAudios/dummy_lose.ogg");
            
            _mainDetailedItem.gameObject.SetActive(true);
            _mainDetailedItem.BindData(_resultData[0], GetRank(_resultData[0].score), true);
            // Every slot is shown; one that the data leaves unbound shows the empty seat, not the
            // player of an earlier round.
            for(int i = 0; i < _mainBriefItemList.Count; i++)
            {
                _mainBriefItemList[i].gameObject.SetActive(true);
                _infoDetailedItemList[i].gameObject.SetActive(true);
                _mainBriefItemList[i].ShowEmptySeat();
                _infoDetailedItemList[i].ShowEmptySeat();
            }
            // Walks rows from the last one down to 1 and moves each bound slot to the front, so
            // the final sibling order follows row order. Rows 1 to 3 with vids 3, 1, 2 end up as
            // slots 2, 0, 1. Rows with vid 0 leave their slot on the empty-seat view.
            for (int i = _resultData.Count - 1; i > 0; i--)
            {
                int rank = GetRank(_resultData[i].score);
                if(_resultData[i].vid == 0)
                {
                    continue;
                }
                // vid must be 1 to 3 here, matching the three slots made in OnStart.
                _mainBriefItemList[_resultData[i].vid - 1].BindData(_resultData[i], rank);
                _infoDetailedItemList[_resultData[i].vid - 1].BindData(_resultData[i], rank, false);
                _mainBriefItemList[_resultData[i].vid - 1].transform.SetAsFirstSibling();
                _infoDetailedItemList[_resultData[i].vid - 1].transform.SetAsFirstSibling();
            }
            // The coroutine runs on UIDummy, so StopResultCountdown stops it through UIDummy using
            // this handle.
            _countdownHandle = UIDummy.StartCoroutine(ResultCountdown());
        }
        
        /// <summary>
        /// Loops once per frame until the end time. Each tick runs its checks in order: bankrupt
        /// logout, the one-time auto-operate event, the low-chip exit, then timeout.
        /// </summary>
        IEnumerator ResultCountdown()
        {
            // Both the start and every later tick use GetTimeStamp(true), so endTime and
            // _settleTime share one unit.
            long startTime = DateTimeUtils.GetTimeStamp(true);
            long endTime = startTime + _settleTime;
            bool invokeStatus = false;
            int count = 0;
            do
            {
                count++;
                yield return Yielders.EndOfFrame;
                // Bankruptcy is checked only once the counter reaches 125 frames.
                if (count >= 125 && BroadcastUtil.Instance.GetBankruptStatus() == true)
                {
                    Singleton<DummyGameMgr>.Instance.Logout();
                    StopResultCountdown();
                    Close();
                    yield return null;
                }
                // invokeStatus limits the auto-operate event to one call per countdown.
                if (count >= _chackAutoTime && !invokeStatus)
                {
                    invokeStatus = true;
                    EventCenter.Invoke(DummyEvent.DummyChackAutoOperate);
                }
                // The null check keeps buyin from being read before login data exists; the exit
                // waits for the same 125-frame threshold.
                if (Singleton<DummyGameMgr>.Instance.loginResponseData != null
                    && count >= 125
                    && Global.user.chips < (long)Singleton<DummyGameMgr>.Instance.loginResponseData.buyin)
                {
                    EventCenter.Invoke("LobbyEventNames.EvtCheckBankrupt", true);
                    StopResultCountdown();
                    Close();
                    yield return null;
                }
                startTime = DateTimeUtils.GetTimeStamp(true);
                // Fraction elapsed: with _settleTime 15000 and 6000 left, (15000 - 6000) / 15000 =
                // 0.6.
                _resultCountdownProgress.fillAmount = (_settleTime - (endTime - startTime)) / (float)_settleTime;
                // On timeout, the label shows 0 and the same change-table event as the start
                // button is raised before closing.
                if(startTime >= endTime)
                {
                    StopResultCountdown();
                    _resultCountdownLabel.text = "0";
                    EventCenter.Invoke("LobbyEventNames.EvtBankruptChangeTable", null);
                    Close();
                    yield return null;
                }
                // Remaining time is shown rounded down after dividing by 1000, so 7400 left shows
                // 7.
                _resultCountdownLabel.text = Math.Floor((endTime - startTime)/1000.0f).ToString();
            }
            while (endTime > startTime);
        }

        /// <summary>
        /// Clearing the handle makes a second call do nothing; the close paths call this and
        /// OnClose calls it again.
        /// </summary>
        void StopResultCountdown()
        {
            if (_countdownHandle != null)
            {
                UIDummy.StopCoroutine(_countdownHandle);
                _countdownHandle = null;
            }
        }

        void OnMoreBtnClick()
        {
            UpdateResultPanelStatus(false);
        }

        void OnReturnMainBtnClick()
        {
            UpdateResultPanelStatus(true);
        }

        /// <summary>
        /// Both targets are computed from the old flag before it flips. Leaving the main panel
        /// moves it to -_panelMoveX and the info panel to 0; returning moves the main panel to 23
        /// and the info panel to _panelMoveX.
        /// </summary>
        void UpdateResultPanelStatus(bool status)
        {
            if (_isShowMainPanel == status)
                return;
            float fromPosX = _isShowMainPanel ? -_panelMoveX : 23;
            float toPosX = _isShowMainPanel ? 0 : _panelMoveX;
            _isShowMainPanel = status;
            // Only one of the two toggle buttons is visible at a time, matching the panel in view.
            _moreBtn.gameObject.SetActive(_isShowMainPanel);
            _returnMainBtn.gameObject.SetActive(!_isShowMainPanel);
            _mainResultPanel.DOLocalMoveX(fromPosX, _movePanelTime);
            _infoResultPanel.DOLocalMoveX(toPosX, _movePanelTime);
        }

        /// <summary>
        /// Raises the same change-table event as a countdown that runs out.
        /// </summary>
        void OnStartClick()
        {
            EventCenter.Invoke("LobbyEventNames.EvtBankruptChangeTable", null);
            StopResultCountdown();
            Close();
        }

        /// <summary>
        /// Logs out through the game manager before stopping the countdown and closing.
        /// </summary>
        void OnReturnClick()
        {
            Singleton<DummyGameMgr>.Instance.Logout();
            StopResultCountdown();
            Close();
        }

        /// <summary>
        /// Raises the switch-table event, then stops the countdown and closes.
        /// </summary>
        void OnSwitchClick()
        {
            EventCenter.Invoke(DummyEvent.DummySwitchTable);
            StopResultCountdown();
            Close();
        }

        /// <summary>
        /// Rank is 1 plus the number of recorded scores strictly above the given one, so ties share
        /// a rank: scores 50, 30, 30 give ranks 1, 2, 2.
        /// </summary>
        int GetRank(int score)
        {
            int rank = 1;
            foreach (int value in _scoreList)
            {
                if (value > score)
                {
                    rank++;
                }
            }
            return rank;
        }

        /// <summary>
        /// Stops the countdown and returns to the main panel so the next show starts there; the
        /// slide is skipped when the main panel is already in view.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            StopResultCountdown();
            UpdateResultPanelStatus(true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion
    }
}
