/*
 * Treats a fixed array of Text_manager voices as a pool. GetAvailableVoice hands one out, while
 * IsTextAnimating, SkipToEndOfCurrentMessage, ClearText and the fade and recenter helpers act on
 * the voices in use. Only an object flagged isSharedInstance stores itself in the static Instance.
 * The static FadeVoiceTexts and RecenterVoices forward to that Instance and do nothing while it is
 * unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasWorld : MonoBehaviour
{
	public static CanvasWorld Instance;
	public bool isSharedInstance;
	public Text_manager[] customVoices;

	void Awake()
	{
		// If several objects are flagged, whichever runs Awake last becomes Instance.
		if (isSharedInstance) {
			Instance = this;
		}
	}

	public void ClearText ()
	{
		foreach (Text_manager voice in customVoices)
		{
			voice.Clear();
		}
	}

	public bool IsTextAnimating {
		get {
            for (int i = 0; i < customVoices.Length; i++)
            {
                Text_manager lVoice = customVoices[i];
                if (lVoice.IsBeingUsed && lVoice.IsAnimating)
                {
                    return true;
                }
            }

            return false;
        }
	}

	public void SkipToEndOfCurrentMessage()
	{
        for (int i = 0; i < customVoices.Length; i++)
        {
            Text_manager lVoice = customVoices[i];

            if (lVoice.IsBeingUsed && lVoice.IsAnimating)
            {
                lVoice.SkipToEndOfCurrentMessage();
            }
        }
    }
    /// <summary>
    /// The voice already bound to NPCName comes first, so one NPC keeps one voice. Otherwise the
    /// first idle voice is used, and null comes back when every voice is busy with other NPCs.
    /// </summary>
    public Text_manager GetAvailableVoice(string NPCName)
    {
        for (int i = 0; i < customVoices.Length; i++)
        {
            var voice = customVoices[i];
            if (voice.IsBeingUsed && voice.currentNPCName == NPCName)
                return voice;
        }

        for (int i = 0; i < customVoices.Length; i++)
        {
            var voice = customVoices[i];
            if (!voice.IsBeingUsed)
                return voice;
        }

        return null;
    }

	public const float FADE_ON_CUTSCENE_SPEED = 1.6f;
	public static void FadeVoiceTexts()
	{
		if(Instance != null) Instance.fadeVoiceTexts();
	}

    public static void RecenterVoices(Vector2 offset)
    {
        if (Instance != null) Instance.recenterVoices(offset);
    }

    private void fadeVoiceTexts()
    {
        for (int i = 0; i < customVoices.Length; i++)
        {
            var voice = customVoices[i];
            // Loot voices and null slots are left untouched; every other voice in use fades at
            // FADE_ON_CUTSCENE_SPEED.
            if (voice != null && voice.IsBeingUsed && !voice.IsLootVoice)
                voice.FadeOut(FADE_ON_CUTSCENE_SPEED);
        }
    }

    private void recenterVoices(Vector2 offset)
    {
        for (int i = 0; i < customVoices.Length; i++)
        {
            if (customVoices[i].IsBeingUsed)
                (customVoices[i].transform).SetPosition2D((Vector2)customVoices[i].transform.position + offset);
        }
    }
}
