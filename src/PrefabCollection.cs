/*
 * Asset that lists pooled prefabs by their PooledObject components.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabCollection : ScriptableObject {
	public List<PooledObject> Prefabs;
}
