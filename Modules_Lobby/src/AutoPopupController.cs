/*
 * Runs lobby popups one at a time from a queue. Init lines up six coroutines, and Check starts the
 * next one only when no other popup is active. Each coroutine opens its window, waits for it to
 * open and then to close, tears it down, and calls Check again, so the queue drains one popup per
 * round. A coroutine whose feature is off calls Check at once to skip ahead. When CanCheck fails
 * the chain stops. The queue is emptied while the novice guide is pending, and whenever
 * JumpToActionMgr.JumpTo runs with a non-null item.
 */
using Modules_HotFix;
using System.Collections;
using System.Collections.Generic;

namespace Modules_Lobby
{
    public class AutoPopupController : Singleton<AutoPopupController>
    {
        private int _showAutoPopupCount = 0;
        /// <summary>
        /// Pending popups in run order. Check takes from the front, so emptying this queue ends the
        /// chain: the next Check has nothing to start.
        /// </summary>
        private Queue<IEnumerator> _autoPopupQueue = new Queue<IEnumerator>();
        /// <summary>
        /// Holds the six enumerators at indices 0 to 5, in the order Init adds them. The sort
        /// indices passed to Init point into this list.
        /// </summary>
        private List<IEnumerator> _autoPopupList = new List<IEnumerator>();

        /// <summary>
        /// Calling the iterator methods below only creates enumerators. None of their code runs
        /// until Check starts them, so Init opens nothing. An iterator enumerator runs only once,
        /// so Init must be called again before another round of popups.
        /// </summary>
        public void Init(List<int> sort = null)
        {
            _autoPopupQueue.Clear();
            _autoPopupList.Clear();

            _autoPopupList.Add(CheckSigninShow());
            _autoPopupList.Add(CheckActivityCenterShow());
            _autoPopupList.Add(CheckGifgPackShow());
            _autoPopupList.Add(CheckNoviceTaskShow());
            _autoPopupList.Add(CheckTaskLotteryShow());
            _autoPopupList.Add(CheckOfficialFansShow());

            // A null or empty sort keeps the list order: sign-in, activity center, gift pack,
            // novice task, task lottery, official fans.
            if (sort == null || !(sort.Count > 0))
            {
                for (int i = 0; i < _autoPopupList.Count; i++)
                {
                    _autoPopupQueue.Enqueue(_autoPopupList[i]);
                }
            }
            else
            {
                for (int i = 0; i < sort.Count; i++)
                {
                    // Indices at or past the list count are skipped. For example, sort {2, 0, 9}
                    // queues the gift pack check, then the sign-in check, and drops 9.
                    if (_autoPopupList.Count > sort[i] && _autoPopupList[sort[i]] != null)
                    {
                        _autoPopupQueue.Enqueue(_autoPopupList[sort[i]]);
                    }
                }
            }
        }

        /// <summary>
        /// Starts at most one queued popup per call. If a popup is already active, it returns and
        /// leaves the queue as it is, so a later call can resume from the same entry.
        /// </summary>
        public void Check()
        {
            if (DummyWorld.PopupMgr.Instance.IsPopupActive())
                return;

            if (_autoPopupQueue.Count > 0)
            {
                IEnumerator item = _autoPopupQueue.Dequeue();
                DummyWorld.CoroutineProxy.Start(item);
            }
        }

        private IEnumerator CheckSigninShow()
        {
            // If another popup is active or the guide is pending, the coroutine ends without
            // calling Check, which halts the chain. In the guide case the queue is also emptied.
            // Every coroutine below starts with this same gate.
            if (!CanCheck())
            {
                yield break;
            }

            // When the sign-in red dot is off, this popup is skipped: Check runs straight away and
            // starts the next entry.
            if (!LobbyMgr.Instance.GetLobbyRedDotValue("sign"))
            {
                Check();
                yield break;
            }
            UIWelfareCenter.Instance.Open(WelfareType.SignIn);
            // Waiting first for the window to report open and then for it to report closed keeps
            // the next popup from starting while this one is on screen.
            yield return new UnityEngine.WaitUntil(() => {
                return UIWelfareCenter.Instance.IsOpened;
            });
            _showAutoPopupCount++;
            yield return new UnityEngine.WaitUntil(() => {
                return !UIWelfareCenter.Instance.IsOpened;
            });
            // Close and Destroy run only after the window has reported closed. Check then moves on
            // to the next entry.
            UIWelfareCenter.Instance.Close();
            UIWelfareCenter.Instance.Destroy();
            Check();
        }

