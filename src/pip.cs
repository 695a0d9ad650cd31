/*
 * Drives the companion creature that trails the player on a spring joint. Each unpaused physics
 * step it tunes the spring, picks and pursues queued food, jitters its sprite, paces its wing
 * animation and opens a brief strike hitbox. Food enters per-priority lists through AddFood and
 * RemoveFood, and the highest-priority active item becomes the target; a firefly target is held
 * for an eat time and then a cooldown. Touching a stopped item's stink target launches a Bezier
 * strike path whose completion restores the small collider, while OnAnimStrike spawns hit effects
 * and destroys the item. Aura switching steps through AuraTypes, skipping locked entries, then
 * saves and broadcasts each change; Awake must run before Start, since changeToAura relies on the
 * dictionary and NPCID that Awake sets up.
 */
using UnityEngine;
using System.Collections.Generic;

public class pip : MonoBehaviour, IPausable {

	public const string PIP_TAG = "pip";
	public const string PIP_LAYER = "pip";

	public const string LIGHT_AURA_TAG = "lightaura";
	public const string FIRE_AURA_TAG = "fireaura";
	public const string ICE_AURA_TAG = "iceaura";

	public const string STRIKE_TARGET_TAG = "striketarget";

	public const string FOOD_TAG = "food";

	public Animator anim;

	public AnimatorOverrideController LightAuraAnimController;
	public AnimatorOverrideController FireAuraAnimController;
	public AnimatorOverrideController IceAuraAnimController;

	public float wingflapspeed;

	public player barbar;

	public AudioClip flap;
	public AudioClip squeak1;
	public AudioClip squeak2;
	public AudioClip chargesound;
	public AudioClip hitsound;
	public AudioClip criticalhitsound;

	public bool chasingfood;

	public float defaultspringdistance;
	public float defaultfrequency;

	public float brightlightduration;

	/// <summary>
	/// Multiplier on the light range while bright light lasts; FixedUpdate decays it and clamps it
	/// at 1.
	/// </summary>
	public float brightstrength = 1.0f;

	/// <summary>
	/// True from strike launch until the path tween completes; while it is set, FixedUpdate leaves
	/// the sprite facing alone.
	/// </summary>
	public bool strikestarted;

	public CircleCollider2D aura;
	public AuraVisualizer AuraVisual;
    public PipAuraType[] AuraTypes;
	public GameObject StrikeObject;

	public bool waitmode;

	public GameObject pipglow;

	public FadeEffect hiteffect;
	public FadeEffect hiteffect2;
    public FadeEffect hiteffect_criticalstrike;

	/// <summary>
	/// Seconds since the last strike began, counted down from 0.64 to 0. A new strike needs exactly
	/// 0, and the hitbox opens only within a window of this value.
	/// </summary>
	public float piprecoverfromcharge;

	public float FireflyEatTime = 0.5f;
    public float FireflyFoodCooldown = 2.0f;

    public CharacterSpeedVisualizer SpeedVisualizer;

	SpriteRenderer spriterenderer;

	/// <summary>
	/// Step counter for the sprite jitter cycle, advancing by 4 from 0 to 160.
	/// </summary>
	int xoscillation;

	SpringJoint2D pipspring;

	Rigidbody2D rigi;

	Transform targetstrikeposition;

	float pipreadytocharge;

    /// <summary>
    /// One list per FoodPriority below NumPriorities, indexed by the enum's int value; a higher
    /// index wins when a target is chosen.
    /// </summary>
    List<List<PipFood>> _currentFood;
    CircleCollider2D pipcollider2D;

    AudioSource audiosource;

    Timer _fireflyEatTime;
    Timer _fireflyFoodCooldown;
    /// <summary>
    /// The food last targeted. Cooldown ticking measures the distance to it, and TargetFood keeps
    /// being called on it while the firefly cooldown runs.
    /// </summary>
    MonoBehaviour _previousFood;

    NPCID _auraId;

    Dictionary<NPCID.Affinity, PipAuraType> _auraTypes;

    BezierPathTweener _strikeTweener;

    bool _paused;

