/*
 * Shows the lucky-charge rules. OnStart binds the rule text and the close button once, and OnShow
 * reloads the localized rule text each time the window appears.
 */
using ValleZo;
using WinType = DummyWorld.WinType;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
	public class UILuckyChargeRule : UISingletonWindow<UILuckyChargeRule>
	{
		private Text _ruleContent;
		private Button _closeBtn;

		public override string Bundle
		{
			get { return "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyChargeRule"; }
		}

		public override WinType WinType
		{
			get { return WinType.Bigger; }
		}

		protected override void OnStart()
		{
			base.OnStart();
			Transform content = transform.Find("content");
			_ruleContent = content.Find("rule").GetComponent<Text>();
			_closeBtn = content.Find("closeBtn").GetComponent<Button>();
			_closeBtn.onClick.AddListener(Close);
		}

		protected override void OnShow()
		{
			base.OnShow();
			// The text is set on every show rather than once in OnStart, so it always takes the
			// current localized value.
			_ruleContent.SetText(Language.GetText("LuckyCharge.rule", true));
		}
	}
}
