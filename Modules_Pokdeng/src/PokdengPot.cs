/*
 * Represents one chip on the table. Init binds it to a transform and looks up its icon, value text
 * and ObjectCache. SetChips stores an amount and picks the matching chip sprite. Show, Hide and
 * Destroy manage its visibility and tweens.
 */
using DG.Tweening;
using ValleZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokdengPot
    {
        public Transform transform;

        private Image _chipIcon;
        private Text _chipsText;
        private ObjectCache _objectCache;
        public ulong chips;
        
        public void Init(Transform tr)
        {
            transform = tr;
            _chipIcon = transform.Find("chipIcon").GetComponent<Image>();
            _chipsText = transform.Find("chipValue").GetComponent<Text>();
            _objectCache = transform.GetComponent<ObjectCache>();
        }

        /// <summary>
        /// Scans every entry of chipsConfig. An amount with no exact match, such as 250, keeps the
        /// default pd_chip_15, the same sprite as 100; for 5000 (index 11) the name is pd_chip_12.
        /// </summary>
        private Sprite GetIconByChips(ulong chips)
        {
            string spriteName = "pd_chip_15";
            List<ulong> chipsConfig = PokdengConfig.chipsConfig;
            for (var i = 0; i < chipsConfig.Count; i++)
            {
                if (chips == chipsConfig[i])
                {
                    spriteName = "pd_chip_" + (i + 1);
                }
            }
            return _objectCache.GetAltasSprite("Pokdeng_Chip", spriteName);
        }

        public void SetChips(ulong chips)
        {
            this.chips = chips;
            _chipIcon.sprite = GetIconByChips(chips);
            // Resizes the image to the chosen sprite's own pixel size.
            _chipIcon.SetNativeSize();
        }

        public void Show()
        {
            transform.gameObject.SetActive(true);
        }
        public void Hide()
        {
            transform.gameObject.SetActive(false);
        }
        public void Destroy()
        {
            if (transform != null)
            {
                // Stops DOTween tweens that target this transform; the GameObject itself is left
                // in place.
                transform.DOKill();
            }
        }
    }
}
