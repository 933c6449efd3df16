/*
 * Drives the row of public cards and the face-down draw stack on a Unity card table, and uses
 * DOTween for every move and fade. A host builds it with a root transform and a card prefab, then
 * calls Init to find the stack label and create 52 stack cards. It then feeds server state through
 * ShowFirstCard, ShowAllPublicCards or CheckPublicCards, and each turn through AddCardAnim,
 * RequestCardAnim and TakeCardAnim. The _pokers list is the ordered row; UpdateCardPosition lays
 * it out and records each card's rest position in _pokerPosList, which the selection methods read
 * to raise or lower cards. Each row card reports its clicks back through OnDummyControllerClick.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Dummy
{
    /// <summary>
    /// Dummy公共牌齐把的主控制脚本
    /// </summary>
    public class DummyPublicCardController
    {
        /// <summary>
        /// 剩余公共牌的显示
        /// </summary>
        private Text _publicCardStackLable;

        /// <summary>
        /// 剩余公共牌堆的node
        /// </summary>
        private Transform _publicCardStackNode;

        /// <summary>
        /// 公共牌prefab
        /// </summary>
        private GameObject _pokerPrefad;

        /// <summary>
        /// 是否在播放公共牌动画
        /// </summary>
        private bool _Playing;

        /// <summary>
        /// 当前公共牌控制类型
        /// </summary>
        DummyControlPanelStart _currentStatus;
        
        //公共牌数据
        private List<DummyPublicPokerData> _pokers = new List<DummyPublicPokerData>();
        //开始显示公共牌发牌区域的x轴位置
        private float _pokerStartX = -348f;
        //公共牌之间的间距
        private float _pokerSpacing = 66f;
        //公共牌的缩放比例
        private float _pokerScale = 0.66f;
        //动画播放的时候的x位移
        private float _pokerPlayAnimX = 200f;
        //发牌后剩余牌区域的第一张公共牌位置
        private Vector3 _firstPokerPos = new Vector3(-422f, 0, 0);
        //发牌的时候，公共牌移动动画的时间
        private float _pokerMoveAnimTime = 0.25f;
        //公共牌node的最大宽度
        private float _pokerNodeMaxWidth = 740f;
        //公共牌对应的位置
        private Dictionary<int, Vector3> _pokerPosList = new Dictionary<int, Vector3>();

        //剩余牌堆数据
        private List<DummyPoker> _dealPokers = new List<DummyPoker>();

        /// <summary>
        /// 是否已点击过
        /// </summary>
        private bool _isPlayAnim;

        /// <summary>
        /// 记录服务器下发的最后一张牌，服务器会根据这张牌确定对应花色所剩牌的数量
        /// </summary>
        private int _headCardId;
        
        //公共牌的根节点 主要控制公共牌的手动和自动
        private Transform _pokerTransform;

        /// <summary>
        /// Only stores the root and the prefab; the stack label and the 52 stack cards do not exist
        /// until Init runs, so Init must come before any other call.
        /// </summary>
        public DummyPublicCardController(Transform t, GameObject pokerPrefab)
        {
            _pokerTransform = t;
            _pokerPrefad = pokerPrefab;
        }

        public Transform transform
        {
            get { return _pokerTransform; }
            set { _pokerTransform = value; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }
        
        /// <summary>
        /// 初始化公共牌控制脚本
        /// </summary>
        public void Init()
        {
            // Both lookups expect children named card_stack_bg and card_stack_label under the
            // root, and later stack updates use these fields directly.
            _publicCardStackNode = transform.Find("card_stack_bg");
            _publicCardStackLable = _publicCardStackNode.Find("card_stack_label").GetComponent<Text>();
            // Builds all 52 face-down stack cards once; every later stack change only shows, hides
            // or moves these same objects.
            CreateDealPoker();
        }

        /// <summary>
        /// 自动齐把情况下的初始化显示
        /// </summary>
        /// <param name="agr">数据类</param>
        public void SetAutoCompleteStatus(DummyAutoHuData agr)
        {
            // Listed self cards are flagged as selected and uncovered but not raised, because
            // SelectPokerByValue starts no move tween.
            foreach (var item in agr.selfPublicCards)
            {
                SelectPokerByValue(item);
            }
            
            // Runs after the selection loop, so for a card named in both lists its cover call is
            // the last one applied.
            foreach (var item in agr.eatPublicCards)
            {
                ShowPokerCoverByValue(item);
            }
        }

        /// <summary>
        /// 取消自动齐把后重置公共牌为手动齐把的状态
        /// </summary>
        public void CancelAutoComplete()
        {
            // Each running tween is killed before UnselectPoker starts a new 0.1 s move back to
            // the rest height stored in _pokerPosList.
            foreach (var item in _pokers)
            {
                if (null != item.action)
                {
                    item.action.Kill();
                    item.action = null;
                }

                UnselectPoker(item, item.value);
                item.poker.HidePokerCover();
            }
        }

        /// <summary>
        /// 翻开明牌
        /// </summary>
        /// <param name="card">明牌服务器索引</param>
        public void ShowFirstCard(int card, int heapLeftCount)
        {
            // Set before CreatePoker, which compares each card against _headCardId to decide
            // whether to add the first-card icon.
            _headCardId = card;
            var pokerItem = CreatePoker(card);
            _pokers.Add(new DummyPublicPokerData
            {
                poker = pokerItem,
                value = card
            });

            // Shows the full 52-card stack so that the deal-out below can hide cards from the top
            // down.
            ResetDealPoskers(true);

            // The top cards, from index 51 down to heapLeftCount, disappear one after another
            // within 1.5 s; for example, heapLeftCount 32 gives count 20 and playTime 0.075, so
            // index 32 hides at 19 × 0.075 = 1.425 s.
            int count = 52 - heapLeftCount;
            var playTime = 1.5f / count;
            for (int i = 51; i >= heapLeftCount; i--)
            {
                var index = i;
                if (_dealPokers.Count > index)
                {
                    // A zero-length fade with a delay works as a timer; its callback hides this
                    // stack card when its turn comes.
                    _dealPokers[index].transform.GetComponent<CanvasGroup>().DOFade(0, 0)
                        .SetDelay((51 - index) * playTime).OnComplete(() =>
                        {
                            _dealPokers[index].Hide();

                            // Only the last card hidden, which is the new top of the remaining
                            // stack, starts the reveal of the first card.
                            if (index == heapLeftCount)
                            {
                                UpdateCardPosition();

                                pokerItem.transform.localPosition = _dealPokers[index].transform.localPosition;
                                pokerItem.CheckDummySpecialCard();
                                pokerItem.transform.GetComponent<CanvasGroup>().alpha = 1;

                                UpdateCardStackNodeStatus();

                                // Offsets the card from the stack card by half its scaled size,
                                // 101 × 0.66 × 0.5 = 33.33 right and 135 × 0.66 × 0.5 = 44.55
                                // down, before it flies to _pokerStartX over 0.7 s.
                                var currentPos = _dealPokers[index].transform.localPosition;
                                pokerItem.transform.localPosition = new Vector3(
                                    currentPos.x + 101 * _pokerScale * 0.5f, currentPos.y - 135 * _pokerScale * 0.5f,
                                    0);
                                pokerItem.DealDummyFirstCardAnim(new Vector3(_pokerStartX, 0, 0), 0.7f, () =>
                                {
                                    // The count label and the visible stack are synced only after
                                    // the flight ends.
                                    SetRestOfCardNum(heapLeftCount);
                                    pokerItem.PlayDummyFirstCardAnim();
                                });
                            }
                        });
                }
            }
        }

        /// <summary>
        /// 公共牌发新牌时的动效
        /// </summary>
        /// <param name="card">需要发的牌</param>
        public void AddCardAnim(int card)
        {
            // While this flag is set, OnDummyControllerClick skips selection; the fade-in callback
            // clears it.
            _isPlayAnim = true;
            int index = _pokers.Count;
            // A card already in the row is ignored, so a card that is sent again does not add a
            // second entry.
            if (!CheckRepeatPoker(card))
            {
                var poker = CreatePoker(card);
                _pokers.Add(new DummyPublicPokerData
                {
                    poker = poker,
                    value = card
                });

                CDebug.Log(DebugType.Critical,"[DummyPublicCardController TakeCardAnim] AddCardAnim");
                // Lays out the whole row first so the new card's rest x is known before it is
                // pushed 200 units right and slid back.
                UpdateCardPosition();

                poker.CheckDummySpecialCard();

                Vector3 originPos = poker.transform.localPosition;
                poker.transform.localPosition = new Vector3(originPos.x + _pokerPlayAnimX, originPos.y,
                    originPos.z);
                // The slide and the fade both last 0.25 s; the card is at alpha 0 from
                // CreatePoker, so it becomes visible as it arrives.
                poker.transform.DOLocalMoveX(originPos.x, _pokerMoveAnimTime);
                poker.transform.GetComponent<CanvasGroup>().DOFade(1, _pokerMoveAnimTime).OnComplete(() =>
                {
                    _isPlayAnim = false;
                });
            }
        }

        /// <summary>
        /// 请求每张牌的发牌动画
        /// </summary>
        /// <param name="heapLeftCount"></param>
        public void RequestCardAnim(int heapLeftCount)
        {
            // Valid indexes are 0 to 51; heapLeftCount is both the new count and the index of the
            // card that leaves, because UpdatePublicCardStack shows only indexes below the count.
            if (heapLeftCount < 0 || heapLeftCount >= _dealPokers.Count)
            {
            }
            else
            {
                var pokerItem = _dealPokers[heapLeftCount];
                // The card dips 3 units over 0.4 s while it fades out between 0.15 s and 0.4 s,
                // and is then hidden.
                pokerItem.transform.DOLocalMoveY(-3f, 0.4f);
                SetRestOfCardNum(heapLeftCount);
                pokerItem.transform.GetComponent<CanvasGroup>().DOFade(0, 0.25f).SetDelay(0.15f)
                    .OnComplete(() => { pokerItem.Hide(); });
            }
        }

        /// <summary>
        /// 系统逆吃的时候，公共牌收回的动效
        /// </summary>
        /// <param name="takeCardCount"></param>
        public void TakeCardAnim(int takeCardCount)
        {
            // Nothing happens when the row holds fewer cards than requested.
            if (_pokers.Count < takeCardCount)
            {
            }
            else
            {
                _isPlayAnim = true;
                var tempPokers = new List<DummyPublicPokerData>();
                // Cards are removed from the end, so tempPokers holds the newest card first; for
                // example, taking 3 from a row of 8 moves the cards at indexes 7, 6 and 5.
                for (int i = 0; i < takeCardCount; i++)
                {
                    tempPokers.Add(_pokers[_pokers.Count - 1]);
                    _pokers.RemoveAt(_pokers.Count - 1);
                }

                for (int i = 0; i < tempPokers.Count; i++)
                {
                    var index = i;
                    // Each card slides 130 units right while it fades over the same 0.25 s, and
                    // its object is then destroyed.
                    float poxX = tempPokers[i].poker.transform.LocalPositionX() + 130f;
                    tempPokers[i].poker.transform.GetComponent<CanvasGroup>().DOFade(0, _pokerMoveAnimTime);
                    tempPokers[i].poker.transform.DOLocalMoveX(poxX, _pokerMoveAnimTime).OnComplete(
                        () =>
                        {
                            GameObject.Destroy(tempPokers[index].poker.gameObject);
                            // All tweens share one duration, so the callback of the last list item
                            // clears the animation flag and lays out the shortened row again.
                            if (index >= tempPokers.Count - 1)
                            {
                                CDebug.Log(DebugType.Critical, "[DummyPublicCardController TakeCardAnim] UpdateCardPosition");
                                _isPlayAnim = false;
                                UpdateCardPosition();
                            }
                        });
                }
            }
        }

        /// <summary>
        /// 生成对应的公共牌
        /// </summary>
        /// <param name="card">服务器索引</param>
        /// <returns>Poker</returns>
        private DummyPoker CreatePoker(int card)
        {
            // The card starts at alpha 0 and scale 0.66; callers decide when it becomes visible,
            // either by a tween or by setting alpha directly.
            var pokerItem = GameObject.Instantiate(_pokerPrefad);
            pokerItem.SetActive(true);
            var poker = new DummyPoker(pokerItem.transform);
            poker.transform.SetParent(transform, false);
            poker.Init();
            poker.SetPokerValue(card);
            poker.transform.localScale = new Vector3(_pokerScale, _pokerScale, _pokerScale);
            // Every row card reports its touches to OnDummyControllerClick together with its
            // value.
            poker.BindTouchEvent(OnDummyControllerClick);

            if (card == _headCardId)
            {
                poker.ShowDummyFirstCardIcon();
            }

            poker.CheckDummySpecialCard();

            poker.transform.GetComponent<CanvasGroup>().alpha = 0;

            return poker;
        }

        /// <summary>
        /// 检查手上公共区域牌与服务器下发的公共牌是不是一致的
        /// </summary>
        /// <param name="cards"></param>
        public void CheckPublicCards(int[] cards, int headCardId, int heapLeftCount)
        {
            // An empty server list leaves both the row and the stack untouched.
            if (cards.Length == 0)
            {
                return;
            }

            _headCardId = headCardId;

            // A different count rebuilds the row at once; with equal counts, every client card
            // must appear in the server list, or else the row is rebuilt.
            if (cards.Length != _pokers.Count)
            {
                UpdatePublicCards(cards, headCardId, heapLeftCount);
            }
            else
            {
                // Used as a set of the server values, so each client card is checked with a single
                // lookup.
                var clientCards = new Dictionary<int, bool>();

                foreach (var card in cards)
                {
                    clientCards.Add(card, true);
                }

                foreach (var poker in _pokers)
                {
                    if (!clientCards.ContainsKey(poker.value) || !clientCards[poker.value])
                    {
                        UpdatePublicCards(cards, headCardId, heapLeftCount);
                        break;
                    }
                }

                // Also runs after a rebuild, because the break only leaves the comparison loop.
                UpdatePublicCardStack(heapLeftCount);
            }
        }

        /// <summary>
        /// 更新公共牌
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="headCardId"></param>
        private void UpdatePublicCards(int[] cards, int headCardId, int heapLeftCount)
        {
            // Destroys every row card before redrawing from the server list; the entries in
            // _pokerPosList are replaced by the next layout.
            foreach (var item in _pokers)
            {
                GameObject.Destroy(item.poker.gameObject);
            }

            _pokers.Clear();

            ShowAllPublicCards(cards, headCardId, heapLeftCount);
        }

        /// <summary>
        /// 显示所有服务器端已有公共牌
        /// </summary>
        /// <param name="cards">公共牌 key索引</param>
        public void ShowAllPublicCards(int[] cards, int headCardId, int num)
        {
            //显示公共牌剩余数量
            _publicCardStackLable.text = num.ToString();
            //检查剩余牌堆
            ResetDealPoskers(true);
            // Shows the stack indexes below num and moves the label node onto the top of the
            // stack; this runs even when cards is empty.
            UpdatePublicCardStack(num);
            if (cards.Length == 0)
            {
                return;
            }

            // Cards created here are set straight to alpha 1 with no animation, unlike in
            // AddCardAnim.
            _headCardId = headCardId;
            for (int i = 0; i < cards.Length; i++)
            {
                var poker = CreatePoker(cards[i]);
                _pokers.Add(new DummyPublicPokerData {poker = poker, value = cards[i]});
                poker.transform.GetComponent<CanvasGroup>().alpha = 1;
            }

            UpdateCardPosition();
        }

        /// <summary>
        /// 更新玩家手动公共牌list
        /// </summary>
        /// <param name="anim">是否要播放位置更新动画</param>
        private void UpdateCardPosition(bool anim = false)
        {
            // spacing is min(740 / (n − 1), 66): 12 cards give 67.3, which is clamped to 66, and
            // 20 cards give 38.9, which keeps the row within 740 units. With one card the float
            // division gives infinity, which the clamp turns into 66.
            var spacing = _pokerNodeMaxWidth / (_pokers.Count - 1);
            spacing = spacing > _pokerSpacing ? _pokerSpacing : spacing;
            // Rebuilt on each layout; each entry holds a card's rest position, which every select
            // and unselect call reads.
            _pokerPosList.Clear();
            for (int i = 0; i < _pokers.Count; i++)
            {
                float poxY = 0;
                //匀速左移现在公共牌
                float poxX = _pokerStartX + i * spacing;
                _pokers[i].poker.transform.localScale = new Vector3(_pokerScale, _pokerScale, _pokerScale);

                _pokerPosList.Add(_pokers[i].value, new Vector3(poxX, poxY));
                // Sibling order follows list order, so later cards draw over earlier ones.
                _pokers[i].poker.transform.SetSiblingIndex(i);
                // Killing the old tween stops a pending select or unselect move from pulling the
                // card away from its new spot.
                if (_pokers[i].action != null)
                {
                    _pokers[i].action.Kill();
                    _pokers[i].action = null;
                }

                if (anim)
                {
                    // The animated layout places each card at x 200, not at an offset from its
                    // slot, and slides it to its slot in 0.25 s.
                    _pokers[i].poker.transform.localPosition = new Vector3(_pokerPlayAnimX, poxY);
                    _pokers[i].action = _pokers[i].poker.transform.DOLocalMoveX(poxX, _pokerMoveAnimTime);
                }
                else
                {
                    _pokers[i].poker.transform.localPosition = new Vector3(poxX, poxY);
                }
            }
        }

        /// <summary>
        /// 创建剩余的公共牌堆
        /// </summary>
        private void CreateDealPoker()
        {
            // Creates a stack card for each of 52 slots; all are hidden and show their backs until
            // a stack update reveals them.
            for (int i = 0; i < 52; i++)
            {
                var pokerItem = GameObject.Instantiate(_pokerPrefad);
                pokerItem.SetActive(true);
                DummyPoker poker = new DummyPoker(pokerItem.transform);
                poker.transform.SetParent(transform, false);
                poker.Init();
                poker.transform.localScale = new Vector3(_pokerScale, _pokerScale, _pokerScale);
                poker.ShowBackNode();
                poker.Hide();
                _dealPokers.Add(poker);
            }
        }

        /// <summary>
        /// 还原剩余公共牌
        /// </summary>
        public void ResetDealPoskers(bool isShow = false)
        {
            // Index i is placed at (-422 − 0.2i, 0.35i, 0.25i), so index 10 sits at (-424, 3.5,
            // 2.5) and higher indexes build up the top of the stack.
            int index = 0;
            foreach (var item in _dealPokers)
            {
                // Without isShow, only the positions are reset and visibility is left as it was.
                if (isShow)
                {
                    item.Show();
                    item.ShowBackNode();
                    item.transform.GetComponent<CanvasGroup>().alpha = 1;
                }

                item.transform.localPosition = new Vector3(_firstPokerPos.x - index * 0.2f, index * 0.35f,
                    index * 0.25f);
                index += 1;
            }
        }

        /// <summary>
        /// 点击公共牌的时候检查后面的牌是否全部选中
        /// </summary>
        /// <returns>true : 全部选中</returns>
        public bool IsLastCardSelected()
        {
            // Checks that every selected card is among the last N row cards, where N is the number
            // selected; with row A, B, C, D, selecting C and D returns true, while selecting B and
            // D returns false because B is not in the last two. An empty selection returns true.
            var selected = GetSelectedPokers();
            List<int> clientPublicList = new List<int>();
            for (int i = 0; i < selected.Length; i++)
            {
                clientPublicList.Add(_pokers[_pokers.Count - i - 1].value);
            }

            int state = 0;
            foreach (var cardId in selected)
            {
                state = 0;
                foreach (var lastCardId in clientPublicList)
                {
                    if (cardId == lastCardId)
                    {
                        state = 1;
                    }
                }

                if (state == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 更新公共牌堆的剩余数据
        /// </summary>
        private void UpdatePublicCardStack(int cardCount)
        {
            // Indexes below cardCount form the visible stack; for example, cardCount 20 shows 0 to
            // 19 and hides 20 to 51.
            for (int i = 0; i < _dealPokers.Count; i++)
            {
                if (i < cardCount)
                {
                    _dealPokers[i].Show();
                }
                else
                {
                    _dealPokers[i].Hide();
                }
            }

            UpdateCardStackNodeStatus(cardCount);
        }

        /// <summary>
        /// 设置剩余多少张公共牌
        /// </summary>
        /// <param name="num">剩余公共牌数量</param>
        public void SetRestOfCardNum(int num)
        {
            // The label node moves before the text changes, while the stack cards themselves are
            // synced only after the scale pulse.
            UpdateCardStackNodeStatus(num);
            _publicCardStackLable.text = num.ToString();

            // Pulses the label to scale 1.3 and then to 0.8, taking 0.2 s for each step.
            _publicCardStackLable.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.2f).OnComplete(() =>
            {
                _publicCardStackLable.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.2f).OnComplete(() =>
                {
                    UpdatePublicCardStack(num);
                });
            });
        }

        /// <summary>
        /// 设置当前的公共牌状态
        /// </summary>
        /// <param name="status">状态</param>
        public void SetCurrentStatus(DummyControlPanelStart status)
        {
            _currentStatus = status;
        }

        /// <summary>
        /// 设置公共牌是否是点击状态
        /// </summary>
        /// <param name="status"></param>
        public void SetClickStatus(bool status)
        {
            // _Playing gates click handling in OnDummyControllerClick; while it is false, a click
            // only uncovers the card.
            _Playing = status;
        }

        /// <summary>
        /// 自动齐把后根据id选中手上的公共牌
        /// </summary>
        /// <param name="value">公共牌id</param>
        private void SelectPokerByValue(int value)
        {
            // Every entry with this value is flagged and its tween is killed without moving the
            // card, so a card that is already raised stays where it is.
            for (int i = 0; i < _pokers.Count; i++)
            {
                if (_pokers[i].value == value)
                {
                    if (_pokers[i].action != null)
                    {
                        _pokers[i].action.Kill();
                        _pokers[i].action = null;
                    }

                    _pokers[i].selected = true;
                    _pokers[i].poker.HidePokerCover();
                }
            }
        }

        /// <summary>
        /// 根据id设置自动齐把后手上公共牌的显示状态
        /// </summary>
        /// <param name="value">公共牌id</param>
        private void ShowPokerCoverByValue(int value)
        {
            for (int i = 0; i < _pokers.Count; i++)
            {
                if (_pokers[i].value == value)
                {
                    _pokers[i].poker.ShowPokerCover();
                }
            }
        }

        /// <summary>
        /// 翻牌的时候隐藏单张牌的盖子
        /// </summary>
        /// <param name="value">公共牌的值</param>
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

        /// <summary>
        /// 选中公共牌
        /// </summary>
        /// <param name="value">公共牌值</param>
        /// <param name="forceSelected">是否强制选中</param>
        public void SetSelectedPoker(int value, bool forceSelected = false)
        {
            // Values that UpdateCardPosition has not laid out are ignored.
            if (!_pokerPosList.ContainsKey(value))
            {
                return;
            }

            // Without forceSelected the call toggles: a selected card drops to its rest y, and any
            // other card becomes selected and rises to 20 units above its rest y over 0.1 s.
            float maxHeight = _pokerPosList[value].y;

            if (!forceSelected && IsPokerSelected(value))
            {
                SetPokerSelected(value, false);
            }
            else
            {
                SetPokerSelected(value, true);
                maxHeight = _pokerPosList[value].y + 20f;
            }

            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    if (item.action != null)
                    {
                        item.action.Kill();
                        item.action = null;
                    }

                    item.action = item.poker.transform.DOLocalMoveY(maxHeight, 0.1f);

                    // Only a card that ends up selected is uncovered; deselecting leaves its cover
                    // state as it was.
                    if (item.selected)
                    {
                        item.poker.HidePokerCover();
                    }
                }
            }
        }

        /// <summary>
        /// 取消公共牌的选择状态
        /// </summary>
        /// <param name="value"></param>
        private void UnselectPoker(DummyPublicPokerData agr, int value)
        {
            // Lowers the given entry to its rest y in 0.1 s; callers pass agr.value as value.
            if (!_pokerPosList.ContainsKey(value))
            {
                return;
            }

            agr.selected = false;
            if (agr.action != null)
            {
                agr.action.Kill();
                agr.action = null;
            }

            agr.action = agr.poker.transform.DOLocalMoveY(_pokerPosList[value].y, 0.1f);
        }


        /// <summary>
        /// 取消公共牌的选择状态
        /// </summary>
        /// <param name="value"></param>
        public void UnselectPokerByValue(int value)
        {
            if (!_pokerPosList.ContainsKey(value))
            {
                return;
            }

            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    if (item.action != null)
                    {
                        item.action.Kill();
                        item.action = null;
                    }

                    // Snaps the card back at once instead of tweening it, and then clears its
                    // selected flag.
                    item.poker.transform.localPosition = _pokerPosList[value];
                    SetPokerSelected(value, false);
                }
            }
        }

        /// <summary>
        /// 检查手上的牌是否有重复
        /// </summary>
        /// <param name="value">是否服务器下发有误</param>
        /// <returns></returns>
        bool CheckRepeatPoker(int value)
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

        /// <summary>
        /// 获取被选中的牌
        /// </summary>
        /// <returns></returns>
        public byte[] GetSelectedPokers()
        {
            List<byte> _list = new List<byte>();
            foreach (var item in _pokers)
            {
                if (item.selected)
                {
                    // Each value is narrowed to a byte by the cast, and the array follows row
                    // order.
                    _list.Add((byte) item.value);
                }
            }

            return _list.ToArray();
        }

        /// <summary>
        /// 设置手上公共牌的选中状态
        /// </summary>
        /// <param name="value">需要设置的公共牌</param>
        /// <param name="status">选中状态</param>
        private void SetPokerSelected(int value, bool status)
        {
            for (int i = 0; i < _pokers.Count; i++)
            {
                if (_pokers[i].value == value)
                {
                    _pokers[i].selected = status;
                }
            }
        }

        /// <summary>
        /// 是否是选中状态
        /// </summary>
        /// <param name="value">公共牌的值</param>
        /// <returns>是否是选中状态</returns>
        public bool IsPokerSelected(int value)
        {
            // Returns the flag of the first matching entry, and false for a value that is not in
            // the row.
            foreach (var item in _pokers)
            {
                if (item.value == value)
                {
                    return item.selected;
                }
            }

            return false;
        }

        /// <summary>
        /// 存在有这张公共牌
        /// </summary>
        /// <param name="value">公共牌的索引</param>
        /// <returns>是否存在有这张公共牌</returns>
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

        /// <summary>
        /// 还原全部公共牌的选中状态 全部取消选中状态
        /// </summary>
        public void ResetAllPokers()
        {
            // Every tween is killed, but only selected cards are lowered and uncovered.
            foreach (var item in _pokers)
            {
                if (item.action != null)
                {
                    item.action.Kill();
                    item.action = null;
                }

                if (item.selected)
                {
                    UnselectPoker(item, item.value);
                    item.poker.HidePokerCover();
                }
            }
        }

        /// <summary>
        /// 公共牌下牌的时候清除之前选中的公共牌的选中状态
        /// </summary>
        /// <param name="selectedList">已选中的集合</param>
        public void ResetAllOtherUnselectedPoker(List<int> selectedList)
        {
            // Cards whose value is in selectedList keep their state and position; all other cards
            // are deselected and lowered.
            foreach (var item in _pokers)
            {
                var isSelected = false;
                foreach (var value in selectedList)
                {
                    if (item.value == value)
                    {
                        isSelected = true;
                    }
                }

                if (!isSelected)
                {
                    if (item.action != null)
                    {
                        item.action.Kill();
                        item.action = null;
                    }

                    UnselectPoker(item, item.value);
                }
            }
        }

        /// <summary>
        /// 还原公共牌操作管理器的数据
        /// </summary>
        public void ResetPublicCardController()
        {
            // Destroys the row but keeps the 52 stack cards, which are moved back to their slots
            // without being shown.
            foreach (var item in _pokers)
            {
                GameObject.Destroy(item.poker.gameObject);
            }

            _pokers.Clear();
            _Playing = false;
            
            // UpdateCardStackNodeStatus below is called with the default count of 0, which hides
            // the stack label node.
            _isPlayAnim = false;

            //还原剩余牌稻的数量
            UpdateCardStackNodeStatus();

            //还原剩余牌堆初始位置
            ResetDealPoskers();
        }

        /// <summary>
        /// 获取公共牌的值的集合
        /// </summary>
        /// <returns>值集合</returns>
        public List<int> GetPokerValueList()
        {
            // Returns a new list in row order, so callers can change it without affecting the row.
            var pokerIds = new List<int>();
            foreach (var item in _pokers)
            {
                pokerIds.Add(item.value);
            }

            return pokerIds;
        }

        /// <summary>
        /// 取消公共牌选中的时候 翻开手上公共牌的盖子
        /// </summary>
        public void HideAllPokerCover()
        {
            foreach (var item in _pokers)
            {
                item.poker.HidePokerCover();
            }
        }

        /// <summary>
        /// 获取手上公共牌的盖子是否显示的bool值
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        private bool GetPokerCoverActive(int card)
        {
            // Matches by the value the card reports rather than the entry's value field, and
            // returns true for a card not in the row, which makes OnDummyControllerClick ignore
            // that click.
            foreach (var item in _pokers)
            {
                if (item.poker.GetPokerValue() == card)
                {
                    return item.poker.GetPokerCoverActive();
                }
            }

            return true;
        }

        /// <summary>
        /// 显示手上所有公共牌的盖子
        /// </summary>
        public void ShowAllPokerCover()
        {
            foreach (var item in _pokers)
            {
                item.poker.ShowPokerCover();
            }
        }

        /// <summary>
        /// 更新公共牌的node
        /// </summary>
        private void UpdateCardStackNodeStatus(int count = 0)
        {
            // A count of 0, the default, hides the node; any other count places it on the top of
            // the stack, for example count 20 gives (-426, 7, 0), one step beyond the top card at
            // index 19.
            _publicCardStackNode.gameObject.SetActive(count > 0);
            // A sibling index past the end moves the node to last among its siblings, so it draws
            // over the stack cards.
            _publicCardStackNode.SetSiblingIndex(999);
            if (count > 0)
            {
                _publicCardStackNode.transform.localPosition = new Vector3(_firstPokerPos.x - count * 0.2f, count * 0.35f, 0);
            }
        }

        private void OnDummyControllerClick(PokerTouchEvent evt, int value)
        {
            CDebug.Log(DebugType.Critical, "[DummyPublicCard OnDummyControllerClick] value {0} {1} {2} {3}", value,
                _Playing, _currentStatus, evt.name);

            // Only events named click pass; other touch events are logged and then dropped.
            if (evt.name != "click")
            {
                return;
            }

            //点击的时候翻开牌的盖子    
            HideSinglePokerCover(value);

            // The cover is removed before this check, so a click that _Playing then rejects still
            // uncovers the card.
            if (!_Playing || GetPokerCoverActive(value))
            {
                return;
            }

            // During AddCardAnim or TakeCardAnim the selection toggle is skipped, but the
            // Create-status event below is still sent.
            if (!_isPlayAnim)
            {
                SetSelectedPoker(value);
            }

            // In Create status, every accepted click is broadcast with the card value through
            // DummyWorld.EventCenter.
            if (_currentStatus == DummyControlPanelStart.Create)
            {
                DummyWorld.EventCenter.Invoke(DummyEvent.DummyCreateCardSwitch, value);
            }
        }
    }
}
