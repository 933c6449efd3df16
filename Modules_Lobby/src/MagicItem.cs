/*
 * Drives one selectable magic entry in a list. Init wires the icon, price label and button,
 * BindData attaches a ProfileMagicData and a selection callback, and a click reports the bound
 * data's id to that callback. The icon loads asynchronously, so a slot can show its price before
 * its sprite.
 */
using ValleZo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Spine.Unity;



namespace Modules_Lobby
{
    public class MagicItem
    {

        private Image _magicImage;
        private Text _magicChipsLable;
        private Button _magicBtn;
		
        private Transform _magicTransform;
        private ProfileMagicData _magicData;
        private UnityAction<int> _callback;

        public Transform transform { get { return _magicTransform; } set { _magicTransform = value; } }
		public GameObject gameObject {get { return transform.gameObject; } }
        

        public MagicItem(Transform t)
        {
            _magicTransform = t;
        }

        public void Init()
        {
            _magicImage = transform.Find("magic_icon").GetComponent<Image>();
            _magicChipsLable = transform.Find("magic_chips_label").GetComponent<Text>();
            _magicBtn = transform.GetComponent<Button>();
            // Each Init call adds another listener, so Init should run once per item or a click
            // fires the callback repeatedly.
            _magicBtn.onClick.AddListener(OnMagicClick);
        }

        public void BindData(ProfileMagicData data, UnityAction<int> onSelect)
        {
             _magicData = data;
             _callback = onSelect;

             _magicChipsLable.text = StringUtils.ToString(_magicData.price);

             string path = _magicData.icon; 
             
             // With no icon URL, the previous sprite stays in place.
             if(string.IsNullOrEmpty(_magicData.icon))
                 return;

             LoadImageCache.LoadImage(_magicData.icon, (Sprite s, string url) =>
             {
                 // Unity's overloaded null check also catches an Image destroyed before the load
                 // finished.
                 if (_magicImage == null)
                     return;
                    
                 _magicImage.sprite = s;
                 _magicImage.SetNativeSize();
             });   
        }


        private void OnMagicClick()
        {
            // BindData must have run first, because the handler reads _magicData.id.
            _callback?.Invoke(_magicData.id);
        }

    }
}
