/*
 * Drives one lobby game tile. Init looks up child components and assigns a shared mask material,
 * BindData attaches the game data and icon, and UpdateGamePotByHallData shows a jackpot figure
 * that keeps ticking upward. A click either passes the module to the BindData callback or, for
 * games flagged shouldDownload, downloads the module through the hot-fix manager and shows
 * progress on the tile. The lobby download event reuses that click path for the matching module.
 * Init must run before BindData and the pot update, because both use the components it looks up.
 */
using System;
using System.Collections;
using DummyWorld;
using Modules_HotFix;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
	public class LobbyEnterGameItem
	{
		/// <summary>
		/// Static, so one material is shared by every tile; the SetFloat calls in Init change it
		/// for all of them.
		/// </summary>
		static Material s_uiMat = new Material(Shader.Find("UI/MaskShader"));
		private Button _enterGameBtn;
		private Image _gameIcon;
		private ObjectCache _assetCache;
		private EnterGameItemData _itemData;
		private Action<string> _onClickEnterCallback;
		private CoroutineBehaviour _coroutineBehaviour;
		private Transform _potNode;
		private Text _potText;
		private Transform _itemTransform;
		private Transform _downloadPanel;

		public Transform transform
		{
			get
			{
				return _itemTransform;
			}
			set
			{
				_itemTransform = value;
			}
		}

		public GameObject gameObject
		{
			get
			{
				return transform.gameObject;
			}
		}

		private long _potChips;
		private long _targetValue;
		/// <summary>
		/// True while a download is running, so repeated clicks are ignored; BindData and the
		/// download result reset it.
		/// </summary>
		private bool _isDownloadModule = false;
		private Coroutine _potNumHandler;

		public LobbyEnterGameItem(Transform t)
		{
			_itemTransform = t;
		}

		public void Init()
		{
			_gameIcon = transform.Find("mask/gameIcon").GetComponent<Image>();
			_enterGameBtn = transform.GetComponent<Button>();
			_assetCache = transform.GetComponent<ObjectCache>();
			_downloadPanel = transform.Find("download_panel");

			_coroutineBehaviour = transform.GetComponent<CoroutineBehaviour>();

			_potNode = transform.Find("Pot");
			_potText = _potNode.Find("PotNum").GetComponent<Text>();
			s_uiMat.SetFloat("_ClipSoftX", 35);
			s_uiMat.SetFloat("_ClipSoftY", 0);
			_potNode.GetComponent<Image>().material = s_uiMat;
			_potText.material = s_uiMat;
			_gameIcon.material = s_uiMat;
			_enterGameBtn.onClick.AddListener(OnEnterGameClick);
			EventCenter.AddListener(LobbyEventNames.EVT_LOBBY_DOWNLOAD_GAME, OnDownloadGame);
		}

		public void BindData(EnterGameItemData gameData, Action<string> onClickCallback)
		{
			_itemData = gameData;
			_isDownloadModule = false;

			_onClickEnterCallback = onClickCallback;
			_gameIcon.sprite = _assetCache.GetAltasSprite("game_icon", "lobby_game_icon_" + _itemData.gameName);
			_gameIcon.SetNativeSize();
			_downloadPanel.gameObject.SetActive(gameData.shouldDownload);
		}

		public void UpdateGamePotByHallData()
		{
			var potMaps = LobbyMgr.Instance.GetPotsInfo();

			long pot = 0;
			// The game name is looked up first; for WildDragon and JungleSlot the special keys
			// below override it when present.
			if (potMaps.ContainsKey(_itemData.gameName)) pot = potMaps[_itemData.gameName];
			if (_itemData.gameType == GameType.WildDragon && potMaps.ContainsKey("dragonSlots")) pot = potMaps["dragonSlots"];
			if (_itemData.gameType == GameType.JungleSlot && potMaps.ContainsKey("jungleSlots")) pot = potMaps["jungleSlots"];

			// A missing or zero pot hides the pot node.
			if (pot > 0)
			{
				_potChips = pot;
				_potNode.gameObject.SetActive(true);
				_potText.text = pot.FormatThousands();
				StartJackpotNumAnim();
			}
			else
			{
				_potNode.gameObject.SetActive(false);
				_potText.text = string.Empty;
			}
		}

		void OnEnterGameClick()
		{
			var hotFixMgr = Modules_HotFix.Main.HotFixMgr;
			hotFixMgr.DebugLogModuelVersion(_itemData.gameName);

			Debug.Log($"[{nameof(LobbyEnterGameItem)} OnEnterGameClick] _isDownloadModule = {_isDownloadModule}");
			if (_itemData.shouldDownload)
			{
				if (_isDownloadModule)//如果处于下载时间段，则不在允许点击图标
					return;
				_isDownloadModule = true;

				var progressBar = _downloadPanel.Find("download/Slider").GetComponent<Slider>();
				// The bar starts at 0.06 and moves only for progress above that floor, while the
				// text shows the real value. Example: progress 0.03 leaves the bar at 0.06 and
				// shows "3%".
				progressBar.value = 0.06f;

				var progressText = _downloadPanel.Find("download/Text").GetComponent<Text>();
				progressText.text = "0%";

				hotFixMgr.DownloadGameModule(_itemData.gameName, (float progress) =>
				{
					if (progress > 0.06f)
					{
						progressBar.value = progress;
					}
					// F0 rounds to a whole percent, so 0.456 shows "46%".
					progressText.text = string.Format("{0}%", (progress * 100).ToString("F0"));
				}, (bool success) =>
				{
					_isDownloadModule = false;
					if (success)
					{
						// On success the flag is cleared and the module is entered through
						// EnterModule, not through the click callback.
						_itemData.shouldDownload = false;
						_downloadPanel.gameObject.SetActive(false);
						_gameIcon.color = new Color32(255, 255, 255, 255);
						EventCenter.Invoke(EventNames.EnterModule, _itemData.module);
					}
					else
					{
						// On failure the download icon returns and shouldDownload stays true, so
						// the next click retries.
						_downloadPanel.Find("icon").gameObject.SetActive(true);
						_downloadPanel.Find("download").gameObject.SetActive(false);
						_gameIcon.color = new Color32(255, 255, 255, 255);
					}
				});
				// Once the request is issued, the icon greys out and the progress view replaces
				// the download icon.
				_downloadPanel.Find("icon").gameObject.SetActive(false);
				_downloadPanel.Find("download").gameObject.SetActive(true);
				_gameIcon.color = new Color32(90, 90, 90, 255);
			}
			else
			{
				CDebug.Log(DebugType.Log, "[LobbyEnterGameItem OnEnterGameClick] _itemData.module = {0}", new object[] { _itemData.module });
				_onClickEnterCallback?.Invoke(_itemData.module);
			}
		}

		private void StartJackpotNumAnim()
		{
			// The int overload of Random.Range excludes its max, so delay is 0.5 to 1.4 s and
			// addValue is 50 to 149.
			float delay = UnityEngine.Random.Range(5, 15) / 10.0f;
			int addValue = UnityEngine.Random.Range(50, 150);
			_targetValue = _potChips + addValue;

			// Stops the previous ticking coroutine so only one raises _potChips at a time.
			if (_potNumHandler != null)
			{
				_coroutineBehaviour.StopCoroutine(_potNumHandler);
				_potNumHandler = null;
			}

			_potNumHandler = _coroutineBehaviour.StartCoroutine(JackpotNumAnim(delay));
		}

		private IEnumerator JackpotNumAnim(float delay)
		{
			yield return Yielders.GetWaitForSeconds(delay);
			// Adds one chip per frame. For example, 100 steps at 60 fps take about 1.7 s.
			while (_potChips < _targetValue)
			{
				yield return Yielders.EndOfFrame;
				_potChips++;
				_potText.text = _potChips.FormatThousands();
			}
			_potChips = _targetValue;
			_potText.text = _targetValue.FormatThousands();
			// Picks a new target and starts again, so the count keeps rising until the next
			// StartJackpotNumAnim stops this coroutine.
			StartJackpotNumAnim();
		}

		private void OnDownloadGame(object agr = null)
		{
			var module = StringUtils.ToString(agr);

			CDebug.Log(DebugType.Log, "[LobbyEnterGameItem OnDownloadGame] _itemData.module = {0} module = {1} _itemData.shouldDownload = {2}", new object[] { _itemData.module, module, _itemData.shouldDownload });

			// Acts only when the event names this tile's module and the game still needs
			// downloading.
			if (!string.IsNullOrEmpty(module) && module == _itemData.module)
			{
				if (_itemData.shouldDownload)
				{
					OnEnterGameClick();
				}
			}
		}

		public void FreezeAnimStatus(bool status = true)
		{

		}
	}
}
