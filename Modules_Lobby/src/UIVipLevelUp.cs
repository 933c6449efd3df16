/*
 * Top-layer window that animates the VIP badge on a level-up. OnShow takes the current VIP level
 * from Global.user and the previous level from the open parameter, falling back to the current
 * level. ShowLevelUp then plays a tier-crossing animation or the plain animation for the tier.
 * Spine events drive the rest: "playComplete1" reveals the level text and "playComplete2" switches
 * to the looping animation of the current tier. Levels below 10 use animation 4, 10 to 19 use 5,
 * and 20 and up use 6.
 */
using DummyWorld;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Modules_Lobby {
    public class UIVipLevelUp : UISingletonWindow<UIVipLevelUp> {
        public override WinType WinType {
            get { return WinType.TOP; }
        }

        public override string Bundle {
            get { return "Modules_Lobby/VipModule/VipPrefab/UIVipLevelUp"; }
        }

        private Text _level;
        private SkeletonGraphic _iconAnim;

        //每10级为一阶段
        private const int LEVEL_STEP_1 = 10;

        private const int LEVEL_STEP_2 = 20;

        /// <summary>
        /// The current level is kept because AnimEvent picks the loop animation from it after the
        /// play animation ends.
        /// </summary>
        private int _vipLevel;
        private int _lastLevel;

        protected override void OnStart() {
            base.OnStart();
            _iconAnim = transform.Find("content/vipIcon").GetComponent<SkeletonGraphic>();
            _level = transform.Find("content/vipIcon/vipLevel").GetComponent<Text>();
            _iconAnim.Initialize(false);
            // The handler is attached once, and every later step after the first animation depends
            // on these events.
            _iconAnim.AnimationState.Event += this.AnimEvent;
        }

        protected override void OnShow() {
            base.OnShow();
            _vipLevel = Global.user.vipLevel;
            _lastLevel = Global.user.vipLevel;
            // The parameter is parsed with a default of 0, so "9" gives a previous level of 9 and
            // unparsable input gives 0.
            if (this.param != null) _lastLevel = StringUtils.ToInt(this.param, 0);
            ShowLevelUp(_lastLevel, _vipLevel);
        }

        //直接显示
        public void Show(int level) {
            _level.text = level.ToString();
            int playIndex = 1;
            // Level 15 falls in the middle tier and plays "play5", and level 25 plays "play6".
            if (level < LEVEL_STEP_1) {
                playIndex = 4;
            }
            else if (level < LEVEL_STEP_2) {
                playIndex = 5;
            }
            else {
                playIndex = 6;
            }

            _iconAnim.AnimationState.SetAnimation(0, ("play" + playIndex), false);
        }

        // 播放进去的动画
        private void ShowLoopAnim(int level) {
            int playIndex = 1;
            if (level < LEVEL_STEP_1) {
                playIndex = 4;
            }
            else if (level < LEVEL_STEP_2) {
                playIndex = 5;
            }
            else {
                playIndex = 6;
            }

            // The loop name follows the same tiers, so level 7 loops "play4_loop" and repeats
            // until another animation replaces it.
            _iconAnim.AnimationState.SetAnimation(0, StringUtils.Format("play{0}_loop", playIndex), true);
        }

        private void AnimEvent(TrackEntry trackEntry, Event e) {
            if (e.Data.Name.Equals("playComplete1")) {
                _level.gameObject.SetActive(true);
            }
            else if (e.Data.Name.Equals("playComplete2")) {
                ShowLoopAnim(_vipLevel);
            }
        }

        //播放从某个等级升级动画
        public void ShowLevelUp(int lastLevel, int curLevel) {
            // The level text is hidden until the animation raises "playComplete1".
            _level.gameObject.SetActive(false);
            _level.text = curLevel.ToString();
            // Only the exact steps from 9 to 10 and from 19 to 20 play a transition, so a jump
            // from 8 to 12 falls through to Show and plays "play5".
            if (lastLevel == 9 && curLevel == LEVEL_STEP_1) {
                _iconAnim.AnimationState.SetAnimation(0, "play4_5", false);
            }
            else if (lastLevel == 19 && curLevel == LEVEL_STEP_2) {
                _iconAnim.AnimationState.SetAnimation(0, "play5_6", false);
            }
            else {
                Show(curLevel);
            }
        }
    }
}
