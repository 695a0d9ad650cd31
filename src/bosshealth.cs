/*
 * Draws a boss's life across the heartlist images. ShowForBoss binds the NPCID and resets the
 * shown value to zero. Each FixedUpdate then steps that value toward the boss's current life by
 * the increase or decrease rate, so the bar fills and drains gradually.
 */
using UnityEngine;
using UnityEngine.UI;

public class bosshealth : MonoBehaviour {

	public Image[] heartlist;
    public int PixelsPerHeart = 12;
    /// <summary>
    /// Gives the life worth one fill pixel; for example, maxlife 72 with 3 hearts of 12 pixels
    /// gives 2.
    /// </summary>
    private float HpPerPixel => (float)boss_monster.maxlife / (PixelsPerHeart * heartlist.Length);
    public float PixelsAnimPerDecreaseFrame = 1f;
    public float PixelsAnimPerIncreaseFrame = 1f;

    [SerializeField, ReadOnly] private NPCID boss_monster;
    private float _trackedHp;

	public void ShowForBoss(NPCID bossId)
	{
        boss_monster = bossId;
        _trackedHp = 0;
        setHpVisual(0, bossId.maxlife);
    }

    void FixedUpdate()
	{
        int actualHp = boss_monster.life;
        int maxHp = boss_monster.maxlife;

        float pixelsAnimPerFrame = actualHp > _trackedHp ? PixelsAnimPerIncreaseFrame : PixelsAnimPerDecreaseFrame;
        _trackedHp = _trackedHp.Approach(actualHp, HpPerPixel * pixelsAnimPerFrame);
        setHpVisual(Mathf.RoundToInt(_trackedHp), maxHp);
    }

	private void setHpVisual(int hp, int maxHp)
	{
		int lCountedHealth = 0;
		
		for (int i = 0; i < heartlist.Length; i++) {
			// Splits the remaining life over the remaining hearts so rounding leftovers spread
			// out. For example, maxHp 10 over 3 hearts gives 3, then 3.5 rounded to even 4, then
			// 3.
			int lNumberOfBarsForHeart = Mathf.RoundToInt ((maxHp - lCountedHealth) / (float)(heartlist.Length - i));
			int lBeginningOfHeartHealth = lCountedHealth;
			int lEndOfHeartHealth = lCountedHealth + lNumberOfBarsForHeart;
			
			if (hp > lBeginningOfHeartHealth) {
				if (hp < lEndOfHeartHealth) {
					// Snaps a partly filled heart to whole pixels; for example, 1 of a heart's 3
					// life with 12 pixels gives 4, a fill of 4/12.
					int lClippedHp = Mathf.RoundToInt ((hp - lBeginningOfHeartHealth) / (float)(lEndOfHeartHealth - lBeginningOfHeartHealth) * PixelsPerHeart);
					heartlist[i].fillAmount = lClippedHp / (float)PixelsPerHeart;
				}
				else{
					heartlist[i].fillAmount = 1f;
				}
			}
			else{
				heartlist[i].fillAmount = 0f;
			}
			
			lCountedHealth += lNumberOfBarsForHeart;
		}
	}
}
