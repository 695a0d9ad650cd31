/*
 * Formats a TimeSpan into a TMP text as hours, minutes, seconds and optional milliseconds. Style
 * chooses between letter suffixes and colon separators.
 */
using System;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class TimerDisplay : MonoBehaviour
{
    public bool ShowHours;
    [ShowIf(nameof(ShowHours))]
    public bool AlwaysShowHours = true;
    public bool ShowMilliseconds;
    public DisplayStyle Style;
    
    public TMP_Text Text;

    private int _cachedHours = -1;
    private int _cachedMinutes = -1;
    private int _cachedSeconds = -1;
    private int _cachedMilliseconds = -1;

    public enum DisplayStyle
    {
        Letters,
        Colon
    }

    public void SetTime(TimeSpan timeSpan)
    {
        // Days fold into hours; for example, 1 day and 2 hours gives 26.
        int hours = (24 * timeSpan.Days) + timeSpan.Hours;
        // Without ShowHours, the hours fold into minutes; for example, 1 h 5 min shows as 65
        // minutes.
        int minutes = (ShowHours ? 0 : hours * 60) + timeSpan.Minutes;
        int seconds = timeSpan.Seconds;
        // Milliseconds count as zero when they are not shown.
        int milliseconds = ShowMilliseconds ? timeSpan.Milliseconds : 0;

        if (hours == _cachedHours
            && minutes == _cachedMinutes
            && seconds == _cachedSeconds
            && milliseconds == _cachedMilliseconds)
        {
            return;
        }

        string text = "";

        if (ShowHours)
        {
            // AlwaysShowHours pads hours to two digits. Otherwise hours appear unpadded, and only
            // when non-zero.
            if (AlwaysShowHours)
            {
                text += $"{hours:D2}" + hoursSeparator();
            }
            else if (hours > 0)
            {
                text += hours + hoursSeparator();
            }
        }

        // With the colon style, hours and milliseconds, 1 h 5 min 9 s 42 ms reads "01:05:09.042".
        // With the letter style and no milliseconds, 5 min 9 s reads "05m 09s ".
        text += $"{minutes:D2}" + minutesSeparator();
        text += $"{seconds:D2}" + secondsSeparator();

        if (ShowMilliseconds)
        {
            text += $"{milliseconds:D3}" + millisecondsSeparator();
        }

        Text.text = text;
    }

    string hoursSeparator()
    {
        switch (Style)
        {
            case DisplayStyle.Letters:
                return "h ";
            case DisplayStyle.Colon:
                return ":";
        }

        return "h ";
    }

    string minutesSeparator()
    {
        switch (Style)
        {
            case DisplayStyle.Letters:
                return "m ";
            case DisplayStyle.Colon:
                return ":";
        }

        return "m ";
    }

    string secondsSeparator()
    {
        switch (Style)
        {
            case DisplayStyle.Letters:
                // With milliseconds, seconds end in a dot so the digits read as a decimal; the "s
                // " suffix then moves after the milliseconds.
                return ShowMilliseconds ? "." : "s ";
            case DisplayStyle.Colon:
                return ShowMilliseconds ? "." : "";
        }

        // Any Style value outside the enum falls back to the letter format.
        return ShowMilliseconds ? "." : "s ";
    }

    string millisecondsSeparator()
    {
        switch (Style)
        {
            case DisplayStyle.Letters:
                return "s ";
            case DisplayStyle.Colon:
                return "";
        }

        return "s ";
    }
}
