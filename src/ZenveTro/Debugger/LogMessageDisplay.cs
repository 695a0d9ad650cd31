/*
 * UI row for one log entry. The write-only Condition and Stacktrace properties copy text straight
 * into the serialized Text fields, which must be assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenveTro.Debugger
{
    public class LogMessageDisplay : MonoBehaviour
    {
        [SerializeField]
        Text _condition;
        [SerializeField]
        Text _stacktrace;
        [SerializeField]
        Text _timestamp;

        public string Condition
        {
            set
            {
                _condition.text = value;
            }
        }

        public string Stacktrace
        {
            set
            {
                _stacktrace.text = value;
            }
        }
    }
}
