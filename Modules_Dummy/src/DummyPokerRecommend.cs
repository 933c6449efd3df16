/*
 * Suggests card groupings from integer-coded cards, where the high bits give the suit and the low
 * four bits give the rank. Each create or lay request clears shared state, then fills one rank
 * index and four suit indexes with the same card records, then sorts the suit lists. It then
 * collects same-rank groups of three or more, and suit runs of three or more consecutive values.
 * Separately, it finds single own cards that extend an already laid group. Init must run first,
 * because the suit lists exist only after it.
 */
using System;
using System.Collections.Generic;

namespace Modules_Dummy {
    public class DummyPokerRecommend : Singleton<DummyPokerRecommend> {
        public int _fromTypePublic = 0;
        public int _fromTypeSelf = 1;
        /// <summary>
        /// Maps rank (1 to 13) to every card of that rank, whatever the suit. Entries are created
        /// on demand and dropped on reset.
        /// </summary>
        Dictionary<int, List<DummyPokerSuitData>> _pokerValueLists = new Dictionary<int, List<DummyPokerSuitData>>();
        /// <summary>
        /// Holds one list per suit. The four keys are added only by Init, and later steps index
        /// these keys directly.
        /// </summary>
        Dictionary<DummyPokerType, List<DummyPokerSuitData>> _pokerSuitLists = new Dictionary<DummyPokerType, List<DummyPokerSuitData>>();
        List<List<DummyPokerSuitData>> _createCardLists = new List<List<DummyPokerSuitData>>();
        List<List<DummyPokerSuitData>> _layCardList = new List<List<DummyPokerSuitData>>();
        public void Init() {
            _pokerSuitLists[DummyPokerType.Diamond] = new List<DummyPokerSuitData>();
            _pokerSuitLists[DummyPokerType.Club] = new List<DummyPokerSuitData>();
            _pokerSuitLists[DummyPokerType.Heart] = new List<DummyPokerSuitData>();
            _pokerSuitLists[DummyPokerType.Spade] = new List<DummyPokerSuitData>();
        }

        /// <summary>
        /// 计算需要牌
        /// </summary>
        public List<List<DummyPokerSuitData>> CalCreatePokerRecommend(List<int> publicPokers, List<int> selfPokers) {
            // The returned list is this shared field. A later create or lay request clears it, so
            // callers holding the result see it emptied.
            ResetPokerRecommend();
            _createCardLists.Clear();
            if (selfPokers.Count > 0) {
                ClassifyPokers(publicPokers, _fromTypePublic);
                ClassifyPokers(selfPokers, _fromTypeSelf);
                SortSuitLists();
                CheckIfCanCreateCardByValue();
                CheckIfHasStraightInList((startIndex, count, list) => {
                    List<DummyPokerSuitData> suitList = new List<DummyPokerSuitData>();
                    // count is the number of consecutive steps, so the run has count + 1 cards.
                    // For example, startIndex 0 and count 2 take list items 0, 1 and 2.
                    for (int i = startIndex; i < startIndex + count + 1; i++)
                    {
                        if (i < list.Count)
                        {
                            suitList.Add(list[i]);
                        }
                    }
                    // A run is suggested only if it mixes table cards with own cards.
                    if(CheckListPokerFromDifferentPokerList(suitList))
                    {
                        PushToCreateCardList(suitList);
                    }
                });
            }
            return _createCardLists;
        }

        /// <summary>
        /// 检查是否有牌可以放下
        /// </summary>
        void CheckIfCanCreateCardByValue() {
            // A rank group is pushed whole, so four matching cards give one suggestion of four,
            // not several of three.
            foreach (var kv in _pokerValueLists) {
                var list = kv.Value;
                if (list.Count >= 3) {
                    if (CheckListPokerFromDifferentPokerList(list)) {
                        PushToCreateCardList(list);
                    }
                }
            }
        }

