/*
 * Serializable log tracker options holding a single flag for showing timestamps.
 */
using System;
using UnityEngine;

namespace ZenveTro.Debugger
{
    [Serializable]
    public class LogTrackerSettings
    {
        public bool DisplayTimestamps;
    }
}
