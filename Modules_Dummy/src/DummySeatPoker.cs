/*
 * Manages the local player's hand of card objects under a UI panel. It creates one card object
 * from a prefab for each value and keeps them in the ordered list _pokers, where each card's index
 * is its slot. Slots run left to right from a start X, at a spacing derived from the list node's
 * width. Touch events from each card drive tap-to-select, which raises or lowers the card and
 * raises game events, and drag-to-reorder, which swaps list entries as the dragged card passes its
 * neighbours. Public methods deal, add, discard, sort and reveal cards with DOTween animations,
 * setting _isPlayAnim while some of them run so that taps are ignored. An auto-complete mode lays
 * out a separate grouped row with label images and hides the normal hand until it is cancelled or
 * reset; most lookups go by card value, so each value is expected at most once in the hand.
 */
using System.Collections.Generic;
using DG.Tweening;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using DummyWorld;

namespace Modules_Dummy
{
    /// <summary>
    /// Dummy手牌
    /// </summary>
    class DummySeatPoker
    {
        private Transform _panelTransform;
        private GameObject _pokerPrefab;
        private Transform _pokerListNode;
        private Button _sortPokerBtn;
        /// <summary>
        /// Hand in display order: the list index is the card's slot, so slot i sits at
        /// _topPokerStartX + i * _pokerSpacing. Every layout, sort and drag swap works by
        /// reordering this list.
        /// </summary>
        private List<DummyPokerData> _pokers = new List<DummyPokerData>();
        /// <summary>
        /// Starting value only; UpdatePokerStartPosAndSpacing overwrites it with the list node's
        /// width divided across the card count, capped at 60.
        /// </summary>
        private float _pokerSpacing = 59;
        /// <summary>
        /// Card width in local units, used both in the spacing formula and to size the span under
        /// an auto-complete label.
        /// </summary>
        private float _pokerWidht = 102;
        private List<Vector2> _pokerPosList = new List<Vector2>();
        /// <summary>
        /// Local Y that a discarded card rises to while it fades out.
        /// </summary>
        private float _dicCardPokerY = 60;
        /// <summary>
        /// Local Y of a raised (selected) card; unselected cards rest at 0.
        /// </summary>
        private float _selectPokerY = 32;
        private float _selectPokerAnimTime = 0.15f;
        private float _switchPokerAnimTime = 0.1f;
        private float _dealPokerAnimTime = 0.3f;
        private Vector2 _addPokerPos = new Vector2(0, 180f);
        /// <summary>
        /// Maps a card value to its sort rank and is built once by InitPokerPriority. Every card
        /// created here looks up its value in this table, so a value missing from the table makes
        /// the Dictionary indexer throw.
        /// </summary>
        private Dictionary<int, int> _dummyPokerPriority;
        /// <summary>
        /// Drag bookkeeping set on the "begin" touch: the card's position at press, the press
        /// point, and the offset from finger to card, so the card keeps its grab point while
        /// moving.
        /// </summary>
        private Vector2 _currentClickPokerPosition;
        private Vector2 _firstEvtPos;
        private Vector2 _diffPos;
        /// <summary>
        /// Becomes true once a drag passes the 35-unit threshold. It keeps later move events
        /// dragging and blocks the click, and the touch's ending event clears it.
        /// </summary>
        private bool _isMoving;
        /// <summary>
        /// Non-null only while the auto-complete layout is active; CancelAutoCompletePokerArranger
        /// treats null as nothing to undo.
        /// </summary>
        private List<DummyPokerData> _pokersAutoHuCache;
        /// <summary>
        /// Card objects created only for the auto-complete layout and never added to _pokers;
        /// cancel and reset destroy them.
        /// </summary>
        private List<DummyPokerData> _autoHuPublicPokerList = new List<DummyPokerData>();
        /// <summary>
        /// Label image objects made by CreateCardTypeWordNew and destroyed by
        /// RemoveCompleteWordAndBg.
        /// </summary>
        private List<GameObject> _autoHuWordTitle = new List<GameObject>();
        /// <summary>
        /// Set while deal, add or discard animations run; OnPokerClicked ignores taps while it is
        /// true.
        /// </summary>
        private bool _isPlayAnim = false;
        /// <summary>
        /// Chooses which game events a tap raises in OnPokerClicked.
        /// </summary>
        private DummyControlPanelStart _currentStatus;
        /// <summary>
        /// Card values kept alongside _pokers: appended on create and add, one entry removed per
        /// discarded value, cleared on reset.
        /// </summary>
        private List<int> _pokerValueList = new List<int>();
        /// <summary>
        /// Keeps AutoCompletePokerArranger from running again before a cancel or reset.
        /// </summary>
        private bool _isAutoCompleteProcessing;
        private int _headCardId;
        /// <summary>
        /// Local X of slot 0, recomputed together with _pokerSpacing; the drag bounds in
        /// OnTouchCallBack are also derived from it.
        /// </summary>
        private float _topPokerStartX;
        private RectTransform _dummySeatPokerRect;
        /// <summary>
        /// Label sprites indexed by the typeIndex passed to CreateCardTypeWordNew: 0 for the public
        /// group, 1 for the save group, 2 for the dummy groups and 3 for the hu card.
        /// </summary>
        private List<string> _autoHuLabelSpiteNames = new List<string>()
        {
            "dummy_room_create_complete",
            "dummy_room_down_complete",
            "dummy_room_save_complete",
            "dummy_room_completecard",
        };
        private ObjectCache _assetCache;
        
        /// <summary>
        /// Init runs here, so the panel must already have its PokerListNode and SortBtn children.
        /// Transform.Find returns null otherwise, and the GetComponent calls on that result throw.
        /// </summary>
        public DummySeatPoker(Transform transform, GameObject pokerPrefab)
        {
            _panelTransform = transform;
            _pokerPrefab = pokerPrefab;
            Init();
        }
        
        /// <summary>
        /// Builds the priority table first because card creation reads it. Then it caches the list
        /// node, its RectTransform for layout, the sort button and the sprite cache used for
        /// auto-complete labels.
        /// </summary>
        private void Init()
        {
            InitPokerPriority();
            _pokerListNode = _panelTransform.Find("PokerListNode");
            _dummySeatPokerRect = _pokerListNode.GetComponent<RectTransform>();
            _sortPokerBtn = _panelTransform.Find("SortBtn").GetComponent<Button>();
            _assetCache = _panelTransform.GetComponent<ObjectCache>();
            _sortPokerBtn.onClick.AddListener(OnSortCardsClick);
        }
        
