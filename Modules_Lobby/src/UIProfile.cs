/*
 * Shows one player's profile, fetched by uid, in one of two modes: the current user's own profile,
 * which can be edited, or another player's profile, which is read-only. OnStart resolves the
 * prefab's child nodes and wires the handlers. OnShow picks the uid, hides both panels, applies
 * the mode layout through UpdateEditStatus and requests the data. The success callback (or the
 * EvtUpdateProfileInfo event) stores the data in _data and fills the widgets in UpdateProfileData.
 * Name, signature, gender and birthday edits are kept in the widgets and in _genderStr, _dayStr,
 * _monthStr and _yearStr, then sent together by EditProfileInfo on a gender click and when the
 * user's own window closes.
 */
using BestHTTP.Forms;
using DummyWorld;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Modules_HotFix;

namespace Modules_Lobby
{
    public class UIProfile : UISingletonWindow<UIProfile>
    {
        /// <summary>
        /// Asset path that the window base class is given for this window's prefab.
        /// </summary>
        public override string Bundle { get { return "Modules_Lobby/ProfileModule/ProfilePrefab/UIProfile"; } }
        public override WinType WinType { get { return WinType.Window_1_0; } }

        /// <summary>
        /// Every node is found by a fixed hierarchy path. If a node is renamed or moved, Find
        /// returns null and the GetComponent call after it throws.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            _assetCache = transform.GetComponent<ObjectCache>();
            // Both gender sprites come from the prefab's ObjectCache, and the gender icon is
            // swapped between them in UpdateProfileData and OnGenderClick.
            _genderFSprite = _assetCache.GetSprite("base_gender_f");
            _genderMSprite = _assetCache.GetSprite("base_gender_m");

            _colseBtn = transform.Find("close_btn").GetComponent<Button>();
            _miniLoading = new MiniLoading(transform.Find("content/MiniLoading"));

