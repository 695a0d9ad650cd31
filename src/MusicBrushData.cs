/*
 * Asset holding an inspector-reorderable array of music tracks, kept in list order.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "New Music Brush Data", menuName = "Audio/New Music Brush Data")]
public class MusicBrushData : ScriptableObject
{
    [ReorderableList]
    public MusicData[] PrioritizedMusicTracks;
}
