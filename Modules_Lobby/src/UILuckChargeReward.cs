/*
 * Shows the lucky-charge win popup for a list of the player's records. OnShow merges every
 * record's rewards into one list, collects the prizes that are not game props separately, hides
 * the action buttons and starts the "play1" Spine animation. The animation's "complete" event then
 * calls ShowReward, which fills pooled reward items, staggers their fade and scale, and picks one
 * action. With exactly one physical prize, the popup shows either a copyable card PIN or a button
 * for entering delivery details; otherwise it offers a link to the record list. The pool of reward
 * items persists between openings and is hidden on close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine;
using Spine.Unity;
using DummyWorld;

namespace Modules_Lobby
{
public class UILuckChargeReward : UISingletonWindow<UILuckChargeReward>
{	
	Transform _pinNode;
	Text _pinNo;
	GameObject _rewardItemPrefab;
	Transform _rewardParent;
	Button _closeBtn;
    Button _optBtn;
    Button _copyBtn;
    Button _goRecordBtn;
    
    SkeletonGraphic _rewardAnim;

    List<LuckyChargeMyRecordData> _data;
    /// <summary>
    /// Set in OnShow to the record that supplied the last non-game-prop prize; the delivery ids and
    /// status are read from it.
    /// </summary>
    LuckyChargeMyRecordData _goodsRecord;

	List<RewardItem> _rewardItems = new List<RewardItem>();
	List<GoodsRewardItem> _allRewards = new List<GoodsRewardItem>();
	/// <summary>
	/// Holds the non-game-prop prizes unmerged, one entry each; the PIN, delivery and copy actions
	/// act only when there is exactly one.
	/// </summary>
	List<GoodsRewardItem> _goodsItems = new List<GoodsRewardItem>();
	public override string Bundle
	{
		get
		{
			return "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckChargeReward";
		}
	}

	public override WinType WinType
	{
		get
		{
			return WinType.main;
		}
	}



	protected override void OnStart()
	{
		base.OnStart();
		Transform content = transform.Find("content");
		_rewardAnim = content.Find("anim").GetComponent<SkeletonGraphic>();
		_rewardItemPrefab = content.Find("Item").gameObject;
		_rewardParent = content.Find("rewards");
		_pinNode = content.Find("pinNode");
		_pinNo = _pinNode.Find("pinNo").GetComponent<Text>();
		_copyBtn = _pinNode.Find("copyBtn").GetComponent<Button>();
        _optBtn = content.Find("optBtn").GetComponent<Button>();
        _goRecordBtn = content.Find("goRecordBtn").GetComponent<Button>();
		_closeBtn = transform.Find("closeBtn").GetComponent<Button>();

        // Subscribed once here. ShowReward runs only through this event, so rewards appear only
        // when the animation emits "complete".
        _rewardAnim.AnimationState.Event += AnimEvent;
		_optBtn.onClick.AddListener(OnClickOptBtn);
        _copyBtn.onClick.AddListener(OnClickCopyBtn);
        _goRecordBtn.onClick.AddListener(OnClickGoRecordBtn);
		_closeBtn.onClick.AddListener(OnClickCloseBtn);
	}

	protected override void OnShow()
	{
		base.OnShow();
        _data = param as List<LuckyChargeMyRecordData>;
        // New lists on each show keep rewards from an earlier opening from carrying over.
        _allRewards = new List<GoodsRewardItem>();
        _goodsItems = new List<GoodsRewardItem>();
        for(int i = 0; i < _data.Count; i++){
            LuckyChargeMyRecordData recordData = _data[i];

            List<GoodsRewardItem> goodsRewardItems = recordData.GetRewardItem();
            for(int j = 0; j < goodsRewardItems.Count; j++){
                GoodsRewardItem rewardItem = goodsRewardItems[j];
                AddRewardToList(_allRewards, rewardItem);

                // These prizes are also added to _allRewards, so a physical prize shows in the
                // grid and also drives the action choice.
                if(!rewardItem.IsGameProp()){
                    _goodsItems.Add(rewardItem);
                    _goodsRecord = recordData;
                }
            }
        }
		transform.SetAsLastSibling();
        // Clearing the tracks and resetting the pose restarts "play1" from its first frame, even
        // if a previous show left it mid-play.
        _rewardAnim.AnimationState.ClearTracks();
        _rewardAnim.Skeleton.SetToSetupPose();
        _rewardAnim.AnimationState.SetAnimation(0, "play1", false);
        HotFixAudioPlayer.Play("CommonAudios/get_reward.ogg");

        // All three actions stay hidden until ShowReward decides which one applies.
        _optBtn.gameObject.SetActive(false);
        _pinNode.gameObject.SetActive(false);
        _goRecordBtn.gameObject.SetActive(false);
	}

	void AnimEvent(TrackEntry trackEntry, Spine.Event e)
	{
		if ("complete".Equals(e.Data.Name))
		{
			ShowReward();
		}
	}

	void AddRewardToList(List<GoodsRewardItem> list, GoodsRewardItem reward)
	{
		// Entries are matched by typ alone. For example, two records each giving typ 1 with count
		// 100 leave one entry with count 200; the count is added onto the first entry's own
		// object.
		GoodsRewardItem tmp = list.Find(item => item.typ == reward.typ);
		if (tmp != null)
		{
			tmp.count += reward.count;
		}
		else
		{
			list.Add(reward);
		}
	}

	void ShowReward()
	{
		var rewards = _allRewards;
		if (rewards.Count > 0)
		{
			_rewardParent.gameObject.SetActive(true);

			for (int i = 0; i < rewards.Count; i++)
			{
				RewardItem item = null;

				// Pooled items are reused by index; new ones are cloned from the template only
				// when the reward count exceeds the pool size.
				if (i < _rewardItems.Count)
				{
					item = _rewardItems[i];
				}
				else
				{
					GameObject go = GameObject.Instantiate(_rewardItemPrefab);
					item = new RewardItem(go.transform);
					go.transform.SetParent(_rewardParent, false);
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = Vector3.zero;
	                _rewardItems.Add(item);
				}

				item.Show(rewards[i]);
			}

			for (int i = rewards.Count; i < _rewardItems.Count; i++)
			{
				_rewardItems[i].Hide();
			}

			PlayItemAnim();
		}

        // Having zero physical prizes also falls to the else branch, which shows the record link.
        if(_goodsItems.Count == 1){
            GoodsRewardItem item = _goodsItems[0];
            // The delivery state comes from the entry that gave the lone physical prize.
            LuckyChargeMyRecordData recordData = _goodsRecord;
            if(item.typ == (int)GoodsRewardType.card){
                _pinNode.gameObject.SetActive(true);
                _pinNo.text = item.cardPin;
            }else if(item.typ == (int)GoodsRewardType.goods || item.typ == (int)GoodsRewardType.phoneCard){
                // The button appears only for the waiting-for-contact or waiting-for-phone
                // statuses; any other status shows no action.
                if((GoodsDeliverStatus)recordData.DeliverStatus == GoodsDeliverStatus.goods_waitContact || (GoodsDeliverStatus)recordData.DeliverStatus == GoodsDeliverStatus.phoneCard_waitPhone){
                    _optBtn.gameObject.SetActive(true);
                }
            }
        }else{
            _goRecordBtn.gameObject.SetActive(true);
        }
	}

	void PlayItemAnim()
	{
		int showCount = 0;
		for (int i = 0; i < _rewardItems.Count; i++)
		{
			if (_rewardItems[i].IsShow())
			{
				// Visible items start 50 ms apart after a 100 ms lead. For example, the third one
				// (showCount 2) starts at 0.2 s and finishes at 0.5 s.
				float delay = 0.05f * showCount + 0.1f;
				float time = 0.3f;
                CanvasGroup cg = _rewardItems[i].gameObject.GetComponent<CanvasGroup>();
                RectTransform rect = _rewardItems[i].gameObject.GetComponent<RectTransform>();
                cg.alpha = 0;
				// The fade from 0 to 1 and the scale from 0.5 to 1 share the same delay and
				// duration, so each item pops in as one motion, with OutBack overshooting
				// slightly.
				cg.DOFade(1, time).SetDelay(delay);
				rect.localScale = Vector3.one * 0.5f;
				rect.DOScale(1, time).SetDelay(delay).SetEase(Ease.OutBack);
				showCount++;
			}
		}
	}

    void OnClickCloseBtn(){
        Close();
    }

	void OnClickOptBtn()
	{
		// Mirrors the condition under which the button was shown. The window closes after handing
		// the delivery data to the address or phone editor.
		if (_goodsItems.Count == 1)
		{
			GoodsRewardItem goods = _goodsItems[0];
            LuckyChargeMyRecordData recordData = _goodsRecord;

            UIGoodsDeliverData data = new UIGoodsDeliverData();
            data.reward = goods;
            data.orderId = recordData.orderId;
            data.deliverId = recordData.deliverId;
            data.orderSrc = GoodsDeliverOrderSrc.luckyCharge;
            data.status = (GoodsDeliverStatus)recordData.DeliverStatus;
            if (goods.typ == (int)GoodsRewardType.goods)
			{
				UISingletonWindow<UIDeliverEditAddress>.Instance.Open(data);
			}
			else if (goods.typ == (int)GoodsRewardType.phoneCard)
			{
				UISingletonWindow<UIDeliverEditPhone>.Instance.Open(data);
			}
			Close();
		}
	}

	void OnClickCopyBtn()
	{
		if (_goodsItems.Count == 1)
		{
            GoodsRewardItem goods = _goodsItems[0];
			// Only card prizes carry a PIN to copy; the button is visible only in that case.
			if (goods.typ == (int)GoodsRewardType.card)
			{
				DummyWorld.NativeInterface.CopyText(goods.cardPin);
				UITopTip.Show(Language.GetText("Common.copySuccess"));
			}
		}
	}

    void OnClickGoRecordBtn(){
        UISingletonWindow<UILuckyLotteryMyRecord>.Instance.Open();
        Close();
    }

    protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    protected override void OnClose()
	{
		base.OnClose();
		// Hiding the pooled items keeps the next opening blank until its ShowReward runs.
		for (int i = 0; i < _rewardItems.Count; i++)
		{
			_rewardItems[i].Hide();
		}
	}
	class RewardItem
	{
		public Transform transform;
		public GameObject gameObject;
		SkeletonGraphic _lightAnim;

		GoodsRewardItemBase _itemBase;

		public RewardItemType RewardType;
		public RewardItem(Transform tr)
		{
			transform = tr;
			gameObject = tr.gameObject;
			_lightAnim = transform.Find("light").GetComponent<SkeletonGraphic>();
			_lightAnim.Initialize(false);

			Transform rewardItem = transform.Find("RewardItem");
			_itemBase = new GoodsRewardItemBase(rewardItem);

		}

		public void Show(GoodsRewardItem reward)
		{
			if (gameObject == null) return;

			gameObject.SetActive(true);

            _itemBase.Show(reward);
            // Game props show a formatted count. Other prizes show desc and count only when count
            // exceeds 1, such as desc followed by "x3"; otherwise they keep the text left by
            // _itemBase.Show.
            if(reward.IsGameProp()){
                _itemBase.SetCountText(reward.count.FormatBigInt());
            }else{
                if(reward.count > 1){
                    _itemBase.SetCountText(reward.desc + "x" + reward.count);
                }
            }

			// The light effect loops for as long as the item is shown.
			_lightAnim.AnimationState.SetAnimation(0, "play", true);
		}

		public bool IsShow()
		{
			// PlayItemAnim uses this to animate only the items activated by the latest ShowReward.
			return gameObject != null && gameObject.activeSelf;
		}

		public void Hide()
		{
			if (gameObject == null) return;
			gameObject.SetActive(false);
		}
	}
}
}
