/*
 * Sets WithinRange on the parent NPC's NPCLongRangeParent while a collider on layer 10 is inside
 * this trigger.
 */
using UnityEngine;

public class hero_detector : MonoBehaviour 
{
	public GameObject mainobject;

    void OnTriggerEnter2D(Collider2D target)
    {
		if (target.gameObject.layer == 10)
        {
			mainobject.GetComponent<NPCLongRangeParent>().WithinRange = true;
		}
    }

    void OnTriggerExit2D(Collider2D target)
    {
        if (target.gameObject.layer == 10)
        {
			mainobject.GetComponent<NPCLongRangeParent>().WithinRange = false;
		}
    }
}
