/*
 * Listens for bossspawn and boss_dead events. A spawn hides the minimap and shows the primary
 * group, or the secondary group for a secondary boss, binding each bosshealth in it to the boss's
 * NPCID. A death hides both groups and restores the minimap. In both cases the optional
 * OnBossStateChangedCallback runs last.
 */
using UnityEngine;

public class bosshealth_controller : MonoBehaviour {

	public bosshealth[] skull_list;
	public bosshealth[] SecondarySkullList;

	public GameObject skull_group;
	public GameObject SecondarySkullGroup;

	public GameObject minimap;
    public OnBossStateChangedDelegate OnBossStateChangedCallback;

    // Use this for initialization
    void Start () {
		GlobalEvents.Listen("bossspawn", this, OnBossSpawn);
		GlobalEvents.Listen("boss_dead", this, OnBossDeath);
	}

	void OnBossSpawn (EventNotifier.Event e){
		minimap.SetActive (false);
		bossspawn_event lBossSpawnEvent = e as bossspawn_event;
		NPCID lBossId = lBossSpawnEvent.boss_object.GetComponent<NPCID>();
		// A secondary spawn leaves the primary group as it is, so both bars can show at once.
		if (!lBossSpawnEvent.IsSecondary) {
			startSkullGroup (skull_group, skull_list, lBossId);
		} else {
			startSkullGroup (SecondarySkullGroup, SecondarySkullList, lBossId);
		}
		if(OnBossStateChangedCallback != null) OnBossStateChangedCallback();
	}

	void OnBossDeath (EventNotifier.Event e){
		skull_group.SetActive (false);
		SecondarySkullGroup.SetActive (false);
		minimap.SetActive (true);
		if(OnBossStateChangedCallback != null) OnBossStateChangedCallback();
	}

	private void startSkullGroup (GameObject skullGroup, bosshealth[] skullList, NPCID bossId)
	{
		skullGroup.SetActive (true);
		for (int i=0;i<skullList.Length;i++) {
			skullList [i].ShowForBoss (bossId);
		}
	}
    
    public delegate void OnBossStateChangedDelegate();
}
