/*
 * Holds a cutscene step until every listed music clip has loaded its audio data. RunStep starts
 * loading and FixedUpdate polls the clips, and whichever of the two sees both "step ran" and
 * "loaded" marks the unlimited-duration step complete.
 */
using UnityEngine;

public class CutsceneWaitUntilMusicLoaded : CutsceneBehavior
{
    public MusicData[] TrackData;

    bool _loaded, _stepRan;

    public override void RunStep()
    {
        _stepRan = true;

        // If the clips finished loading before the step ran, FixedUpdate has already stopped
        // polling, so the step must complete here.
        if (!_loaded)
        {
            for (int i = 0; i < TrackData.Length; i++)
            {
                AudioClip c = TrackData[i].Clip;
                if (c.loadState == AudioDataLoadState.Unloaded)
                    c.LoadAudioData();
            }
        }
        else
        {
            GetComponent<Cutscene_steps>().MarkUnlimetedDurationComplete();
        }
    }

    void FixedUpdate()
    {
        if (!_loaded)
        {
            _loaded = true;
            for (int i = 0; i < TrackData.Length; i++)
            {
                AudioClip c = TrackData[i].Clip;
                // Any other state, including a failed load, counts as ready. An empty TrackData
                // counts as loaded on the first tick.
                if (c.loadState == AudioDataLoadState.Unloaded || c.loadState == AudioDataLoadState.Loading)
                {
                    _loaded = false;
                }
            }

            // if ready, make cutscene advance
            if (_loaded && _stepRan)
                GetComponent<Cutscene_steps>().MarkUnlimetedDurationComplete();
        }
    }
}
