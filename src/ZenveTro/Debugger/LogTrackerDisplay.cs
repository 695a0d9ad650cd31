/*
 * Debug screen that lists captured log messages and reports when it is closed. Start builds one
 * row from the prefab for each entry in LogTracker.Messages, so LogTracker must already have
 * started. Messages logged after that are not added by this code.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenveTro.Debugger
{
    public class LogTrackerDisplay : ScreenState
    {
        public float BaseAutoScrollStrength = 1f / 10;
        public float MinAutoScrollStrength = 1f / 100;
        public float AutoScrollStrengthReducePerElem = 1f / 1000;

        public float MinScrollPosPerElement = -20;

        public float TopElementPadding = 5;
        public float BottomElementPadding = 5;

        public float CooldownOnMouseClickToAutoScroll = 1;

        [SerializeField]
        private GameObject LogMessageDisplayPrefab;
        [SerializeField]
        private RectTransform LogWindow;
        public ScrollRect ScrollContent;
        [SerializeField]
        private LayoutGroup logMessagesGroup;
        public float MaxScrollElementPos;

        [SerializeField]
        private Button newMessagesButton;

        public delegate void ClosedDelegate();
        public ClosedDelegate closedCallback;

        [SerializeField]
        private GameObject LogViewScreen;

        /// <summary>
        /// Lists the messages logged so far, oldest first, one display each.
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < LogTracker.Messages.Count; i++)
            {
                // Each row is parented under the layout group, which positions it; only its
                // condition and stack trace are filled.
                LogMessageDisplay display = Instantiate(LogMessageDisplayPrefab, logMessagesGroup.transform).GetComponent<LogMessageDisplay>();
                display.Condition = LogTracker.Messages[i].logMessage;
                display.Stacktrace = LogTracker.Messages[i].stackTrace;
            }
        }

        public override void PopScreen()
        {
            // The base screen is popped before closedCallback runs, and the callback may be left
            // unset.
            base.PopScreen();

            if (closedCallback != null)
            {
                closedCallback();
            }
        }
    }
}
