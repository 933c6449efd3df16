/*
 * Panel listing last week's top three lucky card earners and spenders. OnStart builds three item
 * wrappers per list from the children HonorItem1 to HonorItem3. OnShow fills those wrappers from
 * the lists LuckyCardInfo returns and hides every slot past the data's length.
 */
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    public class LuckyCardHonorPanel : UIPanel
    {
        private const int HONOR_MAX_RANK = 3;//荣耀榜显示前3名数据
        private List<LuckyCardHonorItem> _honorGetItemList = new List<LuckyCardHonorItem>();
        private List<LuckyCardHonorItem> _honorCostItemList = new List<LuckyCardHonorItem>();
        public LuckyCardHonorPanel(GameObject go, Transform parent) : base(go, parent) {}
		protected override void OnStart()
        {
            base.OnStart();
            // The loop starts at 1 to match the child names, so the list index i-1 holds the item
            // for slot i.
            for (int i = 1; i <= HONOR_MAX_RANK; i++)
            {
                var itemTransGet = transform.Find("lastWeekGetList/HonorItem" + i);
                var honorItemGet = new LuckyCardHonorItem(itemTransGet);
                _honorGetItemList.Add(honorItemGet);

                var itemTransCost = transform.Find("lastWeekCostList/HonorItem" + i);
                var honorItemCost = new LuckyCardHonorItem(itemTransCost);
                _honorCostItemList.Add(honorItemCost);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            Debug.Log("LuckyCardHonorPanel============");
            ShowHonorGetList();
            ShowHonorCostList();
        }

        private void ShowHonorGetList()
        {
            var dataList = LuckyCardInfo.GetHonorGetRank();
            Debug.Log("LuckyCardHonorPanel ShowHonorGetList============dataList.Count="+dataList.Count);
            // Example: with two entries, slots 0 and 1 show data and slot 2 is hidden; any entries
            // beyond three are ignored.
            for (int i = 0; i < HONOR_MAX_RANK; i++)
            {
                var item = _honorGetItemList[i];
                // Hiding the unused slots matters because items stay active from earlier shows
                // when the list shrinks.
                if (i < dataList.Count)
                {
                    item.Show(dataList[i]);
                }
                else
                {
                    item.Hide();
                }
            }
        }

        private void ShowHonorCostList()
        {
            var dataList = LuckyCardInfo.GetHonorCostRank();
            for (int i = 0; i < HONOR_MAX_RANK; i++)
            {
                var item = _honorCostItemList[i];
                if (i < dataList.Count)
                {
                    item.Show(dataList[i]);
                }
                else
                {
                    item.Hide();
                }
            }
        }
        /// <summary>
        /// After clearing, both lists stay empty until OnStart fills them again.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _honorGetItemList.Clear();
            _honorCostItemList.Clear();
        }
    }
}
