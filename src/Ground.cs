/*
 * Marker components for walls and floors; each caches its Transform, or its SpriteRenderer and
 * BoxCollider2D, in Awake for other code to read.
 */
using UnityEngine;

namespace Assets.Scripts.Game
{
	public class Wall : MonoBehaviour
	{
		[HideInInspector]
		public Transform _transform;

		void Awake()
		{
			_transform = transform;
		}
	}

	public class LTGround : MonoBehaviour
	{
		[HideInInspector]
		public SpriteRenderer _spriteRenderer;
		[HideInInspector]
		public BoxCollider2D _boxCollider2D;

		void Awake()
		{
			_spriteRenderer = GetComponent<SpriteRenderer>();
			_boxCollider2D = GetComponent<BoxCollider2D>();
		}
	}
}
