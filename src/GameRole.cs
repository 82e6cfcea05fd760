/*
 * Holds the session's level, lives and score, and awards extra lives at every 5000 points. The
 * best score and the owner's name are kept in PlayerPrefs, and so is the id of the owner's row in
 * the "GameScore" cloud table. A new best score inserts that row the first time and updates it
 * after that. A name change updates the row only once it exists. Requests run as coroutines on
 * GameEngine.inst and are dropped when there is none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using engine;
using engine.utils.bmob.utils;
using Assets.Scripts.Game.Rank;

namespace Assets.Scripts.Game
{
	// The session's level, life and score; best score, owner name and cloud row id in PlayerPrefs.
	public class GameRole
	{
		public static GameRole inst = new GameRole();

		public int flashCount;
		int level = 1;
		int life = 1;
		int score;
		/// <summary>
		/// The next score that earns a life; ClearScore sets it back to 5000.
		/// </summary>
		int nextLifeScore = 5000;
		RankDialog rankDialog;

		public void SetLevel(int level)
		{
			this.level = level;
		}

		public int GetLevel()
		{
			return level;
		}

		public void SetLife(int life)
		{
			this.life = life;
		}

		public int GetLife()
		{
			return life;
		}

		public int SubLife()
		{
			return --life;
		}

		public int AddScore(int n)
		{
			return score += n;
		}

		public int GetScore()
		{
			return score;
		}

		public void ClearScore()
		{
			score = 0;
			nextLifeScore = 5000;
		}

		// One life for each multiple of 5000 that the total has passed since the last check.
		public bool CheckJLLife(int total)
		{
			// With nextLifeScore at 5000 and total 12000, the loop runs twice: life rises by 2 and
			// the next threshold becomes 15000.
			bool add = false;
			while (total >= nextLifeScore)
			{
				nextLifeScore += 5000;
				life++;
				add = true;
			}
			return add;
		}

		public int GetMaxScore()
		{
			return PlayerPrefs.GetInt("MaxScore", 0);
		}

		public void SetMaxScore(int score)
		{
			// Scores equal to or below the stored best change nothing and send nothing.
			if (score <= GetMaxScore())
			{
				return;
			}
			PlayerPrefs.SetInt("MaxScore", score);
			string json = Row(GetOwnerUserName(), score);
			if (GetObjectId() == "")
			{
				Send(BmobUtils.Insert("GameScore", json, (txt, err) =>
				{
					Dictionary<string, object> map = string.IsNullOrEmpty(err) ? Json.Deserialize(txt) as Dictionary<string, object> : null;
					object id;
					if (map != null && map.TryGetValue("objectId", out id))
					{
						// The returned objectId is stored as a string, so later bests and name
						// changes update this row.
						PlayerPrefs.SetString("ObjectId", id + string.Empty);
					}
				}));
			}
			else
			{
				Send(BmobUtils.Update("GameScore", GetObjectId(), json, (txt, err) => { }));
			}
		}

		static string Row(string name, int score)
		{
			Dictionary<string, object> row = new Dictionary<string, object>();
			row["username"] = name;
			// A score of 0 is left out of the row, so a name-only update keeps the stored score.
			if (score > 0)
			{
				row["score"] = score;
			}
			return System.Text.Json.JsonSerializer.Serialize(row);
		}

		static void Send(IEnumerator request)
		{
			if (GameEngine.inst != null)
			{
				GameEngine.inst.StartCoroutine(request);
			}
		}

		public string GetOwnerUserName()
		{
			return PlayerPrefs.GetString("UserName", "Player");
		}

		public void SetOwnerUserName(string name)
		{
			PlayerPrefs.SetString("UserName", name);
			if (GetObjectId() != "")
			{
				Send(BmobUtils.Update("GameScore", GetObjectId(), Row(name, 0), (txt, err) => { }));
			}
		}

		public string GetObjectId()
		{
			return PlayerPrefs.GetString("ObjectId", string.Empty);
		}

		public void ShowRank()
		{
			// The dialog is created on first use and then reused.
			if (rankDialog == null)
			{
				rankDialog = new RankDialog();
			}
			rankDialog.Show();
		}
	}
}