            _leftNode = transform.Find("content/left_node");
            _avatar = new Avatar(_leftNode.Find("Avatar"));
            _avatarBtn = _leftNode.Find("avatar_camera_btn").GetComponent<Button>();
            _userIdLabel = _leftNode.Find("user_id_label").GetComponent<Text>();
            _userChipsLabel = _leftNode.Find("chipsNode/chipsLabel").GetComponent<Text>();
            _goShopBtn = _leftNode.Find("chipsNode").GetComponent<Button>();
            _goShopBtnIcon = _leftNode.Find("chipsNode/addIcon").gameObject;
            _userGemLabel = _leftNode.Find("user_gem_label").GetComponent<Text>();
            _vipBtn = _leftNode.Find("vipBtn").GetComponent<Button>();
            _vipLevel = _leftNode.Find("vipBtn/vipIcon/vipLevel").GetComponent<Text>();
            _chatBtn = _leftNode.Find("chatBtn").GetComponent<Button>();
            _luckyCardNode = _leftNode.Find("luckyCardNode").gameObject;
            _luckyCardlabel = _leftNode.Find("luckyCardNode/luckyCardlabel").GetComponent<Text>();
            _goLuckyCardBtn = _leftNode.Find("luckyCardNode").GetComponent<Button>();
            _goLuckyCardBtnIcon = _leftNode.Find("luckyCardNode/goIcon").gameObject;
            _left_node_bg = _leftNode.Find("bg").GetComponent<Image>();
            _chips_node_my_bg = _leftNode.Find("chipsNode/my_bg").GetComponent<Image>();
            _chips_node_thenMan_bg = _leftNode.Find("chipsNode/theMan_bg").GetComponent<Image>();
            _rightNode = transform.Find("content/right_node");
            _userNameInputField = _rightNode.Find("user_name_node/user_name_edit").GetComponent<InputField>();
            _userNameEditBtn = _rightNode.Find("user_name_node/edit_name_btn").GetComponent<Button>();
            _userNameLabel = _rightNode.Find("user_name_node/user_name_label").GetComponent<Text>();
            _userGenderBtn = _rightNode.Find("user_name_node/user_gender_icon").GetComponent<Button>();
            _userGenderImage = _rightNode.Find("user_name_node/user_gender_icon").GetComponent<Image>();
            //生日
            _userBirthdayNode = _rightNode.Find("user_birthday_node").gameObject;
            _otherBirthdayNode = _rightNode.Find("user_birthday_node/other_node").gameObject;
            _userBirthdayLabel = _otherBirthdayNode.transform.Find("user_birthday_label").GetComponent<Text>();
            _selfBirthdayNode = _rightNode.Find("user_birthday_node/self_node").gameObject;
            _dayEdit = _selfBirthdayNode.transform.Find("day_edit").GetComponent<InputField>();
            _monthEdit = _selfBirthdayNode.transform.Find("month_edit").GetComponent<InputField>();
            _yearEdit = _selfBirthdayNode.transform.Find("year_edit").GetComponent<InputField>();
            //手机
            _userPhoneNode = _rightNode.Find("user_phone_node").gameObject;
            _editPhoneBtn = _userPhoneNode.transform.Find("edit_phone_btn").GetComponent<Button>();
            _userPhoneLabel = _userPhoneNode.transform.Find("phone_label").GetComponent<Text>();
            //最大盈利
            _maxWinChipsNode = _rightNode.Find("user_max_win_chip_node").GetComponent<RectTransform>();
            _maxWinChipsLabel = _maxWinChipsNode.Find("user_max_win_chips_label").GetComponent<Text>();
            //总盈利
            _totalWinChipsNode = _rightNode.Find("user_totla_win_chip_node").GetComponent<RectTransform>();
            _totalWinChipsLabel = _totalWinChipsNode.Find("user_total_win_chips_label").GetComponent<Text>();
            //个性签名
            _userSignatureEdit = _rightNode.Find("user_signature_edit").GetComponent<InputField>();
            _userSignatureEditBtn = _rightNode.Find("user_signature_edit_btn").GetComponent<Button>();
            //手机绑定
            _bindPhoneBtn = transform.Find("content/bind_phone_btn").GetComponent<Button>();
            _bindPhoneLabel = _bindPhoneBtn.transform.Find("edit_phone_label_node/label").GetComponent<Text>();
            _bindPhoneRewardNode = _bindPhoneBtn.transform.Find("edit_phone_reward_node").gameObject;
            _bindPhoneRewardLabel = _bindPhoneRewardNode.transform.Find("reward_label").GetComponent<Text>();

            // Handlers are wired once here. The three birthday fields use onValueChanged, so their
            // range checks run on every keystroke rather than only when editing ends.
            _colseBtn.onClick.AddListener(Close);
            _avatarBtn.onClick.AddListener(OnUserAvatarClick);
            _bindPhoneBtn.onClick.AddListener(OnBindPhoneClick);
            _editPhoneBtn.onClick.AddListener(OnBindPhoneClick);
            _userNameEditBtn.onClick.AddListener(OnNameEditClick);
            _userGenderBtn.onClick.AddListener(OnGenderClick);
            _userSignatureEditBtn.onClick.AddListener(OnSignatureEditClick);
            _userNameInputField.onEndEdit.AddListener(OnNameEditEnd);
            _userSignatureEdit.onEndEdit.AddListener(OnSignatureEditEnd);
            _userSignatureEdit.onEndEdit.AddListener(OnSignatureEditEnd);
            _dayEdit.onValueChanged.AddListener(OnDayEditEnd);
            _monthEdit.onValueChanged.AddListener(OnMonthEditEnd);
            _yearEdit.onValueChanged.AddListener(OnYearEditEnd);
            _vipBtn.onClick.AddListener(OnClickVipBtn);
            _chatBtn.onClick.AddListener(OnClickChatBtn);
            _goShopBtn.onClick.AddListener(OnClickGoShopBtn);
            _goLuckyCardBtn.onClick.AddListener(OnClickGoLuckyCardBtn);
        }

