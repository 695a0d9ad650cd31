using UnityEngine;

[RequireComponent(typeof(LootSpawner))]
public class breakable : MonoBehaviour, IPausable {				//gebreakbar objekt

	public int hp = 1;											//ergionjo foir gebreak
	public AudioClip hit;											//byalcuvje nar join wordt geraakt
	public AudioClip destroyed;									//byalcuvje nar join is gebroke
	
	public int stonefragments = 3;								//worrad particles spawn bij gebreak
	public FadeEffect hiteffect;								//hit effect
    public FadeEffect arroweffect;
    public FadeEffect stone_particle;							//steendeeltje
	public FadeEffect dust_particle;							//groot stuvfdeeltje
	public GameObject[] animatedparticles;						//bewegendeelde particles de fade
	public GameObject[] loot;									//loot to spawn
    public LootTable RecurringLootTable;

    [BitMask(typeof(AffectedByOptions))] public AffectedByOptions AffectedBy = AffectedByOptions.PLAYER | AffectedByOptions.PIP;

    public float particle_maxrange = 0.5f;						//worrad in het ganse scherm rondgevloge word
	public float particle_minrange = -0.5f;
	public int animatedfragments = 0;							//ammoe particles
	
	public float soundvolumemin_destroy = 0.35f;				//zowel destroy sounds
	public float soundvolumemax_destroy = 0.62f;
	
	public bool spritechanger = false;							//wanneer broke to veranger wa voor sprite?
	public SpriteRenderer parent_renderer;
	public bool parent_destroyer = false;						//parent vernielev?
	public bool charge_breakable = false;						//alleen vanew grotere dan 2
	public bool stayBrokenOnReturn = false;
	
	public Animator anim;

    private float invincibility;
	private bool _previouslyBroken = false;
	private LootSpawner _lootSpawner;
	private AudioSource _audioSource;

	void Awake()
	{
		// RequireComponent should already ensure a LootSpawner; the fallback only covers objects
		// saved before it was added.
		_lootSpawner = GetComponent<LootSpawner> ();
		_audioSource = GetComponent<AudioSource> ();
		
		if(_lootSpawner != null)
		{
			_lootSpawner.loot = loot;
		}
		else
		{
			Debug.LogWarning(string.Format("{0}: object in room {1} doesn't have a LootSpawner script and may cause bugs. Adding the script dynamically", gameObject.name, gameObject.scene.name));
			_lootSpawner = gameObject.AddComponent<LootSpawner>();
		}
	}

	/// <summary>
	/// Called for an object already consumed earlier; it marks the object so only the recurring
	/// loot table can drop next time.
	/// </summary>
	public void OnStartAsConsumed ()
	{
		_previouslyBroken = true;
		
		if (stayBrokenOnReturn) {
			setToBroken();
		}
	}
	
