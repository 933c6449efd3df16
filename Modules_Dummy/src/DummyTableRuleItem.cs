/*
 * Defines the data and the view wrapper for one collapsible rule entry in a LoopListView2. The
 * wrapper caches its child widgets, fills title and content from DummyTableRuleItemData, and
 * measures the content height with a hidden temp label. Clicking the title flips the expanded flag
 * and runs a coroutine on UIDummy that grows or shrinks the content background and the item in
 * fixed steps. After each step it tells the parent list, so neighbouring items reflow. Starting a
 * new animation stops the previous one, so only one runs at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using Modules_Lobby;
using System.Collections;
using SuperScrollView;

namespace Modules_Dummy
{
    // 斗米规则item-data
    public class DummyTableRuleItemData
    {
        public string title;
        public string content;
    }

    // 斗米规则item
    public class DummyTableRuleItem
    {
        Button _titleBtn;
        Text _titleLabel;
        Image _titleArrowIcon;
        RectTransform _contentBg;
        Text _contentLabel;
        Text _tempLabel;

        DummyWorld.ObjectCache _assetCache;

        RectTransform _itemRect;        // 当前item
        /// <summary>
        /// Added to the background height to get the whole item's height when the animation
        /// settles.
        /// </summary>
        float _ruleItemExtraHeight = 50f;  // 当前item的额外距离
        float _contentBgExpandHeight;   // content展开时高度
        /// <summary>
        /// The background's height when collapsed, and the padding added to the measured text
        /// height when expanded.
        /// </summary>
        float _contentBgExtraHeight = 40f;   // content内容额外的高度
        /// <summary>
        /// Pixels added or removed per step; a step runs about every 0.016 s.
        /// </summary>
        float _contentMoveSpeed = 15f;      // content移动每次的距离
        bool _isExpand;                     // 是否是展开状态
        LoopListViewItem2 _loopListViewItem2Script;

        Coroutine _selectAnimHandle;    // 展示动画句柄


        Transform _itemTransform;

        public Transform transform
        {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public DummyTableRuleItem(Transform t)
        {
            _itemTransform = t;

            _titleBtn = transform.Find("rule_title_btn").GetComponent<Button>();
            _titleLabel = _titleBtn.transform.Find("title_lable").GetComponent<Text>();
            _titleArrowIcon = _titleBtn.transform.Find("arrow_icon").GetComponent<Image>();
            _contentBg = transform.Find("rule_content_bg").GetComponent<RectTransform>();
            _contentLabel = _contentBg.Find("content_label").GetComponent<Text>();
            _tempLabel = transform.Find("temp_label").GetComponent<Text>();
            _itemRect = transform.GetComponent<RectTransform>();
            _loopListViewItem2Script = transform.GetComponent<LoopListViewItem2>();

            // Provides the arrow sprites by name.
            _assetCache = transform.GetComponent<DummyWorld.ObjectCache>();

            _titleBtn.onClick.AddListener(OnTitleClick);
        }

        private void OnTitleClick()
        {
            // The icon is chosen from the old state: collapsing shows the down arrow, expanding
            // shows the up arrow.
            var iconName = _isExpand ? "dummy_table_rule_arrow_down" : "dummy_table_rule_arrow_up";
            _isExpand = !_isExpand;
            // Stops any running animation so two coroutines never resize the item in opposite
            // directions; the new one starts from the current height.
            StopRuleSelectAnim();
            _selectAnimHandle = UIDummy.StartCoroutine(PlayRuleSelectStatusAnim());
            _titleArrowIcon.sprite = _assetCache.GetSprite(iconName);
        }

        public void UpdateSetDataToItem(object data, int index)
        {
            var itemData = data as DummyTableRuleItemData;
            _titleLabel.text = itemData.title;
            _contentLabel.text = itemData.content;
            _tempLabel.text = itemData.content;
            // The hidden label's preferredHeight for the same text gives the expanded content
            // height without resizing the visible label.
            _contentBgExpandHeight = _tempLabel.preferredHeight;
        }

        /// <summary>
        /// 规则展示动画
        /// </summary>
        /// <returns></returns>
        IEnumerator PlayRuleSelectStatusAnim()
        {
            // For example, a measured height of 200 gives an expand target of 240 and a collapse
            // target of 40.
            var targetHeight = _isExpand ? _contentBgExpandHeight + _contentBgExtraHeight : _contentBgExtraHeight;  //bg目标高度
            // If the background is already at the target, the loop never runs.
            bool moveEnd = _contentBg.sizeDelta.y == targetHeight;     // 是否移动结束
            var speed = _isExpand ? _contentMoveSpeed : -_contentMoveSpeed;
            while (!moveEnd)
            {
                yield return new WaitForSeconds(0.016f);

                //更改bg高度
                _contentBg.sizeDelta = new Vector2(_contentBg.sizeDelta.x, _contentBg.sizeDelta.y + speed);
                //更改item高度
                _itemRect.sizeDelta = new Vector2(_itemRect.sizeDelta.x, _itemRect.sizeDelta.y + speed);
                //刷新ScrollView item
                _loopListViewItem2Script.ParentListView.OnItemSizeChanged(_loopListViewItem2Script.ItemIndex);

                //这个判断主要是防止 一次移动距离超过了目标长度, y轴坐标累加/累减会有误差
                if ((_isExpand && _contentBg.sizeDelta.y >= targetHeight) || (!_isExpand && _contentBg.sizeDelta.y <= targetHeight))
                {
                    // For example, expanding from 40 toward 240 at 15 per step reaches 250 on the
                    // 14th step, so the background is snapped to 240 and the item to 290.
                    moveEnd = true;
                    _contentBg.sizeDelta = new Vector2(_contentBg.sizeDelta.x, targetHeight);
                    _itemRect.sizeDelta = new Vector2(_itemRect.sizeDelta.x, targetHeight + _ruleItemExtraHeight);
                    _loopListViewItem2Script.ParentListView.OnItemSizeChanged(_loopListViewItem2Script.ItemIndex);
                    // Clears the handle so a later click does not try to stop a finished
                    // coroutine.
                    StopRuleSelectAnim();
                }
            }
        }

        /// <summary>
        /// 停止规则界面动画
        /// </summary>
        void StopRuleSelectAnim()
        {
            if (_selectAnimHandle != null)
            {
                UIDummy.StopCoroutine(_selectAnimHandle);
                _selectAnimHandle = null;
            }
        }
    }
}
