/*
 * Event named monsterkill that carries the killed monster's GameObject and two flags: whether the
 * hero or a companion hit it, and whether the hero downed it.
 */
using UnityEngine;

public class monsterkill : EventNotifier.Event {
	public const string NAME = "monsterkill";
	
	public GameObject monsterid;
    public bool HitByHeroOrCompanion;
    public bool DownedByHero;

	public monsterkill( GameObject killedmonster, bool hitByHeroOrCompanion, bool downedByHero ) {
		Name = NAME;
        monsterid = killedmonster;
        HitByHeroOrCompanion = hitByHeroOrCompanion;
        DownedByHero = downedByHero;
	}
}
