/*
 * Binds one ranking-row prefab to a RankActivityItemData. The constructor looks up the child
 * components by path once and wires the avatar button. Show then restyles the whole row on every
 * call, so one instance can be reused for different data. Ranks 1 to 3 get their own background, a
 * looping Spine animation, white text with coloured outlines and a gradient score. Any other rank,
 * including 0 or below (shown as "1000+"), gets a plain number label whose colours depend on
 * whether the row is the player's own.
 */
using System.Collections.Generic;
using DummyWorld;
using DummyWorld.Games;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Modules_Lobby
{
    public class RankActivityItem
    {
        public Transform transform;
        private Image _bg;
        private SkeletonGraphic _rankIcon;
        private Text _userName;
        private Text _rankNum;
        private Text _scoreValue;
        private Button _avatarBtn;
        private Avatar _userAvatar;
        private SpriteCache _spriteCache;
        /// <summary>
        /// These outline colours are indexed by rank minus 1 for the top three, so rank 2 uses the
        /// second entry. _scoreColorList is indexed the same way.
        /// </summary>
        private List<Color32> _nameColorList = new List<Color32>()
        {
            new Color32(211, 87, 30, 255),
            new Color32(58, 166, 153, 255),
            new Color32(173, 29, 85, 255)
        };
        private List<Color32> _scoreColorList = new List<Color32>()
        {
            new Color32(164,86,5, 255),
            new Color32(32,130,129, 255),
            new Color32(170,21,87, 255)
        };
        private OutlineEx _nameOutlineEx;
        private OutlineEx _scoreOutlineEx;
        private OutlineEx _rankNumOutlineEx;
        private RankActivityItemData _data;
        public RankActivityItem(Transform tr)
        {
            this.transform = tr;
            _spriteCache = transform.GetComponent<SpriteCache>();
            _bg = transform.Find("bg").GetComponent<Image>();
            _rankIcon = transform.Find("rankIcon").GetComponent<SkeletonGraphic>();
            _rankNum = transform.Find("rankNum").GetComponent<Text>();
            _rankNumOutlineEx = _rankNum.GetComponent<OutlineEx>();
            _scoreValue = transform.Find("score/scoreValue").GetComponent<Text>();
            _scoreOutlineEx = _scoreValue.GetComponent<OutlineEx>();
            _userName = transform.Find("userInfo/userName").GetComponent<Text>();
            _nameOutlineEx = _userName.GetComponent<OutlineEx>();
            _avatarBtn = transform.Find("userInfo/avatarBtn").GetComponent<Button>();
            Transform tranAvatar = transform.Find("userInfo/avatarBtn/Avatar");
            _userAvatar = new Avatar(tranAvatar);
            _avatarBtn.onClick.AddListener(OnClickAvatar);
            // The SkeletonGraphic is initialized once here so its AnimationState is ready when
            // Show sets track 0.
            _rankIcon.Initialize(false);
        }

        public void Show(RankActivityItemData itemData, bool isSelf = false)
        {
            this._data = itemData;
            // The labels are hidden while their style changes and turned back on further down in
            // Show.
            _userName.gameObject.SetActive(false);
            _scoreValue.gameObject.SetActive(false);
            _rankNum.gameObject.SetActive(false);
            // 前3名比较特殊
            int rank = this._data.rank;            
            // A rank of 0 or below counts as unranked. Rank 7 gives label "7" and background
            // "rankActivity_item_4", while rank 2 gives background "rankActivity_item_2" and
            // animation "play2".
            string rankNum = rank > 0 ? $"{rank}" : "1000+";
            int bgRank = rank > 0 && rank <= 3 ? rank : 4;
            _bg.sprite = _spriteCache.Get($"rankActivity_item_{bgRank}");
            if (rank > 0 && rank <= 3)
            {               
                _rankIcon.AnimationState.SetAnimation(0, $"play{bgRank}", true);
                _rankIcon.gameObject.SetActive(true);
                _userName.color = new Color32(255, 255, 255, 255);
                _scoreValue.color = new Color32(255, 255, 255, 255);
                _nameOutlineEx.EffectColor = _nameColorList[bgRank - 1];
                _scoreOutlineEx.EffectColor = _scoreColorList[bgRank - 1];
            }
            else
            {
                // Only ranks outside the top three show the number label; the top three are marked
                // by the animated icon instead.
                _rankNum.text = $"{rankNum}";
                _rankIcon.gameObject.SetActive(false);
                if (isSelf)
                {
                    _rankNum.color = new Color32(226, 146, 109, 255);
                    _userName.color = new Color32(222, 215, 173, 255);
                    _scoreValue.color = new Color32(222, 215, 173, 255);
                    // The own row gets an outline of width 2 on its rank number, and other rows
                    // get none.
                    _rankNumOutlineEx.OutlineWidth = 2;
                }
                else
                {
                    _rankNum.color = new Color32(146, 85, 50, 255);
                    _userName.color = new Color32(146, 85, 50, 255);
                    _scoreValue.color = new Color32(146, 85, 50, 255);
                    _rankNumOutlineEx.OutlineWidth = 0;
                }
                _rankNum.gameObject.SetActive(true);
            }
            // Outline widths and the gradient are set on every call, because a reused item may
            // have shown a top-three row before.
            _nameOutlineEx.OutlineWidth = rank > 0 && rank <= 3 ? 2 : 0;
            _userName.gameObject.SetActive(true);
            _scoreValue.GetComponent<GradientOne>().enabled = rank > 0 && rank <= 3;
            _scoreOutlineEx.OutlineWidth = rank > 0 && rank <= 3 ? 2 : 0;
            _scoreValue.gameObject.SetActive(true);
            _userName.text = this._data.name;
            _scoreValue.text = $"{this._data.integral.FormatThousands()}";
            _userAvatar.BindData(this._data.pic, this._data.gender,true, this._data.vipLevel);
            transform.gameObject.SetActive(true);
        }

        private void OnClickAvatar()
        {
            // This uses the uid of the data last passed to Show.
            UIProfile.Instance.Open(_data.uid);
        }

        public void Hide()
        {
            // Unity's overloaded null check also skips a transform whose object has been
            // destroyed.
            if (transform != null)
            {
                transform.gameObject.SetActive(false);
            }
        }

    }
}