    /// <summary>
    /// A single event instance is reused for every aura change, so its fields are overwritten on
    /// each send.
    /// </summary>
    AuraChangedEvent _auraChangedEvent;

    public PipAuraType CurrentAura { get; private set; }

    public enum FoodPriority {
        Fruit,
        Firefly,
        Cutscene,
        NumPriorities
    }

    void Awake() {
        if (PlayerReference.PipObject == null) {
            // Both timers are completed up front, so the gates in FixedUpdate and OnTriggerStay2D
            // see them as finished until a firefly is first targeted.
            _fireflyEatTime = new Timer(FireflyEatTime, false, true);
            _fireflyFoodCooldown = new Timer(FireflyFoodCooldown, false, true);
            _fireflyEatTime.complete();
            _fireflyFoodCooldown.complete();

            _auraChangedEvent = new AuraChangedEvent(null, null, null, 0);

            _auraId = AuraVisual.GetComponent<NPCID>();

            // Dictionary.Add throws on a repeated key, so each affinity may appear only once in
            // AuraTypes.
            _auraTypes = new Dictionary<NPCID.Affinity, PipAuraType>(AuraTypes.Length);
            for (int i = 0; i < AuraTypes.Length; i++) {
                _auraTypes.Add(AuraTypes[i].Affinity, AuraTypes[i]);
            }

            _currentFood = new List<List<PipFood>>((int)FoodPriority.NumPriorities);
            for (int i = 0; i < (int)FoodPriority.NumPriorities; i++) {
                _currentFood.Add(new List<PipFood>());
            }

            _strikeTweener = new BezierPathTweener();
            // Eight control points, matching indices 0 to 7 that OnStinkStrike fills.
            _strikeTweener.SetLength(8);
            // When the path completes, onStrikeComplete resets the strike state and the collider.
            _strikeTweener.OnCompleteCallback += onStrikeComplete;

            // Set the global instance.
            GlobalEvents.SendEvent(new PipSpawnedEvent(gameObject), false);

            GlobalEvents.Listen("POST_ROOM_SWITCH", this, onRoomTransition);
            GlobalEvents.Listen("ROOM_SWITCH", this, onRoomTransitionStart);
            GlobalEvents.Listen("TUTORIAL_NEXT_AURA", this, onTutorialNextAura);
        }
        else {
            // A second copy is removed, leaving the first registered instance in place.
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start() {
        anim = GetComponent<Animator>();

        // Restores the saved aura without the switch animation; changeToAura raises any value
        // below Light to Light.
        NPCID.Affinity selectedAffinityEnum = (NPCID.Affinity)SaveData.HeroStats.SelectedPipAura;
        changeToAura(selectedAffinityEnum, false);

        audiosource = GetComponent<AudioSource>();

        spriterenderer = GetComponentInChildren<SpriteRenderer>();

        barbar = PlayerReference.PlayerScript;

        pipspring = gameObject.GetComponent<SpringJoint2D>();

        rigi = GetComponent<Rigidbody2D>();

        // The spring pulls this body toward the anchor, which follows the player.
        pipspring.connectedBody = PlayerReference.PipAnchorScript.GetComponent<Rigidbody2D>();
        pipcollider2D = gameObject.GetComponent<CircleCollider2D>();

        // Collisions between layer 19 and layers 9 and 0 stay ignored until FixedUpdate opens the
        // strike window.
        Physics2D.IgnoreLayerCollision(19, 9, true);
        Physics2D.IgnoreLayerCollision(19, 0, true);
    }

    public void ChangeAura(int changeDir = 1) {
		if (!gameObject.activeInHierarchy) {
			return; // no switching aura if not active..
		}

        // With no aura set yet, the first entry serves as the starting point for stepping.
        if (CurrentAura == null) {
            CurrentAura = AuraTypes[0];
        }

        int dirToSwitch = GetAuraInDir(changeDir);

        // If every other aura is locked, GetAuraInDir returns the current index and nothing
        // changes.
        if (AuraTypes[dirToSwitch] != CurrentAura) {
            changeToAura(AuraTypes[dirToSwitch].Affinity, true, changeDir);
        }
    }

    /// <summary>
    /// Forces the first AuraTypes entry with a zero direction, and does nothing if it is already
    /// active.
    /// </summary>
    public void GuranteeLightAura() {
        if (AuraTypes[0] != CurrentAura) {
            CurrentAura = AuraTypes[0];
            changeToAura(AuraTypes[0].Affinity, true, 0);
        }
	}

    /// <summary>
    /// Returns the index of the next unlocked aura, stepping by dir with wrap-around, or the
    /// starting index if nine steps find none. Example with [Light, Fire, Ice], current Light and
    /// dir -1: index 0 wraps to 2; if Ice is locked it moves to 1; if Fire is also locked it moves
    /// to 0, and Light is unlocked.
    /// </summary>
    public int GetAuraInDir(int dir) {
        int currentAura = 0;

        // If CurrentAura is not in the array, the search ends at Length, and the first step wraps
        // from there.
        for (; currentAura < AuraTypes.Length; currentAura++) {
            if (AuraTypes[currentAura] == CurrentAura) {
                break;
            }
        }

        int iter = 8;
        int startingAura = currentAura;
        // Nine attempts. Any affinity other than Fire and Ice counts as unlocked, so the loop ends
        // once it lands on one.
        for (; iter >= 0; iter--) {
            currentAura += dir;
            if (currentAura >= AuraTypes.Length) {
                currentAura = 0;
            } else if (currentAura < 0) {
                currentAura = AuraTypes.Length - 1;
            }

            NPCID.Affinity affinity = AuraTypes[currentAura].Affinity;

            if (unlockedAura(affinity)) {
                return currentAura;
            }
        }

        return startingAura;
    }

    public void AddFood(PipFood food, FoodPriority priority) {
        chasingfood = true;

        // Fireflies go to the front and other food to the back. FixedUpdate scans each list from
        // the end, so it picks the oldest active firefly but the newest fruit or cutscene item.
        if (priority == FoodPriority.Firefly) {
            _currentFood[(int)priority].Insert(0, food);
        }
        else {
            _currentFood[(int)priority].Add(food);
        }
    }

    public void RemoveFood(PipFood food, FoodPriority priority) {
        // Forgetting the removed item stops FixedUpdate from measuring distance to it or calling
        // TargetFood on it.
        if ((food as MonoBehaviour) == _previousFood) {
            _previousFood = null;
        }

        _currentFood[(int)priority].Remove(food);
    }

	void FixedUpdate() {
        // While paused nothing advances, including the strike tween and the food timers.
        if (_paused) {
            return;
        }

        _strikeTweener.FixedUpdate();

        // Firefly timers tick only while the targeted food is gone or within 1 unit, so eat time
        // counts only after pip has reached it.
        if (!_fireflyFoodCooldown.Completed) {
            if (_previousFood == null || Vector2.Distance(_previousFood.transform.position, transform.position) < 1.0f) {
                _fireflyEatTime.update();
                _fireflyFoodCooldown.update();
            }
        }

		if (spriterenderer.flipX == true) {
			pipglow.GetComponent<SpriteRenderer>().flipX = true;
		} else {
			pipglow.GetComponent<SpriteRenderer>().flipX = false;
		}
		
		float distanceToPlayer = Vector2.Distance(gameObject.transform.position, PlayerReference.PipAnchorTransform.position);

        // Counts the post-strike timer down and clamps it at exactly 0, which OnTriggerStay2D
        // requires before a new strike.
        if (piprecoverfromcharge > 0) {
			piprecoverfromcharge -= Time.fixedDeltaTime;
		}
		if (piprecoverfromcharge < 0) {
			piprecoverfromcharge = 0;
		}

		if (brightlightduration > 0) {
			brightlightduration -= Time.fixedDeltaTime;
		}
        // Bright light is capped at 600 seconds. Once the time left drops below brightstrength
        // times 80, strength decays by half a unit per second down to 1; for example, a strength
        // of 2 starts decaying when under 160 seconds remain.
        if (brightlightduration > 600) {
			brightlightduration = 600;
		}
		if (brightlightduration < (brightstrength * 80f) && brightstrength > 1) {
			brightstrength -= (Time.fixedDeltaTime / 2f);
		}
		if (brightstrength < 1) {
			brightstrength = 1;
		}

		// While moving diagonally, spring frequency drops with distance, by 0.5 per unit when
		// chasing and 1.4 when not; otherwise it starts at 6.5. The next steps raise low values
		// and cap at defaultfrequency. Example: default 5, distance 3, not chasing gives 5 - 4.2 =
		// 0.8, then 1.295, then 2.095.
		if (chasingfood && Mathf.Abs(rigi.velocity.x) > 0.1f && Mathf.Abs(rigi.velocity.y) > 0.1f) {
			pipspring.frequency = defaultfrequency - (Mathf.Abs(distanceToPlayer) * 0.5f);
		} else if (!chasingfood && Mathf.Abs(rigi.velocity.x) > 0.2f && Mathf.Abs(rigi.velocity.y) > 0.2f) {
			pipspring.frequency = defaultfrequency - (Mathf.Abs(distanceToPlayer) * 1.4f);
		} else {
            pipspring.frequency = 6.5f;
		}

        if (pipspring.frequency < defaultfrequency) {
            pipspring.frequency += 0.495f;
        }

        if (pipspring.frequency < 2.0f) {
            pipspring.frequency += 0.8f;
        }

        if (pipspring.frequency > defaultfrequency) {
			pipspring.frequency = defaultfrequency;
		}

		// Chasing reels the spring in by 0.05 per step toward 0. Otherwise it grows back toward
		// defaultspringdistance, and anything above that is trimmed by 0.15.
		if (chasingfood && pipspring.distance > 0) {
			pipspring.distance -= 0.05f;
		} else if (!chasingfood && pipspring.distance < defaultspringdistance) {
			pipspring.distance += 0.05f;
		}

	 	if (pipspring.distance > defaultspringdistance) {
			pipspring.distance -= 0.15f;
		}

		if (chasingfood) {
			// A new target is chosen only when the firefly cooldown isn't running; for fruit and
			// cutscene items this happens every step.
			if (!_fireflyFoodCooldown.IsRunning) {
                _fireflyFoodCooldown.Paused = true;

				int totalSize = 0;
				for (int priority = 0; priority < _currentFood.Count; priority++) {
                    List<PipFood> currentFood = _currentFood[priority];
					// The index advances only when nothing was removed. Comparing the
					// MonoBehaviour cast with == also catches destroyed Unity objects.
					for (int i = 0; i < currentFood.Count;) {
                        if (currentFood[i] == null || (currentFood[i] as MonoBehaviour) == null) {
							currentFood.RemoveAt(i);
                        }
                        else {
                            i++;
                        }
					}

                    totalSize += currentFood.Count;
				}

				// With no food left, chasing ends and the spring relaxes.
				if (totalSize <= 0) {
					stopChasingFood();
				}
				else {
					bool foundValidFood = false;
					// Scans from the highest priority down: Cutscene, then Firefly, then Fruit.
					// Inactive items are skipped but kept in the lists.
					for (int priority = _currentFood.Count - 1; priority >= 0; priority--) {
	                    List<PipFood> currentFood = _currentFood[priority];
						for (int i = currentFood.Count - 1; i >= 0; i--) {
	                        PipFood food = currentFood[i];

	                        MonoBehaviour foodIface = food as MonoBehaviour;
	                        if (foodIface.gameObject.activeInHierarchy) {
	                            foundValidFood = true;
	                            // Targeting a firefly starts both timers, so target selection
	                            // pauses until the cooldown ends.
	                            if (priority == (int)FoodPriority.Firefly) {
	                                _fireflyFoodCooldown.resetAndStart();
	                                _fireflyEatTime.resetAndStart();
	                            }

	                            _previousFood = foodIface;
	                            food.TargetFood(false);
	                            break;
	                        }
	                    }

						if (foundValidFood) {
							break;
						}
					}

	                if (!foundValidFood) {
	                    stopChasingFood();
	                }
				}
			}
            else if (_previousFood != null) {
                ((PipFood)_previousFood).TargetFood(_fireflyEatTime.Completed);
                // The finished flag was just sent above; dropping the reference stops later steps
                // from calling TargetFood again.
                if (_fireflyEatTime.Completed) {
                    _previousFood = null;
                }
            }
		}

		// A jitter cycle of four 10-step phases moves the sprite child right-up, right-down,
		// left-down and then left-up by small random offsets.
		if (xoscillation < 40) {
			xoscillation += 4;
			spriterenderer.transform.position = new Vector2(spriterenderer.transform.position.x + Random.Range(0.0012f, 0.0175f), spriterenderer.transform.position.y + Random.Range(0.0025f, 0.0175f));
		} else if (xoscillation >= 40 && xoscillation < 80) {
			xoscillation += 4;
			spriterenderer.transform.position = new Vector2(spriterenderer.transform.position.x + Random.Range(0.0012f, 0.0175f), spriterenderer.transform.position.y - Random.Range(0.0025f, 0.0175f));
		}

		if (xoscillation >= 80 && xoscillation < 120) {
			xoscillation += 4;
			spriterenderer.transform.position = new Vector2(spriterenderer.transform.position.x - Random.Range(0.0012f, 0.0175f), spriterenderer.transform.position.y - Random.Range(0.0025f, 0.0175f));
		} else if (xoscillation >= 120 && xoscillation < 160) {
			xoscillation += 4;
			spriterenderer.transform.position = new Vector2(spriterenderer.transform.position.x - Random.Range(0.0012f, 0.0175f), spriterenderer.transform.position.y + Random.Range(0.0025f, 0.0175f));
		}

		// At 160 the sprite snaps back onto pip, so random drift doesn't build up.
		if (xoscillation >= 160) {
			spriterenderer.transform.position = transform.position;
			xoscillation = 0;
		}

		// Wing speed varies only in the idle state and is capped at 2.1. OnFlap makes sound only
		// above 2.0, which the second branch reaches only when |vx + vy| exceeds 3.6, since 1 +
		// 0.4 + 3.6 / 6 = 2.0.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("pip_idle")) {
			if (rigi.velocity.y > 0.45f && anim.speed < 2f) {
				anim.speed = 1.5f + Random.Range(0f, 0.5f);
			} else {
				anim.speed = 1 + Random.Range(0f, 0.4f) + (Mathf.Abs(rigi.velocity.x + rigi.velocity.y) / 6f);
			}

			if (anim.speed > 2.1f) {
				anim.speed = 2.1f;
			}
		}

		// While not chasing, pip is pushed 0.1 per step until it is at least 0.05 past the
		// player's x in the direction the player moves.
		if (barbar.rigi.velocity.x > 0 && !chasingfood && transform.position.x < barbar.transform.position.x + 0.05f) {
			transform.SetPosition2D(transform.position.x + 0.1f, transform.position.y);
		} else if (barbar.rigi.velocity.x < 0 && !chasingfood && transform.position.x > barbar.transform.position.x - 0.05f) {
			transform.SetPosition2D(transform.position.x - 0.1f, transform.position.y);
		}

		// Faces toward the anchor, with a 0.25 dead zone, except during a strike, whose facing
		// OnStinkStrike sets.
		if (!strikestarted) {
			if (transform.position.x < PlayerReference.PipAnchorTransform.position.x - 0.25f) {
				spriterenderer.flipX = false;
			} else if (transform.position.x > PlayerReference.PipAnchorTransform.position.x + 0.25f) {
				spriterenderer.flipX = true;
			}
		}

		// The large hitbox and collisions with layers 0 and 9 are live only while the strike
		// animation plays and the recovery timer is between 0.275 and 0.362. Counting down from
		// 0.64, that is about 0.28 to 0.37 seconds after the strike starts.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("pip_strike_anim") && piprecoverfromcharge >= 0.275f &&   piprecoverfromcharge <= 0.362f) {
			pipcollider2D.enabled = true;
            pipcollider2D.radius = 1.35f;
            pipcollider2D.offset = new Vector2(0f, -0.15f);
            Physics2D.IgnoreLayerCollision(19, 0, false);
            Physics2D.IgnoreLayerCollision(19, 9, false);
		} else {
			pipcollider2D.enabled = false;
            gameObject.layer = 19;
            Physics2D.IgnoreLayerCollision(19, 0, true);
            Physics2D.IgnoreLayerCollision(19, 9, true);
		}
	}

