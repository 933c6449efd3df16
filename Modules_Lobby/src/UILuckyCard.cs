/*
 * Lobby window for the lucky-card feature: it shows the player's chips, gems and lucky-card count,
 * switches between rank, exchange and record panels with three tabs, scrolls a banner of other
 * players' exchanges, and drives the exchange guide overlays. OnStart finds child nodes, builds
 * the toggles and maps each LuckyCardFuncType to its panel, so a tab toggle opens or closes the
 * matching panel. OnShow refreshes the balances, selects the exchange tab, may open the intro
 * guide, then requests the record list and starts the banner. The banner cycles through slider
 * records, each finished scroll starting the next. Lobby events refresh the balances and show
 * guide steps, which move LuckyCardInfo.CurExchangeGuideStep from 3_1 to 3_2 and finally to done,
 * then open the my-record window.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using DummyWorld;
using LitJson;
using share.lorbelix.proto;

namespace Modules_Lobby
{
    public class UILuckyCard : UISingletonWindow<UILuckyCard>
    {
        /// <summary>
        /// Returns the chip counter's parent node, the same transform whose child holds the chips
        /// text.
        /// </summary>
        public Transform ChipsIconNode
        {
            get
            {
                return _chipsValueNode;
            }
        }

        public override WinType WinType
        {
            get { return WinType.Normal; }
        }

        public override string Bundle
        {
            get { return "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCard"; }
        }

        private Button _returnBtn;

        private Button _helpBtn;
        private Button _taskBtn;
        private Button _myRecordBtn;

        private Text _chipsValue;
        private Text _gemValue;
        private Text _luckCardValue;

        private UIToggleExt _rankTab;
        private UIToggleExt _exchangeTab;
        private UIToggleExt _exchangeRecordTab;

        private Transform _luckyCardNode;
        private Transform _chipsValueNode;

        private GameObject _myRecordRedDot;
        
        private Transform _broadcastNode;
        private RichText _exchangeBroadcastText;
        /// <summary>
        /// Seconds of scroll per unit of distance; a 1000-wide text scrolls for 1000 * 0.015 = 15
        /// seconds.
        /// </summary>
        private const float MOVE_SPEED = 0.015f;
        /// <summary>
        /// Start position of the banner text; its x also sets the shortest duration, because any
        /// narrower text still scrolls for 774 * 0.015 = 11.61 seconds.
        /// </summary>
        private Vector2 TEXT_BEGIN_POS = new Vector2(774, 0);
        /// <summary>
        /// True while a banner scroll tween runs; new messages are dropped until its OnComplete
        /// clears it.
        /// </summary>
        private bool _isBroadcastShowing = false;

        /// <summary>
        /// One panel per tab type, filled once in OnStart and emptied in OnDestroy.
        /// </summary>
        private Dictionary<LuckyCardFuncType, UIPanelExt> _panels = new Dictionary<LuckyCardFuncType, UIPanelExt>();

        /// <summary>
        /// Overlays for the exchange guide; 3_1 sits on the exchange panel, and 3_2 is also reused
        /// for steps 5_1 and 5_2.
        /// </summary>
        private ExchangeGuideTipsItem _exchangeGuideTipsItem_3_1;
        private ExchangeGuideTipsItem _exchangeGuideTipsItem_3_2;
        private Image _exchangePanelLigth;

        protected override void OnStart()
        {
            base.OnStart();

            Transform contentNode = transform.Find("content");

            Transform topNode = contentNode.Find("topNode");
            Transform leftNode = contentNode.Find("leftNode");

            _returnBtn = topNode.Find("returnBtn").GetComponent<Button>();
            _helpBtn = topNode.Find("helpBtn").GetComponent<Button>();
            _taskBtn = topNode.Find("taskBtn").GetComponent<Button>();
            _myRecordBtn = contentNode.Find("myRecordBtn").GetComponent<Button>();

            _chipsValue = topNode.Find("ChipNode/Text").GetComponent<Text>();
            _chipsValueNode = topNode.Find("ChipNode");

            _gemValue = topNode.Find("gemNode/gemValue").GetComponent<Text>();
            _luckCardValue = topNode.Find("luckCardNode/luckCardValue").GetComponent<Text>();
            _luckyCardNode = topNode.Find("luckCardNode");

            _myRecordRedDot = contentNode.Find("myRecordBtn/redDot").gameObject;

            _broadcastNode = contentNode.Find("broadcastTip");
            _exchangeBroadcastText = _broadcastNode.Find("Mask/Text").GetComponent<RichText>();

            _rankTab = new UIToggleExt(leftNode.Find("rankTab"), 1);
            _exchangeTab = new UIToggleExt(leftNode.Find("exchangeTab"), 1);
            _exchangeRecordTab = new UIToggleExt(leftNode.Find("exchangeRecordTab"), 1);

            GameObject rankPanel = contentNode.Find("rankPanel").gameObject;
            // Each panel starts hidden and becomes visible only when its tab turns on.
            rankPanel.SetActive(false);
            _panels.Add(LuckyCardFuncType.rank, new LuckyCardRankPanel(rankPanel, contentNode));

            GameObject exchangePanel = contentNode.Find("exchangePanel").gameObject;
            exchangePanel.SetActive(false);
            _panels.Add(LuckyCardFuncType.exchange, new LuckyCardExchangePanel(exchangePanel, contentNode));

            GameObject recordPanel = contentNode.Find("recordPanel").gameObject;
            recordPanel.SetActive(false);
            _panels.Add(LuckyCardFuncType.exchangeRecord, new LuckyCardRecordPanel(recordPanel, contentNode));

            // 获取兑换界面的3_1引导项
            Transform exchange3_1 = exchangePanel.transform.Find("ExchangeGuideTipsItem_3_1");
            // Highlight image that pulses while guide step 3_1 is shown.
            _exchangePanelLigth = exchangePanel.transform.Find("ligth").GetComponent<Image>();
            _exchangeGuideTipsItem_3_1 = new ExchangeGuideTipsItem(exchange3_1);
            // Both guide overlays stay hidden until their step is shown.
            _exchangeGuideTipsItem_3_1.Hide();
            // 获取我的兑换界面的3_2引导项
            _exchangeGuideTipsItem_3_2 = new ExchangeGuideTipsItem(contentNode.Find("ExchangeGuideTipsItem_3_2"));
            _exchangeGuideTipsItem_3_2.Hide();

            _returnBtn.onClick.AddListener(OnClickReturnBtn);

            _helpBtn.onClick.AddListener(OnClickHelpBtn);

            _taskBtn.onClick.AddListener(OnClickObtainBtn);

            _myRecordBtn.onClick.AddListener(OnClickMyRecordBtn);

            // Each tab forwards both its on and off changes, so the panel of the tab being left is
            // closed.
            _rankTab.OnValueChanged((isOn) => { OnClickToggle(isOn, LuckyCardFuncType.rank); });
            _exchangeTab.OnValueChanged((isOn) =>
            {
                OnClickToggle(isOn, LuckyCardFuncType.exchange);
            });
            _exchangeRecordTab.OnValueChanged((isOn) => { OnClickToggle(isOn, LuckyCardFuncType.exchangeRecord); });
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();

            // Every listener added here is removed with the same key and handler in
            // RemoveEventListeners; keep the two lists matched.
            EventCenter.AddListener("LobbyEventNames.EvtLuckyCardRefreshExchangeBroadcast", RefreshBroadcast);
            EventCenter.AddListener("LobbyEventNames.EvtUserLuckyCardChange", ShowBaseInfo);
            EventCenter.AddListener("LobbyEventNames.EvtUserChipsChange", ShowBaseInfo);
            EventCenter.AddListener("LobbyEventNames.EvtUserGemChange", ShowBaseInfo);
            // A red-dot refresh also reruns ShowBaseInfo, because that method updates the
            // my-record red dot too.
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowBaseInfo);

            EventCenter.AddListener("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_3_1", ShowExchangeGuideStep_3_1);
            EventCenter.AddListener("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_1", ShowExchangeGuideStep_5_1);
            EventCenter.AddListener("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_2", ShowExchangeGuideStep_5_2);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();

            EventCenter.RemoveListener("LobbyEventNames.EvtLuckyCardRefreshExchangeBroadcast", RefreshBroadcast);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserLuckyCardChange", ShowBaseInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserChipsChange", ShowBaseInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserGemChange", ShowBaseInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowBaseInfo);

            EventCenter.RemoveListener("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_3_1", ShowExchangeGuideStep_3_1);
            EventCenter.RemoveListener("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_1", ShowExchangeGuideStep_5_1);
            EventCenter.RemoveListener("LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_2", ShowExchangeGuideStep_5_2);
        }

        /// <summary>
        /// The data argument is ignored; its default lets the method serve both as an event handler
        /// and as a direct call.
        /// </summary>
        private void ShowBaseInfo(object data = null)
        {
            _chipsValue.text = Global.user.chips.FormatThousands();
            _gemValue.text = Global.user.gem.FormatToThousands();
            _luckCardValue.text = Global.user.foca.FormatThousands();
            // The red dot follows the lobby red-dot flag stored under the key "foca".
            _myRecordRedDot.SetActive(LobbyMgr.Instance.GetLobbyRedDotValue("foca"));
        }

        private void ShowExchangeGuideStep_3_1(object data = null)
        {
            // Guide events can arrive while the window is closed; they are ignored then.
            if (!IsOpened)
                return;
            // Only acts when the stored step is 3_1, so a repeated event at a later step shows
            // nothing.
            if(LuckyCardExchangeGuideStep.guideStep_3_1 == LuckyCardInfo.CurExchangeGuideStep) {
                // The sequence is created before the callback so that a mask click can kill the
                // looping pulse.
                Sequence seq = DOTween.Sequence();
                ExchangeGuideTipsItemData ed = new ExchangeGuideTipsItemData(Language.GetText(@"LuckyCard.guideTipsStep_3_1"), false, null);
                ed.showMask = true;
                ed.showFinger = false;
                // A mask click advances the stored step to 3_2, stops the pulse and hides the
                // highlight, then shows step 3_2 at once.
                ed.maskClickCallback = () =>
                {
                    LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_3_2;
                    seq.Kill(false);
                    _exchangePanelLigth.DOKill(false);
                    _exchangePanelLigth.gameObject.SetActive(false);
                    _exchangeGuideTipsItem_3_1.Hide();
                    ShowExchangeGuideStep_3_2();
                };
                _exchangeGuideTipsItem_3_1.Show(ed);
                _exchangePanelLigth.gameObject.SetActive(true);
                // The pulse fades to 0.5 alpha over 0.5 s and back to 1 over 0.5 s, and
                // SetLoops(-1) repeats it until the mask callback kills it.
                seq.Append(_exchangePanelLigth.DOFade(0.5f, 0.5f));
                seq.Append(_exchangePanelLigth.DOFade(1, 0.5f));
                seq.PlayForward();
                seq.SetLoops(-1);
            }
        }

        /// <summary>
        /// Has no IsOpened check; it runs from the 3_1 mask callback or from
        /// CheckExchangeGuideStep.
        /// </summary>
        private void ShowExchangeGuideStep_3_2()
        {
            ExchangeGuideTipsItemData ed = new ExchangeGuideTipsItemData(Language.GetText(@"LuckyCard.guideTipsStep_3_2"), false, null);
            ed.showMask = true;
            ed.showExecuteBtn = true;
            ed.showFinger = true;
            // Finishing marks the guide done in memory, calls LuckyCardExchangeGuideDone, hides
            // the overlay and opens the my-record window.
            ed.executeCallback = () => {
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_done;
                LuckyCardInfo.LuckyCardExchangeGuideDone();
                _exchangeGuideTipsItem_3_2.Hide();

                // 这里点击完成后打开记录界面
                OnClickMyRecordBtn();
            };
            _exchangeGuideTipsItem_3_2.Show(ed);
        }

        /// <summary>
        /// Steps 5_1 and 5_2 reuse the 3_2 overlay with their own text and the same finishing
        /// callback as step 3_2.
        /// </summary>
        private void ShowExchangeGuideStep_5_1(object data = null)
        {
            if (!IsOpened)
                return;
            ExchangeGuideTipsItemData ed = new ExchangeGuideTipsItemData(Language.GetText(@"LuckyCard.guideTipsStep_5_1"), false, null);
            ed.showMask = true;
            ed.showExecuteBtn = true;
            ed.showFinger = true;
            ed.executeCallback = () => {
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_done;
                LuckyCardInfo.LuckyCardExchangeGuideDone();
                _exchangeGuideTipsItem_3_2.Hide();

                // 这里点击完成后打开记录界面
                OnClickMyRecordBtn();
            };
            _exchangeGuideTipsItem_3_2.Show(ed);
        }

        private void ShowExchangeGuideStep_5_2(object data = null)
        {
            if (!IsOpened)
                return;
            ExchangeGuideTipsItemData ed = new ExchangeGuideTipsItemData(Language.GetText(@"LuckyCard.guideTipsStep_5_2"), false, null);
            ed.showMask = true;
            ed.showExecuteBtn = true;
            ed.showFinger = true;
            ed.executeCallback = () => {
                LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_done;
                LuckyCardInfo.LuckyCardExchangeGuideDone();
                _exchangeGuideTipsItem_3_2.Hide();

                // 这里点击完成后打开记录界面
                OnClickMyRecordBtn();
            };
            _exchangeGuideTipsItem_3_2.Show(ed);
        }

        /// <summary>
        /// Shows the overlay for the stored step; done, None and any other step show nothing.
        /// </summary>
        private void CheckExchangeGuideStep()
        {
            if (LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_3_1) {
                ShowExchangeGuideStep_3_1();
            } else if(LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_3_2) {
                ShowExchangeGuideStep_3_2();
            } else if (LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_5_1) {
                ShowExchangeGuideStep_5_1();
            } else if (LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_5_2) {
                ShowExchangeGuideStep_5_2();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();

            ShowBaseInfo();

            // The exchange tab is the default view on every show.
            _exchangeTab.IsOn = true;

            // 如果进入界面时并非幸运卡的引导步骤完成以及其他功能的引导步骤结束，则进行界面引导
            if (LuckyCardInfo.CurGuideStep != LuckyCardGuideStep.Done &&
                (LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_done ||
                LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.None)) {
                UILuckyCardGuide.Instance.Open();
            }

            // The flag is cleared here because OnClose kills the scroll tween before its
            // OnComplete can reset it; without this, no banner would start after reopening.
            _broadcastNode.gameObject.SetActive(false);
            _isBroadcastShowing = false;
            // When the record list arrives, StartShowBroadcast loads the slider records and begins
            // the cycle.
            LuckyCardInfo.ReqLuckyCardRecordList(true, () => { StartShowBroadcast(); }, null);
        }

        private void OnClickToggle(bool isOn, LuckyCardFuncType funcType)
        {
            Debug.Log("funcType = " + funcType + ", isOn = " + isOn);
            if (isOn)
            {
                // Guards against a tab type that has no panel in the map.
                if (_panels.ContainsKey(funcType))
                {
                    _panels[funcType].Open();
                }

                // The my-record button shows on the exchange and record tabs and hides on the rank
                // tab.
                _myRecordBtn.gameObject.SetActive(funcType != LuckyCardFuncType.rank);
            }   
            else
            {
                // 代码修改成false的时候会调用切换事件
                // 这里不再显示信息
                if (_panels.ContainsKey(funcType))
                {
                    _panels[funcType].Close();
                }
            }
        }

        private void OnClickReturnBtn()
        {
            Close();
        }

        private void OnClickHelpBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UILuckyCardHelp.Instance.Open();
        }

        private void OnClickObtainBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UILuckyCardTask.Instance.Open();
        }

        private void OnClickMyRecordBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UILuckyCardMyRecord.Instance.Open();
        }

        private void ShowBroadcastMsg(string msg)
        {
            // 当前正在显示广播时，不处理
            if (_isBroadcastShowing)
                return;

            _isBroadcastShowing = true;

            RectTransform textRect = _exchangeBroadcastText.GetComponent<RectTransform>();
            // Stops any tween left on the text before a new one starts.
            textRect.DOKill();

            _broadcastNode.gameObject.SetActive(true);
            // Newlines become spaces so the message stays on one line, and the width is read only
            // after the text is set.
            _exchangeBroadcastText.text = msg.Replace("\n", " ");
            float textWidth = _exchangeBroadcastText.preferredWidth;
            textRect.anchoredPosition = TEXT_BEGIN_POS;

            // Example: width 500 is below 774, so the scroll takes 774 * 0.015 = 11.61 s; width
            // 2000 takes 2000 * 0.015 = 30 s.
            float moveTime = textWidth < TEXT_BEGIN_POS.x ? TEXT_BEGIN_POS.x * MOVE_SPEED : textWidth * MOVE_SPEED;
            // The text moves from x = 774 to -width so it fully leaves on the left; on completion
            // the next message starts, which forms the loop.
            textRect.DOAnchorPos(new Vector2(-textWidth, 0), moveTime).SetEase(Ease.Linear).OnComplete(() =>
            {
                _isBroadcastShowing = false;
                ShowNextBroadcastMsg();
            });
        }

        /// <summary>
        /// Messages to cycle and the position of the next one; StartShowBroadcast replaces both.
        /// </summary>
        private List<LuckyCardRecordData> _broadcastList = new List<LuckyCardRecordData>();
        private int _nextBroadcastIndex = 0;
        private void ShowNextBroadcastMsg()
        {
            if (_isBroadcastShowing || !IsOpened)
                return;

            // Wraps to the start after the last entry, so three records play as 0, 1, 2, 0 and so
            // on.
            _nextBroadcastIndex = _nextBroadcastIndex >= _broadcastList.Count ? 0 : _nextBroadcastIndex;
            if (_broadcastList == null || _broadcastList.Count == 0)
                return;

            LuckyCardRecordData data = _broadcastList[_nextBroadcastIndex];
            // A null entry hides the banner and starts no tween, so the cycle halts there until
            // StartShowBroadcast runs again.
            if (data != null)
            {
                string msg = Language.GetText(@"LuckyCard.playerExchangeTips", data.name, data.productName);
                _nextBroadcastIndex++;
                ShowBroadcastMsg(msg);
            }
            else
            {
                _broadcastNode.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces the list and restarts at index 0; if a scroll is running, ShowNextBroadcastMsg
        /// returns early and the new list takes over when that scroll ends.
        /// </summary>
        private void StartShowBroadcast()
        {
            _broadcastList = LuckyCardInfo.GetSliderRecords();
            _nextBroadcastIndex = 0;
            ShowNextBroadcastMsg();
        }

        private void RefreshBroadcast(object data)
        {
            StartShowBroadcast();
        }

        /// <summary>
        /// These return current world positions of the exchange tab, record button, lucky-card
        /// counter and task button for callers outside this window.
        /// </summary>
        public Vector3 GetExchangeTabWorldPos()
        {
            return _exchangeTab.transform.position;
        }

        public Vector3 GetMyRecordBtnWorldPos()
        {
            return _myRecordBtn.transform.position;
        }

        public Vector3 GetMyLuckyCardWorldPos()
        {
            return _luckyCardNode.transform.position;
        }

        public Vector3 GetTaskBtnWorldPos()
        {
            return _taskBtn.transform.position;
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Stops the banner scroll; _isBroadcastShowing stays true until OnShow resets it.
            RectTransform textRect = _exchangeBroadcastText.GetComponent<RectTransform>();
            textRect.DOKill();

            // Each panel is told to update its data and then closed.
            var itr = _panels.GetEnumerator();
            while (itr.MoveNext())
            {
                if (itr.Current.Value != null)
                {
                    itr.Current.Value.UpdateData();
                    itr.Current.Value.Close();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Each panel is destroyed before the map is cleared, so the window keeps no references
            // to them.
            var itr = _panels.GetEnumerator();
            while (itr.MoveNext())
            {
                if (itr.Current.Value != null)
                {
                    itr.Current.Value.Destroy();
                }
            }
            _panels.Clear();
        }
    }
}
