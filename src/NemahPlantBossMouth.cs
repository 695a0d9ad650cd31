/*
 * Kills any skeleton NPC on the body layer that touches the mouth while the parent plant is not
 * dying. It marks the skeleton as eaten and makes the plant choke. OnTriggerEnter2D forwards to
 * the stay handler, so contact on the first frame also counts.
 */
using UnityEngine;

public class NemahPlantBossMouth : MonoBehaviour, IPausable 
{
	public NPCNemahPlantBossBrain ParentBrain;
	
	private const string SKELETON_ID = "nemah_skeleton";
	private const int BODY_LAYER = 9;
	
	private void OnTriggerEnter2D(Collider2D target)
	{
		OnTriggerStay2D(target);
	}
	
	private void OnTriggerStay2D(Collider2D target)
	{
		if(target.gameObject.layer == BODY_LAYER && !ParentBrain.IsDying)
		{
			NPCID npcid = target.GetComponent<NPCID>();
			if(npcid != null)
			{
				if(npcid.ID == SKELETON_ID)
				{
					// Damage equal to the current life empties it in one hit.
					npcid.Damage(npcid.life, gameObject);
					NPCNemahBossSkeletonBrain skeletonBrain = target.GetComponent<NPCNemahBossSkeletonBrain>();
					if(skeletonBrain != null)
					{
						skeletonBrain.SetEaten();
					}
					ParentBrain.ChokeOnSkeleton();
				}
			}
		}
	}
}
