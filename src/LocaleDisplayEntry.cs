/*
 * Animates one locale panel in or out of its centre position. It slides by `LerpDist` and fades at
 * the same time, and either part is skipped if its component is absent.
 */
using System;
using UnityEngine;

public class LocaleDisplayEntry : MonoBehaviour
{
    public String Locale = "en";

    public float LerpDist = 50f;
    public float LerpDuration = 0.5f;

    public float CenterX;

    PositionLerper _lerper;
    ImageFader _fader;

    void Awake()
    {
        _lerper = GetComponent<PositionLerper>();
        _fader = GetComponent<ImageFader>();
    }

    public void AnimateIn(int dir)
    {
        if (_lerper != null)
        {
            // Starts on the side opposite `dir`. With CenterX 0, LerpDist 50 and dir 1, the panel
            // starts at -50 and slides to 0.
            transform.SetLocalX(CenterX - (dir * LerpDist));
            _lerper.BeginLerp(new Vector2(CenterX, transform.localPosition.y), LerpDuration);
        }

        if (_fader != null)
        {
            _fader.Reset(0);
            _fader.BeginFade(1, LerpDuration);
        }
    }

    public void AnimateOut(int dir)
    {
        if (_lerper != null)
        {
            transform.SetLocalX(CenterX);
            // Leaves toward `dir`. With dir -1 the panel moves from CenterX to CenterX - 50 while
            // fading to 0.
            _lerper.BeginLerp(new Vector2(CenterX + (dir * LerpDist), transform.localPosition.y), LerpDuration);
        }

        if (_fader != null)
        {
            _fader.Reset(1);
            _fader.BeginFade(0, LerpDuration);
        }
    }
}
