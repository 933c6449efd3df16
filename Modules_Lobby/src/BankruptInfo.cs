/*
 * Runs the bankruptcy flow. It fetches and caches grant info, claims the grant, shows the reward,
 * and opens the dialogs that send a broke player to charging, to another table or out of the game.
 * A new grant info object replaces the static one on each good fetch, and the UIBankrupt window
 * reads it through GetGrantInfo. OnReceiveBankrupt is the entry point: a bankrupt value of -1
 * opens the grant window, and any other value shows the charge tips.
 */
using ValleZo;
using Engine;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class BankruptInfo
    {
        /// <summary>
        /// Starts as an empty object, so readers get zeros and nulls until a fetch succeeds.
        /// </summary>
        private static BankruptGrantInfo bankruptGrantInfo = new BankruptGrantInfo();

        public static void ReqGrantInfo(Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "bankrupt/grant_info";
            reqData.wwwForm = new WWWForm();
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // Replaces the whole object, so its lazily parsed reward caches start over
                    // with the new strings.
                    bankruptGrantInfo = JsonMapper.ToObject<BankruptGrantInfo>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static void GrantReceive(Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "bankrupt/grant_receive";
            reqData.wwwForm = new WWWForm();
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The VIP reward is appended to the normal reward list, so the player sees one
                    // combined reward window. With an empty vipReward only the normal reward is
                    // shown.
                    RewardDatas rwds = new RewardDatas(StringUtils.ToString(jsonData["info"]["reward"]));
                    string vipRewardStr = StringUtils.ToString(jsonData["info"]["vipReward"]);
                    if (!string.IsNullOrEmpty(vipRewardStr))
                    {
                        RewardDatas vipRewardDatas = new RewardDatas(vipRewardStr);
                        rwds.rewardList.AddRange(vipRewardDatas.rewardList);
                    }
                    UIReward.Show(rwds);
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                    // The tip key ends with the code, e.g. retCode 3 gives
                    // "Bankrupt.bankruptReceiveFail_3".
                    ErrorCodeUtils.ShowErrorCodeTips(retCode, "Bankrupt.bankruptReceiveFail_" + retCode);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Never returns null; if a fetch left the field null, an empty object is stored and
        /// returned.
        /// </summary>
        public static BankruptGrantInfo GetGrantInfo()
        {
            if(bankruptGrantInfo != null)
            {
                return bankruptGrantInfo;
            }

            return (bankruptGrantInfo = new BankruptGrantInfo());
        }

        /// <summary>
        /// Offers a choice: the cancel button (red) opens charging, the confirm button (purple)
        /// asks for a table change.
        /// </summary>
        public static void ChangeLowerTableTips()
        {
            UIDialogNormalData dialogData = new UIDialogNormalData();
            dialogData.content = Language.GetText("Bankrupt.bankruptTips");

            // Read once when the dialog is built. Outside Baccarat, closing the dialog or leaving
            // the charge window is meant to quit the game.
            bool needQuitGame = Global.CurrentSceneType != SceneType.Baccarat;

            dialogData.cancelText = Language.GetText("Bankrupt.bankruptCharge");
            dialogData.cancelBtnStyle = NormalBtnStyle.Red;
            dialogData.cancelCallback = () =>
            {
                // Opens the gift pack center when the lobby reports it open, otherwise the payment
                // window, passing needQuitGame to either one.
                if (LobbyMgr.Instance.IsGiftCenterOpen())
                {
                    UISingletonWindow<UIGiftPackCenter>.Instance.Open(needQuitGame);
                }
                else
                {
                    UISingletonWindow<UIPayment>.Instance.Open(new PaymentOpenData { openScene = Global.CurrentSceneType.ToString(), needQuitGame = needQuitGame });
                }
            };
            dialogData.confirmText = Language.GetText("Bankrupt.bankruptChangeTable");
            dialogData.confirmBtnStyle = NormalBtnStyle.Purple;
            dialogData.confirmCallback = () =>
            {
                EventCenter.Invoke("LobbyEventNames.EvtBankruptChangeTable", null);
                CDebug.Log($"EVT_BANKRUPT_CHANGE_TABLE");
            };
            dialogData.closeCallback = () =>
            {
                if (needQuitGame)
                {
                    EventCenter.Invoke("LobbyEventNames.EvtBankruptQuitGame", null);
                }
                // Logged on every close, even when no quit event was sent.
                CDebug.Log($"EVT_BANKRUPT_QUIT_GAME");
            };
            UIDialogNormal.Show(dialogData);
        }

        /// <summary>
        /// Here the buttons are the other way round from ChangeLowerTableTips: confirm opens
        /// charging, while cancel only sends the quit event, and only outside Baccarat.
        /// </summary>
        public static void ShowGoChargeTips()
        {
            UIDialogNormalData dialogData = new UIDialogNormalData();
            dialogData.content = Language.GetText("Common.notEnoughChipsTip");
            dialogData.cancelBtnStyle = NormalBtnStyle.Red;

            bool needQuitGame = Global.CurrentSceneType != SceneType.Baccarat;
            dialogData.cancelCallback = () =>
            {
                if (needQuitGame)
                {
                    EventCenter.Invoke("LobbyEventNames.EvtBankruptQuitGame", null);
                }
            };

            dialogData.confirmText = Language.GetText("Bankrupt.bankruptCharge");
            dialogData.confirmBtnStyle = NormalBtnStyle.Purple;
            dialogData.confirmCallback = () =>
            {
                if (LobbyMgr.Instance.IsGiftCenterOpen())
                {
                    UISingletonWindow<UIGiftPackCenter>.Instance.Open(needQuitGame);
                }
                else
                {
                    UISingletonWindow<UIPayment>.Instance.Open(new PaymentOpenData { openScene = Global.CurrentSceneType.ToString(), needQuitGame = needQuitGame });
                }
            };
            dialogData.closeCallback = () =>
            {
                if (needQuitGame)
                {
                    EventCenter.Invoke("LobbyEventNames.EvtBankruptQuitGame", null);
                }
                CDebug.Log($"EVT_BANKRUPT_QUIT_GAME");
            };
            UIDialogNormal.Show(dialogData);
        }

        public static void OnReceiveBankrupt(JsonData jsonData)
        {
            int bankrupt = StringUtils.ToInt(jsonData["bankrupt"]);
            if(bankrupt == -1)
            {
                UISingletonWindow<UIBankrupt>.Instance.Open();
                return;
            }

            ShowGoChargeTips();
        }

        /// <summary>
        /// Resets to an empty grant info rather than null, keeping the same rule as the field's
        /// first value.
        /// </summary>
        public static void ClearAllData()
        {
            bankruptGrantInfo = new BankruptGrantInfo();
        }
    }
}
