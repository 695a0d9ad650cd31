/*
 * Once activated, takes a single hero attack hit: it sets the kill switch, plays its hit-stun
 * visual toward the attacker and starts the final death cutscene.
 */
using UnityEngine;

public class CutsceneDrakeHitReceiver : MonoBehaviour, IPausable
{
    public Cutscene_starter FinalDeathCutscene;
    public string DrakeKilledSwitch = "drake_killed";

    /// <summary>
    /// _activated blocks all hits until ActivateHitReceiver is called; _dead lets the hit register
    /// only once.
    /// </summary>
    private bool _activated;
    private bool _dead;
    
    public void ActivateHitReceiver()
    {
        _activated = true;
    }

    /// <summary>
    /// Handling Stay as well as Enter catches attacks that were already overlapping when the
    /// receiver was activated.
    /// </summary>
    private void OnTriggerStay2D(Collider2D target)
    {
        triggerHelper(target);
    }

    private void OnTriggerEnter2D(Collider2D target)
    {
        triggerHelper(target);
    }

    private void triggerHelper(Collider2D target)
    {
        if (_activated && !_dead && target.tag == "heroattack")
        {
            //Get the attack casting script
            HeroAttackInterface hit = target.GetComponentInParent<HeroAttackInterface>();
			
            //Make sure the hit is coming from a valid hero attack
            if (hit != null)
            {
                _dead = true;
                GlobalStats.SetSwitchState(DrakeKilledSwitch, true, gameObject);
                GetComponent<HitStunVisualizer>().OnHitStun((hit as MonoBehaviour).gameObject, true);

                FinalDeathCutscene.StartManually();
            }
        }
    }
}
