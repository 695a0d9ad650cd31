/*
 * Reacts to every CHEST_DETECTION event by playing a squeak and, when ShowText is set, showing a
 * short quip in an NPC voice above the player. It subscribes in Start, and each event runs the
 * whole reaction again.
 */
using UnityEngine;
using NaughtyAttributes;

public class ChestDetector : MonoBehaviour
{
    public AudioClip squeakClip;
    public float SqueakVolume = 1.0f;
    public bool ShowText = true;
    [ShowIf("ShowText")]
    public string TextToDisplay = "*squeak*";
    [ShowIf("ShowText")]
    public NPCVoiceType NpcVoice;
    [ShowIf("ShowText")]
    public float quipYOffset = 0.0f;

    //==========
    // UNITY
    //==========

    void Start()
    {
        GlobalEvents.Listen("CHEST_DETECTION", this, onChestDetected);
    }

    //==========
    // EVENTS
    //==========

    void onChestDetected(EventNotifier.Event localEvent)
    {
        if(ShowText)
        {
            Text_manager voice = CanvasWorld.Instance.GetAvailableVoice(NpcVoice.NPCName);
            // If no voice comes back, the text and its positioning are skipped, but the squeak at
            // the end still plays.
            if(voice != null)
            {
                voice.DisplayText(TextToDisplay, 1.2f, true, false, false, NpcVoice);

                Vector2 newPos = Vector2.zero;

                //if pip is out, put it above our "player" otherwise put it above the real player
                if (PlayerReference.PlayerScript.HeadPip.activeInHierarchy == true)
                {
                    newPos = PlayerReference.Transform.position;
                }
                else
                {
                    newPos = PlayerReference.PipTransform.position;
                }

                // quipYOffset lifts the text from the chosen anchor. For example, 0.5 places it
                // half a unit above the transform's position.
                newPos.y += quipYOffset;
                voice.transform.SetPosition2D(newPos);

            }
        }

        // Unique is passed as the sfx type, and this runs whether or not text was shown.
        AudioSfxController.Play2dSfx(squeakClip, SqueakVolume, AudioSfxController.SfxType.Unique);
    }
}
