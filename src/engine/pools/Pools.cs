/*
 * GameObjectPool reuses copies of one prefab: Obtain pops a freed copy or instantiates a new one
 * and registers it in the shared owners map. Pools.Free returns a registered copy to its pool
 * inactive, or destroys it when destroy is set or no pool is registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace engine.pools
{
	// Copies of one prefab: Obtain gives an active one, Pools.Free takes it back inactive.
	public class GameObjectPool
	{
		GameObject _prefab;
		Stack<GameObject> _free = new Stack<GameObject>();

		public GameObjectPool(GameObject prefab)
		{
			_prefab = prefab;
		}

		public GameObject Obtain()
		{
			GameObject go = null;
			// Popped copies destroyed in the meantime compare equal to null in Unity, so they are
			// skipped.
			while (go == null && _free.Count > 0)
			{
				go = _free.Pop();
			}
			if (go == null)
			{
				go = Object.Instantiate(_prefab);
				Pools.owners[go] = this;
			}
			go.SetActive(true);
			return go;
		}

		public void Free(GameObject go)
		{
			go.SetActive(false);
			_free.Push(go);
		}
	}

	public static class Pools
	{
		internal static Dictionary<GameObject, GameObjectPool> owners = new Dictionary<GameObject, GameObjectPool>();

		public static void Free(GameObject obj, bool destroy)
		{
			GameObjectPool pool;
			if (!destroy && owners.TryGetValue(obj, out pool))
			{
				pool.Free(obj);
				return;
			}
			owners.Remove(obj);
			Object.Destroy(obj);
		}
	}
}
