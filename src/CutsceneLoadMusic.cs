/*
 * Loads or unloads a track's audio data ahead of use; a missing clip does nothing.
 */
using System;
using UnityEngine;

public class CutsceneLoadMusic : CutsceneBehavior
{
    public enum LoadType
    {
        Load, Unload
    }
    public LoadType Action;
    public MusicData TrackData;
    

    public override void RunStep()
    {
        AudioClip clip = TrackData.Clip;
        if (clip != null)
        {
            switch (Action)
            {
                case LoadType.Load:
                    // Loading starts only from Unloaded and unloading only from Loaded, so clips
                    // that are mid-load or in a failed state are left alone.
                    if (clip.loadState == AudioDataLoadState.Unloaded)
                        clip.LoadAudioData();
                    break;

                case LoadType.Unload:
                    if (clip.loadState == AudioDataLoadState.Loaded)
                        clip.UnloadAudioData();
                    break;
            }
        }
    }
}