	void OnFlap() {
        // Flap sounds play at a random pitch and volume, scaled by the sfx setting.
        if (!_paused && anim.speed > 2.0f) {
            audiosource.pitch = 0.85f + Random.Range(0f, 0.15f);
            audiosource.PlayOneShot(flap, Random.Range(0.02f, 0.14f) * AudioSfxController.GetSfxVolume());
        }
	}

	void OnTriggerStay2D(Collider2D target) {
        // Eating and striking are ignored while a firefly is being eaten or cooling down.
        if (_fireflyFoodCooldown.IsRunning || _fireflyEatTime.IsRunning) {
            return;
        }

		if (target.tag == FOOD_TAG) {
			thrownitem targetitem = target.GetComponent<thrownitem>();
			Rigidbody2D targetrigi = target.GetComponent<Rigidbody2D>();
			// A food item counts as settled if it is stopped, or if its x speed is under 0.01 and
			// its y speed under 0.1; && binds before ||.
			if (targetitem.stopped || Mathf.Abs(targetrigi.velocity.x) < 0.01f && Mathf.Abs(targetrigi.velocity.y) < 0.1f) {
				targetitem.eaten += 1;
				targetitem.timer = 90;
			}
		}

		thrownitem itemscript = target.GetComponentInParent<thrownitem>();
		// A strike needs the recovery timer at exactly 0, a collider named stinktarget on a
		// stopped item that hasn't been struck, no strike animation playing and no StrikeObject.
		// The name check comes before itemscript is used.
		if (piprecoverfromcharge  == 0 && target.name == "stinktarget" && itemscript.stopped && !itemscript.stinkstrikeactivated) {
			if (anim.GetCurrentAnimatorStateInfo(0).IsName("pip_strike_anim") == false && StrikeObject == null) {
				targetstrikeposition = target.transform;
                // The new tag, StrikeObject and the activated flag keep the same item from
                // starting another strike.
                itemscript.tag = STRIKE_TARGET_TAG;
                StrikeObject = itemscript.gameObject;
				itemscript.stinkstrikeactivated = true;
				// Direction is +1 when the item is at or to the right of pip, -1 otherwise.
				OnStinkStrike(transform.position.x <= targetstrikeposition.position.x ? 1 : -1);
				strikestarted = true;
				anim.Play("pip_strike_anim");

				audiosource.PlayOneShot(chargesound, 0.5f * AudioSfxController.GetSfxVolume());
			}
		}
	}

