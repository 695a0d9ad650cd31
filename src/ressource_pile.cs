/*
 * Refills a resource while the player stands in this trigger: if the inventory holds less than the
 * hero's cap for ressource_type, it shows a localized pickup line one unit above the player,
 * acquires the item up to the cap and plays the recharge sound.
 */
using UnityEngine;

public class ressource_pile : MonoBehaviour, IPausable
{

	public ItemType ressource_type;

	public AudioClip recharge;

	public NPCVoiceType lootVoice;

	public string PickupText = "_NAME_ recharged";
	public const float LOOT_TEXT_DURATION = 1.3f;

	private void OnTriggerStay2D(Collider2D target)
	{
		// This runs on every physics step the player stays inside, so the text and sound repeat
		// whenever the count is below the cap.
		if (target.tag == "Player" && PlayerReference.GameObject.GetComponent <InventoryController>().GetQuantity(ressource_type.name) < GlobalStats.globstats.HeroStats.MaxQuantity[ressource_type.MaxQuantityType])
		{
			string str = LocalizationManager.GetLocalizedText(PickupText, getSource());
			str = str.Replace("_NAME_", LocalizationManager.GetLocalizedText(ressource_type.name, getSource()));
			Text_manager tm = CanvasWorld.Instance.GetAvailableVoice(lootVoice.NPCName);
			tm.DisplayText(str, LOOT_TEXT_DURATION, false, true, true, lootVoice, null);
			PlayerReference.GameObject.GetComponent <InventoryController>().AcquireItem(this.ressource_type.name, GlobalStats.globstats.HeroStats.MaxQuantity[this.ressource_type.MaxQuantityType], true);
			base.GetComponent<AudioSource>().PlayOneShot(this.recharge, 0.92f * AudioSfxController.GetSfxVolume());
			tm.transform.SetPosition2D(PlayerReference.Transform.position.x, PlayerReference.Transform.position.y + 1f);
		}
	}

	/// <summary>
	/// Always returns null, and both localization calls pass this as their source argument.
	/// </summary>
	private string getSource()
    {
		return null;
    }
}
