/*
 * Drives the table display of one hand of cards. It deals cards in from the deal stack, lets the
 * local player reveal the second or third card by dragging right, shows the hand-type label or
 * Spine animation plus a multiplier animation, and flips every card open at showdown. Init must
 * run first: it builds one PokdengPoker per child of the "pokers" node and looks up every node
 * used later. DealSelfPoker stores the round in _round, which DrawCard and the drag reveal read to
 * choose a card. _isPok is set by ShowPokAnim and cleared by Hide, and while set it blocks
 * ShowSecondPoker and ShowAllHandPoker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using Modules_Lobby;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokdengShowPoker
    {
        /// <summary>
        /// Card views in the child order of the "pokers" node. Index 0, 1 and 2 are the first,
        /// second and third card, and DealSelfPoker uses the round number as the index.
        /// </summary>
        private List<PokdengPoker> _showPokerList;
        /// <summary>
        /// Values last passed to SetPokerValue, forwarded unchanged in the draw-card event data.
        /// </summary>
        private int[] _showPokerValues;

        public Transform transform;
        private Transform _showPokersNode;
        private Transform _cardTypeNode;
        private Transform _finger;
        private SkeletonGraphic _specialCardType;
        private SkeletonGraphic _dengAnim;
        private Text _cardTypeText;
        private Image _cardTypeBg;
        private Image _cardTypeImage;
        private Transform _dragArea;

        private ObjectCache _objectCache;
        /// <summary>
        /// Round of the latest DealSelfPoker call, which is also the index of the card dealt last.
        /// A drag reveals card 1 when this is 1 and card 2 when it is 2.
        /// </summary>
        private int _round;

        /// <summary>
        /// Scale captured in Init so PlayShowCardTypeAnim can grow the X axis from 0 back to its
        /// authored size.
        /// </summary>
        private Vector2 _cardTypeNodeScale;
        
        private bool _isPok = false;
        
        /// <summary>
        /// Press position recorded by OnBeginDrag and compared against in OnDrag.
        /// </summary>
        private Vector3 _startTouchPos;

        /// <summary>
        /// Tints used by SetGray for the background, type image and both Spine graphics. The label
        /// text uses its own pair of colours.
        /// </summary>
        private Color32 _gray = new Color32(173, 173, 173, 255);
        private Color32 _white = new Color32(255, 255, 255, 255);

        public void Init(Transform tr)
        {
            transform = tr;
            _showPokersNode = transform.Find("pokers");
            // The pokers node is switched on while each child's PokdengPoker is built and
            // initialised, then switched off until a deal or showdown shows it again.
            _showPokersNode.gameObject.SetActive(true);
            _showPokerList = new List<PokdengPoker>();
            for (int i = 0; i < _showPokersNode.childCount; i++)
            {
                var node = _showPokersNode.GetChild(i);
                var poker = new PokdengPoker(node);
                poker.Init();
                _showPokerList.Add(poker);
            }
            _showPokersNode.gameObject.SetActive(false);

            _specialCardType = transform.Find("specialCardType").GetComponent<SkeletonGraphic>();
            _specialCardType.Initialize(false);
            // AnimEvent swaps an intro animation for its looping version when the intro raises the
            // matching Spine event.
            _specialCardType.AnimationState.Event += AnimEvent;
            
            _cardTypeNode = transform.Find("cardTypeNode");
            _cardTypeNodeScale = _cardTypeNode.localScale;
            _cardTypeBg = _cardTypeNode.Find("cardTypeBg").GetComponent<Image>();
            _cardTypeText = _cardTypeNode.Find("cardType/cardTypeText").GetComponent<Text>();
            _cardTypeImage = _cardTypeNode.Find("cardType/cardTypeImage").GetComponent<Image>();

            _dengAnim = transform.Find("dengAnim").GetComponent<SkeletonGraphic>();
            _dengAnim.Initialize(false);

            _objectCache = transform.GetComponent<ObjectCache>();
            _finger = transform.Find("finger");
            _dragArea = transform.Find("dragArea");
            // The drag area is optional. When it is absent, no drag reveal is wired and the later
            // null checks skip toggling it.
            if (_dragArea != null)
            {
                EventListener listener = _dragArea.GetComponent<EventListener>();
                listener.mOnDragHandler = OnDrag;
                listener.mOnBeginDragHandler = OnBeginDrag;
            }
        }

        /// <summary>
        /// Hiding the drag area first stops it receiving further drag events, so one gesture starts
        /// only one reveal. In round 0, or any round other than 1 or 2, only the hiding happens.
        /// </summary>
        void OnPokerTouch()
        {
            if (_dragArea != null)
            {
                _dragArea.gameObject.SetActive(false);
            }
            if (_round == 1)
            {
                ShowSecondPoker();
            }
            else if (_round == 2)
            {
                ShowThirdPoker();
            }
        }

        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _startTouchPos = eventData.position;
        }

        /// <summary>
        /// Any pointer position to the right of the press point counts as a reveal. For example, a
        /// press at x=100 and a drag at x=101 triggers it, while leftward or purely vertical drags
        /// do nothing.
        /// </summary>
        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (eventData.position.x > _startTouchPos.x) 
            {
                OnPokerTouch();
            }
        }

        public void SetGray(bool isGray)
        {
            if (_showPokerList != null && _showPokerList.Count > 0)
            {
                for (int i = 0; i < _showPokerList.Count; i++)
                {
                    _showPokerList[i].ShowPokerCover(isGray);
                }
            }

            if (isGray)
            {
                _cardTypeBg.color = _gray;
                _cardTypeText.color = new Color32(159, 151, 115, 255);
                _cardTypeImage.color = _gray;
                _specialCardType.color = _gray;
                _dengAnim.color = _gray;
            }
            else 
            {
                _cardTypeBg.color = _white;
                _cardTypeText.color = new Color32(236, 221, 155, 255);
                _cardTypeImage.color = _white;
                _specialCardType.color = _white;
                _dengAnim.color = _white;
            }
        }

        private void HideCardTypeNode()
        {
            _cardTypeNode.gameObject.SetActive(false);
        }

        private void HideSpecialCardType()
        {
            _specialCardType.gameObject.SetActive(false);
        }

        /// <summary>
        /// A cardType above 40 plays a Spine animation; anything else shows the numeric label. For
        /// cardType 90, a sound is chosen only when taem is 8 or 9, so other taem values leave the
        /// path empty and play nothing. Other special types put cardType in the file name, while
        /// normal hands use taem, e.g. taem 7 gives pd_table_card_type_7.ogg. SetDeng runs in every
        /// case.
        /// </summary>
        public void ShowCardType(PokdengHandPokerData handPoker, bool playAudio = false)
        {
            string audioPath = "";
            if (handPoker.cardType > 40)
            {
                PlaySpecialCardTypeAnim(handPoker);
                if (handPoker.cardType == 90) 
                {
                    if (handPoker.taem == 8)
                    {
                        audioPath = "PokdengAudios/pd_voice_card_type_90_f_8_2.ogg";
                    }
                    else if (handPoker.taem == 9)
                    {
                        audioPath = "PokdengAudios/pd_voice_card_type_90_f_9_2.ogg";
                    }
                }
                else
                {
                    audioPath = string.Format("PokdengAudios/pd_table_card_type_{0}.ogg", handPoker.cardType);
                } 
            }
            else
            {
                ShowCardTypeDesc(handPoker);
                audioPath = string.Format("PokdengAudios/pd_table_card_type_{0}.ogg", handPoker.taem);
            }
            if (!string.IsNullOrEmpty(audioPath) && playAudio)
            {
                HotFixAudioPlayer.Play(audioPath);
            }
            SetDeng(handPoker.deng, playAudio);
        }

        /// <summary>
        /// A taem above 0 shows the number with the taem sprite. Zero or below shows empty text
        /// with the zero sprite.
        /// </summary>
        public void ShowCardTypeDesc(PokdengHandPokerData handPoker)
        {
            HideSpecialCardType();
            if (handPoker.taem > 0)
            {
                _cardTypeText.text = "" + handPoker.taem;
                _cardTypeImage.sprite = _objectCache.GetSprite("pd_card_type_taem");
            }
            else
            {
                _cardTypeText.text = "";
                _cardTypeImage.sprite = _objectCache.GetSprite("pd_card_type_Zero");
            }
            PlayShowCardTypeAnim();
        }

        /// <summary>
        /// Events named tian8_loop or tian9_loop replace everything on track 0 with the looping
        /// animation of the same name. All other events are ignored.
        /// </summary>
        private void AnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if ("tian8_loop".Equals(e.Data.Name))
            {
                _specialCardType.AnimationState.ClearTracks();
                _specialCardType.AnimationState.SetAnimation(0, "tian8_loop", true);
            }
            else if("tian9_loop".Equals(e.Data.Name))
            {
                _specialCardType.AnimationState.ClearTracks();
                _specialCardType.AnimationState.SetAnimation(0, "tian9_loop", true);
            }
        }

        public void PlaySpecialCardTypeAnim(PokdengHandPokerData handPoker)
        {
            if (handPoker == null)
                return;
            int taem = handPoker.taem;
            // If the special graphic is already active, a running animation is left alone rather
            // than restarted.
            if (_specialCardType.gameObject.activeSelf)
                return;
            string animName = "";
            switch ((PokdengCardType)handPoker.cardType)
            {
                case PokdengCardType.POK:
                    if (taem == 8)
                    {
                        animName = "tian8";
                    }
                    else if(taem == 9)
                    {
                        animName = "tian9";
                    }
                    break;
                case PokdengCardType.THREE_OF_A_KIND:
                    animName = "nkThrre";
                    break;
                case PokdengCardType.STRAIGHT_FLUSH:
                    animName = "flush";
                    break;
                case PokdengCardType.SAMLUEANG:
                    animName = "threeDoll";
                    break;
                case PokdengCardType.STRAIGHT:
                    animName = "straight";
                    break;
            }
            // POK with a taem other than 8 or 9, and types not listed above, leave animName empty,
            // so nothing is hidden or played.
            if (!string.IsNullOrEmpty(animName))
            {
                HideCardTypeNode();
                _specialCardType.gameObject.SetActive(true);
                if (_specialCardType.AnimationState != null)
                {
                    _specialCardType.AnimationState.ClearTracks();
                    // Resetting to the setup pose keeps bones posed by the previous animation from
                    // carrying into the new one.
                    _specialCardType.Skeleton.SetToSetupPose();
                    _specialCardType.AnimationState.SetAnimation(0, animName, false);
                }
            }
        }

        /// <summary>
        /// Returns early when the label is already visible, so repeated calls do not replay the
        /// pop. Otherwise X scales from 0 to the stored scale over 0.3 s.
        /// </summary>
        public void PlayShowCardTypeAnim()
        {
            if (_cardTypeNode.gameObject.activeSelf)
                return;
            _cardTypeNode.gameObject.SetActive(true);
            _cardTypeNode.LocalScaleX(0);
            _cardTypeNode.DOScaleX(_cardTypeNodeScale.x, 0.3f);
        }

        /// <summary>
        /// Maps a card type to localised text. POK and HIGH_CARD insert taem, HIGH_CARD with taem 0
        /// or below uses the zero text, and any unlisted type returns an empty string.
        /// </summary>
        public static string GetCardTypeDesc(int cardType, int taem = 0)
        {
            string desc = "";
            switch ((PokdengCardType)cardType)
            {
                case PokdengCardType.POK:
                    desc = Language.GetText("Pokdeng.cardTypePok", taem); 
                    break;
                case PokdengCardType.THREE_OF_A_KIND:
                    desc = Language.GetText("Pokdeng.cardTypeTong", true);
                    break;
                case PokdengCardType.STRAIGHT_FLUSH:
                    desc = Language.GetText("Pokdeng.cardTypeFlush", true);
                    break;
                case PokdengCardType.SAMLUEANG:
                    desc = Language.GetText("Pokdeng.cardTypeSamLueang", true);
                    break;
                case PokdengCardType.STRAIGHT:
                    desc = Language.GetText("Pokdeng.cardTypeStraight", true);
                    break;
                case PokdengCardType.HIGH_CARD:
                    if (taem > 0)
                        desc = Language.GetText("Pokdeng.cardTypeTaem", taem);
                    else desc = Language.GetText("Pokdeng.cardTypeTaemZero", true); 
                    break;
            }
            return desc;
        }

        /// <summary>
        /// Only deng 1 hides the multiplier animation. Every other value, including 0, plays
        /// "play_lv" plus the value, e.g. deng 3 plays play_lv3 and, with audio, pd_multip_3.mp3.
        /// </summary>
        public void SetDeng(int deng, bool playAudio)
        {
            if (deng == 1)
            {
                _dengAnim.gameObject.SetActive(false);
            }
            else 
            {
                _dengAnim.gameObject.SetActive(true);
                _dengAnim.AnimationState.SetAnimation(0, "play_lv" + deng, false);
                if (playAudio)
                {
                    HotFixAudioPlayer.Play(StringUtils.Format("PokdengAudios/pd_multip_{0}.mp3", deng));
                }
            }
        }

        /// <summary>
        /// The hint swings from 20 to -40 degrees while sliding x from -33 to 39 every 0.7 s.
        /// SetLoops(-1) repeats this until HideFinger kills the tweens. The drag area is enabled
        /// alongside it.
        /// </summary>
        public void ShowFinger()
        {
            _finger.gameObject.SetActive(true);
            _finger.localPosition = new Vector3(-33, 33, 0);
            _finger.localEulerAngles = new Vector3(0, 0, 20);
            _finger.DOLocalRotate(new Vector3(0, 0, -40), 0.7f).SetLoops(-1);
            _finger.DOLocalMove(new Vector3(39, 33, 0), 0.7f).SetLoops(-1);
            if (_dragArea != null)
            {
                _dragArea.gameObject.SetActive(true);
            }
        }

        public void HideFinger()
        {
            _finger.DOKill();
            _finger.gameObject.SetActive(false);
            if (_dragArea != null)
            {
                _dragArea.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Each value goes to the card at the same index, so the array must not be longer than the
        /// card list.
        /// </summary>
        public void SetPokerValue(int[] values)
        {
            _showPokerValues = values;
            for (int i = 0; i < _showPokerValues.Length; i++)
            {
                _showPokerList[i].SetPokerValue(_showPokerValues[i]);
            }
        }

        /// <summary>
        /// Reveals card 1, then hides the hint and raises the draw-end event once the card's reveal
        /// animation reports completion.
        /// </summary>
        public void ShowSecondPoker()
        {
            if (_isPok)
                return;
            _showPokerList[1].PlayShowPokerAnim(()=>
			{
			    HideFinger();
			    EventCenter.Invoke("PokdengEvent.OnSelfDrawCardEnd", null);
			});
        }

        public void ShowThirdPoker()
        {
            _showPokerList[2].PlayShowPokerAnim(()=>
			{
			    HideFinger();
			    EventCenter.Invoke("PokdengEvent.OnSelfDrawCardEnd", null);
			});
        }

        /// <summary>
        /// Moves the first three cards into the three-card layout over 0.3 s, killing any tween
        /// still running on them first.
        /// </summary>
        private void ResetSellfPokerPos()
        {
            for (int i = 0; i < 3; i++)
            {
                _showPokerList[i].gameObject.SetActive(true);
                _showPokerList[i].transform.DOKill();
                _showPokerList[i].transform.DOLocalMove(PokdengConfig.SelfPokerThreePos[i], 0.3f);
                _showPokerList[i].transform.DOLocalRotate(PokdengConfig.SelfPokerThreeRotate[i], 0.3f);
            }
        }

        /// <summary>
        /// The round selects the card: round 0 deals card 0 and hides cards 1 and 2, round 1 deals
        /// card 1 and hides card 2, and round 2 deals card 2. Rounds 0 and 1 use the two-card
        /// layout, round 2 the three-card layout. With delay 1, the move starts at 1.0 s and the
        /// scale-up and rotation start at 1.2 s, so all finish by 1.7 s.
        /// </summary>
        public void DealSelfPoker(int round, float delay, Action callback)
        {
            _round = round;
            if (round == 0)
            {
                _showPokerList[1].Hide();
                _showPokerList[2].Hide();
            }
            else if(round == 1)
            {
                _showPokerList[2].Hide();
            }
            transform.gameObject.SetActive(true);
            _showPokersNode.gameObject.SetActive(true);
            var posConfig = PokdengConfig.SelfPokerTwoPos;
            var rotateConfig = PokdengConfig.SelfPokerTwoRotate;
            if (round == 2)
            {
                posConfig = PokdengConfig.SelfPokerThreePos;
                rotateConfig = PokdengConfig.SelfPokerThreeRotate;
            }
			
            // The deal stack position is a world point, converted here into the pokers node's
            // local space.
            Vector3 localPos = _showPokersNode.InverseTransformPoint(PokdengConfig.DealPokerStackPos);
            _showPokerList[round].transform.localPosition = localPos;
            // The card starts upside down at 0.15 scale and grows to 0.5 while flying to its slot.
            _showPokerList[round].transform.localEulerAngles = new Vector3(0, 0, 180);
            _showPokerList[round].transform.localScale = new Vector3(0.15f ,0.15f);
            _showPokerList[round].transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f).SetDelay(delay + 0.2f);
            // When the move starts, the card is shown back-up with sorting override on, so it
            // draws above the others. The override is switched off again when the rotation starts
            // 0.2 s later.
            _showPokerList[round].transform.DOLocalMove(posConfig[round], 0.5f).SetDelay(delay).OnStart(()=>
            {
                _showPokerList[round].Show();
                _showPokerList[round].ShowBackNode();
                _showPokerList[round].transform.GetComponent<Canvas>().overrideSorting = true;
            });
            // After every deal, card 0 plays its reveal animation and then the callback runs. On
            // round 2 the first two cards also turn face-up and all three re-layout.
            _showPokerList[round].transform.DOLocalRotate(rotateConfig[round], 0.5f).SetDelay(delay + 0.2f).OnComplete(()=>
            {
                _showPokerList[0].PlayShowPokerAnim();
                if (callback != null)
                {
                    callback();
                }
                if (round == 2)
                {
                    _showPokerList[0].ShowFrontNode();
                    _showPokerList[1].ShowFrontNode();
                    ResetSellfPokerPos();
                }
            }).OnStart(()=>
            {
                _showPokerList[round].transform.GetComponent<Canvas>().overrideSorting = false;
            });
        }

        /// <summary>
        /// Ignored when the round does not match the last dealt round, and for round 0. Otherwise
        /// it captures every card's world position and scale and hands them, with the values and
        /// countdown, to whoever handles OnStartDrawCard. The view then hides until DrawEndCallback
        /// reactivates it.
        /// </summary>
        public void DrawCard(byte downTime, int round)
        {
            if (_round != round)
                return;
            if(_round > 0)
            {
                PokdengDrawCardData data = new PokdengDrawCardData();
                List<Vector3> cardStartPos = new List<Vector3>();
                List<Vector3> cardStartScale = new List<Vector3>();
                for (int i = 0; i < _showPokerList.Count; i++)
                {
                    cardStartPos.Add(_showPokerList[i].transform.position);
                    cardStartScale.Add(_showPokerList[i].transform.localScale);
                    _showPokerList[i].transform.GetComponent<Canvas>().overrideSorting = false;
                }
                data.cardStartPos = cardStartPos;
                data.cardStartScale = cardStartScale;
                data.cardValues = _showPokerValues;
                data.downTime = downTime;
                data.endCallback = DrawEndCallback;
                EventCenter.Invoke("PokdengEvent.OnStartDrawCard", data);
                transform.gameObject.SetActive(false);
                // The current round's card is set face-up while hidden, so it reappears face-up
                // when DrawEndCallback shows the view.
                _showPokerList[_round].ShowFrontNode();
            }
        }

        private void DrawEndCallback()
        {
            transform.gameObject.SetActive(true);
        }

        public void ShowPokerNode()
        {
            transform.gameObject.SetActive(true);
        }

        /// <summary>
        /// The card count comes from posConfig.Count, so the card list and rotateConfig need at
        /// least that many entries. Each card turns from y -180 to edge-on at -90 over 0.3 s. After
        /// that wait the front is swapped in, scaled to 0.5 for self or 0.34 otherwise, and moved
        /// to its slot. The callback runs after a second 0.3 s.
        /// </summary>
        IEnumerator PlayShowHandPokerAnimInternal(List<Vector3> posConfig, List<Vector3> rotateConfig, bool isSelf = false, Action callback = null)
        {
            foreach (var poker in _showPokerList)
            {
                poker.Hide();
            }
            Vector3 startPoint = new Vector3(0, 30, 0);
            for (var i = 0; i < posConfig.Count; i++)
            {
                var poker = _showPokerList[i];
                poker.Show();
                poker.ShowBackNode();
                poker.transform.localEulerAngles = new Vector3(0, -180, 0);
                poker.transform.localPosition = startPoint;
                // Kills any deal tweens still running so they cannot fight the showdown motion.
                poker.transform.DOKill();
                poker.transform.DOLocalMove(new Vector3(0, 40, 0), 0.3f);
                poker.transform.DOLocalRotate(new Vector3(0, -90, 0), 0.3f);
                poker.FlipPoker();
            }

            yield return new WaitForSeconds(0.3f);
            for (var i = 0; i < posConfig.Count; i++)
            {
                var poker = _showPokerList[i];
                poker.ShowFrontNode();
                if (isSelf)
                {
                    poker.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
                else
                {
                    poker.transform.localScale = new Vector3(0.34f, 0.34f, 0.34f);
                }
                poker.transform.DOLocalMove(posConfig[i], 0.3f);
                poker.transform.DOLocalRotate(rotateConfig[i], 0.3f);
            }

            yield return new WaitForSeconds(0.3f);
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// A cardNum of 3 selects the three-card layouts; any other value uses the two-card ones.
        /// UIPokdeng runs the coroutine because this class is not a MonoBehaviour.
        /// </summary>
        public void ShowAllHandPoker(int cardNum, bool isSelf, Action callback)
        {
            if (_isPok)
                return;
            HideFinger();
            var posConfig = PokdengConfig.ShowPokerTwoPos;
            var rotateConfig = PokdengConfig.ShowPokerTwoRotate;
            if (cardNum == 3)
            {
                posConfig = PokdengConfig.ShowPokerThreePos;
                rotateConfig = PokdengConfig.ShowPokerThreeRotate;
            }
            transform.gameObject.SetActive(true);
            _showPokersNode.gameObject.SetActive(true);
            UIPokdeng.StartCoroutine(PlayShowHandPokerAnimInternal(posConfig, rotateConfig, isSelf, callback));
        }

        /// <summary>
        /// Always uses the two-card layout. It sets _isPok before animating so later
        /// ShowSecondPoker and ShowAllHandPoker calls are skipped until Hide.
        /// </summary>
        public void ShowPokAnim(bool isSelf, Action callback)
        {
            _isPok = true;
            HideFinger();
            transform.gameObject.SetActive(true);
            _showPokersNode.gameObject.SetActive(true);
            UIPokdeng.StartCoroutine(PlayShowHandPokerAnimInternal(PokdengConfig.ShowPokerTwoPos, PokdengConfig.ShowPokerTwoRotate, isSelf, callback));
        }

        /// <summary>
        /// Resets the view for the next hand, including _isPok, and kills the hint's looping tweens
        /// through HideFinger.
        /// </summary>
        public void Hide()
        {
            _isPok = false;
            transform.gameObject.SetActive(false);
            foreach (var poker in _showPokerList)
            {
                poker.gameObject.SetActive(false);
            }
            _dengAnim.gameObject.SetActive(false);
            HideCardTypeNode();
            HideSpecialCardType();
            HideFinger();
        }
    }
}
