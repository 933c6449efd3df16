/*
 * Drives the promoter earnings popup: three tabs that each open their own panel, plus a detail
 * panel shown in their place. OnStart creates the tabs and panels, and OnShowComplete opens the
 * per-item tab. Two EventCenter events switch between the detail panel and the per-day tab. The
 * handlers are kept in _events so the same delegates are removed when the listeners are taken
 * down.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class UIPromoterEarning : UISingletonWindow<UIPromoterEarning>
    {
        UIToggleExt _eachEarningTab;
        UIToggleExt _everydayEarningTab;
        UIToggleExt _contributionRankTab;
        Button _closeBtn;
        Dictionary<PromoterEarningTpye, UIPanel> _panels = new Dictionary<PromoterEarningTpye, UIPanel>();
        Dictionary<string, UnityEngine.Events.UnityAction<object>> _events = new Dictionary<string, UnityEngine.Events.UnityAction<object>>();
        /// <summary>
        /// Kept outside _panels. It opens only from OnCheckEarningInfo, and any tab change closes
        /// it.
        /// </summary>
        UIPanel _earningInfoPanel;

        public override string Bundle
        {
            get { return "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterEarning"; }
        }
        public override WinType WinType
        {
            get { return WinType.popup; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _eachEarningTab = new UIToggleExt(content.Find("LeftNode/eachEarningTab"), 1);
            _everydayEarningTab = new UIToggleExt(content.Find("LeftNode/everydayEarningTab"), 1);
            _contributionRankTab = new UIToggleExt(content.Find("LeftNode/contributionRankTab"), 1);
            _closeBtn = content.Find("close_btn").GetComponent<Button>();

            _panels.Add(PromoterEarningTpye.eachEarning, new PromoterEachEarningPanel(content.Find("EachEarningPanel").gameObject, content));
            _panels.Add(PromoterEarningTpye.everydayEarning, new PromoterEverydayEarningPanel(content.Find("EverydayEarningPanel").gameObject, content));
            _panels.Add(PromoterEarningTpye.contributionRank, new PromoterContributionRankPanel(content.Find("ContributionRankPanel").gameObject, content));

            _earningInfoPanel = new PromoterEverydayEarningDetailPanel(content.Find("EarningDetailPanel").gameObject, content);

            _eachEarningTab.OnValueChanged((isOn) => {
                OnClickToggle(_eachEarningTab, isOn, PromoterEarningTpye.eachEarning);
            });

            _everydayEarningTab.OnValueChanged((isOn) => {
                OnClickToggle(_everydayEarningTab, isOn, PromoterEarningTpye.everydayEarning);
            });

            _contributionRankTab.OnValueChanged((isOn) => {
                OnClickToggle(_contributionRankTab, isOn, PromoterEarningTpye.contributionRank);
            });

            _closeBtn.onClick.AddListener(Close);
            popup.OnShowComplete = OnShowComplete;
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        /// <summary>
        /// Each showing starts on the per-item tab, which opens its panel through OnClickToggle.
        /// </summary>
        private void OnShowComplete()
        {
            _eachEarningTab.IsOn = true;
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            _events.Add("LobbyEventNames.EvtCheckEarningInfo", OnCheckEarningInfo);
            _events.Add("LobbyEventNames.EvtEverydayEarningDetailReturn", OnEverydayEarningDetailReturn);
            foreach (var item in _events)
            {
                EventCenter.AddListener(item.Key, item.Value);
            }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();

            foreach (var item in _events)
            {
                EventCenter.RemoveListener(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Closes the detail panel on every toggle change, on or off, before opening or closing the
        /// tab's own panel.
        /// </summary>
        private void OnClickToggle(UIToggleExt toggle, bool isOn, PromoterEarningTpye funcType)
        {
            _earningInfoPanel.Close();
            if (isOn)
            {
                if (_panels.ContainsKey(funcType))
                {
                    _panels[funcType].Open();
                }
            }
            else
            {
                if (_panels.ContainsKey(funcType))
                {
                    _panels[funcType].Close();
                }
            }
        }

        /// <summary>
        /// Hides every tab panel and opens the detail panel with the event argument as its data.
        /// </summary>
        void OnCheckEarningInfo(object agr)
        {
            CDebug.Log($"[UIPromoterEarning OnCheckEarningInfo] agr = " + agr);
            foreach (var item in _panels.Values)
            {
                item.Close();
            }
            _earningInfoPanel.Open(agr);
        }

        /// <summary>
        /// Going back from the detail view returns to the per-day tab; IsOn runs the tab's handler
        /// even when it was already on, so its panel reopens.
        /// </summary>
        void OnEverydayEarningDetailReturn(object agr)
        {
            _earningInfoPanel.Close();
            _everydayEarningTab.IsOn = true;
        }


        /// <summary>
        /// Closes every tab panel when the window closes; the detail panel is not in _panels, so
        /// this loop leaves it as it was.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            foreach (var item in _panels.Values)
            {
                item.Close();
            }
        }

        /// <summary>
        /// Destroys every tab panel created in OnStart along with the window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var item in _panels.Values)
            {
                item.Destroy();
            }
        }
    }
}
