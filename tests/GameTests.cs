/*
 * Drives level play through a Session: it sends text commands such as tap, hold, release, wait and
 * click, then checks the state text each command returns and fields of the live game objects. Most
 * tests begin with Go, which enters level 1 through Play.InLevel and leaves only the named cats
 * active. Put moves objects straight to chosen spots and Kill forces a death, so set-ups that
 * would be slow or random in play are made directly. The static helpers read singletons such as
 * Player.inst and LevelManager.inst, so they only work once a session has built the level.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Assets.Scripts.Game;
using Assets.Scripts.Game.UI;
using engine.utils;
using Xunit;

// The game's jobs through the start's Session; slow or random set-ups made through the game's objects.
public class GameTests
{
	/// <summary>
	/// Session of the running test; it must be set before Do, Kill or any Run is used.
	/// </summary>
	Session s;

	static Player P => Player.inst;
	static float HX => P.transform.position.x;
	static float Y(Component c) => c.transform.position.y;
	static float X(Component c) => c.transform.position.x;
	/// <summary>
	/// Indexing throws when no object of the type exists, so a missing object fails the test at
	/// once.
	/// </summary>
	static T One<T>() where T : Object => Object.FindObjectsOfType<T>()[0];
	/// <summary>
	/// Passing true includes inactive children, so a cat that Go has hidden can still be fetched
	/// and reactivated. First throws when no cat has the name.
	/// </summary>
	static EnemyControl Cat(string n) => LevelManager.inst.nowLevel.GetComponentsInChildren<EnemyControl>(true).First(e => e.name == n);
	static Door DoorOf(string n) => Object.FindObjectsOfType<Door>().First(d => d.name == n);
	static void Put(Component c, float x, float y) => c.transform.position = new Vector3(x, y, 0);
	/// <summary>
	/// Reads the digits after SCORE. When the field is missing the group is empty and int.Parse
	/// throws.
	/// </summary>
	static int Score(string t) => int.Parse(Regex.Match(t, @"SCORE (\d+)").Groups[1].Value);

	// Level 1 running with only the named cats shown.
	void Go(params string[] cats)
	{
		s = Play.InLevel();
		// Go() with no names hides every cat.
		foreach (var e in LevelManager.inst.nowLevel.GetComponentsInChildren<EnemyControl>(true))
			e.gameObject.SetActive(cats.Contains(e.name));
	}

	string Do(params string[] cmds)
	{
		// Runs the commands in order and returns only the last command's state text, or null when
		// none are given.
		string t = null;
		foreach (var c in cmds)
			t = s.Run(c);
		return t;
	}

	// Cat1 runs into the hero.
	void Kill()
	{
		// Cat1 is set 0.3 left of the hero at his height. The assert makes the death a
		// precondition for the caller's next steps.
		var c = Cat("Cat1");
		c.gameObject.SetActive(true);
		Put(c, HX - 0.3f, Y(P));
		s.Run("wait 0.1");
		Assert.Equal(PlayerState.Death, P.PlayerState);
	}

	// A cat just right of the middle floor's item, walking onto it.
	static void ToItem(EnemyControl c)
	{
		Put(c, -5.9f, -0.6f);
		c.nowMoveDir = -1;
	}

	// Walk left until the closed Door1 stops the hero, facing it.
	void ToDoor1() => Do("hold left", "wait 1", "release");

	[Fact]
	public void LevelLoadShowsLoadingThenLevelN()
	{
		s = Play.New();
		PlayerPrefs.SetInt("MaxScore", 700);
		GameRole.inst.SetLevel(4);
		GameRole.inst.SetLife(2);
		// The level, lives and best are set before the tap. The loading overlay is still up 1.4 s
		// after the tap and gone at 2.1 s.
		Assert.StartsWith("scene Main None timeScale 1 loading", s.Run("tap"));
		Assert.Contains(" loading", s.Run("wait 1.4"));
		var t = s.Run("wait 0.7");
		Assert.StartsWith("scene Main Run timeScale 1", t);
		Assert.DoesNotContain("loading", t);
		Assert.Contains("| BEST 700 | Lv4 |", t);
		Assert.Contains("| x2 | tip 4", t);
		Assert.Contains("audio Bg", t);
		Assert.Equal("Level4(Clone)", LevelManager.inst.nowLevel.name);
		Assert.Equal(-8.25f, X(LevelManager.inst.leftWall));
		Assert.Equal(8.25f, X(LevelManager.inst.rightWall));
	}

	[Fact]
	public void JoystickMovesReleaseStopsSlideSwitches()
	{
		Go();
		Do("hold left", "wait 0.5");
		Assert.InRange(HX, 4.3f, 4.6f);
		s.Run("release");
		var x = HX;
		s.Run("wait 0.3");
		// Exact equality: after release the hero does not slide at all.
		Assert.Equal(x, HX);
		Do("hold left", "wait 0.2");
		x = HX;
		Do("hold right", "wait 0.3");
		// Reversing straight from left to right must gain more than 0.7 within 0.3 s.
		Assert.True(HX > x + 0.7f);
		s.Run("release");
		x = HX;
		s.Run("wait 0.3");
		Assert.Equal(x, HX);
	}

	[Fact]
	public void TrampolineBouncesStepsOffWearsAndBreaks()
	{
		Go();
		var line = One<Line>();
		// Dropped from (0,-3) onto the trampoline, the hero is in the air 0.6 s later and the line
		// keeps 3 lives.
		Put(P, 0, -3);
		s.Run("wait 0.6");
		Assert.Equal(PlayerState.Jump, P.PlayerState);
		Assert.Equal(3, line.life);
		Do("wait 0.3", "hold right", "wait 0.5", "release", "wait 0.3");
		Assert.Equal(PlayerState.Run, P.PlayerState);
		Assert.True(HX > 1);
		// Stepping off to the right, the hero lands on the floor at y -0.6, checked to two decimal
		// places.
		Assert.Equal(-0.6f, Y(P), 2);
		line.life = 1;
		// At life 1 the next bounce takes the line to 0, which is expected to kill the hero and
		// hide the line's sprite.
		Put(P, 0, -3);
		Assert.Contains("trampoline 0", s.Run("wait 0.6"));
		Assert.Equal(PlayerState.Death, P.PlayerState);
		Assert.False(line.GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void DoorButtonTogglesClosedDoorBlocksAndSwitchAnswers()
	{
		Go();
		var d = DoorOf("Door1");
		var m = P._moveJumpControl;
		ToDoor1();
		// The closed door stops the hero at x 3.6.
		Assert.Equal(3.6f, HX, 2);
		Assert.Contains("Door1 open", s.Run("click openDoorBtn"));
		Assert.Contains("Door1 closed", s.Run("click openDoorBtn"));
		// Two clicks leave the door closed, so this third click opens it and the walk left passes
		// x 3.
		s.Run("click openDoorBtn");
		Do("hold left", "wait 0.3", "release");
		Assert.True(HX < 3);
		Put(P, 3.6f, -3.6f);
		// At the door, the same call answers false and then true, so each call changes what the
		// next one sees. At x 6, away from the door, both forms answer false.
		Assert.False(m.SwitchDoor(false));
		Assert.True(m.SwitchDoor(false));
		Assert.True(m.SwitchDoor(true));
		Assert.True(d.isOpen);
		Assert.False(d.SwitchDoor(P.gameObject));
		Assert.True(d.SwitchDoor(P.gameObject));
		Put(P, 6, -3.6f);
		Assert.False(m.SwitchDoor(false));
		Assert.False(m.SwitchDoor(true));
	}

	[Fact]
	public void DoorsKnockBackExceptInvincibleCatAndCatsOpenAtRandom()
	{
		Go("Cat1");
		var c = Cat("Cat1");
		var d = DoorOf("Door1");
		ToDoor1();
		// SetHurry(3) brings out the invincible cat (IsWDCat), and both cats stand just left of
		// the door.
		LevelManager.inst.SetHurry(3);
		var wd = Object.FindObjectsOfType<EnemyControl>().First(e => e.IsWDCat);
		Put(c, 2.4f, -3.6f);
		Put(wd, 2.4f, -3.6f);
		s.Run("click openDoorBtn");
		// Only Cat1 is knocked back. After the invincible cat is removed, 0.5 s carries Cat1 left
		// to x 0.2–0.8.
		Assert.True(c._moveJumpControl.isDoorBounceOnFlag);
		Assert.False(wd._moveJumpControl.isDoorBounceOnFlag);
		LevelManager.inst.RemoveWDCat();
		s.Run("wait 0.5");
		Assert.InRange(X(c), 0.2f, 0.8f);
		// Closing knocks who is inside out the other way.
		Put(c, 2.8f, -3.6f);
		c.nowMoveDir = -1;
		Do("wait 0.02", "click openDoorBtn");
		Assert.False(d.isOpen);
		Assert.True(c._moveJumpControl.isDoorBounceOnFlag);
		s.Run("wait 0.5");
		Assert.InRange(X(c), 4.5f, 5f);
		Assert.Equal(PlayerState.Run, P.PlayerState);
		// A cat running into a closed door opens it or turns back, at random.
		Put(P, 6, -3.6f);
		// Each of the ten trials shuts the door and starts Cat1 at x 1.8 heading right. Every
		// trial must end with the door open or the cat turned back before x 2.5, and with the
		// session's seed both outcomes must occur.
		int open = 0, turn = 0;
		for (int i = 0; i < 10; i++)
		{
			Put(c, 1.8f, -3.6f);
			if (d.isOpen)
				d.SwitchDoor(null);
			c.nowMoveDir = 1;
			s.Run("wait 0.4");
			if (d.isOpen)
				open++;
			else if (c.nowMoveDir < 0 && X(c) < 2.5f)
				turn++;
		}
		Assert.Equal(10, open + turn);
		Assert.InRange(open, 1, 9);
	}

	[Fact]
	public void ShotChargesDoorFiresScoresCatsAndReturnsThem()
	{
		Go("Cat1", "Cat2");
		EnemyControl c1 = Cat("Cat1"), c2 = Cat("Cat2"), c3 = Cat("Cat3");
		var d = DoorOf("Door1");
		ToDoor1();
		P.PlayerState = PlayerState.Jump;
		// A shot is refused while the hero is in Jump; in Run the click charges the closed door.
		s.Run("click shootBtn");
		Assert.False(d.isShot);
		P.PlayerState = PlayerState.Run;
		Assert.Contains("Door1 closed charged", s.Run("click shootBtn"));
		Put(c1, 2, -3.6f);
		Put(c2, 1.4f, -3.6f);
		// Opening the charged door fires a DoorBullet and clears the charge. Cat1 at x 2 and Cat2
		// at x 1.4 are both marked as hit.
		var t = s.Run("click openDoorBtn");
		Assert.Contains("| shot (", t);
		Assert.Contains("DoorBullet", t);
		Assert.False(d.isShot);
		// Closed again at once: the button cools down for 1 s.
		Do("click openDoorBtn", "click shootBtn");
		Assert.False(d.isShot);
		// This charge, taken after the cool-down, is the one that the open click near the end of
		// the test fires.
		Do("wait 1", "click shootBtn");
		Assert.True(d.isShot);
		Assert.True(c1._moveJumpControl.isShotMe && c2._moveJumpControl.isShotMe);
		t = s.Run("wait 4.5");
		// Two hit cats at 200 each give 400. Cat1 returns at x -6, high up, 0.9 s after being
		// hidden, and Cat2 returns 0.5 s after that.
		Assert.Equal(400, GameRole.inst.GetScore());
		Assert.Contains("scoretip 400", t);
		Assert.False(c1.gameObject.activeSelf || c2.gameObject.activeSelf);
		s.Run("wait 0.9");
		Assert.True(c1.gameObject.activeSelf);
		Assert.False(c2.gameObject.activeSelf);
		Assert.Equal(-6, X(c1), 2);
		Assert.InRange(Y(c1), 2.3f, 3.5f);
		s.Run("wait 0.5");
		Assert.True(c2.gameObject.activeSelf);
		// With a type-2 cat the whole shot counts twice, once: 3 x 200 x 2.
		c3.gameObject.SetActive(true);
		c2.enemyType = 2;
		Put(c1, 2, -3.6f);
		Put(c2, 1.6f, -3.6f);
		Put(c3, 1.2f, -3.6f);
		s.Run("click openDoorBtn");
		Assert.Contains("scoretip 600x2", s.Run("wait 5.6"));
		Assert.Equal(400 + 1200, GameRole.inst.GetScore());
	}

	[Fact]
	public void BellFallsOnTouchScoresCatsAndReturnsThemAtItsSpot()
	{
		Go("Cat1", "Cat3");
		EnemyControl c1 = Cat("Cat1"), c3 = Cat("Cat3");
		var bell = One<LingDang>();
		// Two cats hang still in the shaft under the bell; the hero bounces up to it.
		foreach (var c in new[] { c1, c3 })
			c._moveJumpControl._r2d.bodyType = RigidbodyType2D.Kinematic;
		// The physics step gives gravity only to Dynamic bodies, so these Kinematic cats stay
		// where they are put.
		Put(c1, 0, -1.5f);
		Put(c3, 0, -0.5f);
		Put(P, 0, -3);
		s.Run("wait 1");
		// The bell is still at y 3 after 1 s. Within the next 1.2 s it falls and scores 300 and
		// 1000, 1300 in all.
		Assert.Equal(3, Y(bell));
		var t = s.Run("wait 1.2");
		Assert.Contains("scoretip 300", t);
		Assert.Contains("scoretip 1000", t);
		Assert.Equal(1300, GameRole.inst.GetScore());
		Assert.False(c1.gameObject.activeSelf || c3.gameObject.activeSelf);
		Assert.DoesNotContain("bell", s.Run("wait 0.8"));
		s.Run("wait 0.7");
		// The cats come back one at a time: Cat3 first, at the bell's x 0, then Cat1 0.6 s later.
		Assert.True(c3.gameObject.activeSelf);
		Assert.False(c1.gameObject.activeSelf);
		Assert.Equal(0, X(c3), 2);
		Assert.InRange(Y(c3), 2, 3.1f);
		s.Run("wait 0.6");
		Assert.True(c1.gameObject.activeSelf);
	}

	[Fact]
	public void TrapTileVanishesDropsAndReturnsWithNeighbourSprite()
	{
		Go();
		var x = One<XianJin>();
		var c = Cat("Cat3");
		Put(P, -5, -0.6f);
		// The tile reports shut under the hero and open once he walks off.
		Assert.Contains("trap shut", s.Run("wait 0.1"));
		Do("hold right", "wait 0.3");
		Assert.Contains("trap open", s.Run("release"));
		Assert.False(x._spriteRenderer.enabled);
		c.gameObject.SetActive(true);
		Put(c, -5, -0.6f);
		// A cat on the open tile falls below y -1.5. Half a second later the tile is back with the
		// Ground sprite and holds a cat at y -0.6.
		Assert.Contains("trap open", s.Run("wait 0.6"));
		Assert.True(Y(c) < -1.5f);
		Assert.Contains("trap shut", s.Run("wait 0.5"));
		Assert.True(x._spriteRenderer.enabled);
		Assert.Equal("Ground", x._spriteRenderer.sprite.name);
		Put(c, -5, -0.6f);
		s.Run("wait 0.3");
		Assert.Equal(-0.6f, Y(c), 2);
	}

	[Fact]
	public void ItemsScoreHideType2CatsAndFinishTheLevel()
	{
		Go("Cat3");
		var c = Cat("Cat3");
		ToItem(c);
		s.Run("wait 0.1");
		Assert.Equal(PlayerState.HideDaoJu, c._moveJumpControl.PlayerState);
		Put(P, -6.5f, -0.6f);
		// The item the cat hides at scores doubled, 100x2 = 200; the lower floor's item then adds
		// a plain 100.
		Assert.Contains("scoretip 100x2", s.Run("wait 0.1"));
		Assert.Equal(200, GameRole.inst.GetScore());
		Put(P, -2.2f, -3.6f);
		var t = s.Run("wait 0.1");
		Assert.Contains("items 1 |", t);
		Assert.Contains("scoretip 100 |", t);
		// The hide still holds about 4.1 s after it started and is over 0.4 s later.
		s.Run("wait 3.9");
		Assert.Equal(PlayerState.HideDaoJu, c._moveJumpControl.PlayerState);
		s.Run("wait 0.4");
		Assert.Equal(PlayerState.Run, c._moveJumpControl.PlayerState);
		Put(P, 2.2f, 2.4f);
		t = s.Run("wait 0.1");
		// The item at (2.2, 2.4) ends the level with best 400. Within 4.2 s the table has 400 and
		// level 2 runs with the hero at (6,-3.6).
		Assert.StartsWith("scene Main LevelFinish", t);
		Assert.Contains("log PlayOneShotSound LevelFinish", t);
		Assert.Contains("| BEST 400 |", t);
		Assert.Equal(400, PlayerPrefs.GetInt("MaxScore", 0));
		t = s.Run("wait 4.2");
		Assert.Contains("\"score\":400", File.ReadAllText(Path.Combine(Play.Dir, "bmob", "GameScore.json")));
		Assert.StartsWith("scene Main Run timeScale 1", t);
		Assert.DoesNotContain("loading", t);
		Assert.Contains("| Lv2 |", t);
		Assert.Contains("hero (6.0,-3.6) Run", t);
		Assert.True(P.gameObject.activeSelf);
		Assert.Contains("items 3 |", t);
	}

	[Fact]
	public void CatsRunTurnAtWallsBounceTowardHeroAndKill()
	{
		Go("Cat1", "Cat2");
		EnemyControl c1 = Cat("Cat1"), c2 = Cat("Cat2");
		Put(c2, 7, -0.6f);
		c2.nowMoveDir = 1;
		Put(P, -5, 2.4f);
		Put(c1, 0, -2);
		s.Run("wait 0.8");
		// Cat2, started at x 7 heading right, has turned at the wall, while Cat1, dropped at
		// (0,-2), is bouncing.
		Assert.Equal(-1, c2.nowMoveDir);
		Assert.InRange(X(c2), 6.5f, 7.2f);
		Assert.Equal(PlayerState.Jump, c1._moveJumpControl.PlayerState);
		c2.gameObject.SetActive(false);
		s.Run("wait 3");
		// Off the trampoline onto a floor, on the hero's side.
		Assert.Equal(PlayerState.Run, c1._moveJumpControl.PlayerState);
		Assert.True(X(c1) < -1);
		// Rounded to one place, the cat's y must equal one of the three floor heights.
		Assert.Contains(System.Math.Round(Y(c1), 1), new[] { -3.6, -0.6, 2.4 });
		Put(P, X(c1) - 1.5f, Y(c1));
		s.Run("wait 0.6");
		Assert.Equal(PlayerState.Death, P.PlayerState);
	}

	[Fact]
	public void HurryStagesSpeedUpCatsThenSendInvincibleCat()
	{
		Go();
		var m = Cat("Cat1")._moveJumpControl;
		// Run times just under 30, 60 and 90 s step through three hurry stages: cats at 0.95 of
		// the hero's speed with pitch 1.1, then equal speed with pitch 1.2, then the invincible
		// cat at 1.3 times the hero's speed.
		MainUI.inst.gameRunTime = 29.9f;
		var t = s.Run("wait 0.2");
		Assert.Contains("| hurry (", t);
		Assert.Contains(" | Hurry", t);
		t = s.Run("wait 3.6");
		Assert.DoesNotContain("Hurry", t);
		Assert.Contains("audio Bg pitch 1.1", t);
		Assert.Equal(P.speed * 0.95f, m._speed, 3);
		MainUI.inst.gameRunTime = 59.9f;
		Assert.Contains("audio Bg pitch 1.2", s.Run("wait 3.8"));
		Assert.Equal(P.speed, m._speed, 3);
		MainUI.inst.gameRunTime = 89.9f;
		Assert.Contains("cat WDCat(Clone) t3", s.Run("wait 3.8"));
		var wd = Object.FindObjectsOfType<EnemyControl>().Single(e => e.IsWDCat);
		Assert.Equal(P.speed * 1.3f, wd._moveJumpControl._speed, 3);
		Put(wd, HX - 1, -3.6f);
		s.Run("wait 0.2");
		Assert.Equal(PlayerState.Death, P.PlayerState);
		// Having killed the hero, the invincible cat is expected to be gone.
		Assert.True(wd == null);
	}

	[Fact]
	public void DeathContinuesWhileLivesRemainElseGameOver()
	{
		Go("Cat1", "Cat2", "Cat3");
		var line = One<Line>();
		line.life = 2;
		Put(Cat("Cat2"), 3, 2.4f);
		var c3 = Cat("Cat3");
		ToItem(c3);
		s.Run("wait 0.1");
		Kill();
		var t = s.Run("wait 1.5");
		// After 1.5 s the hero runs again from (6,-3.6) with one life spent. The line is back to
		// 4, run time restarts near 0, and every cat is within 0.3 of its createPoint.
		Assert.Contains("hero (6.0,-3.6) Run", t);
		Assert.Contains("| x0 |", t);
		Assert.Equal(4, line.life);
		Assert.True(MainUI.inst.gameRunTime < 0.2f);
		foreach (var c in LevelManager.inst.nowLevel.GetComponentsInChildren<EnemyControl>(true))
			Assert.True((c.transform.position - c.createPoint).magnitude < 0.3f, c.name);
		// A hide from before the death does not end the new one.
		ToItem(c3);
		s.Run("wait 3");
		Assert.Equal(PlayerState.HideDaoJu, c3._moveJumpControl.PlayerState);
		Kill();
		t = s.Run("wait 1.6");
		// With no lives at level 1, the death stops time and shows GameoverDialog directly.
		Assert.StartsWith("scene Main GameOver timeScale 0", t);
		Assert.Contains("dialog GameoverDialog", t);
	}

	[Fact]
	public void ScoreRollsUpTimeShownExtraLifeWithTip()
	{
		Go();
		// The shown score rolls up: it is between 1 and 999 at 0.2 s and the full 1000 after 0.5 s
		// more, while TIME advances by that same 0.5.
		MainUI.inst.AddScore(1000);
		var t = s.Run("wait 0.2");
		Assert.InRange(Score(t), 1, 999);
		var t2 = s.Run("wait 0.5");
		Assert.Equal(1000, Score(t2));
		// The invariant culture parses the decimal point the same under any system locale.
		float Secs(string x) => float.Parse(Regex.Match(x, @"TIME (\d+\.\d)s").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
		Assert.Equal(Secs(t) + 0.5f, Secs(t2), 1);
		// 4500 more makes 5500, which passes 5000 and is expected to add a life with its tip and
		// sound.
		MainUI.inst.AddScore(4500);
		t = s.Run("wait 0.1");
		Assert.Contains("| x2 |", t);
		Assert.Contains("dialog AddLifeTip", t);
		Assert.Contains("log PlayOneShotSound JLLife", t);
	}

	[Fact]
	public void PauseOnlyWhileRunningFreezesTogglesResumesAndLeaves()
	{
		Go();
		Kill();
		// Pause does nothing while the hero is dead. After the respawn it stops time and freezes
		// the run time and the cats.
		Assert.DoesNotContain("PauseDialog", s.Run("click pauseBtn"));
		s.Run("wait 1.6");
		var t = s.Run("click pauseBtn");
		Assert.StartsWith("scene Main Pause timeScale 0", t);
		Assert.Contains("dialog PauseDialog musicBtn=on soundBtn=on", t);
		var c = Cat("Cat1");
		var (time, pos) = (MainUI.inst.gameRunTime, c.transform.position);
		s.Run("wait 1");
		Assert.Equal(time, MainUI.inst.gameRunTime);
		Assert.Equal(pos, c.transform.position);
		// Music off mutes Bg and sound off sets FairyGUI's root volume to 0. Both settings are
		// still off when pausing again after resuming.
		Assert.Contains("audio Bg muted", s.Run("click musicBtn"));
		Assert.Contains("musicBtn=off soundBtn=off", s.Run("click soundBtn"));
		Assert.False(Sounds.inst.IsMusic || Sounds.inst.IsSound);
		Assert.Equal(0, FairyGUI.GRoot.inst.soundVolume);
		t = s.Run("click startGameBtn");
		Assert.StartsWith("scene Main Run timeScale 1", t);
		Assert.DoesNotContain("dialog", t);
		s.Run("wait 0.2");
		Assert.True(MainUI.inst.gameRunTime > time);
		Assert.Contains("musicBtn=off soundBtn=off", s.Run("click pauseBtn"));
		Assert.StartsWith("scene Menu timeScale 1", s.Run("click goMenuBtn"));
	}

	[Fact]
	public void GameOverDialogTogglesReplaysFromLevel1AndLeaves()
	{
		Go();
		GameRole.inst.SetLevel(2);
		GameRole.inst.SetLife(0);
		// Past level 1, a death with no lives first shows GameOverAdDialog, and its closeBtn
		// brings GameoverDialog.
		MainUI.inst.AddScore(1234);
		Assert.Contains("SCORE 1234", s.Run("wait 0.6"));
		Kill();
		Assert.Contains("dialog GameOverAdDialog", s.Run("wait 1.6"));
		var t = s.Run("click closeBtn");
		Assert.StartsWith("scene Main GameOver timeScale 0", t);
		Assert.Contains("dialog GameoverDialog musicBtn=on soundBtn=on", t);
		Assert.DoesNotContain("GameOverAdDialog", t);
		t = s.Run("click musicBtn");
		Assert.Contains("musicBtn=off", t);
		Assert.DoesNotContain("audio Bg", t);
		Assert.Contains("soundBtn=off", s.Run("click soundBtn"));
		Assert.False(Sounds.inst.IsMusic || Sounds.inst.IsSound);
		s.Run("click replayBtn");
		t = s.Run("wait 2.2");
		// Replay restarts level 1 with score 0, one life and best 0, so the 1234 was not kept as
		// best.
		Assert.StartsWith("scene Main Run timeScale 1", t);
		Assert.DoesNotContain("loading", t);
		Assert.Contains("SCORE 0 | BEST 0 | Lv1 |", t);
		Assert.Contains("| x1 |", t);
		Assert.DoesNotContain("dialog", t);
		Assert.Equal(0, GameRole.inst.GetScore());
		// At level 1 death goes straight to the dialog; its menu button leaves, and a new game starts at 0.
		GameRole.inst.SetLife(0);
		MainUI.inst.AddScore(300);
		Kill();
		Assert.Contains("dialog GameoverDialog", s.Run("wait 1.6"));
		Assert.StartsWith("scene Menu timeScale 1", s.Run("click goMenuBtn"));
		Assert.Equal(0, GameRole.inst.GetScore());
	}

	[Fact]
	public void ReviveOfferPastLevel1RevivesAtSameLevelWithOneLife()
	{
		Go();
		GameRole.inst.SetLevel(3);
		GameRole.inst.SetLife(0);
		Kill();
		// Only the ad dialog is offered. showAdBtn brings level 3 back with one life within 2.2 s.
		var t = s.Run("wait 1.6");
		Assert.StartsWith("scene Main GameOver timeScale 0", t);
		Assert.Contains("dialog GameOverAdDialog", t);
		Assert.DoesNotContain("GameoverDialog", t);
		s.Run("click showAdBtn");
		t = s.Run("wait 2.2");
		Assert.StartsWith("scene Main Run timeScale 1", t);
		Assert.DoesNotContain("loading", t);
		Assert.Contains("| Lv3 |", t);
		Assert.Contains("| x1 | tip 3", t);
		Assert.Contains("hero (6.0,-3.6) Run", t);
		Assert.DoesNotContain("dialog", t);
		Assert.Equal(3, GameRole.inst.GetLevel());
	}
}
