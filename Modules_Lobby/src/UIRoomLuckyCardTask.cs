/*
 * Shows the player's current lucky-card room task in two layouts: an expanded one with a progress
 * slider and a compact pick-up one. On show, on refresh and on pushed update events, the panel
 * stores the task in _curTaskData and redraws it. Finish effects play when progress first reaches
 * the total. Tapping a completed task claims the reward. Six card objects then fly to the reward
 * position, a reward tip rises and fades, and the task is requested again. isPlaying blocks new
 * claims during that sequence, and isFishAllTask stops requests until a new-day reset.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ValleZo;
using LitJson;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Modules_Lobby
{
	/// <summary>
	/// Lookups happen in OnStart, so every other method assumes OnStart has already run.
	/// </summary>
	public class UIRoomLuckyCardTask : UIPanel
	{
		Transform _content;
		Transform _taskPanel;
		Transform _taskExtendPanel;  //扩展任务面板
		Transform _taskPickUpPanel;  //领取任务面板
		Text _extendTaskName;
		Text _extendTaskLuckyCardValue;
		Text _pickUpTaskName;
		Text _pickUpTaskLuckyCardValue;
		Button _extendBtn;
		Button _pickUpBtn;
		Button _extendTaskBtn;
		Button _pickUpTaskBtn;

		CanvasGroup _taskPanelCanvasGroup;

		Slider _processSlider;
		Text _processText;

		Transform _rewardTips;
		Text _rewardLuckyCard;
		/// <summary>
		/// Blink sequence for a new task; it is killed before a new one starts, so two sequences
		/// never fight over the alpha.
		/// </summary>
		Sequence _refreshQuence;
		/// <summary>
		/// Starts at the task panel's position and can be replaced through SetRewardTipsPos; it is
		/// both where the cards fly to and where the reward tip appears.
		/// </summary>
		Vector2 _rewardTipsWorldPos;
		Transform _particle;

		/// <summary>
		/// Filled once by CreateChips and reused for every reward; its count also tells
		/// PlaySingleChipAnim which card is last.
		/// </summary>
		List<Transform> _cardsList = new List<Transform>();
		Transform _extendTaskLuckyCardIcon;
		Transform _pickUpTaskLuckyCardIcon;
		Transform _pickUpRewardNode;
		float _delayTime = 0.1f;
		float _animTime = 0.2f;
		
		GameObject _luckyCardPrefab;
		CoroutineBehaviour _coroutineBehaviour;
		/// <summary>
		/// True from the reward response until the reward tip finishes; GetTaskReward ignores taps
		/// while it is set.
		/// </summary>
		bool isPlaying = false;
		SkeletonGraphic _moveEndAnim;
		int _soundHandler;
		/// <summary>
		/// Set by certain request failures; while true, RefreshTask sends nothing until ResetTask
		/// clears it.
		/// </summary>
		bool isFishAllTask = false;  //是否完成所有任务

		SkeletonGraphic _extandLightAnim;
		SkeletonGraphic _extandFinishAnim;
		SkeletonGraphic _pickUpLightAnim;
		SkeletonGraphic _pickUpFinishAnim;

        RewardDatas _rewardDatas;
		RoomLuckyCardTaskData _curTaskData;
		UIRoomLuckyCardTaskParam _uiParam;

		public UIRoomLuckyCardTask(GameObject go, Transform parent) : base(go, parent) { }

		protected override void OnStart()
		{
			base.OnStart();

			_content = transform.Find("content");
			_taskPanel = _content.Find("taskPanel");
			_taskPanelCanvasGroup = _taskPanel.GetComponent<CanvasGroup>();

			_taskExtendPanel = _taskPanel.Find("extendPanel");
			_extendTaskName = _taskExtendPanel.Find("taskName").GetComponent<Text>();
			_extendTaskLuckyCardValue = _taskExtendPanel.Find("reward/luckyCard").GetComponent<Text>();
			_extendTaskLuckyCardIcon = _taskExtendPanel.Find("reward/icon");
			_pickUpBtn = _taskExtendPanel.Find("pickUpBtn").GetComponent<Button>();
			_processSlider = _taskExtendPanel.Find("processSlider").GetComponent<Slider>();
			_processText = _taskExtendPanel.Find("processText").GetComponent<Text>();
			_extendTaskBtn = _taskExtendPanel.Find("taskBg").GetComponent<Button>();
			_extandLightAnim = _taskExtendPanel.Find("lightAnim").GetComponent<SkeletonGraphic>();			
			_extandFinishAnim = _taskExtendPanel.Find("finishAnim").GetComponent<SkeletonGraphic>();
			// Initialize builds the skeleton, so AnimationState exists before the event handler is
			// attached; the same order is used for the pick-up animation.
			_extandFinishAnim.Initialize(false);
			_extandFinishAnim.AnimationState.Event += ExtandFinishAnimEvent;

			_taskPickUpPanel = _taskPanel.Find("pickUpPanel");
			_pickUpTaskName = _taskPickUpPanel.Find("taskName").GetComponent<Text>();
			_pickUpTaskLuckyCardValue = _taskPickUpPanel.Find("reward/luckyCard").GetComponent<Text>();
			_pickUpTaskLuckyCardIcon = _taskPickUpPanel.Find("reward/icon");
			_extendBtn = _taskPickUpPanel.Find("extendBtn").GetComponent<Button>();
			_pickUpTaskBtn = _taskPickUpPanel.Find("taskBg").GetComponent<Button>();
			_pickUpLightAnim = _taskPickUpPanel.Find("lightAnim").GetComponent<SkeletonGraphic>();			
			_pickUpFinishAnim = _taskPickUpPanel.Find("finishAnim").GetComponent<SkeletonGraphic>();
			_pickUpFinishAnim.Initialize(false);
			_pickUpFinishAnim.AnimationState.Event += PickUpFinishAnimEvent;
			_pickUpRewardNode = _taskPickUpPanel.Find("reward");

			_rewardTips = _content.Find("rewardTips");
			_rewardLuckyCard = _rewardTips.Find("reward/luckyCard").GetComponent<Text>();

			// Host for the card flight coroutines; PlayChipsMoveAnim stops all of its coroutines
			// before starting new ones.
			_coroutineBehaviour = transform.GetComponent<CoroutineBehaviour>();
			// Template object; CreateChips clones it, so the lookup must come before that call.
			_luckyCardPrefab = _taskPanel.Find("luckyCardprefab").gameObject;

			_moveEndAnim = _taskPanel.Find("moveEndAnim").GetComponent<SkeletonGraphic>();

			_pickUpBtn.onClick.AddListener(OnClickPickUpBtn);
			_extendBtn.onClick.AddListener(OnClickExtendBtn);
			// Everything stays hidden until task data arrives; ShowTaskPanel and InitUI reveal the
			// parts.
			_taskPanel.gameObject.SetActive(false);
			_taskExtendPanel.gameObject.SetActive(false);
			_taskPickUpPanel.gameObject.SetActive(false);
			_rewardTips.gameObject.SetActive(false);

			_rewardTipsWorldPos = _taskPanel.position;

			// Both task backgrounds claim the reward; GetTaskReward itself checks that the task is
			// complete.
			_extendTaskBtn.onClick.AddListener(GetTaskReward);
			_pickUpTaskBtn.onClick.AddListener(GetTaskReward);

			CreateChips();
		}

		protected override void AddEventListeners()
		{
			base.AddEventListeners();

			// A new-day broadcast calls ResetTask directly, which is why ResetTask takes an
			// optional object argument.
			EventCenter.AddListener("LobbyEventNames.EvtLuckyCardTaskUpdate", OnTaskUpdate);
			EventCenter.AddListener("LobbyEventNames.BroadcastNewDay", ResetTask);
		}

		protected override void RemoveEventListeners()
		{
			base.RemoveEventListeners();

			EventCenter.RemoveListener("LobbyEventNames.EvtLuckyCardTaskUpdate", OnTaskUpdate);
			EventCenter.RemoveListener("LobbyEventNames.BroadcastNewDay", ResetTask);
		}

		protected override void OnShow()
		{
			base.OnShow();

			// When no parameter is given, a default parameter object is used, and OnTaskUpdate and
			// InitUI read _uiParam afterwards.
			if (param != null)
			{
				_uiParam = param as UIRoomLuckyCardTaskParam;
			}
			else
			{
				_uiParam = new UIRoomLuckyCardTaskParam();
			}
			InitUI(_uiParam.isDefalutExtend);

			RoomLuckyCardInfo.ReqLuckyCardTask(ReqTaskCallback, ReqTaskFail);
		}

		/// <summary>
		/// isExpand chooses the visible layout; the two toggle buttons appear only when switching
		/// layouts is supported.
		/// </summary>
		void InitUI(bool isExpand)
		{
			_taskExtendPanel.gameObject.SetActive(isExpand);
			_taskPickUpPanel.gameObject.SetActive(!isExpand);

			_pickUpBtn.gameObject.SetActive(_uiParam.isSupportExtend);
			_extendBtn.gameObject.SetActive(_uiParam.isSupportExtend);
		}

		void OnNewDay(object data)
		{
			ResetTask();
		}

        void ReqTaskCallback(RoomLuckyCardTaskData taskData)
        {
            // isFirstReq is true for the first data or a different task id. isUpdateNeedAction is
            // true only on the move from incomplete to complete: a stored 4/5 followed by 5/5
            // gives true, while 5/5 followed by 5/5 gives false.
            bool isFirstReq = (_curTaskData == null || _curTaskData.taskId != taskData.taskId);
            bool isUpdateNeedAction = (_curTaskData != null && _curTaskData.currentProcess != _curTaskData.totalProcess && taskData.currentProcess == taskData.totalProcess);
            _curTaskData = taskData;
            ShowTaskInfo(isUpdateNeedAction);
            // The blink plays only for a newly seen task that is not yet finished.
            if (isFirstReq && _curTaskData.currentProcess != _curTaskData.totalProcess)
            {
                ShowNewTaskAnim();
            }
        }

        void ReqTaskFail(int retCode)
        {
            CDebug.Log(DebugType.Lobby, "[UIRoomLuckyCardTaskParam ReqTaskFail] retCode = {0}", retCode);
            // Finish, NotExist and Inner mark every task as done and stop later refreshes.
            // ServerStop only hides the panel, so RefreshTask still requests later. Other codes
            // change nothing.
            if (retCode == (int)ErrorCode.Finish ||
                retCode == (int)ErrorCode.NotExist ||
                retCode == (int)ErrorCode.Inner)
            {
                isFishAllTask = true;
                HideTaskPanel();
            }
            else if (retCode == (int)ErrorCode.ServerStop)
            {
            	HideTaskPanel();
            }
        }

		public void RefreshTask()
		{
			if (!isFishAllTask)
			{
				RoomLuckyCardInfo.ReqLuckyCardTask(ReqTaskCallback, ReqTaskFail);
			}
		}

		public void ResetTask(object data=null)
		{
			isFishAllTask = false;
			RefreshTask();
		}


		void OnTaskUpdate(object data)
		{
			// With delayed rewards, pushed updates are ignored and the data changes only through
			// explicit requests.
			if (_uiParam.isDelayReward) return;
			var _data = JsonMapper.ToObject<RoomLuckyCardTaskData>(StringUtils.ToString(data, ""));
            // Uses the same incomplete-to-complete test as ReqTaskCallback but never plays the
            // new-task blink.
            bool isNeedAction = (_curTaskData != null && _curTaskData.currentProcess != _curTaskData.totalProcess && _data.currentProcess == _data.totalProcess);
            _curTaskData = _data;
			ShowTaskInfo(isNeedAction);
		}

		void GetTaskReward()
		{
			// The claim needs full progress and no flight in progress; isPlaying is only set once
			// the response arrives.
			if (_curTaskData.currentProcess == _curTaskData.totalProcess && !isPlaying)
			{
				RoomLuckyCardInfo.LuckyCardTaskReward((RewardDatas data) => {
					_rewardDatas = data;
					isPlaying = true;
					// In the WildDragon scene the card flight is skipped and the tip shows
					// directly.
					if(Global.CurrentSceneType == SceneType.WildDragon)
					{
						ShowRewardTips(_rewardDatas);
					}
					else
					{
						PlayChipsMoveAnim();
					}
				}, null);
			}
		}

        //进度任务信息
        void ShowTaskInfo(bool needShowFinishAnim)
		{
			// The labels are still filled when the feature check keeps the panel hidden.
			ShowTaskPanel();

			//扩展任务信息
			_extendTaskName.text = _curTaskData.taskName;
			// This local shadows the _rewardDatas field, which keeps holding the last claimed
			// reward.
			RewardDatas _rewardDatas = _curTaskData.GetRewardDatas();
			_extendTaskLuckyCardValue.text = _rewardDatas.Foca.FormatBigInt();
			// The float cast avoids integer division: 3 of 4 gives 0.75 instead of 0.
			_processSlider.value = (float)_curTaskData.currentProcess / _curTaskData.totalProcess;
			_processText.text = _curTaskData.currentProcess.FormatThousands() + "/" + _curTaskData.totalProcess.FormatThousands();

			//领取任务信息
			_pickUpTaskName.text = _curTaskData.taskName;
			_pickUpTaskLuckyCardValue.text = _rewardDatas.Foca.FormatBigInt();

			// Three cases: a fresh completion plays the finish animation; an already-complete task
			// jumps to the finished idle state; an incomplete task hides the effects and shows the
			// progress.
			if (needShowFinishAnim)
			{
				ShowFinishAnim(true);
			}
			else
			{
				if (_curTaskData.currentProcess == _curTaskData.totalProcess)
				{
					ShowFinishAnim(true, true);
				}
				else
				{
					ShowFinishAnim(false, true);
				}
			}
		}

		void ExtandFinishAnimEvent(TrackEntry trackEntry, Event e)
		{
			// On the "vanish" event the progress display is hidden, but only if the task is still
			// complete when the event fires.
			if ((e.Data.Name == "vanish") && _curTaskData.currentProcess == _curTaskData.totalProcess)
			{
				_processSlider.gameObject.SetActive(false);
				_processText.gameObject.SetActive(false);
			}
		}

		void PickUpFinishAnimEvent(TrackEntry trackEntry, Event e)
		{
			if ((e.Data.Name == "move") && _curTaskData.currentProcess == _curTaskData.totalProcess)
			{
				// On the "move" event the reward node is placed at the same position the finished
				// idle layout uses.
				_pickUpRewardNode.localPosition = new Vector3(-5.5f, 1.2f);
			}
		}

		/// <summary>
		/// isShow toggles all four effect objects. With showIdel the static layout is set and both
		/// animations jump to their stop frames. Without it, the visible panel plays its animation
		/// and the other jumps to its final frame. For example, with the expanded panel showing,
		/// "play1" runs while the pick-up side is set to "stop2" and its reward node moves at once.
		/// </summary>
		void ShowFinishAnim(bool isShow, bool showIdel = false)
		{
			_extandFinishAnim.gameObject.SetActive(isShow);
			_pickUpFinishAnim.gameObject.SetActive(isShow);
			_extandLightAnim.gameObject.SetActive(isShow);
			_pickUpLightAnim.gameObject.SetActive(isShow);

			if (showIdel)
			{
				_processSlider.gameObject.SetActive(!isShow);
				_processText.gameObject.SetActive(!isShow);
				// The higher position is the completed layout and the lower one the in-progress
				// layout.
				_pickUpRewardNode.localPosition = isShow ? new Vector3(-5.5f, 1.2f) : new Vector3(-5.5f, -16f);
			}

			if (isShow)
			{
				if (!showIdel)
				{
					if (_taskExtendPanel.gameObject.activeSelf)
					{
						_extandFinishAnim.AnimationState.SetAnimation(0, "play1", false);
						_pickUpRewardNode.localPosition = new Vector3(-5.5f, 1.2f);
						_pickUpFinishAnim.AnimationState.SetAnimation(0, "stop2", false);
					}
					else
					{
						// The expanded panel is hidden here, so its slider and text are hidden at
						// once instead of waiting for its animation.
						_processSlider.gameObject.SetActive(false);
						_processText.gameObject.SetActive(false);
						_extandFinishAnim.AnimationState.SetAnimation(0, "stop1", false);
						_pickUpFinishAnim.AnimationState.SetAnimation(0, "play2", false);
					}
				}
				else
				{
					_extandFinishAnim.AnimationState.SetAnimation(0, "stop1", false);
					_pickUpFinishAnim.AnimationState.SetAnimation(0, "stop2", false);
				}
			}
		}
		
		void ShowTaskPanel()
		{
			if (LobbyMgr.Instance.IsShowLuckyCardFunc())
			{
				_taskPanel.gameObject.SetActive(true);
			}
		}

		void ShowNewTaskAnim()
		{
			if (!LobbyMgr.Instance.IsShowLuckyCardFunc()) return;
			// Earlier fades on the canvas group and the old sequence are stopped before the alpha
			// is reset.
			DOTween.Kill(_taskPanelCanvasGroup);
			if (_refreshQuence != null)
			{
				_refreshQuence.Kill();
			}
			// The blink goes from alpha 0.2 to 1 to 0.2 over 1 s and runs twice, then fades back
			// to 1 in 0.5 s, about 2.5 s in total.
			_taskPanelCanvasGroup.alpha = 0.2f;
			_refreshQuence = DOTween.Sequence();
			_refreshQuence.Append(_taskPanelCanvasGroup.DOFade(1f,0.5f));
			_refreshQuence.Append(_taskPanelCanvasGroup.DOFade(0.2f,0.5f));
			_refreshQuence.SetLoops(2);
			_refreshQuence.OnComplete(() => 
			{
				_taskPanelCanvasGroup.DOFade(1f,0.5f);
			});
			_refreshQuence.PlayForward();
		}

		void HideTaskPanel()
		{
			_taskPanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Changes both the reward tip position and the card flight target for later claims.
		/// </summary>
		public void SetRewardTipsPos(Vector2 worldPos)
		{
			CDebug.Log("SetRewardTipsPos = " + worldPos);
			_rewardTipsWorldPos = worldPos;
		}

		void ShowRewardTips(RewardDatas rewardDatas)
		{
			if (LobbyMgr.Instance.IsShowLuckyCardFunc())
			{
				// The stored world position is turned into the content's local space so the tip
				// can be placed by localPosition.
				Vector3 showPos = _content.InverseTransformPoint(_rewardTipsWorldPos);
				// Running tweens are stopped first, so a second claim restarts the tip from full
				// alpha.
				_rewardTips.DOKill();
				_rewardTips.GetComponent<CanvasGroup>().DOKill();
				_rewardLuckyCard.text = StringUtils.ToString(rewardDatas.Foca, "");
				_rewardTips.GetComponent<CanvasGroup>().alpha = 1;
				_rewardTips.localPosition = showPos;
				// The tip rises 80 units in 0.5 s and is activated when the move starts.
				_rewardTips.DOLocalMoveY(showPos.y + 80f, 0.5f).OnStart(() => {_rewardTips.gameObject.SetActive(true);});
				// After 2 s the tip fades in 0.2 s; only then is isPlaying cleared and the task
				// requested again.
				_rewardTips.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetDelay(2).OnComplete(() =>
				{
					isPlaying = false;
					RefreshTask();
					_rewardTips.gameObject.SetActive(false);
				});
			}
			else
			{
				// With the feature hidden, the tip is skipped but the claim still ends and the
				// task is refreshed.
				isPlaying = false;
				RefreshTask();
			}
			
		}

		void CreateChips()
		{
			// Creates six cards at the panel origin at scale 0.8.
			for (int i = 0; i < 6; i++)
			{
				GameObject g = UnityEngine.Object.Instantiate(_luckyCardPrefab);
				g.SetActive(true);
				g.transform.SetParent(_taskPanel, false);
				g.transform.localPosition = Vector3.zero;
				g.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				_cardsList.Add(g.transform);
			}
		}

		public void PlayChipsMoveAnim()
		{
			// Any earlier flight is stopped, so the same cards are not driven by two coroutines.
			_coroutineBehaviour.StopAllCoroutines();
			// The flight starts at the reward icon of whichever layout is visible; the pick-up
			// icon is used if that panel is active.
			var startPos =_taskPanel.InverseTransformPoint(_extendTaskLuckyCardIcon.position);
			if (_taskPickUpPanel.gameObject.activeSelf)
			{
				startPos =_taskPanel.InverseTransformPoint(_pickUpTaskLuckyCardIcon.position);
			}
			Vector2 targetPos = _taskPanel.InverseTransformPoint(_rewardTipsWorldPos);
			// The end animation is made transparent at once and placed at the target; the first
			// card to land reveals it.
			_moveEndAnim.DOFade(0,0);
			_moveEndAnim.transform.localPosition = targetPos;
			for (int i = 0; i < _cardsList.Count; i++)
			{
				var index = i;
				_coroutineBehaviour.StartCoroutine(PlaySingleChipAnim(_cardsList[index], index, startPos, targetPos));
			}
		}

		private IEnumerator PlaySingleChipAnim(Transform luckyCard, int index, Vector2 startPos, Vector2 targetPos)
		{
			// The control point is the x midpoint plus 20, and the y sum divided by 3 times 1.1.
			// For a start of (0,0) and a target of (200,300), this gives (120,110).
			float ctrlX = (startPos.x + targetPos.x) / 2f + 20f;
			float ctrlY = (startPos.y + targetPos.y) / 3f * 1.1f;
			luckyCard.localPosition = startPos;

			Vector3[] path = new Vector3[3];
			path[0] = startPos;
			path[1] = new Vector3(ctrlX, ctrlY, 0);
			path[2] = targetPos;

			float fadeTime = 0.15f;
			var time = 1.3f;
			SkeletonGraphic anim = luckyCard.Find("anim").GetComponent<SkeletonGraphic>();
			GameObject particle = luckyCard.Find("TaskActDegreeParticle").gameObject;
			var canvasGroup = particle.transform.GetComponent<CanvasGroup>();
			
			// Leftover tweens are killed and the alpha restored, so a card reused mid-fade starts
			// fully visible.
			luckyCard.DOKill();
			luckyCard.Find("anim").DOKill();
			anim.DOKill();
			anim.color = new Color(1, 1, 1, 1);
			canvasGroup.alpha = 1;
			particle.SetActive(true);
			
			// Each card waits index × 0.1 s, so the sixth card leaves 0.5 s after the first.
			yield return Yielders.GetWaitForSeconds(index * _delayTime);
			// The card follows the 1.3 s path. In parallel its scale goes from 0.5 to 1 over 0.52
			// s after a 0.1 s delay, then to 0.8 over another 0.52 s.
			Tween twn = luckyCard.DOLocalPath(path, time, PathType.CatmullRom).SetEase(Ease.InOutQuint);
			luckyCard.localScale = Vector3.one * 0.5f;
			luckyCard.DOScale(Vector3.one * 1f, time * 0.4f).SetDelay(0.1f).OnComplete(()=> 
			{
				if (luckyCard != null)
				{
					luckyCard.DOScale(Vector3.one * 0.8f, time * 0.4f);
				}
			});
			yield return twn.WaitForCompletion();
			// All paths take the same time and card 0 leaves first, so it lands first and reveals
			// the end animation.
			if (index == 0)
			{
				_moveEndAnim.gameObject.SetActive(true);
				_moveEndAnim.DOFade(1,0);
			}
			
			// After 0.15 s the card art and particle fade over 0.15 s; the wait follows only the
			// art's tween.
			twn = anim.DOFade(0, fadeTime).SetDelay(fadeTime);
			canvasGroup.DOFade(0, fadeTime).SetDelay(fadeTime);
			yield return twn.WaitForCompletion();
			particle.SetActive(false);
			// The card goes back to the start, now invisible, ready for the next claim.
			luckyCard.localPosition = startPos;
			// Only the last card shows the reward tip, then fades the end animation out over 0.2 s
			// after 0.2 s.
			if (index >= _cardsList.Count - 1)
			{
				ShowRewardTips(_rewardDatas);
				twn = _moveEndAnim.DOFade(0, _animTime).SetDelay(_delayTime * 2);
				yield return twn.WaitForCompletion();
				if (_soundHandler > 0)
				{
					HotFixAudioPlayer.Instance.Stop(_soundHandler);
					_soundHandler = 0;
				}
			}
		}

		void OnClickExtendBtn()
		{
			_taskPickUpPanel.gameObject.SetActive(false);
			_taskExtendPanel.gameObject.SetActive(true);
		}
		
		void OnClickPickUpBtn()
		{
			_taskPickUpPanel.gameObject.SetActive(true);
			_taskExtendPanel.gameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_soundHandler > 0)
			{
				HotFixAudioPlayer.Instance.Stop(_soundHandler);
				_soundHandler = 0;
			}
			// Asks for any in-flight requests on the task and reward endpoints to be cancelled as
			// the panel is destroyed.
			EventCenter.Invoke("EventNames.CancelHttpRequest", new HTTPCancelData("focatask/userTask", ""));
			EventCenter.Invoke("EventNames.CancelHttpRequest", new HTTPCancelData("focatask/taskReward", ""));
		}
	}
}
