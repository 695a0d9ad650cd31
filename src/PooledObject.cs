/*
 * Marks a prefab for pooling: it holds pool size limits, an id, and a retained flag, and it
 * forwards Retain and Release to ObjectPools.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour {
	public int InitialToStore = -1;

	public int MaxToStore = 128;

	[HideInInspector] public int PoolId;

	public int GetInitialToStore() {
		// A negative value means fill to MaxToStore; otherwise the value is capped, so 200 with a
		// max of 128 gives 128.
		if (this.InitialToStore < 0) {
			return this.MaxToStore;
		}
		return Mathf.Min(this.InitialToStore, this.MaxToStore);
	}

	public void MarkRetained() {
		this._retained = true;
	}

	public void MarkReleased() {
		this._retained = false;
	}

	public bool IsRetained() {
		return this._retained;
	}

	public PooledObject Retain() {
		return ObjectPools.Retain(this);
	}

	public void Release() {
		ObjectPools.Release(this);
	}

	private bool _retained;
}
