/*
 * Drives the Pokdeng table's control bar. Its buttons and toggles are looked up once, in the
 * constructor, under a given transform, and clicks are turned into packets sent through
 * PokdengSocket or into calls on PokdengGameMgr and UIPokdeng. SetFastBets must run before any
 * quick-bet button is clicked, because it supplies the amounts the four bet buttons send, as well
 * as the repeat and max amounts. The Show methods only switch child panels on or off.
 * CheckAutoAskPoker turns a preselected auto toggle into a delayed ask or no-ask request.
 */
using Modules_Lobby;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokdengControlPanel
    {
        //*******************  组件  ******************
        private Transform transform;
        private Transform _betBtnsPanel;
        private Transform _askPokerBtnsPanel;
        private Transform _autoBtnsPanel;
        private Transform _switchTablePanel;
        private Transform _sitDownPanle;

        private List<Button> _betBtns = new List<Button>();
        private Button _repeatBetBtn;
        private Button _maxBetBtn;

        private Button _askPokerBtn;
        private Button _notAskPokerBtn;
        private Toggle _autoAskPokerToggle;
        private Toggle _autoNotAskPokerToggle;
        private Button _switchTableBtn;
        private Button _sitDownBtn;
        /// <summary> 快捷下注的的按钮值 </summary>
        private ulong[] _fastBetChipsArr;
        private long _maxBet;
        private long _repeatBet;

        public PokdengControlPanel(Transform tr)
        {
            transform = tr;
            Init();
        }

        /// <summary>
        /// Every child is found by name. A missing node makes Find return null and the following
        /// GetComponent call throw, so the hierarchy must contain betBtns with betBtn_1 to
        /// betBtn_4, repeatBetBtn and maxBetBtn, plus askPokerBtns, autoBtns, switchTable and
        /// sitDownTips with their named children.
        /// </summary>
        private void Init()
        {
            _betBtns = new List<Button>();
            _betBtnsPanel = transform.Find("betBtns");
            for (int i = 0; i < 4; i++)
            {
                // Copied to a local so each listener keeps its own value; capturing i directly
                // would give every button the loop's final value, 4.
                var index = i;
                var btn = _betBtnsPanel.Find($"betBtn_{i + 1}").GetComponent<Button>();
                _betBtns.Add(btn);
                _betBtns[i].onClick.AddListener(() => { OnBetBtnClicked(index); });
            }
            _repeatBetBtn = _betBtnsPanel.Find($"repeatBetBtn").GetComponent<Button>();
            _maxBetBtn = _betBtnsPanel.Find($"maxBetBtn").GetComponent<Button>();

            _askPokerBtnsPanel = transform.Find("askPokerBtns");
            _askPokerBtn = _askPokerBtnsPanel.Find("askPokerBtn").GetComponent<Button>();
            _notAskPokerBtn = _askPokerBtnsPanel.Find("notAskPokerBtn").GetComponent<Button>();

            _autoBtnsPanel = transform.Find("autoBtns");
            _autoAskPokerToggle = _autoBtnsPanel.Find("autoAskPokerBtn").GetComponent<Toggle>();
            _autoNotAskPokerToggle = _autoBtnsPanel.Find("autoNotAskPokerBtn").GetComponent<Toggle>();

            _switchTablePanel = transform.Find("switchTable");
            _switchTableBtn = _switchTablePanel.Find("switchBtn").GetComponent<Button>();

            _sitDownPanle = transform.Find("sitDownTips");
            _sitDownBtn = _sitDownPanle.Find("sitDownBtn").GetComponent<Button>();

            _askPokerBtn.onClick.AddListener(OnClickAskPokerBtn);
            _notAskPokerBtn.onClick.AddListener(OnClickNotAskPokerBtn);
            _repeatBetBtn.onClick.AddListener(OnClickRepeatBetBtn);
            _maxBetBtn.onClick.AddListener(OnClickMaxBetBtn);
            _switchTableBtn.onClick.AddListener(OnClickSwitchTableBtn);
            _sitDownBtn.onClick.AddListener(OnClickSitDownBtn);
        }

        private void OnAskToggle(bool isOn)
        {
        }
        /// <summary>
        /// Sends the amount cached by the last SetFastBets call, not a value read from the button.
        /// </summary>
        private void OnClickRepeatBetBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            PokdengRepeatBetReqData reqData = new PokdengRepeatBetReqData();
            reqData.repeatBet = _repeatBet;
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqRepeatBet", reqData);
        }
        private void OnClickMaxBetBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            PokdengMaxBetReqData reqData = new PokdengMaxBetReqData();
            reqData.maxBet = _maxBet;
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqMaxBet", reqData);
        }
        private void OnClickAskPokerBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            // Ask and no-ask requests carry no body, only the event name.
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqReqCard", null);
        }
        private void OnClickNotAskPokerBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqDonReqCard", null);
        }
        private void OnClickSwitchTableBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            Singleton<PokdengGameMgr>.Instance.SwitchTable(null);
        }

        private void OnClickSitDownBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UIPokdeng>.Instance.AutoSitDown();
        }

        /// <summary>
        /// Ascending in-place exchange sort: each later element smaller than arr[i] is swapped into
        /// position i, giving O(n squared) comparisons.
        /// </summary>
        private void SortArr(ulong[] arr)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                for (int j = i + 1; j < arr.Length; j++)
                {
                    if (arr[i] > arr[j])
                    {
                        ulong temp = arr[j];
                        arr[j] = arr[i];
                        arr[i] = temp;
                    }
                }
            }
        }
        /// <summary>
        /// Sorts the caller's array in place, and the field keeps that same reference. It then
        /// labels the four buttons with the first four values, so the array needs at least four
        /// entries. A value is enabled only when blind &lt;= value &lt;= maxBet. Example: {500,
        /// 100, 1000, 5000} with maxBet 2000 and blind 200 sorts to 100, 500, 1000, 5000, and only
        /// 500 and 1000 are enabled.
        /// </summary>
        public void SetFastBets(ulong[] betChipsArr, long maxBet, ulong blind, long repeatBet)
        {
            _fastBetChipsArr = betChipsArr;
            _repeatBet = repeatBet;
            SortArr(_fastBetChipsArr);
            for (int i = 0; i < _betBtns.Count; i++)
            {
                _betBtns[i].GetComponentInChildren<Text>().text = _fastBetChipsArr[i].FormatBigInt()+"";

                Debug.Log("_fastBetChipsArr[i]=" + _fastBetChipsArr[i] +", maxBet=" + maxBet + ", blind=" + blind + ", repeatBet=" + repeatBet);
                if ((long)_fastBetChipsArr[i] > maxBet)
                    _betBtns[i].interactable = false;
                else if (_fastBetChipsArr[i] < blind)
                    _betBtns[i].interactable = false;
                else
                    _betBtns[i].interactable = true;
            }
            // Repeat is usable only when 0 < repeatBet <= maxBet. Max is usable for any nonzero
            // maxBet, so a negative value also enables it.
            _repeatBetBtn.interactable = _repeatBet > 0 && !(_repeatBet > maxBet);
            _maxBet = maxBet;
            _maxBetBtn.interactable = _maxBet == 0 ? false : true;
        }

        /// <summary>
        /// index is 0 to 3 from the listeners set in Init and picks from the sorted amounts, so
        /// betBtn_1 sends the smallest one.
        /// </summary>
        public void OnBetBtnClicked(int index)
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            SendBetReq(_fastBetChipsArr[index]);
        }

        private void SendBetReq(ulong betChips)
        {
            PokdengBetReqData reqData = new PokdengBetReqData();
            reqData.bet = betChips;
            Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqBet", reqData);
        }

        public void ShowBetBtn(bool show)
        {
            _betBtnsPanel.gameObject.SetActive(show);
        }

        public void ShowAskPokerBtns(bool show)
        {
            _askPokerBtnsPanel.gameObject.SetActive(show);
        }

        /// <summary>
        /// Runs the callback after delay seconds; a null callback is skipped.
        /// </summary>
        IEnumerator DelayAutoCallback(System.Action callback, float delay)
        {
            yield return ValleZo.Yielders.GetWaitForSeconds(delay);
            if (callback != null)
                callback();
        }
        
        /// <summary>
        /// Both toggle states are read before ShowAutoAskPokerBtns(false) clears them, so the
        /// branch taken and the return value reflect the player's choice. Ask wins when both are
        /// on. The panel hides at once, while the request itself is sent 0.5 s later by the
        /// coroutine.
        /// </summary>
        public bool CheckAutoAskPoker()
        {
            var result1 = _autoAskPokerToggle.isOn;
            var result2 = _autoNotAskPokerToggle.isOn;
            if (result1)
            {
                UIPokdeng.StartCoroutine(DelayAutoCallback(() =>
                {
                    _autoAskPokerToggle.isOn = false;
                    OnClickAskPokerBtn();
                }, 0.5f));
            }
            else if (result2)
            {
                UIPokdeng.StartCoroutine(DelayAutoCallback(() =>
                {
                    _autoNotAskPokerToggle.isOn = false;
                    OnClickNotAskPokerBtn();
                }, 0.5f));
            }
            ShowAutoAskPokerBtns(false);
            return result1 || result2;
        }

        public void ShowAutoAskPokerBtns(bool show)
        {
            // Both toggles are cleared on every call, so showing the panel always starts with
            // neither option selected.
            _autoAskPokerToggle.isOn = false;
            _autoNotAskPokerToggle.isOn = false;
            _autoBtnsPanel.gameObject.SetActive(show);
        }

        public void ShowSwitchTable(bool show)
        {
            _switchTablePanel.gameObject.SetActive(show);
        }

        public void ShowSitDownTips(bool show)
        {
            _sitDownPanle.gameObject.SetActive(show);
        }

        /// <summary>
        /// Leaves the switch-table and sit-down panels as they are.
        /// </summary>
        public void Hide()
        {
            ShowBetBtn(false);
            ShowAskPokerBtns(false);
            ShowAutoAskPokerBtns(false);
        }
    }
}
