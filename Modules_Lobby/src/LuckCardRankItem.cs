/*
 * Fills one row of the lucky card ranking from a LuckyCardRankData: the name, the rank, the card
 * count as rich text, and an avatar that opens the player's profile when tapped. The top three
 * ranks show a medal sprite, and other ranks show a number. A rank beyond the tab's limit shows a
 * localized not-on-list text. The rank panel also uses this row type for the player's own rank
 * line.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class LuckCardRankItem
    {
        public Transform transform;

        private Text _userName;
        private Text _rankNo;
        private RichText _luckyCard;
        private Image _rankIcon;
        private Button _avatarBtn;
        private Avatar _avatar;
        private ObjectCache _objectCache;
        private LuckyCardRankData _data;


        public LuckCardRankItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }

        private void InitUI()
        {
            _userName = transform.Find("userName").GetComponent<Text>();
            _rankNo = transform.Find("rankNo").GetComponent<Text>();
            _luckyCard = transform.Find("luckyCard").GetComponent<RichText>();
            // Placeholder rich text with the card icon quad, shown until Show replaces it.
            _luckyCard.text = string.Format("<quadType=image id=0 assetId={0} assetType={1} scale=0.8/>0", "LuckyCardIcon", "globalAssets");
            _rankIcon = transform.Find("rankIcon").GetComponent<Image>();
            _avatarBtn = transform.Find("avatarBtn").GetComponent<Button>();
            _avatar = new Avatar(transform.Find("avatarBtn/Avatar"));
            _avatarBtn.onClick.AddListener(OnClickAvatarBtn);

            // Sprite cache on the row root; the medal sprites luckyCardRankIcon_1 to
            // luckyCardRankIcon_3 are fetched from it by name.
            _objectCache = transform.GetComponent<ObjectCache>();
        }

        public void Show(LuckyCardRankData data, LuckyCardRankType rankType)
        {
            transform.gameObject.SetActive(true);
            _data = data;
            _userName.SetTextWithEllipsis(_data.name);
            // rankNo is zero-based: 0 becomes rank 1 and gets a medal, while a negative rankNo
            // gives rank 0 or less, which falls to the else branch and then to the not-on-list
            // text.
            int rank = _data.rankNo + 1;
            if (rank > 0 && rank <= 3)
            {
                _rankIcon.gameObject.SetActive(true);
                _rankIcon.sprite = _objectCache.GetSprite("luckyCardRankIcon_" + rank);
                _rankNo.gameObject.SetActive(false);
            }
            else
            {
                _rankIcon.gameObject.SetActive(false);
                _rankNo.gameObject.SetActive(true);
                int maxRank = 100;//最大100名

                if (rankType == LuckyCardRankType.weekGetTab)
                {
                    maxRank = 50;//本周获得榜单最大50
                }
                else if (rankType == LuckyCardRankType.weekCostTab)
                {
                    maxRank = 50;//本周消耗榜单最大50
                }
                // Example: on a weekly tab, rank 51 exceeds 50 and shows the not-on-list text,
                // while on the today tab it stays a number up to 100.
                if (rank > 0 && rank <= maxRank)
                {
                    _rankNo.text = StringUtils.ToString(rank, "");
                }
                else
                {
                    _rankNo.text = Language.GetText("LuckyCard.notOnRankList");
                }
            }
            // Replaces the InitUI placeholder with the localized line, passing the icon asset id
            // and the count with thousands separators.
            _luckyCard.text = Language.GetText("LuckyCard.rankLuckyCard", "LuckyCardIcon", _data.foca.FormatThousands());
            _avatar.BindData(_data.pic, _data.gender, true, _data.vipLevel);
        }

        // 点击头像信息
        private void OnClickAvatarBtn()
        {
            UISingletonWindow<UIProfile>.Instance.Open(_data.uid);
        }
    }
}
