/*
 * Wraps one card view. An int value is split into suit and number, which choose the sprite names
 * for the big suit icon, the small suit icon and the number, all loaded from one atlas through the
 * card's ObjectCache. Init must bind the child nodes before any value or face call. The front and
 * back nodes are toggled directly or through two turn animations: FlipPoker by X scale, and
 * PlayShowPokerAnim by Y rotation, guarded by _isPlayingShowAnim. SetTouchEvent arms a callback
 * that fires when the card is dragged to the right.
 */
using DG.Tweening;
using DummyWorld;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokerTouchEvent
    {
        public string name;
        public float x;
        public float y;
    }
    public class PokdengPoker
    {
        private Transform _backBg;
        private Transform _frontBg;
        private Transform _content;
        private Transform _bigType;
        private Transform _smallType;
        private Transform _number;
        private Transform _pokerCover;
        /// <summary>
        /// Raw encoded value as last passed to SetPokerValue.
        /// </summary>
        private int pokerValue;

        /// <summary>
        /// 方块
        /// </summary>
        const int _pokerTypeDiamond = 1;
        /// <summary>
        /// 梅花
        /// </summary>
        const int _pokerTypeClud = 2;
        /// <summary>
        /// 桃心
        /// </summary>
        const int _pokerTypeHeart = 3;
        /// <summary>
        /// 黑桃
        /// </summary>
        const int _pokerTypeSpade = 4;

        /// <summary>
        /// 大花色小图标
        /// 根据牌值匹配
        /// </summary>
        string _bigTypeSpriteName;

        /// <summary>
        /// 小花色小图标
        /// 用花色匹配
        /// </summary>
        string _smallTypeSpriteName;

        /// <summary>
        /// 牌数
        /// 根据牌值匹配
        /// </summary>
        string _numberSpriteName;

        const string _pokerAltasName = "HotFix_Pokdeng_Card";
        /// <summary>
        /// Big suit icon position used for numbers above 10; other numbers use _narmolTypePos.
        /// </summary>
        private Vector2 _deltaTypePos = new Vector2(23.4f, -37.8f);
        private Vector2 _narmolTypePos = new Vector2(39.3f, -67);
        private ObjectCache _pokerAssetCache;
        private Transform _pokerTransform;
        /// <summary>
        /// 牌花色
        /// </summary>
        private int _suit = -1;
        /// <summary>
        /// 牌数
        /// </summary>
        private int _pokerNum = -1;
        private Vector3 _startTouchPos;
        private System.Action touchCallback;

        /// <summary>
        /// 正在播放翻牌动画
        /// </summary>
        private bool _isPlayingShowAnim = false;

        public PokdengPoker(Transform t)
        {
            _pokerTransform = t;
        }

        /// <summary>
        /// Must run before SetPokerValue or any face call, since those use the children found here.
        /// It also activates the card and hooks the drag handlers.
        /// </summary>
        public void Init()
        {
            Show();
            _backBg = transform.Find("BackBg");
            _frontBg = transform.Find("FrontBg");
            _content = _frontBg.Find("Content");
            _bigType = _content.Find("VarietyBig");
            _smallType = _content.Find("VarietySmall");
            _number = _content.Find("Number");
            _pokerCover = transform.Find("PokerCover");
            _pokerAssetCache = transform.GetComponent<ObjectCache>();
            EventListener listener = transform.GetComponent<EventListener>();
            listener.mOnDragHandler = OnDrag;
            listener.mOnBeginDragHandler = OnBeginDrag;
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
        /// 显示或隐藏牌的遮罩
        /// </summary>
        public void ShowPokerCover(bool isShow)
        {
            if (_pokerCover != null)
            {
                _pokerCover.gameObject.SetActive(isShow);
            }
        }

        public void Show()
        {
            transform.gameObject.SetActive(true);
        }

        public void Hide()
        {
            _isPlayingShowAnim = false;
            transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Bits above the low four give the suit: 0x3C &gt;&gt; 4 = 3, which matches
        /// _pokerTypeHeart.
        /// </summary>
        public static int GetPokerSuit(int value)
        {
            return value >> 4;
        }

        public static int GetPokerNum(int value)
        {
            // The low four bits give the number, and 14 and 15 wrap down by 13. For example, 0x3C
            // gives 12, while 0x1E gives 14 and then 1.
            int num = value & 0xF;
            if (num > 13)
            {
                num -= 13;
            }
            return num;
        }

        public int GetPokerValue()
        {
            return pokerValue;
        }

        /// <summary>
        /// Decodes the value, picks the sprite names, then assigns each image and resizes it to its
        /// sprite. Example: 0x2B gives suit 2 and number 11, so the big icon moves to _deltaTypePos
        /// and uses card_variety_big_black_club_11.
        /// </summary>
        public void SetPokerValue(int value)
        {
            pokerValue = value;
            _suit = GetPokerSuit(value);
            _pokerNum = GetPokerNum(value);
            UpdateBigTypeSpriteName();
            Image bigType = _bigType.GetComponent<Image>();
            bigType.transform.localPosition = _pokerNum > 10 ? _deltaTypePos : _narmolTypePos;
            bigType.sprite = GetPokerSprite(_bigTypeSpriteName);
            bigType.SetNativeSize();
            Image smallType = _smallType.GetComponent<Image>();
            smallType.sprite = GetPokerSprite(_smallTypeSpriteName);
            smallType.SetNativeSize();
            Image numImage = _number.GetComponent<Image>();
            numImage.sprite = GetPokerSprite(_numberSpriteName);
            numImage.SetNativeSize();
        }

        /// <summary>
        /// Squashes X scale to 0 over 0.15 s, swaps to the front while edge-on, then widens back
        /// over 0.15 s. The card ends at X scale 0.8, not 1, and a card already face up is left
        /// alone.
        /// </summary>
        public void FlipPoker()
        {
            if (_frontBg.gameObject.activeSelf)
                return;
            //执行翻牌动画
            Sequence showPokSeq = DOTween.Sequence();
            showPokSeq.Append(transform.DOScaleX(0, 0.15f));
            showPokSeq.AppendCallback(ShowFrontNode);
            showPokSeq.Append(transform.DOScaleX(0.8f, 0.15f));
            showPokSeq.PlayForward();
        }

        /// <summary>
        /// 显示牌的正面
        /// </summary>
        public void ShowFrontNode()
        {
            _backBg.gameObject.SetActive(false);
            _frontBg.gameObject.SetActive(true);
        }
        /// <summary>
        /// 显示牌的反面
        /// </summary>
        public void ShowBackNode()
        {
            // Clearing the flag lets a later PlayShowPokerAnim run on this card.
            _isPlayingShowAnim = false;
            _backBg.gameObject.SetActive(true);
            _frontBg.gameObject.SetActive(false);
        }
        private void UpdateBigTypeSpriteName()
        {
            // Reached only with a negative value, whose arithmetic shift gives a negative suit.
            // The previous names are then kept.
            if (_suit < 0 || _pokerNum < 0)
            {
                return;
            }
            // Names are cleared first, so a suit outside 1 to 4 leaves all three empty and
            // SetPokerValue assigns null sprites.
            _bigTypeSpriteName = "";
            _numberSpriteName = "";
            _smallTypeSpriteName = "";
            switch (_suit)
            {
                case _pokerTypeDiamond:
                    // Numbers 11 to 13 get their own big-icon sprite, and all others share the
                    // plain suit sprite. The number sprite always carries the number, for example
                    // 0 when the low bits are 0.
                    _bigTypeSpriteName = (_pokerNum > 10 && _pokerNum < 14) ? $"card_variety_big_red_diamond_{_pokerNum}" : "card_variety_big_red_diamond";
                    _numberSpriteName = $"card_value_big_red_{_pokerNum}";
                    _smallTypeSpriteName = "card_variety_small_red_diamond";
                    return;
                case _pokerTypeClud:
                    _bigTypeSpriteName = (_pokerNum > 10 && _pokerNum < 14) ? $"card_variety_big_black_club_{_pokerNum}" : "card_variety_big_black_club";
                    _numberSpriteName = $"card_value_big_black_{_pokerNum}";
                    _smallTypeSpriteName = "card_variety_small_black_club";
                    return;
                case _pokerTypeHeart:
                    _bigTypeSpriteName = (_pokerNum > 10 && _pokerNum < 14) ? $"card_variety_big_red_heart_{_pokerNum}" : "card_variety_big_red_heart";
                    _numberSpriteName = $"card_value_big_red_{_pokerNum}";
                    _smallTypeSpriteName = "card_variety_small_red_heart";
                    return;
                case _pokerTypeSpade:
                    _bigTypeSpriteName = (_pokerNum > 10 && _pokerNum < 14) ? $"card_variety_big_black_spade_{_pokerNum}" : "card_variety_big_black_spade";
                    _numberSpriteName = $"card_value_big_black_{_pokerNum}";
                    _smallTypeSpriteName = "card_variety_small_black_spade";
                    return;
            }
        }
        private Sprite GetPokerSprite(string name)
        {
            // Empty names return null without touching the atlas.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return _pokerAssetCache.GetAltasSprite(_pokerAltasName, name);
        }

        /// <summary>
        /// 翻牌具体动画
        /// </summary>
        /// <param name="callback"></param>
        public void PlayShowPokerAnim(System.Action callback = null)
        {
            //正在播放动画
            if (_isPlayingShowAnim)
                return;
            // The flag blocks overlapping reveals. Besides the second tween, Hide and ShowBackNode
            // also clear it.
            _isPlayingShowAnim = true;
            //正面牌 已显示
            if (_frontBg.gameObject.activeSelf)
            {
                return;
            }
            HotFixAudioPlayer.Play("PokdengAudios/pd_open_one_card.ogg");
            // Sets Y to -180 and turns to -90 over 0.2 s, showing the front at that point. A
            // second tween, delayed 0.2 s, turns to 0, clears the flag and runs callback.
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, -180, transform.localEulerAngles.z);
            transform.DOLocalRotate(new Vector3(transform.localEulerAngles.x, -90, transform.localEulerAngles.z), 0.2f).OnComplete(() =>
            {
                ShowFrontNode();
            });
            transform.DOLocalRotate(new Vector3(transform.localEulerAngles.x, 0, transform.localEulerAngles.z), 0.2f).SetDelay(0.2f).OnComplete(() =>
            {
                _isPlayingShowAnim = false;
                callback?.Invoke();
            });
        }
        /// <summary>
        /// 设置拖动
        /// 拖动一张翻最后一张
        /// </summary>
        /// <param name="callback"></param>
        public void SetTouchEvent(System.Action callback)
        {
            // Enabling raycasts on the back image lets drags on it reach the EventListener hooked
            // in Init.
            _backBg.GetComponent<Image>().raycastTarget = true;
            this.touchCallback = callback;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _startTouchPos = eventData.position;
        }
        /// <summary>
        /// Fires on every drag event while the pointer is right of where the drag began, so
        /// callback can run many times in one drag. Dragging left does nothing.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.position.x > _startTouchPos.x)
            {
                touchCallback?.Invoke();
            }
        }
    }
}
