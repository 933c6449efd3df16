/*
 * Wraps one row of the daily earnings list. It shows a day's date with its chips and foca totals,
 * and pressing its info button raises a lobby event that carries that day's data.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class PromoterEverydayEarningItem
    {
        private Transform _itemTransform;
        private Text _timeLabel;
        private Text _chipsLabel;
        private Text _focaLabel;
        private Button _infoBtn;
        private PromoterEverydayEarningItemData _itemData;

        private GameObject _focaNode;
       
        public Transform transform
        {
            set { _itemTransform = value; }
            get { return _itemTransform; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public PromoterEverydayEarningItem(Transform tr)
        {
            _itemTransform = tr;
            _timeLabel = transform.Find("conter_node/time_node/time_label").GetComponent<Text>();
            _chipsLabel = transform.Find("conter_node/chips_node/chips_label").GetComponent<Text>();
            _focaLabel = transform.Find("conter_node/foca_node/foca_label").GetComponent<Text>();
            _infoBtn = transform.Find("conter_node/info_node/info_btn").GetComponent<Button>();
            _focaNode = transform.Find("conter_node/foca_node").gameObject;

            // Listeners are cleared first, so one press gives one OnInfoClick even when a new
            // wrapper is built over the same row object.
            _infoBtn.onClick.RemoveAllListeners();
            _infoBtn.onClick.AddListener(OnInfoClick);

            // The foca column appears only when the lobby's lucky-card flag is on. The flag is
            // read once, at construction.
            _focaNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
        }

        public void BindData(PromoterEverydayEarningItemData agr)
        {
            _itemData = agr;
             _timeLabel.text  =agr.date;

             // With no reward data only the date changes, and the chips and foca labels keep their
             // earlier text.
             if (agr.GetRewardDatas() == null) return;

            long chips=agr.GetRewardDatas().GetRewardCountByType(RewardItemType.chips);
            long foca= agr.GetRewardDatas().GetRewardCountByType(RewardItemType.foca);

             // The cutoff is 10000: 9999 is formatted by FormatThousands, while 10000 and above go
             // through FormatBigInt.
             _chipsLabel.text = chips<10000? StringUtils.ToString(chips.FormatThousands()): StringUtils.ToString(chips.FormatBigInt());
             _focaLabel.text =foca < 10000 ? StringUtils.ToString(foca.FormatThousands()) : StringUtils.ToString(foca.FormatBigInt());
        }

        private void OnInfoClick()
        {
            // Before BindData has run, a click does nothing.
            if(_itemData==null)return;
            CDebug.Log("[PromoterEverydayEarningItem OnInfoClick]");
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtCheckEarningInfo", _itemData);
        }
    }
}
