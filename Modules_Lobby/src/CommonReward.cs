/*
 * Turns a JSON object whose keys are reward type names into typed reward entries, and lets callers
 * read a count for each type. RewardUtils.ToRewardDataList walks the top-level keys and maps each
 * nested object to CommonReward. It then builds a RewardData, whose constructor parses the key
 * into RewardItemType. An entry is dropped when parsing throws, when its type's string form is
 * "-1", or when ShowLimit hides it. RewardDatas.Parse wraps that list, and every typed count
 * property goes through GetRewardCountByType, which gives the first entry of a type or 0.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
namespace Modules_Lobby
{
    /// <summary>
    /// 通用的奖励相关字段
    /// </summary>
    public class CommonReward
	{
		/// <summary>
		/// 奖励实际ID
		/// </summary>
		public int id;
		/// <summary>
		/// Filled by LitJson's JsonMapper in RewardUtils.ToRewardDataList, which matches JSON
		/// fields by name, so these field names must match the keys inside each reward object.
		/// </summary>
		public string name;
		public long count;
		public string icon;
	}

    /// <summary>
    /// One reward entry; its type comes from the JSON key outside the object, not from the object
    /// body, and isReward records whether parsing succeeded.
    /// </summary>
    public class RewardData
    {
		public RewardItemType rewardType;
		public long count;
		public string name;
		public int id;
		public string icon;
		/// <summary>
		/// Stays false until Parse succeeds; ToRewardDataList keeps only entries where it ends up
		/// true.
		/// </summary>
		public bool isReward = false;
        public RewardData() { }
		/// <summary>
		/// 指定类型
		/// </summary>
		/// <param name="itemType"></param>
		public RewardData(CommonReward data, string itemType)
        {
			// Parse is virtual and is called from the constructor, so an override in a subclass
			// runs before that subclass's own constructor body.
			Parse(data, itemType);
        }
		public virtual void Parse(CommonReward data, string itemType)
		{
			try
			{
				// Parsed first, so if the key names no RewardItemType member Enum.Parse throws
				// before id, count, name or icon are copied; e.g. key "chips" gives
				// RewardItemType.chips.
				rewardType = (RewardItemType)Enum.Parse(typeof(RewardItemType), itemType);
				this.id = data.id;
				this.count = data.count;
				this.name = data.name;
				this.icon = data.icon;
				this.isReward = true;
			}
			catch (Exception e)
			{
				isReward = false;
				CDebug.Log(DebugType.error, e);
			}
			// Checked even after a successful parse: a type whose string form is "-1" is rejected,
			// overriding the true set above.
			if (StringUtils.ToString(this.rewardType, "").Equals("-1"))
			{
				this.isReward = false;
			}
		}
		public UnityEngine.Sprite GetIcon()
		{
			// Enum concatenation uses its name, so chips looks up the sprite "reward_icon_chips".
			return GameGlobal.Assets.RewardSprites.Get("reward_icon_" + rewardType);
		}
		public bool ShowLimit()
		{
			// Only foca entries can be hidden, and only when the lobby reports the lucky card
			// function as not shown; every other type returns false.
			if (rewardType == RewardItemType.foca)
			{
				return !LobbyMgr.Instance.IsShowLuckyCardFunc();
			}
			return false;
		}
	}
	public class RewardDatas
	{
		public List<RewardData> rewardList = new List<RewardData>();
		public int Count
		{
			get
			{
				if (rewardList == null) return 0;
				return rewardList.Count;
			}
		}
		/// <summary>
		/// Each typed property returns the count of the first entry of that type, or 0 when the
		/// list has none.
		/// </summary>
		public long Chips
        {
            get
            {
				return GetRewardCountByType(RewardItemType.chips);
            }
        }
		public long Gems
        {
            get
            {
				return GetRewardCountByType(RewardItemType.gem);
			}
        }
		public long Exp
        {
            get
            {
				return GetRewardCountByType(RewardItemType.exp);
			}
        }
		public long Magic
        {
            get
            {
				return GetRewardCountByType(RewardItemType.magicEmoji);
            }
        }
		public long Speaker
        {
            get
            {
				return GetRewardCountByType(RewardItemType.speaker);
			}
        }
		public long Foca
        {
            get
            {
				return GetRewardCountByType(RewardItemType.foca);
			}
        }
		public long Coupon
        {
            get
            {
				return GetRewardCountByType(RewardItemType.coupon);
			}
        }
		public long Hammer
        {
            get
            {
				return GetRewardCountByType(RewardItemType.hammer);
			}
        }
		public long LuckyStar
        {
            get
            {
				return GetRewardCountByType(RewardItemType.luckyStar);
			}
        }
		public long Crystal
        {
            get
            {
				return GetRewardCountByType(RewardItemType.crystal);
			}
        }
		public long PhoneCard
        {
            get
            {
				return GetRewardCountByType(RewardItemType.phoneCard);
			}
        }
		public long Goods
        {
            get
            {
				return GetRewardCountByType(RewardItemType.goods);
			}
        }
		public RewardDatas() { }
		public RewardDatas(string strObjs)
        {
			Parse(strObjs);
        }
        public void Parse(string strObjs)
        {
			// Empty text, "null" and "{}" return before the JSON parser runs, leaving rewardList
			// as it was.
			if (string.IsNullOrEmpty(strObjs) || strObjs == "null" || strObjs == "{}") return;
			var objs = LitJson.JsonMapper.ToObject(strObjs);
			// Replaces the whole list, so calling Parse again does not merge with earlier entries.
			rewardList = RewardUtils.ToRewardDataList(objs);
		}
		public RewardData GetRewardByType(RewardItemType itemType)
        {
			// Linear scan in list order; the first matching entry wins.
			for (int i = 0; i < this.rewardList.Count; i++)
			{
				if (this.rewardList[i].rewardType == itemType)
				{
					return this.rewardList[i];
				}
			}
			return null;
		}
		public long GetRewardCountByType(RewardItemType itemType)
        {
			RewardData reward = GetRewardByType(itemType);
			if (reward != null)
			{
				return reward.count;
			}
			return 0;
		}

		public RewardData GetOneReward()
        {
            if (rewardList != null && rewardList.Count > 0)
            {
				return rewardList[0];
            }
			return null;
        }

	}
	public class RewardUtils
    {
		public static List<RewardData> ToRewardDataList(LitJson.JsonData objs)
		{
			List<RewardData> rewardList = new List<RewardData>();
			if (objs != null)
			{
				// Each top-level key is treated as a reward type name; values that are not JSON
				// objects are skipped.
				foreach (string key in objs.Keys)
				{
					// The try is per key, so one bad entry is logged and the remaining keys are
					// still processed.
					try
					{
						if (objs[key].IsObject)
						{
							CommonReward fv = LitJson.JsonMapper.ToObject<CommonReward>(StringUtils.ToString(objs[key], ""));
							var rv = new RewardData(fv, key);
							if (rv.isReward)
							{
								if (!rv.ShowLimit())
								{
									rewardList.Add(rv);
								}
							}
						}
					}
					catch (Exception exc)
					{
						CDebug.Log(DebugType.error, exc);
					}
				}
			}
			return rewardList;
		}
	}
}
