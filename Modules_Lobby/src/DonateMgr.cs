/*
 * Holds donation data for the lobby as a singleton. Creating it subscribes to VIP level changes
 * and requests the donation config, and the config is fetched again each time the VIP level
 * changes. Recommended users are cached by RequseRecommendUsers and read back through
 * GetRecommendUsers.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    internal class DonateMgr : Singleton<DonateMgr>
    {
        public DonateMgr()
        {
            AddListener();
            UpdateConfig();
        }
        
        private List<DonateUserInfo> _recommendUsers;
        DonateConfig _config;
        
        private void AddListener()
        {
            EventCenter.AddListener("LobbyEventNames.EvtUserVipLevelChange", OnVipLevelChange);
        }
        private void OnVipLevelChange(object obj)
        {
            UpdateConfig();
        }      
        /// <summary>
        /// The cached list is replaced only on success; on failure the previous list, or null,
        /// stays.
        /// </summary>
        public void RequseRecommendUsers(Action successCallback, Action failCallback)
        {
            DonateInfo.RequseRecommendUsers(list =>
            {
                _recommendUsers = list;
                successCallback?.Invoke();
            }, failCallback);
        }
        
        public void RequestSearchPlayer(string uid, Action<DonateUserInfo> successCallback, Action failCallback)
        {
            DonateInfo.RequestSearchPlayer(uid, successCallback, failCallback);
        }
        
        public void UpdateConfig()
        {
            DonateInfo.RequestDonateConfig(config =>
            {
                _config = config;
            });
        }
        /// <summary>
        /// Returns null until the first config response has arrived.
        /// </summary>
        public DonateConfig GetConfig()
        {
            return _config;
        }
        public List<DonateUserInfo> GetRecommendUsers()
        {
            return _recommendUsers;
        }
    }
}
