/*
 * Lists the dealer's magic items and sends the chosen one to the system banker's seat. The
 * constructor binds the scroll content and the item template, then requests the dealer magic data.
 * The success callback clones the template once per entry and routes each clone's click to
 * OnMagicClick. OnMagicClick sends the use request and hides the panel once that request succeeds.
 */
using DummyWorld;
using Modules_Lobby;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Modules_Lobby.ProfileInfo;

namespace Modules_Pokdeng
{
    /// <summary>
    /// 庄家魔法道具选择界面
    /// </summary>
    public class PokdengDealerMagicPanel
    {
        public bool IsShow { get { return gameObject.activeSelf; } }
        private Transform transform;
        private GameObject gameObject;
        private Transform _magicContent;
        private Transform _magicItemPrefab;
        private List<ProfileMagicData> _magicEmoji;
        public PokdengDealerMagicPanel(Transform t)
        {
            transform = t;
            gameObject = transform.gameObject;
            BindUI();
            GetDealerMagicData(GameProtocol.POKDENG, OnRepuestProfileDataSucceCallback, null, false);
        }
        private void BindUI()
        {
            _magicContent = transform.Find("MagicList/Viewport/Content");
            _magicItemPrefab = transform.Find("MagicItem");
        }
        /// <summary>
        /// Runs on a successful data response. Existing children of the content are not cleared, so
        /// each call appends a full new set of items. When the template is missing, no items are
        /// built.
        /// </summary>
        private void OnRepuestProfileDataSucceCallback(RoomProfileData data, bool isCache)
        {
            _magicEmoji = data.magicEmoji;
            foreach (var item in _magicEmoji)
            {
                if (_magicItemPrefab != null)
                {
                    Transform transform = GameObject.Instantiate(_magicItemPrefab);
                    // A clone copies the template's active state, so it is switched on here.
                    transform.gameObject.SetActive(true);
                    MagicItem magicItem = new MagicItem(transform);
                    magicItem.transform.SetParent(_magicContent, false);
                    magicItem.Init();
                    magicItem.BindData(item, OnMagicClick);
                }
            }
        }
        private void OnMagicClick(int magicId)
        {
            // Without a seat object for the local player there is no sender seat, so the panel
            // shows a tip and closes instead.
            if (UIPokdeng.Instance.PlayerSelf == null)
            {
                CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.cannotSendMagic", true), 2, true);
                Hide();
                return;
            }
            string targetUid = "";
            string targetSeatId = "";
            targetUid = StringUtils.ToString(PokdengConfig.SysBankerUid, "");
            targetSeatId = StringUtils.ToString(PokdengConfig.sysBankerSeatId, "");
            // The sender is the local player's seat and the target is the system banker. The panel
            // hides only when the success callback runs.
            RequestUseMagic(GameProtocol.POKDENG, UIPokdeng.Instance.PlayerSelf.SeatId, targetUid, targetSeatId, magicId, () =>
            {
                Hide();
            }, null);
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