	void OnTriggerExit2D(Collider2D target) {
		thrownitem itemscript = target.GetComponent<thrownitem>();

		if (target.tag == FOOD_TAG) {
			// A stopped food item left after more than 10 eat ticks has its count set to 500.
			if (itemscript.stopped && itemscript.eaten > 10) {
				itemscript.eaten = 500;
			}
		}
	}

	void OnStinkStrike(int dir) {
        pipcollider2D.radius = 1.35f;
        pipcollider2D.offset = new Vector2(0f, -0.15f);
		// Starts the recovery countdown that times the hitbox window and blocks new strikes.
		piprecoverfromcharge = 0.64f;

        Vector2 pipPosition = transform.position;
        Vector2 itemPosition = StrikeObject.transform.position;

        // Five points loop from pip back and up, then three sweep around the item on the dir side.
        // Example with dir 1, pip at (0,0) and item at (3,0): (0,0), (1,0), (0,0), (-1,2.5),
        // (-1,1), (5.5,4), (5,-5.2), (5.9,3).
        _strikeTweener.SetPoint(0, pipPosition.x, pipPosition.y);
        _strikeTweener.SetPoint(1, pipPosition.x + 1.0f * dir, pipPosition.y);
        _strikeTweener.SetPoint(2, pipPosition.x + 0.0f * dir, pipPosition.y);
        _strikeTweener.SetPoint(3, pipPosition.x + (-1.0f * dir), pipPosition.y + 2.5f);
        _strikeTweener.SetPoint(4, pipPosition.x + (-1.0f * dir), pipPosition.y + 1.0f);
        _strikeTweener.SetPoint(5, itemPosition.x + (2.5f * dir), itemPosition.y + 4.0f);
        _strikeTweener.SetPoint(6, itemPosition.x + (2.0f * dir), itemPosition.y + (-5.2f));
        _strikeTweener.SetPoint(7, itemPosition.x + (2.9f * dir), itemPosition.y + 3.0f);
        // Runs for 0.56 seconds with sine in-out easing; completion calls onStrikeComplete.
        _strikeTweener.Begin(0.56f, transform, Easing.Flow.InOut, Easing.Function.Sine, 0.01f);
        SpeedVisualizer.Run();

        spriterenderer.flipX = (dir < 0);

		if (Random.Range(0,2) == 0) {
			audiosource.PlayOneShot(squeak1, Random.Range(0.2f, 0.55f) * AudioSfxController.GetSfxVolume());
		} else {
			audiosource.PlayOneShot(squeak2, Random.Range(0.2f, 0.55f) * AudioSfxController.GetSfxVolume());
		}
	}

