using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one persistent copy of an object that several scenes hold (matched by object name): the
/// first copy is kept across scene loads, and every later copy is marked and destroys itself.
/// Other scripts on the object may read MarkedForDestruction in their own Awake, whichever Awake
/// runs first.
/// </summary>
public class GuaranteeSingleSpawn : MonoBehaviour
{
	private static Dictionary<string, GuaranteeSingleSpawn> _spawned = new Dictionary<string, GuaranteeSingleSpawn>();

	private bool _checked;
	private bool _markedForDestruction;

	public bool MarkedForDestruction
	{
		get
		{
			if (!_checked)
			{
				_checked = true;
				GuaranteeSingleSpawn first;
				if (_spawned.TryGetValue(gameObject.name, out first) && first != null && first != this)
				{
					_markedForDestruction = true;
				}
				else
				{
					_spawned[gameObject.name] = this;
					DontDestroyOnLoad(gameObject);
				}
			}
			return _markedForDestruction;
		}
	}

	private void Awake()
	{
		if (MarkedForDestruction)
			Destroy(gameObject);
	}
}
