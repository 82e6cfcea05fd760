/*
 * An item trigger. When the hero touches it, unless dead, the item hides itself and shows a score
 * tip at its centre: 200 with the label "100x2" while a cat hides behind it, 100 otherwise. It
 * then lowers the level's item count and calls NextLevel when none are left. A running type-2 cat
 * that is not carried is sent behind the item when no cat is already there.
 */
using UnityEngine;
using Assets.Scripts.Game.UI;

namespace Assets.Scripts.Game
{
	// An item: the hero takes it; a type-2 cat may hide behind it, doubling its score meanwhile.
	public class DaoJu : MonoBehaviour
	{
		public int score = 100;

		GameObject _gameObject;
		BoxCollider2D _b2d;
		EnemyControl _hideEnemy;

		void Awake()
		{
			_gameObject = gameObject;
			_b2d = GetComponent<BoxCollider2D>();
		}

		public void OnTriggerEnter2D(Collider2D collision)
		{
			if (collision.CompareTag("Player"))
			{
				if (Player.inst.PlayerState != PlayerState.Death)
				{
					Take();
				}
			}
			else if (collision.CompareTag("Enemy") && _hideEnemy == null)
			{
				EnemyControl ec = collision.GetComponent<EnemyControl>();
				if (ec.enemyType == 2 && ec._moveJumpControl.PlayerState == PlayerState.Run && !ec._moveJumpControl.isShotMe)
				{
					_hideEnemy = ec;
					ec.HideDaojuBack(_b2d.bounds.center, this);
				}
			}
		}

		void Take()
		{
			_gameObject.SetActive(false);
			Vector3 pos = _b2d.bounds.center;
			if (_hideEnemy != null)
			{
				MainUI.inst.ShowScoreTip(score * 2, score + "x2", pos);
			}
			else
			{
				MainUI.inst.ShowScoreTip(score, pos);
			}
			// The count is lowered before the check, so taking the last item moves straight on to
			// the next level.
			LevelManager.inst.SubNowLevelDaoJuCnt();
			if (!LevelManager.inst.CheckNowLevelExistDaoJu())
			{
				LevelManager.inst.NextLevel();
			}
		}

		/// <summary>
		/// Frees the item for another cat and brings its score back to single.
		/// </summary>
		public void CancelHideDaoJu()
		{
			_hideEnemy = null;
		}
	}
}
