using System;
using UnityEngine;
using engine.utils.bmob.utils;

// The start: `--seed N` (and `--platform IPhonePlayer` for Game Center), then one command a line from stdin.
static class Program
{
	static void Main(string[] args)
	{
		int seed = 0;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seed")
				seed = int.Parse(args[++i]);
			else if (args[i] == "--platform")
				Application.platform = Enum.Parse<RuntimePlatform>(args[++i], true);
		}
		var s = new Session(seed, PlayerPrefs.path, BmobUtils.folder);
		Console.WriteLine(s.State() + "\n");
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			Console.WriteLine(s.Run(line) + "\n");
	}
}
