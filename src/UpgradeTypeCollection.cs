/*
 * An asset that holds nothing but an array of UpgradeType assets.
 */
using UnityEngine;

public class UpgradeTypeCollection : ScriptableObject
{
	public UpgradeType[] UpgradeTypes;
}
