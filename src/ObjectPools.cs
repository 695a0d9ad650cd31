using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool per pooled prefab, found through PoolId. The first use fills a pool with the prefab's
/// GetInitialToStore() inactive copies. Retain hands out a stored copy, or a new one when none is
/// left. Release stores the copy again while fewer than MaxToStore are stored, and destroys it
/// otherwise; objects that came from no pool are destroyed.
/// </summary>
public static class ObjectPools {
	private class Pool {
		public PooledObject Prefab;
		public Stack<PooledObject> Stored = new Stack<PooledObject>();
	}

	private static readonly Dictionary<int, Pool> _pools = new Dictionary<int, Pool>();
	private static int _lastPoolId;

	/// <summary>
	/// Position and rotation, when given, are applied before the copy is activated.
	/// </summary>
	public static PooledObject Retain(PooledObject prefab, Vector3? position = null, Quaternion? rotation = null) {
		Pool pool = getPool(prefab);
		PooledObject obj = null;
		// Stored copies can have been destroyed along with their scene; those are skipped.
		while (obj == null && pool.Stored.Count > 0) {
			obj = pool.Stored.Pop();
		}
		if (obj == null) {
			obj = create(pool);
		}
		if (position.HasValue) {
			obj.transform.position = position.Value;
		}
		if (rotation.HasValue) {
			obj.transform.rotation = rotation.Value;
		}
		obj.MarkRetained();
		obj.gameObject.SetActive(true);
		return obj;
	}

	/// <summary>
	/// Sends OnReturnToPool to the object while it is still active, then stores or destroys it.
	/// Releasing a stored object again does nothing.
	/// </summary>
	public static void Release(PooledObject obj) {
		Pool pool;
		_pools.TryGetValue(obj.PoolId, out pool);
		if (pool != null && pool.Stored.Contains(obj)) {
			return;
		}
		obj.MarkReleased();
		obj.SendMessage("OnReturnToPool", SendMessageOptions.DontRequireReceiver);
		if (pool != null && pool.Stored.Count < pool.Prefab.MaxToStore) {
			obj.gameObject.SetActive(false);
			pool.Stored.Push(obj);
		} else {
			Object.Destroy(obj.gameObject);
		}
	}

	public static void Release(GameObject obj) {
		PooledObject pooled = obj.GetComponent<PooledObject>();
		if (pooled != null) {
			Release(pooled);
		} else {
			Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Creates copies until MaxToStore are stored, so later retains need no new copy.
	/// </summary>
	public static void BringPoolToMax(PooledObject prefab) {
		Pool pool = getPool(prefab);
		fill(pool, prefab.MaxToStore);
	}

	private static Pool getPool(PooledObject prefab) {
		Pool pool;
		if (!_pools.TryGetValue(prefab.PoolId, out pool)) {
			prefab.PoolId = ++_lastPoolId;
			pool = new Pool { Prefab = prefab };
			_pools[prefab.PoolId] = pool;
			fill(pool, prefab.GetInitialToStore());
		}
		return pool;
	}

	private static void fill(Pool pool, int count) {
		while (pool.Stored.Count < count) {
			pool.Stored.Push(create(pool));
		}
	}

	private static PooledObject create(Pool pool) {
		PooledObject obj = Object.Instantiate(pool.Prefab);
		obj.PoolId = pool.Prefab.PoolId;
		obj.gameObject.SetActive(false);
		return obj;
	}
}
