/*
 * The hero's own component alongside its MoveJumpControl. Awake registers inst, copies speed into
 * MoveJumpControl and records the start position as the respawn point. Each physics step, a
 * running hero touching a deadly cat dies. SetDeath waits 1.5 s, then continues the game if lives
 * remain or shows the game-over dialog.
 */
using System.Collections;
using UnityEngine;
using Assets.Scripts.Game.UI;

namespace Assets.Scripts.Game
{
	// The hero, beside its MoveJumpControl: joystick moves, door and gun buttons, death.
	public class Player : MonoBehaviour
	{
		public static Player inst;

		public float speed = 3f;
		[HideInInspector]
		public Transform _transform;
		[HideInInspector]
		public MoveJumpControl _moveJumpControl;

		GameObject _gameObject;
		Vector3 createPoint;

		void Awake()
		{
			inst = this;
			_transform = transform;
			_gameObject = gameObject;
			_moveJumpControl = GetComponent<MoveJumpControl>();
			// The speed is copied once, so later changes to speed do not reach the movement.
			_moveJumpControl._speed = speed;
			createPoint = _transform.position;
		}

		public PlayerState PlayerState
		{
			get { return _moveJumpControl.PlayerState; }
			set { _moveJumpControl.PlayerState = value; }
		}

		public Vector3 GetPlayerCenterPos()
		{
			return _moveJumpControl._b2d.bounds.center;
		}

		// A touch with a running cat (not carried, not knocked back) kills a running hero.
		void FixedUpdate()
		{
			// Only a running hero in a running game can be killed by touch.
			if (PlayerState != PlayerState.Run || MainUI.inst.gameState != GameState.Run)
			{
				return;
			}
			Bounds b = _moveJumpControl._b2d.bounds;
			foreach (Collider2D c in Physics2D.OverlapBoxAll(b.center, b.size, 0, 1 << LayerMask.NameToLayer("Enemy")))
			{
				MoveJumpControl mjc = c.GetComponent<MoveJumpControl>();
				// Carried cats, cats being knocked back and WD cats are harmless to touch.
				if (mjc.PlayerState == PlayerState.Run && !mjc.isShotMe && !mjc.isDoorBounceOnFlag && !c.GetComponent<EnemyControl>().IsWDCat)
				{
					SetDeath();
					return;
				}
			}
		}

		public void ProcessMove(int dir)
		{
			if (PlayerState == PlayerState.Run)
			{
				_moveJumpControl.Move(dir);
			}
			else if (PlayerState == PlayerState.Jump && _moveJumpControl.isEnableJumpToGround)
			{
				_moveJumpControl.JumpMove(dir);
			}
		}

		public void SwitchDoor()
		{
			_moveJumpControl.SwitchDoor(false);
		}

		// Charges the nearest closed door ahead whose height spans the hero's centre.
		public void ShootGun()
		{
			Vector3 center = GetPlayerCenterPos();
			float dir = _transform.localScale.x < 0 ? -1 : 1;
			Door target = null;
			float best = float.MaxValue;
			foreach (Door door in LevelManager.inst.nowLevel.GetComponentsInChildren<Door>())
			{
				Bounds db = door._b2d.bounds;
				// The sign of the facing makes doors behind negative: a hero at x 6 facing -1 gets
				// 3 for a door at x 3 and -3 for one at x 9.
				float dist = (db.center.x - center.x) * dir;
				if (!door.isOpen && dist > 0 && dist < best && center.y >= db.min.y && center.y <= db.max.y)
				{
					best = dist;
					target = door;
				}
			}
			if (target != null)
			{
				// This only marks the door; Door acts on the mark.
				target.isShot = true;
			}
		}

		public void SetDeath()
		{
			// The guard stops a second death from starting another coroutine.
			if (PlayerState != PlayerState.Death)
			{
				PlayerState = PlayerState.Death;
				_moveJumpControl.StopRun();
				StartCoroutine(DeathFinish());
			}
		}

		IEnumerator DeathFinish()
		{
			yield return new WaitForSeconds(1.5f);
			// Lives are only read here, not lowered.
			if (GameRole.inst.GetLife() > 0)
			{
				LevelManager.inst.ContinueGame();
			}
			else
			{
				MainUI.inst.ShowGameOverOrFHAdDialog();
			}
		}

		public void Hide()
		{
			_gameObject.SetActive(false);
		}

		public void RestCreatePoint()
		{
			_gameObject.SetActive(true);
			// Position, velocity, tilt and flags go back to a standing start; Run is set last, and
			// the state setter drops any leftover bounce speed.
			_transform.position = createPoint;
			_moveJumpControl._r2d.velocity = Vector2.zero;
			_moveJumpControl.RoateByAngle(0);
			_moveJumpControl.isDoorBounceOnFlag = false;
			_moveJumpControl.isCollionDoor = false;
			_moveJumpControl.isCollionWall = false;
			_moveJumpControl.isEnableJumpToGround = false;
			_moveJumpControl.StopRun();
			PlayerState = PlayerState.Run;
		}

		public void RestFH()
		{
			RestCreatePoint();
		}
	}
}
