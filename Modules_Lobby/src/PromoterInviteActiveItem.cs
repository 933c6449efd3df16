/*
 * Shows one invited-player slot as an avatar with a name, or as an invite placeholder. A click
 * opens the bound player's profile, or raises the open-invite event when no player is bound.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    /// <summary>
    /// Avatar
    /// </summary>
    public class PromoterInviteActiveItem
    {
        private Transform _itemTransform;
        private Avatar _avatar;
        private GameObject _inviteIcon;
        private Text _inviteStatusLabel;
        private Button _itemBtn;
        /// <summary>
        /// A null value marks the placeholder state: UpdateInviteStatus sets it, and OnBtnClick
        /// then takes the invite branch.
        /// </summary>
        private PromoterInviteActiveItemData _itemData;
        public Transform transform
        {
            set { _itemTransform = value; }
            get { return _itemTransform; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public PromoterInviteActiveItem(Transform tr)
        {
            _itemTransform = tr;
            _itemBtn = transform.GetComponent<Button>(); ;
            _avatar = new Avatar(transform.Find("Avatar"));
            _inviteStatusLabel = transform.Find("invite_status_label").GetComponent<Text>();
            _inviteIcon = transform.Find("invite_icon").gameObject;

            // Listeners are cleared first so a row object wrapped more than once still fires one
            // handler per click.
            _itemBtn.onClick.RemoveAllListeners();
            _itemBtn.onClick.AddListener(OnBtnClick);
        }

        public void BindData(PromoterInviteActiveItemData agr)
        {
            // This call must come before _itemData is set, because UpdateInviteStatus nulls it. It
            // shows the avatar, hides the icon and sets a label that the lines below overwrite.
            UpdateInviteStatus(false);
            _itemData = agr;
            _avatar.BindData(agr.avatar, agr.gender,true, agr.vipLevel);
            // A null or empty name falls back to the uid.
            _inviteStatusLabel.SetTextWithEllipsis(string.IsNullOrEmpty(agr.name) ? agr.uid : agr.name);
        }

        /// <summary>
        /// The default of true gives the placeholder: icon shown, avatar hidden.
        /// </summary>
        public void UpdateInviteStatus(bool status=true)
        {
            _itemData = null;
            _inviteIcon.SetActive(status);
            _avatar.gameObject.SetActive(!status);
            _inviteStatusLabel.text = Language.GetText("Promoter.getTaBind",true);
        }


        private void OnBtnClick()
        {
            // The profile opens only with a bound record and a non-empty uid; any other case
            // raises the invite event.
            if (_itemData != null && !string.IsNullOrEmpty(_itemData.uid))
            {
                //打开个人详情界面
                UIProfile.Instance.Open(_itemData.uid);
            }
            else DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtOpenPromoterInviteView", null);
        }
    }
}