        /// <summary>
        /// Subscribes to the profile update event while listeners are active. RemoveEventListeners
        /// below must remove the same name and handler pair.
        /// </summary>
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            EventCenter.AddListener("LobbyEventNames.EvtUpdateProfileInfo", OnUpdateProfileInfo);
        }
        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtUpdateProfileInfo", OnUpdateProfileInfo);
        }
        /// <summary>
        /// param holds a player's uid as an int or as its text (rank and donate rows); with no param the window shows the
        /// current user. Both panels stay hidden until the profile data arrives.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            // Convert.ToInt32 accepts either an int or numeric text. Text that is not a number
            // throws a FormatException.
            int uid = Global.user.uid;
            if (param != null)
            {
                uid = Convert.ToInt32(param);
            }

            // Both panels stay hidden until the success callback turns them back on, so stale
            // values from a previous profile are never visible.
            _leftNode.gameObject.SetActive(false);
            _rightNode.gameObject.SetActive(false);

            CDebug.Log(DebugType.Normal, "[UIProfile OnShow] uid = {0}", uid);

            // Edit mode is on only when the requested uid is the logged-in user's own uid.
            bool canEdit = uid == Global.user.uid;
            UpdateEditStatus(canEdit);

            // The success callback stops this animation before showing the panels.
            _miniLoading.PlayLoadingAnim();
            Singleton<ProfileInfo>.Instance.GetProfileData(uid, GetProfileSucceCallback, GetProfileFailCallback);
        }

        /// <summary>
        /// Switches the layout between own-profile mode (canEdit true) and other-player mode. The
        /// bind phone button is always hidden here because UpdateProfileData decides its visibility
        /// once the phone number is known.
        /// </summary>
        private void UpdateEditStatus(bool canEdit)
        {
            //生日
            _userBirthdayNode.SetActive(canEdit);
            //手机
            _userPhoneNode.SetActive(canEdit);
            //绑定
            _bindPhoneBtn.gameObject.SetActive(false);

            _avatarBtn.gameObject.SetActive(canEdit);
            _userNameEditBtn.gameObject.SetActive(canEdit);
            _userSignatureEditBtn.gameObject.SetActive(canEdit);
            _userNameInputField.interactable = canEdit;
            _userGenderBtn.interactable = canEdit;

            _left_node_bg.gameObject.SetActive(canEdit);

            // The chat button appears only on other players' profiles, when the chat function is
            // open and GameGlobal.isReviewEnv is false.
            _chatBtn.gameObject.SetActive(!canEdit && LobbyMgr.Instance.IsFuncOpen("chat") && !GameGlobal.isReviewEnv);

            //最大盈利
            _maxWinChipsNode.LocalPositionY(canEdit ? _selfMaxWinChipNodeY : _otherMaxWinChipNodeY);

            //总盈利
            _totalWinChipsNode.LocalPositionY(canEdit ? _selfTotalWinChipNodeY : _otherTotalWinChipNodeY);

            //个性签名
            _userSignatureEdit.GetComponent<RectTransform>().sizeDelta = new Vector2(623, canEdit ? _selfSignatureHeight : _otherSignatureHeigth);

            // The lucky card row appears only in own mode, and only when the lobby says the lucky
            // card function is shown. Its label shows the current user's foca value.
            _luckyCardNode.SetActive(canEdit && LobbyMgr.Instance.IsShowLuckyCardFunc());
            _luckyCardlabel.text = canEdit ? Global.user.foca.FormatThousands() : "";

            _goShopBtn.interactable = canEdit;
            _goLuckyCardBtn.interactable = canEdit;

            _goShopBtnIcon.SetActive(canEdit);
            _goLuckyCardBtnIcon.SetActive(canEdit);

            // The label is widened from 178 to 210 in other mode because the go icon beside it is
            // hidden there.
            _luckyCardlabel.GetComponent<RectTransform>().sizeDelta = canEdit ? new Vector2(178, 38) : new Vector2(210, 38);
            _userIdLabel.color = canEdit ? new Color32(136, 97, 92, 255) : new Color32(215, 149, 91, 255);
            _userChipsLabel.color = canEdit ? new Color32(117, 71, 58, 155 ) : new Color32(215, 149, 91, 255);

            _chips_node_my_bg.gameObject.SetActive(canEdit);
            _chips_node_thenMan_bg.gameObject.SetActive(!canEdit);
        }
        /// <summary>
        /// Handles the profile update event. The argument is cast directly, so a null argument is
        /// ignored, but an object of another type throws InvalidCastException.
        /// </summary>
        private void OnUpdateProfileInfo(object agr = null)
        {
            ProfileData profileData = (ProfileData)agr;
            if (profileData != null)
            {
                GetProfileSucceCallback(profileData, false);
            }
        }
        /// <summary>
        /// Stores the profile in _data, which every later handler reads, including the name reset,
        /// JumpToChat and OnClose. It then stops the loading animation, shows both panels and fills
        /// them.
        /// </summary>
        private void GetProfileSucceCallback(ProfileData agr, bool isCache)
        {
            _data = agr;
            _miniLoading.StopLoadingAnim();
            _leftNode.gameObject.SetActive(true);
            _rightNode.gameObject.SetActive(true);
            UpdateProfileData();
        }
        /// <summary>
        /// Only a tip is shown on failure. The panels stay hidden and no retry is made here.
        /// </summary>
        private void GetProfileFailCallback()
        {
            UITopTip.Show(Language.GetText("Common.badNetworkForLoging"), null, 2);
        }
        /// <summary>
        /// Fills every widget from _data. It runs after UpdateEditStatus, so values set here (the
        /// bind phone button and the lucky card label) replace what that method set.
        /// </summary>
        private void UpdateProfileData()
        {
            _avatar.BindData(_data.avatar, _data.gender, true, _data.vipLevel);

            _userIdLabel.text = string.Format("ID:{0}", _data.uid);
            _userChipsLabel.text = _data.chips.FormatThousands();
            _userGemLabel.text = _data.gem.FormatThousands();
            Debug.Log("UpdateProfileData====_data.vipLevel=" + _data.vipLevel);
            _vipLevel.text = StringUtils.ToString(_data.vipLevel, "");
            _userNameLabel.SetTextWithEllipsis(_data.name);

            _userNameInputField.text = _data.name;
            // Any gender other than "f" shows the male sprite. _genderStr is seeded from the data
            // so that OnGenderClick toggles from the stored value.
            _userGenderImage.sprite = _data.gender == "f" ? _genderFSprite : _genderMSprite;
            _genderStr = _data.gender;
            _userPhoneLabel.text = _data.phone;
            _maxWinChipsLabel.text = Utils.FormatThousands(_data.maxProfit.ToString());
            _totalWinChipsLabel.text = Utils.FormatThousands(_data.totalProfit.ToString());

            //绑定
            _bindPhoneBtn.gameObject.SetActive(string.IsNullOrEmpty(_data.phone) && _data.uid == Global.user.uid.ToString());
            _editPhoneBtn.interactable = string.IsNullOrEmpty(_data.phone) && _data.uid == Global.user.uid.ToString();
            _bindPhoneRewardNode.SetActive(!string.IsNullOrEmpty(_data.reward));

            // The reward node shows only the chips part of the reward with a leading "+". For
            // example, a chips reward of 5000 is shown as "+" followed by 5000 formatted with
            // thousands separators.
            if (!string.IsNullOrEmpty(_data.reward))
            {
                RewardDatas rds = _data.GetRewardDatas();
                _bindPhoneRewardLabel.text = "+" + Utils.FormatThousands(rds.GetRewardCountByType(RewardItemType.chips).ToString());
            }
            if (!string.IsNullOrEmpty(_data.autograph))
            {
                _userSignatureEdit.text = _data.autograph;
            }
            else
            {
                _userSignatureEdit.text = "";
            }

            // An empty birthday clears the date fields and cached strings, so no values from an
            // earlier profile remain.
            if (!string.IsNullOrEmpty(_data.birthday))
            {
                string[] birthday = _data.birthday.Split('/');
                _dayEdit.text = birthday[0];
                _monthEdit.text = birthday[1];
                _yearEdit.text = birthday[2];
                _yearStr = _yearEdit.text;
                _monthStr = _monthEdit.text;
                _dayStr = _dayEdit.text;
            }
            else
            {
                _dayEdit.text = _monthEdit.text = _yearEdit.text = "";
                _dayStr = _monthStr = _yearStr = "";
            }

            //更新一下全局的玩家数据
            if (_data.uid == Global.user.uid.ToString())
            {
                Global.user.chips = _data.chips;
                Global.user.gem = _data.gem;
                Global.user.mPic = _data.avatar;
                EventCenter.Invoke("LobbyEventNames.EvtUserChipsChange", null);
                EventCenter.Invoke("LobbyEventNames.EvtUserGemChange", null);
            }
        }
        /// <summary>
        /// Returns without doing anything when the read photo permission check fails. Otherwise it
        /// asks the native layer for a photo and gets the result through the two callbacks.
        /// </summary>
        private void OnUserAvatarClick()
        {
            CDebug.Log("[UIProfile OnUserAvatarClick]");
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            if (!PermissionsUtils.CheckReadPhotoPermission())
                return;
            NativeInterface.TakePhoto(OnTakePhotoSucceCallback, OnTakePhotoFailCallback, true);
        }
        private void OnTakePhotoSucceCallback(object agr)
        {
            string path = (string)agr;
            CDebug.Log(DebugType.Normal, "[UIProfile OnTakePhotoSucceCallback] path = {0}", path);
            // An empty or null path is ignored, so no upload starts.
            if (!string.IsNullOrEmpty(path))
            {
                ProfileInfo.UploadAvatarRequest(path, OnUploadAvatarCallback);
            }
        }
        private void OnTakePhotoFailCallback(object agr)
        {
            CDebug.Log("[OnTakePhotoFailCallback] agr = " + agr);
        }
        /// <summary>
        /// An upload counts as successful only when "ret" is 0. The response's info.urls array is
        /// serialised back to text and parsed as a string list, and only its first URL is used.
        /// </summary>
        private void OnUploadAvatarCallback(JsonData agr)
        {
            int retCode = (int)agr["ret"];
            CDebug.Log(DebugType.Normal, "[OnUploadAvatarCallback] retCode = {0}", retCode);
            if (retCode == 0)
            {
                List<string> pics = JsonMapper.ToObject<List<string>>(agr["info"]["urls"].ToString());
                if(pics != null&& pics.Count > 0)
                {
                    string url = pics[0];
                    CDebug.Log(DebugType.Normal, "[OnUploadAvatarCallback] url = {0}", url);
                    // The uploaded URL becomes the avatar only after UserUploadAvatar calls back.
                    // The callback then updates Global.user.sPic, rebinds the avatar using the
                    // global gender and VIP level, and raises the avatar change event.
                    ProfileInfo.UserUploadAvatar(url, () => {
                        UITopTip.Show(Language.GetText("Common.success"), null, 2);
                        Global.user.sPic = url;
                        this._avatar.BindData(url, Global.user.gender, true, Global.user.vipLevel);
                        EventCenter.Invoke("LobbyEventNames.EvtUserAvatarChange", null);
                    }, null);
                }
            }
            else
            {
                // A non-zero ret shows the fail tip. A zero ret with an empty URL list shows
                // nothing.
                UITopTip.Show(Language.GetText("Common.fail"), null, 2);
            }
        }
        /// <summary>
        /// Toggles between the name label and the input field, and gives the field focus when it
        /// has just been shown, so one tap starts typing.
        /// </summary>
        private void OnNameEditClick()
        {
            CDebug.Log(DebugType.Normal, "[UIProfile OnNameEditClick] isFocused = {0} ", _userNameInputField.isFocused);
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UpdateNameInputFieldStatus(!_userNameInputField.gameObject.activeInHierarchy);
            if (_userNameInputField.gameObject.activeInHierarchy && !_userNameInputField.isFocused)
            {
                _userNameInputField.ActivateInputField();
            }
        }
        /// <summary>
        /// Only updates the field and the label. The new name is sent to the server by
        /// EditProfileInfo, either on a gender click or when the window closes.
        /// </summary>
        private void OnNameEditEnd(string agr)
        {
            string newName = this._userNameInputField.text;
            CDebug.Log(DebugType.Normal, "[UIProfile OnNameEditEnd] agr = {0} interactable = {1} newName = {2} Trim = {3}",
                agr, _userNameInputField.interactable, newName, string.IsNullOrEmpty(newName.Trim()));

            // A blank or whitespace-only name puts the current name back in the field and the
            // label, so the current name is what is saved.
            if (string.IsNullOrEmpty(newName.Trim()))
            {
                _userNameInputField.text = _data.name;
                _userNameLabel.SetTextWithEllipsis(_data.name);
                UpdateNameInputFieldStatus(false);
            }
            else
            {
                _userNameLabel.SetTextWithEllipsis(agr);
                _userNameInputField.text = agr;
                UpdateNameInputFieldStatus(false);
            }
        }

        /// <summary>
        /// The input field and the label are always shown one at a time, never both.
        /// </summary>
        private void UpdateNameInputFieldStatus(bool status)
        {
            _userNameInputField.gameObject.SetActive(status);
            _userNameLabel.gameObject.SetActive(!status);
        }

        /// <summary>
        /// Flips between "f" and "m" and sends an edit request at once. The request carries the
        /// current name, signature and birthday fields as well, including edits that are not yet
        /// saved.
        /// </summary>
        private void OnGenderClick()
        {
            _genderStr = _genderStr == "f" ? "m" : "f";
            _userGenderImage.sprite = _genderStr == "f" ? _genderFSprite : _genderMSprite;
            _userGenderImage.SetNativeSize();
            EditProfileInfo();
        }
        /// <summary>
        /// An empty entry clears both the field and _dayStr. A value above 31 puts the last
        /// accepted value back: for example, typing "3" and then "35" returns the field to "3".
        /// </summary>
        private void OnDayEditEnd(string agr)
        {
            if (string.IsNullOrEmpty(agr))
            {
                _dayEdit.text = "";
                _dayStr = "";
                return;
            }
            if (agr.ToInt(0) > 31)
            {
                _dayEdit.text = _dayStr;
                return;
            }
            _dayEdit.text = agr;
            _dayStr = agr ;
        }
        /// <summary>
        /// Works the same way as the day check, with 12 as the limit.
        /// </summary>
        private void OnMonthEditEnd(string agr)
        {
            if (string.IsNullOrEmpty(agr))
            {
                _monthEdit.text = "";
                _monthStr = "";
                return;
            }
            if (agr.ToInt(0) > 12)
            {
                _monthEdit.text = _monthStr;
                return;
            }
            _monthEdit.text = agr;
            _monthStr = agr ;
        }
        /// <summary>
        /// Any non-empty year is accepted as typed, with no range check.
        /// </summary>
        private void OnYearEditEnd(string agr)
        {
            if (string.IsNullOrEmpty(agr))
            {
                _yearEdit.text = "";
                _yearStr = "";
                return;
            }
            _yearEdit.text = agr;
            _yearStr = agr ;
        }
        /// <summary>
        /// The signature field's interactable flag is its edit mode. This button toggles it and
        /// gives the field focus when editing has just been turned on.
        /// </summary>
        private void OnSignatureEditClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            _userSignatureEdit.interactable = !_userSignatureEdit.interactable;
            if (_userSignatureEdit.interactable && !_userSignatureEdit.isFocused)
            {
                _userSignatureEdit.ActivateInputField();
            }
        }
        /// <summary>
        /// Ignores end-edit events while the field is locked. A blank or whitespace-only signature
        /// is cleared, and the field is locked again in both cases. The text is sent later by
        /// EditProfileInfo.
        /// </summary>
        private void OnSignatureEditEnd(string agr)
        {
            if (!_userSignatureEdit.interactable) return;
            CDebug.Log(DebugType.Normal, "[UIProfile OnSignatureEditEnd] agr = {0} ", agr);

            string newName = this._userSignatureEdit.text;
            if (string.IsNullOrEmpty(newName.Trim()))
            {
                _userSignatureEdit.text = "";
                _userSignatureEdit.interactable = false;
            }
            else
            {
                _userSignatureEdit.text = agr;
                _userSignatureEdit.interactable = false;
            }
        }
        /// <summary>
        /// Opens the bind phone window on top of this one. Both the bind button and the phone edit
        /// button lead here.
        /// </summary>
        private void OnBindPhoneClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UIProfileBindPhone>.Instance.Open();
        }
        /// <summary>
        /// Returns "" unless day, month and year are all set. Day and month are zero-padded to two
        /// digits and the year is used as typed, so day "5", month "9" and year "1990" give
        /// "05/09/1990", the same layout UpdateProfileData splits.
        /// </summary>
        private string GetBirthday()
        {
            if (string.IsNullOrEmpty(_dayStr) || string.IsNullOrEmpty(_monthStr) || string.IsNullOrEmpty(_yearStr))
            {
                return "";
            }
            string result = _dayStr.Length == 1 ? "0" + _dayStr : _dayStr;
            result += _monthStr.Length == 1 ? "/0" + _monthStr : "/" + _monthStr;
            result += "/" + _yearStr;
            return result;
        }
        /// <summary>
        /// Sends the widgets' current state as one edit request. No callbacks are passed, so this
        /// window neither sees nor reports the result.
        /// </summary>
        private void EditProfileInfo()
        {
            ProfileInfoEditData data = new ProfileInfoEditData();
            data.name = _userNameInputField.text;
            data.autograph = _userSignatureEdit.text;
            data.gender = _genderStr;
            data.birthday = GetBirthday();
            Singleton<ProfileInfo>.Instance.RequestProfileInfoEdit(data, null, null);
        }
        /// <summary>
        /// Closes this window before opening the VIP window. The shop and lucky card buttons below
        /// use the same close-then-open order.
        /// </summary>
        private void OnClickVipBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            this.Close();
            UISingletonWindow<UIVip>.Instance.Open();
        }

        private void OnClickChatBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            CoroutineProxy.Start(JumpToChat());
            this.Close();
        }

        private void OnClickGoShopBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            Close();
            UISingletonWindow<UIPayment>.Instance.Open();
        }

        private void OnClickGoLuckyCardBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            Close();
            UISingletonWindow<UILuckyCard>.Instance.Open();
        }

        /// <summary>
        /// Copies the shown player into a UserData, opens the global chat and waits until it
        /// reports IsOpened. It then yields to JumpToPersonal to open a private chat with that
        /// player.
        /// </summary>
        IEnumerator JumpToChat()
        {
            UserData user = new UserData();
            // _data.uid is text, so it is converted to an int for the chat user.
            user.uid = _data.uid.ToInt(0);
            user.name = _data.name;
            user.sPic = _data.avatar;
            user.gender = _data.gender;
            user.vipLevel = _data.vipLevel;
            UISingletonWindow<UIGlobalChat>.Instance.Open();
            yield return new WaitUntil(() => { return UISingletonWindow<UIGlobalChat>.Instance.IsOpened; });
            yield return UISingletonWindow<UIGlobalChat>.Instance.JumpToPersonal(user);
        }
        /// <summary>
        /// Puts the name label back, stops the loading animation and, when the profile is the
        /// user's own, sends all pending name, signature, gender and birthday edits. Nothing is
        /// sent when no profile has been loaded.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            UpdateNameInputFieldStatus(false);
            _miniLoading.StopLoadingAnim();
            if(_data != null && !string.IsNullOrEmpty(_data.uid))
            {
                if(_data.uid == Global.user.uid.ToString())
                {
                    EditProfileInfo();
                }
            }
        }
        /// <summary>
        /// Opens the window with data as param. OnShow reads param as a uid, and when data is null
        /// the current user's own profile is shown.
        /// </summary>
        public static void Show(object data)
        {
            UISingletonWindow<UIProfile>.Instance.Open(data);
        }

        private Button _colseBtn;
        private Transform _leftNode;
        private Transform _rightNode;

        private Avatar _avatar;
        private Button _avatarBtn;
        private Text _userIdLabel;

        private Text _userChipsLabel;
        private Text _userGemLabel;

        private Text _userNameLabel;
        private InputField _userNameInputField;
        private Button _userNameEditBtn;
        private Image _userGenderImage;
        private Button _userGenderBtn;
        private GameObject _userBirthdayNode;
        private GameObject _otherBirthdayNode;
        private Text _userBirthdayLabel;
        private GameObject _selfBirthdayNode;
        private InputField _dayEdit;
        private InputField _monthEdit;
        private InputField _yearEdit;
        private GameObject _userPhoneNode;
        private Button _editPhoneBtn;
        private Text _userPhoneLabel;
        private RectTransform _maxWinChipsNode;
        private Text _maxWinChipsLabel;
        private RectTransform _totalWinChipsNode;
        private Text _totalWinChipsLabel;
        private InputField _userSignatureEdit;
        private Button _userSignatureEditBtn;

        private Button _bindPhoneBtn;
        private MiniLoading _miniLoading;

        private ObjectCache _assetCache;
        private Text _bindPhoneLabel;

        private GameObject _bindPhoneRewardNode;
        private Text _bindPhoneRewardLabel;

        //左边背景节点
        private Image _left_node_bg;
        private Image _chips_node_my_bg;
        private Image _chips_node_thenMan_bg;

        private Button _vipBtn;
        private Button _chatBtn;  
        private Button _goShopBtn;  
        private Button _goLuckyCardBtn;  

        private Text _vipLevel;

        private Text _luckyCardlabel;
        private GameObject _luckyCardNode;

        private GameObject _goShopBtnIcon; 
        private GameObject _goLuckyCardBtnIcon; 

        private Sprite _genderFSprite;
        private Sprite _genderMSprite;
        /// <summary>
        /// Null until the first successful load. It is replaced on each load and on each
        /// EvtUpdateProfileInfo event.
        /// </summary>
        private ProfileData _data;

        /// <summary>
        /// Signature box heights for own mode and other mode, used in UpdateEditStatus.
        /// </summary>
        private float _selfSignatureHeight  = 118f;
        private float _otherSignatureHeigth = 248f;

        /// <summary>
        /// Local Y positions of the two win rows in own mode, when the birthday and phone rows are
        /// visible.
        /// </summary>
        private float _selfMaxWinChipNodeY = -48.4f;
        private float _selfTotalWinChipNodeY = -115.4f;

        /// <summary>
        /// Local Y positions of the two win rows in other mode, when they move up into the space of
        /// the hidden rows.
        /// </summary>
        private float _otherMaxWinChipNodeY = 80f;
        private float _otherTotalWinChipNodeY = 10f;

        /// <summary>
        /// The last accepted value of each birthday field. The range checks put these back when
        /// input is out of range, and GetBirthday builds the saved date from them.
        /// </summary>
        private string _dayStr;
        private string _monthStr;
        private string _yearStr;
        /// <summary>
        /// Holds the gender being edited. It starts as "f" but is replaced by the loaded profile's
        /// gender before any toggle can happen.
        /// </summary>
        private string _genderStr = "f";
    }
}
