/*
 * Holds one queued broadcast tip for the lobby and room tip windows: its text, stay time after
 * scrolling, whether it hides itself, and its click action.
 */
using UnityEngine.Events;
using DG.Tweening;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
	public class TopTipData {
		/// <summary>
		/// 消息
		/// </summary>
		public string message;
		/// <summary>
		/// 展示时间
		/// </summary>
		public float stayTime;
		/// <summary>
		/// 是否自动隐藏
		/// </summary>
		public bool autoHide;
		/// <summary>
		/// 点击消息回调
		/// </summary>
		public UnityAction clickCallBack;

        /// <summary>
        /// Not set by the constructor; ShowTip sets it afterwards, and it picks which looping
        /// background animation plays.
        /// </summary>
        public bool isHitPot;

		public TopTipData (string message, float stayTime, bool autoHide, UnityAction clickCallBack) {
			this.message = message;
			this.stayTime = stayTime;
			this.autoHide = autoHide;
            this.clickCallBack = clickCallBack;
		}
	}
}
