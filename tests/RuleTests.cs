/*
 * Checks the rules behind the game's jobs: level numbers wrapping onto prefabs, keeping the best
 * score, extra-life steps, RateUtils' weighted draws, and the ranking's order and limit.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Assets.Scripts.Game;
using engine.utils;
using Xunit;

// The rules the jobs rest on.
public class RuleTests
{
	[Fact]
	public void LevelsWrapOver15Prefabs()
	{
		var s = Play.InLevel();
		// The cases fit prefab = (lv - 1) % 15 + 1: 16 gives 1 and 30 gives 15, while the level
		// number itself is kept.
		foreach (var (lv, prefab) in new[] { (15, 15), (16, 1), (30, 15), (31, 1) })
		{
			LevelManager.inst.LoadLevel(lv);
			var t = s.Run("wait 2.2");
			Assert.StartsWith("scene Main Run", t);
			Assert.Contains("| Lv" + lv + " |", t);
			Assert.Equal("Level" + prefab + "(Clone)", LevelManager.inst.nowLevel.name);
			Assert.Equal(lv, GameRole.inst.GetLevel());
		}
	}

	[Fact]
	public void BestKeepsHigherInsertThenUpdate()
	{
		var s = Play.New();
		var r = GameRole.inst;
		JsonArray Table() => JsonNode.Parse(File.ReadAllText(MenuTests.TablePath)).AsArray();
		r.SetMaxScore(500);
		s.Run("wait 1");
		var id = r.GetObjectId();
		Assert.Equal(id, (string)Table().Single()["objectId"]);
		// A lower 300 leaves best and row at 500; 800 updates that same row.
		r.SetMaxScore(300);
		s.Run("wait 1");
		Assert.Equal(500, r.GetMaxScore());
		Assert.Equal(500, (int)Table().Single()["score"]);
		r.SetMaxScore(800);
		s.Run("wait 1");
		Assert.Equal(800, r.GetMaxScore());
		var row = Table().Single();
		Assert.Equal(id + "|Player|800", row["objectId"] + "|" + row["username"] + "|" + row["score"]);
	}

	[Fact]
	public void ExtraLifeAtEachMultipleOf5000()
	{
		var r = new GameRole();
		// 9999 adds no life because the 5000 step is used; 10200 reaches 10000. ClearScore makes
		// 5000 count again.
		Assert.False(r.CheckJLLife(4999));
		Assert.True(r.CheckJLLife(5000));
		Assert.False(r.CheckJLLife(9999));
		Assert.Equal(2, r.GetLife());
		Assert.True(r.CheckJLLife(10200));
		Assert.Equal(3, r.GetLife());
		r.ClearScore();
		Assert.True(r.CheckJLLife(5000));
		Assert.Equal(4, r.GetLife());
	}

	[Fact]
	public void RateUtilsEdgesAndWeights()
	{
		Random.InitState(1);
		for (int i = 0; i < 500; i++)
		{
			Assert.False(RateUtils.IsHitProbability(0, 100));
			Assert.True(RateUtils.IsHitProbability(100, 100));
			Assert.Equal(2, RateUtils.RateRandom(new[] { 0, 5, 0 }, new[] { 1, 2, 3 }));
		}
		// Weights 1 and 3 pick 1 a quarter of the time, about 1000 of 4000 draws.
		int ones = Enumerable.Range(0, 4000).Count(_ => RateUtils.RateRandom(new[] { 1, 3 }, new[] { 1, 2 }) == 1);
		Assert.InRange(ones, 850, 1150);
	}

	[Fact]
	public void RankOrderTiesAndCount()
	{
		var s = Play.New();
		MenuTests.Table(("Cid", 500), ("Zed", 0), ("Bob", 700), ("Abe", 500));
		s.Run("click rankBtn");
		// Tied Abe ranks above Cid despite Cid's earlier row, and 0 is not listed.
		Assert.Equal(new[] { "rank 1 Bob 700 top1", "rank 2 Abe 500 top2", "rank 3 Cid 500 top3" }, MenuTests.Rows(s.Run("wait 1")));
		s.Run("click closeBtn");
		MenuTests.Table(Enumerable.Range(1, 120).Select(i => ("p" + i, i)).ToArray());
		s.Run("click rankBtn");
		var rows = MenuTests.Rows(s.Run("wait 1"));
		Assert.Equal(100, rows.Length);
		Assert.Equal("rank 1 p120 120 top1", rows[0]);
		Assert.Equal("rank 100 p21 21", rows[99]);
	}
}
