/*
 * Draws a smoothed frames-per-second counter in green text at the top-left of the screen.
 */
using UnityEngine;

namespace Modules_Lobby
{
	public class GameRunningStatus : MonoBehaviour
	{
		private float deltaTime = 0.0f;

		private GUIStyle mStyle;

		private void Awake()
		{
			mStyle = new GUIStyle();
			mStyle.alignment = TextAnchor.UpperLeft;
			mStyle.normal.background = null;
			mStyle.fontSize = 25;
			mStyle.normal.textColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);
		}

		private void Update()
		{
			// Moves 10% toward each new frame time, so 0.020 followed by a 0.030 frame gives
			// 0.021.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		}

		private void OnGUI()
		{
			int w = Screen.width, h = Screen.height;
			// The label height is 2% of the screen height in integer math, so 1080 pixels give 21.
			Rect rect = new Rect(0, 0, w, h * 2 / 100);
			
			float fps = 1.0f / deltaTime;
			string text = string.Format("   {0:0.} FPS", fps);

			GUI.Label(rect, text, mStyle);
		}
	}
}
