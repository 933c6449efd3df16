/*
 * A horizontal singleton window that shows the recharge lottery rules. OnStart fills the text from
 * the localized rule key and sets the close button to close the window.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
        public class UIChargeLotteryRule: UISingletonWindow<UIChargeLotteryRule>
        {
                //view
                private Text _contentLabel;
                private Button _closeBtn;
                public override string Bundle => "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/UIChargeLotteryRule";
                public override WinType WinType => WinType.Hor;
                protected override void OnStart()
                {
                        base.OnStart();
                        // Both nodes are looked up under the window's content child.
                        _contentLabel = transform.Find("content/Text").GetComponent<Text>();
                        _closeBtn = transform.Find("content/closeBtn").GetComponent<Button>();
                        
                        _contentLabel.text = Language.GetText("ChargeLottery.chargeLotteryRule");
                        _closeBtn.onClick.AddListener(Close);
                }
        }
}
