/*
 * Spawns monster_amount copies of monster_type at a random X within x_pos_range, one per timer
 * interval, and passes each to OnSpawnCallback. It can close itself when empty, and any boss_dead
 * event destroys it.
 */
using System;
using UnityEngine;

public class monsterportal : MonoBehaviour, IPausable {

	public GameObject monster_type;
	public int monster_amount;

	public bool auto_close;

	public float default_spawn_timing;
	public float spawn_timing_randomness;
	public float spawn_timing;
	public float x_pos_range;

	public GameObject FX_obj;
	public GameObject Shadow_obj;

	public AudioClip woom;

	private Animator anim;

    public delegate void OnSpawnDelegate(GameObject spawned);
    public OnSpawnDelegate OnSpawnCallback;

	// Use this for initialization
	void Start () {
		anim=GetComponent<Animator>();

		// GlobalStats.ORDER++ gives each portal a higher sorting order; the shadow draws 4 above
		// it and the FX 7 above.
		GetComponent<SpriteRenderer>().sortingOrder=GlobalStats.ORDER++;
		FX_obj.GetComponent<SpriteRenderer>().sortingOrder=GetComponent<SpriteRenderer>().sortingOrder+7;
		Shadow_obj.GetComponent<SpriteRenderer>().sortingOrder=GetComponent<SpriteRenderer>().sortingOrder+4;

		GlobalEvents.Listen("boss_dead",this,onBossDead);

		// The first spawn comes after 1 second, whatever default_spawn_timing is.
		spawn_timing=1;
	}
	
	void FixedUpdate () {
		if(spawn_timing>0) {
			spawn_timing-=Time.fixedDeltaTime;
		}
		if(monster_amount>0&&spawn_timing<=0) {
			// Example: a default of 2 and randomness of 0.5 put the next spawn 2 to 2.5 seconds
			// away.
			spawn_timing=default_spawn_timing+UnityEngine.Random.Range(0,spawn_timing_randomness);
			monster_amount--;
			GameObject spawned = Instantiate(monster_type,new Vector2(UnityEngine.Random.Range(transform.position.x-x_pos_range,transform.position.x+x_pos_range),transform.position.y),Quaternion.identity);
            if (OnSpawnCallback != null)
                OnSpawnCallback(spawned);
		}
		// Closing waits for one more interval to run out after the final spawn.
		if(spawn_timing<=0&&monster_amount==0&&auto_close) {
			OnClosePortal();	
		}
	}

	void OnClosePortal() {
		anim.Play("monster_portal_close_anim");
	}

	void onBossDead(EventNotifier.Event e) {
		Destroy(gameObject);
	}

	void OnWoomSound() {
		gameObject.GetComponent<AudioSource>().pitch=0.9f+UnityEngine.Random.Range(0f,.2f);
		gameObject.GetComponent<AudioSource>().PlayOneShot(woom,1*AudioSfxController.GetSfxVolume());
	}
}
