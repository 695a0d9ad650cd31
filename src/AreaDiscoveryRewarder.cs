/*
 * Gives a one-time discovery reward the first time the player touches this trigger. The reward is
 * XP, a saved key, a SecretDiscoveredEvent, a floating text line, a sound and a short music duck.
 * The key is built from the scene and object names, so Start turns the whole object off once that
 * key is saved. Both trigger callbacks go through handleCollision, which turns the collider off
 * after its first pass.
 */
using UnityEngine;

public class AreaDiscoveryRewarder : MonoBehaviour 
{
    public int XpAward = 100;
    public NPCVoiceType VoiceType;
    public AudioClip DiscoverySound;
    public bool IsSecret = true;
    public string TextDiscovery;
    public float MusicFadeOutTime;
    public float MusicVolumeMultiplier = 0.45f;
    public float MusicFadeBackInTime = 0.25f;
    public float MusicVolumeMultiplierDuration = 2.4f;

    private const string XP_FORMAT = "{0}\n+{1} XP";

	private bool _activated;
	/// <summary>
	/// Example: an object "Cave" in scene "Level1" gives "Level1_Cave", so two objects with the
	/// same name in one scene share one key.
	/// </summary>
	private string _discoveryKey { get { return gameObject.scene.name + "_" + gameObject.name; } }

	void Start()
	{
		if (SaveData.DataLoaded)
		{
            if (SaveData.DeathPersistentKeys.ContainsKey(_discoveryKey))
            {
                _activated = true;
                gameObject.SetActive(false);
            }
		}
	}

	void OnTriggerEnter2D(Collider2D target)
	{
		handleCollision(target);
	}

	/// <summary>
	/// Stay keeps firing while the player is inside, so a player already in the trigger is still
	/// rewarded once SaveData.DataLoaded becomes true.
	/// </summary>
	void OnTriggerStay2D(Collider2D target)
	{
		handleCollision(target);
	}

	private void handleCollision(Collider2D target)
	{
        if (!_activated && SaveData.DataLoaded && target.tag == "Player")
        {
            // _activated is set even when the key is already saved, so later contacts return early
            // without any reward.
            _activated = true;
					
            string key = _discoveryKey;
            if (!SaveData.DeathPersistentKeys.ContainsKey(key))
            {
                GlobalStats.AwardXP(SaveData.HeroStats.Level + 2, XpAward, 1.3f);
                SaveData.DeathPersistentKeys.Add(key, true);
                GlobalEvents.SendEvent(new SecretDiscoveredEvent(IsSecret));

                Text_manager voice = CanvasWorld.Instance.GetAvailableVoice(VoiceType.NPCName);
                if (voice != null)
                {
                    string source = getSource();

                    // XP_FORMAT puts the discovery text on the first line and the amount on the
                    // second, e.g. XpAward 100 gives "<text>\n+100 XP".
                    voice.DisplayText(string.Format(LocalizationManager.GetLocalizedText(XP_FORMAT, source), LocalizationManager.GetLocalizedText(TextDiscovery, source), XpAward), 1.3f, false, true, true, VoiceType);
                    AudioSfxController.Play2dSfx(DiscoverySound, 0.75f, AudioSfxController.SfxType.Unique);
                    MusicAudioSourceController.ApplyVolumeMultiplierForDuration(MusicVolumeMultiplier,
                        MusicFadeOutTime, MusicFadeBackInTime, MusicVolumeMultiplierDuration);

                    voice.transform.SetPosition2D(PlayerReference.Transform.position.x, PlayerReference.Transform.position.y + 1f);
                }
            }

            GetComponent<Collider2D>().enabled = false;
        }
	}

    private string getSource()
    {
        return null;
    }
}