        /// <summary>
        /// Appends one card object per value to _pokers in the given order, without sorting or
        /// positioning; callers lay the cards out afterwards. Spacing is computed from cards.Length
        /// alone, not counting cards already in the hand. If the prefab is missing, the value cache
        /// is still cleared but nothing is created.
        /// </summary>
        private void CreatePoker(int[] cards)
        {
            UpdatePokerStartPosAndSpacing(cards.Length);
            _pokerValueList.Clear();
            if (_pokerPrefab == null)
                return;
            for (int i = 0; i < cards.Length; i++)
            {
                GameObject go = UnityEngine.Object.Instantiate(_pokerPrefab);
                go.SetActive(true);
                DummyPoker poker = new DummyPoker(go.transform);
                poker.transform.SetParent(_pokerListNode, false);
                poker.Init();
                poker.SetPokerValue(cards[i]);
                poker.ShowFrontNode();
                poker.CheckDummySpecialCard();
                poker.BindTouchEvent(OnTouchCallBack);
                // Sibling index i matches the slot, so later cards draw over earlier ones.
                poker.transform.SetSiblingIndex(i);
                var data = new DummyPokerData()
                {
                    value = cards[i],
                    poker = poker,
                    selected = false,
                    priority = _dummyPokerPriority[cards[i]],
                };
                _pokers.Add(data);
                _pokerValueList.Add(cards[i]);
            }
        }

        /// <summary>
        /// Shows a full hand at once. The cards are appended to whatever is already in _pokers,
        /// sorted in the current mode, then snapped into place. SortCards starts move tweens, but
        /// the non-animated UpdateCardPosition that follows kills each of them and sets the final
        /// position directly, so no movement is seen. The callback reapplies the special-card check
        /// after layout.
        /// </summary>
        public void ShowAllSeatPokers(int[] cards)
        {
            if (cards.Length == 0)
                return;
            _sortPokerBtn.gameObject.SetActive(true);
            CreatePoker(cards);
            SortCards();
            UpdateCardPosition(false, 52, () =>
            {
                foreach (var item in _pokers)
                {
                    item.poker.CheckDummySpecialCard();
                }
            });
        }

        /// <summary>
        /// Handles one touch event from a card, found by its value. "begin" records the start
        /// state. "move" drags once the finger has moved more than 35 units horizontally from the
        /// press point. "click" toggles selection only if the card stayed within 35 units of its
        /// press position and no drag happened. Any other event name ends the touch by restoring
        /// draw order and snapping every card to its slot.
        /// </summary>
        private void OnTouchCallBack(PokerTouchEvent evt, int pokerValue)
        {
            int pokerIndex = GetPokerByValue(pokerValue);
            int temp = pokerIndex;
            if (pokerIndex < 0 || pokerIndex >= _pokers.Count)
                return;
            DummyPoker poker = _pokers[pokerIndex].poker;
            var pos = (Vector2)poker.transform.localPosition;
            if (evt.name == "begin")
            {
                // 记录prefab当前坐标并维护作为起始坐标
                _currentClickPokerPosition = (Vector2)poker.transform.localPosition;
                // Offset from finger to card; adding it to later touch points keeps the card under
                // the same grab point. Example: a card at (100, 0) pressed at (90, -20) gives (10,
                // 20).
                _diffPos = new Vector2(_currentClickPokerPosition.x - evt.x, _currentClickPokerPosition.y - evt.y);
                _firstEvtPos = new Vector2(evt.x, evt.y);
            }
            else if (evt.name == "move" && (Math.Abs(_firstEvtPos.x - evt.x) > 35f || _isMoving))
            {
                _isMoving = true;
                
                
                //设置该牌为最上层
                poker.transform.SetSiblingIndex(100);
                var moveXAmount = evt.x + _diffPos.x;
                var moveYAmount = evt.y + _diffPos.y;
                // Moves outside the allowed box are dropped and leave the card where it was. With
                // _topPokerStartX = -574.5 the X range is -654.5 to 594.5, and Y may not exceed
                // 100.
                if (moveXAmount < _topPokerStartX - 80f || moveXAmount > Math.Abs(_topPokerStartX) + 20f || moveYAmount > 100)
                    return;
                // Dragging below the row is clamped to the resting height 0.
                moveYAmount = moveYAmount < 0 ? 0 : moveYAmount;
                // Compares with the card's position before this event, so the direction follows
                // the latest movement rather than the whole drag.
                var isFirstInAllPoker = moveXAmount < pos.x;
                poker.transform.localPosition = new Vector2(moveXAmount, moveYAmount);
                CDebug.Log(DebugType.Dump, "[OnTouchCallBack] {0} {1} {2}", pos.y, moveYAmount,isFirstInAllPoker);
                // Reorders _pokers when the dragged card nears another slot; pokerIndex is the
                // index found at the start of this event.
                UpdateOtherCardPositionWhenMove(poker, pokerIndex, isFirstInAllPoker);
                temp = pokerIndex;
            }
            else if (evt.name == "click")
            {
                if (Math.Abs(pos.x - _currentClickPokerPosition.x) < 35f && Math.Abs(pos.y - _currentClickPokerPosition.y) < 35f && !_isMoving)
                {
                    OnPokerClicked(poker);
                    poker.transform.SetSiblingIndex(pokerIndex);
                }
            }
            else
            {
                // End of the touch: the card's draw order goes back to its slot, which may have
                // changed during the drag, and every card snaps to its slot without animation.
                poker.transform.SetSiblingIndex(pokerIndex);
                _isMoving = false;
                UpdateCardPosition();
            }
        }

        /// <summary>
        /// Finds the card whose X is closest to the dragged card, within spacing - 20 (40 at
        /// spacing 60). It then moves the dragged card one slot at a time toward it by swapping
        /// list entries, tweening each displaced card into the slot just vacated. Moving left, the
        /// search covers every index from the last down to 0; moving right, only indices after the
        /// dragged card. Example moving left: a card at index 5 near index 3's X swaps 4 with 5,
        /// then 3 with 4, ending at index 3, while the old cards 3 and 4 slide to slots 4 and 5.
        /// </summary>
        private void UpdateOtherCardPositionWhenMove(DummyPoker poker, int pokerIndex, bool isFirst)
        {
            var currentPos = (Vector2)poker.transform.localPosition;
            int tempAddIndex = 0;
            int tempCutIndex = _pokers.Count;
            var minLength = _pokerSpacing -20;
            var minPokerIdnex = pokerIndex;
            if (isFirst)
            {
                while (tempCutIndex > tempAddIndex)
                {
                    tempCutIndex--;
                    if (tempCutIndex >= 0 && tempCutIndex < _pokers.Count)
                    {
                        if (Math.Abs(currentPos.x - _pokers[tempCutIndex].poker.transform.localPosition.x) < minLength && tempCutIndex != pokerIndex)
                        {
                            minLength = Math.Abs(currentPos.x - _pokers[tempCutIndex].poker.transform.localPosition.x);
                            minPokerIdnex = tempCutIndex;
                        }
                    }
                }

                // No card close enough: the dragged card keeps its slot.
                if (pokerIndex == minPokerIdnex)
                    return;
                var tempSrcIndex = pokerIndex;
                var oldIndex = pokerIndex;
                while (tempSrcIndex >= minPokerIdnex)
                {
                    if (tempSrcIndex >= 0 && tempSrcIndex != oldIndex)
                    {
                        SwitchTwoPokerIndex(tempSrcIndex, oldIndex, isFirst, poker);
                        // After the swap the displaced card sits at oldIndex; this tweens it to
                        // that slot while the dragged card stays under the finger.
                        MoveOnePokerToCurrentPosition(tempSrcIndex, oldIndex);
                        oldIndex = tempSrcIndex;
                    }

                    tempSrcIndex--;
                }
            }
            else
            {
                tempAddIndex = pokerIndex;
                while (tempAddIndex < tempCutIndex)
                {
                    tempAddIndex++;
                    if (tempAddIndex < _pokers.Count)
                    {
                        if (Math.Abs(currentPos.x - _pokers[tempAddIndex].poker.transform.localPosition.x) < minLength && tempAddIndex != pokerIndex)
                        {
                            minLength = Math.Abs(currentPos.x - _pokers[tempAddIndex].poker.transform.localPosition.x);
                            minPokerIdnex = tempAddIndex;
                        }
                    }
                }

                if (pokerIndex == minPokerIdnex)
                    return;
                var tempSrcIndex = pokerIndex;
                var oldIndex = pokerIndex;
                while (tempSrcIndex < minPokerIdnex)
                {
                    tempSrcIndex++;
                    if (tempSrcIndex < _pokers.Count)
                    {
                        SwitchTwoPokerIndex(tempSrcIndex, oldIndex, isFirst, poker);
                        MoveOnePokerToCurrentPosition(tempSrcIndex, oldIndex);
                        oldIndex = tempSrcIndex;
                    }
                }
            }
        }

