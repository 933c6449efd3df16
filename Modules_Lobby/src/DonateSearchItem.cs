/*
 * Drives one row of the donation search or recommendation list for a single user. BindUI finds the
 * widgets and wires the donate, avatar, Line and chat buttons. SetItemData fills the row and
 * stores the DonateUserInfo that every handler reads, so it must run before any click. Donating
 * opens the send window, the avatar opens the profile, and chat opens global chat and then moves
 * to a personal conversation with this user.
 */
using System.Collections;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    internal class DonateSearchItem
    {
        public GameObject gameObject;
        private GameObject _recommendIcon;
        private Text _nameText;
        private Text _chipText;
        private Button _donateButton;
        private Button _avatarBtn;
        private Button _lineBtn;
        private Button _chatBtn;
        private Avatar _avatar;

        private DonateUserInfo _userInfo;

        public DonateSearchItem(GameObject go)
        {
            gameObject = go;
            BindUI();
        }


        private void BindUI()
        {
            _recommendIcon = gameObject.transform.Find("Star").gameObject;
            _nameText = gameObject.transform.Find("Name").GetComponent<Text>();
            _chipText = gameObject.transform.Find("CoinLbl").GetComponent<Text>();
            Transform avatarTrans = gameObject.transform.Find("Avatar");
            _avatar = new Avatar(avatarTrans);
            _donateButton = gameObject.transform.Find("DonateIcon").GetComponent<Button>();
            _lineBtn = gameObject.transform.Find("LineBtn").GetComponent<Button>();
            _chatBtn =  gameObject.transform.Find("ChatBtn").GetComponent<Button>();
            _donateButton.onClick.AddListener(OnDonate);
            _chatBtn.onClick.AddListener(OnChatBtnClick);
            _lineBtn.onClick.AddListener(OnLineBtnClick);
            
            _avatarBtn =  avatarTrans.GetComponent<Button>();
            _avatarBtn.onClick.AddListener(OnClickAvatar);
        }

        public void SetItemData(DonateUserInfo userInfo)
        {
            _userInfo = userInfo;
            // The star marks users whose identity is 1.
            _recommendIcon.SetActive(userInfo.identity == 1);
            _nameText.SetTextWithEllipsis(userInfo.name);
            _chipText.text = userInfo.chips.FormatBigInt();
            _avatar.BindData(userInfo.avatar, userInfo.gender, true, userInfo.vipLevel);
            // Users cannot donate to themselves: the button is disabled when the row's uid string
            // equals the local user's uid.
            _donateButton.interactable = userInfo.uid != Global.user.uid.ToString("");
            // The Line button is shown only when the user has a Line id.
            _lineBtn.gameObject.SetActive(!string.IsNullOrEmpty(_userInfo.line));
        }

        private void OnDonate()
        {
            UIDonateSend.Instance.Open(_userInfo);
        }

        private void OnClickAvatar()
        {
            UIProfile.Instance.Open(_userInfo.uid);
        }

        private void OnLineBtnClick()
        {
            NativeInterface.OpenChatWindowWithLineId(_userInfo.line);
        }

        /// <summary>
        /// Builds a UserData from the row, opens global chat, waits until it reports being opened,
        /// then yields on the jump to the personal conversation.
        /// </summary>
        private IEnumerator JumpToChat()
        {
            UserData user = new UserData();
            user.uid = _userInfo.uid.ToInt(0);
            user.name = _userInfo.name;
            user.sPic = _userInfo.avatar;
            user.gender = _userInfo.gender;
            user.vipLevel = _userInfo.vipLevel;
            
            UIGlobalChat.Instance.Open();
            yield return new WaitUntil(() =>
            {
                return UIGlobalChat.Instance.IsOpened;
            });
            yield return UIGlobalChat.Instance.JumpToPersonal(user);
        }


        private void OnChatBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // This class is not a MonoBehaviour, so the coroutine runs through CoroutineProxy.
            CoroutineProxy.Start(JumpToChat());
        }
    }
}
