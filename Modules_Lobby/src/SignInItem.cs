/*
 * Controls one of the seven daily sign-in slots: the reward amount label, a claim button, and
 * overlays showing claimed or claimable. SetReward must come first on each refresh, because its
 * Reset restores the unclaimed baseline. SetHasGot or SetCanGet then overlay the current state.
 * The Anim and Icon children are optional, and every use of them checks for null. A button click
 * reaches the owner's callback only while the slot is claimable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class SignInItem
    {
        public Transform transform;
        public GameObject gameObject;
        public bool CanGet { get { return _canGet; } }
        private Text _prizeText;
        private Transform _icon;
        private Transform _mask;
        private Transform _mask_day;
        private Transform _tick;
        private Button _getBtn;
        private Spine.Unity.SkeletonGraphic _lightAnim;
        private bool _canGet = false;
        private Action _clickCallback;
        private RewardDatas _rewardData;

        public SignInItem(Transform t)
        {
            transform = t;
            gameObject = transform.gameObject;
            BindUI();
        }

        private void BindUI()
        {
            _prizeText = transform.Find("Text").GetComponent<Text>();
            _icon = transform.Find("Icon");
            _mask = transform.Find("Mask");
            _mask_day = transform.Find("mask_day");
            _tick = transform.Find("Tick");
            _getBtn = transform.Find("Button").GetComponent<Button>();
            _getBtn.onClick.AddListener(OnGetBtnClicked);
            Transform anim = transform.Find("Anim");
            // Only some slots have the light animation. Without it, _lightAnim stays null.
            if (anim != null)
                _lightAnim = anim.GetComponent<Spine.Unity.SkeletonGraphic>();
        }

        public void SetClickCallback(Action callback)
        {
            _clickCallback = callback;
        }

        /// <summary>
        /// Only the chip amount is shown, formatted with thousands separators. Other reward kinds
        /// in the string don't reach the label.
        /// </summary>
        public void SetReward(string reward)
        {
            Reset();
            _rewardData = new RewardDatas(reward);
            _prizeText.text = _rewardData.Chips.FormatToThousands();
        }

        /// <summary>
        /// Masks, tick and day mask mark the slot as done. Hiding the button keeps the slot from
        /// being claimed again.
        /// </summary>
        public void SetHasGot()
        {
            _canGet = false;
            _mask.gameObject.SetActive(true);
            _tick.gameObject.SetActive(true);
            _mask_day.gameObject.SetActive(true);
            _getBtn.gameObject.SetActive(false);
            if (_lightAnim != null)
                _lightAnim.gameObject.SetActive(false);
            if (_icon != null)
                _icon.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Leaves the mask, tick and button as Reset set them. Only the glow and icon swap, so it
        /// assumes a prior SetReward.
        /// </summary>
        public void SetCanGet()
        {
            _canGet = true;
            if (_lightAnim != null)
                _lightAnim.gameObject.SetActive(true);
            if (_icon != null)
                _icon.gameObject.SetActive(false);
        }

        /// <summary>
        /// The button stays visible on unclaimed slots that can't be claimed yet, so this check is
        /// what blocks early claims.
        /// </summary>
        private void OnGetBtnClicked()
        {
            if (_canGet)
                _clickCallback?.Invoke();
        }

        private void Reset()
        {
            _getBtn.gameObject.SetActive(true);
            _mask.gameObject.SetActive(false);
            _tick.gameObject.SetActive(false);
            _mask_day.gameObject.SetActive(false);
            if (_lightAnim != null)
                _lightAnim.gameObject.SetActive(false);
            if (_icon != null)
                _icon.gameObject.SetActive(true);
        }
    }
}
