/*
 * Wraps a quick-pay icon whose "Button" child runs a caller-supplied callback when clicked, or
 * opens UIPayment with openScene "room" when none is set. The callback comes from the constructor
 * or SetClickCallback, and setting null restores the default payment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class RoomQuickPayIcon
    {
        private Transform _quickPayTransform;
        private Action _clickCallback = null;

        public RoomQuickPayIcon(Transform t, Action clickCb = null)
        {
            transform = t;
            _clickCallback = clickCb;
            // Neither lookup is null-checked, so the Transform needs a child named "Button"
            // carrying a Button.
            var button = transform.Find("Button").GetComponent<Button>();
            button.onClick.AddListener(OnButtonClicked);
        }

        public void SetClickCallback(Action cb)
        {
            _clickCallback = cb;
        }

        void OnButtonClicked()
        {
            //默认支付处理
            if (_clickCallback == null) {
                UIPayment.Show(new PaymentOpenData { openScene = "room" });
            }
            else {
                _clickCallback?.Invoke();
            }
        }
        public Transform transform { get => _quickPayTransform; set => _quickPayTransform = value; }
        public GameObject gameObject => transform.gameObject;
    }
}
