/*
 * Gives a GameObject parameterless public methods that remove or hide itself or its parent, or
 * switch its collider on and off. Removal returns pooled objects to their pool instead of
 * destroying them.
 */
using UnityEngine;

public class DestroyAtAnim : MonoBehaviour, IPausable
{
	public void DestroyMe()
	{
		// A PooledObject component means the object is recycled through Release, and only objects
		// without one are destroyed outright.
		PooledObject po = GetComponent<PooledObject>();
		if (po != null)
		{
			po.Release();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void DeactivateMe()
	{
		gameObject.SetActive(false);
	}

	public void ActivateMe()
	{
		gameObject.SetActive(true);
	}

	public void DisableMe()
	{
		Collider2D col = GetComponent<Collider2D>();
		if (col != null)
		{
			col.enabled = false;
		}
	}

	public void EnableMe()
	{
		Collider2D col = GetComponent<Collider2D>();
		if (col != null)
		{
			col.enabled = true;
		}
	}

	public void DestroyParent()
	{
		PooledObject po = transform.parent.GetComponent<PooledObject>();
		if (po != null)
		{
			po.Release();
		}
		else
		{
			Destroy(transform.parent.gameObject);
		}
	}

	public void DeactivateParent()
	{
		transform.parent.gameObject.SetActive(false);
	}
}
