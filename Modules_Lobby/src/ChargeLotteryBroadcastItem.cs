/*
 * Wraps one scrolling broadcast row: it holds the row's Transform and the Text on that same
 * object, and BindData writes a message into it.
 */
using UnityEngine;
using UnityEngine.UI;
using ValleZo;

namespace Modules_Lobby
{
    public class ChargeLotteryBroadcastItem
    {
        private Transform _itemTransform;
        private Text _contentLabel;

        public Transform transform { get { return _itemTransform; } set { _itemTransform = value; } }
        public GameObject gameObject { get { return transform.gameObject; } }

        public ChargeLotteryBroadcastItem(Transform t)
        {
            _itemTransform = t;
            // The Text must sit on the row's own object; GetComponent does not search children.
            _contentLabel = transform.GetComponent<Text>();
        }

        public void BindData(string agr)
        {
            _contentLabel.text = agr;
        }
    }
}
