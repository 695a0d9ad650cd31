using System;
using UnityEngine;
using NaughtyAttributes;

///used mostly by the hero to detect objects (i.e. part of layer definition objectHit is the one that actually does useful stuff)
///other objects to identify things like which enemy we are dealing with rather than having fifty different scripts
///~~can be put on non-enemy objects like Gates and switches to identify what they are and detect what a player does to them (i.e. weak to certain attacks)
public class NPCID : MonoBehaviour 
{
	//all added to layermask
	public const string TRAP_TAG = "trap"; //traps
	public const string ENEMY_TAG = "enemy"; //hero's or something should register it (i.e. hero based traps)
	public const string UNTOUCHABLE_ENEMY_TAG = "untouchable_enemy";
	public const string THROW_BLOCKER = "throw_blocker";

	public State state;
	public string ID;
    public bool destructable_projectile; //these can be destroyed by slashing or other attacks where appropriate
	public bool animated_collider; // the collider is attached to the animating sprite

	State _initialState;
	int _initialLife;
	static MonsterDamagedEvent _damageEvent;

    #region {{ Life/Health Stuffs }}

    [Header( "Life/Health" )]

	public int attackpower = 25;
	public int life = 50;
    [NonSerialized]
    public int maxlife;
    public Affinity DamageAffinity = Affinity.Physical;
    
    /// <summary>
    /// Types of Damage
    /// </summary>
    public enum Affinity
    {
        Physical,
        Magic,
        Light,
        Fire,
        Ice,
        None
    }
    
    #endregion
    
    #region {{ Physics & Movement }}

    [Header( "Physics & Movement" )]

    [Tooltip( "Multiplier factor effect of being pushed away by Hero or Stones" )]
	public float pushmultiplier = 1.0f;
	
	[Tooltip( "When dealing with any blocked projectile: are they still hit, but without effect, or just not hit at all?" )]
	public bool StillHitByBlockedProjectiles = false;	
	
	public float explosion_power = 0f;
	public float explosion_radius = 0f;
	public bool is_undead = false;
    
    /// <summary>
    /// Use this if the knockback direction cannot be derrived from the attacker
    /// </summary>
    [HorizontalLine]
    public bool UseManualKnockback;
    
    [Tooltip( "This is how much the enemy will be knocked back locally, i.e., from the enemy's perspective" )]
    [ShowIf( "UsingManualKnockback" )]
    public Vector2 ManualKnockback;
    
    /// <summary>
    /// If an `NPCMoveForward` component is given, the X multiplier of the manual knockback will be 
    /// multiplied by the Dir of the component (which will be either 1 or -1)
    /// </summary>
    [Tooltip( "When left empty, the manual knockback will always be the same, regardless of the facing" )]
    [ShowIf( "UsingManualKnockback" )]
    public NPCMoveForward MoveforwardForFlipManualKnockback;
    public bool UsingManualKnockback() { return UseManualKnockback; }
    public Vector2 GetManualKnockback()
    {
        Vector2 manualKnockback = ManualKnockback;
        
        if ( MoveforwardForFlipManualKnockback != null )
        {
            manualKnockback.x *= MoveforwardForFlipManualKnockback.dir;
        }
        
        // Only the direction is kept, e.g. (3,4) becomes (0.6,0.8).
        return manualKnockback.normalized;
    }

    #endregion

    #region {{ Modifiers }}
    /// Add to this as you see fit

    /// <summary>
    /// Will not take damage if true. Useful for switches that toggle damage, like the red/blue toggle
    /// </summary>
    [Tooltip( "Will not take damage if checked. Useful for switches that toggle damage, like the red/blue toggle" )]
    public bool PreventDamage;

    /// <summary>
    /// If checked, an NPC cannot start the MonsterActivationSwitch monie. Intended for things like the Jungle Lafoot and
    /// the Tall Bouncers. By default this will be false unless set in editor.
    /// </summary>
    [Tooltip( "Disables ability to trigger the MonsterActivationSwitch monie" )]
	public bool PreventSwitchActivation;

    #endregion

    public void Damage(int amount, GameObject attacker){
		if (PreventDamage) {
			return;
		}

		// One static event object is shared by every NPCID; Attacker is overwritten per call and
		// sent before life drops, so listeners still see the old life.
		_damageEvent.Attacker = attacker;
		GlobalEvents.SendEvent( _damageEvent );
		
		life -= amount;
	}
	
	public int LifeAtPercent ( int percent )
	{
		// Before Start sets maxlife, current life is used instead; e.g. life 50 at 30% gives 15,
		// clamped to 0..50.
		int fullLife = ( maxlife > 0 ? maxlife : life );
		return Mathf.Clamp( Mathf.RoundToInt( percent * 0.01f * fullLife ), 0, fullLife );
	}
	
	/// <summary>
    /// Gets this as a lerp factor [0, 1]
    /// </summary>
    /// <returns></returns>
	public float CurrentLifePercent() { return PercentAtLife( life ); }
	public float PercentAtLife ( int hp ) { return Mathf.Clamp01( ( float ) hp / ( float ) maxlife ); }
	

    void onEnemyReset ( EventNotifier.Event e )
    {
    	state = _initialState;
    	life = _initialLife;
    }
    
    private const int MAX_SORTING_ORDER = 10000;
    
	private void Awake()
	{
		if ( _damageEvent == null ) _damageEvent = new MonsterDamagedEvent ();

		if ( ! animated_collider )
		{
			SpriteRenderer sprite = GetComponentInChildren < SpriteRenderer > ();
            // Unanimated sprites with an order in 0..10000 get increasing orders from a global
            // counter, which wraps at 10000.
            if ( sprite != null && sprite.sortingOrder >= 0 && sprite.sortingOrder <= MAX_SORTING_ORDER )
            {
                sprite.sortingOrder = GlobalStats.ORDER++;
            }
        }

        if ( GlobalStats.ORDER >= MAX_SORTING_ORDER )
        {
            GlobalStats.ORDER = 0;
        }
	}

	void Start () 
	{
		// These values are captured in Start so that RESET_ENEMY can restore them.
		_initialState = state;
		_initialLife = life;
		
		EventNotifier notifier = GetComponent < EventNotifier > ();
		if ( notifier != null )
		{
			notifier.Listen( "RESET_ENEMY", this, onEnemyReset );
		}
		
		// maxlife is the life set in the editor.
		maxlife = life;
	}
}
