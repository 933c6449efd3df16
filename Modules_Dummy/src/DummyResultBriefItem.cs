/*
 * Shows one player's row on the result summary from a DummyResultItemData. The constructor caches
 * child nodes found by fixed names and starts the row in the empty-seat state, showing the
 * placeholder avatar with the player info hidden. It also picks a background and an avatar frame
 * by the row's index. BindData replaces the placeholder with the player's avatar, name, score,
 * chip change and rank icon and activates the row. ShowEmptySeat brings back the placeholder. All
 * sprites come from an ObjectCache component on the row's own GameObject.
 */
using System.Collections.Generic;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;
using Transform = UnityEngine.Transform;
using Avatar = Modules_Lobby.Avatar;

namespace Modules_Dummy
{
    public class DummyResultBriefItem
    {
        public Transform transform { get => _itemTransform; set => _itemTransform = value; }
        public GameObject gameObject => transform.gameObject;

        private Image _briefItemImage;
        private GameObject _nullSeatAvatar;
        private Transform _playerInfoNode;
        private Avatar _userAvatar;
        private GameObject _drawWordIcon;
        private Text _userNameLabel;
        private Text _scoreLabel;
        private Text _winChipsLabel;
        private Text _loseChipsLabel;
        private Image _rankIcon;
        private Image _avatarBg;
        /// <summary>
        /// Only the rank icon is read from this atlas. The background sprites are loaded with
        /// GetSprite, without an atlas name.
        /// </summary>
        private string _AtlasName = "HotFix_Dummy_Result_Award_Punish_Pack";
        /// <summary>
        /// Keyed by ranks 1 to 4. BindData with any other rank throws KeyNotFoundException at the
        /// rank icon.
        /// </summary>
        private Dictionary<int, string> _rankSpriteConfig = new Dictionary<int, string>()
        {
            { 1, "dummy_result_rank_1" },
            { 2, "dummy_result_rank_2" },
            { 3, "dummy_result_rank_3" },
            { 4, "dummy_result_rank_4" },
        };
        /// <summary>
        /// Keyed by row indexes 0 to 2. For any other index the constructor leaves the prefab's own
        /// background sprites.
        /// </summary>
        private Dictionary<int, string> _bgSpriteConfig = new Dictionary<int, string>()
        {
            { 0, "dummy_result_2" },
            { 1, "dummy_result_3" },
            { 2, "dummy_result_4" },
        };
        private Dictionary<int, string> _bgAvatarSpriteConfig = new Dictionary<int, string>()
        {
            { 0, "dummy_result_avatar_bg2" },
            { 1, "dummy_result_avatar_bg3" },
            { 2, "dummy_result_avatar_bg4" },
        };

        private DummyResultItemData _infoData;
        private DummyWorld.ObjectCache _assetCache;
        private int _seatId;
        private Transform _itemTransform;

        /// <summary>
        /// index selects the background variant, and rows outside 0 to 2 keep the prefab's default
        /// sprites. Every child name must exist under the given transform, or Find returns null and
        /// the next call throws.
        /// </summary>
        public DummyResultBriefItem(Transform t, int index)
        {
            _itemTransform = t;
            _briefItemImage = transform.GetComponent<Image>();
            _nullSeatAvatar = transform.Find("null_avatar_icon").gameObject;
            _playerInfoNode = transform.Find("player_info_node");
            _avatarBg = _playerInfoNode.Find("avatar_bg").GetComponent<Image>();
            _userAvatar = new Avatar(_playerInfoNode.Find("Avatar"));
            _drawWordIcon = _playerInfoNode.Find("draw_word_icon").gameObject;
            _userNameLabel = _playerInfoNode.Find("name_label").GetComponent<Text>();
            _scoreLabel = _playerInfoNode.Find("score_label").GetComponent<Text>();
            _winChipsLabel = _playerInfoNode.Find("win_chips_label").GetComponent<Text>();
            _loseChipsLabel = _playerInfoNode.Find("lose_chips_label").GetComponent<Text>();
            _rankIcon = _playerInfoNode.Find("rank_icon").GetComponent<Image>();
            _assetCache = transform.GetComponent<DummyWorld.ObjectCache>();
            _nullSeatAvatar.SetActive(true);
            _playerInfoNode.gameObject.SetActive(false);
            // Only this dictionary is checked, so the avatar frame lookup relies on
            // _bgAvatarSpriteConfig having the same keys.
            if (_bgSpriteConfig.ContainsKey(index))
            {
                _briefItemImage.sprite = _assetCache.GetSprite(_bgSpriteConfig[index]);
                _avatarBg.sprite = _assetCache.GetSprite(_bgAvatarSpriteConfig[index]);
            }
        }

        /// <summary>
        /// Shows the empty seat, as a new item does, until BindData fills the slot again.
        /// </summary>
        public void ShowEmptySeat()
        {
            _nullSeatAvatar.SetActive(true);
            _playerInfoNode.gameObject.SetActive(false);
        }

        public void BindData(DummyResultItemData agr, int rank)
        {
            _infoData = agr;
            _nullSeatAvatar.SetActive(false);
            _seatId = agr.seatId;
            _userAvatar.BindData(agr.pic, agr.gender, true, (int)agr.vipLevel);
            // Falls back to the uid when the user name is null or empty.
            _userNameLabel.SetTextWithEllipsis(!string.IsNullOrEmpty(agr.userName) ? agr.userName : agr.uid.ToString());
            // Only positive scores get an explicit plus: 12 becomes "+12", 0 becomes "0", and -5
            // keeps its own minus as "-5".
            _scoreLabel.text = agr.score > 0 ? "+" + agr.score : agr.score.ToString();
            // The icon shows when the hand card count is zero or below.
            _drawWordIcon.SetActive(agr.handCardCount <= 0);

            // Zero counts as a win. Only the label that will be visible is written, and the other
            // keeps its earlier text while hidden.
            if (agr.deltaChips >= 0)
                _winChipsLabel.text = DummyWorld.Utils.FormatBigInt(agr.deltaChips);
            else
                _loseChipsLabel.text = DummyWorld.Utils.FormatBigInt(agr.deltaChips);

            _winChipsLabel.gameObject.SetActive(agr.deltaChips >= 0);
            _loseChipsLabel.gameObject.SetActive(agr.deltaChips < 0);

            // A rank outside 1 to 4 throws here, after the placeholder was hidden but before the
            // info node is shown, which leaves the row with neither.
            _rankIcon.sprite = _assetCache.GetAltasSprite(_AtlasName, _rankSpriteConfig[rank]);
            // Resizes the icon to the native pixel size of the sprite just assigned.
            _rankIcon.SetNativeSize();
            _playerInfoNode.gameObject.SetActive(true);
            // The row's own GameObject is activated too, so a row hidden elsewhere becomes visible
            // again.
            this.gameObject.SetActive(true);
        }
    }
}
