/*
 * Wraps one row of the per-date summary list, showing the date text as given and the sent and
 * received totals with thousands formatting. The child text components are looked up once at
 * construction and rewritten on every SetItemData call as the row is recycled.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    class DonateSumListItem
    {
        public GameObject gameObject;
        Text timeTxt;
        Text sendChipTxt;
        Text getChipTxt;

        public DonateSumListItem(GameObject go)
        {
            gameObject = go;
            BindUI();
        }
      
        private void BindUI()
        {
            timeTxt = gameObject.transform.Find("TimeText").GetComponent<Text>();
            sendChipTxt = gameObject.transform.Find("SendChipLayout/Text").GetComponent<Text>();
            getChipTxt = gameObject.transform.Find("GetChipLayout/Text").GetComponent<Text>();
            
        }

        public void SetItemData(DonateRecordSum record)
        {
            timeTxt.text = record.date;
            sendChipTxt.text = record.send.FormatToThousands();
            getChipTxt.text = record.receive.FormatToThousands();
        }

    }
}
