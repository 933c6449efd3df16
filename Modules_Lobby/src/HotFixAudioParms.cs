/*
 * Serializable audio playback settings for hot-fix audio, editable in the inspector. They can also
 * be built by chaining the setters, each of which returns the same instance.
 */
using System;
using UnityEngine;

namespace Modules_Lobby {
	
	[Serializable]
	public class HotFixAudioParms {
		
		public string name = "";
		
		public HotFixAudioType type = HotFixAudioType.Sound;
		
		[Tooltip("0表示播放时间为AudioClip的长度")]
		public float duration = 0f;
		
		public float delay = 0f;
		
		public bool loop = false;
		
		public bool canOverlay = true;
		
		public HotFixAudioParms() {
		}
		
		public HotFixAudioParms(string name) {
			this.name = name;
		}
		
		public HotFixAudioParms Type(HotFixAudioType type) {
			this.type = type;
			return this;
		}
		
		public HotFixAudioParms Duration(float duration) {
			this.duration = duration;
			return this;
		}
		
		public HotFixAudioParms Delay(float delay) {
			this.delay = delay;
			return this;
		}
		
		/// <summary>
		/// Can only turn looping on; looping is turned off by setting the field directly.
		/// </summary>
		public HotFixAudioParms Loop() {
			this.loop = true;
			return this;
		}
		
	}
}
