using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Game
{
	// Walking, trampoline exits, door contacts and knock-backs of the hero and the cats. Bodies
	// only land on floors by physics, so walls and closed doors are checked here before each step.
	public class MoveJumpControl : MonoBehaviour
	{
		public float _speed = 2f;
		[HideInInspector]
		public Transform _transform;
		[HideInInspector]
		public Rigidbody2D _r2d;
		[HideInInspector]
		public BoxCollider2D _b2d;
		[HideInInspector]
		public SpriteRenderer[] spriteRendererChilds;
		[HideInInspector]
		public Line line;//the trampoline of the last bounce
		public bool isShotMe;
		public bool isDoorBounceOnFlag;
		public bool isCollionDoor;
		public bool isCollionWall;
		public bool isEnableJumpToGround;

		Animator _animator;
		PlayerState _state;

		// Leaving Jump (stepped off, respawned, reset) drops what is left of the bounce speed.
		public PlayerState PlayerState
		{
			get { return _state; }
			set
			{
				if (_state == PlayerState.Jump && value != PlayerState.Jump)
				{
					_r2d.velocity = Vector2.zero;
				}
				_state = value;
			}
		}

		void Awake()
		{
			_transform = transform;
			_r2d = GetComponent<Rigidbody2D>();
			_b2d = GetComponent<BoxCollider2D>();
			_animator = GetComponentInChildren<Animator>();
			spriteRendererChilds = GetComponentsInChildren<SpriteRenderer>();
		}

		// A hidden body shows again still (a cat taken by the bell keeps no bounce speed).
		void OnDisable()
		{
			_r2d.velocity = Vector2.zero;
		}

		void Update()
		{
			if ((PlayerState == PlayerState.None || PlayerState == PlayerState.XianJin) && !isShotMe && IsOnGround())
			{
				PlayerState = PlayerState.Run;
			}
		}

		static int Mask(string layerName)
		{
			return 1 << LayerMask.NameToLayer(layerName);
		}

		// A solid box (no trigger, no body of its own, no wall) right under the feet.
		bool IsOnGround()
		{
			Bounds b = _b2d.bounds;
			Collider2D[] cs = Physics2D.OverlapBoxAll(new Vector2(b.center.x, b.min.y - 0.02f), new Vector2(b.size.x, 0.06f), 0, ~Mask("Wall"));
			foreach (Collider2D c in cs)
			{
				if (!c.isTrigger && c.GetComponent<Rigidbody2D>() == null)
				{
					return true;
				}
			}
			return false;
		}

		// A wall, the side of a floor (or, with doors, a closed door) ahead that a step of dx would
		// run into.
		bool IsBlocked(float dx, bool doors)
		{
			Bounds b = _b2d.bounds;
			foreach (Collider2D c in Physics2D.OverlapBoxAll(new Vector2(b.center.x + dx, b.center.y), b.size, 0))
			{
				Bounds cb = c.bounds;
				if ((cb.center.x - b.center.x) * dx <= 0)
				{
					continue;
				}
				int layer = c.gameObject.layer;
				if (layer == LayerMask.NameToLayer("Wall") || layer == LayerMask.NameToLayer("Ground") && cb.max.y > b.min.y + 0.05f && cb.min.y < b.max.y - 0.05f)
				{
					isCollionWall = true;
					return true;
				}
				Door door = c.GetComponent<Door>();
				if (doors && door != null && !door.isOpen)
				{
					isCollionDoor = true;
					return true;
				}
			}
			return false;
		}

		void MoveX(float dx)
		{
			Vector3 pos = _transform.position;
			pos.x += dx;
			_transform.position = pos;
		}

		void Face(int dir)
		{
			Vector3 scale = _transform.localScale;
			scale.x = Mathf.Abs(scale.x) * dir;
			_transform.localScale = scale;
		}

		public void Move(int dir)
		{
			if (dir == 0 || isDoorBounceOnFlag)
			{
				return;
			}
			Face(dir);
			if (!IsOnGround())
			{
				return;
			}
			if (_animator)
			{
				_animator.SetBool("isRun", true);
			}
			float dx = dir * _speed * Time.deltaTime;
			if (!IsBlocked(dx, true))
			{
				MoveX(dx);
			}
		}

		public void StopRun()
		{
			if (_animator)
			{
				_animator.SetBool("isRun", false);
			}
		}

		// Called by a closed door on touch: set back out of the door, on the side of x it came from.
		public void OnCollisionWallCancelJump(float x)
		{
			isCollionDoor = true;
			Bounds b = _b2d.bounds;
			foreach (Collider2D c in Physics2D.OverlapBoxAll(b.center, b.size, 0))
			{
				Door door = c.GetComponent<Door>();
				if (door != null && !door.isOpen)
				{
					Bounds db = c.bounds;
					MoveX(b.center.x < x ? db.min.x - b.max.x - 0.02f : db.max.x - b.min.x + 0.02f);
					_r2d.velocity = new Vector2(0, _r2d.velocity.y);
					return;
				}
			}
		}

		// The door at the front (facing side), toggled; onlyOpen leaves an open door open.
		public bool SwitchDoor(bool onlyOpen)
		{
			Bounds b = _b2d.bounds;
			float dir = _transform.localScale.x < 0 ? -1 : 1;
			foreach (Collider2D c in Physics2D.OverlapBoxAll(new Vector2(b.center.x + dir * 0.2f, b.center.y), b.size, 0))
			{
				Door door = c.GetComponent<Door>();
				if (door != null && (c.bounds.center.x - b.center.x) * dir > 0)
				{
					return onlyOpen && door.isOpen || door.SwitchDoor(gameObject);
				}
			}
			return false;
		}

		// Steps off the trampoline's shaft sideways onto the floor below, if the body is above
		// that floor's top; it keeps bouncing otherwise.
		public void JumpMove(int dir)
		{
			if (dir == 0 || line == null)
			{
				return;
			}
			Face(dir);
			Bounds b = _b2d.bounds;
			Bounds lb = line._b2d.bounds;
			float dx = dir > 0 ? lb.max.x - b.min.x + 0.05f : lb.min.x - b.max.x - 0.05f;
			if (Physics2D.OverlapBox(new Vector2(b.center.x + dx, b.center.y), b.size, 0, Mask("Ground") | Mask("Wall")))
			{
				return;
			}
			MoveX(dx);
			PlayerState = PlayerState.Run;
			isEnableJumpToGround = false;
		}

		public IEnumerator DoorBounceOn(int dir, float n)
		{
			isDoorBounceOnFlag = true;
			RoateByAngle(-30 * dir);
			for (float t = 0; t < 0.5f && isDoorBounceOnFlag && !isShotMe; t += Time.deltaTime)
			{
				float dx = dir * n * 2 * Time.deltaTime;
				if (!IsBlocked(dx, false))
				{
					MoveX(dx);
				}
				yield return null;
			}
			RoateByAngle(0);
			isDoorBounceOnFlag = false;
		}

		public void ShotMe()
		{
			isShotMe = true;
			_r2d.bodyType = RigidbodyType2D.Kinematic;
			_r2d.gravityScale = 0;
			_r2d.velocity = Vector2.zero;
		}

		public void SetSpriteRenderLayerName(string name)
		{
			for (int i = 0; i < spriteRendererChilds.Length; i++)
			{
				spriteRendererChilds[i].sortingLayerName = name;
			}
		}

		public void RoateByAngle(float angle)
		{
			_transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}
}
