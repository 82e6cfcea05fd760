/*
 * Keeps one looping AudioSource on a persistent object for background music, and two on-by-default
 * switches stored in PlayerPrefs. The music switch mutes that source; the sound switch sets
 * GRoot's sound volume to 1 or 0 and gates one-shot sounds. Clips are looked up in FairyGUI
 * packages by package and item name.
 */
using UnityEngine;
using FairyGUI;

namespace engine.utils
{
	// Music and sound switches (kept in PlayerPrefs, on by default) and the background music.
	public class Sounds : MonoBehaviour
	{
		public static Sounds inst;

		AudioSource _bgSource;

		void Awake()
		{
			inst = this;
			DontDestroyOnLoad(gameObject);
			_bgSource = gameObject.AddComponent<AudioSource>();
			_bgSource.loop = true;
			// Only the property setters keep the source and GRoot in step with PlayerPrefs, so the
			// saved values are applied here once at start.
			_bgSource.mute = !IsMusic;
			GRoot.inst.soundVolume = IsSound ? 1 : 0;
		}

		public bool IsMusic
		{
			get { return PlayerPrefs.GetInt("IsMusic", 1) == 1; }
			set
			{
				PlayerPrefs.SetInt("IsMusic", value ? 1 : 0);
				_bgSource.mute = !value;
			}
		}

		public bool IsSound
		{
			get { return PlayerPrefs.GetInt("IsSound", 1) == 1; }
			set
			{
				PlayerPrefs.SetInt("IsSound", value ? 1 : 0);
				GRoot.inst.soundVolume = value ? 1 : 0;
			}
		}

		public float BgPitch
		{
			get { return _bgSource.pitch; }
			set { _bgSource.pitch = value; }
		}

		public void PlayBgMusic(string pkg, string name)
		{
			_bgSource.clip = GetFGUISound(pkg, name);
			_bgSource.Play();
		}

		public void StopBgMusic()
		{
			_bgSource.Stop();
		}

		public AudioClip GetFGUISound(string pkg, string name)
		{
			return UIPackage.GetItemAsset(pkg, name) as AudioClip;
		}

		public void PlayOneShotSound(string pkg, string name)
		{
			if (IsSound)
			{
				GRoot.inst.PlayOneShotSound(GetFGUISound(pkg, name));
			}
		}
	}
}