        //交互数组内的位置
        private void SwitchTwoPokerIndex(int leftIndex, int rightIndex, bool isFirst, DummyPoker poker)
        {
            // Swaps two list entries; an out-of-range index makes this do nothing. The dragged
            // card's own draw order is left alone so it stays on top. The displaced card's sibling
            // index is set from its new slot, one lower when moving left.
            if (leftIndex < 0 ||rightIndex < 0||_pokers.Count <= leftIndex ||_pokers.Count <= rightIndex)
                return;
            var temp = _pokers[leftIndex];
            _pokers[leftIndex] = _pokers[rightIndex];
            _pokers[rightIndex] = temp;
            if (!isFirst && !(poker == _pokers[leftIndex].poker) )
            {                
                _pokers[leftIndex].poker.transform.SetSiblingIndex(leftIndex);
            }
            else if (isFirst && !(poker == _pokers[rightIndex].poker))
            {
                _pokers[rightIndex].poker.transform.SetSiblingIndex(rightIndex - 1);
            }
        }

        //交互位置后，将当前位置的牌移动到目标位置
        private void MoveOnePokerToCurrentPosition(int oldIndex, int pokerIndex)
        {
            if (pokerIndex < 0 || pokerIndex >= _pokers.Count)
                return;

            DummyPoker poker = _pokers[pokerIndex].poker;
            // Recomputes layout for the current count so the target matches the slot formula
            // UpdateCardPosition uses.
            UpdatePokerStartPosAndSpacing(_pokers.Count);
            float newTargetPositionX = _topPokerStartX + pokerIndex * _pokerSpacing;
            // Kills any running tween on this card first, so two tweens never drive the same
            // transform.
            if (_pokers[pokerIndex].action != null)
            {
                _pokers[pokerIndex].action.Kill();
                _pokers[pokerIndex].action = null;
            }
            
            // A selected card keeps its raised Y in its new slot.
            _pokers[pokerIndex].action = poker.transform.DOLocalMove(new Vector2(newTargetPositionX,_pokers[pokerIndex].selected?_selectPokerY:0), _switchPokerAnimTime)
                .OnComplete(() =>
                {
                    _isPlayAnim = false;
                });
        }
        
        /// <summary>
        /// Lays out slots 0 to index at _topPokerStartX + i * _pokerSpacing, killing each card's
        /// running tween and setting its sibling to its slot. The loop stops after slot index + 1,
        /// whose sibling is set but whose position is not; AddCardAnim relies on this by passing
        /// the first new slot minus one and placing the new cards itself. The callback fires only
        /// when the last slot is reached, after that card's tween when anim is true. The default 52
        /// covers hands of up to 53 cards.
        /// </summary>
        private void UpdateCardPosition(bool anim = false, int index = 52, Action callback = null)
        {            
            UpdatePokerStartPosAndSpacing(_pokers.Count);
            for (int i = 0; i < _pokers.Count; i++)
            {
                int size = i;
                float newTargetPositionX = _topPokerStartX + i * _pokerSpacing;
                float newTargetPositionY = _pokers[i].selected ? _selectPokerY : 0;
                if (_pokers[i].action != null)
                {
                    _pokers[i].action.Kill();
                    _pokers[i].action = null;
                }

                _pokers[i].poker.transform.SetSiblingIndex(i);
                if (size > index)
                    return;
                //动态移动，最后一张补轮回到执行回调
                if (anim)
                {
                    float startX =  _topPokerStartX;
                    // The animated path moves only X, so a selected card keeps its current height;
                    // the instant path also sets Y from the selection flag.
                    _pokers[i].action = _pokers[i].poker.transform.DOLocalMoveX(newTargetPositionX, _switchPokerAnimTime)
                        .OnComplete(() =>
                        {
                            // size is captured per iteration, so only the last slot's tween runs
                            // the callback.
                            if (size >= _pokers.Count - 1)
                            {
                                callback?.Invoke();
                            }
                        });
                }
                else
                {
                    _pokers[i].poker.transform.localPosition = new Vector2(newTargetPositionX, newTargetPositionY);
                    if (size >= _pokers.Count - 1)
                    {
                        callback?.Invoke();
                    }
                }
            }
        }

        //更新牌与牌的间距
        private void UpdatePokerStartPosAndSpacing(int count, float offset = 20)
        {
            // Centres the row in the list node: start X = -(width - cardWidth / 2) / 2 and spacing
            // = (width - cardWidth) / count, capped at 60. Example: width 1200 with 13 cards gives
            // start -574.5 and 1098 / 13 = 84.5, capped to 60; with 26 cards the spacing is 42.2.
            // With a count of 0 and a node wider than a card, float division gives positive
            // infinity and the cap leaves 60.
            _topPokerStartX = (-(_dummySeatPokerRect.rect.size.x - _pokerWidht / 2) / 2);
            _pokerSpacing = (_dummySeatPokerRect.rect.size.x - _pokerWidht)/count;
            _pokerSpacing = _pokerSpacing < 60 ? _pokerSpacing : 60;
        }
        
        /// <summary>
        /// Ignores taps while an animation runs or while the card's cover is showing; otherwise it
        /// toggles the card's selection. In Create status it then raises DummyCreateCardSwitch, and
        /// in Operate status DummyLayCardSwitch and DummyCheckIsPunish, each with the card value.
        /// In any other status only the selection changes.
        /// </summary>
        private void OnPokerClicked(DummyPoker poker)
        {
            if(_isPlayAnim || poker.GetPokerCoverActive())
                return;
            HotFixAudioPlayer.Play("DummyAudios/dummy_click_card.ogg");
            SetSelectedPoker(poker.GetPokerValue());
            if (_currentStatus == DummyControlPanelStart.Create)
            {
                DummyWorld.EventCenter.Invoke(DummyEvent.DummyCreateCardSwitch, poker.GetPokerValue());
            }
            else if (_currentStatus == DummyControlPanelStart.Operate)
            {
                DummyWorld.EventCenter.Invoke(DummyEvent.DummyLayCardSwitch, poker.GetPokerValue());
                DummyWorld.EventCenter.Invoke(DummyEvent.DummyCheckIsPunish, poker.GetPokerValue());
            }
        }
        
