/*
 * A singleton window that serves two purposes: binding the player to a promoter by invite code,
 * and claiming the resulting bind reward. OnShow reads a UIPromoterBindInviteShowData from the
 * open parameter and shows either the code entry node or the reward node, depending on its type.
 * The shared common button then sends either a bind request or a reward claim, according to
 * _currType. A successful bind switches the same window to reward mode with the rewards from the
 * response. A successful claim opens the reward window and closes this one. Both raise the
 * promoter profile refresh event.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// Open parameter for the window: type picks the bind view or the reward view, bindReward feeds
    /// the normal bind amount, and extraReward feeds the optional extra chips and foca items.
    /// </summary>
    public class UIPromoterBindInviteShowData
    {
        public UIPromoterBindType type;
        public RewardDatas bindReward;
        public RewardDatas extraReward;
    }
    public class UIPromoterBindInvite : UISingletonWindow<UIPromoterBindInvite>
    {
        public override string Bundle { get => "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterBindInvite"; }
        public override WinType WinType { get => WinType.center; }

        private Transform _bindNode;
        private Transform _bindRewardNode;
        private Text _bindNodeRewardVauleLabel;
        private Text _bindNormalRewardVauleLabel;
        private Text _bindExtraChipsRewardVauleLabel;
        private Text _bindExtraFocaRewardVauleLabel;
        /// <summary>
        /// Decides what the common button does; it starts as bind and becomes reward after a
        /// successful bind.
        /// </summary>
        private UIPromoterBindType _currType = UIPromoterBindType.bind;
        private InputField _inviteCodeInputField;
        private Button _commonBtn;
        private Button _closeBtn;
        private Transform _extraChipsRewardItemNode;
        private Transform _extraFocaRewardItemNode;

        private UIPromoterBindInviteShowData _data;



        protected override void OnStart()
        {
            base.OnStart();

            _bindNode = transform.Find("content/bind_invite_node");

            _bindNodeRewardVauleLabel = _bindNode.Find("bind_reward_icon/reward_vaule_label").GetComponent<Text>();
            _inviteCodeInputField = _bindNode.Find("InputField").GetComponent<InputField>();


            _bindRewardNode = transform.Find("content/bind_get_reward_node");
            _bindNormalRewardVauleLabel = _bindRewardNode.Find("reward_node/reward_item/reward_vaule_label").GetComponent<Text>();
            _extraChipsRewardItemNode = _bindRewardNode.Find("reward_node/extra_chips_reward_item");
            _extraFocaRewardItemNode = _bindRewardNode.Find("reward_node/extra_foca_reward_item");

            _bindExtraChipsRewardVauleLabel = _extraChipsRewardItemNode.Find("reward_vaule_label").GetComponent<Text>();
            _bindExtraFocaRewardVauleLabel = _extraFocaRewardItemNode.Find("reward_vaule_label").GetComponent<Text>();

            _commonBtn = transform.Find("content/CommonBtn").GetComponent<Button>();
            _closeBtn = transform.Find("content/close_btn").GetComponent<Button>();

            _commonBtn.onClick.AddListener(OnCommonClick);
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // A non-null parameter of another type makes this cast throw. A null parameter returns
            // early and leaves the view from the previous opening.
            var data = (UIPromoterBindInviteShowData)param;

            if (data == null)
                return;

            _data = data;

            _currType = _data.type;

            if (_currType == UIPromoterBindType.bind)
            {
                BindPromoterData();
            }
            else
            {
                BindRewardData();
            }
        }

        private void BindPromoterData()
        {
            _bindNode.gameObject.SetActive(true);
            _bindRewardNode.gameObject.SetActive(false);

            // Bind mode shows only the chips count of the bind reward.
            _bindNodeRewardVauleLabel.text = CustomExtensions.FormatThousands(_data.bindReward.GetRewardCountByType(RewardItemType.chips));


            _commonBtn.GetComponent<NormalButton>().SetButtonLabel(Language.GetText("Promoter.bind"));
        }

        private void BindRewardData()
        {
            _bindNode.gameObject.SetActive(false);
            _bindRewardNode.gameObject.SetActive(true);

            // Each extra item is shown only when its count is above zero, so an extra reward of 0
            // foca hides the foca item.
            _extraChipsRewardItemNode.gameObject.SetActive(_data.extraReward.GetRewardCountByType(RewardItemType.chips) > 0);
            _extraFocaRewardItemNode.gameObject.SetActive(_data.extraReward.GetRewardCountByType(RewardItemType.foca) > 0);

            _bindNormalRewardVauleLabel.text = CustomExtensions.FormatThousands(_data.bindReward.GetRewardCountByType(RewardItemType.chips));
            _bindExtraChipsRewardVauleLabel.text = CustomExtensions.FormatThousands(_data.extraReward.GetRewardCountByType(RewardItemType.chips));
            _bindExtraFocaRewardVauleLabel.text = CustomExtensions.FormatThousands(_data.extraReward.GetRewardCountByType(RewardItemType.foca));

            _commonBtn.GetComponent<NormalButton>().SetButtonLabel(Language.GetText("Common.get"));

        }


        private void OnCommonClick()
        {

            if (_currType == UIPromoterBindType.bind)
            {
                // Only codes of exactly 8 characters are sent; a 7-character code, for example,
                // shows the fail tip and makes no request.
                if (string.IsNullOrEmpty(_inviteCodeInputField.text) || _inviteCodeInputField.text.Length < 8 || _inviteCodeInputField.text.Length > 8)
                {
                    UITopTip.Show(Language.GetText("Promoter.bindRewardFailTip"));
                    return;
                }

                Singleton<PromoterCenterInfo>.Instance.RequestBindPromoter(_inviteCodeInputField.text, RequestBindPromoterSucce, RequestBindPromoterFail);
            }
            else
            {
                // In reward mode the click claims the bind reward instead of binding.
                Singleton<PromoterCenterInfo>.Instance.RequestPromoterRewardByType(PromoterRewardType.bindReward, RequestRewardSucce);
            }


        }

        private void RequestBindPromoterSucce(BindPromoterData agr)
        {
            // Switching the type makes the next click on the common button claim the reward rather
            // than bind again.
            _currType = UIPromoterBindType.reward;

            // Writes into _data, so this relies on OnShow having stored a non-null show data.
            _data.bindReward = agr.GetBindRewardDatas();
            _data.extraReward = agr.GetEextraBindRewardDatas();

            BindRewardData();


            EventCenter.Invoke("LobbyEventNames.EvtRefreshPromoterProfileData");
        }

        private void RequestBindPromoterFail(int retCode)
        {
            // The tip key is built from the return code, so a code of 5 looks up
            // "Promoter.requestError_5".
            ErrorCodeUtils.ShowErrorCodeTips(retCode, "Promoter.requestError_" + retCode);
        }

        private void RequestRewardSucce(RewardDatas reward)
        {
            UISingletonWindow<UIReward>.Instance.Open(reward);

            EventCenter.Invoke("LobbyEventNames.EvtRefreshPromoterProfileData");
            // The window closes after the reward window opens and the refresh event is raised.
            Close();
        }

    }

}
