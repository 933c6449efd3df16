/*
 * Fills one period's record entry with its period label and one row per winner, reusing rows
 * across calls. The constructor finds the label, the empty marker and a row template, and hides
 * the template. Show clones the template only when it needs more rows than it already has, hides
 * any extra rows, then forces a layout rebuild. Each row binds a winner's avatar and name, and
 * opens that winner's profile when the avatar is clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
public class LuckChargeRecordBriefItem
{
    public Transform transform;
    Text _periodsLb;
    GameObject _emptyNode;

    Transform _userItemPrefab;        
    /// <summary>
    /// Rows are created by Show and kept; the list only grows, and rows not needed are hidden
    /// instead of removed.
    /// </summary>
    List<BriefUserItem> _userItems = new List<BriefUserItem>();
    public LuckChargeRecordBriefItem(Transform tr)
    {
        transform = tr;
        _periodsLb = transform.Find("periods").GetComponent<Text>();
        _emptyNode = transform.Find("empty").gameObject;
        _userItemPrefab = transform.Find("UserItem");
        // The template stays inactive so it never appears as a row itself; clones are switched on
        // by BriefUserItem.Show.
        _userItemPrefab.gameObject.SetActive(false);
    }
    
    public void Show(LuckyChargeRecordData data)
    {
        _periodsLb.text = Language.GetText("LuckyCharge.luckyPeriods", data.periods);
        // A null item list counts as no winners, so no rows show and the empty marker turns on.
        List<LuckyChargeWinData> winDatas = data.item == null ? new List<LuckyChargeWinData>() : data.item;
        for (int i = 0; i < winDatas.Count; i++)
        {
            BriefUserItem userItem = null;
            // Existing rows are reused first. For example, with 5 pooled rows and 2 winners, rows
            // 0 and 1 are refilled and rows 2 to 4 are hidden by the loop below.
            if(i < _userItems.Count)
            {
                userItem = _userItems[i];
            }
            else
            {
                Transform trs = GameObject.Instantiate(_userItemPrefab);
                // Passing false keeps the clone's local layout values instead of preserving its
                // world position under the new parent.
                trs.SetParent(transform, false);
                userItem = new BriefUserItem(trs);
                _userItems.Add(userItem);
            }
            userItem.Show(winDatas[i]);
        }
        for (int i = winDatas.Count; i < _userItems.Count; i++)
        {
            _userItems[i].Hide();
        }
        _emptyNode.SetActive(winDatas.Count == 0);
        // Rebuilding now makes the entry's size match the new row count in this frame, instead of
        // waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());

    }

    private class BriefUserItem{
        public Transform transform;
        Avatar _avatar;
        Text _name;

        Button _avatarBtn;

        /// <summary>
        /// Holds the last shown winner; the avatar click reads its uid.
        /// </summary>
        LuckyChargeWinData _data;
        
        public BriefUserItem(Transform tr){
            transform = tr;
            _avatar = new Avatar(transform.Find("Avatar"));
            _avatarBtn = transform.Find("Avatar").GetComponent<Button>();
            _name = transform.Find("userName").GetComponent<Text>();
            _avatarBtn.onClick.AddListener(OnClickAvatarBtn);
        }

        public void Show(LuckyChargeWinData data)
        {
            _data = data;
            _avatar.BindData(_data.pic, _data.gender, true, _data.vipLevel);
            CustomExtensions.SetTextWithEllipsis(_name, _data.name);
            transform.gameObject.SetActive(true);
        }

        public void Hide(){
            transform.gameObject.SetActive(false);
        }

        void OnClickAvatarBtn()
        {
            UISingletonWindow<UIProfile>.Instance.Open(_data.uid);
        }
    }

}
}
