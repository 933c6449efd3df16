/*
 * Routes UI events from EventCenter to handlers that open, close or destroy singleton windows,
 * trigger vibration and show log lines. Init fills a static name-to-handler dictionary and
 * registers each pair with EventCenter. Destroy unregisters the same pairs, clears the dictionary
 * and deletes the singleton, so the two calls must be paired. Most handlers check the payload's
 * type and ignore other types; most close handlers check IsOpened first.
 */
namespace Modules_Lobby
{
using System.Collections.Generic;
using ValleZo;
using UnityEngine.Events;
using UnityEngine;
using DG.Tweening;

public class CommonUIMgr : Singleton<CommonUIMgr>
{
    /// <summary>
    /// The dictionary is static, so it outlives any one instance; because Add throws on a duplicate
    /// key, a second Init without a Destroy in between throws. 256 is only the initial capacity.
    /// </summary>
    static Dictionary<string, UnityAction<object>> s_eventListenerDic = new Dictionary<string, UnityAction<object>>(256);

    /// <summary>
    /// OnTableListClose uses this to decide whether to reopen the lobby.
    /// </summary>
    public static bool CheckLobbyIsOpened()
    {
        return UISingletonWindow<UILobby>.Instance.IsOpened;
    }

    public void Init()
    {
        s_eventListenerDic.Add("CommonUIEvent.OpenDialogNormal", OpenDialogNormal);

        s_eventListenerDic.Add("CommonUIEvent.OpenCenterTip", OpenCenterTip);
        s_eventListenerDic.Add("CommonUIEvent.CloseCenterTip", CloseCenterTip);
        // Two event names lead to the same handler, so either one opens the top tip.
        s_eventListenerDic.Add("EventNames.Toptip", OpenTopTip);
        s_eventListenerDic.Add("CommonUIEvent.OpenTopTip", OpenTopTip);
        s_eventListenerDic.Add("CommonUIEvent.CloseTopTip", CloseTopTip);

        s_eventListenerDic.Add("CommonUIEvent.OpenShowReward", OpenShowReward);

        s_eventListenerDic.Add("CommonUIEvent.OpenSetting", OpenSetting);
        s_eventListenerDic.Add("CommonUIEvent.CloseSetting", CloseSetting);

        s_eventListenerDic.Add("CommonUIEvent.OpenPayment", OpenPayment);
        s_eventListenerDic.Add("CommonUIEvent.OpenGiftPackPayment", OpenGiftPackCenter);
        s_eventListenerDic.Add("CommonUIEvent.CloseGiftPackPayment",CloseGiftPackCenter);
        s_eventListenerDic.Add("CommonUIEvent.OpenWelfareCenter", OpenWelfareCenter);

        s_eventListenerDic.Add("CommonUIEvent.OpenProfile", OpenProfile);
        s_eventListenerDic.Add("CommonUIEvent.CloseProfile", CloseProfile);

        s_eventListenerDic.Add("CommonUIEvent.OpenRoomProfile", OpenRoomProfile);
        s_eventListenerDic.Add("CommonUIEvent.CloseRoomProfile", CloseRoomProfile);

        s_eventListenerDic.Add("CommonUIEvent.OpenRoomChat", OpenRoomChat);
        s_eventListenerDic.Add("CommonUIEvent.CloseRoomChat", CloseRoomChat);

        s_eventListenerDic.Add("CommonUIEvent.OpenRoomFeedback", OpenFeedBack);
        s_eventListenerDic.Add("CommonUIEvent.CloseRoomFeedback", CloseFeedBack);

        s_eventListenerDic.Add("CommonUIEvent.OpenSceneLoading", OpenSceneLoading);
        s_eventListenerDic.Add("CommonUIEvent.CloseSceneLoading", CloseSceneLoading);

        s_eventListenerDic.Add("CommonUIEvent.OpenLobby", OpenLobby);
        s_eventListenerDic.Add("CommonUIEvent.CloseLobby", CloseLobby);
        s_eventListenerDic.Add("CommonUIEvent.CloseLobbyCommonWin", CloseLobbyCommonWin);
        s_eventListenerDic.Add("CommonUIEvent.CloseRoomCommonWin", CloseRoomCommonWin);
        
        s_eventListenerDic.Add("CommonUIEvent.OpenSceneSwitchAnim", OpenSceneSwitchAnim);
        s_eventListenerDic.Add("CommonUIEvent.CloseSceneSwitchAnim", CloseSceneSwitchAnim);

        //震动相关
        s_eventListenerDic.Add("CommonUIEvent.VibrateShort", VibrateShort);
        s_eventListenerDic.Add("CommonUIEvent.VibrateShortTwice", VibrateShortTwice);
        s_eventListenerDic.Add("CommonUIEvent.VibrateMiddle", VibrateMiddle);
        s_eventListenerDic.Add("CommonUIEvent.VibrateLong", VibrateLong);

        s_eventListenerDic.Add("EventNames.LogMessageReceived", OnLogMessageReceived);

        s_eventListenerDic.Add("CommonUIEvent.CloseAllWindow", OnCloseAllWindow);

        s_eventListenerDic.Add("CommonUIEvent.OpenLuckyCard", OpenLuckyCard);
        s_eventListenerDic.Add("CommonUIEvent.CloseLuckyCard", CloseLuckyCard);

        s_eventListenerDic.Add("CommonUIEvent.OpenGoodsDeliver", OpenGoodsDeliver);
        s_eventListenerDic.Add("CommonUIEvent.OpenDeliverEditAddr", OpenDeliverEditAddress);
        s_eventListenerDic.Add("CommonUIEvent.OpenDeliverEditPhone", OpenDeliverEditPhone);

        s_eventListenerDic.Add("CommonUIEvent.BindMoveChipsData",OnBindMoveChipsData);
        s_eventListenerDic.Add("CommonUIEvent.PlayChipsMoveAnim",OnPlayChipsMoveAnim);

        s_eventListenerDic.Add("CommonUIEvent.OnTableListClose", OnTableListClose);

        s_eventListenerDic.Add("CommonUIEvent.OnLuckCard", OnOpenLuckCardTask);
        
        // Registration runs only after the whole table is built, and Destroy iterates the same
        // table, so it removes the same delegate objects.
        foreach (var pair in s_eventListenerDic)
        {
            EventCenter.AddListener(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Listeners must be removed before Clear, since the dictionary is the only record of which
    /// delegates were registered.
    /// </summary>
    public void Destroy()
    {
        foreach (var pair in s_eventListenerDic)
        {
            EventCenter.RemoveListener(pair.Key, pair.Value);
        }
        s_eventListenerDic.Clear();
        Singleton<CommonUIMgr>.DeleteInstance();
    }


        /// <summary>
        /// Payloads other than UIDialogNormalData are ignored.
        /// </summary>
        private void OpenDialogNormal(object data)
    {
        if (data is UIDialogNormalData)
        {
            UIDialogNormalData showData = data as UIDialogNormalData;
            UIDialogNormal.Show(showData);
        }
    }

        /// <summary>
        /// Accepts either full tip data or a plain string message; any other payload does nothing.
        /// </summary>
        private void OpenCenterTip(object data)
    {
        if (data is UICenterTipData)
        {
            UICenterTipData showData = data as UICenterTipData;
            UICenterTip.Show(showData);
        }
        else if (data is string)
        {
            UICenterTip.Show(StringUtils.ToString(data));
        }
    }

    /// <summary>
    /// Closes only when the window is open; the data argument is not used.
    /// </summary>
    private void CloseCenterTip(object data = null)
    {
        if (UISingletonWindow<UICenterTip>.Instance.IsOpened)
        {
            UISingletonWindow<UICenterTip>.Instance.Close();
        }
    }

        private void OpenTopTip(object data)
    {
        if (data is TopTipData)
        {
            TopTipData showData = data as TopTipData;
            UITopTip.Show(showData);
        }
        else if (data is string)
        {
            UITopTip.Show(StringUtils.ToString(data));
        }
    }

     
    private void CloseTopTip(object data = null)
    {
        if (UISingletonWindow<UITopTip>.Instance.IsOpened)
        {
            UISingletonWindow<UITopTip>.Instance.Close();
        }
    }

        private void OpenShowReward(object data)
    {
        if (data is RewardDatas)
        {
            RewardDatas showData = data as RewardDatas;
            UIReward.Show(showData);
        }
    }

        /// <summary>
        /// The payload must be a boxed bool, which is passed on to UISetting.Show; other types are
        /// ignored.
        /// </summary>
        private void OpenSetting(object data)
    {
        if (data is bool)
        {
            var b = (bool) data;
            UISetting.Show(b);
        }
    }

    private void CloseSetting(object data = null)
    {
        if (UISingletonWindow<UISetting>.Instance.IsOpened)
        {
            UISingletonWindow<UISetting>.Instance.Close();
        }
    }

        /// <summary>
        /// The payload goes to the window without a type check, so the window decides what it
        /// accepts.
        /// </summary>
        private void OpenPayment(object data)
    {
        UISingletonWindow<UIPayment>.Instance.Open(data);
    }

        /// <summary>
        /// Like OpenPayment, this hands the raw payload to the window.
        /// </summary>
        private void OpenGiftPackCenter(object data)
        {
            UISingletonWindow<UIGiftPackCenter>.Instance.Open(data);
        }

    private void CloseGiftPackCenter(object data)
    {
        if (UISingletonWindow<UIGiftPackCenter>.Instance.IsOpened)
        {
            UISingletonWindow<UIGiftPackCenter>.Instance.Close();
        }
    }
        private void OpenWelfareCenter(object data)
    {
        UISingletonWindow<UIWelfareCenter>.Instance.Open(data);
    }

        /// <summary>
        /// Only a string payload opens the profile, and it is passed on as object.
        /// </summary>
        private void OpenProfile(object data)
    {
        if (data is string)
        {
            UIProfile.Show(data);
        }
    }

    private void CloseProfile(object data = null)
    {
        if (UISingletonWindow<UIProfile>.Instance.IsOpened)
        {
            UISingletonWindow<UIProfile>.Instance.Close();
        }
    }

        /// <summary>
        /// Only RoomProfileOpenData payloads open the room profile.
        /// </summary>
        private void OpenRoomProfile(object data)
    {
        if (data is RoomProfileOpenData)
        {
            RoomProfileOpenData showData = data as RoomProfileOpenData;
            UIRoomProfile.Show(showData);
        }
    }

    private void CloseRoomProfile(object data = null)
    {
        if (UISingletonWindow<UIRoomProfile>.Instance.IsOpened)
        {
            UISingletonWindow<UIRoomProfile>.Instance.Close();
        }
    }

        private void OpenRoomChat(object data)
    {
        if (data is UIRoomChatData)
        {
            UIRoomChatData showData = data as UIRoomChatData;
            UIRoomChatPanel.Show(showData);
        }
    }

    private void CloseRoomChat(object data = null)
    {
        if (UISingletonWindow<UIRoomChatPanel>.Instance.IsOpened)
        {
            UISingletonWindow<UIRoomChatPanel>.Instance.Close();
        }
    }

        /// <summary>
        /// The payload is not used.
        /// </summary>
        private void OpenFeedBack(object data)
    {
        UISingletonWindow<UIFeedback>.Instance.Open();
    }

    private void CloseFeedBack(object data = null)
    {
        if (UISingletonWindow<UIFeedback>.Instance.IsOpened)
        {
            UISingletonWindow<UIFeedback>.Instance.Close();
        }
    }

        private void OpenSceneLoading(object data)
    {
        UISingletonWindow<UISceneLoading>.Instance.Open(data);
    }

    /// <summary>
    /// Unlike most close handlers, this closes without an IsOpened check.
    /// </summary>
    private void CloseSceneLoading(object data = null)
    {
        UISingletonWindow<UISceneLoading>.Instance.Close();
    }

    private void OpenLobby(object data = null)
    {
        UILobby.Show();
    }

    /// <summary>
    /// Closes the lobby and login windows, then the broadcast tip through CloseLobbyCommonWin.
    /// </summary>
    private void CloseLobby(object data)
    {
        UISingletonWindow<UILobby>.Instance.Close();
        UISingletonWindow<UILogin>.Instance.Close();
        CloseLobbyCommonWin(null);
    }

    /// <summary>
    /// The broadcast tip is destroyed after closing, not just hidden.
    /// </summary>
    private void CloseLobbyCommonWin(object data = null)
    {
        UISingletonWindow<UIBroadcastTip>.Instance.Close();
        UISingletonWindow<UIBroadcastTip>.Instance.Destroy();
    }

    /// <summary>
    /// Marks the scene as the lobby before tearing down room windows; each window is closed and
    /// then destroyed.
    /// </summary>
    private void CloseRoomCommonWin(object data)
    {
        Global.CurrentSceneType = SceneType.Lobby;
        UISingletonWindow<UIRoomChatPanel>.Instance.Close();
        UISingletonWindow<UIRoomChatPanel>.Instance.Destroy();
        UISingletonWindow<UIRoomBroadcastTip>.Instance.Close();
        UISingletonWindow<UIRoomBroadcastTip>.Instance.Destroy();
        UISingletonWindow<UISetting>.Instance.Close();
        UISingletonWindow<UISetting>.Instance.Destroy();
    }

    /// <summary>
    /// The cast throws for a non-null payload of another type; a null payload gets a default with
    /// alpha 0.8.
    /// </summary>
    private void OpenSceneSwitchAnim(object agr)
    {
        var showData = (SceneSwitchData) agr;
        if (agr == null)
        {
            showData = new SceneSwitchData
            {
                alpha = 0.8f
            };
        }
        UISceneSwitchAnim.Show(showData);
    }

    private void CloseSceneSwitchAnim(object data = null)
    {
        UISingletonWindow<UISceneSwitchAnim>.Instance.Close();
    }

    /// <summary>
    /// Each vibrate handler returns early when the vibrate setting is off, so callers need not
    /// check it.
    /// </summary>
    private void VibrateShort(object data)
    {
        if (!Settings.vibrate) return;
        NativeInterface.VibrateShort();
    }

    private void VibrateShortTwice(object data)
    {
        if (!Settings.vibrate) return;
        NativeInterface.VibrateShortTwice();
    }

    private void VibrateMiddle(object data)
    {
        if (!Settings.vibrate) return;
        NativeInterface.VibrateMiddle();
    }

    private void VibrateLong(object data)
    {
        if (!Settings.vibrate) return;
        NativeInterface.VibrateLong();
    }

    /// <summary>
    /// The first message opens the log window with it, and later messages are appended while the
    /// window stays open.
    /// </summary>
    private void OnLogMessageReceived(object data)
    {
        if (UISingletonWindow<UILogWin>.Instance.IsOpened)
            UISingletonWindow<UILogWin>.Instance.Append(data);
        else
            UISingletonWindow<UILogWin>.Instance.Open(data);
    }

    /// <summary>
    /// Delegates to UIManager.CloseAllWinNotBottom; the payload is ignored.
    /// </summary>
    private void OnCloseAllWindow(object agr)
    {
        UIManager.Instance.CloseAllWinNotBottom();
    }

    /// <summary>
    /// Opens only if LobbyMgr reports the "foca" function as open.
    /// </summary>
    private void OpenLuckyCard(object data)
    {
        if (!LobbyMgr.Instance.IsFuncOpen("foca")) return;
        UISingletonWindow<UILuckyCard>.Instance.Open();
    }

    private void CloseLuckyCard(object data)
    {
        if (UISingletonWindow<UILuckyCard>.Instance.IsOpened)
        {
            UISingletonWindow<UILuckyCard>.Instance.Close();
        }
    }

    /// <summary>
    /// The three delivery handlers pass the payload to their windows without a type check.
    /// </summary>
    private void OpenGoodsDeliver(object data)
    {
        UISingletonWindow<UIGoodsDeliver>.Instance.Open(data);
    }

    private void OpenDeliverEditAddress(object data)
    {
        UISingletonWindow<UIDeliverEditAddress>.Instance.Open(data);
    }

    private void OpenDeliverEditPhone(object data)
    {
        UISingletonWindow<UIDeliverEditPhone>.Instance.Open(data);
    }

    private void OnBindMoveChipsData(object agr)
    {
        var animData = (ChipsAnimData) agr;
        if (animData == null)
        {
            return;
        }
    }

    private void OnPlayChipsMoveAnim(object agr)
    {
        
    }

    /// <summary>
    /// Reopens the lobby only when the current scene is the lobby and the lobby window is not
    /// already open; in any other scene nothing happens.
    /// </summary>
    private void OnTableListClose(object agr)
    {
        var type = (TableListType) agr;
        if (Global.CurrentSceneType == SceneType.Lobby)
        {
            if (!CheckLobbyIsOpened())
            {
                OpenLobby();
            }
        }
    }
    
    /// <summary>
    /// Opens the lucky card window without the IsFuncOpen check that OpenLuckyCard applies.
    /// </summary>
    private void OnOpenLuckCardTask(object agr)
    {
        UISingletonWindow<UILuckyCard>.Instance.Open();
    }
}
}
