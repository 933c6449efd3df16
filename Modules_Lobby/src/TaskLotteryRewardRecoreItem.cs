/*
 * Drives one row of the task lottery prize record list. The constructor finds the row's child
 * widgets under the given transform and wires its button. BindData stores a TaskLotteryEggReward
 * and fills the icon, description and date. It then picks the button style or status node from the
 * record's delivery status. Clicking the button reads the same stored record to open an address,
 * phone or delivery-detail window, so BindData must run before any click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class TaskLotteryRewardRecoreItem
    {
        private Image _rewardIcon;
        private Text _rewardLabel;
        private Text _timeLabel;
        private Button _commonBtn;
        private GameObject _receivedStatusNode;
        private GameObject _closeStatusNode;
        private GameObject _backStatusNode;
        /// <summary>
        /// Set by BindData and read by UpdateCommonBtnStatus, OnCommonClick and the icon load
        /// callback; it is null until the first bind.
        /// </summary>
        private TaskLotteryEggReward _recoreDate;
        private Transform _itemTransform;

        public Transform transform
        {
            get
            {
                return this._itemTransform;
            }
            set
            {
                this._itemTransform = value;
            }
        }

        public GameObject gameObject
        {
            get
            {
                return this.transform.gameObject;
            }
        }

        public TaskLotteryRewardRecoreItem(Transform t)
        {
            // The transform is stored before Init because every lookup in Init goes through the
            // transform property.
            this._itemTransform = t;
            this.Init();
        }

        private void Init()
        {
            // Each named child must exist: Find returns null for a missing child, and the chained
            // GetComponent or gameObject access then throws.
            this._rewardIcon = this.transform.Find("reward_icon").GetComponent<Image>();
            this._rewardLabel = this.transform.Find("reward_label").GetComponent<Text>();
            this._timeLabel = this.transform.Find("time_label").GetComponent<Text>();
            this._commonBtn = this.transform.Find("CommonSmallBtn").GetComponent<Button>();
            this._receivedStatusNode = this.transform.Find("task_received_btn").gameObject;
            this._closeStatusNode = this.transform.Find("close_status").gameObject;
            this._backStatusNode = this.transform.Find("back_status").gameObject;
            // Clearing first leaves OnCommonClick as the button's only click handler, even if the
            // prefab or an earlier wrapper added listeners.
            this._commonBtn.onClick.RemoveAllListeners();
            this._commonBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnCommonClick));
        }

        public void BindData(TaskLotteryEggReward agr)
        {
            this._recoreDate = agr;
            GoodsRewardItem reward = agr.GetRewardItem();
            // A local sprite chosen by reward type takes priority over loading the reward's
            // picture URL.
            if (Singleton<TaskInfo>.Instance.IsUseLocalSpite(reward.typ))
            {
                this._rewardIcon.sprite = Singleton<TaskInfo>.Instance.GetLocalSpiteByType(reward.typ);
            }
            else if (reward != null && !string.IsNullOrEmpty(reward.pic))
            {
                // The load may finish after this row has been bound to another record. Checking
                // that the row still holds the record it was bound with keeps a late sprite from
                // overwriting the newer icon.
                LoadImageCache.LoadImage(reward.pic, (sprite, url) =>
                {
                    if (this._recoreDate == agr && url == reward.pic && this._rewardIcon != null)
                        this._rewardIcon.sprite = sprite;
                }, null);
            }

            this._rewardLabel.text = reward.desc;
            // The date is shown exactly as the record's string holds it.
            this._timeLabel.text = this._recoreDate.date;
            // The record's status is applied last, so each bind recomputes the button and status
            // nodes.
            this.UpdateCommonBtnStatus();
        }

        private void UpdateCommonBtnStatus()
        {
            // Everything is first reset to the default state of a visible button with all status
            // nodes hidden. A reused row therefore never keeps a node from the previous record.
            // The first matching status check below wins.
            this._commonBtn.gameObject.SetActive(true);
            this._receivedStatusNode.gameObject.SetActive(false);
            this._closeStatusNode.SetActive(false);
            this._backStatusNode.SetActive(false);
            // The button must carry a NormalButton component and have a Text child, since both are
            // used without null checks.
            DummyWorld.NormalButton start = this._commonBtn.GetComponent<DummyWorld.NormalButton>();
            Text label = this._commonBtn.GetComponentInChildren<Text>();
            if (GoodsDeliverInfo.WaitFillInfo(this._recoreDate.status))
            {
                start.ButtonType = DummyWorld.NormalBtnStyle.Red;
                label.text = DummyWorld.Language.GetText("LuckyCard.recordFillInfo");
            }
            else if (GoodsDeliverInfo.CanLookUp(this._recoreDate.status))
            {
                start.ButtonType = DummyWorld.NormalBtnStyle.Blue;
                label.text = DummyWorld.Language.GetText("LuckyCard.recordLookUp");
            }
            else if (GoodsDeliverInfo.WaitShip(this._recoreDate.status))
            {
                start.ButtonType = DummyWorld.NormalBtnStyle.Violet;
                label.text = DummyWorld.Language.GetText("LuckyCard.recordWait");
            }
            else if (GoodsDeliverInfo.IsClose(this._recoreDate.status))
            {
                // For closed, handed-back and any other status, the button is hidden and only one
                // status node shows.
                this._commonBtn.gameObject.SetActive(false);
                this._closeStatusNode.SetActive(true);
            }
            else if (GoodsDeliverInfo.IsHandBack(this._recoreDate.status))
            {
                this._commonBtn.gameObject.SetActive(false);
                this._backStatusNode.SetActive(true);
            }
            else
            {
                this._commonBtn.gameObject.SetActive(false);
                this._receivedStatusNode.gameObject.SetActive(true);
            }
        }

        private void OnCommonClick()
        {
            GoodsRewardItem goodsReward = this._recoreDate.GetRewardItem();
            // The click only acts in the three states where UpdateCommonBtnStatus leaves the
            // button visible. Both waiting states open an editor chosen by reward type: 5 opens
            // the address editor, 4 opens the phone editor, and any other type opens nothing.
            if (GoodsDeliverInfo.WaitFillInfo(this._recoreDate.status) || GoodsDeliverInfo.WaitShip(this._recoreDate.status))
            {
                UIGoodsDeliverData data1 = new UIGoodsDeliverData();
                data1.deliverId = this._recoreDate.deliverID;
                data1.newGet = false;
                data1.status = this._recoreDate.status;
                data1.orderSrc = GoodsDeliverOrderSrc.taskLottery;
                data1.reward = goodsReward;
                if (goodsReward.typ == 5)
                    UISingletonWindow<UIDeliverEditAddress>.Instance.Open(data1);
                else if (goodsReward.typ == 4)
                    UISingletonWindow<UIDeliverEditPhone>.Instance.Open(data1);
            }
            else if (GoodsDeliverInfo.CanLookUp(this._recoreDate.status))
            {
                UIGoodsDeliverData data = new UIGoodsDeliverData();
                data.reward = goodsReward;
                data.status = this._recoreDate.status;
                data.orderSrc = GoodsDeliverOrderSrc.taskLottery;
                // This path passes the record's deliverID as orderId, whereas the edit path above
                // sets deliverId.
                data.orderId = this._recoreDate.deliverID;
                UISingletonWindow<UIGoodsDeliver>.Instance.Open(data);
            }
        }
    }
}
