/*
 * Shows the card-code entry window for one goods purchase. Each show reads the goods name, price,
 * channel, payment type and payment id from the open argument and clears the code field. The buy
 * button then sends the trimmed code with those values to PaymentInfo.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class UIPaymentCardInputData {
        public string goodsName;
        public string goodsPrice;
        public string channel;
        public MolCashcardPaymentType paymentType;
        public string paymentId;
    }

    public class UIPaymentCardInput : UISingletonWindow<UIPaymentCardInput> {
        public override string Bundle {
            get { return "Modules_Lobby/PaymentModule/PaymentPrefab/UIPaymentCardInput"; }
        }

        public override WinType WinType {
            get { return WinType.FullScreen; }
        }

        private Button _closeBtn;

        private Text _goodsNameLabel;
        private Text _goodsPriceLabel;
        private InputField _payCardEdit;
        private Button _buyBtn;
        private GameObject _desc;

        private UIPaymentCardInputData _data;

        protected override void OnStart() {
            base.OnStart();
            _closeBtn = transform.Find("close_btn").GetComponent<Button>();

            Transform contentNode = transform.Find("content/input_content_bg");
            _goodsNameLabel = contentNode.Find("goods_name_label").GetComponent<Text>();
            _goodsPriceLabel = contentNode.Find("goods_price_label").GetComponent<Text>();
            _payCardEdit = contentNode.Find("pay_card_edit").GetComponent<InputField>();
            _desc = contentNode.Find("desc").gameObject;
            _buyBtn = transform.Find("content/CommonBtn").GetComponent<Button>();

            _closeBtn.onClick.AddListener(() => { Close(); });

            _payCardEdit.onEndEdit.AddListener(OnPayCardEditEnd);

            _buyBtn.onClick.AddListener(OnBuyClick);
        }

        protected override void OnShow() {
            base.OnShow();
            // The argument is cast directly, so the window must be opened with a
            // UIPaymentCardInputData. The field is cleared so that a code from the last purchase
            // is not reused.
            _data = (UIPaymentCardInputData)param;
            _payCardEdit.text = "";
            _goodsNameLabel.text = _data.goodsName;
            _goodsPriceLabel.text = _data.goodsPrice;
            // The extra description appears only for the shopGiftPkg payment type.
            _desc.SetActive(_data.paymentType == MolCashcardPaymentType.shopGiftPkg);
        }

        private void OnPayCardEditEnd(string agr) {
            CDebug.Log(DebugType.Info, "[UIPaymentCardInput OnPayCardEditEnd]");
        }

        private void OnBuyClick() {
            string cardCode = StringUtils.Trim(_payCardEdit.text);
            CDebug.Log("OnTruemoneyPayBtnClick");
            // A code that is empty after trimming shows a tip and sends nothing. After a request
            // is sent, this method leaves the window open.
            if(string.IsNullOrEmpty(cardCode)) {
                UITopTip.Show(Language.GetText("Shop.truemoneyCodeNull"), null);
                return;
            }
            Singleton<PaymentInfo>.Instance.PayByMolCashCard(_data.channel, cardCode, _data.paymentType, _data.paymentId);
        }
    }
}
