/*
 * Opens a popup with a player's room profile and lets the local user send magic emojis to seated
 * players. A RoomProfileOpenData passed to Show becomes the window param. OnShow reads its uid,
 * class and game type, hides the profile node, starts a spinner and requests the profile from
 * ProfileInfo. The callback fills the labels, enables the shop and lucky card shortcuts only on
 * the local user's own profile, and rebuilds one magic item per emoji. Clicking an item builds
 * comma-joined recipient uids and values from sitDownPlayers, then calls
 * ProfileInfo.RequestUseMagic, which closes the popup on success.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Modules_Lobby;

namespace Modules_Lobby
{
    //仅承载字段
    public class RoomProfileOpenData
    {
        public uint classId = 0;
        public uint uid = 0;
        /// <summary>
        /// Game type key. It is looked up in _gameNameConfig and passed to both the profile request
        /// and the magic request.
        /// </summary>
        public byte type = 0;
        /// <summary>
        /// Seated players keyed by integer uid; OnMagicClick sends their values as usedColors.
        /// OnMagicClick reads this map, so it must be set when a magic item can be clicked.
        /// </summary>
        public Dictionary<int,int> sitDownPlayers = null;
    }

    //在房间菜单
    public class UIRoomProfile : UISingletonWindow<UIRoomProfile>
    {
        public override string Bundle
        {
            get { return "Modules_Lobby/ProfileModule/ProfilePrefab/UIRoomProfile"; }
        }

        public override WinType WinType
        {
            get { return WinType.Popup; }
        }

        //弹窗
        private Button _colseBtn;
        private Transform _userInfoNode;
        private Avatar _avatar;
        private Image _userGenderImage;
        private Text _userUidLabel;
        private Text _userChipsLabel;
        private Text _userNameLabel;
        private Text _gameNameLabel;
        private Text _maxContinueWinLabel;
        private Text _totalPlayCountLabel;
        private Text _maxWinChipsLabel;
        private Text _winRateLabel;
        private ScrollRect _magicScrollView;
        private Transform _magicScrollContent;
        private GameObject _magicItemPrefab;
        private MiniLoading _miniLoading;
        private Button _goShopBtn;
        private Button _goLuckyCardBtn;
        private Text _luckyCardlabel;
        private GameObject _luckyCardNode;
        private GameObject _goShopBtnIcon;
        private GameObject _goLuckyCardBtnIcon;

        private RoomProfileData _data;
        private RoomProfileOpenData _openData;

        private ObjectCache _assetCache;

        private Sprite _genderFSprite;
        private Sprite _genderMSprite;

        /// <summary>
        /// Maps a game type byte to its localized game name. It is built when the instance is
        /// created, and a type that is not listed leaves the label with its previous text.
        /// </summary>
        private Dictionary<byte, string> _gameNameConfig = new Dictionary<byte, string>
        {
            {8, Language.GetText("Common.nineke")},
            {24, Language.GetText("Common.dummy")},
            {3, Language.GetText("Common.pokdeng")},
            {18, Language.GetText("Common.baccarat")},
            {9, Language.GetText("Common.elephant")}
        };

        protected override void OnStart()
        {
            base.OnStart();

            _colseBtn = transform.Find("close_btn").GetComponent<Button>();
            // Gender sprites come from the ObjectCache on this window's object and are read once
            // here.
            _assetCache = GetComponent<ObjectCache>();
            _genderFSprite = _assetCache.GetSprite("base_gender_f");
            _genderMSprite = _assetCache.GetSprite("base_gender_m");

            var content = transform.Find("content");
            _miniLoading = new MiniLoading(transform.Find("content/MiniLoading"));
            _userInfoNode = content.Find("user_info_node");
            _avatar = new Avatar(_userInfoNode.Find("Avatar"));
            _userGenderImage = _userInfoNode.Find("user_gender").GetComponent<Image>();
            _userUidLabel = _userInfoNode.Find("user_id_label").GetComponent<Text>();
            _userChipsLabel = _userInfoNode.Find("chipsNode/chipsLabel").GetComponent<Text>();
            _userNameLabel = _userInfoNode.Find("user_name_node/uset_name_label").GetComponent<Text>();
            _gameNameLabel = _userInfoNode.Find("user_game_info_node/game_name_title").GetComponent<Text>();
            _maxContinueWinLabel = _userInfoNode.Find("user_game_info_node/user_max_win_count_label")
                .GetComponent<Text>();
            _totalPlayCountLabel = _userInfoNode.Find("user_game_info_node/user_total_paly_count_label")
                .GetComponent<Text>();
            _maxWinChipsLabel = _userInfoNode.Find("user_game_info_node/user_max_win_chips_label")
                .GetComponent<Text>();
            _winRateLabel = _userInfoNode.Find("user_game_info_node/user_win_rate_label").GetComponent<Text>();

            _magicScrollView = content.Find("magic_scroll").GetComponent<ScrollRect>();
            _magicScrollContent = content.Find("magic_scroll/Viewport/Content");
            _goShopBtn = _userInfoNode.Find("chipsNode").GetComponent<Button>();
            _goShopBtnIcon = _userInfoNode.Find("chipsNode/addIcon").gameObject;
            _luckyCardNode = _userInfoNode.Find("luckyCardNode").gameObject;
            _luckyCardlabel = _userInfoNode.Find("luckyCardNode/luckyCardlabel").GetComponent<Text>();
            _goLuckyCardBtn = _userInfoNode.Find("luckyCardNode").GetComponent<Button>();
            _goLuckyCardBtnIcon = _userInfoNode.Find("luckyCardNode/goIcon").gameObject;
            _magicItemPrefab = transform.Find("prefab_node/MagicItem").gameObject;

            _colseBtn.onClick.AddListener(Close);
            _goShopBtn.onClick.AddListener(OnClickGoShopBtn);
            _goLuckyCardBtn.onClick.AddListener(OnClickGoLuckyCardBtn);
            // This handler re-enables the scroll view after the show animation, since OnShow turns
            // it off.
            popup.OnShowComplete += OnRoomProfileShowComplete;
        }

        private void OnRoomProfileShowComplete()
        {
            _magicScrollView.enabled = true;
        }

        public static void Show(object data = null)
        {
            UIRoomProfile.Instance.Open(data);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // The profile node stays hidden and scrolling stays off until the data callback fills
            // the labels.
            _magicScrollView.enabled = false;
            _userInfoNode.gameObject.SetActive(false);

            //处理params
            _openData = (RoomProfileOpenData)param;
            // A null param falls back to the local user, class 0 and game type 0.
            var uid = _openData != null ? _openData.uid.ToLong() : Global.user.uid;
            var classId = _openData != null ? _openData.classId.ToInt() : 0;
            var type = _openData != null ? _openData.type : (byte)0;

            CDebug.Log(DebugType.Normal, "[UIRoomProfile OnShow] uid = {0}", uid);
            // Unknown types skip this, keeping whatever game name was shown last.
            if (_gameNameConfig.ContainsKey(type))
            {
                _gameNameLabel.text = _gameNameConfig[type];
            }

            _miniLoading.PlayLoadingAnim();
            //请求个人信息数据
            ProfileInfo.Instance.GetRoomProfile(uid, type, classId, OnRepuestProfileDataSucceCallback);
        }

        /// <summary>
        /// isCache is not read, so cached and fresh data are rendered the same way.
        /// </summary>
        private void OnRepuestProfileDataSucceCallback(RoomProfileData agr, bool isCache)
        {
            _data = agr;
            _miniLoading.StopLoadingAnim();
            _userInfoNode.gameObject.SetActive(true);

            _userUidLabel.text = "UID:" + _data.uid;
            _userGenderImage.sprite = _data.gender == "f" ? _genderFSprite : _genderMSprite;
            _avatar.BindData(_data.avatar, _data.gender, true, _data.vipLevel);
            // An empty name falls back to the uid as text.
            _userNameLabel.text = string.IsNullOrEmpty(agr.name) ? agr.uid.ToString() : agr.name;
            _userChipsLabel.text = agr.chips.FormatThousands();
            _luckyCardlabel.text = agr.foca.FormatThousands();
            _maxContinueWinLabel.text = _data.maxWinningStreak.ToString();
            _totalPlayCountLabel.text = _data.totalGame.ToString();
            _maxWinChipsLabel.text = Utils.FormatBigInt(_data.maxScore);
            _winRateLabel.text = _data.winRate + "%";

            // The own profile is detected by comparing uid strings. It makes the shop and lucky
            // card buttons interactable and shows their icons.
            bool isOwn = _data.uid == Global.user.UidStr;

            _luckyCardNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            _luckyCardlabel.text = _data.foca.FormatThousands();

            _goShopBtn.interactable = isOwn;
            _goLuckyCardBtn.interactable = isOwn;
            _goShopBtnIcon.SetActive(isOwn);
            _goLuckyCardBtnIcon.SetActive(isOwn);

            // On the own profile the labels are narrower, 178 instead of 210 and 158 instead of
            // 184, while the add and go icons are shown.
            _userChipsLabel.GetComponent<RectTransform>().sizeDelta = isOwn ? new Vector2(178f, 38f) : new Vector2(210f, 38f);
            _luckyCardlabel.GetComponent<RectTransform>().sizeDelta = isOwn ? new Vector2(158f, 38f) : new Vector2(184f, 38f);

            CretarMagicItem();
        }

        /// <summary>
        /// Rebuilds the magic list from _data.magicEmoji. Old items are removed, and each entry
        /// gets one clone of _magicItemPrefab, parented without keeping world position, initialized
        /// and bound to OnMagicClick. The content node is hidden during the build and shown again
        /// at the end.
        /// </summary>
        private void CretarMagicItem()
        {
            ClearMagicItem();
            _magicScrollContent.gameObject.SetActive(false);

            foreach (var item in _data.magicEmoji)
            {
                var go = Instantiate(_magicItemPrefab);
                go.SetActive(true);
                var data = new MagicItem(go.transform);
                data.transform.SetParent(_magicScrollContent, false);
                data.Init();
                data.BindData(item, OnMagicClick);
            }

            _magicScrollContent.gameObject.SetActive(true);
        }

        private void OnMagicClick(int magicId)
        {
            CDebug.Log(DebugType.Normal, "[UIRoomProfile OnMagicClick] magicId = {0}", magicId);

            // Sending needs a seated sender: the map must be non-empty and contain the local
            // IntUid.
            if (_openData.sitDownPlayers.Count <= 0 || !_openData.sitDownPlayers.ContainsKey(Global.user.IntUid))
            {
                UITopTip.Show(Language.GetText("Profile.cannotSendMagic"));
                return;
            }


            CDebug.Log(DebugType.Normal, "[UIRoomProfile OnMagicClick] sitDownPlayers = {0}",
                JsonMapper.ToJson(_openData.sitDownPlayers));
            var toUid = "";
            var usedColors = "";

            // Viewing one's own profile sends to every other seated player. For example, seats
            // {me:1, 201:2, 305:3} give toUid "201,305" and usedColors "2,3".
            if (Global.user.uid == _openData.uid)
            {
                foreach (var item in _openData.sitDownPlayers)
                {
                    CDebug.Log(DebugType.Normal, "[UIRoomProfile OnMagicClick] item.key = {0}", item.Key);
                    if (item.Key == Global.user.IntUid)
                    {
                        continue;
                    }

                    toUid += string.IsNullOrEmpty(toUid)
                        ? item.Key.ToString("")
                        : "," + item.Key;
                    usedColors += string.IsNullOrEmpty(usedColors)
                        ? item.Value.ToString("")
                        : "," + item.Value;
                }
            }
            else
            {
                // Viewing another player sends only to them; usedColors stays empty unless that
                // player is seated.
                toUid = _openData.uid.ToString("");

                if (_openData.sitDownPlayers.ContainsKey(_openData.uid.ToInt()))
                {
                    usedColors = _openData.sitDownPlayers[_openData.uid.ToInt()].ToString("");
                }
            }

            // toUid is empty when, for example, the local user is the only seated player and is
            // viewing their own profile.
            if (string.IsNullOrEmpty(toUid))
            {
                UITopTip.Show(Language.GetText("Profile.sendMagicFail"));
            }
            else
            {
                // The first value passed is the sender's own seat entry. The success callback
                // closes the popup, and no failure callback is given.
                ProfileInfo.RequestUseMagic(_openData.type, _openData.sitDownPlayers[Global.user.uid.ToInt()], toUid,
                    usedColors, magicId, () => { Close(); }, null);
            }
        }

        private void ClearMagicItem()
        {
            _magicScrollContent.gameObject.RemoveAllChildren();
        }

        /// <summary>
        /// Only reachable on the own profile, since the button is interactable just then. The
        /// profile closes before the payment window opens.
        /// </summary>
        private void OnClickGoShopBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            this.Close();
            UIPayment.Instance.Open();
        }

        private void OnClickGoLuckyCardBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            this.Close();
            UILuckyCard.Instance.Open();
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Stops the spinner if the popup closes before the profile data arrives.
            _miniLoading.StopLoadingAnim();
        }
    }
}
