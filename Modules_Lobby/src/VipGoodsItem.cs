/*
 * Wraps one VIP shop goods row. The constructor finds the icon, count, name, price and buy button.
 * Show fills these from a VipShopItem and keeps it, and the buy button compares the player's
 * crystal balance with the price before asking to confirm the exchange.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DummyWorld;
using DG.Tweening;

namespace Modules_Lobby
{
    // vip商城商品item
    public class VipGoodsItem
    {
        public Transform transform;
        private UINetImage _icon;
        private Text _count;
        private Text _goodsName;
        private Text _goodsPrice;
        private Button _buyBtn;
        /// <summary>
        /// Set by Show; a buy click before any Show has no item to read.
        /// </summary>
        private VipShopItem _data;

        public VipGoodsItem(Transform tr)
        {
            transform = tr;

            InitUI();
        }

        private void InitUI()
        {
            _icon = new UINetImage(transform.Find("reward/icon").GetComponent<Image>());
            _count = transform.Find("reward/count").GetComponent<Text>();
            _goodsName = transform.Find("goodsName").GetComponent<Text>();
            _goodsPrice = transform.Find("buyBtn/layout/price").GetComponent<Text>();
            _buyBtn = transform.Find("buyBtn").GetComponent<Button>();

            _buyBtn.onClick.AddListener(OnClickBuyBtn);
        }

        public void Show(VipShopItem data)
        {
            _data = data;

            _goodsName.text = _data.name;
            _goodsPrice.text = StringUtils.ToString(_data.price, "");
            _count.text = _data.count.FormatBigInt();
            // The icon is hidden before the image is requested from data.img; whether it shows
            // again is up to UINetImage.
            _icon.gameObject.SetActive(false);
            _icon.ShowImage(_data.img);
        }

        private void OnClickBuyBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");

            VipShopInfo vipInfo = VipInfo.GetVipShopInfo();
            // The price is compared with the current crystals: with price 500, a balance of 300
            // shows the failure tip, and a balance of 500 passes.
            if(vipInfo.curCrystal < _data.price)
            {
                UITopTip.Show(Language.GetText("Vip.exchangeGoodsFail_10008"));
            }
            else
            {
                UIDialogNormal.Show(Language.GetText("Vip.crystalExchange", _data.price),
                    ()=>
                    {
                        // The exchange request is sent only from the dialog's confirm callback,
                        // using the item id stored by Show.
                        VipInfo.VipExchangeGoods(_data.id);
                    });
            }
        }

    }
}
