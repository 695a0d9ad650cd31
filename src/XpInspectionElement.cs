/*
 * A stat inspection element that also fills an XP bar with the hero's progress within the current
 * level.
 */
using UnityEngine;

public class XpInspectionElement : StatInspectionElement
{
	public override bool IsXp()
	{
		return true;
	}

	public override void Show()
	{
		base.Show();

		if ( SaveData.DataLoaded && ( SaveData.HeroStats.Level < GlobalStats.XPtable.Length ) )
		{
			float barCurrent = 0f;
			// The bar spans from the previous XPtable entry to the current one. For example, at
			// level 2 with a table of 100, 250, 450 and 300 XP, the bar shows 50 of 200.
			float barMax = ( SaveData.HeroStats.Level > 0 )
				? GlobalStats.XPtable[SaveData.HeroStats.Level] - GlobalStats.XPtable[SaveData.HeroStats.Level - 1]
				: GlobalStats.XPtable[SaveData.HeroStats.Level];
			barCurrent = Mathf.Clamp( ( SaveData.HeroStats.Level > 0 )
					? SaveData.HeroStats.XP - GlobalStats.XPtable[SaveData.HeroStats.Level - 1]
					: SaveData.HeroStats.XP, 
				0f, 
				barMax );

			XpBar.UpdateLength( barCurrent, barMax );
		}
	}

	public UIBar XpBar;
}
