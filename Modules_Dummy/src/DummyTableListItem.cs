/*
 * Drives one row of the Dummy table list. The constructor stores the row's Transform, Init looks
 * up its child widgets and wires the row button, and BindData fills those widgets from a
 * DummyTableListItemData. A click checks the user's chips against the room's minimum buy-in before
 * raising EnterDummy with the room's classId. Init must run before BindData, and BindData before
 * any click, since each reads fields the earlier call sets.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using Spine.Unity;

using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyTableListItemData
    {
        public uint classId;
        public int blind;
        public int color;
        public long maxBuyin;
        public long minBuyin;
        public long online;
        public string ip;
        public ushort port;
    }

    public class DummyTableListItem
    {
        private readonly string[] _itemBgSpriteNameList = {
            "dummy_table_list_icon_1", "dummy_table_list_icon_2", "dummy_table_list_icon_3", "dummy_table_list_icon_4", "dummy_table_list_icon_1", "dummy_table_list_icon_2",
        };

        private readonly string[] _itemIconNameList = {
            "dummy_room_list_icon_1", "dummy_room_list_icon_2", "dummy_room_list_icon_3", "dummy_room_list_icon_4", "dummy_room_list_icon_1", "dummy_room_list_icon_2",
        };

        private Text _multipleLabel;

        private Text _blindLabel;

        private Text _onlineCount;

        private Image _itemBgImage;

        private Image _itemIcon;

        private SkeletonGraphic _itemAnim;

        private ObjectCache _assetCache;

        private ObjectCache _spriteCache;

        private DummyTableListItemData _itemData;

        private Transform _itemTransform;

        /// <summary>
        /// Replacing the Transform after Init leaves the cached widgets pointing at the old row.
        /// </summary>
        public Transform transform {
            get { return _itemTransform; }
            set
            {
                this._itemTransform = value;
            }
        }

        public GameObject gameObject {
            get { return this.transform.gameObject; }
        }

        public DummyTableListItem(Transform t)
        {
            _itemTransform = t;
        }

        public void Init()
        {
            _assetCache = transform.GetComponent<ObjectCache>();
            _spriteCache = transform.Find("spriteCache").GetComponent<ObjectCache>();

            _multipleLabel = transform.Find("multiple_label").GetComponent<Text>();
            _blindLabel = transform.Find("buyingNode/blind_label").GetComponent<Text>();
            _itemBgImage = transform.Find("item_bg").GetComponent<Image>();
            _itemAnim = transform.Find("table_item_anim").GetComponent<SkeletonGraphic>();
            _itemIcon = transform.Find("iocn").GetComponent<Image>();

            _onlineCount = transform.Find("online/onlineCount").GetComponent<Text>();
            this.transform.GetComponent<Button>().onClick.AddListener(OnTableItemClick);
        }
        public void BindData(object data, int index, int suggestClassId)
        {
            // Both sprite tables are indexed by classId - 1, so classIds 1 to 6 are valid, and
            // classId 5 picks the same "_1" sprites as classId 1. The background is only changed
            // when color is below 6, while the icon is set every time.
            _itemData = (DummyTableListItemData)data;
            if (_itemData.color < _itemBgSpriteNameList.Length)
            {
                _itemBgImage.sprite = _assetCache.GetSprite(_itemBgSpriteNameList[_itemData.classId - 1]);
            }
            _itemIcon.sprite = _spriteCache.GetSprite(_itemIconNameList[_itemData.classId - 1]);

            _multipleLabel.text = "X" + _itemData.blind;
            // A maxBuyin of 0 or less shows as an open upper bound: minBuyin 1000 with maxBuyin 0
            // gives the formatted 1000 followed by " - +∞".
            var maxBuyin = _itemData.maxBuyin > 0
                ? Utils.FormatBigInt(_itemData.maxBuyin)
                : "+∞";

            _blindLabel.text = string.Format("{0} - {1}", Utils.FormatBigInt(_itemData.minBuyin), maxBuyin);
            _onlineCount.text = StringUtils.ToString(_itemData.online);
            // The highlight animation shows only on the row whose classId equals suggestClassId.
            _itemAnim.gameObject.SetActive(suggestClassId == _itemData.classId);
        }
        private void OnTableItemClick()
        {
            CDebug.Log("[DummyTableListItem OnTableItemClick] ip = {0} port = {1} classId = {2}", _itemData.ip, _itemData.port, _itemData.classId);
            // A user with fewer chips than minBuyin gets the recharge tip and does not enter;
            // equal chips pass, so 1000 chips against a minBuyin of 1000 enters.
            if (Global.user.chips < _itemData.minBuyin)
            {
                BankruptInfo.ShowGoChargeTips();
                return;
            }
            HotFixAudioPlayer.Play("CommonAudios/game_entrance_btn_click.mp3");

            EventCenter.Invoke("EventNames.EnterDummy", new GameLoginData() { classId = _itemData.classId });
        }
    }
}
