/*
 * ScriptableObject asset holding an array of audio clips, reorderable in the inspector.
 */
using UnityEngine;

public class AudioClipCollection : ScriptableObject
{
    [NaughtyAttributes.ReorderableList]
    public AudioClip[] Clips;
}
