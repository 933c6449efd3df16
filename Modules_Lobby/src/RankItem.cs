/*
 * Binds one row of the ranking scroll list. The constructor looks up the row's child widgets once,
 * and Show restyles them for each RankItemData the list hands it, because rows are reused.
 * Top-three ranks get trophy art, white names and gradient/outline effects; other ranks show a
 * number and plain colours. Clicking the avatar opens the profile of the player last shown in the
 * row.
 */
using UnityEngine.UI;
using DummyWorld;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class RankItem 
    {
        public Transform transform;
        private Image _bg;
        private Image _itemLineBg;
        private Image _rankIcon;
        private RectTransform _winChipsTran;
        private Text _userName;
        private Text _rankNum;
        private Text _winChipsValue;
        private Text _rewardChipsValue;
        private Button _avatarBtn;
        private Avatar _userAvatar;
        private SpriteCache _spriteCache;
        private GameObject _rewardChipsNode;
        private GameObject _winChipsBg;
        private GameObject _rewardChipsBg;
        private OutlineEx _nameOutlineEx;
        private RankItemData _data;
        /// <summary>
        /// Local X positions of the win-chips block: the first is used on the wealth tab, the
        /// second on the other tabs.
        /// </summary>
        private float _wealthX = 304;
        private float _normalX = 88;
        private List<Color32> _nameColorList = new List<Color32>
        {
            new Color32(0xad,0x5a,0x1d,255),
            new Color32(0x57,0x57,0x77,255),
            new Color32(0x9a,0x3f,0x1e,255)
        };
        /// <summary>
        /// Child paths are fixed. If a child is missing, Find returns null and the GetComponent
        /// call after it throws.
        /// </summary>
        public RankItem(Transform tr)
        {
            this.transform = tr;
            _spriteCache = transform.GetComponent<SpriteCache>();
           _bg = transform.Find("bg").GetComponent<Image>();
            _rankIcon = transform.Find("rankIcon").GetComponent<Image>();
            _rankNum = transform.Find("rankNum").GetComponent<Text>();
            _winChipsTran = transform.Find("winChips").GetComponent<RectTransform>();
            _winChipsValue = _winChipsTran.Find("winChipsValue").GetComponent<Text>();
            _rewardChipsValue = transform.Find("rewardChips/rewardChipsValue").GetComponent<Text>();
            _rewardChipsNode = transform.Find("rewardChips").gameObject;
            _itemLineBg = transform.Find("userInfo/lineIcon").GetComponent<Image>();
            _userName = transform.Find("userInfo/userName").GetComponent<Text>();
            _avatarBtn = transform.Find("userInfo/avatarBtn").GetComponent<Button>();
            var AvatarTransform = transform.Find("userInfo/avatarBtn/Avatar");
            _userAvatar = new Avatar(AvatarTransform);
            _avatarBtn.onClick.AddListener(OnClickAvatar);
        }

        /// <summary>
        /// rankNo in the data is zero-based, so it is shifted by one before display. Ranks 1 to 3
        /// select sprite suffixes 1 to 3, and every later rank shares suffix 4. For example, data
        /// rankNo 7 shows as 8 with the rankList_item_4 background.
        /// </summary>
        public void Show(RankItemData itemData,RankType type) {
            _data = itemData;
            // The name is hidden while the row is restyled and is shown again after the line
            // sprite has been resized.
            _userName.gameObject.SetActive(false);
            int rankNo = _data.rankNo + 1;
            bool topThree = rankNo <= 3;
             int rankIndex = rankNo <= 3 ? rankNo : 4;
            _bg.sprite = _spriteCache.Get("rankList_item_" + rankIndex);
            _itemLineBg.sprite = _spriteCache.Get("rankList_item_line_" + rankIndex);
            if (rankNo <= 3)
            {
                _rankIcon.sprite = _spriteCache.Get("rankList_trophy" + rankIndex);
                _rankIcon.gameObject.SetActive(true);
                _rankNum.gameObject.SetActive(false);
                _userName.color = new Color32(255, 255, 255, 255);
                _winChipsValue.color = new Color32(0xd7, 0xf0, 0x39, 0xff);
            }
            else
            {
                _rankNum.text = StringUtils.ToString(rankNo);
                _userName.color = new Color32(0xde, 0xd7, 0xad, 0xff);
                _winChipsValue.color = new Color32(230, 186, 230, 255);
                _rankIcon.gameObject.SetActive(false);
                _rankNum.gameObject.SetActive(true);
            }
            // Resizes the line image to the sprite just chosen, since that sprite changes with the
            // rank style.
            _itemLineBg.SetNativeSize();
            _userName.gameObject.SetActive(true);
            // The gradient and outline effects are set on every call. A reused row that once
            // showed a top-three player therefore loses them when it shows a lower rank.
            _winChipsValue.GetComponent<UnityEngine.UI.Extensions.GradientOne>().enabled = topThree;
            _winChipsValue.GetComponent<OutlineEx>().enabled = topThree;
            _rewardChipsValue.GetComponent<UnityEngine.UI.Extensions.GradientOne>().enabled = topThree;
            _rewardChipsValue.GetComponent<OutlineEx>().enabled = topThree;

            _userName.text = _data.name;
            // Chip totals of one billion or more are formatted with a second argument of 2;
            // smaller totals use 0.
            if (_data.chips >= 1000000000L)
                _winChipsValue.text = StringUtils.ToString(NumUtils.ToBigInt(_data.chips, 2));
            else
                _winChipsValue.text = StringUtils.ToString(NumUtils.ToBigInt(_data.chips, 0));
            RewardDatas rewardDatas = _data.GetRewardDatas();

            long rewardChipsCount =  rewardDatas.GetRewardCountByType(RewardItemType.chips);
            // The reward column appears only when the count returned for chips is above zero;
            // otherwise the whole reward node is hidden.
            if (rewardChipsCount > 0)
            {
                _rewardChipsValue.text = NumUtils.ToBigInt(rewardChipsCount, 2);
                _rewardChipsNode.SetActive(true);
            }
            else
            {
                _rewardChipsNode.SetActive(false);
            }
            
            
            // The win-chips block moves between two fixed X positions by tab, matching the header
            // layout that UIRankList sets.
            _winChipsTran.LocalPositionX(type == RankType.WealthTab ? _wealthX : _normalX);
            _userAvatar.BindData(_data.pic, _data.gender,true,_data.vipLevel);
        }
        /// <summary>
        /// Uses the data from the latest Show call, so the profile opened matches what the row
        /// currently displays.
        /// </summary>
        void OnClickAvatar() {
            UIProfile.Instance.Open(_data.uid);
        }
    }

}
