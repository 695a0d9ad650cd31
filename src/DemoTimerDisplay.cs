/*
 * Hides its assigned text element as soon as the component wakes.
 */
using System;
using TMPro;
using UnityEngine;

public class DemoTimerDisplay : MonoBehaviour
{
    public TMP_Text TimeText;

    private TimeSpan _maxTime;
    
    private void Awake()
    {
        TimeText.enabled = false;
    }
}
