/*
 * Shows one entry of the previous week's honor board: name, UID, avatar, and a rich text line
 * whose localized key depends on the entry's zero-based rank. Hide is used for slots that get no
 * data. Tapping the avatar opens that player's profile.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class LuckyCardHonorItem
    {
        public Transform transform;

        private Text _userName;
        private Text _uid;
        private RichText _rankNo;
        private Button _avatarBtn;
        private Avatar _avatar;
        private LuckyCardRankData _data;


        public LuckyCardHonorItem(Transform tr)
        {
            transform = tr;
            InitUI();
        }

        private void InitUI()
        {
            _userName = transform.Find("userName").GetComponent<Text>();
            _uid = transform.Find("uid").GetComponent<Text>();
            _rankNo = transform.Find("rankNo").GetComponent<RichText>();
            // Placeholder text with the card icon quad, replaced on every Show.
            _rankNo.text = string.Format("0st:<quadType=image id=0 assetId={0} assetType={1} scale=0.5/>0", "LuckyCardIcon", "globalAssets");
			_avatarBtn = transform.Find("avatarBtn").GetComponent<Button>();
            _avatar = new Avatar(transform.Find("avatarBtn/Avatar"));
            _avatarBtn.onClick.AddListener(OnClickAvatarBtn);
		}

        public void Show(LuckyCardRankData data)
        {
            transform.gameObject.SetActive(true);
            _data = data;
            _userName.SetTextWithEllipsis(_data.name);
            _uid.text = "UID:" + _data.uid;
            // The key suffix is the raw zero-based rankNo (honorLuckyCard_0 for first place),
            // while the one-based rank is passed as a format argument together with the big-number
            // formatted count.
            _rankNo.text = Language.GetText("LuckyCard.honorLuckyCard_" + _data.rankNo, "LuckyCardIcon", _data.rankNo + 1, _data.foca.FormatBigInt());
            _avatar.BindData(_data.pic, _data.gender, true, _data.vipLevel);
        }

        public void Hide()
        {
            transform.gameObject.SetActive(false);
        }

        // 点击头像信息
        private void OnClickAvatarBtn()
        {
            UISingletonWindow<UIProfile>.Instance.Open(_data.uid);
        }
    }
}
