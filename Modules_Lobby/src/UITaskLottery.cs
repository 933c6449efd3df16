/*
 * Shows a grid of gold eggs, one per lottery reward, along with the current hammer count, and
 * animates the eggs in response to event-center messages. Each time the window is shown, it
 * reloads the reward list and config from the TaskInfo singleton, then either rebinds the existing
 * eggs or rebuilds and lays them out centred on the reward node. The handlers registered through
 * _events can gather the eggs to the centre and send them back, toggle whether they can be
 * clicked, replay the reveal, and show the rewards on the eggs that were not picked. Index i means
 * the same egg in the reward list, _goldEggList and _goldEggPosList.
 */
using DG.Tweening;
using DummyWorld;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 匠人试炼主界面
    /// </summary>
    public class UITaskLottery : UISingletonWindow<UITaskLottery>
    {
        /// <summary>
        /// 金蛋展示部分
        /// </summary>
        private Transform _rewardNode;
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private Button _returnBtn;
        /// <summary>
        /// 匠人试炼锤子数量
        /// </summary>
        private Text _hammerLabel;
        /// <summary>
        /// Template egg under PrefabNode. CreateGoldEgg clones it once per reward and activates
        /// each clone explicitly.
        /// </summary>
        private GameObject _goldEggPrefab;
        /// <summary>
        /// 匠人试炼配置
        /// </summary>
        private TaskLotteryConfig _lotteryConfigData;
        /// <summary>
        /// 匠人试炼奖励列表
        /// </summary>
        private List<TaskLotteryReward> _lotteryRewardList = null;
        /// <summary>
        /// 金蛋大小
        /// </summary>
        private Vector2 _goldEggSize = new Vector2(150f, 126f);
        /// <summary>
        /// 金蛋奖励间距
        /// </summary>
        private float _offsetX = 66;
        /// <summary>
        /// Vertical gap between egg rows, in the same local units as _goldEggSize.
        /// </summary>
        private float _offsetY = 66;
        /// <summary>
        /// Duration of each leg of the gather-and-return move in PlayMoveGoldEggPositionAnim.
        /// </summary>
        private float _moveTime = 0.3f;

        /// <summary>
        /// Grid slot of each egg. It is filled only when the eggs are rebuilt, and it is the return
        /// target after the eggs gather at the centre.
        /// </summary>
        private List<Vector2> _goldEggPosList = new List<Vector2>();
        private List<TaskLotteryGoldEgg> _goldEggList = new List<TaskLotteryGoldEgg>();
        /// <summary>
        /// Event name to handler map, kept so that RemoveEventListeners passes the same delegate
        /// instances that were added.
        /// </summary>
        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();

        public override WinType WinType => WinType.Page;

        public override string Bundle => "Modules_Lobby/TaskModule/TaskPrefab/UITaskLottery";

        protected override void OnStart()
        {
            base.OnStart();
            _rewardNode = transform.Find("content/reward_node");
            _returnBtn = transform.Find("content/return_btn").GetComponent<Button>();
            _hammerLabel = transform.Find("content/lottery_hammer_label").GetComponent<Text>();
            _goldEggPrefab = transform.Find("PrefabNode/TaskLotteryGoldEgg").gameObject;
            // The return button only closes the window.
            _returnBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();
           
            // Data is fetched again on every show, so rebinding picks up the latest rewards and
            // hammer count.
            _lotteryRewardList = Singleton<TaskInfo>.Instance.GetLotteryRewardList();
            _lotteryConfigData = Singleton<TaskInfo>.Instance.GetLotteryConfigData();

            CreateGoldEgg();
            // The count is passed as an object, the same shape as the hammer-update event payload.
            UpdateLotteryHammer(_lotteryConfigData.curHammer);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // These keys are plain strings and must match the invokers exactly; for example,
            // UITaskLotteryRewardRecore.Close raises the restart key, which reaches
            // PlayShowEggAnim.
            _events.Add("LobbyEventNames.EVT_UPDATE_TASK_LOTTERY_EGG_POS", PlayMoveGoldEggPositionAnim);
            _events.Add("LobbyEventNames.EVT_UPDATE_TASK_LOTTERY_HAMMER", UpdateLotteryHammer);
            _events.Add("LobbyEventNames.EVT_TASK_LOTTERY_EGG_CLICK_STATUS", OnUpdateEggClickStatus);
            _events.Add("LobbyEventNames.EVT_TASK_LOTTERY_RESTART", PlayShowEggAnim);
            _events.Add("LobbyEventNames.EVT_TASK_LOTTERY_SHOW_ALL_EGG", OnShowAllEggRewardIcon);

            foreach (var item in _events)
            {
                EventCenter.AddListener(item.Key, item.Value);
            }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            foreach (var item in _events)
            {
                EventCenter.RemoveListener(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 创建金蛋
        /// </summary>
        private void CreateGoldEgg()
        {
            // The config column count is the number of eggs per row (held in "row"), and "col"
            // becomes the number of rows. For example, 9 rewards with a config col of 4 give 4 per
            // row and CeilToInt(9/4) = 3 rows.
            var row = _lotteryConfigData.col;
            var col = Mathf.CeilToInt((float)_lotteryRewardList.Count / row);
            // Centre of the leftmost egg, so the grid is centred at x = 0. With 4 per row: total
            // width 4*150 + 3*66 = 798, so -399 + 75 = -324.
            var startX = -(row * _goldEggSize.x + (row - 1) * _offsetX) * 0.5f + _goldEggSize.x * 0.5f;
            // Centre of the top row. With 3 rows: total height 3*126 + 2*66 = 510, so 255 - 63 =
            // 192.
            var startY = (col * _goldEggSize.y + (col - 1) * _offsetY) * 0.5f - _goldEggSize.y * 0.5f;


            // When the egg count is unchanged, the existing eggs are rebound in place and keep the
            // positions from their last build.
            if (_goldEggList.Count == _lotteryRewardList.Count) //重复请求数据刷新
            {
                for (var i = 0; i < _goldEggList.Count; i++)
                {
                    var idx = i;
                    // The stored index lets OnShowAllEggRewardIcon map a won reward back to its
                    // egg.
                    _lotteryRewardList[idx].index = idx;
                    _goldEggList[idx].BindData(_lotteryRewardList[idx]);
                }
                PlayShowEggAnim();
            }
            else
            {
                // A different count discards every child egg and both lists before the rebuild.
                _rewardNode.gameObject.RemoveAllChildren();
                _goldEggList.Clear();
                _goldEggPosList.Clear();
                var curCol = 0;
                var curRow = 0;
                for (var i = 0; i < _lotteryRewardList.Count; i++)
                {
                    var idx = i;
                    _lotteryRewardList[idx].index = idx;

                    var go = Object.Instantiate(_goldEggPrefab);
                    go.SetActive(true);
                    var goldEgg = new TaskLotteryGoldEgg(go.transform);
                    goldEgg.transform.SetParent(_rewardNode, false);
                    goldEgg.BindData(_lotteryRewardList[idx]);
                    _goldEggList.Add(goldEgg);

                    // The wrap check runs before placement, so the first egg sits at (0, 0). With
                    // 4 per row, i = 4 resets curCol and moves to row 1.
                    if (curCol >= row)
                    {
                        curCol = 0;
                        curRow++;
                    }
                    // Each step is 150 + 66 = 216 across and 126 + 66 = 192 down, so egg 4 lands
                    // at (-324, 0) when startY is 192.
                    _goldEggPosList.Add(new Vector2(startX + curCol * (_goldEggSize.x + _offsetX), startY - curRow * (_goldEggSize.y + _offsetY)));
                    goldEgg.transform.localPosition = _goldEggPosList[idx];
                    curCol++;
                }
                PlayShowEggAnim();
                CDebug.Log(DebugType.View, "[UITaskLottery OnStart] _startX = {0} _startY = {1}", startX, startY);
            }
        }

        /// <summary>
        /// Every egg moves to the node centre, waits 0.12 s, returns to its slot, and only then
        /// becomes clickable. DOKill(false) stops running moves without completing them, so a
        /// repeated event restarts from the current positions.
        /// </summary>
        private void PlayMoveGoldEggPositionAnim(object agr)
        {
            for (int i = 0; i < _goldEggList.Count; i++)
            {
                var idx = i;
                _goldEggList[idx].transform.DOKill(false);
                _goldEggList[idx].transform.DOLocalMove(Vector3.zero, _moveTime).OnComplete(() =>
                {
                    _goldEggList[idx].transform.DOLocalMove(_goldEggPosList[idx], _moveTime).SetDelay(0.12f).OnComplete(() =>
                    {
                        _goldEggList[idx].UpdateEggClickInteractable(true);
                    });
                });
            }
        }

        /// <summary>
        /// A zero-length rotate with a 1.5 s delay acts as a timer before every egg plays its show
        /// animation. Killing tweens on _rewardNode cancels any pending timer, including the one
        /// set in OnShowAllEggRewardIcon.
        /// </summary>
        private void PlayShowEggAnim(object agr = null)
        {
            _rewardNode.DOKill(false);
            _rewardNode.DOLocalRotate(Vector3.zero, 0).SetDelay(1.5f).OnComplete(() =>
            {
                for (var i = 0; i < _goldEggList.Count; i++)
                {
                    _goldEggList[i].PlayShowEggAnim();
                }
            });
        }

        /// <summary>
        /// 刷新匠人锤子
        /// </summary>
        /// <param name="agr">数量</param>
        private void UpdateLotteryHammer(object agr = null)
        {
            // The payload may be a number or null; it is converted to text through StringUtils.
            var count = StringUtils.ToString(agr);
            _hammerLabel.text = StringUtils.ToString(count);
        }

        private void OnUpdateEggClickStatus(object agr)
        {
            // The payload must be a boxed bool, or the unboxing cast throws.
            var flag = (bool)agr;
            for (var i = 0; i < _goldEggList.Count; i++)
            {
                _goldEggList[i].UpdateEggClickInteractable(flag);
            }
        }

        private void OnShowAllEggRewardIcon(object agr)
        {
            // The payload is the reward that was won, and its index is the egg that was picked. A
            // null payload passes the cast and returns on the next line.
            var data = (TaskLotteryReward)agr;
            if (data == null) { return; }
            var eggIndex = data.index;
            CDebug.Log(DebugType.View, "[TaskLottery OnShowAllEggRewardIcon] data.type = {0} eggIndex = {1}", data.type, eggIndex);
            if (eggIndex >= 0 && eggIndex < _goldEggList.Count)
            {
                var allShowList = new List<TaskLotteryReward>();
                // The match is the first reward with the same type, not the same index; with no
                // match FindIndex gives -1 and every reward is kept. For example, 6 rewards with
                // the won type at position 2 leave 5 rewards for the 5 other eggs.
                var idx = _lotteryRewardList.FindIndex(item => item.type == data.type);
                for (var i = 0; i < _lotteryRewardList.Count; i++)
                {
                    if (i != idx)
                    {
                        allShowList.Add(_lotteryRewardList[i]);
                    }
                }

                var otherList = new List<TaskLotteryGoldEgg>();
                for (var i = 0; i < _goldEggList.Count; i++)
                {
                    if (i != eggIndex)
                    {
                        otherList.Add(_goldEggList[i]);
                    }
                }
                // Pairing is by order: the i-th remaining egg shows the i-th remaining reward and
                // then plays its hide animation.
                for (var i = 0; i < otherList.Count; i++)
                {
                    if (allShowList[i] != null)
                    {
                        otherList[i].UpdateEggRewardIconSpite(allShowList[i]);
                        otherList[i].PlayHideEggAnim();
                    }
                }
                // The same 1.5 s timer trick reveals the picked egg's reward, and it replaces any
                // pending show-egg timer.
                _rewardNode.DOKill(false);
                _rewardNode.DOLocalRotate(Vector3.zero, 0).SetDelay(1.5f).OnComplete(() =>
                {
                    _goldEggList[eggIndex].PlayShowEggReward();
                });
            }

        }
    }
}
