/*
 * Shows one of the player's own prize records: product image and name, date, and one action area
 * whose look depends on the order status. SetOptBtn picks the state from the data's predicates in
 * a fixed priority. OnClickOptBtn uses the same predicates to open either the delivery form for
 * phone or physical prizes or the order detail window. Closed and handed-back orders show a status
 * node instead of the button.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class LuckyCardMyRecordItem
    {
        private Transform transform;
        private Text _goodsName;
        private Text _dateTime;
        private UINetImage _goodsIcon;
        private Button _optBtn;
        private GameObject _alreadyReceiveNode;
        private GameObject _closeStatusNode;
        private GameObject _backStatusNode;
        private LuckyCardMyRecordData _data;


        public LuckyCardMyRecordItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }

        private void InitUI()
        {
            var image = transform.Find("icon").GetComponent<Image>();
            _goodsIcon = new UINetImage(image);
            _goodsName = transform.Find("goodsName").GetComponent<Text>();
            _dateTime = transform.Find("dateTime").GetComponent<Text>();
            _alreadyReceiveNode = transform.Find("alreadyReceiveNode").gameObject;
            _closeStatusNode = transform.Find("closeStatusNode").gameObject;
            _backStatusNode = transform.Find("backStatusNode").gameObject;
            _optBtn = transform.Find("optBtn").GetComponent<Button>();
            _optBtn.onClick.AddListener(OnClickOptBtn);
        }

        public void Show(LuckyCardMyRecordData data)
        {
            _data = data;
            // The icon is hidden before the new URL is requested, so a reused row does not keep
            // showing the previous product while the new image loads.
            _goodsIcon.gameObject.SetActive(false);
            _goodsIcon.ShowImage(_data.productUrl);
            _goodsName.SetTextWithEllipsis(_data.productName);
            _dateTime.text = DateTimeUtils.ConvertTimestampToStr(_data.time, "yyyy/MM/dd");
            SetOptBtn();
        }

        private void SetOptBtn()
        {
            // Every status node is reset first because rows are reused; each branch below then
            // turns on only what its own state needs.
            _optBtn.gameObject.SetActive(true);
            _alreadyReceiveNode.SetActive(false);
            _closeStatusNode.SetActive(false);
            _backStatusNode.SetActive(false);
            var normalBtn = _optBtn.GetComponent<NormalButton>();
            var btnText = _optBtn.GetComponentInChildren<Text>();
            // The branch order sets the priority: a record matching several predicates takes the
            // first, so waiting for info wins over look-up and waiting for shipment.
            if (_data.WaitFillInfo())
            {
                normalBtn.ButtonType = NormalBtnStyle.yellow;
                btnText.text = Language.GetText("LuckyCard.recordFillInfo");
            }
            else if (_data.CanLookUp())
            {
                normalBtn.ButtonType = NormalBtnStyle.multColor3;
                btnText.text = Language.GetText("LuckyCard.recordLookUp");
            }
            else if (_data.WaitShip())
            {
                normalBtn.ButtonType = NormalBtnStyle.green;
                btnText.text = Language.GetText("LuckyCard.recordWait");
            }
            else if (_data.IsClose())
            {
                // normalBtn sits on the same object as _optBtn, so this hides the button just as
                // the final branch does, but shows the closed node instead of the received node.
                normalBtn.gameObject.SetActive(false);
                _closeStatusNode.SetActive(true);
            }
            else if (_data.IsHandBack())
            { 
                normalBtn.gameObject.SetActive(false);
                _backStatusNode.SetActive(true);
            }
            else
            {
                // The fallback covers every status none of the predicates matched and treats it as
                // already received.
                _optBtn.gameObject.SetActive(false);
                _alreadyReceiveNode.SetActive(true);
            }
        }

        private void OnClickOptBtn()
        {
            // The reward is read once before branching, so whichever window opens receives the
            // same item.
            var rewardItem = _data.GetRewardItem();
            if (_data.WaitFillInfo() || _data.WaitShip())
            {
                var deliverData = new UIGoodsDeliverData();
                deliverData.orderId = _data.orderId;
                deliverData.newGet = false;
                // The status is cast directly, so its numeric values must line up with
                // GoodsDeliverStatus.
                deliverData.status = (GoodsDeliverStatus)_data.status;
                deliverData.orderSrc = GoodsDeliverOrderSrc.foca;
                deliverData.reward = rewardItem;
                // Only reward types 5 and 4 get a form; a waiting record of any other type opens
                // nothing.
                if (rewardItem.typ == 5) // 实物（填邮寄收货信息界面）
                {
                    UISingletonWindow<UIDeliverEditAddress>.Instance.Open(deliverData);
                }
                else if (rewardItem.typ == 4) // 话费（填手机信息）
                {
                    UISingletonWindow<UIDeliverEditPhone>.Instance.Open(deliverData);
                }
            }
            else if (_data.CanLookUp())
            {
                var orderData = new UIGoodsDeliverData();
                orderData.reward = rewardItem;
                orderData.status = (GoodsDeliverStatus)_data.status;
                orderData.orderId = _data.orderId;
                UISingletonWindow<UIGoodsDeliver>.Instance.Open(orderData);
            }
        }
    }
}
