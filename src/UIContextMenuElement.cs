/*
 * Marks a UI element as valid in a list of named states, checked by exact case-sensitive string
 * match.
 */
using UnityEngine;

public class UIContextMenuElement : MonoBehaviour
{
	public string[] ValidStates;

	public bool IsValidForState(string state)
	{
		// A missing list means the element fits no state.
		if (ValidStates == null)
		{
			return false;
		}
		for (int i = 0; i < ValidStates.Length; i++)
		{
			if (ValidStates[i] == state)
			{
				return true;
			}
		}
		return false;
	}
}
