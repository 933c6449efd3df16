/*
 * Draws one row of the slot payout table: three symbol images and an odds label. The constructor
 * finds the child nodes once. SetData fills them from a RoomSlotOddData, taking sprites from an
 * ObjectCache supplied by the caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class RoomSlotOddTableItem
    {
        public Transform transform;
        public GameObject gameObject;
        private List<Image> _oddImgs;
        private Text _oddText;

        private ObjectCache _slotSpriteCache;
        
        public RoomSlotOddTableItem(Transform t, ObjectCache cache)
        {
            this.transform = t;
            gameObject = transform.gameObject;
            _slotSpriteCache = cache;
            BindUI();
        }

        private void BindUI()
        {
            _oddImgs = new List<Image>()
            {
                transform.Find("Image1").GetComponent<Image>(),
                transform.Find("Image2").GetComponent<Image>(),
                transform.Find("Image3").GetComponent<Image>(),
            };

            _oddText = transform.Find("OddLabel").GetComponent<Text>();
        }

        public void SetData(RoomSlotOddData data)
        {
            // The multiplier is shown with a leading asterisk, so odds 5 becomes "*5".
            _oddText.text = "*" + data.odds.ToString();
            // Fixed at three images, so lineSlotPic must hold at least three sprite names; entries
            // past the third are ignored.
            for (int i = 0; i < 3; i++)
            {
                _oddImgs[i].sprite = _slotSpriteCache.GetSprite(data.lineSlotPic[i]);
            }
        }
    }
}
