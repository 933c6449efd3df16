/*
 * Rules window with two tabs that switch between a multiplier page and a card-type page. Each
 * tab's toggle calls OnTabToggle with a fixed index, 1 or 2. Only the call for the tab turning on
 * does anything: it shows the matching page and swaps the selected and unselected labels on both
 * tabs. OnShow turns the first tab on, so the window opens on the multiplier page.
 */
using DummyWorld;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    /// <summary>
    /// 游戏规则
    /// </summary>
    public class UIPokdengGameRule : UISingletonWindow<UIPokdengGameRule>
    {
        private Toggle _multiplTab;
        private Toggle _cardTypeTab;
        private GameObject _multiplNode;
        private GameObject _cardTypeNode;
        public override WinType WinType
        {
            get { return WinType.LockingWin; }
        }

        public override string Bundle
        {
            get { return "Modules_Pokdeng/PokdengUI/UIPokdengGameRule"; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            Transform contentNode = transform.Find("bg/contentNode");
            _multiplTab = contentNode.Find("tabs/multiplTab").GetComponent<Toggle>();
            _cardTypeTab = contentNode.Find("tabs/cardTypeTab").GetComponent<Toggle>();
            _multiplNode = contentNode.Find("multiplNode").gameObject;
            _cardTypeNode = contentNode.Find("cardTypeNode").gameObject;
            _multiplTab.onValueChanged.AddListener(isOn =>
            {
                OnTabToggle(isOn, 1);
            });
            _cardTypeTab.onValueChanged.AddListener(isOn =>
            {
                OnTabToggle(isOn, 2);
            });
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Unity's Toggle fires onValueChanged only when the value actually changes, so if this
            // tab is already on, nothing runs and the current page stays.
            _multiplTab.isOn = true;
        }

        private void OnTabToggle(bool isOn, int index)
        {
            // The off event of the tab being left is ignored; the on event of the new tab does
            // every update.
            if (isOn)
            {
                HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
                _multiplNode.SetActive(index == 1);
                _cardTypeNode.SetActive(index == 2);

                _multiplTab.transform.Find("unselectText").gameObject.SetActive(index != 1);
                _multiplTab.transform.Find("selectText").gameObject.SetActive(index == 1);
                _cardTypeTab.transform.Find("unselectText").gameObject.SetActive(index!=2);
                _cardTypeTab.transform.Find("selectText").gameObject.SetActive(index==2);
            }
        }
    }
}
