/*
 * Wraps a tab's Toggle so that its selected and unselected labels swap whenever the toggle value
 * changes. It also offers helpers to set the toggle and to show an optional red dot. The labels
 * update only on a value change, so their state before the first change comes from the prefab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    class DonateTabButton
    {
        private Toggle _toggle;
        private GameObject gameObject;
        private Transform redDot;
        private GameObject _selectedText;
        private GameObject _UnselectedText;

        public DonateTabButton(GameObject go)
        {
            gameObject = go;
            BindUI();
        }

        void BindUI()
        {
            _selectedText = gameObject.transform.Find("TextSelect").gameObject;
            _UnselectedText = gameObject.transform.Find("TextUnselect").gameObject;
            redDot = gameObject.transform.Find("RedDot");
            _toggle = gameObject.GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener((bool isOn) =>
            {
                _selectedText.SetActive(isOn);
                _UnselectedText.SetActive(!isOn);
            });
        }

        public void ShowRedDot(bool isShow)
        {
            // The red dot child is optional; for a tab without one, ShowRedDot does nothing.
            if (redDot != null)
            {
                redDot.gameObject.SetActive(isShow);
            }
        }

        public void SetToggle(bool isOn)
        {
            if (_toggle != null)
            {
                _toggle.isOn = isOn;
            }
        }
    }
}
