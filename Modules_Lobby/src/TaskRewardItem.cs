/*
 * Fills one reward cell's icon, label and effect node from either a RewardData or a
 * TaskLotteryReward. The RewardData path sets the count and icon at once and hides the effect. The
 * lottery path shows the name, sets the effect node and then uses a local sprite or loads the
 * picture by URL. _boundImg holds the URL the cell currently expects, so a load finishing after a
 * later bind is dropped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class TaskRewardItem
    {
        private Image _rewardIcon;
        private Text _rewardLabel;
        private GameObject _fromeAnimNode;
        private Transform _itemTransform;
        /// <summary>
        /// Null whenever the icon was set at once; otherwise it holds the URL of the pending load.
        /// </summary>
        private string _boundImg;

        public Transform transform
        {
            get
            {
                return this._itemTransform;
            }
            set
            {
                this._itemTransform = value;
            }
        }

        public GameObject gameObject
        {
            get
            {
                return this.transform.gameObject;
            }
        }

        public TaskRewardItem(Transform t)
        {
            this._itemTransform = t;
            this.Init();
        }

        private void Init()
        {
            this._rewardIcon = this.transform.Find("icon").GetComponent<Image>();
            this._rewardLabel = this.transform.Find("reward_label").GetComponent<Text>();
            this._fromeAnimNode = this.transform.Find("frome_anim").gameObject;
        }

        public void BindData(RewardData agr)
        {
            this._fromeAnimNode.SetActive(false);
            // Clearing it means a load started by an earlier lottery bind no longer matches, so it
            // cannot replace this icon.
            this._boundImg = null;
            this._rewardLabel.text = DummyWorld.StringUtils.ToString(agr.count);
            this._rewardIcon.sprite = agr.GetIcon();
        }

        public void BindData(TaskLotteryReward agr)
        {
            this._rewardLabel.text = DummyWorld.StringUtils.ToString(agr.name);
            // The effect node shows for any nonzero specialEffect.
            this._fromeAnimNode.SetActive(agr.specialEffect != 0);
            this._boundImg = agr.img;

            if (Singleton<TaskInfo>.Instance.IsUseLocalSpite(agr.type))
            {
                // Cleared because the local sprite is final, so no pending load may overwrite it.
                this._boundImg = null;
                this._rewardIcon.sprite = Singleton<TaskInfo>.Instance.GetLocalSpiteByType(agr.type);
            }
            else
                LoadImageCache.LoadImage(agr.img, (sprite, url) =>
                {
                    if (url == this._boundImg && this._rewardIcon != null)
                        this._rewardIcon.sprite = sprite;
                }, null);
        }
    }
}
