/*
 * Plays the dialog select sound on focus, but stays silent until the first FixedUpdate has run, so
 * focus set during setup makes no sound.
 */
using UnityEngine;

public class SfxSelectionIndicator : MonoBehaviour
{
    private void OnFocused()
    {
        if (this._canPlaySound)
        {
            MenuAudioSfxHelper.PlayDialogSelect();
        }
    }

    private void FixedUpdate()
    {
        if (!this._canPlaySound)
        {
            this._canPlaySound = true;
        }
    }

    private bool _canPlaySound;
}
