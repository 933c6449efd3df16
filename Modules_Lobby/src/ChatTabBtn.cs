/*
 * Swaps a chat tab's selected and unselected icons to follow its Toggle, so exactly one of the two
 * icons is active after each change of the toggle value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    class ChatTabBtn
    {
        private GameObject gameObject;

        private Toggle toggle;
        private GameObject iconUnselected;
        private GameObject iconSelected;

        public ChatTabBtn(GameObject go)
        {
            gameObject = go;

            toggle = gameObject.transform.GetComponent<Toggle>();
            iconUnselected = gameObject.transform.Find("UnSelected/Icon").gameObject;
            iconSelected = gameObject.transform.Find("Selected/Icon").gameObject;

            // The listener fires only on a value change, so the icon state before the first toggle
            // comes from the prefab.
            toggle.onValueChanged.AddListener(isOn =>
            {
                iconSelected.SetActive(isOn);
                iconUnselected.SetActive(!isOn);
            });
        }
    }
}
