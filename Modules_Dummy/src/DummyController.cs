/*
 * Lays out one set of cards as a fanned row under its own transform and reacts to taps on them.
 * BindData must run first: it stores _dummyId, the head card id, the seat-to-vid table, the local
 * seat, the state, the card prefab and a save callback, and finds the DummyTHAnim child. ShowCard
 * adds a sorted batch of cards, and SaveCard inserts one card with a fade and a pulse. Both place
 * cards through GetCardPositionByIndex, which recomputes the spacing from the card count. Every
 * card's touch events go to OnDummyControllerClick, which calls the save callback with _dummyId
 * only while the row is uncovered and the save-phase flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

namespace Modules_Dummy
{
    /// <summary> 火鸡牌控制 </summary>
    public class DummyController
    {
        private int _dummyId;
        private int _headCardId = 0;
        private int[] _seatVidList;
        /// <summary>
        /// Compared with card origins: ShowCard compares it with fromSeatId - 1, and SaveCard
        /// compares it with fromSeatId directly.
        /// </summary>
        private int _seatId;
        private Action<int> _saveCallback;
        /// <summary>
        /// Set through SetCurrentStatusSaveCard; taps call the save callback only while it is true.
        /// </summary>
        private bool _isSaveCardPhrase = false;
        private int _headCard;
        private GameObject _pokerPrefab;
        private List<DummyPoker> _pokers = new List<DummyPoker>();
        /// <summary>
        /// UpdateCardSpacing overwrites this before every layout, so 15 holds only until the first
        /// one.
        /// </summary>
        private float _pokerSpacing = 15f; // 牌间距
        private float _movePokerAnimTime = 0.3f;
        /// <summary>
        /// Taps are ignored while this is true.
        /// </summary>
        private bool _alreadyShowCovered = false;
        /// <summary>
        /// Normal card scale; pulses grow to 1.5 times this and shrink back.
        /// </summary>
        private Vector3 _pokerScale = new Vector3(0.56f, 0.56f, 0);
        private DummyControllerState _state;
        private DummyCardListData _dummyCardListCache = new DummyCardListData();
        private SkeletonGraphic _dummyTHAnim;
        private Transform _controllerTransform;
        public Transform transform
        {
            get => _controllerTransform;
            set => _controllerTransform = value;
        }

        public GameObject gameObject { get => transform.gameObject; }

        public DummyController(Transform transform)
        {
            _controllerTransform = transform;
        }

        public void BindData(int dummyId, int headCardId, int[] seatVidList, int seatId, DummyControllerState state, GameObject pokerPrefab, Action<int> callback = null)
        {
            _pokerPrefab = pokerPrefab;
            _dummyId = dummyId;
            _headCardId = headCardId;
            _seatVidList = seatVidList;
            _seatId = seatId;
            _saveCallback = callback;
            _state = state;
            _dummyTHAnim = transform.Find("DummyTHAnim").GetComponent<SkeletonGraphic>();
        }

        /// <summary>
        /// Returns at once on an empty list. Sorts the caller's list in place by card id, so each
        /// batch enters in ascending order, but cards already held are not re-sorted with it. Here
        /// fromSeatId is one-based: a card from a seat other than the local one gets a marker with
        /// that seat's vid, as long as fromSeatId - 1 is inside _seatVidList.
        /// </summary>
        public void ShowCard(List<DummyCardData> cards, bool anim = false)
        {
            if (cards.Count <= 0) return;
            cards.Sort(delegate (DummyCardData ca, DummyCardData cb) { return ca.cardId < cb.cardId ? -1 : 1; });
            foreach (DummyCardData cardData in cards)
            {
                DummyPoker poker = CreatePoker(cardData.cardId);
                if (_seatId != cardData.fromSeatId - 1 && cardData.fromSeatId - 1 < _seatVidList.Length)
                {
                    poker.ShowDummySaveCard(_seatVidList[cardData.fromSeatId - 1]);
                }
                _pokers.Add(poker);
            }
            UpdateCardPosition(anim);
        }

        /// <summary>
        /// Parented with worldPositionStays set to false so the prefab keeps its local layout under
        /// this transform. Only the card equal to _headCardId gets the first-card icon. The caller
        /// must add the card to _pokers and place it.
        /// </summary>
        private DummyPoker CreatePoker(int card)
        {
            GameObject gameObject = GameObject.Instantiate(_pokerPrefab);
            gameObject.SetActive(true);
            DummyPoker poker = new DummyPoker(gameObject.transform);
            poker.transform.SetParent(transform, false);
            poker.Init();
            poker.SetPokerValue(card);
            poker.transform.localScale = _pokerScale;
            poker.CheckDummySpecialCard();
            poker.SeatDummyRegionStatus();
            if (card == _headCardId)
            {
                poker.ShowDummyFirstCardIcon();
            }
            poker.BindTouchEvent(new Action<PokerTouchEvent, int>(OnDummyControllerClick));
            return poker;
        }

        /// <summary>
        /// With anim, each card starts near the origin and moves to its slot in 0.3 s while scaling
        /// to 1.5 times and back in two 0.3 s steps; the THAnim is refreshed after each card's
        /// pulse. Without anim, cards jump to their slots and the THAnim is refreshed once per
        /// card. Sibling index follows list order so that later cards draw on top.
        /// </summary>
        private void UpdateCardPosition(bool anim = false)
        {
            UpdateCardSpacing();
            for (int i = 0; i < _pokers.Count; i++)
            {
                int index = i;
                if (anim)
                {
                    _pokers[index].transform.localPosition = Vector2.one;
                    _pokers[index].transform.DOScale(1.5f * _pokerScale, _movePokerAnimTime).SetEase(Ease.InOutCubic).OnComplete(() =>
                    {
                        _pokers[index].transform.DOScale(_pokerScale, _movePokerAnimTime).SetEase(Ease.OutCubic).OnComplete(() =>
                        {
                            CheckDummyTHAnim();
                        });
                    });
                    _pokers[index].transform.DOLocalMove(GetCardPositionByIndex(index), _movePokerAnimTime);
                    _pokers[index].transform.SetSiblingIndex(index);
                }
                else
                {
                    _pokers[index].transform.localPosition = GetCardPositionByIndex(index);
                    _pokers[index].transform.SetSiblingIndex(index);
                    CheckDummyTHAnim();
                }
            }
        }

        /// <summary>
        /// 110 / count is integer division: 5 cards give 22, 7 give 15, and 12 give 9. Up to 4
        /// cards use 30.
        /// </summary>
        private void UpdateCardSpacing()
        {
            _pokerSpacing = _pokers.Count > 4 ? 110 / _pokers.Count : 30;
        }

        /// <summary>
        /// Here fromSeatId indexes _seatVidList directly. The new card starts transparent, and
        /// _pokers is re-sorted by value so it lands in order. It is placed at its slot 18 units
        /// lower and fades in over 0.3 s. Meanwhile every card waits 0.25 s, pulses to 1.5 times
        /// its scale and back, and slides to its new slot in 0.2 s; the end of each slide
        /// repositions the THAnim and plays "play1".
        /// </summary>
        public void SaveCard(byte card, int fromSeatId)
        {
            var poker = CreatePoker(card);
            poker.transform.GetComponent<CanvasGroup>().alpha = 0;
            if (fromSeatId != _seatId)
            {
                poker.ShowDummySaveCard(_seatVidList[fromSeatId]);
            }
            _pokers.Add(poker);
            _pokers.Sort(delegate (DummyPoker ca, DummyPoker cb) { return ca.GetPokerValue() < cb.GetPokerValue() ? -1 : 1; });
            float time = 0.3f;
            for (int i = 0; i < _pokers.Count; i++)
            {
                int index = i;
                if (_pokers[index].GetPokerValue() == card)
                {
                    _pokers[index].transform.localPosition = GetCardPositionByIndex(index, true);
                    _pokers[index].transform.SetSiblingIndex(index);
                    poker.transform.GetComponent<CanvasGroup>().DOFade(1, time).SetEase(Ease.InSine);
                }
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(0.25f);
                seq.Append(_pokers[index].transform.DOScale(1.5f * _pokerScale, time));
                seq.Append(_pokers[index].transform.DOScale(_pokerScale, time));
                seq.SetEase(Ease.InOutQuad);
                seq.PlayForward();
                _pokers[index].transform.SetSiblingIndex(index);
                _pokers[index].transform.DOLocalMove(GetCardPositionByIndex(index), time - 0.1f).SetEase(Ease.InSine).OnComplete(() =>
                {
                    _dummyTHAnim.transform.LocalPositionX(_pokers.Count * _pokerSpacing * 0.5f - 17.5f);
                    _dummyTHAnim.gameObject.SetActive(true);
                    _dummyTHAnim.AnimationState.SetAnimation(0, "play1", false);
                });
            }
        }

        /// <summary>
        /// ReadyState hides the animation; CreateState plays "play3", and any other state plays
        /// "play2". It is centred on the row: 3 cards at spacing 30 give 3 * 30 * 0.5 - 17.5 =
        /// 27.5.
        /// </summary>
        private void CheckDummyTHAnim()
        {
            if (_state == DummyControllerState.ReadyState)
            {
                _dummyTHAnim.gameObject.SetActive(false);
            }
            else
            {
                string action = _state == DummyControllerState.CreateState ? "play3" : "play2";
                _dummyTHAnim.transform.LocalPositionX(_pokers.Count * _pokerSpacing * 0.5f - 17.5f);
                _dummyTHAnim.gameObject.SetActive(true);
                _dummyTHAnim.AnimationState.SetAnimation(0, action, false);
            }
        }

        /// <summary>
        /// Returns the value of the first card in the list, or 0 when the list is empty; after
        /// SaveCard the list is sorted, so this is the lowest value.
        /// </summary>
        public int GetUniformCardValue()
        {
            if (_pokers.Count > 0)
            {
                return _pokers[0].GetPokerValue();
            }
            return 0;
        }

        public void SetCurrentStatusSaveCard(bool status)
        {
            _isSaveCardPhrase = status;
        }

        public void SetHeadCard(int value)
        {
            _headCard = value;
        }

        /// <summary>
        /// With more than 6 cards, every card except the first gets 5 extra units: 7 cards at
        /// spacing 15 put index 0 at 0, index 1 at 20 and index 2 at 35. A save placement lowers y
        /// to -18.
        /// </summary>
        private Vector3 GetCardPositionByIndex(int index, bool isSaveCard = false)
        {
            UpdateCardSpacing();
            float x = (index != 0 && _pokers.Count > 6) ? index * _pokerSpacing + 5f : index * _pokerSpacing;
            return new Vector3(x, isSaveCard ? -18f : 0, 0);
        }

        /// <summary> 显示牌背/遮罩 </summary>
        public void ShowPokerCover()
        {
            _alreadyShowCovered = true;
            foreach (var poker in _pokers)
            {
                poker.ShowPokerCover();
            }
        }

        /// <summary> 隐藏牌背/遮罩 </summary>
        public void HidePokerCover()
        {
            _alreadyShowCovered = false;
            foreach (var poker in _pokers)
            {
                poker.HidePokerCover();
            }
        }

        /// <summary> 获取列表数据 </summary>
        public DummyCardListData GetDummyCardList()
        {
            // Builds a fresh snapshot on each call; only cardId is filled in.
            DummyCardListData dummyCardList = new DummyCardListData();
            dummyCardList.cardCount = _pokers.Count;
            dummyCardList.cards = new List<DummyCardData>();
            for (int i = 0; i < _pokers.Count; i++)
            {
                dummyCardList.cards.Add(new DummyCardData { cardId = _pokers[i].GetPokerValue() });
            }
            return dummyCardList;
        }

        /// <summary> 拿牌 </summary>
        private void OnDummyControllerClick(PokerTouchEvent evt, int value)
        {
            CDebug.Log(DebugType.Log, "[DummyController OnDummyControllerClick] {0} {1} {2}", _dummyId, _alreadyShowCovered, _isSaveCardPhrase);
            if (evt.name != "click") return;
            // Taps do nothing while the row is covered or outside the save phase.
            if (_alreadyShowCovered || !_isSaveCardPhrase) return;
            // The tapped card's value is not used; the callback always receives _dummyId, and a
            // null callback is skipped.
            _saveCallback?.Invoke(_dummyId);
        }
    }
}
