/*
 * Shows one player's expanded row on the result screen. It has the same avatar, name, score, chip
 * and rank fields as the summary row, plus a scroll area listing one instantiated item per entry
 * of dummys and one per award or punishment. BindData fills the fields, clears earlier list
 * children, makes the scroll content transparent through a CanvasGroup and builds new children
 * from the prefabs given to the constructor. It then starts a coroutine on UIDummy that waits,
 * widens the content to the wider list, positions both lists and restores the alpha. The
 * constructor and ShowEmptySeat leave the row in the empty-seat state.
 */
using System.Collections;
using System.Collections.Generic;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DummyWorld;
using Transform = UnityEngine.Transform;
using Avatar = Modules_Lobby.Avatar;

namespace Modules_Dummy
{
    public class DummyResultDetailedItem
    {
        public Transform transform { get => _itemTransform; set => _itemTransform = value; }
        public GameObject gameObject => transform.gameObject;

        private GameObject _dummyPrefab;
        private GameObject _awardPunsihPackPrefab;
        private GameObject _pokerPrefab;
        private Image _detailedItemImage;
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
        private Transform _scrollView;
        private Transform _scrollContent;
        private Transform _dummyListNode;
        private Transform _awaradPunsihListNode;
        /// <summary>
        /// Only the rank icon is read from this atlas. The backgrounds use GetSprite without an
        /// atlas name.
        /// </summary>
        private string _AtlasName = "HotFix_Dummy_Result_Award_Punish_Pack";
        private float _normalRankY = 180f;
        private float _fistRankY = 176f;
        /// <summary>
        /// Keyed by ranks 1 to 4. Any other rank makes BindData throw at the rank icon.
        /// </summary>
        private Dictionary<int, string> _rankSpriteConfig = new Dictionary<int, string>()
        {
            { 1, "dummy_result_rank_1" },
            { 2, "dummy_result_rank_2" },
            { 3, "dummy_result_rank_3" },
            { 4, "dummy_result_rank_4" },
        };
        /// <summary>
        /// Keyed by row indexes 0 to 2. Other indexes keep the prefab's background sprites.
        /// </summary>
        private Dictionary<int, string> _bgSpriteConfig = new Dictionary<int, string>()
        {
            { 0, "dummy_result_more2" },
            { 1, "dummy_result_more3" },
            { 2, "dummy_result_more4" },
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
        /// <summary>
        /// Set on each BindData and passed to every DummyResultDummyItem, which then uses a wider
        /// card area.
        /// </summary>
        private bool _isMainView;
        private Transform _itemTransform;

        /// <summary>
        /// The three prefabs are templates, cloned once per list entry in CreateDummyItem and
        /// CreateAwardPackItem. index selects the background variant as in the summary row.
        /// </summary>
        public DummyResultDetailedItem(Transform t, GameObject dummyPrefab, GameObject awardPunsihPackPrefab, GameObject pokerPrefab, int index)
        {
            _itemTransform = t;
            _dummyPrefab = dummyPrefab;
            _awardPunsihPackPrefab = awardPunsihPackPrefab;
            _pokerPrefab = pokerPrefab;
            _detailedItemImage = transform.GetComponent<Image>();
            _nullSeatAvatar = transform.Find("null_avatar_icon").gameObject;
            // The child path here is "palyer_info_node" and must match the prefab hierarchy
            // exactly, or Find returns null and the next line throws.
            _playerInfoNode = transform.Find("palyer_info_node");
            _avatarBg = _playerInfoNode.Find("avatar_bg").GetComponent<Image>();
            _userAvatar = new Avatar(_playerInfoNode.Find("Avatar"));
            _drawWordIcon = _playerInfoNode.Find("draw_word_icon").gameObject;
            _userNameLabel = _playerInfoNode.Find("name_label").GetComponent<Text>();
            _scoreLabel = _playerInfoNode.Find("score_label").GetComponent<Text>();
            _winChipsLabel = _playerInfoNode.Find("win_chips_label").GetComponent<Text>();
            _loseChipsLabel = _playerInfoNode.Find("lose_chips_label").GetComponent<Text>();
            _rankIcon = _playerInfoNode.Find("rank_icon").GetComponent<Image>();
            _scrollView = _playerInfoNode.Find("Scroll View");
            // The content, and both list nodes below it, are what the coroutine later resizes and
            // repositions.
            _scrollContent = _scrollView.Find("Viewport/Content");
            _dummyListNode = _scrollContent.Find("DummyList");
            _awaradPunsihListNode = _scrollContent.Find("AwardPackList");
            _assetCache = transform.GetComponent<DummyWorld.ObjectCache>();
            _nullSeatAvatar.SetActive(true);
            _playerInfoNode.gameObject.SetActive(false);
            // Only this dictionary is checked, so the avatar frame lookup relies on
            // _bgAvatarSpriteConfig sharing its keys.
            if (_bgSpriteConfig.ContainsKey(index))
            {
                _detailedItemImage.sprite = _assetCache.GetSprite(_bgSpriteConfig[index]);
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

        /// <summary>
        /// _infoData and _isMainView are stored first because CreateDummyItem and
        /// CreateAwardPackItem read them rather than taking parameters.
        /// </summary>
        public void BindData(DummyResultItemData agr, int rank, bool isMainView = false)
        {
            _infoData = agr;
            _nullSeatAvatar.SetActive(false);
            _seatId = agr.seatId;
            _isMainView = isMainView;
            _userAvatar.BindData(agr.pic, agr.gender, true, (int)agr.vipLevel);
            _userNameLabel.SetTextWithEllipsis(!string.IsNullOrEmpty(agr.userName) ? agr.userName : agr.uid.ToString());
            // Only positive scores get a plus: 12 becomes "+12", 0 becomes "0", and -5 becomes
            // "-5".
            _scoreLabel.text = agr.score > 0 ? "+" + agr.score : agr.score.ToString();
            _drawWordIcon.SetActive(agr.handCardCount <= 0);

            // Zero counts as a win. Only the label that will be shown is written, and the hidden
            // one keeps its old text.
            if (agr.deltaChips >= 0)
                _winChipsLabel.text = DummyWorld.Utils.FormatBigInt(agr.deltaChips);
            else
                _loseChipsLabel.text = DummyWorld.Utils.FormatBigInt(agr.deltaChips);

            _winChipsLabel.gameObject.SetActive(agr.deltaChips >= 0);
            _loseChipsLabel.gameObject.SetActive(agr.deltaChips < 0);
            // Removes the children of an earlier bind first. Without this, each BindData would
            // append another full set of list items.
            ClearScrollCantentChild();
            // Hides the content until the layout has settled. The CanvasGroup is added once and
            // reused on later binds, so UpdateListNodePosition reads the same one.
            var canvasGroup = _scrollContent.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
                canvasGroup = _scrollContent.gameObject.AddComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            // Dummy items go to DummyList and award and punish items go to AwardPackList, so the
            // two lists are sized independently.
            CreateDummyItem();
            CreateAwardPackItem();
            // A rank outside 1 to 4 throws here, after the list children were built but before the
            // row is shown or the coroutine starts, so the content stays at alpha 0.
            _rankIcon.sprite = _assetCache.GetAltasSprite(_AtlasName, _rankSpriteConfig[rank]);

            _playerInfoNode.gameObject.SetActive(true);
            this.gameObject.SetActive(true);
            // StartCoroutine is called through UIDummy. The content stays transparent until the
            // coroutine sets alpha back to 1 about 0.3 seconds later.
            UIDummy.StartCoroutine(UpdateListNodePosition());
        }

        private void CreateDummyItem()
        {
            // One child of DummyList is created for each entry of dummys, in list order.
            foreach (var item in _infoData.dummys)
            {
                var dummyitem = GameObject.Instantiate(_dummyPrefab);
                dummyitem.SetActive(true);
                var dummy = new DummyResultDummyItem(dummyitem.transform, _pokerPrefab);
                dummy.transform.SetParent(_dummyListNode, false);
                // The player's seat and hand card id go to each dummy item, which uses the seat to
                // decide which cards to cover.
                dummy.BindData(item, _seatId, _infoData.handCardId, _isMainView);
            }
        }

        private void CreateAwardPackItem()
        {
            // Awards and punishments share one prefab and one list node. Awards are added first,
            // so every award precedes every punishment. Each data object sets only awardId or
            // punishId, and only the matching score.
            foreach (var item in _infoData.awardIdList)
            {
                var packageitem = GameObject.Instantiate(_awardPunsihPackPrefab);
                packageitem.SetActive(true);
                var packagedata = new DummyResultAwardPunishPackItem(packageitem.transform);
                packagedata.transform.SetParent(_awaradPunsihListNode, false);
                packagedata.BindData(new DummyResultAwardPackData() { awardId = item.awardId, score = item.awardScore });
            }
            foreach (var item in _infoData.punishIdList)
            {
                var packageitem = GameObject.Instantiate(_awardPunsihPackPrefab);
                packageitem.SetActive(true);
                var packagedata = new DummyResultAwardPunishPackItem(packageitem.transform);
                packagedata.transform.SetParent(_awaradPunsihListNode, false);
                packagedata.BindData(new DummyResultAwardPackData() { punishId = item.punishId, score = item.punishScore });
            }
        }

        private void ClearScrollCantentChild()
        {
            // Both lists are emptied together, keeping them in step with the single rebuild in
            // BindData.
            _awaradPunsihListNode.gameObject.RemoveAllChildren();
            _dummyListNode.gameObject.RemoveAllChildren();
        }

        private IEnumerator UpdateListNodePosition()
        {
            // The list sizes are read only after 0.2 seconds, so they reflect the children just
            // added by BindData.
            yield return new WaitForSeconds(0.2f);
            // Takes the larger of the two list widths. For widths 300 and 220 it takes 300, and
            // the content's width becomes 300 while its height is kept.
            var maxWidth = _dummyListNode.GetComponent<RectTransform>().sizeDelta.x > _awaradPunsihListNode.GetComponent<RectTransform>().sizeDelta.x
            ? _dummyListNode.GetComponent<RectTransform>().sizeDelta.x : _awaradPunsihListNode.GetComponent<RectTransform>().sizeDelta.x;
            DummyWorld.Utils.SetRectTransformSize(_scrollContent.GetComponent<RectTransform>(), new Vector2(maxWidth, _scrollContent.GetComponent<RectTransform>().sizeDelta.y));
            // Each list is moved to half its own width on x. A list 300 wide goes to x = 150, and
            // y is unchanged.
            _dummyListNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(_dummyListNode.GetComponent<RectTransform>().sizeDelta.x * 0.5f, _dummyListNode.GetComponent<RectTransform>().anchoredPosition.y);
            _awaradPunsihListNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(_awaradPunsihListNode.GetComponent<RectTransform>().sizeDelta.x * 0.5f, _awaradPunsihListNode.GetComponent<RectTransform>().anchoredPosition.y);
            // A further 0.1 seconds passes before the content becomes visible, so the lists appear
            // only at their new positions.
            yield return new WaitForSeconds(0.1f);
            // This is the CanvasGroup that BindData found or added, so it exists whenever this
            // runs.
            _scrollContent.gameObject.GetComponent<CanvasGroup>().alpha = 1;
        }
    }
}
