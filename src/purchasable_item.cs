/*
 * Shop item the player can walk up to and buy. Coming near shows a localized description, with
 * upgrade values filled in, over Destination, and sends a zero GoldChangedEvent when the player
 * has control. Interacting starts purchase_scene, takes control from the player and stops
 * horizontal motion.
 */
using UnityEngine;

public class purchasable_item : Interactable
{
	public NPCVoiceType textVoiceType;
	public string text_to_display;
	public float text_duration = 3;
	public bool IsMerchant = true;
	public GameObject Destination;
	public Cutscene_starter purchase_scene;
	public UpgradeType UpgradeToPurchase;
	
	public const string COST_STRING = "_COST_";
	public const string AMOUNT_STRING = "_AMT_";

	private void Start()
	{
		// Only merchant items are hidden when switches fail.
		if (IsMerchant && !switchesOk())
		{
			gameObject.SetActive(false);
		}
	}

	public override bool CanInteract()
	{
		// No purchase can start while a cutscene is running.
		if (GlobalStats.globstats.cutscene_is_ON)
		{
			return false;
		}
		return base.CanInteract();
	}

	public override void OnEnterNearby()
	{
		if (!text_to_display.IsEmpty())
		{
			string text = LocalizationManager.GetLocalizedText(text_to_display, getSource());
				
			// Placeholders such as COST_STRING and AMOUNT_STRING are left for the upgrade to fill
			// in.
			text = UpgradeToPurchase.FillInText(text);
				
			Text_manager voice = CanvasWorld.Instance.GetAvailableVoice(textVoiceType.NPCName);

			voice.DisplayText(text, this.text_duration,
				animateText: true,
				loot: false,
				preLocalized: true, textVoiceType);

			voice.transform.SetPosition2D(Destination.transform.position);
		}
		if (!GlobalStats.globstats.cutscene_is_ON && switchesOk() && PlayerReference.PlayerScript.control)
		{
			GlobalEvents.SendEvent(new GoldChangedEvent(0, true));
		}
	}

	public override void OnExitNearby()
	{
		
	}

	public override void OnInteract()
	{
		purchase_scene.isON = true;
		PlayerReference.PlayerScript.control = false;
		PlayerReference.PlayerScript.rigi.velocity = new Vector2(0, PlayerReference.PlayerScript.rigi.velocity.y);
	}

    private string getSource()
    {
        return null;
    }
}
