/*
 * Plays the menu through a fresh Session per test and checks the state text, PlayerPrefs and a
 * JSON file that holds the GameScore table under the run's folder. Table writes that file and Rows
 * picks ranking lines out of a state text; RuleTests uses both too.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The menu's jobs, played through the start's Session.
public class MenuTests
{
	/// <summary>
	/// Play.Dir changes with every Play.New, so read this path only after New has made the test's
	/// folder.
	/// </summary>
	internal static string TablePath => Path.Combine(Play.Dir, "bmob", "GameScore.json");

	// The GameScore table with rows o0, o1, ... in the given order.
	internal static void Table(params (string name, int score)[] rows)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(TablePath));
		// objectId is o plus the row's position, so the third row given is o2.
		var a = rows.Select((r, i) => (JsonNode)new JsonObject { ["objectId"] = "o" + i, ["username"] = r.name, ["score"] = r.score });
		File.WriteAllText(TablePath, new JsonArray(a.ToArray()).ToJsonString());
	}

	/// <summary>
	/// Keeps the ranking lines in their order; there are none while the dialog is still loading.
	/// </summary>
	internal static string[] Rows(string state) => state.Split('\n').Where(l => l.StartsWith("rank ")).ToArray();

	[Fact]
	public void BestScoreShown()
	{
		var s = Play.New();
		Assert.Contains("hud BEST 0", s.Run("show"));
		PlayerPrefs.SetInt("MaxScore", 4321);
		// Reloading Menu makes it read the new MaxScore.
		SceneManager.LoadScene("Menu");
		Assert.Contains("hud BEST 4321", s.Run("wait 0.1"));
	}

	[Fact]
	public void TapOffButtonsStartsGame()
	{
		var s = Play.New();
		foreach (var b in new[] { "shareBtn", "moreGameBtn", "dingBtn", "rankBtn" })
			s.Run("click " + b);
		Assert.StartsWith("scene Menu", s.Run("wait 0.5"));
		Assert.StartsWith("scene Main", s.Run("tap"));
	}

	[Fact]
	public void RankDialogListsTableAndHides()
	{
		var s = Play.New();
		Table(("Dan", 100), ("Ann", 900), ("Cy", 300), ("Bo", 500));
		PlayerPrefs.SetString("ObjectId", "o2");
		// The dialog first shows loading with no rows. After 1 s the rows are sorted by score with
		// top tags on three of them, and the owner is row o2, Cy with 300.
		var t = s.Run("click rankBtn");
		Assert.Contains("dialog RankDialog loading", t);
		Assert.Empty(Rows(t));
		t = s.Run("wait 1");
		Assert.Contains("dialog RankDialog loaded ownerUserName=Cy ownerBestScoreTxt=300", t);
		Assert.Equal(new[] { "rank 1 Ann 900 top1", "rank 2 Bo 500 top2", "rank 3 Cy 300 top3", "rank 4 Dan 100" }, Rows(t));
		Assert.DoesNotContain("RankDialog", s.Run("click closeBtn"));
		Assert.Contains("dialog RankDialog", s.Run("click rankBtn"));
		s.Run("wait 1");
		Assert.DoesNotContain("RankDialog", s.Run("click modalBg"));
	}

	[Fact]
	public void RenameStoresNameEmptyKeepsCloseCancels()
	{
		var s = Play.New();
		Table(("Player", 900));
		PlayerPrefs.SetString("ObjectId", "o0");
		s.Run("click rankBtn");
		s.Run("wait 1");
		Assert.Contains("dialog SetUserNameDialog inputTxt=Player", s.Run("click updateNameBtn"));
		s.Run("type inputTxt Bob");
		var t = s.Run("click okBtn");
		Assert.DoesNotContain("SetUserNameDialog", t);
		Assert.Contains("ownerUserName=Bob", t);
		Assert.Contains("rank 1 Bob 900 top1", t);
		s.Run("wait 1");
		Assert.Equal("Bob", PlayerPrefs.GetString("UserName"));
		var row = JsonNode.Parse(File.ReadAllText(TablePath))[0];
		Assert.Equal("Bob|900", row["username"] + "|" + row["score"]);
		s.Run("click updateNameBtn");
		// An empty name with okBtn keeps Bob; Zed followed by closeBtn is discarded.
		s.Run("type inputTxt");
		Assert.Contains("ownerUserName=Bob", s.Run("click okBtn"));
		Assert.Contains("inputTxt=Bob", s.Run("click updateNameBtn"));
		s.Run("type inputTxt Zed");
		t = s.Run("click closeBtn");
		Assert.DoesNotContain("SetUserNameDialog", t);
		Assert.Contains("ownerUserName=Bob", t);
		Assert.Equal("Bob", PlayerPrefs.GetString("UserName"));
		Assert.Contains("inputTxt=Bob", s.Run("click updateNameBtn"));
	}

	[Fact]
	public void ShareLineHasBest()
	{
		var s = Play.New();
		PlayerPrefs.SetInt("MaxScore", 777);
		Assert.Contains("log AppConfig.ShareApp: OMG!scored 777 points", s.Run("click shareBtn"));
	}

	[Fact]
	public void MoreGamesAndRatingReachStore()
	{
		var s = Play.New();
		s.Run("show");
		Assert.Contains("log AppConfig.ShowAllApp", s.Run("click moreGameBtn"));
		Assert.Contains("log AppConfig.Ding", s.Run("click dingBtn"));
	}

	[Fact]
	public void BackKeyTwiceWithin2sQuits()
	{
		var s = Play.New();
		s.Run("key escape");
		// After 2.1 s the first press has lapsed, so the next press only starts a new window and
		// the one after it quits.
		s.Run("wait 2.1");
		Assert.DoesNotContain("Application.Quit", s.Run("key escape"));
		Assert.Contains("log Application.Quit", s.Run("key escape"));
	}

	[Fact]
	public void GameCenterOnIPhoneOnly()
	{
		var was = Application.platform;
		Application.platform = RuntimePlatform.IPhonePlayer;
		try
		{
			Assert.Contains("log GameCenterManager.Start", Play.New().Run("show"));
		}
		finally
		{
			// Restored even if the assert fails, because later tests share the same static world.
			Application.platform = was;
		}
		Assert.DoesNotContain("GameCenter", Play.New().Run("show"));
	}
}
