/*
 * Runs a timed break sequence from FixedUpdate. As break_timer passes each step_break_time entry
 * in turn, the matching enable_object_list object is switched on with a sound and a few particles.
 * Past 5.8 seconds it fires one flashEvent, bursts 20 particles, plays the broken animation,
 * destroys the children and sets the ancientblobdead switch. The object then sinks until y reaches
 * -2.2.
 */
using UnityEngine;

public class blobboss_breakscene : MonoBehaviour, IPausable {
	private float break_timer = 0;

	public float[] step_break_time;
	public GameObject[] enable_object_list;
	public AudioClip breaksound;
	private bool has_flashed = false;
	private int i;
	private Animator anim;

	public FadeEffect dustparticle;

	// Use this for initialization
	void Start () {
		i = 0;
		anim = GetComponent<Animator> ();
	}
	
	void FixedUpdate () {
		break_timer += Time.fixedDeltaTime;
		// At most one step fires per physics tick, in array order; enable_object_list needs at
		// least as many entries as step_break_time.
		if (i < step_break_time.Length && break_timer >= step_break_time[i]) {
			enable_object_list[i].SetActive(true);
			AudioSfxController.PlayClipAtPoint(breaksound, PlayerReference.Transform.position, 1f);
			i += 1;
			// The integer Random.Range excludes its upper bound, so each step spawns 2 or 3
			// particles.
			OnParticle (Random.Range(2,4));
		}

		if (break_timer > 5.8f && !has_flashed) {
			has_flashed = true;
			GlobalEvents.SendEvent (new flashEvent ());
			OnParticle (20);
			anim.Play ("brokenrune_anim");
			// Destroy takes effect at the end of the frame, so childCount stays fixed here and
			// indexing by x reaches every child.
			for (int x=0;x<transform.childCount;x++)
			{
                Destroy(transform.GetChild(x).gameObject);
				GlobalStats.SetSwitchState ("ancientblobdead", true);
			}
		}

		if (anim.GetCurrentAnimatorStateInfo (0).IsName ("brokenrune_anim") && transform.position.y > -2.2f) {
			transform.position = new Vector2 (transform.position.x, transform.position.y - 0.025f);
		}
	}

	void OnParticle(int particles) {
		for (int x=0;x<particles;x++) {
			Component lstonefragment = Instantiate (dustparticle, new Vector2 (transform.position.x + Random.Range (-0.3f, 0.3f), transform.position.y - Random.Range (0f, 0.5f)), Quaternion.identity);
			float lRand = Random.Range (0, 180);
			float lRandRad = lRand / 180f * Mathf.PI;
			lstonefragment.GetComponent<Rigidbody2D> ().MoveRotation (lRand);
			lstonefragment.GetComponent<Rigidbody2D> ().velocity = new Vector3 (Random.Range(-4.5f,4.5f) * Mathf.Cos (lRandRad) * 3f, Random.Range(8, 13) * Mathf.Sin (lRandRad));
		}
	}
}
