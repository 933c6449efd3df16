/*
 * Pops up a dialog whose only content is a time text taken from the open parameter; both of its
 * buttons simply close it.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 匠人试炼通用弹窗
    /// </summary>
    public class UITaskLotteryDialog : UISingletonWindow<UITaskLotteryDialog>
    {
        /// <summary>
        /// 积分排行结算领取按钮
        /// </summary>
        private Button _confirmBtn;
        /// <summary>
        /// 通用奖励领取按钮
        /// </summary>
        private Button _closeBtn;
        /// <summary>
        /// 匠人试炼活动结算剩余领取时长
        /// </summary>
        private Text _timeLabel;

        public override WinType WinType => WinType.Page;

        public override string Bundle => "Modules_Lobby/TaskModule/TaskPrefab/UITaskLotteryDialog";

        protected override void OnStart()
        {
            base.OnStart();
            // The close_btn node goes into _confirmBtn and CommonBtn into _closeBtn; both end in
            // the same Close handler.
            _confirmBtn=transform.Find("content/close_btn").GetComponent<Button>();
            _closeBtn = transform.Find("content/CommonBtn").GetComponent<Button>();
            _timeLabel = transform.Find("content/time_label").GetComponent<Text>();

            _closeBtn.onClick.AddListener(Close);
            _confirmBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();
             // The parameter is converted through StringUtils and replaces the text left from the
             // previous show.
             _timeLabel.text = StringUtils.ToString(param);
        }

    }
}
