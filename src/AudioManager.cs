/*
 * Plays the game's long sounds on two AudioSources added in Awake: a looping one for the door shot
 * and one for the hurry sound. Play fetches the clip from the "UI" package only while sound is on,
 * so a start is skipped when sound is off, but a stop always works. ClearFlag stops both.
 */
using UnityEngine;
using engine.utils;

namespace Assets.Scripts.Game
{
	// The game's looping or stoppable sounds, each on its own AudioSource.
	public class AudioManager : MonoBehaviour
	{
		public static AudioManager inst;

		AudioSource _doorBulletSource;
		AudioSource _hurrySource;

		void Awake()
		{
			inst = this;
			_doorBulletSource = gameObject.AddComponent<AudioSource>();
			_doorBulletSource.loop = true;
			_hurrySource = gameObject.AddComponent<AudioSource>();
		}

		void Play(AudioSource source, string name)
		{
			if (Sounds.inst.IsSound)
			{
				source.clip = Sounds.inst.GetFGUISound("UI", name);
				source.Play();
			}
		}

		public void PlayDoorBulletSound()
		{
			Play(_doorBulletSource, "DoorBullet");
		}

		public void StopDoorBulletSound()
		{
			_doorBulletSource.Stop();
		}

		public void PlayerHurrySound()
		{
			Play(_hurrySource, "Hurry");
		}

		public void StopHurrySound()
		{
			_hurrySource.Stop();
		}

		public void ClearFlag()
		{
			StopDoorBulletSound();
			StopHurrySound();
		}
	}
}