    void onStrikeComplete() {
        strikestarted = false;
        // Restores the small resting collider used outside strikes.
        pipcollider2D.radius = 0.25f;
        pipcollider2D.offset = new Vector2(0f, -0.05f);
        SpeedVisualizer.Stop();
    }

	void OnAnimStrike() {
		// Effects need a target, but the struck item is destroyed and the references are cleared
		// either way.
		if (targetstrikeposition != null) {
			audiosource.PlayOneShot(hitsound, 1f * AudioSfxController.GetSfxVolume());

			MonoBehaviourExtensions.PooledRetain(hiteffect, new Vector2(targetstrikeposition.position.x, targetstrikeposition.position.y - 0.275f), Quaternion.identity);

			for (int i = 0; i < 3; i++) {
				FadeEffect fadeEffect2 = MonoBehaviourExtensions.PooledRetain(hiteffect2, new Vector2(targetstrikeposition.position.x, targetstrikeposition.position.y - 0.275f), Quaternion.identity);

				// Random.Range with int arguments gives 0 to 179 degrees, so the three sparks fly
				// into the upper half, with x speed up to 45 and y speed up to 30, scaled by the
				// fixed step.
				float degrees = Random.Range(0, 180);
				float angleInRadians = (degrees / 180) * Mathf.PI;
				Rigidbody2D fadeEffect2Rigidbody = fadeEffect2.GetComponent<Rigidbody2D>();
				fadeEffect2Rigidbody.MoveRotation(degrees);
				fadeEffect2Rigidbody.velocity = new Vector3((45f * Mathf.Cos(angleInRadians)) * Time.fixedDeltaTime, (30f * Mathf.Sin(angleInRadians)) * Time.fixedDeltaTime);
			}
		}

		targetstrikeposition = null;
		Destroy(StrikeObject);
		StrikeObject = null;
	}

