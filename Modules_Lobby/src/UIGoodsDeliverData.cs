/*
 * Plain data handed to UIGoodsDeliver as its open parameter: the reward, its delivery status,
 * delivery and order ids, order source and a newly-obtained flag.
 */
using System.Security.Policy;
using DG.Tweening;
using DummyWorld;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Modules_Lobby {
	// 兑换的物品信息
	public class UIGoodsDeliverData {
		public GoodsRewardItem reward;  // 物品本体
		public GoodsDeliverStatus status;  // 当前物品的领取状态
		public string deliverId;
		public string orderId;
		/// <summary>
		/// The source decides the lucky-card guide steps and the task lottery restart in
		/// UIGoodsDeliver.
		/// </summary>
		public GoodsDeliverOrderSrc orderSrc;  // 来源
		public bool newGet = false;  // 是否是新获取的

	}
}
