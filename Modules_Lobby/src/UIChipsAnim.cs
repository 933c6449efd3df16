/*
 * Plays a chip-collect effect: a pool of 25 chips flies along a curved path from a start point to
 * the chips icon while the label counts up to the target value. BindData must run before
 * PlayChipsMoveAnim to set positions and values. PlayChipsMoveAnim starts one coroutine per chip
 * on the panel's CoroutineBehaviour, staggered by _delayTime, and the first chip starts the number
 * count on CoroutineProxy. The last chip fades the end animation and label, hides the panel and
 * raises "LobbyEventNames.EvtUserChipsChange". OnClose stops the sound and both kinds of
 * coroutine.
 */
using Spine.Unity;
using DummyWorld;
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Random = System.Random;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// Input to BindData; moveStartPos and moveTargetPos are world positions and are converted into
    /// the panel's space there.
    /// </summary>
    public class ChipsAnimData
    {
        public string openWindow;
        public Vector3 moveStartPos;
        public long startChips;
        public long endChips;
        public Vector3 moveTargetPos = Vector3.zero;
        /// <summary>
        /// When true the label node fades in during the flight; otherwise its CanvasGroup alpha
        /// stays at 0.
        /// </summary>
        public bool isShow = false;
    }
    public class UIChipsAnim : UIPanel
    {

        public override string Bundle => "Modules_Lobby/CommonUI/UIChipsAnim";
        private Transform _chipLabelNode;
        private Transform _chipsIcon;
        private Text _chipsLabel;
        private GameObject _chipPrefab;
        private SkeletonGraphic _moveEndAnim;
        private CoroutineBehaviour _coroutineBehaviour;
        private Vector3 _moveTargetPos;
        private Vector3 _moveStartPos;
        private bool _isShow;
        private long _startValue; //筹码显示起始值
        private long _targetValue; //筹码目标值
        private Coroutine _chipsNumHandler;
        /// <summary>
        /// Handle returned by HotFixAudioPlayer.Play; 0 means there is no sound for OnClose to
        /// stop.
        /// </summary>
        private int _soundHandler = 0;
        //气泡宽度，动效可改
        private float _bombWidth = 80;
        //筹码列表
        private List<Transform> _chipsList = new List<Transform>();
        //动画播放时间
        private float _animTime = 0.2f;
        //筹码启动动效延迟时间(同时播放)
        private float _delayTime = 0.04f;

        public UIChipsAnim(Transform parent) : base(parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            _coroutineBehaviour = transform.GetComponent<CoroutineBehaviour>();
            _chipLabelNode = transform.Find("ChipNode");
            _chipsLabel = _chipLabelNode.Find("Text").GetComponent<Text>();
            _chipsIcon = _chipLabelNode.Find("Image");
            _moveEndAnim = _chipLabelNode.Find("move_end_anim").GetComponent<SkeletonGraphic>();
            _chipPrefab = transform.Find("chip_prefab").gameObject;
            _moveEndAnim.gameObject.SetActive(true);
            // The label starts invisible and is faded in only when isShow is set.
            _chipLabelNode.GetComponent<CanvasGroup>().alpha = 0;
            // Default target; BindData replaces it with the chips icon's position.
            _moveTargetPos = _chipLabelNode.localPosition;
            gameObject.SetActive(false);
            CreateChips();
        }
    
        /// <summary>
        /// 创建筹码对象
        /// </summary>
        void CreateChips()
        {
            // The 25 chips are created once, placed at the panel's local origin and reused by
            // every play.
            for (int index = 0; index < 25; index++)
            {
                GameObject go = UnityEngine.Object.Instantiate(_chipPrefab);
                go.SetActive(true);
                go.transform.SetParent(transform, false);
                go.transform.localPosition = Vector3.zero;
                _chipsList.Add(go.transform);
            }
        }

        public void BindData(ChipsAnimData agr)
        {
            gameObject.SetActive(true);
            _isShow = agr.isShow;
            // A start value of zero or below counts up from 0.
            _startValue = agr.startChips <= 0 ? 0 : agr.startChips;
            // A positive endChips is used as the target directly; otherwise the target is endChips
            // minus startChips, e.g. start 500 and end 0 give -500.
            _targetValue = agr.endChips <= 0 ? agr.endChips - agr.startChips : agr.endChips;
            // Converted to local space because the chips move with DOLocalPath.
            _moveStartPos = transform.InverseTransformPoint(agr.moveStartPos);
            _chipLabelNode.position = agr.moveTargetPos;
            // The two-argument Vector3 constructor sets the local z to 0 while keeping x and y.
            _chipLabelNode.localPosition = new Vector3(_chipLabelNode.localPosition.x, _chipLabelNode.localPosition.y);//读数图标Y轴隐藏问题
            // The flight ends at the chips icon inside the label node rather than at the node's
            // own origin.
            _moveTargetPos = transform.InverseTransformPoint(_chipsIcon.position);
            // The label shows agr.startChips as given, even when _startValue was clamped to 0.
            _chipsLabel.text = agr.startChips.FormatThousands();
        }
    
        public void SetMoveStartPos(Vector3 pos)
        {
            _moveStartPos = transform.InverseTransformPoint(pos);
            LobbyLog.Log($"UIChipsAnim", $"_moveStartPos transform position{_moveStartPos}");

        }

        /// <summary>
        /// Returns zero until OnStart has found the label node; converting to Vector2 drops z.
        /// </summary>
        public Vector2 GetMoveTargetPos()
        {
            if (_chipLabelNode != null)
            {
                return _chipLabelNode.position;
            }
            return Vector2.zero;
        }
    
        /// <summary>
        /// 执行筹码移动动画
        /// </summary>
        public void PlayChipsMoveAnim()
        {
            if (_isShow)
            {
                _chipLabelNode.GetComponent<CanvasGroup>().DOFade(1f, _animTime);
            }
            // Stops chip flights left from a previous play; the number coroutine runs on
            // CoroutineProxy and is restarted separately by StartChipsNumAnim.
            _coroutineBehaviour.StopAllCoroutines();
            _soundHandler = HotFixAudioPlayer.Play("CommonAudios/lobby_fly_coins_long.mp3");
            for (int index = 0; index < _chipsList.Count; index++)
            {
                int idx = index;
                _coroutineBehaviour.StartCoroutine(PlaySingleChipAnim(_chipsList[idx], idx, _moveStartPos, _moveTargetPos));
            }
        }
    
        /// <summary>
        /// 单个筹码飞行动效
        /// </summary>
        /// <param name="chip">筹码</param>
        /// <param name="index">数组列表下标</param>
        /// <param name="startPos">起点</param>
        /// <param name="targetPos">终点</param>
        /// <returns></returns>
        IEnumerator PlaySingleChipAnim(Transform chip, int index, Vector3 startPos, Vector3 targetPos)
        {
            // The middle control point is the x midpoint, and y is two thirds of the sum of both
            // ys, e.g. start y 0 and target y 600 give 400.
            float x = (startPos.x + targetPos.x) / 2f;
            float y = (startPos.y + targetPos.y) / 3f * 2f;
            chip.localPosition = startPos;
            // The path reads the _moveStartPos and _moveTargetPos fields, not the startPos and
            // targetPos parameters.
            Vector3[] path = new Vector3[]
            {
                _moveStartPos,
                new Vector3(x, y, 0),
                _moveTargetPos,
            };
            float fadeTime = 0.15f;
            float time = 0.4f;
            var anim = chip.Find("anim").GetComponent<SkeletonGraphic>();
            var particle = chip.Find("TaskActDegreeParticle").gameObject;
            var canvasGroup = particle.transform.GetComponent<CanvasGroup>();
            // Kills tweens from an earlier play on the chip and its Spine graphic so they don't
            // override the reset below.
            chip.DOKill();
            chip.Find("anim").DOKill();
            anim.DOKill();
            anim.color = new Color(1f, 1f, 1f, 1f);
            canvasGroup.alpha = 1f;
            particle.SetActive(true);

            // Chip i waits i × 0.04 s, so the last chip (index 24) leaves 0.96 s after the first.
            yield return Yielders.GetWaitForSeconds(index * _delayTime);

            // Only the first chip starts the counter and shows the end animation, once per play.
            if (index == 0)
            {
                StartChipsNumAnim();
                _moveEndAnim.DOFade(1f, 0f);
            }
            Tween twn = chip.DOLocalPath(path, time, PathType.CatmullRom).SetEase(Ease.OutQuart);
            // The chip grows to 1.3 over 0.16 s and then shrinks to 0.8 over another 0.16 s,
            // inside the 0.4 s flight.
            chip.DOScale(Vector3.one * 1.3f, time * 0.4f).OnComplete(() =>
            {
                if (chip != null)
                {
                    chip.DOScale(Vector3.one * 0.8f, time * 0.4f);
                }
            });

            yield return twn.WaitForCompletion();

            // After a 0.15 s delay the chip's Spine graphic and particle fade over 0.15 s, then
            // the chip is parked back at the start point.
            twn = anim.DOFade(0f, fadeTime).SetDelay(fadeTime);
            canvasGroup.DOFade(0f, fadeTime).SetDelay(fadeTime);
            yield return twn.WaitForCompletion();
        
            particle.SetActive(false);
            chip.localPosition = _moveStartPos;
            // Every chip runs the same timings after its staggered delay, so the highest index
            // finishes last and ends the whole effect.
            if (index >= _chipsList.Count - 1)
            {
                //最后一颗筹码时
                //切换
                twn = _moveEndAnim.DOFade(0f, _animTime).SetDelay(_delayTime * 2);
                yield return twn.WaitForCompletion();
                //执行图标与数字的放大消失动画
                twn = _chipLabelNode.GetComponent<CanvasGroup>().DOFade(0f, _animTime);
                yield return twn.WaitForCompletion();
                // The panel hides itself here, and BindData reactivates it for the next play.
                gameObject.SetActive(false);
                EventCenter.Invoke("LobbyEventNames.EvtUserChipsChange");
            }
        }

        #region 筹码数值飞行动画

        /// <summary>
        /// 筹码数值飞行动画
        /// </summary>
        void StartChipsNumAnim()
        {
            if (_chipsNumHandler != null)
            {
                CoroutineProxy.Stop(_chipsNumHandler);
                _chipsNumHandler = null;
            }
            _chipsNumHandler = CoroutineProxy.Start(ChipsNumAnim());
        }

        /// <summary>
        /// 筹码数值飞行动画
        /// </summary>
        /// <returns></returns>
        IEnumerator ChipsNumAnim()
        {
            // The step is a fiftieth of the difference, at least 1, added once per frame. From
            // 1000 to 6000 the step is 100, about 50 frames; a difference under 50 gives a step of
            // 1.
            long chip = (_targetValue - _startValue);
            long num = (chip / 50);
            if (num <= 0) num = 1;
            while (_startValue < _targetValue)
            {
                yield return Yielders.EndOfFrame;
                _startValue += num;
                // Clamps the final step so the label never shows more than the target.
                _startValue = _startValue < _targetValue ? _startValue : _targetValue;
                _chipsLabel.text = _startValue.FormatThousands();
            }

            _startValue = _targetValue;
            _chipsLabel.text = (_targetValue).FormatThousands();
        }

        #endregion

        protected override void OnClose()
        {
            base.OnClose();
            // Only a sound that was actually started is stopped.
            if (_soundHandler > 0)
            {
                Singleton<HotFixAudioPlayer>.Instance.Stop(_soundHandler);
                _soundHandler = 0;
            }
            if (_chipsNumHandler != null)
            {
                CoroutineProxy.Stop(_chipsNumHandler);
                _chipsNumHandler = null;
            }
            _coroutineBehaviour.StopAllCoroutines();
        }
    }
}