	public void OnCriticalStrike(Vector2 enemyPos) {
		FadeEffect critHitEffect = MonoBehaviourExtensions.PooledRetain(hiteffect_criticalstrike, new Vector2(enemyPos.x, enemyPos.y - 0.275f), Quaternion.identity);
		critHitEffect.GetComponent<SpriteRenderer>().flipX = spriterenderer.flipX;

		// The raised pitch stays on the source until OnFlap sets its own.
		audiosource.pitch = 1.2f;
		audiosource.PlayOneShot(criticalhitsound, 1f * AudioSfxController.GetSfxVolume());

		// Unlocks the achievement only if it isn't unlocked yet.
		if (!AchievementManager.CheckAchievementUnlocked("PIP_STRIKE_WEAKNESS")) {
			AchievementManager.UnlockAchievement("PIP_STRIKE_WEAKNESS");
		}
	}

    void changeToAura(NPCID.Affinity auraAffinity, bool animateSwitch, int changeDir = 0) {
        // Affinities below Light are raised to Light. The dictionary lookup throws if AuraTypes
        // lacks that affinity.
        if (auraAffinity < NPCID.Affinity.Light) {
            auraAffinity = NPCID.Affinity.Light;
        }

        PipAuraType auraType = _auraTypes[auraAffinity];

        CurrentAura = auraType;
        aura.tag = auraType.AuraTag;

        AuraVisual.ChangeToAura(auraAffinity, animateSwitch);

        SaveData.HeroStats.SelectedPipAura = (int)auraAffinity;
        _auraId.DamageAffinity = auraAffinity;

        _auraChangedEvent.NewAura = CurrentAura;
        // Neighbours are found after CurrentAura is set, so they are relative to the new aura.
        _auraChangedEvent.PrevAura = AuraTypes[GetAuraInDir(-1)];
        _auraChangedEvent.NextAura = AuraTypes[GetAuraInDir(1)];
        _auraChangedEvent.DirChanged = changeDir;

        // DirChanged is 0 from Start and GuranteeLightAura, and the passed direction from
        // ChangeAura.
        GlobalEvents.SendEvent(_auraChangedEvent, false);
    }

