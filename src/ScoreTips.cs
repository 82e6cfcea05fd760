using UnityEngine;
using engine.pools;

namespace Assets.Scripts.Game
{
	// A pooled world text that rises (and drifts) for a second, then goes back to its pool.
	public class ScoreTips : MonoBehaviour
	{
		[HideInInspector]
		public Transform _transform;

		TextMesh _textMesh;
		Vector3 _velocity;
		float _lifeTime;

		void Awake()
		{
			_transform = transform;
			_textMesh = GetComponentInChildren<TextMesh>();
		}

		public void SetText(string text)
		{
			MoveSetText(text, 0);
		}

		public void MoveSetText(string text, int dir)
		{
			_textMesh.text = text;
			_velocity = new Vector3(dir * 2f, 1f, 0f);
			_lifeTime = 1f;
		}

		void Update()
		{
			_transform.position += _velocity * Time.deltaTime;
			_lifeTime -= Time.deltaTime;
			if (_lifeTime <= 0)
			{
				Pools.Free(gameObject, false);
			}
		}
	}
}