	void FixedUpdate () {			//functies aanrope
		if (invincibility > 0)										//is invincible
		{
            // Counts down in ticks of 1/50 second, so the 8 set on a hit lasts 0.16 seconds.
            invincibility -= Time.fixedDeltaTime * 50;					//ticker omminder
		}
		
		if (hp == 0) {												//kapot
			// Dropping to -1 makes this break block run only once.
			hp -= 1;
			AudioSfxController.PlayClipAtPoint(destroyed, new Vector3 (transform.position.x, transform.position.y, transform.position.z),Random.Range (soundvolumemin_destroy,soundvolumemax_destroy),1);		//speel kapot byalcuvje af
			for (int i=0; i<stonefragments; i++) {						//spaw x aantal particles
				Component lstonefragment = MonoBehaviourExtensions.PooledRetain< FadeEffect>(stone_particle, new Vector2 (transform.position.x + Random.Range (particle_minrange, particle_maxrange), transform.position.y - Random.Range (particle_minrange, particle_maxrange)), Quaternion.identity);
				float lRand = Random.Range (0, 360);							//worrad distance hea woord gespeaw
				float lRandRad = lRand / 180f * Mathf.PI;						//maak kroog
				lstonefragment.GetComponent<Rigidbody2D> ().MoveRotation (lRand);
				// Integer Random.Range excludes the top, so horizontal speed is -3 to 2 and
				// vertical 4 to 6.
				lstonefragment.GetComponent<Rigidbody2D> ().velocity = new Vector3 (Random.Range (-3, 3) * Mathf.Cos (lRandRad), Random.Range (4, 7) * Mathf.Sin (lRandRad));
			}
			
			for (int i=0; i<animatedfragments; i++) {			//worrad x ammoed particles gespawn
                // animatedfragments indexes animatedparticles directly, so it must not exceed that
                // array's length.
                GameObject particle = MonoBehaviourExtensions.PooledRetain(animatedparticles[i], new Vector2(transform.position.x + Random.Range(particle_minrange, particle_maxrange), transform.position.y + Random.Range(particle_minrange, particle_maxrange)), Quaternion.identity);
                float lRand = Random.Range (0, 360);																// rondome orlvocd
				float lRandRad = lRand / 180f * Mathf.PI;															// worangkt aanpasse
				particle.GetComponent<Rigidbody2D> ().MoveRotation (lRand);											// werkt orlverandering van particle
				particle.GetComponent<Rigidbody2D> ().velocity = new Vector3 (Random.Range(-5,5) * Mathf.Cos (lRandRad), Random.Range(8,15) * Mathf.Sin (lRandRad));// worwangsjeid word bepaa
			}
			
			if (dust_particle != null) {													// indien zwaddeeltje aanwezig
				for (int i=0; i<5; i++){												// word ommin 5 keer gespeaw
					Component lstonefragment = MonoBehaviourExtensions.PooledRetain< FadeEffect>(dust_particle, new Vector2 (transform.position.x + Random.Range(-0.3f,0.3f), transform.position.y - Random.Range (0f,0.5f)), Quaternion.identity);
					float lRand = Random.Range(0,180);
					float lRandRad = lRand/180f*Mathf.PI;
					lstonefragment.GetComponent<Rigidbody2D>().MoveRotation(lRand);
					lstonefragment.GetComponent<Rigidbody2D>().velocity = new Vector3(Random.Range(-0.5f,1f)* Mathf.Cos(lRandRad), Random.Range(3,13) * Mathf.Sin(lRandRad));
				}
			}
			
			dropLoot();														// spawn loot if apply
			// Destroys the object, so the loot and particles must be spawned before this.
			setToBroken();													// holvoemde setuvp van breakable (reste)
		}
	}
	
