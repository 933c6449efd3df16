/*
 * Full-screen image viewer. Its param may be a Sprite, a Texture2D, or a string that is downloaded
 * as an image URL first. Each of these ends in ShowImage, which fits the image within 1086×607 and
 * keeps its aspect ratio. Any other param leaves the previous sprite in place.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
	public class UIShowImage : UISingletonWindow<UIShowImage>
	{
		public override string Bundle
		{
			get
			{
				return "Modules_Lobby/CommonUI/UIShowImage";
			}
		}

		public override WinType WinType
		{
			get
			{
				return WinType.FadeLarge;
			}
		}

		Image _image;
		Button _closeBtn;

		float _maxWidth = 1086.0f;
		float _maxHeight = 607.0f;
		Sprite _sprite;

		protected override void OnStart()
		{
			_image = transform.Find("image").GetComponent<Image>();
			_closeBtn = transform.Find("closeBtn").GetComponent<Button>();
			_closeBtn.onClick.AddListener(Close);
		}

		protected override void OnShow()
		{
			base.OnShow();
			// Moves the window last among its siblings so it draws on top.
			transform.SetAsLastSibling();
			if (param is Sprite)
			{
				_sprite = param as Sprite;
				ShowImage();
			}
			else if (param is Texture2D)
			{
				var texture = param as Texture2D;
				// Uses the whole texture with a centred pivot.
				_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				ShowImage();
			}
			else if (param is string)
			{
				string _imageUrl = StringUtils.ToString(param);
				DownloadHelper.Instance.DownloadTexture(NetUtils.FormatCdnUrl(_imageUrl), (Texture2D texture, string resUrl) =>
				{
					_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					ShowImage();
				}, 20);
			}
		}

		void ShowImage()
		{
			_image.sprite = _sprite;
			_image.SetNativeSize();
			var rectSize = _image.rectTransform.sizeDelta;
			// Takes the smaller ratio so both sides fit. Example: 2172×607 gives ratios 0.5 and 1,
			// so it becomes 1086×303.5. Small images scale up the same way.
			float scale = _maxWidth / rectSize.x < _maxHeight / rectSize.y ? _maxWidth / rectSize.x : _maxHeight / rectSize.y;
			_image.rectTransform.sizeDelta = new Vector2(rectSize.x * scale, rectSize.y * scale);
		}
	}
}
