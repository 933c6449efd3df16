/*
 * Help popup that lists today's rank reward tiers. After the show animation completes it requests
 * the reward config from RankListInfo, and in the callback it rebuilds the list. The rebuild
 * clones a template row per tier with the tier's rank range and chip reward. It then fills a
 * second description with the end rank of the last tier.
 */
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class UIRankListHelp : UISingletonWindow<UIRankListHelp> {
        public override string Bundle {
            get { return "Modules_Lobby/RankListModule/RankListPrefab/UIRankListHelp"; }
        }

        public override WinType WinType {
            get { return WinType.POPUP; }
        }

        //父物体
        private Transform _listParent;

        //item
        private GameObject _itemPrefab;

        //描述内容2
        private Text _desc2;

        //close按钮
        private Button _closeBtn;

        protected override void OnStart() {
            base.OnStart();
            Transform t = this.transform.Find("content");
            _listParent = t.Find("list/Viewport/Content");
            // The row template sits inside the window, and the rows are cloned from it rather than
            // loaded.
            _itemPrefab = t.Find("Item").gameObject;
            _desc2 = t.Find("desc2").GetComponent<Text>();
            _closeBtn = t.Find("closeBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow() {
            base.OnShow();
        }

        protected override void OnShowComplete() {
            base.OnShowComplete();
            // The config is requested on each open, and ShowInfo runs only when the request calls
            // back.
            RankListInfo.RankGetRewardConf(RankType.Today, ShowInfo);
        }

        /**显示单条数据*/
        private void ShowItem(Transform tr, RankGetRewardConf conf) {
            Text levelName = tr.Find("levelName").GetComponent<Text>();
            Text value = tr.Find("levelReward").GetComponent<Text>();
            // A tier covering one rank shows a single number such as "5", and a tier from 4 to 10
            // shows "4-10".
            string levelNamee = conf.startRankNo + "";
            if (conf.startRankNo != conf.endRankNo) {
                levelNamee = StringUtils.Format("{0}-{1}", conf.startRankNo, conf.endRankNo);
            }

            levelName.text = Language.GetText("RankList.levelName", levelNamee);
            // Only the chip rewards of a tier are counted and shown, with thousands separators.
            long rewardCountByType = conf.GetRewardDatas().GetRewardCountByType(RewardItemType.chips);
            value.text = rewardCountByType.FormatThousands();
        }

        private void ShowInfo() {
            //获取列表
            List<RankGetRewardConf> rankDays = RankListInfo.GetRewardConf(RankType.Today);
            // Clearing the old rows first keeps rows from doubling each time the popup reopens.
            _listParent.gameObject.RemoveAllChildren();
            //遍历列表
            int endRankNo = 0;
            for (int i = 0; i < rankDays.Count; i++) {
                GameObject item = GameObject.Instantiate<GameObject>(_itemPrefab);
                // Passing false keeps the clone's local layout values instead of its world
                // position, and the clone is activated explicitly.
                item.transform.SetParent(_listParent, false);
                item.SetActive(true);
                ShowItem(item.transform, rankDays[i]);
                endRankNo = rankDays[i].endRankNo;
            }

            _desc2.text = Language.GetText("RankList.helpDesc_2", endRankNo);
        }
    }
}
