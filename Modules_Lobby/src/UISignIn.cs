/*
 * Builds the daily sign-in panel: seven daily slots and four milestone chests along a progress bar
 * of total login days. Status is requested as soon as the panel is constructed and again on every
 * show. OnGetSignInInfo turns that data into item states and the bar's fill. Claim clicks go to
 * SignInInfo.GetSignInReward. On success the item is marked claimed, the reward popup opens with a
 * chip animation when chips were won, and the lobby and welfare red dots are recomputed. The same
 * claimed marking can also come from an event carrying a 0-based day index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UISignIn : DummyWorld.UIPanel
    {
        private const string LOGTAG = "UISignIn";
        public override string Bundle
        {
            get { return "Modules_Lobby/SignInModule/SignInPrefab/UISignIn"; }
        }

        public override string Name
        {
            get { return DummyWorld.Language.GetText("Signin.sigin", true); }
        }

        private SignInItem[] _dayItemList;
        private SignInExtraItem[] _extraItemList; 
        private Slider _slider;
        private Text _dayText;
        private SignInData _data;
        private MiniLoading _miniLoading;

        /// <summary>
        /// Starts the status fetch early so the cache may already be filled by OnStart.
        /// </summary>
        public UISignIn(Transform parent) : base(parent)
        {
            SignInInfo.RequestSignInInfo();
        }

        protected override void OnStart()
        {
            base.OnStart();
            BindUI();
            // May call back twice: once from the cache and once after the refresh.
            SignInInfo.GetSignInInfo(OnGetSignInInfo);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The spinner appears only if the response takes longer than 1s. OnGetSignInInfo stops
            // it.
            _miniLoading.DelayShowLoading(1f);
            SignInInfo.RequestSignInInfo(OnGetSignInInfo);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            DummyWorld.EventCenter.AddListener("LobbyEventNames.EvtSetSigninItemHasGot", OnGetSignRewardSucceCallback);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            DummyWorld.EventCenter.RemoveListener("LobbyEventNames.EvtSetSigninItemHasGot", OnGetSignRewardSucceCallback);
        }

        private void BindUI()
        {
            _dayText = transform.Find("Content/Text").GetComponent<Text>();
            _slider = transform.Find("Content/Slider").GetComponent<Slider>();
            _miniLoading = new MiniLoading(transform.Find("Content/MiniLoading"));
            // The layout has exactly four ExtraItem nodes. The first two use the green chest and
            // the last two the red.
            _extraItemList = new SignInExtraItem[4];
            for (int i = 0; i < 4; i++)
            {
                // index is copied per iteration so each closure keeps its own 1-based number. The
                // server gets index, and local arrays use index - 1.
                int index = i + 1;
                _extraItemList[i] = new SignInExtraItem(transform.Find($"Content/Slider/ExtraItem{index}"));
                _extraItemList[i].SetChestStyle(i < 2 ? SignInExtraChestStyle.Green : SignInExtraChestStyle.Red);
                _extraItemList[i].SetClickCallback(() => 
                {
                    SignInInfo.GetSignInReward(SignInType.Extra, index, (RewardDatas rewardData)=>{
                        OnGetSignRewardCallback(SignInType.Extra, index - 1);
                        HotFixAudioPlayer.Play("CommonAudios/signin_open_box.ogg");
                        long chips = rewardData.Chips;

                        if (chips > 0)
                        {
                            ChipsAnimData chipsAnimData = new ChipsAnimData();
                            chipsAnimData.openWindow = "Modules_Lobby/SignInModule/SignInPrefab/UISignIn";
                            chipsAnimData.moveTargetPos = UILobby.Instance.ChipsIconNodePos;
                            chipsAnimData.isShow = true;
                            // The counter animation runs from balance minus reward up to
                            // Global.user.chips. For example, a balance of 5000 with a 1000 chip
                            // reward animates 4000 to 5000.
                            chipsAnimData.startChips = Global.user.chips - rewardData.Chips;
                            chipsAnimData.endChips = Global.user.chips;
                            UIReward.Show(rewardData, chipsAnimData);
                        }
                        else
                        {
                            UIReward.Show(rewardData);
                        }   
                        
                        // Milestone claims update the red dot here. Daily claims get it through
                        // OnGetSignRewardSucceCallback.
                        UpdateSignInRedDot();
                    });
                });
            }
            _dayItemList = new SignInItem[7];
            for (int i = 0; i < 7; i++)
            {
                int index = i + 1;
                _dayItemList[i] = new SignInItem(transform.Find($"Content/SignInItem{index}"));
                _dayItemList[i].SetClickCallback(() =>
                {
                    SignInInfo.GetSignInReward(SignInType.Day, index, (RewardDatas rewardData) =>
                    {
                        // Shares the event handler's path, which marks the slot and recomputes the
                        // red dot.
                        OnGetSignRewardSucceCallback(index - 1);
                        
                        long chips = rewardData.Chips;
                        
                        if (chips > 0)
                        {
                            ChipsAnimData chipsAnimData = new ChipsAnimData();
                            chipsAnimData.openWindow = "Modules_Lobby/SignInModule/SignInPrefab/UISignIn";
                            chipsAnimData.moveTargetPos = UILobby.Instance.ChipsIconNodePos;
                            chipsAnimData.isShow = true;
                            chipsAnimData.startChips = Global.user.chips - rewardData.Chips;
                            chipsAnimData.endChips = Global.user.chips;
                            UIReward.Show(rewardData, chipsAnimData);
                        }
                        else
                        {
                            UIReward.Show(rewardData);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// The argument must be a boxed int, the 0-based day slot. Values outside 0..6 are ignored.
        /// </summary>
        private void OnGetSignRewardSucceCallback(object agr)
        {
            var index = (int) agr;
            if (index < 0 || index >= 7)
                return;
            OnGetSignRewardCallback(SignInType.Day, index);
            UpdateSignInRedDot();
        }
        
        /// <summary>
        /// The dot shows if any of the 11 items can still be claimed. The result goes both to the
        /// lobby's sign entry and to the welfare center tab.
        /// </summary>
        private void UpdateSignInRedDot()
        {
            bool isShowRedDot = false;
            
            for (int i = 0; i < 4; i++)
            {
                if (_extraItemList[i].CanGet) 
                    isShowRedDot = true;
            }
            
            for (int i = 0; i < 7; i++)
            {
                if (_dayItemList[i].CanGet) 
                    isShowRedDot = true;
            }
            
            LobbyMgr.Instance.UpdateLobbyRedDotValue("sign", isShowRedDot);
            
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtRefreshWelfareCenterTabRedDots", new WelfareTabRedDotData( WelfareType.SignIn, isShowRedDot));
        }

        /// <summary>
        /// index is 0-based and picks from the array that matches signType. Any type other than Day
        /// is treated as a milestone.
        /// </summary>
        private void OnGetSignRewardCallback(SignInType signType, int index)
        {
            LobbyLog.Log(LOGTAG, "OnGetSignRewardCallback");
            if (signType == SignInType.Day)
            {
                _dayItemList[index].SetHasGot();
            }
            else
            {
                _extraItemList[index].SetItemHasGot();
            }
        }

        private void UpdateExtraItemStatus()
        {
            _dayText.text = _data.totalLoginDays.ToString();
            UpdateSliderValue();
        }

        /// <summary>
        /// cloesedIndex ends at the last config whose dayIndex is reached, or 0 when none is.
        /// Reaching the final milestone fills the bar to 1.
        /// </summary>
        private void UpdateSliderValue()
        {
            var totalDay = _data.totalLoginDays;
            var rewardConfigs = _data.signRewardConfig.totalSignReward;
            var cloesedIndex = 0;
            for (int i = 0; i < rewardConfigs.Count; i++)
            {
                if (totalDay >= rewardConfigs[i].dayIndex)
                {
                    cloesedIndex = i;
                }
            }
            if (cloesedIndex == rewardConfigs.Count - 1)
            {
                _slider.value = 1;
                return;
            }
            
            float targetPositionX = 0;
            // Before the first milestone, e.g. 3 of 7 days with the chest at x 140 gives x
            // 60, then divided by the slider width.
            if (totalDay < rewardConfigs[0].dayIndex)
            {
                var number = rewardConfigs[0].dayIndex;
                float fraction = (float) totalDay / number;
                var x = _extraItemList[0].transform.LocalPositionX() * fraction;
                targetPositionX = x / _slider.GetComponent<RectTransform>().sizeDelta.x;
            }
            else
            {
                // Between milestones the fill interpolates between the two chests' x positions.
                // For example, with milestones at days 7 and 14, chests at x 140 and 280, 10 total
                // days, and a slider 400 wide: fraction 3/7 gives x 200, so the value is 0.5.
                float x = _extraItemList[cloesedIndex].transform.LocalPositionX();
                targetPositionX = x / _slider.GetComponent<RectTransform>().sizeDelta.x;
                if (totalDay - rewardConfigs[cloesedIndex].dayIndex > 0)
                {
                    int numerator = totalDay - rewardConfigs[cloesedIndex].dayIndex;
                    int denominator = rewardConfigs[cloesedIndex + 1].dayIndex - rewardConfigs[cloesedIndex].dayIndex;
                    var offsetX = _extraItemList[cloesedIndex + 1].transform.LocalPositionX() - x;
                    float fraction = (float) numerator / denominator;
                    x += fraction * offsetX;
                    targetPositionX = x / _slider.GetComponent<RectTransform>().sizeDelta.x;
                }
            }
            // The fill tweens over 0.3s instead of jumping.
            _slider.DOValue(targetPositionX, 0.3f);
            
        }

        /// <summary>
        /// Expects at least four milestone configs, four totalSignIndex flags and seven daily
        /// rewards, all read by position.
        /// </summary>
        private void OnGetSignInInfo(SignInData data)
        {
           _miniLoading.StopLoadingAnim();
            _data = data;
            _dayText.text = _data.totalLoginDays.ToString();
            var rewardConfigs = _data.signRewardConfig.totalSignReward;
            
            UpdateSliderValue();
           
            for (int i = 0; i < 4; i++)
            {
                // BindData resets the chest to idle. The claimable and claimed states are then
                // layered on in that order, so a claimed flag wins.
                _extraItemList[i].BindData(rewardConfigs[i]);
                if (_data.totalLoginDays >= rewardConfigs[i].dayIndex)
                {
                    _extraItemList[i].SetItemCanGet();
                }

                if (_data.totalSignIndex[i] == 1)
                    _extraItemList[i].SetItemHasGot();
            }
            
            for (int i = 0; i < 7; i++)
            {
                _dayItemList[i].SetReward(_data.signRewardConfig.daySignReward[i]);
                // daySignIndex counts days already claimed. For example, 3 marks slots 0 to 2 as
                // claimed.
                if (_data.daySignIndex > 0 && i < _data.daySignIndex)
                    _dayItemList[i].SetHasGot();
            }

            // If today isn't signed yet, the slot right after the claimed ones becomes claimable.
            // This needs daySignIndex below 7.
            if (!_data.isDaySign)
                _dayItemList[_data.daySignIndex].SetCanGet();
        }

        /// <summary>
        /// Before BindUI has run, the panel's own transform is returned.
        /// </summary>
        public Transform GetFirstRewardNode()
        {
            if (_dayItemList == null || _dayItemList.Length == 0)
                return transform;

            return _dayItemList[0].transform;
        }

    }
}
