using UnityEngine;

namespace engine.utils
{
	// The back key twice within 2 seconds quits.
	public class AndroidOneKeyDownExitApp : MonoBehaviour
	{
		float _lastTime = -10f;

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (Time.unscaledTime - _lastTime < 2f)
				{
					Application.Quit();
				}
				_lastTime = Time.unscaledTime;
			}
		}
	}
}
