/*
 * Singleton that loads levels and drives play state within a level. LoadLevel runs a coroutine
 * that destroys the current Level and resets the camera, counters and UI. After a delay it
 * instantiates the prefab for the level, which is cached per number, then resets the player and
 * finds the walls. NextLevel waits for the finish sound and then loads the next level number.
 * SetHurry raises the music pitch and enemy speed, and on its third step it spawns a WuDiCat.
 * Enemies passed to CreateNewEnemyAtCreatePoint are queued and released by a coroutine; loading a
 * level and ContinueGame both clear that queue.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.UI;
using UnityEngine;
using System.Collections;
using engine.utils;
using engine.Ad;

namespace Assets.Scripts.Game
{
	public class LevelManager : MonoBehaviour
	{
		public static LevelManager inst;
		
		public LayerMask leftRightWallLayerMask;

		[HideInInspector]
		public Wall leftWall;
		
		[HideInInspector]
		public Wall rightWall;

		[HideInInspector]
		public Transform _transform;
		
		public Level nowLevel;

		EnemyControl wdCat;
		
		Dictionary<int, GameObject> levelPrefabsMap = new Dictionary<int, GameObject>();

		Queue<EnemyControl> newEnemyAtCreatePointQ = new Queue<EnemyControl>();
		
		void Awake()
		{
			inst = this;
			_transform = transform;
		}

		void Start()
		{
			LoadLevel(GameRole.inst.GetLevel());
		}

		Level GetGameObjectLevel(int level)
		{
			// Wraps any level number of 1 or more onto prefabs 1 to 15. For example, level 17
			// gives (17-1)%15 = 1, which becomes Level2, and level 15 stays Level15.
			const int maxLevel = 15;
			var levelArr = new int[maxLevel];
			for (var i = 1; i <= maxLevel; i++)
			{
				levelArr[i - 1] = i;
			}
            level = levelArr[(level - 1) % levelArr.Length];
			
			GameObject prefabGo;
			// Only the loaded prefab is cached. Every call still instantiates a new copy.
			if (!levelPrefabsMap.TryGetValue(level, out prefabGo))
			{
				prefabGo = Resources.Load<GameObject>("Prefabs/Levels/Level" + level);
				levelPrefabsMap[level] = prefabGo;
			}

			var go = Instantiate(prefabGo);
			var lev = go.GetComponent<Level>();
			return lev;
		}

		public void SetHurry(int hurryCnt)
		{
			// Hurry steps: 1 sets pitch 1.1 and enemy speed to 95% of the player's, and 2 sets
			// pitch 1.2 and equal speed. 3 leaves both as they are and spawns a WuDiCat at 130% of
			// the player's speed. Other values do nothing.
			if(hurryCnt == 1)
			{
                Sounds.inst.BgPitch = 1.1f;
                float speed = Player.inst.speed * 0.95f;
                nowLevel.SetAllEnemysMoveSpeed(speed);
			}
			else if(hurryCnt == 2)
			{
                Sounds.inst.BgPitch = 1.2f;
                float speed = Player.inst.speed * 1f;
                nowLevel.SetAllEnemysMoveSpeed(speed);
			}
			else if(hurryCnt == 3)
			{
				CreateWuDiCat();
			}
		}

		void CreateWuDiCat()
		{
			var prefab = SpriteManager.inst.wdCatPrefab;
			var createPoint = (Vector2)nowLevel.enemyCreatePointTransform.position;
			var go = Instantiate(prefab, createPoint, Quaternion.identity);
			wdCat = go.GetComponent<EnemyControl>();
			wdCat._moveJumpControl.PlayerState = PlayerState.None;
            float speed = Player.inst.speed * 1.3f;
            wdCat._moveJumpControl._speed = speed;
		}

		public void ClearHurry()
		{
            Sounds.inst.BgPitch = 1f;
			Hurry.inst.ClearHurry();
		}
		
		public void LoadLevel(int level)
		{
			StartCoroutine(DoLoadLevel(level));
		}
		
		IEnumerator DoLoadLevel(int level)
		{
			if(nowLevel != null)
			{
				Destroy(nowLevel._gameObject);
			}
			// Clears enemies still waiting from the previous level so they are not released into
			// the new one.
			newEnemyAtCreatePointQ.Clear();
			RestCamera();
			GameRole.inst.SetLevel(level);
			MainUI.inst.SetLevelTitle(level);
            GameRole.inst.flashCount = 0;
            Loading.inst.ShowLoading();
            AdManager.ShowNativeExpressAdView(AdAlign.Top, "isShowBanner");
            MainUI.inst.gameRunTime = 0f;
            MainUI.inst.UpdateBastScore();
            MainUI.inst.RestShootBullet();
            RemoveWDCat();
            
            // The loading screen stays up for a random 1.5 to 2 seconds before the level is built.
            yield return new WaitForSeconds(1.5f + Random.Range(0f,0.5f));
            
            nowLevel = GetGameObjectLevel(level);
            Player.inst.RestCreatePoint();
            yield return null;
            
            AdManager.HideNativeBanner();
            
            Loading.inst.HideLoading();

            ClearHurry();
			// Wall references are refreshed for each level. A ray that misses keeps the previous
			// reference.
			GetLeftRightWall();
			Sounds.inst.PlayBgMusic("UI", "Bg");
			MainUI.inst.gameState = GameState.Run;
			MainUI.inst.ShowLevelTip(level);
		}

		public void RemoveWDCat()
		{
			if(wdCat != null)
			{
				Destroy(wdCat._gameObject);
				wdCat = null;
			}
		}
		
		public bool CheckNowLevelExistDaoJu()
		{
			return nowLevel.daoJuCnt > 0;
		}
		
		/// <summary>
		/// Decrements the stored count and returns the new value, for example 3 becomes 2.
		/// </summary>
		public int SubNowLevelDaoJuCnt()
		{
			var cnt = nowLevel.daoJuCnt;
			cnt--;
			nowLevel.daoJuCnt = cnt;
			return cnt;
		}

		public void NextLevel()
		{
			if(LG.Debug)
			{
				Debug.Log("NextLevel..."+GameRole.inst.GetLevel());
			}
			StartCoroutine(LoadNextLevel());
		}
		
		IEnumerator LoadNextLevel()
		{
			// Setting LevelFinish first makes any running DoCreateNewEnemy loop stop releasing
			// enemies.
			MainUI.inst.gameState = GameState.LevelFinish;
			GameRole.inst.SetMaxScore(GameRole.inst.GetScore());
			MainUI.inst.UpdateBastScore();
            MainUI.inst.CancelDirBtn();
            nowLevel.HideAllEnemys();
			Player.inst.Hide();
			Sounds.inst.StopBgMusic();
			AudioManager.inst.ClearFlag();
			var clip = Sounds.inst.GetFGUISound("UI", "LevelFinish");
			var time = clip.length;
			FairyGUI.GRoot.inst.PlayOneShotSound(clip);
			// Counts down the clip length in frame time, so the next level starts only after the
			// finish sound has played.
			while (time >= 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			var nowLv = GameRole.inst.GetLevel();
			nowLv++;
			// The incremented number is stored by DoLoadLevel and wrapped by GetGameObjectLevel,
			// so level 16 reuses the Level1 prefab.
			LoadLevel(nowLv);
			if(LG.Debug)
			{
				Debug.Log("LoadNextLevel:"+nowLv);
			}
		}
		
		public void RestCamera()
		{
			var campos = Camera.main.transform.position;
			campos.x = 0f;
			campos.y = 0f;
			Camera.main.transform.position = campos;
		}

		public Vector3 GetEnemyCreatePoint()
		{
			return nowLevel.enemyCreatePointTransform.position;
		}

		/// <summary>
		/// Restarts the current level in place instead of reloading it: lines, enemies and player
		/// are reset and SubLife deducts one life.
		/// </summary>
		public void ContinueGame()
		{
			GameRole.inst.flashCount = 0;
			newEnemyAtCreatePointQ.Clear();
			RemoveWDCat();
			ClearHurry();
			AudioManager.inst.ClearFlag();
			nowLevel.RestAllLines();
			nowLevel.ShowAllEnemys();
			Player.inst.RestCreatePoint();
			MainUI.inst.gameState = GameState.Run;
			Player.inst.PlayerState = PlayerState.Run;
			MainUI.inst.gameRunTime = 0;
			MainUI.inst.CancelDirBtn();
			SubLife();
		}
		
		public void SubLife()
		{
			var lifeCnt = GameRole.inst.SubLife();
			MainUI.inst.UpdateLife(lifeCnt);
		}

		public void CreateNewEnemyAtCreatePoint(List<EnemyControl> list)
		{
			CreateNewEnemyAtCreatePoint(list, nowLevel.enemyCreatePointTransform.position);
		}

		public void CreateNewEnemyAtCreatePoint(List<EnemyControl> list,Vector3 createPoint)
		{
			for(var i=0;i<list.Count;i++)
			{
				newEnemyAtCreatePointQ.Enqueue(list[i]);
			}
			
			StartCoroutine(DoCreateNewEnemy(createPoint, list.Count));
		}

		/// <summary>
		/// After a 1 second wait, it dequeues one enemy every 0.5 seconds. It stops when the queue
		/// is empty, after total dequeues, or once the level finishes, the game is over or the
		/// player dies. In that last case the remaining entries stay queued until the next clear.
		/// Enemies that are already active are counted but not moved. For example, with total 3 the
		/// releases happen at about 1, 1.5 and 2 seconds.
		/// </summary>
		IEnumerator DoCreateNewEnemy(Vector3 createPoint,int total)
		{
			yield return new WaitForSeconds(1f);
			var cnt = 0;
			while(newEnemyAtCreatePointQ.Count > 0)
			{
				if(MainUI.inst.gameState == GameState.LevelFinish || Player.inst.PlayerState == PlayerState.Death || MainUI.inst.gameState == GameState.GameOver)
				{
					break;
				}
				if(Player.inst.PlayerState != PlayerState.Death)
				{
					var e = newEnemyAtCreatePointQ.Dequeue();
					if(!e._gameObject.activeSelf)
					{
						e._gameObject.SetActive(true);
						e.RestShotMeCreatePoint(createPoint);
					}
					cnt++;
					if(cnt == total)
					{
						break;
					}
				}
				yield return new WaitForSeconds(0.5f);
			}
			yield return null;
		}
		
		void GetLeftRightWall()
		{
			// Casts from this manager's position up to 1000 units in each direction, hitting only
			// the wall layer mask.
			var rightHit = Physics2D.Raycast(_transform.position, Vector2.right, 1000f, leftRightWallLayerMask);
			if (rightHit)
			{
				rightWall = rightHit.transform.GetComponent<Wall>();
			}
			var leftHit = Physics2D.Raycast(_transform.position, Vector2.left, 1000f, leftRightWallLayerMask);
			if (leftHit)
			{
				leftWall = leftHit.transform.GetComponent<Wall>();
			}
		}
	}
}
