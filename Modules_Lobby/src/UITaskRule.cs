/*
 * Shows a rules text taken from the open parameter, with a close button that closes the window.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 匠人活动规则
    /// </summary>
    public class UITaskRule : UISingletonWindow<UITaskRule>
    {
        private Text _contentLabel;
        private Button _closeBtn;

        public override WinType WinType => WinType.Page;

        public override string Bundle => "Modules_Lobby/TaskModule/TaskPrefab/UITaskRule";

        protected override void OnStart()
        {
            base.OnStart();
            _contentLabel = transform.Find("content/bg/Text").GetComponent<Text>();
            _closeBtn = transform.Find("content/close_btn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The parameter is converted through StringUtils, so each show replaces the previous
            // rules text.
            _contentLabel.text = StringUtils.ToString(param);
        }
    }
}
