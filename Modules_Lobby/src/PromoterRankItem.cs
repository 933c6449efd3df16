/*
 * Binds one row of the promoter ranking list. The constructor looks up the row's children by path,
 * takes the ObjectCache on the row root as its sprite source, and wires the avatar click. BindData
 * shows a rank sprite or a numeric rank, the avatar, the name and the invite count, and rebuilds
 * the reward row or shows a no-reward note. The avatar click opens the profile for the bound uid.
 */
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterRankItem
    {
        private Transform _itemTransform;
        private Text _nameLabel;
        private Text _inviteCountLabel;
        private Text _chipsLabel;
        private Text _focaLabel;
        private Text _rankLabel;
        private Avatar _avatar;
     
        private GameObject _notRewardNode; //无奖励

        private GameObject _rewardItemPrefab;
        private GameObject _selfLightNode; //自己（背景区分）

        private Transform _rewardNode;
        private List<GameObject> _bgList = new List<GameObject>();

        private Button _avatarBtn;
        private Image _rank_spr;
        /// <summary>
        /// ObjectCache on the row root; rank sprites are fetched from it by name.
        /// </summary>
        private ObjectCache _rankSprCache;

        private PromoterRankItemData _data;
        public Transform transform
        {
            get
            {
                return _itemTransform;
            }
            set { _itemTransform = value; }
        }

        public GameObject gameObject => transform.gameObject;


        public PromoterRankItem(Transform tr)
        {
            _itemTransform = tr;
            _rankSprCache = transform.GetComponent<ObjectCache>();
            _avatarBtn = transform.Find("avatar_btn").GetComponent<Button>();
            _avatar = new Avatar(transform.Find("Avatar"));
            _nameLabel = transform.Find("name_label").GetComponent<Text>();
            _inviteCountLabel = transform.Find("invite_count_label").GetComponent<Text>();
            _rankLabel = transform.Find("rank_label").GetComponent<Text>();
            _rank_spr = transform.Find("rank_spr").GetComponent<Image>();

            _rewardNode = transform.Find("reward_node");
            _notRewardNode = transform.Find("not_reward_label").gameObject;

            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;

            _avatarBtn.onClick.RemoveAllListeners();
            _avatarBtn.onClick.AddListener(OnAvatarClick);

        }

        public void BindData(PromoterRankItemData agr)
        {
            _data = agr;

            // Ranks below 4 show a sprite whose name ends in the rank number, and larger ranks
            // show only the number label. For example, num 2 loads "promoter_center_ranking2" and
            // hides the label, while num 4 hides the sprite and shows "4".
            if (agr.num < 4)
            {
                _rank_spr.gameObject.SetActive(true);
                _rank_spr.sprite = _rankSprCache.GetSprite("promoter_center_ranking" + agr.num);
            }
            else {
                _rank_spr.gameObject.SetActive(false);
            }

            _avatar.BindData(agr.avatar, agr.gender, true, agr.vipLevel);
            _nameLabel.SetTextWithEllipsis(agr.name);

            _rankLabel.text = StringUtils.ToString(agr.num, "");
            _rankLabel.gameObject.SetActive(agr.num >= 4);

            _inviteCountLabel.text = StringUtils.ToString(agr.inviteeCount, "");

            var rewardDatas = agr.GetRewardDatas();

            // The note is shown when the reward data is null or its list is empty.
            _notRewardNode.SetActive(rewardDatas == null || rewardDatas.rewardList.Count <= 0);

            // Old reward children are removed first, so a row bound again does not keep the
            // previous player's rewards.
            _rewardNode.gameObject.RemoveAllChildren();

            if (rewardDatas != null)
            {
                Singleton<PromoterCenterInfo>.Instance.CreateBindReward(rewardDatas, _rewardNode, _rewardItemPrefab, false);
            }

        }

        void OnAvatarClick()
        {
            // Guards clicks that arrive before BindData has stored any data.
            if (_data == null)
                return;

            UIProfile.Show(_data.uid);

        }

    }
}
