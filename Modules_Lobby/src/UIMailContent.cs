/*
 * Shows one mail, passed in as a MailItemData through param. It displays the title, the text and
 * any rewards, and offers receive, delete or go buttons depending on the mail's reward and action
 * state. Reward rows are pooled and reused across the mails shown. Deleting raises EvtMailDelete
 * so UIMail refetches. Claiming a reward marks the mail as received, raises
 * RefreshMailListWithLocalData for a redraw, and shows the reward popup, with a chips animation
 * when chips were gained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BestHTTP.JSON;
using DummyWorld;

namespace Modules_Lobby
{
    public class UIMailContent : UISingletonWindow<UIMailContent>
    {
        public override string Bundle { get { return "Modules_Lobby/MailModule/MailPrefab/UIMailContent"; } }
        public override WinType WinType { get { return WinType.NormalPopDown; } }

        Text _contentTitle;
        Text _contentText;
        GameObject _rewardNode;
        GameObject _rewardItemPrefab;
        Transform _rewardParent;

        /// <summary>
        /// Pooled reward rows, created on demand and reused by index from one mail to the next.
        /// </summary>
        List<RewardItemBase> rewardItems = new List<RewardItemBase>();
        Button _delBtn;
        Button _receiveBtn;
        Button _closeBtn;
        Button _goBtn;

        ScrollRect _infoScrollRect;
        ScrollRect _rewardScrollRect;

        MailItemData _data;

        protected override void OnStart()
        {
            base.OnStart();
            Transform content = transform.Find("content");
            Transform infoContent = content.Find("mailInfo/Viewport/Content");
            _contentTitle = infoContent.Find("title").GetComponent<Text>();
            _contentText = infoContent.Find("text").GetComponent<Text>();
            _rewardNode = infoContent.Find("rewards").gameObject;
            _rewardParent = _rewardNode.transform.Find("Viewport/Content");
            _rewardItemPrefab = content.Find("RewardItem").gameObject;

            _infoScrollRect = content.Find("mailInfo").GetComponent<ScrollRect>();
            _rewardScrollRect = _rewardNode.GetComponent<ScrollRect>();

            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _delBtn = content.Find("delBtn").GetComponent<Button>();
            _receiveBtn = content.Find("receiveBtn").GetComponent<Button>();
            _goBtn = content.Find("goBtn").GetComponent<Button>();

            _closeBtn.onClick.AddListener(Close);
            _delBtn.onClick.AddListener(OnClickDelBtn);
            _receiveBtn.onClick.AddListener(OnClickReceiveBtn);
            _goBtn.onClick.AddListener(OnClickGoBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnShowComplete()
        {
            // Throws if param is not a MailItemData, since _data is used without a null check.
            _data = param as MailItemData;
            _contentTitle.text = _data.title;
            _contentText.SetText( _data.text);
            RewardDatas rewardDatas = _data.GetRewardDatas();
            // Rewards show only for reward mails that actually carry items. Otherwise the whole
            // reward node is hidden.
            if (_data.isReward == 1 && rewardDatas.Count > 0)
            {
                _rewardNode.SetActive(true);
                List<RewardData> list = rewardDatas.rewardList;

                for (int i = 0; i < list.Count; i++)
                {
                    RewardItemBase rewardItem = null;
                    // Reuses existing rows first and instantiates only the shortfall.
                    if (i < rewardItems.Count)
                    {
                        rewardItem = rewardItems[i];
                    }
                    else
                    {
                        GameObject item = GameObject.Instantiate(_rewardItemPrefab);
                        rewardItem = new RewardItemBase(item.transform);
                        item.transform.SetParent(_rewardParent, false);
                        item.transform.localScale = Vector3.one;
                        rewardItems.Add(rewardItem);
                    }
                    rewardItem.Show(list[i]);
                }

                // Hides rows left over from a longer earlier mail. Example: after a mail with 3
                // rewards, showing one with 1 hides rows 1 and 2.
                for (int i = list.Count; i < rewardItems.Count; i++)
                {
                    rewardItems[i].Hide();
                }
            }
            else
            {
                _rewardNode.SetActive(false);
            }

            // A vertical value of 1 puts the text at the top. A horizontal value of 1 puts the
            // reward strip at its right end.
            _infoScrollRect.verticalNormalizedPosition = 1;
            _rewardScrollRect.horizontalNormalizedPosition = 1;
            SetBtns();
        }

        void SetBtns()
        {
            // Exactly which button shows depends on three fields. Example: isReward 1 with
            // rewardStatus 0 shows only receive; after claiming, delete appears if there is no
            // action. A reward mail with an action shows neither delete nor go once claimed.
            _receiveBtn.gameObject.SetActive(_data.isReward == 1 && _data.rewardStatus == 0);
            _delBtn.gameObject.SetActive((_data.isReward == 0 || _data.rewardStatus == 1) && _data.action == null);
            _goBtn.gameObject.SetActive(_data.isReward == 0 && _data.action != null);
        }

        void OnClickDelBtn()
        {
            // Repeats the button rule, so an unclaimed reward mail can never be deleted from here.
            if (_data.isReward == 1 && _data.rewardStatus == 0)
                return;
            UIDialogNormal.Show(Language.GetText("Mail.mailDelTips"), () =>
            {
                MailInfo.ReqDelMail(StringUtils.ToString(_data.id), DeleteMailSuccess);
            });
        }

        void DeleteMailSuccess()
        {
            UITopTip.Show(Language.GetText("Mail.delSuccess"));
            // UIMail listens for this and refetches its list.
            EventCenter.Invoke("LobbyEventNames.EvtMailDelete", null);
            Close();
        }

        void OnClickReceiveBtn()
        {
            MailInfo.MailReceiveReward(_data.id, ReceiveRewardSuccess);
        }

        void OnClickGoBtn()
        {
            if (_data.action == null)
                return;
            if (_data.action.typ == JumpToActionType.ExchangeStore)
            {
                // The exchange guide target is set only when a product id exists and no exchange
                // guide is already running.
                if (!string.IsNullOrEmpty(_data.action.options.productId) && LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.None)
                {
                    LuckyCardInfo.ExchangeGuideGoodsId = _data.action.options.productId;
                    LuckyCardInfo.CurExchangeGuideStep = LuckyCardExchangeGuideStep.guideStep_2;
                }
            }
            // Both mail windows are closed before the jump, so the target screen opens without
            // them on top.
            Close();
            UIMail.Instance.Close();
            JumpToActionMgr.JumpTo(_data.action);
        }

        void ReceiveRewardSuccess(RewardDatas rewardDatas)
        {
            // Updates the shown mail in place and redraws the buttons right away, without waiting
            // for a refetch.
            _data.rewardStatus = 1;
            SetBtns();
            EventCenter.Invoke("LobbyEventNames.RefreshMailListWithLocalData", null);
            
            // Without chips gained, only the plain reward popup is shown.
            if (rewardDatas.Chips <= 0)
            {
                UIReward.Show(rewardDatas);
                return;
            }
            ChipsAnimData chipsAnimData = new ChipsAnimData();
            chipsAnimData.openWindow = "Modules_Lobby/MailModule/MailPrefab/UIMail";
            chipsAnimData.moveTargetPos = UILobby.Instance.ChipsIconNodePos;
            chipsAnimData.isShow = true;
            // The start value is the current balance minus the reward. Example: a balance of 1500
            // after a 500-chip reward animates from 1000 to 1500.
            chipsAnimData.startChips = Global.user.chips - rewardDatas.Chips;
            chipsAnimData.endChips = Global.user.chips;
            UIReward.Show(rewardDatas, chipsAnimData);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The old rows were destroyed with the window, so the pool starts empty.
            rewardItems = new List<RewardItemBase>();
        }
    }
}
