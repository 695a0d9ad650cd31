using UnityEngine;

/// <summary>
/// Prefabs with a PooledObject go through ObjectPools; others are instantiated and destroyed.
/// </summary>
public static class MonoBehaviourExtensions {

	/// <summary>
	/// Without a position or rotation the prefab's own are kept.
	/// </summary>
	public static GameObject PooledRetain(this GameObject prefab, Vector3? position = null, Quaternion? rotation = null) {
		PooledObject pooled = prefab.GetComponent<PooledObject>();
		if (pooled != null) {
			return ObjectPools.Retain(pooled, position, rotation).gameObject;
		}
		return Object.Instantiate(prefab, position ?? prefab.transform.position, rotation ?? prefab.transform.rotation);
	}

	public static T PooledRetain<T>(this T prefab, Vector3? position = null, Quaternion? rotation = null) where T : Component {
		return prefab.gameObject.PooledRetain(position, rotation).GetComponent<T>();
	}

	public static void PooledRelease(this GameObject self) {
		ObjectPools.Release(self);
	}

	public static void PooledRelease(this Component self) {
		ObjectPools.Release(self.gameObject);
	}

	/// <summary>
	/// Stops the coroutine if one is running and clears the reference.
	/// </summary>
	public static void EnsureCoroutineStopped(this MonoBehaviour self, ref Coroutine routine) {
		if (routine != null) {
			self.StopCoroutine(routine);
			routine = null;
		}
	}
}
