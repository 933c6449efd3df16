/*
 * Fills one result-screen badge for an award or punish package. BindData treats an entry as an
 * award whenever awardId is not None, and otherwise uses punishId. It picks the icon from a fixed
 * atlas through awardConfig or punishConfig and writes the score in the matching colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Dummy
{
    public class DummyResultAwardPunishPackItem
    {
        private UnityEngine.Color _awardSocreColor = new Color32(255, 248, 72, 255);
        private UnityEngine.Color _punishSocreColor = new Color32(115, 239, 130, 255);

        private Transform _packTransform;
        private Text _scoreLabel;

        private string _AtlasName = "HotFix_Dummy_Result_Award_Punish_Pack";

        /// <summary>
        /// Several causes share one sprite, for example Win2 and WinQ. A cause missing from either
        /// dictionary makes BindData throw KeyNotFoundException.
        /// </summary>
        private Dictionary<DummyAwardPackageCause, string> awardConfig = new Dictionary<DummyAwardPackageCause, string>()
        {
            {DummyAwardPackageCause.GetHeadCard, "dummy_get_head"},
            {DummyAwardPackageCause.WinDummy, "dummy_draw_dummy_pack"},
            {DummyAwardPackageCause.Win2, "dummy_draw_2q_pack"},
            {DummyAwardPackageCause.WinQ, "dummy_draw_2q_pack"},
            {DummyAwardPackageCause.ContentWin, "dummy_count_pack"},
            {DummyAwardPackageCause.UniformWin, "dummy_uniform_pack"},
            {DummyAwardPackageCause.Show2Q, "dumy_show2q_pack"},
            {DummyAwardPackageCause.win, "dummy_draw_pack"},
            { DummyAwardPackageCause.UniformContWIN, "dummy_uniform_count_pack" }
        };
 
         private Dictionary<DummyPunishPackageCause, string> punishConfig = new Dictionary<DummyPunishPackageCause, string>()
        {
            {DummyPunishPackageCause.DiscardHead, "dummy_discard_head"},
            {DummyPunishPackageCause.Discard2, "dummy_discard_2q" },
            {DummyPunishPackageCause.DiscardQ, "dummy_discard_2q" },
            {DummyPunishPackageCause.BePunish2, "dummy_punished_2q" },
            {DummyPunishPackageCause.BePunishQ, "dummy_punished_2q" },
            {DummyPunishPackageCause.DiscardDummy, "dummy_discard_dummy" },
             {DummyPunishPackageCause.DiscardDCombo, "dummy_diuchengpai" },
            {DummyPunishPackageCause.Bomb, "dummy_bomb_pack" },
            {DummyPunishPackageCause.Zero, "dummy_zero_pack" }
        };



        public Transform transform
        {
            get { return _packTransform; }
            set { _packTransform = value; }
        }

        public GameObject gameObject
        {
            get
            {
                return transform.gameObject;
            }
        }

        public DummyResultAwardPunishPackItem(Transform t)
        {
            _packTransform = t;
            // The wrapped object must have a child named "score_label" with a Text component.
            _scoreLabel = transform.Find("score_label").GetComponent<Text>();
        }

        public void BindData(DummyResultAwardPackData agr)
        {
            // The Image and ObjectCache are read from the item's own object on every call.
            Image iconImg = transform.GetComponent<Image>();
            DummyWorld.ObjectCache objCache = transform.GetComponent<DummyWorld.ObjectCache>();
            if (agr.awardId != DummyAwardPackageCause.None)
            {
                iconImg.sprite = objCache.GetAltasSprite(_AtlasName, awardConfig[agr.awardId]);
                _scoreLabel.color = _awardSocreColor;
                // Awards get an explicit plus sign, so a score of 30 shows "+30".
                _scoreLabel.text = "+" + agr.score;
            }
            else
            {
                iconImg.sprite = objCache.GetAltasSprite(_AtlasName, punishConfig[agr.punishId]);
                _scoreLabel.color = _punishSocreColor;
                // Punish scores are printed as they are, so any minus sign comes from the value
                // itself: -30 shows "-30".
                _scoreLabel.text = agr.score.ToString();
                 
            }
        }

    }
}
