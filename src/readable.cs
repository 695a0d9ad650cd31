/*
 * Object the player can read. Interacting either starts its cutscene, or broadcasts a ReadEvent
 * with its text and style, plays a sound and unlocks a lore entry the first time. CanInteract
 * blocks use while the cutscene is running or cooling down.
 */
using UnityEngine;
using UnityEngine.UI;

public class readable : Interactable {
	

	public Text fulltext;
	public Sprite BGSprite;
	public Cutscene_starter cutscene;
	public bool UseOutline = true;
	public Color FontColor = Color.white;
	public AudioClip activate_sound;
	public LocaleFontVariantCollection FontCollection;

	[NaughtyAttributes.HideIf("UsesCutscene")]
	public LoreItem LoreItemToUnlock;

    public bool UsesCutscene()
    {
	    return cutscene != null;
    }

    public override void OnInteract()
	{
		if (cutscene == null)
		{
			GlobalEvents.SendEvent(new ReadEvent(fulltext, BGSprite, FontColor, true, FontCollection));
			if (activate_sound != null)
			{
				AudioSfxController.PlayClipAtPoint(activate_sound, transform.position);
			}

			// The entry is recorded by asset name in save data, so the unlock notice appears only
			// once per save.
			if (LoreItemToUnlock != null && !SaveData.UnlockedLoreItems.Contains(LoreItemToUnlock.name))
			{
            
				GlobalEvents.SendEvent(new ScrollTitle.ShowLoreUnlockEvent(LoreItemToUnlock.entryName));
				SaveData.UnlockedLoreItems.Add(LoreItemToUnlock.name);
			}

		}
		else
		{
			cutscene.StartManually();
		}
		
	}
	public override bool CanInteract()
	{
		if (!base.CanInteract())
		{
			return false;
		}

		if (cutscene == null)
		{
			return true;
		}

		// A cutscene-backed readable waits until its cutscene has finished and its repeat cooldown
		// has run out.
		return !cutscene.isON && cutscene.timer_repeatable_cooldown <= 0;
	}

	public override void OnEnterNearby()
	{

	}

	public override void OnExitNearby()
	{

	}
}
