using UnityEngine;

namespace Assets.Scripts.Game
{
	// Trampoline at the bottom of a shaft: bounces whoever falls onto it up to just under the
	// ceiling above. The hero wears it: new, it takes 3 bounces; the 4th fall breaks it and kills.
	public class Line : MonoBehaviour
	{
		public int life = 4;
		[HideInInspector]
		public BoxCollider2D _b2d;

		SpriteRenderer _spriteRenderer;
		static readonly Color[] lifeColors = { Color.red, Color.red, Color.blue, Color.green, Color.white };

		void Awake()
		{
			_b2d = GetComponent<BoxCollider2D>();
			_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		}

		public void RestLife()
		{
			life = 4;
			_spriteRenderer.enabled = true;
			_spriteRenderer.color = lifeColors[life];
		}

		public void OnTriggerEnter2D(Collider2D collision)
		{
			MoveJumpControl mjc = collision.GetComponent<MoveJumpControl>();
			if (mjc == null || mjc.isShotMe || mjc._r2d.velocity.y > 0 || life <= 0 || mjc.PlayerState == PlayerState.Death)
			{
				return;
			}
			bool isPlayer = collision.CompareTag("Player");
			if (isPlayer)
			{
				life--;
				if (life == 0)
				{
					_spriteRenderer.enabled = false;
					Player.inst.SetDeath();
					return;
				}
				_spriteRenderer.color = lifeColors[life];
			}
			Bounds b = mjc._b2d.bounds;
			Vector3 pos = mjc._transform.position;
			pos.x += _b2d.bounds.center.x - b.center.x;
			mjc._transform.position = pos;
			RaycastHit2D hit = Physics2D.Raycast(_b2d.bounds.center, Vector2.up, 100, 1 << LayerMask.NameToLayer("Ground"));
			float height = (hit ? hit.point.y : b.max.y + 8f) - 0.2f - b.max.y;
			// The stand-in's gravity is 9.81 × gravityScale, as Unity's default.
			mjc._r2d.velocity = new Vector2(0, Mathf.Sqrt(2f * 9.81f * mjc._r2d.gravityScale * Mathf.Max(height, 1f)));
			mjc.line = this;
			mjc.PlayerState = PlayerState.Jump;
			mjc.isEnableJumpToGround = true;
			if (!isPlayer)
			{
				collision.GetComponent<EnemyControl>().CancelJumpToPlayer();
			}
		}
	}
}
