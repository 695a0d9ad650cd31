/*
 * Base for weakness components: weak reports whether an affinity appears in WeakAffinities and
 * treats a null array as no weakness.
 */
using UnityEngine;

public class AuraWeaknessBehavior : MonoBehaviour
{
	public NPCID.Affinity[] WeakAffinities;

	protected bool weak(NPCID.Affinity affinity)
	{
		if (WeakAffinities != null)
		{
			for (int i = 0; i < WeakAffinities.Length; i++)
			{
				if (WeakAffinities[i] == affinity)
				{
					return true;
				}
			}
		}
		return false;
	}
}
