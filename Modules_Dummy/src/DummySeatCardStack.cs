/*
 * Draws one seat's hand as a row of card-back images under "poker_list_node", with a count label
 * and an alarm animation. _pokers keeps the card transforms in left-to-right order, and every add
 * or remove ends in UpdateCardSpacing, which refits the row into a fixed width. _show2QStatus
 * records whether the special 2 and Q cards are face-up in the leftmost slots. Those slots get
 * fixed offsets, and the other cards share the width that is left. Dealing runs as a coroutine on
 * UIDummy. Animated moves use DOTween, and some list changes happen only in tween completion
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Dummy
{
    public class DummySeatCardStack
    {
        private Text _seatCardNumLabel;
        private Transform _seatCardParent;
        private Sprite _cardBackSprite;
        private Sprite _specialCard2Sprite;
        private Sprite _specialCardQSprite;
        private SkeletonGraphic _alarmAnim;
        private float _pokerSpacing;
        private bool _hideClock;
        private bool _hideCardCountAfterDraw;
        private Coroutine _dealCardDelayHandle;

        private Transform _stackTransform;

        public Transform transform
        {
            get { return _stackTransform; }
            set { _stackTransform = value; }
        }

        public GameObject gameObject => transform.gameObject;

        /// <summary>
        /// Row order matters: when special cards are shown, index 0 (and index 1 when both are
        /// shown) are their slots.
        /// </summary>
        private List<Transform> _pokers = new List<Transform>();
        private float _movePokerAnimTime = 0.3f;
        /// <summary>
        /// Left edge of the row; 53f, used elsewhere, is the x where cards spawn and where
        /// discarded cards slide to.
        /// </summary>
        private float _pokerStartX = -24f;
        private float _2qPokerSpacing = 13f;
        /// <summary>
        /// Card values that PlayerReconnectShow2Q and GetDiscardIndex compare against to spot the
        /// special 2 and Q.
        /// </summary>
        private int _dummySpecialCard2 = 34;
        private int _dummySpecialCardQ = 76;
        private DummyShowStatus _show2QStatus = DummyShowStatus.NotShow2Q;

        public DummySeatCardStack(Transform t)
        {
            _stackTransform = t;
            Init();
        }

        public void Init()
        {
            _seatCardNumLabel = transform.Find("card_count_label").GetComponent<Text>();
            _seatCardParent = transform.Find("poker_list_node");
            _alarmAnim = transform.Find("alarm_anim").GetComponent<SkeletonGraphic>();
            // An ObjectCache on the same transform must supply all three sprites by these names.
            ObjectCache cache = transform.GetComponent<ObjectCache>();
            _cardBackSprite = cache.GetSprite("card_back_bg_small");
            _specialCard2Sprite = cache.GetSprite("card_dummy_special_2");
            _specialCardQSprite = cache.GetSprite("card_dummy_special_q");
        }

        public void ShowCards(uint cardNum, List<int> cardList = null)
        {
            // Rebuilds the row from scratch with no animation; cardList only marks which of the
            // first cards show a special face.
            ClearCards();
            _pokers.Clear();
            CreateCard(cardNum, false, 0f);
            SetCardNumLabel((int)cardNum);
            PlayerReconnectShow2Q(cardList);
        }

        private void CreateCard(uint cardNum, bool anim = false, float animTime = 0f)
        {
            // Per-card refit duration used after a dealt card lands; it falls back to 0.15s.
            float time = animTime > 0f ? animTime : 0.15f;
            for (int i = 0; i < cardNum; i++)
            {
                GameObject card = new GameObject("card");
                Image image = card.AddComponent<Image>();
                card.AddComponent<CanvasGroup>();
                card.transform.SetParent(_seatCardParent, false);
                card.transform.LocalPositionX(53f);
                image.sprite = _cardBackSprite;
                image.SetNativeSize();
                image.gameObject.layer = Layers.UI;
                _pokers.Add(card.transform);
                if (anim)
                {
                    card.transform.LocalPositionX(53f);
                    // The target uses the spacing from the last refit, and each OnComplete then
                    // refits the whole row, so earlier cards shift as later ones arrive.
                    card.transform.DOLocalMoveX(_pokerStartX + _pokers.Count * _pokerSpacing, _movePokerAnimTime)
                        .SetDelay(i * 0.05f)
                        .OnComplete(() => { UpdateCardSpacing(_pokers.Count, true, time); });
                }
                else
                {
                    UpdateCardSpacing(_pokers.Count, false, 0f);
                }
            }
        }

        private void UpdateCardSpacing(int cardNum, bool isAnim = false, float animTime = 0f)
        {
            // The row always fits in 90 units less one card width, so 57 units are shared by the
            // card offsets.
            float totalWidth = 90f;
            float cardWidth = 33f;
            Update2QCardPosition();
            // Worked cases: with no specials and 6 cards, spacing is 57/6 = 9.5, so x runs -24,
            // -14.5, … 23.5. With 3 or fewer cards, spacing is 13. With both specials and 8 cards,
            // the rest start at 2 with spacing (57-26)/8 = 3.875.
            float startX = _show2QStatus == DummyShowStatus.Show2QLeft2Q
                ? _pokerStartX + _2qPokerSpacing * 2f
                : _pokerStartX + _2qPokerSpacing;
            startX = _show2QStatus == DummyShowStatus.NotShow2Q ? _pokerStartX : startX;
            int specialCount = _show2QStatus == DummyShowStatus.Show2QLeft2Q ? 2 : 1;
            specialCount = _show2QStatus == DummyShowStatus.NotShow2Q ? 0 : specialCount;
            _pokerSpacing = cardNum > 3 ? (totalWidth - cardWidth) / cardNum : 13f;
            _pokerSpacing = _show2QStatus == DummyShowStatus.NotShow2Q
                ? _pokerSpacing
                : (totalWidth - cardWidth - _2qPokerSpacing * specialCount) / cardNum;
            // The loop skips the special slots, which Update2QCardPosition has already pinned.
            for (int i = specialCount; i < _pokers.Count; i++)
            {
                float posX = startX + (i - specialCount) * _pokerSpacing;
                if (isAnim)
                {
                    _pokers[i].DOLocalMoveX(posX, animTime > 0f ? animTime : 0.1f);
                }
                else
                {
                    _pokers[i].LocalPositionX(posX);
                }
            }
        }

        private void PlayerReconnectShow2Q(List<int> list)
        {
            if (list != null)
            {
                // List position i maps to _pokers[i], so _pokers must hold at least as many cards
                // as the list.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == _dummySpecialCard2)
                    {
                        _pokers[i].GetComponent<Image>().sprite = _specialCard2Sprite;
                        // A two-entry list means both specials are shown; otherwise the status
                        // records which single one remains face-up.
                        _show2QStatus = list.Count == 2 ? DummyShowStatus.Show2QLeft2Q : DummyShowStatus.Show2QLeft2;
                    }

                    if (list[i] == _dummySpecialCardQ)
                    {
                        _pokers[i].GetComponent<Image>().sprite = _specialCardQSprite;
                        _show2QStatus = list.Count == 2 ? DummyShowStatus.Show2QLeft2Q : DummyShowStatus.Show2QLeftQ;
                    }
                }
            }

            UpdateCardSpacing(_pokers.Count, false, 0f);
        }

        /// <summary>
        /// Needs at least two cards in the row: the first two get the 2 and Q faces, and the rest
        /// slide right.
        /// </summary>
        public void PlayerShow2QAnim()
        {
            _show2QStatus = DummyShowStatus.Show2QLeft2Q;
            _pokers[0].GetComponent<Image>().sprite = _specialCard2Sprite;
            _pokers[1].GetComponent<Image>().sprite = _specialCardQSprite;
            UpdateCardSpacing(_pokers.Count, true, 0f);
        }

        private void Update2QCardPosition()
        {
            if (_pokers.Count <= 0)
            {
                return;
            }

            // Card 0 is pinned at the row start in every status; SetNativeSize resizes it to its
            // current sprite, special or back.
            _pokers[0].LocalPositionX(_pokerStartX);
            _pokers[0].GetComponent<Image>().SetNativeSize();
            if (_show2QStatus == DummyShowStatus.Show2QLeft2Q && _pokers.Count > 1)
            {
                _pokers[1].LocalPositionX(_pokerStartX + _2qPokerSpacing);
                _pokers[1].GetComponent<Image>().SetNativeSize();
            }
        }

        public void DealCards(uint cardNum)
        {
            _dealCardDelayHandle = UIDummy.StartCoroutine(DealCardsDelayTime(cardNum));
        }

        private IEnumerator DealCardsDelayTime(uint num)
        {
            // 1.5 seconds are split across the deal, so 3 cards arrive 0.5s apart; the same
            // interval becomes each card's refit time.
            float time = 1.5f / num;
            while (num != 0)
            {
                yield return new WaitForSeconds(time);
                CreateCard(1, true, time);
                num--;
                if (num == 0)
                {
                    // The count label updates only once, after the final card.
                    StopDealyHandle();
                    SetCardNumLabel(_pokers.Count);
                }
            }
        }

        private void StopDealyHandle()
        {
            if (_dealCardDelayHandle != null)
            {
                UIDummy.StopCoroutine(_dealCardDelayHandle);
                _dealCardDelayHandle = null;
            }
        }

        public void AddCards(uint cardNum)
        {
            CreateCard(cardNum, true, 0f);
            // The label is correct at once because CreateCard adds each card to _pokers before its
            // tween starts.
            SetCardNumLabel(_pokers.Count);
        }

        /// <summary>
        /// A single card that matches a shown special card is taken from its own slot. Otherwise
        /// cards are taken from the end of the row, and a special card among several is taken from
        /// its own slot first.
        /// </summary>
        public void RemoveCards(int[] cards, bool isAnim = true)
        {
            int discardIndex = GetDiscardIndex(cards);
            int removeCount = cards.Length;
            if (discardIndex >= 0 && cards.Length == 1)
            {
                RemoveOneCard(discardIndex, true);
                // Count-1 is used because the animated removal deletes the list entry only when
                // its tween completes.
                SetCardNumLabel(_pokers.Count - 1);
            }
            else
            {
                if (discardIndex >= 0 && cards.Length > 1)
                {
                    RemoveOneCard(discardIndex, false);
                    removeCount--;
                }

                // Count is read after any special-card removal, so that card is not taken twice.
                // Example: 6 cards, 2 removed: i=5 is destroyed at once and i=4 animates, leaving
                // 4.
                int count = _pokers.Count;
                int remainCount = count - removeCount;
                for (int i = count - 1; i >= remainCount; i--)
                {
                    RemoveOneCard(i, i == remainCount);
                }

                SetCardNumLabel(remainCount);
            }
        }

        private void RemoveOneCard(int index, bool isAnim = true)
        {
            // Out-of-range indices are ignored.
            if (index >= _pokers.Count)
            {
                return;
            }

            if (isAnim)
            {
                float duration = 0.4f;
                // The list entry is removed only when the 0.4s slide ends, so the row still counts
                // this card until then.
                _pokers[index].DOLocalMoveX(53f, duration).OnComplete(() =>
                {
                    Object.Destroy(_pokers[index].gameObject);
                    _pokers.RemoveAt(index);
                    UpdateCardSpacing(_pokers.Count, false, 0f);
                });
                // Fading starts at 0.2s and ends with the slide, while the card grows to 1.2x.
                _pokers[index].GetComponent<CanvasGroup>().DOFade(0f, duration - 0.2f).SetDelay(0.2f);
                _pokers[index].DOScale(Vector3.one * 1.2f, duration);
            }
            else
            {
                // The card is destroyed in the same frame, so this move never shows.
                _pokers[index].LocalPositionX(_pokers.Count * _pokerSpacing);
                Object.Destroy(_pokers[index].gameObject);
                _pokers.RemoveAt(index);
                UpdateCardSpacing(_pokers.Count, false, 0f);
            }
        }

        public void HideAlarm()
        {
            _alarmAnim.gameObject.SetActive(false);
            // The flag stops SetCardNumLabel from showing the alarm again until ClearCards resets
            // it.
            _hideClock = true;
        }

        public void HideCardCountAfterDraw()
        {
            _seatCardNumLabel.text = "";
            // The flag keeps SetCardNumLabel from showing the count label until ClearCards resets
            // it.
            _hideCardCountAfterDraw = true;
        }

        public void SetCardsNum(uint num)
        {
            if (num > _pokers.Count)
            {
                CreateCard(num - (uint)_pokers.Count, false, 0f);
            }
            else if (num < _pokers.Count)
            {
                // The filler value matches neither special card, so GetDiscardIndex returns -1 and
                // cards come off the end. Example: 7 cards set to 5 removes the last two.
                int[] cards = new int[_pokers.Count - num];
                for (int i = 0; i < _pokers.Count - num; i++)
                {
                    cards[i] = 50;
                }

                RemoveCards(cards, true);
            }

            SetCardNumLabel((int)num);
        }

        public void SetCardNumLabel(int num)
        {
            // With zero cards, only the text is cleared; the label's and the alarm's active states
            // stay as they were.
            if (num == 0)
            {
                _seatCardNumLabel.text = "";
            }
            else
            {
                _seatCardNumLabel.text = num.ToString();
                // The count label shows at 4 or more cards and the alarm at 1 to 3, unless hidden
                // by their flags.
                _seatCardNumLabel.gameObject.SetActive(num >= 4 && !_hideCardCountAfterDraw);
                _alarmAnim.gameObject.SetActive(num < 4 && !_hideClock);
            }
        }

        private int GetDiscardIndex(int[] cards)
        {
            int index = -1;
            if (_show2QStatus == DummyShowStatus.NotShow2Q)
            {
                return index;
            }

            // This also advances _show2QStatus, so each removal must call it only once. Example:
            // with both shown, {76} returns 1 and leaves Show2QLeft2; a later {34} returns 0 and
            // leaves NotShow2Q.
            foreach (int card in cards)
            {
                bool isSpecial = card == _dummySpecialCard2 || card == _dummySpecialCardQ;
                if (_show2QStatus == DummyShowStatus.Show2QLeft2Q && isSpecial)
                {
                    index = card == _dummySpecialCard2 ? 0 : 1;
                    _show2QStatus = index == 0 ? DummyShowStatus.Show2QLeftQ : DummyShowStatus.Show2QLeft2;
                }
                else if ((_show2QStatus == DummyShowStatus.Show2QLeftQ || _show2QStatus == DummyShowStatus.Show2QLeft2) && isSpecial)
                {
                    index = 0;
                    _show2QStatus = DummyShowStatus.NotShow2Q;
                }
            }

            return index;
        }

        public void ClearCards()
        {
            // The deal coroutine stops first so it cannot add cards to the cleared row.
            StopDealyHandle();
            foreach (Transform poker in _pokers)
            {
                Object.Destroy(poker.gameObject);
            }

            _pokers.Clear();
            _seatCardNumLabel.text = "";
            // Status and hide flags reset, so the next hand starts with no specials and a visible
            // label and alarm.
            _show2QStatus = DummyShowStatus.NotShow2Q;
            _hideCardCountAfterDraw = false;
            _hideClock = false;
            _alarmAnim.gameObject.SetActive(false);
        }
    }
}
