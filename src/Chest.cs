using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

//this script handles chest behaviour; when hit by a hero attack a closed chest opens, plays its effects and spawns its loot
//while the chest touches ground or props it counts as buried for a short time and can't be opened

[RequireComponent(typeof(LootSpawner))]
public class Chest : MonoBehaviour, IPausable {

    private bool opened;
    public AudioClip open;
    public FadeEffect hit;
    public FadeEffect arrowhit;
    public GameObject[] loot;
    public bool Invulnerable;
    public bool IgnoreChestDetection = false;
    public bool IgnoreChestCompletion = false;
    private float buried;

    private Timer _upgradeRespawnTimer;

    private const string OPEN_ANIM = "chest_open_anim";
    private const float UPGRADE_RESPAWN_DELAY = 0.001f;

    private LootSpawner _lootSpawner;

    private bool _startAsConsumed = false;

void Awake()
	{
        _lootSpawner = GetComponent<LootSpawner>();
        if (_lootSpawner != null)
        {
            _lootSpawner.loot = loot;
        }
        else
        {
            // The component is added at runtime when missing, but its loot array is then never
            // assigned here, so loot must reach it some other way.
            Debug.LogWarning(string.Format("{0}: object in room {1} doesn't have a LootSpawner script and may cause bugs. Adding the script dynamically", this.name, this.gameObject.scene.name)); ;
            _lootSpawner = gameObject.AddComponent<LootSpawner>();
        }

        // Only chests that still start closed listen for room switches; a chest already opened
        // cannot trigger detection.
        if (!opened && !IgnoreChestDetection)
		{
            GlobalEvents.Listen("POST_ROOM_SWITCH", this, onEnteredRoom);
        }
    }

    private void onEnteredRoom(EventNotifier.Event e)
	{
        //if we haven't opened this chest, if we have chest detection, and if we don't have the toggle turned off, broadcast an event for anything that listens for that!
        if (!opened && SaveData.GetTotalUpgradeCount(UpgradeType.UpgradeCategory.ChestDetection) > 0 && GlobalStats.GetSwitchState("chest_detection_on", true))
        {
            IntegerVector? offset = RoomLoadingManager.GetRoomOffsetForObject(transform);
            //only buzz if in the same room (or in the process of switching rooms)
            if (!offset.HasValue)
			{
                // The ChestDetectionEvent name "CHEST_DETECTION" is what ChestDetector listens
                // for.
                GlobalEvents.SendEvent(new ChestDetectionEvent(), true);
            }
        }
    }

    #region "BEING OPENED"
    /// <summary>
    /// Consumed chests may be enabled again after being reloaded, so they are reset to the open
    /// pose each time.
    /// </summary>
    void OnEnable() //used for behaviour of consumed chests
    {
        if (_startAsConsumed)
        {
            setToOpen();
        }
    }

    public void OnStartAsConsumed()
    {
        _startAsConsumed = true;
        setToOpen();
    }

    /// <summary>
    /// Removing the Animator after the open animation keeps later state changes from replaying it
    /// and leaves the final frame in place.
    /// </summary>
    void OnOpenComplete()
	{
        Animator animator = GetComponent<Animator>();
        if (animator != null)
		{
            Destroy(animator);
        }
	}
    #endregion

    #region pausable pattern
    void FixedUpdate()
    {
        if(buried > 0)
        {
            buried = buried - Time.fixedDeltaTime;
        }
    }
    #endregion

    #region OPENING COLLIDER INTERACTIONS
    void OnTriggerEnter2D(Collider2D target)
	{
		if (!Invulnerable) {
			//sets the chest to be in open status and spawns loot; only if the opening collider comes in contact with the arrow
			if (target.gameObject.tag == "heroattack") {
				//if chest is closed, not buried and triggered by an arrow, it opens
				if (!opened && buried <= 0) {
					setToOpen();

					// Marking the chest consumed before the achievement check lets that check
					// count this chest.
					WorldEntityHelpers.Consume(this);
					EntityTracker.CheckChestsAchievement();

					AudioSfxController.PlayClipAtPoint(open, new Vector3(transform.position.x, transform.position.y, transform.position.z), 0.75f);

					//fades in a hit effect, spawns a few particles and spawns the loot
					hit.PooledRetain(transform.position, Quaternion.identity);

					
					// Three hit particles are thrown in random directions; with fixedDeltaTime
					// 0.02 the speed is 60 * 0.02 = 1.2 units per second.
					for (int i = 0; i < 3; i++) {

						FadeEffect arrowC = arrowhit.PooledRetain(transform.position, Quaternion.identity);

						float rand = UnityEngine.Random.Range(0, 360);
						// Converts degrees to radians for Cos and Sin, e.g. 90 becomes PI/2.
						float randRad = rand / 180 * Mathf.PI;

						Rigidbody2D rg2d = arrowC.GetComponent<Rigidbody2D> ();
						// The sprite rotation uses the same angle as the velocity so each particle
						// faces its flight direction.
						rg2d.MoveRotation (rand);
						rg2d.velocity = new Vector3(60 * Mathf.Cos (randRad) * Time.fixedDeltaTime, 60 * Mathf.Sin (randRad) * Time.fixedDeltaTime);
					}

					// One SpawnLoot call per entry; an empty loot array opens the chest with no
					// drops.
					for (int i = 0; i < loot.Length; i++) {
                        _lootSpawner.SpawnLoot(loot[i]);
                    }
                }


			}
		}
	}

	void OnTriggerStay2D(Collider2D target) {
		if (gameObject.GetComponent<CircleCollider2D> ().IsTouchingLayers (LayerMask.GetMask ("Ground")) || gameObject.GetComponent<CircleCollider2D> ().IsTouchingLayers (LayerMask.GetMask ("prop"))) {
			// Refreshed every physics step while touching, so the chest stays unopenable until 0.3
			// seconds after contact ends.
			buried = .3f;
		}

	}



    #endregion

    private void setToOpen()
	{
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().Play(OPEN_ANIM);
        }
        // Set after the animation starts; both opening paths depend on this flag to stop a second
        // opening.
        opened = true;
    }
}
