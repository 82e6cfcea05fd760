using System.IO;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh game as the start builds it, seeded, with its own PlayerPrefs file and Bmob folder.
public static class Play
{
	public static string Dir;

	public static Session New(int seed = 1)
	{
		Dir = Directory.CreateTempSubdirectory("game").FullName;
		return new Session(seed, Path.Combine(Dir, "prefs.json"), Path.Combine(Dir, "bmob"));
	}

	// From the menu into level 1, running.
	public static Session InLevel(int seed = 1)
	{
		var s = New(seed);
		s.Run("tap");
		s.Run("wait 2.2");
		return s;
	}
}
