/*
 * A trap that kills enemies whose ID contains any of ValidEnemyIds while it is closed. After
 * NumberNecessaryToEat kills it opens, drops its blocker and damager, and sets the configured
 * global switches on and off. Activate closes it, Deactivate opens it, and the animate flag picks
 * between an animated change and jumping straight to an idle animation.
 */
using UnityEngine;

public class NibblerConsumer : MonoBehaviour, IPausable, Switchable
{
    public int NumberNecessaryToEat = 1;
    public string[] ValidEnemyIds;
    public string GlobalSwitchToSetOn;
    public string GlobalSwitchToSetOff;
    public string ActiveIdleAnim;
    public string OpenIdleAnim;
    public GameObject Blocker;
    public GameObject Damager;

    private Animator _animator;
    private AnimParams.Bool _open;
    /// <summary>
    /// Counts kills. The count is not reset by Activate or Deactivate.
    /// </summary>
    private int _numEaten = 0;

    private const string ATE_TRIGGER = "ate";
    private const int ENEMIES_LAYER = 9;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _open = new AnimParams.Bool(_animator, "open");
    }

    private void OnTriggerEnter2D(Collider2D target)
    {
        onCollision(target);
    }

    /// <summary>
    /// Handling stay as well as enter catches enemies that were already inside when the trap
    /// closed.
    /// </summary>
    private void OnTriggerStay2D(Collider2D target)
    {
        onCollision(target);
    }

    private void onCollision(Collider2D target)
    {
        // Ignores everything once the trap is open.
        if(target.gameObject.layer == ENEMIES_LAYER && !_open.Value)
        {
            NPCID enemyId = target.GetComponent<NPCID>();
            if(enemyId != null && enemyId.life > 0)
            {
                for(int i = 0; i < ValidEnemyIds.Length; i++)
                {
                    // Substring match: an ID such as "nibbler_big" matches an entry of "nibbler".
                    if(enemyId.ID.Contains(ValidEnemyIds[i]))
                    {
                        eatEnemy(enemyId);
                        return;
                    }
                }
            }
        }
    }

    private void eatEnemy(NPCID enemy)
    {
        // Damaging by maxlife kills the enemy outright.
        enemy.Damage(enemy.maxlife, gameObject);

        _numEaten++;
        _animator.SetTrigger(ATE_TRIGGER);
        if(_numEaten >= NumberNecessaryToEat)
        {
            // Opening with animate set leaves the transition to the animator's open flag.
            Deactivate(true);
            if(!GlobalSwitchToSetOn.IsEmpty())
                GlobalStats.SetSwitchState(GlobalSwitchToSetOn, true, gameObject);
            if(!GlobalSwitchToSetOff.IsEmpty())
                GlobalStats.SetSwitchState(GlobalSwitchToSetOff, false, gameObject);
        }
    }

    public void Activate(bool animate)
    {
        _open.Value = false;
        Blocker.SetActive(true);
        Damager.SetActive(true);
        if(!animate)
            _animator.Play(ActiveIdleAnim);
    }

    public void Deactivate(bool animate)
    {
        _open.Value = true;
        Blocker.SetActive(false);
        Damager.SetActive(false);
        if(!animate)
            _animator.Play(OpenIdleAnim);
    }

    public void Unlock()
    {
    }
}