        /// <summary>
        /// 列表中的牌是否来自不同的牌池
        /// </summary>
        bool CheckListPokerFromDifferentPokerList(List<DummyPokerSuitData> list)
        {
            bool flageCommonPoker = false;
            bool flageOwnPoker = false;
            foreach(var item in list)
            {
                if(item.fromType == _fromTypePublic)
                {
                    flageCommonPoker = true;
                }
                if(item.fromType == _fromTypeSelf)
                {
                    flageOwnPoker = true;
                }
            }
            // True only when at least one table card and at least one own card are present. An
            // empty list gives false.
            if(flageCommonPoker && flageOwnPoker)
            {
                return true;
            }
            return false;
        }
        void PushToCreateCardList(List<DummyPokerSuitData> list)
        {
            _createCardLists.Add(list);
        }

        void ClassifyPokers(List<int> pokerValueList, int type) {
            for (int i = 0; i < pokerValueList.Count; i++) {
                int index = i;
                // index is the card's position in its source list, so fromType plus index locate
                // the original card. The same record object goes into both indexes.
                DummyPokerSuitData pokerSuitData = new DummyPokerSuitData() { fromType = type, index = index, value = pokerValueList[index] };
                int suit = GetPokerSuit(pokerValueList[index]);
                int num = GetPokerNum(pokerValueList[index]);
                if (!_pokerValueLists.ContainsKey(num)) {
                    _pokerValueLists[num] = new List<DummyPokerSuitData>();
                }
                _pokerValueLists[num].Add(pokerSuitData);
                // The suit is taken from the high bits and shifted down by one, so suit 1 becomes
                // enum value 0.
                _pokerSuitLists[(DummyPokerType)(suit - 1)].Add(pokerSuitData);
            }
        }

        /// <summary>
        /// 计算选取牌
        /// </summary>
        public List<List<DummyPokerSuitData>> CalLayPokerRecommend(List<int> selfPokers) {
            ResetPokerRecommend();
            _layCardList.Clear();
            // Fewer than three own cards cannot form a group, so nothing is classified and an
            // empty result is returned.
            if (selfPokers.Count >= 3) {
                ClassifyPokers(selfPokers, _fromTypeSelf);
                SortSuitLists();
                CheckIfCanLayCard();
            }
            return _layCardList;
        }

        void CheckIfCanLayCard() {
            foreach (var kv in _pokerValueLists) {
                var list = kv.Value;
                if (list.Count >= 3) {
                    PushToLayCardList(list);
                }
            }
            // Runs are found after rank groups, so one card can appear in both a rank group and a
            // run.
            CheckIfHasStraightInList((startIndex, count, list) => {
                List<DummyPokerSuitData> suitList = new List<DummyPokerSuitData>();
                for (int i = startIndex; i < startIndex + count + 1; i++) {
                    if (i < list.Count) {
                        suitList.Add(list[i]);
                    }
                }
                PushToLayCardList(suitList);
            });
        }

        void PushToLayCardList(List<DummyPokerSuitData> list) {
            _layCardList.Add(list);
        }

