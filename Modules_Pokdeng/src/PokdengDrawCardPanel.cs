/*
 * Runs the squeeze step for the local player's own hand. StartDrawCard stores the
 * PokdengDrawCardData payload, and Show flies two or three cards from their hand positions into
 * fixed slots, laying a draggable card back over the last one. Dragging the back far enough,
 * pressing the draw-now button or the time-end event each lead to DrawCardEnd. DrawCardEnd reveals
 * the card, sends the cards back, hides the panel, raises OnSelfDrawCardEnd and runs the payload's
 * endCallback. The _isDrawEnd flag, reset by Show, lets that finish run once per deal.
 */
using DG.Tweening;
using DummyWorld;
using Modules_Lobby;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    /// <summary>
    /// 攉牌面板
    /// </summary>
    public class PokdengDrawCardPanel
    {
        private Transform transform;
        /// <summary>
        ///  手牌显示区域 可能是显示两张或者三张
        /// </summary>
        List<PokdengPoker> _showPokerList = new List<PokdengPoker>();

        /// <summary>
        /// 发牌提示
        /// </summary>
        private Transform _tipsNode;
        /// <summary>
        /// 牌背(拖拽的部分)
        /// </summary>
        private Transform _cardBack;
        private Transform _descNode;
        private Button _drawNowBtn;

        /// <summary>
        /// 拖拽组件
        /// </summary>
        private DragEventListener _dragListener;

        /// <summary>
        /// 牌背初始位置
        /// </summary>
        Vector3 _cardBackPos = Vector3.zero;
        /// <summary>
        /// 点击坐标相对于牌背原始坐标的偏移
        /// </summary>
        private Vector2 _diffPos = Vector2.zero;

        /// <summary>
        /// 保存发牌数据
        /// </summary>
        private PokdengDrawCardData _drawCardData;

        /// <summary>
        /// 两张牌的起始位置
        /// </summary>
        private List<Vector3> drawPosTwo = new List<Vector3>()
        {
            new Vector3(-24,-48,0),
            new Vector3(80,-48,0)
        };

        /// <summary>
        /// 三张牌的起始位置
        /// </summary>
        private List<Vector3> drawPosThree = new List<Vector3>()
        {
            new Vector3(-55,-48,0),
            new Vector3(49,-48,0),
            new Vector3(135,-48,0),
        };

        private Image _mask;
        /// <summary>
        /// Set by the first DrawCardEnd run and cleared in Show, so the button, a drag and the
        /// server time-end notice together finish one deal only once.
        /// </summary>
        private bool _isDrawEnd = false;

        /// <summary>
        /// Subscribes to the start and time-end events. Dispose removes both handlers and must run
        /// before the panel is discarded to stop further callbacks.
        /// </summary>
        public PokdengDrawCardPanel(Transform transform)
        {
            this.transform = transform;
            InitUI();
            EventCenter.AddListener<object>("PokdengEvent.OnStartDrawCard", StartDrawCard);
            EventCenter.AddListener<object>("PokdengEvent.DrawCardTimeEnd", DrawCardTimeEnd);
        }
        public void InitUI()
        {
            //发牌
            for (int i = 0; i < 3; i++)
            {
                // Expects children PokdengPoker0 to PokdengPoker2. These three slots cap the
                // number of cards Show can display.
                Transform pokerTransform = transform.Find("PokdengPoker" + i);
                PokdengPoker poker = new PokdengPoker(pokerTransform);
                poker.Init();
                _showPokerList.Add(poker);
            }
            _tipsNode = transform.Find("tips");
            _cardBack = transform.Find("cardBack");
            // The card back's DragEventListener drives the squeeze gesture. Show keeps it disabled
            // until the back has flown into place.
            _dragListener = _cardBack.GetComponent<DragEventListener>();
            _dragListener.mOnBeginDragHandler = OnCardBackBeginDrag;
            _dragListener.mOnDragHandler = OnCardBackDrag;
            _dragListener.mOnEndDragHandler = OnCardBackDragEnd;

            _drawNowBtn = transform.Find("drawNowBtn").GetComponent<Button>();
            _drawNowBtn.onClick.AddListener(OnClickDrawBtn);
            _descNode = transform.Find("desc");
            _mask = transform.GetComponent<Image>();
        }

        #region 拖动牌背
        /// <summary>
        /// Stores the offset from the pointer to the back's rest point so the back does not jump to
        /// the pointer. Example: rest (80,-48) and pointer (100,-40) give offset (-20,-8); a later
        /// pointer at (160,-40) places the back at (140,-48), 60 units right and past the 50 limit.
        /// </summary>
        private void OnCardBackBeginDrag(PointerEventData eventData)
        {
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.GetComponent<RectTransform>(), eventData.position, eventData.enterEventCamera, out localPos);
            _diffPos = new Vector2(_cardBackPos.x - localPos.x, _cardBackPos.y - localPos.y);
        }

        private void OnCardBackDrag(PointerEventData eventData)
        {
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.GetComponent<RectTransform>(), eventData.position, eventData.enterEventCamera, out localPos);
            float posX = localPos.x + _diffPos.x;
            float posY = localPos.y + _diffPos.y;
            // The back follows the pointer only while it is not left of its resting x. Once it is
            // more than 50 units away on either axis, the reveal starts.
            if (posX - _cardBackPos.x >= 0)
            {
                _cardBack.localPosition = new Vector2(posX, posY);
                if (Mathf.Abs(posX - _cardBackPos.x) > 50 || Mathf.Abs(posY - _cardBackPos.y) > 50)
                {
                    ShowDrawEndAnim();
                }
            }
        }

        private void OnCardBackDragEnd(PointerEventData eventData)
        {
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.GetComponent<RectTransform>(), eventData.position, eventData.enterEventCamera, out localPos);
            float posX = localPos.x + _diffPos.x;
            float posY = localPos.y + _diffPos.y;
            // Unlike dragging, release checks distance in both directions, so a release more than
            // 50 units to the left also reveals. Otherwise the back snaps to rest.
            if (Mathf.Abs(posX - _cardBackPos.x) > 50 || Mathf.Abs(posY - _cardBackPos.y) > 50)
            {
                ShowDrawEndAnim();
            }
            else
            {
                _cardBack.localPosition = _cardBackPos;
            }
        }
        #endregion

        #region 攉牌逻辑
        private void StartDrawCard(object data)
        {
            // Show reads this payload's card values, positions and scales, so the event must carry
            // a PokdengDrawCardData.
            _drawCardData = data as PokdengDrawCardData;
            //开始攉牌动画
            Show();
        }
        public void Show()
        {
            _drawNowBtn.gameObject.SetActive(true);
            // Zero-duration fades set alpha at once, restoring the mask and card back that
            // DrawCardEnd faded out.
            _mask.DOFade(0.8f, 0f);
            _cardBack.GetComponent<Image>().DOFade(1, 0f);
            _dragListener.enabled = false;
            _isDrawEnd = false;
            _tipsNode.gameObject.SetActive(false);
            var cards = _drawCardData.cardValues;
            // Any count other than 3 keeps the two-card layout. A count above 3 would index past
            // the three pokers and the position lists.
            int cardCount = cards.Length;
            //只有两张牌
            var rotateConfig = PokdengConfig.SelfPokerTwoRotate;
            var drawPos = drawPosTwo;
            _descNode.localPosition = new Vector3(28, 118);
            // The help text appears only while the stored flag is 0, and the flag is set to 1
            // right after, so it shows on the first deal only.
            int isDrawCardAready = UserPrefs.GetInt("isDrawCardAready", 0);
            _descNode.gameObject.SetActive(isDrawCardAready == 0);
            //若当前显示3张牌
            if (cardCount == 3)
            {
                rotateConfig = PokdengConfig.SelfPokerThreeRotate;
                drawPos = drawPosThree;
                _descNode.localPosition = new Vector3(45, 118);
            }
            UserPrefs.SetInt("isDrawCardAready", 1);

            transform.gameObject.SetActive(true);
            for (int i = 0; i < cardCount; i++)
            {
                _showPokerList[i].SetPokerValue(cards[i]);
                _showPokerList[i].transform.localEulerAngles = rotateConfig[i];
                //转换成本地坐标
                _showPokerList[i].transform.localPosition = transform.InverseTransformPoint(_drawCardData.cardStartPos[i]);
                _showPokerList[i].transform.localScale = _drawCardData.cardStartScale[i];
                _showPokerList[i].gameObject.SetActive(true);
                _showPokerList[i].transform.DOLocalMove(drawPos[i], 0.5f);
                _showPokerList[i].transform.DOScale(new Vector3(1, 1, 1), 0.5f);
                _showPokerList[i].transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);

                // The card back starts on top of the last card and lands on the same slot,
                // covering it. That slot becomes the drag rest point, and the tip and dragging
                // appear only after the back's rotation ends.
                if (i == cardCount - 1)
                {
                    _cardBack.localEulerAngles = rotateConfig[i];
                    //转换成本地坐标
                    _cardBack.localPosition = transform.InverseTransformPoint(_drawCardData.cardStartPos[i]);
                    _cardBack.localScale = _drawCardData.cardStartScale[i];

                    _cardBackPos = drawPos[i];
                    _cardBack.gameObject.SetActive(true);
                    _cardBack.DOLocalMove(drawPos[i], 0.5f);
                    _cardBack.DOScale(new Vector3(1, 1, 1), 0.5f);
                    _cardBack.DOLocalRotate(new Vector3(0, 0, 0), 0.5f).OnComplete(() =>
                       {
                           _tipsNode.localPosition = _cardBackPos;
                           _tipsNode.gameObject.SetActive(true);
                           _dragListener.enabled = true;
                       });
                }
            }

            // Unused slots are hidden, for example the third poker when only two cards are dealt.
            for (int i = cardCount; i < 3; i++)
            {
                _showPokerList[i].gameObject.SetActive(false);
            }
        }

        #region 手牌攉牌动画
        private void ShowDrawEndAnim()
        {
            // The panel is a plain class, so the coroutine runs on UIPokdeng.
            UIPokdeng.StartCoroutine(DrawCardEnd());
        }

        /// <summary>
        /// 攉牌阶段倒计时结束 服务器发来的开牌通知
        /// </summary>
        private void DrawCardTimeEnd(object data)
        {
            UIPokdeng.StartCoroutine(DrawCardEnd());
        }

        /// <summary>
        /// The help text and button are hidden on every call, but the rest runs once per deal and
        /// not at all before any start event. Order: sound, 0.1 s later the tip hides and the back
        /// fades over 0.4 s, 0.2 s later the mask fades over 0.3 s and the cards tween back, then
        /// 0.3 s later the panel hides and completion is announced.
        /// </summary>
        private IEnumerator DrawCardEnd()
        {
            _descNode.gameObject.SetActive(false);
            _drawNowBtn.gameObject.SetActive(false);
            if (_isDrawEnd) yield break;
            if (_drawCardData == null) yield break;
            _isDrawEnd = true;
            HotFixAudioPlayer.Play("PokdengAudios/pd_open_one_card2.ogg");
            yield return new WaitForSeconds(0.1f);
            _tipsNode.gameObject.SetActive(false);
            _cardBack.GetComponent<Image>().DOFade(0, 0.4f);
            yield return new WaitForSeconds(0.2f);
            _mask.DOFade(0, 0.3f);
            //攉牌动画执行完之后 牌飞回去
            var cards = _drawCardData.cardValues;
            int cardCount = cards.Length;
            //只有两张牌
            var rotateConfig = PokdengConfig.SelfPokerTwoRotate;
            var drawPos = drawPosTwo;
            //若当前显示3张牌
            if (cardCount == 3)
            {
                rotateConfig = PokdengConfig.SelfPokerThreeRotate;
                drawPos = drawPosThree;
            }
            for (int i = 0; i < cards.Length; i++)
            {
                // Cards return to the hand rotation from the config and to the position and scale
                // carried in the payload.
                _showPokerList[i].transform.DOLocalRotate(rotateConfig[i], 0.3f);
                _showPokerList[i].transform.DOLocalMove(transform.InverseTransformPoint(_drawCardData.cardStartPos[i]), 0.5f);
                _showPokerList[i].transform.DOScale(_drawCardData.cardStartScale[i], 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                  {
                      transform.gameObject.SetActive(false);
                  });
            }
            yield return new WaitForSeconds(0.3f);
            transform.gameObject.SetActive(false);
            HotFixAudioPlayer.Play("PokdengAudios/pd_draw_card_end.ogg");
            //通知攉牌结束
            EventCenter.Invoke<object>("PokdengEvent.OnSelfDrawCardEnd", null);
            _drawCardData.endCallback?.Invoke();
        }
        private void OnClickDrawBtn()
        {
            ShowDrawEndAnim();
        }
        #endregion
        #endregion
        public void Hide()
        {
            transform.gameObject.SetActive(false);
        }
        public void Dispose()
        {
            EventCenter.RemoveListener<object>("PokdengEvent.OnStartDrawCard", StartDrawCard);
            EventCenter.RemoveListener<object>("PokdengEvent.DrawCardTimeEnd", DrawCardTimeEnd);
        }
    }
}
