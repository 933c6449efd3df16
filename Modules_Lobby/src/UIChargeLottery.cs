/*
 * Window that hosts a ChargeLotteryPanel under its content node and passes its lifecycle on to it.
 * The panel opens with false, so it keeps full scale, closes with the window and is destroyed with
 * it.
 */
using UnityEngine.UI;
using ValleZo;
using WinType = DummyWorld.WinType;

namespace Modules_Lobby
{
    public class UIChargeLottery : UISingletonWindow<UIChargeLottery>
    {
        public override string Bundle => "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/UIChargeLottery";

        private UIPanel _chargeLotteryPanel;
        private Button _closeBtn;

        public override WinType WinType { get { return WinType.Window; } }
        protected override void OnStart()
        {
            base.OnStart();
            // The panel is built once on start and reused on each show.
            _chargeLotteryPanel = new ChargeLotteryPanel(transform.Find("content"));

            _closeBtn = transform.Find("content/close_btn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();
            if(_chargeLotteryPanel != null) _chargeLotteryPanel.Open(false);
        }

        public override void Close()
        {
            base.Close();
           if(_chargeLotteryPanel != null)  _chargeLotteryPanel.Close();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_chargeLotteryPanel != null) _chargeLotteryPanel.Destroy();
        }
    }


}