        /// <summary>
        /// Toggles selection of the card with this value, or always selects it when forceSelected
        /// is set; a value not in the hand changes nothing. The card's running tween is killed and
        /// the card tweens to the raised or resting Y, with X left as is.
        /// </summary>
        public void SetSelectedPoker(int value, bool forceSelected = false)
        {
            bool select = true ;
            if (!forceSelected)
            {
                if (IsPokerSelected(value))
                    select = false;
            }
            int pokerIdx = GetPokerByValue(value);
            if (pokerIdx < 0)
                return;
            float newY = select ? _selectPokerY : 0;
            
            SetPokerSelected(value, select);
            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    if (item.action != null)
                    {
                        item.action.Kill();
                        item.action = null;
                    }
                    item.poker.transform.DOLocalMoveY(newY, _selectPokerAnimTime);
                }
            }
        }
        
        /// <summary>
        /// The sort button switches to the other sort mode (see SortCards).
        /// </summary>
        private void OnSortCardsClick()
        {
            SortCards(null, true);
            HotFixAudioPlayer.Play("DummyAudios/dummy_card_sort.ogg");
        }
        
        /// <summary>
        /// The shared _dummySeatPokerSortCache flag records the current mode: true for priority
        /// order, false for value order. A plain call reapplies the current mode, while
        /// isChangeType applies the other one, and each SortBy method then stores its mode in the
        /// flag. Example: with the flag true, a button press runs SortByCardType, which sets it
        /// false. Cards then tween to their new slots, and the callback runs after the last one.
        /// The flag lives in the DummyGameMgr singleton, so it is shared beyond this object.
        /// </summary>
        private void SortCards(Action callback = null, bool isChangeType = false)
        {
            if (Singleton<DummyGameMgr>.Instance._dummySeatPokerSortCache)
            {
                if (isChangeType)
                    SortByCardType(true);
                else
                    SortByPriority(true);
            }
            else
            {
                if (isChangeType)
                    SortByPriority(true);
                else
                    SortByCardType(true);
            }
            UpdateCardPosition(true, 52, callback);
        }
        
        /// <summary>
        /// Builds ranks 0 to 51 once. The first loop takes i from 18 to 29 and, for each i, the
        /// values i, i+16, i+32 and i+48 in turn: 18 gets 0, 34 gets 1, 50 gets 2, 66 gets 3, 19
        /// gets 4, and so on up to 77 with 47. The second loop gives 30, 46, 62 and 78 ranks 48 to
        /// 51. So 18 (rank 0), 34 (rank 1) and 19 (rank 4) sort as 18, 34, 19 by priority but as
        /// 18, 19, 34 by value.
        /// </summary>
        private void InitPokerPriority()
        {
            if (_dummyPokerPriority != null)
                return;
            int priority = 0;
            var dict = new Dictionary<int, int>();
            for (int i = 18; i < 18 + 4 * 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    int value = i + j * 16;
                    dict[value] = priority;
                    priority++;
                }
            }
            for (int i = 0; i < 4; i++)
            {
                int value = 30 + i * 16;
                dict[value] = priority;
                priority++;
            }
            _dummyPokerPriority = dict;
        }

        /// <summary>
        /// Only reorders _pokers by table rank; callers position the cards afterwards. When
        /// isChangeType is true, priority order is recorded as the current mode.
        /// </summary>
        private void SortByPriority(bool isChangeType = true)
        {
            if (_pokers.Count <= 0)
                return;
            if(isChangeType)
                Singleton<DummyGameMgr>.Instance._dummySeatPokerSortCache = true;
            var positions = new Vector3[_pokers.Count];
            for (int i = 0; i < _pokers.Count; i++)
            {
                positions[i] = _pokers[i].poker.transform.localPosition;
            }
            _pokers.Sort((a, b) => a.priority < b.priority ? -1 : 1);
        }

        /// <summary>
        /// Only reorders _pokers by raw card value; callers position the cards afterwards. When
        /// isChangeType is true, value order is recorded as the current mode.
        /// </summary>
        private void SortByCardType(bool isChangeType = true)
        {
            if (_pokers.Count <= 0)
                return;
            if(isChangeType)
                Singleton<DummyGameMgr>.Instance._dummySeatPokerSortCache = false;
            var positions = new Vector3[_pokers.Count];
            for (int i = 0; i < _pokers.Count; i++)
            {
                positions[i] = _pokers[i].poker.transform.localPosition;
            }
            _pokers.Sort((a, b) => a.value < b.value ? -1 : 1);
        }
        
        /// <summary>
        /// 玩家自动完手
        /// </summary>
        public void AutoCompletePokerArranger(DummyAutoHuData agr)
        {
            // Lays out a separate auto-complete row in four groups, in this order: the public
            // group (selfPublicCards merged with handCards and sorted by value), the auto-save
            // cards, the cards of every auto-dummy group, and the hu card. Cards already in the
            // hand are reused; other values get new card objects kept outside _pokers and tracked
            // for destruction. A second call before cancel or reset is ignored.
            if(_isAutoCompleteProcessing)
                return;
            _isPlayAnim = false;
            _isAutoCompleteProcessing = true;
            int publicNowCount = 0;
            int saveCardNowCount = 0;
            int dummyCardNowCount = 0;
            int allTypeNowCount = 0;
            int lastPokerAllCount = 0;
            Dictionary<string,int> typeIndexCache = new Dictionary<string, int>();
            // Extra gap before each later group, leaving room for its label: 102 / 1.8 ≈ 56.7.
            float wordOffsetX = _pokerWidht / 1.8f;
            float currentWordOffsetX = 0;
            // A non-null cache marks auto-complete as active for CancelAutoCompletePokerArranger.
            _pokersAutoHuCache = new List<DummyPokerData>();
            List<DummyPokerData> completeAllPokers = new List<DummyPokerData>();
            //添加公牌，从原牌获取也有可能是添加牌
            if (null != agr && agr.selfPublicCardCount > 0)
            {
                // This group is built only when selfPublicCardCount is positive, and its size
                // publicNowCount also counts the handCards added here.
                List<int> publicCards = new List<int>();
                foreach (var card in agr.selfPublicCards)
                {
                    publicCards.Add(card);
                }
                foreach (var card in agr.handCards)
                {
                    publicCards.Add(card);
                }
                publicCards.Sort((a, b) => a < b ? -1 : 1);
                foreach (var card in publicCards)
                {
                    //添加牌数据缓存
                    var autoId = GetPokerByValue(card);
                    if (autoId < _pokers.Count&&autoId >= 0)
                    {
                        completeAllPokers.Add(_pokers[autoId]);
                        allTypeNowCount++;
                    }
                    else
                    {
                        // A value not in the hand gets a new object with its cover shown.
                        DummyPokerData data = CreatePokerWhileAutoComplete(card, allTypeNowCount);
                        data.poker.ShowPokerCover();
                        completeAllPokers.Add(data);
                        _pokersAutoHuCache.Add(data);
                        _autoHuPublicPokerList.Add(data);
                        allTypeNowCount++;
                    }
                }

                publicNowCount = publicCards.Count;
            }

            if (agr.autoSaveCount > 0)
            {
                foreach (var card in agr.autoSaveCards)
                {
                    //添加牌数据缓存
                    var saveCard = GetPokerByValue(card.card);
                    if (saveCard < _pokers.Count && saveCard >= 0)
                    {
                        completeAllPokers.Add(_pokers[saveCard]);
                        allTypeNowCount++;
                    }
                    else
                    {
                        DummyPokerData data = CreatePokerWhileAutoComplete(card.card, allTypeNowCount);
                        completeAllPokers.Add(data);
                        _pokersAutoHuCache.Add(data);
                        _autoHuPublicPokerList.Add(data);
                        allTypeNowCount++;
                    }
                }

                // The count comes from the list itself, while the branch is gated on
                // autoSaveCount.
                saveCardNowCount = agr.autoSaveCards.Count;
            }

            // lastPokerAllCount is the first slot of the dummy groups; they run up to
            // lastPokerAllCount + dummyCardNowCount, where the hu card follows.
            lastPokerAllCount = publicNowCount + saveCardNowCount;
            if (agr.autoDummyCount > 0)
            {
                foreach (var model in agr.autoDummyCards)
                {
                    var cards = model.cards;
                    dummyCardNowCount += cards.Length;
                    for (int i = 0; i < cards.Length; i++)
                    {
                        var card = GetPokerByValue(cards[i]);
                        //添加牌数据缓存
                        if (card < _pokers.Count && card >= 0)
                        {
                            completeAllPokers.Add(_pokers[card]);
                            allTypeNowCount++;
                        }
                        else
                        {
                            DummyPokerData data = CreatePokerWhileAutoComplete(cards[i], allTypeNowCount);
                            completeAllPokers.Add(data);
                            _pokersAutoHuCache.Add(data);
                            _autoHuPublicPokerList.Add(data);
                            allTypeNowCount++;
                        }
                    }
                }
            }
            
            // A hu value of 0 means there is no hu card group.
            if (agr.huCard != 0)
            {
                var huCard = GetPokerByValue(agr.huCard);
                allTypeNowCount++;
                if (huCard < _pokers.Count && huCard >= 0)
                {
                    completeAllPokers.Add(_pokers[huCard]);
                }
                else
                {
                    DummyPokerData data = CreatePokerWhileAutoComplete(agr.huCard, allTypeNowCount);
                    data.poker.ShowPokerCover();
                    completeAllPokers.Add(data);
                    _pokersAutoHuCache.Add(data);
                    _autoHuPublicPokerList.Add(data);
                }
            }
            
            //根据数据在重新排牌，并在缓存中添加牌
            UpdatePokerStartPosAndSpacing(completeAllPokers.Count);
            //生成牌之间的间距牌
            UpdatePokerStartPosAndSpacing(completeAllPokers.Count, 60);
            //生成标题
            int moved = 0;
            // Each label created advances currentWordOffsetX by one gap; the start and end
            // arguments are slot numbers within completeAllPokers.
            if (publicNowCount > 0)
            {
                CreateCardTypeWordNew(0,0, publicNowCount, currentWordOffsetX);
                currentWordOffsetX += wordOffsetX;
            }
            
            if (agr.autoSaveCount > 0)
            {
                CreateCardTypeWordNew(1, publicNowCount, lastPokerAllCount, currentWordOffsetX);
                currentWordOffsetX += wordOffsetX;
            }
            
            if (dummyCardNowCount > 0)
            {
                CreateCardTypeWordNew(2, lastPokerAllCount, lastPokerAllCount + dummyCardNowCount, currentWordOffsetX);
                currentWordOffsetX += wordOffsetX;
            }
            
            if (agr.huCard != 0)
            {
                CreateCardTypeWordNew(3, lastPokerAllCount + dummyCardNowCount, lastPokerAllCount + dummyCardNowCount+ 1, currentWordOffsetX);
            }
            
            CDebug.Log(DebugType.Dump, "[AutoCompletePokerArranger] _pokers = {0} ", moved);
            // currentWidthOffset, normalOffset and cutOffset are the extra X for the save group,
            // the dummy groups and the hu card, and each builds on the one before.
            var currentWidthOffset = 0f;
            var normalOffset = 0f;
            var cutOffset = 0f;
            //将原数据牌盖住
            foreach (var item in _pokers)
            {
                // Hides every hand card first; those reused in completeAllPokers become visible
                // again below, so hand cards outside the groups stay hidden until
                // CancelAutoCompletePokerArranger.
                var canvasGroup = item.poker.transform.GetComponent<CanvasGroup>();
                canvasGroup.alpha = 0;
            }
            // Example with 3 public, 2 save and 4 dummy cards plus a hu card: slots 0 to 2 get
            // offset 0, slots 3 and 4 get 56.7, slots 5 to 8 get 113.3 and slot 9 gets 170. Each
            // offset is added to _topPokerStartX + slot * _pokerSpacing. Without dummy cards,
            // normalOffset equals currentWidthOffset.
            for (int i = 0; i < completeAllPokers.Count; i++)
            {
                int size = i;
                if (i >= publicNowCount && publicNowCount > 0 && saveCardNowCount > 0)
                {
                    currentWidthOffset = wordOffsetX; 
                }
                if (i >= lastPokerAllCount && lastPokerAllCount > 0 && dummyCardNowCount > 0)
                {
                    normalOffset = currentWidthOffset+wordOffsetX; 
                }
                
                if (i >= lastPokerAllCount && lastPokerAllCount > 0    && dummyCardNowCount <= 0)
                {
                    normalOffset = currentWidthOffset; 
                }
                
                if (i >= lastPokerAllCount + dummyCardNowCount)
                {
                    cutOffset = normalOffset + wordOffsetX;
                }
                var offset = i < lastPokerAllCount ? currentWidthOffset : normalOffset;
                offset = i >= lastPokerAllCount + dummyCardNowCount ? cutOffset : offset;
                float newTargetPositionX = _topPokerStartX + size* _pokerSpacing + offset;
                CDebug.Log(DebugType.Dump,"[AutoCompletePokerArranger] updatePosition = {0} {1} {2} {3} = ",i, currentWidthOffset, normalOffset, offset);
                if (completeAllPokers[size].action != null)
                {
                    completeAllPokers[size].action.Kill();
                    completeAllPokers[size].action = null;
                }
                // Cards are placed at Y 0 at once, so a raised card drops, and sibling order
                // follows the grouped order.
                completeAllPokers[size].poker.transform.localPosition = new Vector2(newTargetPositionX, 0);
                completeAllPokers[size].poker.transform.SetSiblingIndex(i);
                var canvasGroup = completeAllPokers[size].poker.transform.GetComponent<CanvasGroup>();
                canvasGroup.alpha = 1;
            }
        }

        /// <summary>
        /// Adds a label image centred over slots startIndex to endIndex - 1. The span width is
        /// (count - 1) * spacing + card width, or one card width for a single card. X is the start
        /// slot's X plus offsetX plus half that width, less (card width - spacing). Example: slots
        /// 0 to 2 at spacing 60 give width 222 and X = start + offsetX + 111 - 42.
        /// </summary>
        private void CreateCardTypeWordNew(int typeIndex, int startIndex, int endIndex, float offsetX)
        {
            GameObject titleNode = new GameObject();
            _autoHuWordTitle.Add(titleNode);
            var image = titleNode.AddComponent<Image>();
            image.sprite = _assetCache.GetSprite(_autoHuLabelSpiteNames[typeIndex]);
            image.SetNativeSize();
            float cardStackTotalWidth = (endIndex - startIndex > 1) ? (((endIndex - startIndex) - 1) * _pokerSpacing) + _pokerWidht : _pokerWidht;
            var newPosX = (_topPokerStartX + startIndex * _pokerSpacing) + offsetX + (cardStackTotalWidth / 2) - (_pokerWidht - _pokerSpacing);
            titleNode.transform.SetParent(_dummySeatPokerRect, false);
            titleNode.transform.SetSiblingIndex(endIndex);
            titleNode.transform.localPosition = new Vector2(newPosX, 0);
            CDebug.Log(DebugType.Dump, "[AutoCompletePokerArranger CreateCardTypeWordNew] typeIndex = {0} {1} {2} {3} = ", typeIndex, startIndex, endIndex, offsetX);
            CDebug.Log(DebugType.Dump, "[AutoCompletePokerArranger CreateCardTypeWordNew] isUp = {0}  cardStackTotalWidth = {1} {2}  = ", cardStackTotalWidth, newPosX, _pokerSpacing);
        }

        /// <summary>
        /// Destroys every auto-complete label and empties the list, so a later layout starts fresh.
        /// </summary>
        private void RemoveCompleteWordAndBg()
        {
            foreach(var item in _autoHuWordTitle)
                UnityEngine.Object.Destroy(item);
            _autoHuWordTitle.Clear();
        }
        
        /// <summary>
        /// 取消玩家自动完手的走牌
        /// </summary>
        public void CancelAutoCompletePokerArranger()
        {
            //检测按下自动完手时，已经创建的数据
            CDebug.Log(DebugType.Dump, "[CancelAutoCompletePokerArranger] _pokersAutoHuCache = {0} {1}", _pokersAutoHuCache, _isPlayAnim);
            // Nothing to undo when auto-complete never ran or was already cancelled or reset.
            if(_pokersAutoHuCache == null)
                return;
            RemoveCompleteWordAndBg();
            _isAutoCompleteProcessing = false;
            // Makes the hand visible again. The objects created for the layout are destroyed, and
            // UpdateCardPosition snaps hand cards back to their slots and selection heights.
            foreach (var item in _pokers)
            {
                var canvasGroup = item.poker.transform.GetComponent<CanvasGroup>();
                canvasGroup.alpha = 1;
            }
            
            foreach (var item in _autoHuPublicPokerList)
            {
                if(item.poker != null)
                    UnityEngine.Object.Destroy(item.poker.gameObject);
            }
            _autoHuPublicPokerList.Clear();
            _pokersAutoHuCache = null;
            UpdateCardPosition();
        }

        /// <summary>
        /// Builds a card for the auto-complete view only. It is parented to the list node and given
        /// its value, face and special-card check, but it is not bound to touch and not added to
        /// _pokers, so it takes no part in selection or hand lookups.
        /// </summary>
        private DummyPokerData CreatePokerWhileAutoComplete(int cardValue, int index)
        {
            GameObject go = UnityEngine.Object.Instantiate(_pokerPrefab);
            go.SetActive(true);
            DummyPoker poker = new DummyPoker(go.transform);
            poker.transform.SetParent(_dummySeatPokerRect, false);
            poker.Init();
            poker.SetPokerValue(cardValue);
            poker.ShowFrontNode();
            poker.CheckDummySpecialCard();
            var data = new DummyPokerData()
            {
                value = cardValue,
                poker = poker,
                selected = false,
                priority = _dummyPokerPriority[cardValue],
            };
            return data;
        }

        /// <summary>
        /// Appends new cards after the current hand, with spacing computed for the final count.
        /// Each new card starts transparent at -_topPokerStartX - _pokerSpacing, at the right end
        /// of the row. When isReqCard is set it then moves to its slot plus 20 and fades in;
        /// otherwise it is placed at once. _isPlayAnim is cleared when the last slot's move
        /// completes, or right away without animation.
        /// </summary>
        public void AddCardAnim(int[] cards, bool isReqCard = false)
        {
            if (cards.Length == 0)
                return;
            
            _isPlayAnim = true;
            UpdatePokerStartPosAndSpacing(_pokers.Count + cards.Length);
            List<DummyPokerData> tempPokers = new List<DummyPokerData>();
            int startIndex = _pokers.Count;
            for (int i = 0; i < cards.Length; i++)
            {
                int index = _pokers.Count + i;
                GameObject go = UnityEngine.Object.Instantiate(_pokerPrefab);
                go.SetActive(true);
                DummyPoker poker = new DummyPoker(go.transform);
                poker.transform.SetParent(_dummySeatPokerRect, false);
                poker.Init();
                poker.SetPokerValue(cards[i]);
                poker.ShowFrontNode();
                poker.CheckDummySpecialCard();
                poker.BindTouchEvent(OnTouchCallBack);
                poker.transform.SetSiblingIndex(index);
                poker.transform.GetComponent<CanvasGroup>().alpha = 0f;
                float startX = (cards.Length > 1) ? -((cards.Length) * _pokerSpacing) / 2 + _pokerWidht /2 : 0;
                poker.transform.localPosition = new Vector2(-_topPokerStartX - _pokerSpacing,0);
                var data = new DummyPokerData()
                {
                    value = cards[i],
                    poker = poker,
                    selected = false,
                    priority = _dummyPokerPriority[cards[i]],
                };
                _pokers.Add(data);
                // tempPokers holds a second DummyPokerData that shares the same card object; the
                // fade tween below is stored on this entry, not on the one in _pokers.
                tempPokers.Add(new DummyPokerData()
                {
                    value = cards[i],
                    poker = poker,
                    selected = false,
                    priority = _dummyPokerPriority[cards[i]],
                });
                _pokerValueList.Add(cards[i]);
                // Existing cards are laid out again once, on the last new card, after all new
                // entries are in _pokers. Passing startIndex - 1 repositions only slots 0 to
                // startIndex - 1; with an empty hand that is -1, and no card moves.
                if (i >= cards.Length - 1)
                {
                    //添加牌后，重新安排牌的位置
                    UpdateCardPosition(isReqCard, startIndex -1);
                }
            }

            for (int i = 0; i < tempPokers.Count; i++)
            {
                int pokerIndex = startIndex + i;
                DummyPoker poker = tempPokers[i].poker;
                float newTargetPositionX = _topPokerStartX + pokerIndex * _pokerSpacing;
                newTargetPositionX += 20;
                if (isReqCard)
                {
                    poker.transform.DOLocalMove(new Vector2(newTargetPositionX, 0), _dealPokerAnimTime)
                            .OnComplete(() =>
                            {
                                // Only the tween for the final slot clears _isPlayAnim.
                                if (pokerIndex >= _pokers.Count - 1)
                                {
                                    _isPlayAnim = false;
                                }
                            });
                    tempPokers[i].action = poker.transform.GetComponent<CanvasGroup>().DOFade(1, _dealPokerAnimTime);
                }
                else
                {
                    poker.transform.localPosition = new Vector2(newTargetPositionX, 0);
                    poker.transform.GetComponent<CanvasGroup>().alpha = 1;
                    _isPlayAnim = false;
                }
            }
        }

        /// <summary>
        /// Removes each hand card whose value is in cards. Each one leaves _pokers at once, rises
        /// to Y 60, fades out, and is destroyed when its fade completes. After the last fade,
        /// spacing is recomputed, the hand is re-sorted in the current mode with animation,
        /// _isPlayAnim is cleared, and callback receives the original array. These final steps run
        /// inside the fade callbacks, so they need at least one matching card.
        /// </summary>
        public void DisCardAnim(int[] cards, Action<int[]> callback = null)
        {
            if (cards.Length == 0)
                return;            
            _isPlayAnim = true;
            List<DummyPokerData> deletePokers = new List<DummyPokerData>();
            foreach (var item in _pokers)
            {
                var poker = item.poker;
                for (int i = 0; i < cards.Length; i++)
                {
                    if (poker.GetPokerValue() == cards[i])
                    {
                        deletePokers.Add(item);
                    }
                    // Runs for every hand card and every value; each call removes at most the
                    // first matching entry from _pokerValueList.
                    RemovePokerValueCache(cards[i]);
                }
            }

            int index = 0;
            //播放向上飞走的动画并在动画结束后删除prefab
            foreach (var item in deletePokers)
            {
                // A running tween is killed first so it cannot move the card after removal.
                if (item.action != null)
                {
                    item.action.Kill();
                    item.action = null;
                }
                _pokers.Remove(item);
                item.poker.transform.DOLocalMoveY(_dicCardPokerY, _dealPokerAnimTime);
                item.action = item.poker.transform.GetComponent<CanvasGroup>().DOFade(0, _dealPokerAnimTime).OnComplete(() =>
                {
                    UnityEngine.Object.Destroy(item.poker.gameObject);
                    index++;
                    if (index >= deletePokers.Count)
                    {
                        UpdatePokerStartPosAndSpacing(_pokers.Count);
                        SortCards();
                        _isPlayAnim = false;
                        callback?.Invoke(cards);
                    }
                });
            }
        }

        /// <summary>
        /// Deals a fresh hand. Everything is cleared, then the cards are created in the given order
        /// at their final slots, transparent, and faded in one after another. Each fade lasts 1.5 /
        /// count seconds and card i waits i times that, so 13 cards fade for about 0.115 s each. A
        /// deal sound plays at the start and, for more than two cards, after each fade but the
        /// last. The last fade clears _isPlayAnim, plays the sort sound and sorts with animation.
        /// </summary>
        public void PlayDealCardAnim(int[] cards)
        {
            if (cards.Length == 0)
                return;
            ResetSeatPoker();
            _isPlayAnim = true;
            _sortPokerBtn.gameObject.SetActive(true);
            CreatePoker(cards);
            UpdatePokerStartPosAndSpacing(_pokers.Count);
            float animTime = 1.5f / _pokers.Count;
            for (int i = 0; i < _pokers.Count; i++)
            {
                int index = i;
                DummyPoker poker = _pokers[i].poker;
                poker.transform.SetSiblingIndex(i);         
                float newTargetPositionX = _topPokerStartX + i * _pokerSpacing;    
                poker.transform.GetComponent<CanvasGroup>().alpha = 0;
                poker.transform.localPosition = new Vector2(newTargetPositionX, 0);
                if (i == 0)
                {
                    HotFixAudioPlayer.Play("DummyAudios/dummy_deal_card.ogg");
                }
                poker.transform.GetComponent<CanvasGroup>().DOFade(1, animTime).SetDelay(i*animTime).OnComplete(() =>
                {
                    if (_pokers.Count > 2 && index < _pokers.Count - 1)
                    {
                        HotFixAudioPlayer.Play("DummyAudios/dummy_deal_card.ogg");
                    }
                    //给自动整理起手牌使用
                    if (index >= _pokers.Count - 1)
                    {
                        _isPlayAnim = false;
                        HotFixAudioPlayer.Play("DummyAudios/dummy_card_sort.ogg");
                        SortCards(() =>
                        {
                            
                        });
                    }
                });
            }
        }
        
        /// <summary>
        /// Reveals the first hand card with this value; nothing happens if none matches, and the
        /// card stays in _pokers.
        /// </summary>
        public void ShowHuCard(int card)
        {
            foreach (var item in _pokers)
            {
                DummyPoker targetPoker = item.poker;
                if (targetPoker.GetPokerValue() == card)
                {
                    PlayHuCardAnim(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the card to (40, 372) and runs two sequences on its scale. The first takes 0.8 s
        /// in eight 0.1 s steps, switching between back and front each time its X scale reaches 0
        /// and ending on the back. The second, whose first step carries a 0.8 s delay, turns the
        /// card to its front, pops it to 1.7 scale and back, and plays the card's "play1"
        /// animation. A final step with a 2 s delay then raises DummyShowHuCardEnd and hides the
        /// card.
        /// </summary>
        private void PlayHuCardAnim(DummyPokerData target)
        {
            DummyPoker poker = target.poker;
            poker.transform.localPosition = new Vector2(40f,372f);
            poker.CheckDummySpecialCard();
            poker.ShowBackNode();
            float time = 0.1f;
            Sequence aniSequence = DOTween.Sequence();
            aniSequence.Append(poker.transform.DOScaleX(1, time).SetEase(Ease.Linear))
                .Append(poker.transform.DOScaleX(0, time).SetEase(Ease.Linear).OnComplete(() =>
                {
                    poker.ShowFrontNode();
                }))
                .Append(poker.transform.DOScaleX(1, time).SetEase(Ease.Linear))
                .Append(poker.transform.DOScaleX(0, time).SetEase(Ease.Linear).OnComplete(() =>
                {
                    poker.ShowBackNode();
                }))
                .Append(poker.transform.DOScaleX(1, time).SetEase(Ease.Linear))
                .Append(poker.transform.DOScaleX(0, time).SetEase(Ease.Linear).OnComplete(() =>
                {
                    poker.ShowFrontNode();
                }))
                .Append(poker.transform.DOScaleX(1, time).SetEase(Ease.Linear))
                .Append(poker.transform.DOScaleX(0, time).SetEase(Ease.Linear).OnComplete(() =>
                {
                    poker.ShowBackNode();
                }));
            //播放胡牌音效
            HotFixAudioPlayer.Play("DummyAudios/dummy_show_win_card.ogg");

            aniSequence.PlayForward();

            Sequence huSequence = DOTween.Sequence();
            huSequence.Append(poker.transform.DOScaleX(1, time).SetDelay(0.8f).SetEase(Ease.Linear))
                .Append(poker.transform.DOScaleX(0, time).SetEase(Ease.Linear).OnComplete(() =>
                {
                    poker.ShowFrontNode();
                }))
                .Append(poker.transform.DOScale(1, time).SetEase(Ease.Linear))
                .Append(poker.transform.DOScale(new Vector3(1.7f,1.7f,1.7f), time).SetEase(Ease.Linear))
                .Append(poker.transform.DOScale(Vector3.one, 0.03f).SetEase(Ease.Linear).SetDelay(0.05f).OnComplete(() =>
                {
                    poker.PlayDummyHuCardAnim("play1");
                }))
                .Append(poker.transform.DOScale(Vector3.one, 0f).SetEase(Ease.Linear).SetDelay(2f).OnComplete(() =>
                {
                    DummyWorld.EventCenter.Invoke(DummyEvent.DummyShowHuCardEnd, null);
                    poker.Hide();
                }));
            huSequence.PlayForward();
        }

        public void SetCurrentStatus(DummyControlPanelStart status)
        {
            _currentStatus = status;
        }

        /// <summary>
        /// Returns true only when exactly one card is left, and then force-selects it; any other
        /// count returns false and selects nothing.
        /// </summary>
        public bool CalIfCanCompleteHand(bool createFlag = false)
        {
            //起手一张牌
            if (_pokers.Count == 1)
            {
                SetSelectedPoker(_pokers[0].value, true);
                return true;
            }
            else
                return false;
        } 
        
        //查询位置
        private int GetPokerByValue(int value)
        {
            // Index of the first card with this value, or -1; callers treat -1 and any
            // out-of-range index as not in the hand.
            for (int i = 0; i < _pokers.Count; i++)
            {
                if (value == _pokers[i].value)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The first matching card's flag, or false when the value is not in the hand.
        /// </summary>
        public bool IsPokerSelected(int value)
        {        
            foreach (var item in _pokers)
            {
                if (item.value == value)
                    return item.selected;
            }
            return false;
        }
        
        /// <summary>
        /// Sets the flag on every card with this value; only data changes, not position.
        /// </summary>
        private void SetPokerSelected(int value, bool flag)
        {
            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    item.selected = flag;
                }
            }
        }
        
        /// <summary>
        /// Removes only the first matching entry, so each duplicate needs its own call.
        /// </summary>
        private void RemovePokerValueCache(int value)
        {
            for (int i = 0; i < _pokerValueList.Count; i++)
            {
                var pv = _pokerValueList[i];
                if (pv == value)
                {
                    _pokerValueList.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a new list in the current display order from _pokers, not from _pokerValueList.
        /// </summary>
        public List<int> GetPokerValueList()
        {
            List<int> values = new List<int>();
            foreach (var item in _pokers)
            {
                values.Add(item.value);
            }
            return values;
        }

        public void SetHeadCardValue(int card)
        {
            _headCardId = card;
        }
        
        //隐藏全部透明纸，在新的一轮中
        public void HideAllPokerCover()
        {
            foreach (var item in _pokers)
            {
                item.poker.HidePokerCover();
            }
        }

        /// <summary>
        /// 重置全部牌的位置，包括已经选择的牌，删除已经选择牌上面的透明纸
        /// </summary>
        public void ResetAllSeatPokers()
        {
            // index tracks the slot, so each unselected card drops straight back to its own slot
            // X.
            int index = 0;
            foreach (var item in _pokers)
            {
                if (item.selected)
                {
                    if (item.action != null)
                    {
                        item.action.Kill();
                        item.action = null;
                    }
                    // Snaps the card to its slot at Y 0 using the last computed start and spacing,
                    // then hides its cover.
                    UnselectPoker(item, index);
                    item.poker.HidePokerCover();
                }
                index++;
            }
        }

        /// <summary>
        /// Places the card at once at the given slot's X and Y 0, and clears the selection flag for
        /// its value. index should be the card's position in _pokers for the X to match its slot.
        /// </summary>
        public void UnselectPoker(DummyPokerData item, int index)
        {
            float newTargetPositionX = _topPokerStartX + index * _pokerSpacing;
            item.poker.transform.localPosition = new Vector2(newTargetPositionX, 0); ;
            SetPokerSelected(item.value, false);
        }
        
        /// <summary>
        /// Clears the selection flag and stops any running tween, but leaves the card's position to
        /// the next layout.
        /// </summary>
        public void UnselectPokerByValue(int value)
        {
            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    if (item.action != null)
                    {
                        item.action.Kill();
                        item.action = null;
                    }
                    SetPokerSelected(item.value, false);
                }
            }
        }
        
        /// <summary>
        /// Returns hand values absent from handCardList, in display order. Example: a hand of 18,
        /// 19, 34 checked against 19 returns 18, 34.
        /// </summary>
        public int[] GetHandCardDifferenceList(int[] handCardList)
        {
            List<int> diffCards = new List<int>();
            foreach (var item in _pokers)
            {
                bool have = false;
                for (int i = 0; i < handCardList.Length; i++)
                {
                    if (item.value == handCardList[i])
                    {
                        have = true;
                        break;
                    }
                }
                   
                if (!have)
                {
                    diffCards.Add(item.value);
                }
            }
            return diffCards.ToArray();
        }

        //获取已经选择的牌
        public byte[] GetSelectedPokers()
        {
            // Values are cast to byte; every value in the priority table, at most 78, fits.
            List<byte> cards = new List<byte>();
            foreach (var item in _pokers)
            {
                if (item.selected)
                {
                    cards.Add((byte)item.value);
                }
            }
            return cards.ToArray();
        }
        
        //是否已经发牌
        public bool ExistThisCard(int value)
        {
            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    return true;
                }
            }
            return false;
        }
        
        //准备拿牌动作，打开透明纸
        public void HideSinglePokerCover(int value)
        {
            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    item.poker.HidePokerCover();
                }
            }
        }
        
        //放置手牌阶段，打开透明纸
        public void ShowAllPokerCover()
        {
            foreach (var item in _pokers)
            {
                item.poker.ShowPokerCover();
            }
        }
        
        //重置除当前以外的牌
        public void ResetAllOtherUnselectedPoker(List<int> selectedList)
        {
            // Drops each selected card whose value is not in selectedList back to its slot; cards
            // listed there keep their state.
            for (int i = 0; i < _pokers.Count; i++)
            {
                var item = _pokers[i];
                bool contian = false;
                int index = i;
                foreach (var v in selectedList)
                {
                    if (item.value == v)
                    {
                        contian = true;
                        break;
                    }
                }
                if (!contian && item.selected)
                {
                    if (item.action != null)
                    {
                        item.action.Kill();
                        item.action = null;
                    }
                    UnselectPoker(item, index);
                }
            }
        }
        
        //重置玩家手牌，要求重新开始发牌
        public void ResetSeatPoker()
        {
            // Destroys every card object, both hand and auto-complete ones, and empties all lists.
            // It also clears both flags and the labels, and hides the sort button until cards are
            // shown or dealt again; the shared sort mode flag is left unchanged.
            foreach (var item in _pokers)
            {
                UnityEngine.Object.Destroy(item.poker.gameObject);
            }
            _pokerValueList.Clear();
            _pokers.Clear();
            _pokersAutoHuCache = null;
            foreach (var item in _autoHuPublicPokerList)
            {
                if(item.poker != null)
                    UnityEngine.Object.Destroy(item.poker.gameObject);
            }
            _autoHuPublicPokerList.Clear();
            _isAutoCompleteProcessing = false;
            _isPlayAnim = false;
            RemoveCompleteWordAndBg();
            _sortPokerBtn.gameObject.SetActive(false);
        }
    }
}
