/*
 * ScriptableObject asset that only holds an array of companion type assets.
 */
using UnityEngine;

public class CompanionTypeCollection : ScriptableObject
{
    public CompanionType[] CompanionTypes;
}