    bool unlockedAura(NPCID.Affinity auraAffinity) {
        // Light and any unlisted affinity are unlocked; Fire and Ice need at least one matching
        // upgrade in the current world.
        switch (auraAffinity) {
            // Default is unlocked always.
            case NPCID.Affinity.Light: default: return true;
            // If the fire aura upgrade flag is marked, allow it, if not, do not.
            case NPCID.Affinity.Fire: return SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.FireAura,
                                                                              RoomLoadingManager.GetCurrentWorldName()) > 0;
            // If the ice aura upgrade flag is marked, allow it, if not, do not.
            case NPCID.Affinity.Ice: return SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.IceAura,
                                                                             RoomLoadingManager.GetCurrentWorldName()) > 0;
        }
    }

    void stopChasingFood() {
        chasingfood = false;
        _previousFood = null;

        // FixedUpdate recomputes the frequency on its next step. The 0.6 distance boost applies
        // only while the distance is below 5.5.
        if (pipspring != null) {
            pipspring.frequency = 2.0f;
            if (pipspring.distance < 5.5f) {
                pipspring.distance += 0.6f;
            }
        }
    }

    void onRoomTransition(EventNotifier.Event e) {
        // After a room switch all food is dropped and both firefly timers are completed, so pip
        // can target food again right away.
        stopChasingFood();
        _fireflyEatTime.complete();
        _fireflyFoodCooldown.complete();
        for (int i = 0; i < _currentFood.Count; i++) {
            _currentFood[i].Clear();
        }
    }

    void onRoomTransitionStart(EventNotifier.Event e) {
        // Ends any strike path before the room changes.
        _strikeTweener.Complete();
    }

    void onTutorialNextAura(EventNotifier.Event e) {
        ChangeAura(1);
    }

    public void OnPause(string tag) {
        // Pausing gates FixedUpdate and OnFlap only; the trigger handlers still run.
        _paused = true;
    }

    public void OnResume(string tag) {
        _paused = false;
    }
}

/// <summary>
/// Sent as AURA_CHANGE with the new aura, its unlocked neighbours one step back and one step
/// forward, and the step direction.
/// </summary>
public class AuraChangedEvent : EventNotifier.Event {

    public const string NAME = "AURA_CHANGE";

    public PipAuraType NewAura;
    public PipAuraType PrevAura;
    public PipAuraType NextAura;
    public int DirChanged;

    public AuraChangedEvent(PipAuraType newAura, PipAuraType prevAura, PipAuraType nextAura, int dirChanged) {
        Name = NAME;

        NewAura = newAura;
        PrevAura = prevAura;
        NextAura = nextAura;
        DirChanged = dirChanged;
    }
}
