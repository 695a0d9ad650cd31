/*
 * Passes a focus notification on to the OnHighlight event set in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonHighlightAction : MonoBehaviour
{
    public Button.ButtonClickedEvent OnHighlight;

    public void OnFocused()
    {
        OnHighlight.Invoke();
    }
}
