/*
 * Runs the game without a window. The constructor resets shared static state, seeds the random
 * generator, replaces GameRole, runs Scenes.Init, hooks scene loads to Scenes.Build, then loads
 * Menu. Run turns one command line into touches, a key press, text input or waits counted in 0.02
 * s frames, and returns State. An exception from any command becomes an error line followed by the
 * state. State prints the scene, HUD texts, hero, cats, doors, level objects, playing audio, shown
 * dialogs and pending log lines, then clears the log so each line is printed once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using FairyGUI;
using Assets.Scripts.Game;
using Assets.Scripts.Game.UI;
using engine.utils.bmob.utils;

// The host's part: builds the scenes, steps frames, feeds touches typed as commands, prints the state.
public class Session
{
	/// <summary>
	/// Component names that Dialogs reports as dialogs; other components are only searched through.
	/// </summary>
	static readonly string[] dialogs = { "PauseDialog", "GameoverDialog", "GameOverAdDialog", "AddLifeTip", "RankDialog", "SetUserNameDialog" };
	/// <summary>
	/// Set by the sceneLoaded handler; it stays empty until the first load.
	/// </summary>
	string scene = "";

	public Session(int seed, string prefsPath, string bmobDir)
	{
		// Static state from an earlier session is cleared before anything creates objects or reads
		// preferences.
		Frames.Reset();
		DG.Tweening.DOTween.KillAll();
		Stage.Reset();
		Debug.logLines.Clear();
		PlayerPrefs.path = prefsPath;
		BmobUtils.folder = bmobDir;
		UnityEngine.Random.InitState(seed);
		GameRole.inst = new GameRole();
		Scenes.Init();
		// The handler is added before LoadScene, so Menu is built through it too.
		SceneManager.sceneLoaded += (s, m) =>
		{
			scene = s.name;
			Scenes.Build(s.name);
		};
		SceneManager.LoadScene("Menu");
		Frames.Step();
	}

	static void Steps(int n)
	{
		for (int i = 0; i < n; i++)
			Frames.Step();
	}

	public string Run(string line)
	{
		// The line is split into at most three parts, so typed text keeps its spaces: "type name
		// hello world" gives a[2] = "hello world".
		var a = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
			return State();
		try
		{
			bool ui = a[0] == "click" || a[0] == "hold" || a[0] == "type";
			// click, hold and type need the name of a shown UI object; the other commands ignore
			// a[1] here.
			GObject o = ui && a.Length > 1 ? Find(GRoot.inst, a[1], null) : null;
			if (ui && o == null)
				return "error: no shown UI object " + a[1];
			switch (a[0])
			{
				case "wait":
					// Seconds become frames of 0.02 s: "wait 1.5" steps 75 frames.
					Steps((int)Math.Round(float.Parse(a[1], CultureInfo.InvariantCulture) / 0.02f));
					break;
				case "tap":
					// A touch with no target: one frame down, then one frame up.
					Stage.TouchBegin(null);
					Steps(1);
					Stage.TouchEnd();
					Steps(1);
					break;
				case "click":
					Stage.TouchBegin(o);
					Steps(1);
					Stage.TouchEnd();
					Steps(1);
					break;
				// The touch stays down until a later release, so held buttons can act over waits.
				case "hold":
					Stage.TouchBegin(o);
					Steps(1);
					break;
				case "release":
					Stage.TouchEnd();
					Steps(1);
					break;
				case "type":
					// The text is set directly, without stepping a frame; with no text given, the
					// field is emptied.
					o.asTextInput.text = a.Length > 2 ? a[2] : "";
					break;
				// Escape is the only key handled; any other key falls to the unknown-command
				// error.
				case "key" when a.Length > 1 && a[1] == "escape":
					Input.PressKey(KeyCode.Escape);
					Steps(1);
					break;
				case "show":
				// Program stops its loop on quit before calling Run, so only show normally reaches
				// here, and it just returns the state.
				case "quit":
					break;
				default:
					return "error: unknown command: " + line.Trim();
			}
		}
		catch (Exception e)
		{
			// The innermost exception's message is shown, then the state as it is after the
			// partial command.
			return "error: " + e.GetBaseException().Message + "\n" + State();
		}
		return State();
	}

	// The topmost shown object of that name: a later child lies over an earlier one (dialogs over the HUD).
	static GObject Find(GComponent c, string name, GObject best)
	{
		// A hidden object is skipped together with its whole subtree.
		for (int i = 0; i < c.numChildren; i++)
		{
			var o = c.GetChildAt(i);
			if (!o.onStage)
				continue;
			if (o.name == name)
				best = o;
			if (o is GComponent k)
				best = Find(k, name, best);
		}
		return best;
	}

	/// <summary>
	/// One decimal and a dot separator whatever the culture, for example (6.0,-3.6).
	/// </summary>
	static string P(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.0},{1:0.0})", v.x, v.y);

	/// <summary>
	/// This gives null when the child is missing or is not a text field; callers drop those
	/// entries.
	/// </summary>
	static string T(GComponent c, string n) => (c.GetChild(n) as GTextField)?.text;

	// Texts and check buttons of a shown dialog, one level of components deep at most, the rank list aside.
	static void Keys(GComponent c, List<string> s)
	{
		// Empty texts are left out, and buttons and lists are not searched inside.
		for (int i = 0; i < c.numChildren; i++)
		{
			var o = c.GetChildAt(i);
			if (o is GTextField t && t.text != "")
				s.Add(o.name + "=" + t.text);
			else if (o is GButton b && b.check)
				s.Add(o.name + (b.selected ? "=off" : "=on"));
			else if (o is GComponent k && !(o is GList) && !(o is GButton))
				Keys(k, s);
		}
	}

	void Dialogs(GComponent c, StringBuilder sb)
	{
		for (int i = 0; i < c.numChildren; i++)
		{
			// Hidden components and their subtrees are skipped.
			if (!(c.GetChildAt(i) is GComponent k) || !k.onStage)
				continue;
			if (!dialogs.Contains(k.name))
			{
				Dialogs(k, sb);
				continue;
			}
			var s = new List<string> { "dialog " + k.name };
			// Index 0 of this controller is printed as loading, any other index as loaded.
			var ls = k.GetController("LoadingStatus");
			if (ls != null)
				s.Add(ls.selectedIndex == 0 ? "loading" : "loaded");
			Keys(k, s);
			sb.AppendLine(string.Join(" ", s));
			var list = k.GetChild("rankList") as GList;
			for (int r = 0; list != null && r < list.numChildren; r++)
			{
				var it = list.GetChildAt(r).asCom;
				// A rankPM index above 0 is appended as topN.
				int pm = it.GetController("rankPM").selectedIndex;
				sb.AppendLine("rank " + (r + 1) + " " + T(it, "username") + " " + T(it, "score") + (pm > 0 ? " top" + pm : ""));
			}
		}
	}

	public string State()
	{
		var sb = new StringBuilder();
		// Hero, cat and level details are printed only in the Main scene once MainUI exists.
		bool main = scene == "Main" && MainUI.inst != null;
		sb.Append("scene " + scene + (main ? " " + MainUI.inst.gameState : "") + " timeScale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
		if (main && Loading.inst != null && Loading.inst.gameObject.activeSelf)
			sb.Append(" loading");
		sb.AppendLine();
		for (int i = 0; i < GRoot.inst.numChildren; i++)
		{
			var v = GRoot.inst.GetChildAt(i).asCom;
			// Only top-level Main or Menu views give a hud line.
			if (v == null || (v.name != "Main" && v.name != "Menu"))
				continue;
			// Missing texts drop out. When the level tip text is missing or empty, "tip " + text
			// leaves just "tip ", which the filter also drops.
			var s = new[] { "scoreTxt", "bestTxt", "levelTxt", "timeTxt" }.Select(n => T(v, n)).ToList();
			if (v.name == "Main")
				s.AddRange(new[] { T(v.GetChild("lifeCom").asCom, "txt"), "tip " + T(v.GetChild("levelTipCom").asCom, "levelTxt") });
			sb.AppendLine("hud " + string.Join(" | ", s.Where(x => !string.IsNullOrEmpty(x) && x != "tip ")));
		}
		if (main && Player.inst != null)
		{
			var p = Player.inst;
			sb.AppendLine("hero " + P(p.transform.position) + " " + p.PlayerState + (p.gameObject.activeInHierarchy ? "" : " hidden"));
			var lv = LevelManager.inst == null ? null : LevelManager.inst.nowLevel;
			// Active cats are found here. Cats under the current level, including inactive ones,
			// are added, and Union removes duplicates. Sorting by name keeps the output order
			// stable.
			var cats = UnityEngine.Object.FindObjectsOfType<EnemyControl>().AsEnumerable();
			if (lv != null)
				cats = cats.Union(lv.GetComponentsInChildren<EnemyControl>(true));
			foreach (var e in cats.OrderBy(e => e.name))
				sb.AppendLine("cat " + e.name + " t" + e.enemyType + " " + P(e.transform.position) + " " + e._moveJumpControl.PlayerState + (e._moveJumpControl.isShotMe ? " carried" : "") + (e.gameObject.activeInHierarchy ? " shown" : " hidden"));
			var d = UnityEngine.Object.FindObjectsOfType<Door>().OrderBy(x => x.name).Select(x => x.name + (x.isOpen ? " open" : " closed") + (x.isShot ? " charged" : ""));
			sb.AppendLine("doors " + string.Join(" | ", d));
			if (lv != null)
			{
				sb.Append("items " + lv.daoJuCnt);
				foreach (var l in UnityEngine.Object.FindObjectsOfType<Line>())
					sb.Append(" | trampoline " + l.life);
				foreach (var b in UnityEngine.Object.FindObjectsOfType<LingDang>())
					sb.Append(" | bell " + P(b.transform.position));
				foreach (var x in UnityEngine.Object.FindObjectsOfType<DoorBullet>())
					sb.Append(" | shot " + P(x.transform.position));
				foreach (var x in UnityEngine.Object.FindObjectsOfType<ScoreTips>())
					sb.Append(" | scoretip " + x.GetComponent<TextMesh>().text);
				// Hurry is listed only while it is active and within 11 units of the centre, not
				// while parked at its start x of 20.
				if (Hurry.inst != null && Hurry.inst.gameObject.activeSelf && Mathf.Abs(Hurry.inst.transform.position.x) < 11)
					sb.Append(" | hurry " + P(Hurry.inst.transform.position));
				foreach (var x in UnityEngine.Object.FindObjectsOfType<XianJin>())
					sb.Append(" | trap " + (x._boxCollider2D != null && x._boxCollider2D.isTrigger ? "open" : "shut"));
				sb.AppendLine();
			}
		}
		var au = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(x => x.isPlaying).Select(x => x.clip.name + (x.mute ? " muted" : "") + (x.pitch != 1 ? " pitch " + x.pitch.ToString(CultureInfo.InvariantCulture) : ""));
		if (au.Any())
			sb.AppendLine("audio " + string.Join(" | ", au));
		Dialogs(GRoot.inst, sb);
		foreach (var l in Debug.logLines)
			sb.AppendLine("log " + l);
		// Clearing the log means each message is printed by one State call only.
		Debug.logLines.Clear();
		return sb.ToString().TrimEnd();
	}
}
