/*
 * Asset holding reorderable lists of music brushes and of tracks listed in AlwaysLoadTracks.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "New Music Brush Collection", menuName = "Audio/New Music Brush Collection")]
public class MusicBrushCollection : ScriptableObject
{
    [ReorderableList]
    public MusicBrushData[] Brushes;

    [ReorderableList]
    public MusicData[] AlwaysLoadTracks;
}
