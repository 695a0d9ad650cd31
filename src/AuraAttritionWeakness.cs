/*
 * Makes an NPC take steady damage while it is inside an aura it is weak to. When
 * InvulnerableOutOfAura is set, the NPC is invulnerable the rest of the time. The brain's
 * OnInsideAffinityCallback starts or refreshes attrition on a weak affinity and ends it on a regen
 * affinity. A trail-off timer ends it AttritionTrailoffTime after the last weak report.
 * FixedUpdate turns damage per second into whole hit points, and setInAttrition keeps events,
 * emitters and invulnerability in step.
 */
using UnityEngine;

public class AuraAttritionWeakness : AuraWeaknessBehavior, IPausable
{
    public bool InvulnerableOutOfAura = true;
    public bool CannotKill;
    public float AttritionTrailoffTime = 1f;
    public float AttritionDamagePerSecond = 10f;
    public SimpleParticleEmitter[] AttritionEmitters;
    public NPCID.Affinity[] RegenAffinities;
    public bool AffectedByBrainInvulnerability;

    public const string ATTRITION_BEGIN_EVENT = "ATTRITION_BEGIN";
    public const string ATTRITION_END_EVENT = "ATTRITION_END";

    private NPCBrain _brain;
    private NPCID _npcid;
    private bool _inAttrition;
    private Timer _attritionTrailoffTimer;
    /// <summary>
    /// Fractional damage carried over between physics steps.
    /// </summary>
    private float _attritionDmg;
    private EventNotifier _localEventNotifier;

    private void Awake()
    {
        _brain = GetComponent<NPCBrain>();
        _npcid = _brain.GetComponent<NPCID>();

        _localEventNotifier = GetComponentInParent<EventNotifier>();
        if (_localEventNotifier != null)
        {
            _localEventNotifier.Listen("RESET_ENEMY", this, OnEnemyReset);
        }

        _attritionTrailoffTimer = new Timer(AttritionTrailoffTime, false, false, onAttritionDone);

        if (InvulnerableOutOfAura)
        {
            _brain.Invulnerable = true;
        }
        _brain.OnInsideAffinityCallback += onInsideAffinity;
    }

    private void FixedUpdate()
    {
        _attritionTrailoffTimer.update();

        if (enoughHp() && _inAttrition)
        {
            _attritionDmg += Time.fixedDeltaTime * AttritionDamagePerSecond;
            int dmg = 0;

            // Because the test is a strict >, exactly 1.0 stays banked. Example: 10 per second at
            // a 0.02 s step adds 0.2 per step; once the total passes 1, one point is dealt and the
            // remainder carries over.
            while (_attritionDmg > 1)
            {
                dmg++;
                _attritionDmg--;
            }

            if (dmg > 0)
            {
                if (!CannotKill)
                {
                    _npcid.Damage(dmg, gameObject);
                }
                else
                {
                    // Clamps the damage so life stops at 1, e.g. life 3 with dmg 5 deals 2.
                    // enoughHp then stops further attrition.
                    if (dmg >= _npcid.life)
                    {
                        dmg = _npcid.life - 1;
                    }
                    if (dmg > 0)
                    {
                        _npcid.Damage(dmg, gameObject);
                    }
                }
            }
        }
    }

    private void onInsideAffinity(NPCID.Affinity affinity)
    {
        if (weak(affinity))
        {
            // When this is set, brain invulnerability keeps attrition from starting or being
            // refreshed.
            if (AffectedByBrainInvulnerability && _brain.Invulnerable)
            {
                return;
            }

            if (!_inAttrition)
            {
                setInAttrition(true);
            }

            _attritionTrailoffTimer.resetAndStart();
        }
        else if (regens(affinity) && _inAttrition)
        {
            // Ends attrition at once and stops the trail-off timer, so it cannot fire later.
            onAttritionDone();
            _attritionTrailoffTimer.reset();
            _attritionTrailoffTimer.Paused = true;
        }
    }

    private void OnEnemyReset(EventNotifier.Event e)
    {
        setInAttrition(false);
        _attritionTrailoffTimer.reset();
        _attritionTrailoffTimer.Paused = true;
        // Drops any banked fractional damage, so a reset enemy starts from zero.
        _attritionDmg = 0f;
    }

    private bool enoughHp()
    {
        if (CannotKill)
        {
            return _npcid.life > 1;
        }
        return _npcid.life > 0;
    }

    private void onAttritionDone()
    {
        setInAttrition(false);
    }

    private void setInAttrition(bool attrition)
    {
        // Events fire only on an actual change, so repeated calls with the same value send
        // nothing. Emitters and invulnerability are set again on every call.
        if (_localEventNotifier != null && attrition != _inAttrition)
        {
            _localEventNotifier.SendEvent(new EventNotifier.Event(attrition ? ATTRITION_BEGIN_EVENT : ATTRITION_END_EVENT));
        }
        _inAttrition = attrition;

        for (int i = 0; i < AttritionEmitters.Length; i++)
        {
            AttritionEmitters[i].enabled = attrition;
        }
        if (InvulnerableOutOfAura)
        {
            _brain.Invulnerable = !attrition;
        }
    }

    private bool regens(NPCID.Affinity affinity)
    {
        if (RegenAffinities != null)
        {
            for (int i = 0; i < RegenAffinities.Length; i++)
            {
                if (RegenAffinities[i] == affinity)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