        /// <summary>
        /// 计算储存的牌
        /// </summary>
        public List<DummySavePokerData> CalSavePokerRecommend(List<List<DummyCardListData>> dummyRegions, List<int> selfPokers) {
            List <DummySavePokerData > list = new List<DummySavePokerData>();
            for (int i = 0; i < dummyRegions.Count; i++) {
                int regionIndex = i;
                // Empty regions are skipped. For each own card and each laid group, the card is
                // tested as an addition to that group.
                if (dummyRegions[regionIndex].Count > 0) {
                    //遍历自己的牌
                    foreach (var pokerValue in selfPokers) {
                        for (int j = 0; j < dummyRegions[regionIndex].Count; j++) {
                            int dummyIndex = j;
                            //获取已经摆放的牌数据
                            List<DummyCardData> dummyCards = dummyRegions[regionIndex][dummyIndex].cards;
                            List<int> checkList = new List<int>();
                            for (int k = 0; k < dummyCards.Count; k++) {
                                checkList.Add(dummyCards[k].cardId);
                            }
                            //添加自己的牌
                            checkList.Add(pokerValue);
                            //判断是否是合
                            if (IsStraight(checkList.ToArray()) || IsTong(checkList.ToArray())) {
                                list.Add(new DummySavePokerData() {
                                    regionId = regionIndex,
                                    dummyId = dummyIndex,
                                    pokerValue = pokerValue
                                });
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 花色列表排序
        /// </summary>
        void SortSuitLists() {
            // Sorting ascending by full value is required before CheckIfHasStraightInList, which
            // only compares neighbours.
            foreach (var suitList in _pokerSuitLists) {
                var list = suitList.Value;
                list.Sort((a, b) => {
                    return a.value < b.value ? -1 : 1;
                });
            }
        }

        /// <summary>
        /// 花色列表是否有序数列
        /// </summary>
        public void CheckIfHasStraightInList(Action<int, int, List<DummyPokerSuitData>> callback) {
            foreach (var suitList in _pokerSuitLists) {
                var list = suitList.Value;
                // A suit needs at least three cards to hold a run.
                if (list.Count > 2) {
                    int startIndex = 0;
                    int theSameCount = 0;
                    for (int i = 0; i < list.Count; i++) {
                        // At the last card no next pair exists, so any pending run of at least two
                        // steps (three cards) is reported here.
                        if (i >= list.Count - 1) {
                            if(theSameCount >= 2)
                            {
                                callback?.Invoke(startIndex, theSameCount, list);
                            }
                            break;
                        }
                        // Values compare whole codes, but the suit bits are equal within one suit,
                        // so this tests rank steps. Equal values break a run.
                        if (list[i].value + 1 == list[i + 1].value) {
                            // startIndex is set only at the first step of a run. For values 3, 4,
                            // 5, 9 it stays 0 while the count reaches 2.
                            startIndex = theSameCount == 0 ? i : startIndex;
                            theSameCount++;
                            continue;
                        }
                        else {
                            // A break closes the run; it is reported only if it spanned three or
                            // more cards.
                            if(theSameCount >= 2)
                            {
                                callback?.Invoke(startIndex, theSameCount, list);
                            }
                            startIndex = 0;
                            theSameCount = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 某一系列的牌是否为顺
        /// </summary>
        public bool IsStraight(int[] cards) {
            if (cards.Length < 3) {
                return false;
            }
            List<int> list = new List<int>();
            foreach (var item in cards) {
                list.Add(item);
            }
            // Sorting a copy leaves the caller's array untouched. Because raw codes are compared,
            // cards of different suits differ in the high bits and fail the step test. For
            // example, 0x13, 0x14, 0x15 pass, but 0x13, 0x24, 0x25 fail.
            list.Sort((a, b) => {
                return a < b ? -1 : 1;
            });
            for (int i = 0; i < list.Count - 1; i++) {
                if (list[i] + 1 != list[i + 1]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 某一系列的牌是否为同
        /// </summary>
        public bool IsTong(int[] cards) {
            // Only three or four cards count. Adding a card to a four-card group gives five, which
            // fails.
            if (cards.Length != 3 && cards.Length != 4) {
                return false;
            }
            for (int i = 0; i < cards.Length - 1; i++) {
                // Comparing each neighbour's rank is enough, because equality chains through the
                // whole array.
                if (GetPokerNum(cards[i]) != GetPokerNum(cards[i + 1])) {
                    return false;
                }
            }
            return true;
        }

        public void ResetPokerRecommend() {
            _layCardList.Clear();
            _createCardLists.Clear();
            // The suit lists are emptied but kept, so the keys created by Init survive. The rank
            // index itself is cleared.
            foreach (var item in _pokerSuitLists) {
                item.Value.Clear();
            }
            _pokerValueLists.Clear();

        }

        public static int GetPokerSuit(int value) {
            return value >> 4;
        }

        public static int GetPokerNum(int value) {
            // The low four bits can reach 15. Values above 13 wrap down by 13, so 14 maps to 1 and
            // 15 maps to 2.
            int num = value & 0x0f;
            if (num > 13)
                num -= 13;
            return num;
        }
    }
}
