/*
 * Holds one GameObjectPool per assigned prefab, built in Awake and reached through the static
 * inst, so code using the pools must run after that Awake.
 */
using UnityEngine;
using engine.pools;

namespace Assets.Scripts.Game
{
	public class PoolManager : MonoBehaviour
	{
		public static PoolManager inst;

		public GameObject doorBulletPrefab;
		public GameObject scoreTipPrefab;
		[HideInInspector]
		public GameObjectPool doorBulletPool;
		[HideInInspector]
		public GameObjectPool scoreTipPool;

		void Awake()
		{
			inst = this;
			doorBulletPool = new GameObjectPool(doorBulletPrefab);
			scoreTipPool = new GameObjectPool(scoreTipPrefab);
		}
	}
}
