/*
 * Drives one golden egg slot in the task lottery, as a wrapper over a UI transform holding a
 * reward icon, a Spine egg animation and a button. BindData resets the slot to a hidden egg with
 * its button disabled, then shows the reward icon from a local sprite or from a cached image url.
 * A click raises a click-status event, disables the button and asks TaskInfo for a lottery reward;
 * on success the won item's icon is set and the "play1" animation starts. Spine events then reveal
 * the icon and, one second after "finish", raise an event carrying the won type and this slot's
 * index. PlayShowEggReward later opens the matching reward or delivery window, or raises a restart
 * event.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using DG.Tweening;

namespace Modules_Lobby {
             public class TaskLotteryGoldEgg {
        private Image _rewardIcon;
        private Button _eggBtn;
        private SkeletonGraphic _eggAnim;
        private Text _label;
        /// <summary>
        /// Duration in seconds of the timed egg and icon fades in PlayShowEggAnim and
        /// PlayHideEggAnim.
        /// </summary>
        private float _fadeTime = 1.5f;

        /// <summary>
        /// Set only in RequeatTaskLotteryRewardSuccess; PlayShowEggReward does nothing while it is
        /// still null.
        /// </summary>
        private TaskLotteryEggReward _eggReward;
        private TaskLotteryReward _eggData;
        /// <summary>
        /// The last icon url asked for. BindData and a reward success both overwrite it, so an icon
        /// load that was started by an earlier request is dropped when it arrives.
        /// </summary>
        private string _iconUrl;
        private Transform _itemTransform;
        public Transform transform {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }
        public GameObject gameObject {
            get { return transform.gameObject; }
        }

        public TaskLotteryGoldEgg (Transform t) {
            _itemTransform = t;
            Init ();
        }

        private void Init () {
            _rewardIcon = transform.Find ("reward_icon").GetComponent<Image> ();
            _eggAnim = transform.Find ("egg_anim").GetComponent<SkeletonGraphic> ();
            _eggBtn = transform.GetComponent<Button> ();

            _eggAnim.AnimationState.Event += EggAnimEvent;
            // Clearing earlier listeners means a click on this button runs only this wrapper's
            // OnEggClick.
            _eggBtn.onClick.RemoveAllListeners ();
            _eggBtn.onClick.AddListener (OnEggClick);
        }
        public void BindData (TaskLotteryReward agr) {
            // The slot can be rebound to other data. So the icon callbacks below compare the
            // returned url against the last one asked for before writing the sprite.
            _eggData = null;
            _eggData = agr;
            // Both calls use their default false, so the egg is hidden at alpha 0 and the button
            // cannot be clicked until UpdateEggClickInteractable(true) is called.
            UpdateEggAnimStatus ();
            UpdateEggClickInteractable ();
            UpdateEggRewardIconSpite (agr);
        }
        public void UpdateEggRewardIconSpite (TaskLotteryReward agr) {
            _iconUrl = agr.img;
            // A local sprite is applied at once; otherwise the icon stays as it was until the
            // cached image arrives.
            if (Singleton<TaskInfo>.Instance.IsUseLocalSpite (agr.type)) {
                _rewardIcon.sprite = Singleton<TaskInfo>.Instance.GetLocalSpiteByType (agr.type);
                UpdateEggRewardIconStatus (true);
            } else {
                LoadImageCache.LoadImage (agr.img, (s, url) => {
                    //防止加载延时后图片被复用之后再设置成老的图片作为背景图片
                    if (url == _iconUrl && _rewardIcon != null) {
                        UpdateEggRewardIconStatus (true);
                        _rewardIcon.sprite = s;
                    }
                }, null);
            }
        }

        /// <summary>
        /// The egg was left at alpha 0 by BindData, so it fades from 0 to 1 over 1.5 s while the
        /// icon's CanvasGroup fades out; the icon is hidden and the position event is raised only
        /// when the egg fade completes.
        /// </summary>
        public void PlayShowEggAnim () {
            _eggAnim.gameObject.SetActive (true);
            _eggAnim.AnimationState.SetAnimation (0, "play2", false);
            _eggAnim.DOFade (1f, _fadeTime).OnComplete (() => {
                UpdateEggRewardIconStatus ();
                DummyWorld.EventCenter.Invoke ("LobbyEventNames.EVT_UPDATE_TASK_LOTTERY_EGG_POS", null);
            });
            _rewardIcon.GetComponent<CanvasGroup> ().DOFade (0f, _fadeTime);
        }

        /// <summary>
        /// Reverse of PlayShowEggAnim: the button is disabled first, the icon is made active so its
        /// fade-in is visible, and the egg fades out.
        /// </summary>
        public void PlayHideEggAnim () {
            UpdateEggClickInteractable (false);
            _rewardIcon.gameObject.SetActive (true);
            _eggAnim.DOFade (0f, _fadeTime).OnComplete (() => {
                UpdateEggRewardIconStatus (true);
            });
            _rewardIcon.GetComponent<CanvasGroup> ().DOFade (1f, _fadeTime);
        }

        private void UpdateEggAnimStatus (bool status = false) {
            _eggAnim.gameObject.SetActive (status);
            // A zero-length DOFade sets alpha at once, so the next timed fade starts from this
            // value.
            _eggAnim.DOFade (status ? 1 : 0, 0f);
        }

        private void UpdateEggRewardIconStatus (bool status = false) {
            _rewardIcon.gameObject.SetActive (status);
            _rewardIcon.GetComponent<CanvasGroup> ().DOFade (status ? 1 : 0, 0f);
        }

        public void UpdateEggClickInteractable (bool status = false) {
            _eggBtn.interactable = status;
        }

        /// <summary>
        /// The button is disabled before the request, so repeated clicks cannot send more requests
        /// while one is pending.
        /// </summary>
        private void OnEggClick () {
            DummyWorld.EventCenter.Invoke ("LobbyEventNames.EVT_TASK_LOTTERY_EGG_CLICK_STATUS", false);
            UpdateEggClickInteractable ();
            Singleton<TaskInfo>.Instance.RequeatTaskLotteryReward (RequeatTaskLotteryRewardSuccess, null);
        }

        private void RequeatTaskLotteryRewardSuccess (TaskLotteryEggReward agr) {
            _eggReward = agr;
            _eggBtn.interactable = false;
            var reward = _eggReward.GetRewardItem ();
            if (reward != null) {
                // Stores the won item's url so that the check inside the image callback below
                // passes only if the slot was not bound again in the meantime.
                _iconUrl = reward.pic;
                // Game props get their icon from common reward data right away and animate at
                // once; other rewards wait for the image before the animation and sound start.
                if (reward.IsGameProp ()) {
                    var data = reward.ToCommonRewardData();
                    _rewardIcon.sprite = data.GetIcon();
                    UpdateEggAnimStatus (true);
                    _eggAnim.AnimationState.SetAnimation (0, "play1", false);
                    HotFixAudioPlayer.Play("CommonAudios/task_lottery_reward.ogg");
                } else {
                    LoadImageCache.LoadImage (reward.pic, (s, url) => {
                        //防止加载延时后图片被复用之后再设置成老的图片作为背景图片
                        if (url == _iconUrl && _rewardIcon != null) {
                            _rewardIcon.sprite = s;
                            UpdateEggAnimStatus (true);
                            _eggAnim.AnimationState.SetAnimation (0, "play1", false);
                            HotFixAudioPlayer.Play("CommonAudios/task_lottery_reward.ogg");
                        }
                    }, null);
                }
            }
        }

        private void EggAnimEvent (TrackEntry trackEntry, Spine.Event e) {
            // "show" and "finish" are event names keyed in the Spine animation data; any other
            // event is ignored.
            if (e.Data.Name == "show") {
                UpdateEggRewardIconStatus (true);
            } else if (e.Data.Name == "finish") {
                // A zero-length rotation to zero with a 1 s delay works as a one-second timer, and
                // it also snaps the egg's local rotation to zero.
                transform.DOLocalRotate (Vector3.zero, 0f).SetDelay (1f).OnComplete (() => {
                    //显示背后的所有蛋
                    var reward = _eggReward.GetRewardItem ();
                    // A new TaskLotteryReward carries the won type together with the index of the
                    // data this slot was bound to.
                    DummyWorld.EventCenter.Invoke ("LobbyEventNames.EVT_TASK_LOTTERY_SHOW_ALL_EGG", new TaskLotteryReward () { type = reward.typ, index = _eggData.index });
                });
            }
        }
        //显示奖励接口
        public void PlayShowEggReward () {
            // Nothing happens until a reward has arrived and it contains an item.
            if (_eggReward == null) return;
            var reward = _eggReward.GetRewardItem ();
            if (reward == null) return;
            // Type 0 raises the restart event right away and opens no window.
            if (reward.typ == 0) {
                DummyWorld.EventCenter.Invoke ("LobbyEventNames.EVT_TASK_LOTTERY_RESTART", null);
            } else {
                // Types 1, 2, 6 and 7 become one RewardData shown in UIReward; for example typ 2
                // with count 50 gives a single gem entry of 50. Any other type goes to the goods
                // delivery window.
                if (reward.typ == 1 || reward.typ == 2 || reward.typ == 6 || reward.typ == 7) {
                    RewardDatas data = new RewardDatas ();
                    var items = new System.Collections.Generic.List<RewardData> ();
                    var item = new RewardData();
                    if (reward.typ == 1) {
                        item.rewardType = RewardItemType.chips;
                    } else if (reward.typ == 2) {
                        item.rewardType = RewardItemType.gem;
                    } else if (reward.typ == 6) {
                        item.rewardType = RewardItemType.magicEmoji;
                    } else if (reward.typ == 7) {
                        item.rewardType = RewardItemType.foca;
                    }
                    item.count = reward.count;
                    items.Add (item);
                    data.rewardList = items;
                    UIReward.Show (data, null);
                    // The close callback is set on the UIReward singleton after Show, so the
                    // restart event fires when that window closes.
                    UISingletonWindow<UIReward>.Instance.SetCloseCallback(() => {
                        DummyWorld.EventCenter.Invoke ("LobbyEventNames.EVT_TASK_LOTTERY_RESTART", null);
                    });
                } else {
                    UIGoodsDeliverData deliver = new UIGoodsDeliverData();
                    deliver.reward = reward;
                    deliver.deliverId = _eggReward.deliverID;
                    deliver.status = _eggReward.status;
                    deliver.newGet = true;
                    deliver.orderSrc = GoodsDeliverOrderSrc.taskLottery;
                    GoodsDeliverInfo.GetGoodsRewardOpenWindow(deliver);
                }
                // The egg is cleared only for non-zero types; type 0 leaves it as it is.
                _eggAnim.DOFade (0f, 0f);
            }
        }
    }
}
