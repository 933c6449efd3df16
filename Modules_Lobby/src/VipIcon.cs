/*
 * Shows a VIP level badge: the level number as text, and a looping Spine animation on track 0
 * chosen by the level's band.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using Spine.Unity;

namespace Modules_Lobby
{
    /// <summary>
    /// vip图标
    /// </summary>
    public class VipIcon
    {
        public Transform transform;
        private Text _level;
        private SkeletonGraphic _iconAnim;

        private const int LEVEL_STEP_1 = 10;
        private const int LEVEL_STEP_2 = 20;

        private int _curLevel = 0;

        public VipIcon(Transform tr)
        {
            transform = tr;

            InitUI();
        }

        private void InitUI()
        {
            _iconAnim = transform.GetComponent<SkeletonGraphic>();
            _level = transform.Find("vipLevel").GetComponent<Text>();
        }

        public void Show(int level)
        {
            _level.text = level.ToString();

            int animIndex = 1;
            // Bands are below 10 for "play1", 10 to 19 for "play2", and 20 and up for "play3";
            // level 15 gives "play2", and zero or negative levels give "play1".
            if (level < LEVEL_STEP_1)
            {   
                animIndex = 1;
            }
            else if(level < LEVEL_STEP_2)
            {
                animIndex = 2;
            }
            else
            {
                animIndex = 3;
            }
            _iconAnim.AnimationState.SetAnimation(0, "play" + animIndex, true);
        }
    }
}