        private IEnumerator CheckActivityCenterShow()
        {
            if (!CanCheck())
            {
                yield break;
            }

            // There is no feature check here: the activity center opens whenever CanCheck passes.
            UIActivityCenter.Instance.Open();
            yield return new UnityEngine.WaitUntil(() => {
                return UIActivityCenter.Instance.IsOpened;
            });
            _showAutoPopupCount++;
            yield return new UnityEngine.WaitUntil(() => {
                return !UIActivityCenter.Instance.IsOpened;
            });

            UIActivityCenter.Instance.Close();
            UIActivityCenter.Instance.Destroy();
            Check();
        }

        private IEnumerator CheckGifgPackShow()
        {
            if (!CanCheck())
            {
                yield break;
            }

            // The gift pack center is skipped when LobbyMgr reports it closed.
            if (!LobbyMgr.Instance.IsGiftCenterOpen())
            {
                Check();
                yield break;
            }

            UIGiftPackCenter.Instance.Open();
            yield return new UnityEngine.WaitUntil(() => {
                return UIGiftPackCenter.Instance.IsOpened;
            });
            _showAutoPopupCount++;
            yield return new UnityEngine.WaitUntil(() => {
                return !UIGiftPackCenter.Instance.IsOpened;
            });

            UIGiftPackCenter.Instance.Close();
            UIGiftPackCenter.Instance.Destroy();
            Check();
        }

        private IEnumerator CheckNoviceTaskShow()
        {
            if (!CanCheck())
            {
                yield break;
            }

            if (!LobbyMgr.Instance.IsFuncOpen("noviceTask"))
            {
                Check();
                yield break;
            }
            // The novice task and task lottery entries share the UITask window and open it with
            // different TaskType values. The chain waits for the window to close before the next
            // entry can reopen it.
            UITask.Instance.Open(TaskType.NoviceTask);
            _showAutoPopupCount++;

            yield return new UnityEngine.WaitUntil(() => {
                return UITask.Instance.IsOpened;
            });

            yield return new UnityEngine.WaitUntil(() => {
                return !UITask.Instance.IsOpened;
            });

            UITask.Instance.Close();
            UITask.Instance.Destroy();
            // One extra frame passes after Destroy before the next popup is started.
            yield return null;
            Check();
        }

        private IEnumerator CheckTaskLotteryShow()
        {
            if (!CanCheck())
            {
                yield break;
            }

            if (!LobbyMgr.Instance.IsFuncOpen("taskDrawing"))
            {
                Check();
                yield break;
            }

            UITask.Instance.Open(TaskType.TaskLottery);
            yield return new UnityEngine.WaitUntil(() => {
                return UITask.Instance.IsOpened;
            });
            _showAutoPopupCount++;
            yield return new UnityEngine.WaitUntil(() => {
                return !UITask.Instance.IsOpened;
            });

            UITask.Instance.Close();
            UITask.Instance.Destroy();
            Check();
        }

        /// <summary>
        /// 游戏官方粉丝页弹窗
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckOfficialFansShow()
        {
            if (!CanCheck())
            {
                yield break;
            }

            // Once CanCheck passes, this opens with no further condition, like the activity
            // center.
            UIOfficialFans.Instance.Open();
            yield return new UnityEngine.WaitUntil(() => {
                return UIOfficialFans.Instance.IsOpened;
            });
            _showAutoPopupCount++;
            yield return new UnityEngine.WaitUntil(() => {
                return !UIOfficialFans.Instance.IsOpened;
            });
            UIOfficialFans.Instance.Close();
            UIOfficialFans.Instance.Destroy();

            Check();
        }

        /// <summary>
        /// Emptying the queue does not stop a coroutine that is already running. That coroutine
        /// still finishes and calls Check, which then finds nothing to start.
        /// </summary>
        public void ClearAutoPopupQueue()
        {
            _autoPopupQueue.Clear();
        }

        /// <summary>
        /// Returns false while another popup is active. It also returns false while the novice
        /// guide is pending, and in that case every remaining auto popup is dropped rather than
        /// kept.
        /// </summary>
        private bool CanCheck()
        {
            if (DummyWorld.PopupMgr.Instance.IsPopupActive())
            {
                return false;
            }
            else if (NoviceGuideInfo.NeedShowGuide)
            {
                ClearAutoPopupQueue();
                return false;
            }

            return true;
        }
    }
}
