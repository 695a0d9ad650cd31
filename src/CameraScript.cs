/*
 * Registers two GlobalEvents handlers in Start: a FLASH_SCREEN event plays the flash clip at the
 * player's position, and an OPTION event naming BRIGHT re-applies gamma through BrightnessScript.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {
	public GammaCorrectionEffect BrightnessScript;
	public AudioClip flashscreen;

    // Use this for initialization
    private void Start()
    {
        GlobalEvents.Listen("FLASH_SCREEN", this, OnFlashSound);

        Time.timeScale = 1f;
        BrightnessScript.UpdateGamma();

        GlobalEvents.Listen("OPTION", this, onOptionChanged);

    }

    private void onOptionChanged(EventNotifier.Event e)
    {
        // Every OPTION event must be an OptionsValueChangedEvent, because the result of the
        // as-cast is dereferenced without a null check.
        if((e as OptionsValueChangedEvent).OptionName == "BRIGHT")
        {
            BrightnessScript.UpdateGamma();
        }
    }
    private void OnFlashSound (EventNotifier.Event e)
	{
		AudioSfxController.PlayClipAtPoint(flashscreen, PlayerReference.Transform.position,0.85f);
	}
}
