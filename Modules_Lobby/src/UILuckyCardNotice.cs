/*
 * Tells the player that a reward can be exchanged, using the goods item passed in as the open
 * parameter, and hands off to the exchange guide. With no parameter, it closes at once. Confirm
 * stores the goods ID and sets the exchange guide to step 2, then opens the lucky card window and
 * closes this one.
 */
using ValleZo;
using WinType = DummyWorld.WinType;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    // 交易所福卡抽奖提示窗口
    public class UILuckyCardNotice : UISingletonWindow<UILuckyCardNotice>
    {
        public override string Bundle => "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardNotice";
        public override WinType WinType => WinType.Normal;

        private Button _confirmBtn;
        private UINetImage _icon;
        private Text _contentText;
        private LuckyCardGoodsItemData _rewardItem;

        protected override void OnStart()
        {
            base.OnStart();
            Transform content = transform.Find("content");
            _icon = new UINetImage(content.Find("icon").GetComponent<Image>());
            _contentText = content.Find("contentText").GetComponent<Text>();
            _confirmBtn = content.Find("confirmBtn").GetComponent<Button>();
            _confirmBtn.onClick.AddListener(OnClickConfirmBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (param != null)
            {
                _rewardItem = param as LuckyCardGoodsItemData;
                // The icon is hidden before the new image is requested, so the previous reward's
                // icon is not shown meanwhile.
                _icon.gameObject.SetActive(false);
                _icon.ShowImage(_rewardItem.imageUrl);
                _contentText.SetText(Language.GetText("LuckyCard.CanExchangeTips", _rewardItem.name));
            }
            else
            {
                Close();
            }
        }

        private void OnClickConfirmBtn()
        {
            // Stores the chosen goods ID and guide step before opening UILuckyCard, so the lucky
            // card window has them when it opens.
            LuckyCardInfo.ExchangeGuideGoodsId = _rewardItem.id;
            LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_2;
            UILuckyCard.Instance.Open();
            Close();
        }
    }
}
