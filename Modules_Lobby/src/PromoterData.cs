/*
 * Holds the plain data shapes for the promoter screens: profile, rankings, contributions,
 * earnings, invite history, tasks and invite activity, each a set of public fields plus, for the
 * paged ones, a list of entries and a page count. Wherever a field carries a reward string, a
 * getter parses it into RewardDatas on its first call and caches the result in a private field.
 * Later calls return that cached object, so changing the string field afterwards has no effect on
 * what the getter returns. The panels read these getters, for example the contribution row pulls
 * chip and foca counts from PromoterContributionRankItemData and the earnings panel draws the
 * PromoterEachEarningData total.
 */
using System.Collections.Generic;
using DummyWorld;

namespace Modules_Lobby
{
    
    /// <summary>
    /// Two reward strings for binding, each parsed lazily into its own cached RewardDatas.
    /// </summary>
    public class BindPromoterData
    {
        public string          normalReward;
        public string          extraReward;

        private RewardDatas bindRewards = null;
        private RewardDatas extraBindRewards = null;
        
        /// <summary>
        /// Parses normalReward on the first call only; a null field is passed to the RewardDatas
        /// constructor as it is.
        /// </summary>
        public RewardDatas GetBindRewardDatas()
        {
            if (bindRewards == null)
            {
                bindRewards = new RewardDatas(normalReward);
            }
            return bindRewards;
        }
        public RewardDatas GetEextraBindRewardDatas()
        {
            if (extraBindRewards == null)
            {
                extraBindRewards = new RewardDatas(extraReward);
            }
            return extraBindRewards;
        }
        
    }

    /// <summary>
    /// Promoter profile with code, rule, counts and four reward strings, each with its own cached
    /// parse.
    /// </summary>
    public class PromoterProfileData
    {
        public string promoter;
        public string code;
        public string rule;
        public long remain;
        public string normalReward;
        public string extraReward;
        public int    isReceived;
        public string totalProfit;
        public string todayProfit;
        public int    inviteeNum;
        public int    activeNum;
        public string link;
        
        private  RewardDatas bindRewards           = null;
        private  RewardDatas extraBindRewards      = null;
        private  RewardDatas totalRewards          = null;
        private  RewardDatas todayRewards          = null;
        /// <summary>
        /// Same lazy pattern as in BindPromoterData: the first call parses normalReward and later
        /// calls reuse that result.
        /// </summary>
        public RewardDatas GetBindRewardDatas()
        {
            if (bindRewards == null)
            {
                bindRewards = new RewardDatas(normalReward);
            }
            return bindRewards;
        }
        public RewardDatas GetEextraBindRewardDatas()
        {
            if (extraBindRewards == null)
            {
                extraBindRewards = new RewardDatas(extraReward);
            }
            return extraBindRewards;
        }
        
        /// <summary>
        /// totalProfit and todayProfit are parsed as reward strings, not numbers, each cached
        /// separately.
        /// </summary>
        public RewardDatas GetTotalRewardDatas()
        {
            if (totalRewards == null)
            {
                totalRewards = new RewardDatas(totalProfit);
            }
            return totalRewards;
        }
        
        public RewardDatas GetTodayRewardDatas()
        {
            if (todayRewards == null)
            {
                todayRewards = new RewardDatas(todayProfit);
            }
            return todayRewards;
        }
    }

