/*
 * Demo component holding tracker settings and an input field, both set in the Inspector.
 */
using ZenveTro.Debugger;
using UnityEngine;
using UnityEngine.UI;

namespace ZenveTro.Demo
{
    public class ExampleDebuggerScreen : MonoBehaviour
    {
        public LogTrackerSettings trackerSettings;

        [SerializeField]
        InputField _input;
    }
}
