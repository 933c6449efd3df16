/*
 * Binds one lucky-card exchange entry to a LuckyCardGoodsItemData. The constructor looks up the
 * child nodes once and wires both buttons. Show then fills the icon, price, name and tags and
 * keeps the data for the click handlers. The exchange click checks stock, then the daily count,
 * then the user's balance, and shows a tip for the first check that fails. If all pass, it asks
 * for confirmation before calling LuckyCardInfo.LuckyCardExchange. Both handlers read _data, so
 * Show must run before any click.
 */
using ValleZo;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class ExchangeGoodsItem
    {
        Transform transform;
        UINetImage _goodsIcon;
        Text _goodsPrice;
        Text _goodsName;
        Button _exchangeBtn;
        Button _itemBtn;
        GameObject _newTag;
        GameObject _hotTag;
        /// <summary>
        /// Set by Show; both click handlers read it, so it must be assigned before the buttons are
        /// pressed.
        /// </summary>
        LuckyCardGoodsItemData _data;

        public ExchangeGoodsItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }

        void InitUI()
        {
            // Every child path must exist under the item root, because each Find result is used
            // directly without a null check.
            var icon = transform.Find("icon").GetComponent<Image>();
            _goodsIcon = new UINetImage(icon, false, null);
            _goodsPrice = transform.Find("exchangeBtn/price").GetComponent<Text>();
            _goodsName = transform.Find("name").GetComponent<Text>();
            _newTag = transform.Find("newTag").gameObject;
            _hotTag = transform.Find("hotTag").gameObject;
            _exchangeBtn = transform.Find("exchangeBtn").GetComponent<Button>();
            _itemBtn = transform.GetComponent<Button>();
            _exchangeBtn.onClick.AddListener(OnClickExchangeBtn);
            _itemBtn.onClick.AddListener(OnClickItem);
        }

        public void Show(LuckyCardGoodsItemData data)
        {
            _data = data;
            // The icon is hidden before the new URL is requested, so the previous item's picture
            // is not left showing while the new one loads.
            _goodsIcon.gameObject.SetActive(false);
            _goodsIcon.ShowImage(_data.imageUrl);
            _goodsPrice.text = _data.foca.FormatBigInt();
            _goodsName.text = _data.name;
            // The flag is compared exactly, so at most one tag shows; any other value, including
            // null, hides both.
            _newTag.SetActive(_data.flag == "new");
            _hotTag.SetActive(_data.flag == "hot");
        }

        void OnClickExchangeBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // The checks run in order and only the first failure shows a tip. For example, with
            // stock 0 and too little balance, only the stock message appears.
            if (_data.stock <= 0)
            {
                UITopTip.Show(Language.GetText("LuckyCard.exchangeFail_10022", true), null, 2.0f, true);
            }
            else if (_data.exchange >= _data.dailyLimit)
            {
                // Reached when the exchanges made equal or exceed the limit, e.g. exchange 3 with
                // dailyLimit 3 is refused.
                UITopTip.Show(Language.GetText("LuckyCard.exchangeFail_10016", true), null, 2.0f, true);
            }
            else if (Global.user.foca < _data.foca)
            {
                UITopTip.Show(Language.GetText("LuckyCard.exchangeFail_10008", true), null, 2.0f, true);
            }
            else
            {
                UIDialogNormalData confirmData = new UIDialogNormalData();
                // The localized text takes two format arguments: an icon identifier and this
                // item's price.
                confirmData.content = Language.GetText("LuckyCard.exchangeCostConfirm", new object[2] { "LuckyCardIcon", _data.foca });
                // The request is sent only when the dialog is confirmed; both result callbacks are
                // null, so nothing here reacts to the outcome.
                confirmData.confirmCallback = () => LuckyCardInfo.LuckyCardExchange(_data.id, null, null);
                UIDialogNormal.Show(confirmData);
            }
        }

        void OnClickItem()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // Opens the shared detail window with the same data object that Show stored.
            UISingletonWindow<UILuckyCardGoodsDetail>.Instance.Open(_data);
        }
    }
}
