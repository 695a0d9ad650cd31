/*
 * A decoy NPC that never acts and cannot be hit by traps. Pip hits, thrown items and hero attacks
 * run the base handling, then move AppearCutscene to JumpAwayStep. Its message handlers reset the
 * hit-stun material and pick random sorting orders to draw it behind or in front.
 */
using System;
using UnityEngine;

/// <summary>
/// NPC used to pretend to be a minion before exploding into the Wolfmole Minion.
/// </summary>
public class WolfmoleMinionTrapBrain : NPCBrain
{
    public IntegerVector BehindSortRange;
    public IntegerVector InFrontSortRange;
    public Cutscene_starter AppearCutscene;
    public Cutscene_steps JumpAwayStep;

    protected override void Awake()
    {
        base.Awake();
        this.GetComponent<EventNotifier>().Listen("reset_mat", this, this.onResetMat);
    }

    protected override bool CanAct()
    {
        return false;
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        return false;
    }

    public override void HitByPip(GameObject target)
    {
        base.HitByPip(target);
        this.jumpAway();
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);
        this.jumpAway();
    }

    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);
        this.jumpAway();
    }

    private void onResetMat(EventNotifier.Event e)
    {
        _hitStunVisualizer.ResetMaterial();
    }


    private void OnRenderBehind()
    {
        // Integer Random.Range excludes Y, so orders run from X to Y - 1.
        _spriteRenderer.sortingOrder = UnityEngine.Random.Range(BehindSortRange.X, BehindSortRange.Y);
    }

    private void OnRenderInFront()
    {
        _spriteRenderer.sortingOrder = UnityEngine.Random.Range(InFrontSortRange.X, InFrontSortRange.Y);
    }


    private void jumpAway()
    {
        // Without a current or next step the appear cutscene is not running, so there is nothing
        // to redirect.
        if (AppearCutscene.current_step == null || AppearCutscene.next_step == null)
        {
            return;
        }
        Cutscene_steps loopStep = JumpAwayStep;
        if (AppearCutscene.current_step == loopStep)   //safegaurd from stack overflow
        {
            return;
        }
        // Follows the go_to_step chain after JumpAwayStep up to the last step. If the current or
        // next step lies in that chain, the jump is not re-triggered.
        loopStep = loopStep.go_to_step;
        while (loopStep != null)
        {
            if (AppearCutscene.current_step == loopStep)
            {
                return; //the move to cutscene step is one we'll pass on the way, so no need to actually use it
            }
            else if (AppearCutscene.next_step == loopStep)
            {
                return;
            }
            else if (loopStep.last_cutscene_step)
            {
                break;
            }
            loopStep = loopStep.go_to_step;
        }
        // Otherwise the cutscene jumps straight to JumpAwayStep.
        AppearCutscene.ImmediatelyGoToStep(JumpAwayStep);
    }
}
