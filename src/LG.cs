/// <summary>
/// Forwards text to UnityEngine.Debug.Log; i does not read the Debug flag.
/// </summary>
public static class LG
{
	public static bool Debug = false;

	public static void i(string text)
	{
		UnityEngine.Debug.Log(text);
	}
}