    /// <summary>
    /// One entry of the promoter ranking; reward is parsed lazily by GetRewardDatas.
    /// </summary>
    public class PromoterRankItemData
    {
        public string name;
        public string uid;
        public string avatar;
        public string gender;
        public long   inviteeCount;
        public int    num;
        public int    vipLevel;
        public string reward;

        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(reward);
            }
            return rewards;
        }
        
    }

    /// <summary>
    /// A ranking page together with the viewer's own rank number and invitee count.
    /// </summary>
    public class PromoterRankData
    {
        public List<PromoterRankItemData> list;
        public long                        myNum;
        public long                        myInviteeCount;
        public string                      rule;
    }

    /// <summary>
    /// One contributor row; BindData in the contribution panel reads uid, name, both timestamps and
    /// the chip and foca counts from profit.
    /// </summary>
    public class PromoterContributionRankItemData
    {
        public string uid;
        public string name;
        public long   bindTime;
        public long   lastLoginTime;
        public string profit;
        
        private  RewardDatas rewards = null;
        /// <summary>
        /// The contribution row calls this several times per bind, and the cache means profit is
        /// parsed only the first time.
        /// </summary>
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
        
    }

    /// <summary>
    /// Reply to a contribution page request; person is shown as the user count label.
    /// </summary>
    public class PromoterContributionRankData
    {
        public List<PromoterContributionRankItemData> list;
        public int                                     person;
        public int                                     pages;
        
    }
    
    /// <summary>
    /// One earnings record; time is shown as both a date and a clock time, and source as the
    /// channel text.
    /// </summary>
    public class PromoterEachEarningItemData
    {
        public int    id;
        public long   time;
        public string source;
        public string profit;
        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
    }
    /// <summary>
    /// Earnings page plus the summary profit that the earnings panel draws above the list.
    /// </summary>
    public class PromoterEachEarningData
    {
        public List<PromoterEachEarningItemData> list;
        public string                             profit;
        public int                                pages;
        
        private  RewardDatas rewards = null;
        /// <summary>
        /// Parses the summary profit once; the earnings panel passes the result straight to
        /// CreateBindReward.
        /// </summary>
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
    }

    /// <summary>
    /// One day of invite history, with the date kept as a string and a person count.
    /// </summary>
    public class PromoterTotalInivetHistoryItemData
    {
        public string id;
        public string date;
        public long   person;
        
    }

    public class PromoterTotalInivetHistoryData
    {
        public List<PromoterTotalInivetHistoryItemData> list;
        public int                                       totalInvitee;
        public int activeInvitee;
        public int pages;
    }

    /// <summary>
    /// One invitee in a day's invite list.
    /// </summary>
    public class PromoterEverydayInivetHistoryItemData
    {
        public string name;
        public int    id;
        public string uid;
    }
    public class PromoterEverydayInivetHistoryData
    {
        public List<PromoterEverydayInivetHistoryItemData> list;
        public int pages;
    }

    
    /// <summary>
    /// One day of earnings, with profit parsed lazily into rewards.
    /// </summary>
    public class PromoterEverydayEarningItemData
    {
        public string id;
        public string date;
        public string profit;
        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
    }
    /// <summary>
    /// A page of daily earnings plus a summary profit string, each with its own cached parse.
    /// </summary>
    public class PromoterEverydayEarningData
    {
        public List<PromoterEverydayEarningItemData> list;
        public string                                 profit;
        public int                                    pages;
        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
    }


    /// <summary>
    /// One entry of a day's earnings detail; the detail item shows uid, time, source and these
    /// rewards.
    /// </summary>
    public class PromoterEverydayEarningDetailItemData
    {
        public int id;
        public string  uid;
        public long   time;
        public string profit;
        public string source;
        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
    }
    /// <summary>
    /// A page of earnings detail entries.
    /// </summary>
    public class PromoterEverydayEarningDetailData
    {
        public List<PromoterEverydayEarningDetailItemData> list;
        public int                                          pages;
    }


    
    /// <summary>
    /// One record in a task's detail list, with profit parsed lazily.
    /// </summary>
    public class PromoterTaskDetailItemData
    {
        public long   time;
        public string uid;
        public string name;
        public string profit;
        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
        
    }

    /// <summary>
    /// One profit task; reward is the reward string and person is a count field.
    /// </summary>
    public class PromoterProfitTaskItemData
    {
        public string name;
        public string reward;
        public int    person;
        public int    id;
        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(reward);
            }
            return rewards;
        }
        
    }

    /// <summary>
    /// Task page with its rule text and a summary profit string parsed by GetRewardDatas.
    /// </summary>
    public class PromoterProfitTaskData
    {
        public List<PromoterProfitTaskItemData> list;
        public string                            rule;
        public string                            profit;
        public int                               pages;
        
        private  RewardDatas rewards = null;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(profit);
            }
            return rewards;
        }
        
    }

    /// <summary>
    /// Profit summary with three reward strings and two status codes, each string cached separately
    /// once parsed.
    /// </summary>
    public class PromoterProfitData
    {
        public string profit;
        public int    totalInvitee;
        public int    activeInvitee;
        public string taskReward;
        public string moreReward;
        public int    taskRewardStatus;
        public int    moreRewardStatus;
        
        private  RewardDatas profitRewards = null;
        private  RewardDatas taskRewards   = null;
        private  RewardDatas moreRewards   = null;
        /// <summary>
        /// The three getters each cache independently, so calling one never parses the other two
        /// strings.
        /// </summary>
        public RewardDatas GetProfitRewardDatas()
        {
            if (profitRewards == null)
            {
                profitRewards = new RewardDatas(profit);
            }
            return profitRewards;
        }
        public RewardDatas GetTaskRewardDatas()
        {
            if (taskRewards == null)
            {
                taskRewards = new RewardDatas(taskReward);
            }
            return taskRewards;
        }
        public RewardDatas GetMoreRewardDatas()
        {
            if (moreRewards == null)
            {
                moreRewards = new RewardDatas(moreReward);
            }
            return moreRewards;
        }
        
    }
    
    
    /// <summary>
    /// One invitee shown in the invite-activity view.
    /// </summary>
    public class PromoterInviteActiveItemData
    {
        public string avatar;
        public string uid;
        public string name;
        public string gender;
        public int    vipLevel;
        
    }
    
    /// <summary>
    /// Invite-activity state: the invitee list, a maximum count, a reward string and integer status
    /// fields.
    /// </summary>
    public class PromoterInviteActiveData
    {
        public string                             rule;
        public List<PromoterInviteActiveItemData> invitee;
        public int                                maxNum;
        public string                             reward;
        public int                                status;
        public int                                qualification;
        
        private  RewardDatas rewards   = null;
        /// <summary>
        /// Parses reward on the first call and returns the same object from then on.
        /// </summary>
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(reward);
            }
            return rewards;
        }
        
    }
    
}
