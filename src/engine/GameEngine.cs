using UnityEngine;

namespace engine
{
	// Lives across scene loads, so coroutines started on it (the rank dialog's requests) survive.
	public class GameEngine : MonoBehaviour
	{
		public static GameEngine inst;

		void Awake()
		{
			inst = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