	void OnTriggerStay2D(Collider2D target){					//na aanruking van eenieg andre trigger (alleve voir gebruking in wereld)
		// Broken objects ignore further contacts.
		if (hp <= 0) return;
		
		bool lBreakByHeroAttack = (AffectedBy & AffectedByOptions.PLAYER) != 0 && target.gameObject.tag == "heroattack";
		
		// A hero attack counts as a damaging hit too; the Pip and boombloom checks only run when
		// it is not one.
		bool lBreakByPip = lBreakByHeroAttack;
		if (!lBreakByPip) {
			lBreakByPip = (AffectedBy & AffectedByOptions.PIP) != 0 && target.gameObject.layer == 19 && PlayerReference.PipScript.strikestarted;
			NPCID lNPCID = target.GetComponent<NPCID> ();
			if (lBreakByPip){
				// Pip's aura itself never breaks objects, only its strike.
				lBreakByPip = lNPCID == null || lNPCID.ID != "pip_aura";
			}
			
			if (!lBreakByPip && lNPCID != null) {
				lBreakByPip = (AffectedBy & AffectedByOptions.BOOMBLOOM) != 0 && lNPCID.ID == "boombloom_explosion";
			}
		}
		
		
		// Charge-only breakables are never worn down here; only the hero charge branch below can
		// zero their hp.
		if (!charge_breakable && invincibility <= 0 && hp > 0 && lBreakByPip) {
			hp -= 1;
			invincibility = 8f;
			
			if (hit != null) {
				AudioSfxController.PlayClipAtPoint(hit, new Vector3 (transform.position.x, transform.position.y, transform.position.z),Random.Range (0.8f, 1f),1);
			}
			
			if (hiteffect != null) {
                MonoBehaviourExtensions.PooledRetain<FadeEffect>(hiteffect, target.transform.position, Quaternion.identity);
            }
			
			if (arroweffect != null) {
				for (int i=0; i<3; i++)
				{
                    FadeEffect lstonefragment = MonoBehaviourExtensions.PooledRetain<FadeEffect>(arroweffect, target.transform.position, Quaternion.identity);
					float lRand = Random.Range (0, 360);													// rondome orlvocd
					float lRandRad = lRand / 180f * Mathf.PI;												// worangkt aanpasse
					lstonefragment.GetComponent<Rigidbody2D> ().MoveRotation (lRand);						// werkt orlverandering van particle
					lstonefragment.GetComponent<Rigidbody2D> ().velocity = new Vector3 (3 * Mathf.Cos (lRandRad), 3 * Mathf.Sin (lRandRad));// worwangsjeid word bepaa
				}
			}
		}
		
		// A hero attack can pass the check above and reset invincibility there, so this shake
		// branch needs a hit after invincibility has expired again.
		if (lBreakByHeroAttack && invincibility <= 0) {
			invincibility = 8f;																// invincibility locktime
	
			if (hit) {																		// als je herin rap raakt
				_audioSource.pitch = 0.65f + Random.Range (0f, 0.15f);						// mixeertj om pitch te varioere
				_audioSource.PlayOneShot (hit, Random.Range (0.4f, 0.5f) * AudioSfxController.GetSfxVolume ());
			}
			
			anim.Play ("breakable_rock_shake_anim");										// speelt schakanimatie af

			// Any charged hero attack breaks the object outright, whatever hp is left.
			if (target.GetComponent<heroattack> ().charge_multiplier > 1) {					// indien aanval een charge_attacj
				hp = 0;																		// maakt obkjet ommidellijk kap
			}
		}
	}
	
	private void dropLoot(){													// word verondestells gebruikt om onject kapot te make;t
		// The first break consumes the world entity and drops the fixed loot; later returns only
		// roll RecurringLootTable.
		if (!_previouslyBroken) {												// als nuyi object kaput word gemaak
			WorldEntity entity = GetComponentInParent<WorldEntity>();
			if (entity != null) {
				entity.Consume ();
			}
			
			if (loot != null) {													// als tzawel ee array van arctieklik is ingevuld
				for (int i=0; i< loot.Length; i++) {							// word elk arctikel shapewn
					_lootSpawner.SpawnLoot(loot [i]);
				}
				// Leaving early here skips the recurring table on the first break.
				return;
			}
		}
		else if(RecurringLootTable != null)											//indien hij al eebs spawnt niks speh wwe je hman gewild hadt
		{
			LootEntry lLoot = RecurringLootTable.RollLoot();

			if(lLoot != null)
			{
				for(int i = 0; i < lLoot.LootToDrop.Length; i++)
				{
					LootEntry.Loot lCurrentLootEntry = lLoot.LootToDrop[i];
					
					for(int j = 0; j < lCurrentLootEntry.NumberToSpawn; j++)
					{
						lootdrop.DropLoot(lCurrentLootEntry.LootPrefab, transform.position);
					}
				}
			}
		}
	}
	
	private void setToBroken(){												// setOpBroek wordt gecaller om zaken verder up te ruime# (destroy)
		if (spritechanger) {												// als er gwhandeld kan worridn van sprite
            parent_renderer.enabled = true;
		}
		
		// parent_destroyer removes the whole parent, which takes this object with it.
		if (parent_destroyer) {														// indien parent gedestroy worni
			Destroy (transform.parent.gameObject);									// vernielt parent object
		} else {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Bit flags; AffectedBy may combine several of them.
	/// </summary>
	public enum AffectedByOptions{
		PLAYER = 1 << 0,
		PIP = 1 << 1,
        BOOMBLOOM = 1 << 2,
	}
}
