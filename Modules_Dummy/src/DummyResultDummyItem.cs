/*
 * Lays out one group of cards as scaled poker instances in a centred row, with the group's score.
 * BindData sorts the cards by id, clones the poker prefab once per card under this transform and
 * covers cards whose source seat differs from the given seat. It then spaces the row to fit the
 * node width.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Transform = UnityEngine.Transform;

namespace Modules_Dummy
{
    public class DummyResultDummyItem
    {
        public Transform transform { get => _dummyTransform; set => _dummyTransform = value; }
        public GameObject gameObject => transform.gameObject;

        private Text _scoreLabel;
        private GameObject _pokerPrefab;
        private float _nodeMaxWidth = 90f;
        private float _pokerSpacing = 30;
        private float _pokerY = 12;
        private float _pokerStatrX = -27.5f;
        private Vector3 _pokerScale = new Vector3(0.34f, 0.34f, 0.34f);
        private List<DummyPoker> _pokers = new List<DummyPoker>();
        private Transform _dummyTransform;

        public DummyResultDummyItem(Transform t, GameObject pokerPrefab)
        {
            _dummyTransform = t;
            _pokerPrefab = pokerPrefab;
        }

        public void BindData(DummyCardListData agr, int seatId, int handCardId, bool isMainItem = false)
        {
            // A main item uses 110. Otherwise the current width is kept, so an instance once bound
            // as main stays at 110 on later binds.
            _nodeMaxWidth = isMainItem ? 110f : _nodeMaxWidth;
            _scoreLabel = transform.Find("score_label").GetComponent<Text>();
            // Sorts the caller's card list in place by cardId, ascending. The comparer never
            // returns 0, so equal ids end up in no defined order.
            agr.cards.Sort((DummyCardData ca, DummyCardData cb) => { return ca.cardId < cb.cardId ? -1 : 1; });
            foreach (var item in agr.cards)
            {
                var pokeritem = GameObject.Instantiate(_pokerPrefab);
                pokeritem.SetActive(true);
                var poker = new DummyPoker(pokeritem.transform);
                poker.transform.SetParent(transform, false);
                poker.Init();
                poker.SetPokerValue(item.cardId);
                poker.transform.localScale = _pokerScale;
                poker.transform.LocalPositionY(_pokerY);
                // fromSeatId is compared after subtracting one. With seatId 2, only cards whose
                // fromSeatId is 3 stay uncovered.
                if (seatId != (item.fromSeatId - 1)) poker.ShowPokerCover();
                poker.CheckDummySpecialCard();
                _pokers.Add(poker);
            }
            UpdatePokerPosition();
            // Positive scores get "+", as 7 gives "+7". Any other value gets "-" put in front of
            // its text, so 0 gives "-0".
            _scoreLabel.text = agr.score > 0 ? "+" + agr.score : "-" + agr.score;
        }

        private void UpdatePokerPosition()
        {
            // Up to 4 cards use a spacing of 20. For more, the width minus 33 is shared out: 6
            // cards in 90 give (90 - 33) / 6 = 9.5.
            _pokerSpacing = _pokers.Count > 4 ? (_nodeMaxWidth - 33) / _pokers.Count : 20;
            // Centres the row on x = 0. For 3 cards 20 apart the start is (1.5 - 0.5) * -20 = -20,
            // giving x = -20, 0 and 20.
            _pokerStatrX = ((_pokers.Count / 2f) - 0.5f) * -_pokerSpacing;
            for (var i = 0; i < _pokers.Count; i++)
            {
                _pokers[i].transform.LocalPositionX(_pokerStatrX + _pokerSpacing * i);
            }
        }
    }
}
