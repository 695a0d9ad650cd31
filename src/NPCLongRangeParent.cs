/*
 * Adds a public WithinRange flag that long-range subclasses such as the floater read.
 */
using UnityEngine;

public class NPCLongRangeParent : NPCBrain
{
	public bool WithinRange;
}
