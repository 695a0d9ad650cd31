using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ScriptableObjectArchitecture;

public class health : MonoBehaviour {
	public Image[] heartlist;
	public List<Image> hpbars;
	public GameObject PotionIndicator;

	// heart pixel controls
	public int PixelsPerHeart = 13;
	public float PixelsAnimPerDecreaseFrame = 1.0f;
	public float PixelsAnimPerIncreaseFrame = 1.0f;

	private float _trackedHp;
	/// <summary>
	/// HP represented by one pixel of a heart at full Defense.
	/// </summary>
	private float HpPerPixel
	{
		get
		{
			return GlobalStats.globstats.HeroStats.Defense / (float)PixelsPerHeart;
		}
	}
	private int _intervalT;
	private const int CHECK_POTION_INTERVAL = 8;

	// Use this for initialization
	void Start () 
	{
		hpbars = new List<Image>();
        _trackedHp = GlobalStats.globstats.HeroStats.CurrentLife;
	}


	void FixedUpdate()
	{
        // One heart image is added per physics step until the count matches NumHearts. Extra
        // hearts beyond heartlist only log an error.
        if (hpbars.Count < GlobalStats.globstats.HeroStats.NumHearts)
        {
            if (hpbars.Count >= heartlist.Length)
            {
                Debug.LogError("We don't have enough heart visuals in the UI to display the players health! hpbar count = " + hpbars.Count + ", heartlist length = " + heartlist.Length + ", player num hearts = " + GlobalStats.globstats.HeroStats.NumHearts);
            }
            else
            {
                hpbars.Add(heartlist[hpbars.Count]);
            }
        }

        var hp = GlobalStats.globstats.HeroStats.CurrentLife;
        var basehp = GlobalStats.globstats.HeroStats.MaxLife;

        var animPerFrame = hp > _trackedHp ? PixelsAnimPerIncreaseFrame : PixelsAnimPerDecreaseFrame;
        // Displayed HP eases toward real HP by a set number of pixels per step, so changes animate
        // instead of jumping.
        _trackedHp = MathExtensions.Approach(_trackedHp, hp, HpPerPixel * animPerFrame);

        setHpVisual(Mathf.RoundToInt(_trackedHp), basehp);

		// Potion sprite should be active if I have a potion available for the current world I'm in and the
		//   health potion indicator is set to be active for the current level
		_intervalT--;
		if(_intervalT <= 0) {
			_intervalT = CHECK_POTION_INTERVAL;
			PotionIndicator.SetActive(SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.HealthPotion, RoomLoadingManager.GetCurrentWorldName()) > 0
										&& GlobalStats.GetSwitchState("health_potion_on", true));
		}
	}

	/// <summary>
	/// Max HP is split across hearts, each taking the remainder divided by the hearts left, so
	/// rounding leftovers go to later hearts. Max 10 over 3 hearts gives 3, 4, 3. A partial heart's
	/// fill is snapped to whole pixels.
	/// </summary>
	private void setHpVisual(int hp, int maxHp)
	{
		int maxAccounted = 0;
		for (int i=0; i<hpbars.Count; i++)
		{
			int heartMax = Mathf.RoundToInt((maxHp - maxAccounted) / (float)(hpbars.Count - i));	// heart segment total HP capacity
			int heartMaxAccounted = maxAccounted;																	// max hp accounted for by lower hearts
			int nextHeartMaxAccounted = (maxAccounted + heartMax);  												// max hp accounted for by lower hearts and current heart

			if (hp > heartMaxAccounted)
			{
				if (hp < nextHeartMaxAccounted)
				{
                    var hpCurrentHeart = Mathf.RoundToInt((hp - heartMaxAccounted) / (float)(nextHeartMaxAccounted - heartMaxAccounted) * PixelsPerHeart);
					hpbars[i].fillAmount = hpCurrentHeart / (float)PixelsPerHeart;
				}
				else
				{
					hpbars[i].fillAmount = 1f;
				}
			}
			else
			{
				hpbars[i].fillAmount = 0f;
			}
			maxAccounted += heartMax;
		}
	}
}
