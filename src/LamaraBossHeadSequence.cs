/*
 * Serializable step data: delay, head action and optional path to run.
 */
using System;
using UnityEngine;

public class LamaraBossHeadSequence : MonoBehaviour
{
    [Serializable]
    public class SequenceStep
    {
        public float Delay;
        public LamaraBossHead.HeadAction Action;
        public PathController Path;
    }
}
