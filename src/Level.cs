/*
 * Caches the child groups of one level instance when it wakes and applies bulk actions to them.
 * Awake moves the level to the origin, counts the DaoJu components under "DaoJuList" and stores
 * the Line and EnemyControl arrays found under "LineList" and "EnemyList". The hide, show, speed
 * and reset methods loop over those stored arrays only.
 */
using UnityEngine;

namespace Assets.Scripts.Game
{
	public class Level : MonoBehaviour
	{
		public int daoJuCnt;
		
		[HideInInspector]
		public bool isUseFH;
		
		[HideInInspector]
		public Transform enemyCreatePointTransform;
		
		Line[] lines;

		EnemyControl[] enemys;

		[HideInInspector]
		public Transform _transform;

		[HideInInspector]
		public Transform _enemyListTransform;

        [HideInInspector]
		public GameObject _gameObject;
	
		void Awake()
		{
			_transform = transform;
			_gameObject = gameObject;
			_transform.position = new Vector3(0f,0f,0f);
			// This count is taken once and is then decremented by
			// LevelManager.SubNowLevelDaoJuCnt.
			daoJuCnt = _transform.Find("DaoJuList").GetComponentsInChildren<DaoJu>().Length;
			enemyCreatePointTransform = _transform.Find("EnemyCreatePoint");
			lines = _transform.Find("LineList").GetComponentsInChildren<Line>();
			_enemyListTransform = _transform.Find("EnemyList");
			enemys = _enemyListTransform.GetComponentsInChildren<EnemyControl>();
		}

		public void HideAllEnemys()
		{
			for(int i=0;i<enemys.Length;i++)
			{
				EnemyControl e = enemys[i];
				// Hiding the enemies also has LevelManager destroy its separate WuDiCat, because
				// that enemy is not in this array.
				e._gameObject.SetActive(false);
			}
			LevelManager.inst.RemoveWDCat();
		}
		
		public void SetAllEnemysMoveSpeed(float speed)
		{
			for(int i=0;i<enemys.Length;i++)
			{
				EnemyControl e = enemys[i];
				e._moveJumpControl._speed = speed;
			}
		}
		
		public void ShowAllEnemys()
		{
			for(int i=0;i<enemys.Length;i++)
			{
				EnemyControl e = enemys[i];
				e._gameObject.SetActive(true);
				e.RestCreatePoint();
			}
		}
		
		public void RestAllLines()
		{
			for(int i=0;i<lines.Length;i++)
			{
				Line line = lines[i];
				line.RestLife();
			}
		}
	}
}
