/*
 * ScriptableObject asset that only holds an array of dialog quip assets.
 */
using UnityEngine;

public class ContextualDialogQuipCollection : ScriptableObject
{
    public ContextualDialogQuip[] Quips;
}
