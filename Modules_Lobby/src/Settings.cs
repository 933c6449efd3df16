/*
 * Holds the persisted audio and vibration preferences. Each value is loaded from PlayerPrefs on
 * first read and cached in a static field, where -1 means not loaded yet. Setters clamp or compare
 * the value, write it through to PlayerPrefs with an immediate Save, and for audio push the
 * effective volume to the HotFixAudioPlayer singleton. Init pushes both volumes once, so it is
 * needed at startup before any setter has run.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Modules_Lobby
{
    public static class Settings {
		static float mSound = -1f;
		static int mSoundOff = -1;

		public const float defaultSound = 0.8f;

		static float mMusic = -1f;
		static int mMusicOff = -1;

		public const float defaultMusic = 0.8f;


		static int mVibrate = -1;

		public static void Init()
		{
			Singleton<HotFixAudioPlayer>.Instance.ChangeSoundVolume(sound);
			Singleton<HotFixAudioPlayer>.Instance.ChangeMusicVolume(music);
		}
	
		public static float sound
		{
			get
			{
				if (mSound == -1f) mSound = PlayerPrefs.HasKey("sound") ? PlayerPrefs.GetFloat("sound") : defaultSound;
				// The off flag overrides the stored level, so sound reads 0 while muted, but
				// soundValue still returns the saved level.
				return soundOff ? 0f : mSound;
			}
			set
			{
				// Values are clamped to 0..1, e.g. 1.5 becomes 1. A zero or unchanged value is
				// dropped, so this setter never stores 0 and muting goes through soundOff instead.
				value = Mathf.Clamp01(value);


				if (mSound == value||value==0f)
					return;
				mSound = value;
				PlayerPrefs.SetFloat("sound", mSound);
				PlayerPrefs.Save();

				Singleton<HotFixAudioPlayer>.Instance.ChangeSoundVolume(sound);
			}
		}
		public static float soundValue
		{
			get
			{
				if (mSound == -1f) mSound = PlayerPrefs.HasKey("sound") ? PlayerPrefs.GetFloat("sound") : defaultSound;
				return mSound;
			}
		}

		public static bool soundOff
		{
			get
			{
				if (mSoundOff == -1) mSoundOff = PlayerPrefs.HasKey("soundOff") ? PlayerPrefs.GetInt("soundOff") : 0;
				return mSoundOff != 0;
			}
			set
			{
				if (soundOff == value) return;
				mSoundOff = value ? 1 : 0;
				PlayerPrefs.SetInt("soundOff", mSoundOff);
				PlayerPrefs.Save();

				// Re-sends sound, which now yields 0 when off or the stored level when on.
				Singleton<HotFixAudioPlayer>.Instance.ChangeSoundVolume(sound);
			}
		}

		public static float music
		{
			get
			{
				if (mMusic == -1f) mMusic = PlayerPrefs.HasKey("music") ? PlayerPrefs.GetFloat("music") : defaultMusic;
				return musicOff ? 0f : mMusic;
			}
			set
			{
				value = Mathf.Clamp01(value);


				if (mMusic == value || value == 0f)
					return;
				mMusic = value;
				PlayerPrefs.SetFloat("music", mMusic);
				PlayerPrefs.Save();

				Singleton<HotFixAudioPlayer>.Instance.ChangeMusicVolume(music);
			}
		}
		
		
		public static float musicValue
		{
			get
			{
				if (mMusic == -1f) mMusic = PlayerPrefs.HasKey("music") ? PlayerPrefs.GetFloat("music") : defaultMusic;
				return mMusic;
			}
		}
		

		public static bool musicOff
		{
			get
			{
				if (mMusicOff == -1) mMusicOff = PlayerPrefs.HasKey("musicOff") ? PlayerPrefs.GetInt("musicOff") : 0;
				return mMusicOff != 0;
			}
			set
			{
				if (musicOff == value) return;
				mMusicOff = value ? 1 : 0;
				PlayerPrefs.SetInt("musicOff", mMusicOff);
				PlayerPrefs.Save();

				Singleton<HotFixAudioPlayer>.Instance.ChangeMusicVolume(music);
			}
		}



		public static bool vibrate
		{
			get
			{
				// Vibration defaults to on when no key has ever been saved.
				if (mVibrate == -1) mVibrate = PlayerPrefs.HasKey("vibrate") ? PlayerPrefs.GetInt("vibrate") : 1;
				return mVibrate != 0;
			}
			set
			{
				if (vibrate == value) return;
				mVibrate = value ? 1 : 0;
				PlayerPrefs.SetInt("vibrate", mVibrate);
				PlayerPrefs.Save();
			}
		}
		
		
		
    }
}
