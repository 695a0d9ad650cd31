/*
 * Starts a chain of Cutscene_steps when its conditions hold, then drives it each physics tick.
 * Dialogue steps advance on confirm input, duration steps advance when steps_timer runs out, and
 * the last step turns the cutscene off. Starts come from FixedUpdate itself or from the player
 * standing in the trigger, after checking completion or cooldown, kills, global switches and
 * companion; StartManually bypasses those checks. next_step points at the step to activate next. A
 * room-switch pause runs every remaining step at once and stops the cutscene.
 */
using UnityEngine;

public class Cutscene_starter : MonoBehaviour, IPausable
{

    public bool repeatable_cutscene;
    public float default_repeatable_cooldown;
    /// <summary>
    /// Counts down only while the cutscene is off. While it runs, FixedUpdate keeps refilling it
    /// from default_repeatable_cooldown, so the cooldown begins when the cutscene ends.
    /// </summary>
    public float timer_repeatable_cooldown;
    public bool needs_hero_in_position;
    public bool needs_hero_resting;
    public bool needs_no_monster_in_zone;
    public GameObject needs_killtracker;
    public string[] needs_switch_ON;
    public string[] needs_switch_OFF;
    public CompanionType RequiredCompanion = null;

    /// <summary>
    /// Index into GlobalStats.globstats.cutscenes_launched. A non-repeatable cutscene starts only
    /// while that entry is not Completed.
    /// </summary>
    public int cutscene_to_launch;
    public bool full_cutscene;
    /// <summary>
    /// Seconds left on the active step. Start sets it to -1, so the start conditions can be checked
    /// on the first tick.
    /// </summary>
    public float steps_timer;
    public Cutscene_steps next_step;
    public Cutscene_steps current_step;
    public Cutscene_steps default_repeatable_step;
    public bool needs_interact = false;

    public bool ManualStart = false;
    
    public bool FadeOutExistingVoiceTexts = false;

    public const string CUTSCENE_SOURCE = "Cutscene ";
    private bool monster_is_in_zone;
    /// <summary>
    /// Seconds a step's dialogue must have been finished before confirm moves past it.
    /// </summary>
    private const float MIN_TIME_TO_SKIP = 0.3f;

    [SerializeField, ReadOnly]
    bool _isOn = false;
    /// <summary>
    /// Frame of the last step change. Confirm input is ignored for two frames after it.
    /// </summary>
    int frameOfLastStep = 0;

    public bool isON
    {
        get { return _isOn;}
        set
        {
            //only act when the state actually changes
            if(value == true && _isOn == false)
            {
                // GoToNextStep runs before _isOn is assigned, so it still sees isON as false.
                // Assigning the value the property already holds does nothing.
                GoToNextStep();
                GlobalStats.globstats.OnStartCutscene(full_cutscene);
            }
            else if(value == false && _isOn == true)
            {
                //if we are a repeatable cutscene, reset to the beginning of the loop!
                if(repeatable_cutscene && default_repeatable_step != null)
                {
                    //reset back to the start
                    current_step = default_repeatable_step;
                }
                GlobalStats.globstats.OnStopCutscene(full_cutscene);
            }

            _isOn = value;
        }
    }

    void Start() {
        steps_timer = -1;
        GlobalEvents.Listen("PAUSE", this, onRoomTransition);
    }

    bool confimCheck()
    {
        // A pref of 1 advances while confirm is held. A pref of 0, or any other value, needs a
        // press.
        switch (PlayerPrefs.GetInt("SPEED_DIALOG", 0))
        {
            case 0:
            default:
                return InputHelper.Confirm;
            case 1:
                return InputHelper.ConfirmHeld;
        }
    }

    void FixedUpdate() {

        if (isON && current_step != null) {
            if (confimCheck()) {
				// Confirm only counts for steps without a duration whose unlimited part and paths
				// are done, and not within two frames of the last step change.
				if (FramesPassedSinceLastConfirm() && !current_step.UseDuration && current_step.UnlimitedDurationOver && current_step.PathsComplete) {
					//if the text is animating show all the text!
					if (CanvasWorld.Instance.IsTextAnimating) {
						CanvasWorld.Instance.SkipToEndOfCurrentMessage();
					}
					//if the current step has finished its dialogue and enough time has passed then skip to the next step.
					else if (Time.fixedTime - current_step.step_dialogue_finish_time > MIN_TIME_TO_SKIP) {
                        CanvasWorld.Instance.ClearText();

						//mark this step as over
						if (current_step.last_cutscene_step) {
							isON = false;
                        } else {
							GoToNextStep();
						}
					}
				}
            }
        }

        // The step timer runs only once the current step's unlimited part and paths are complete.
        // With no current step, it does not count down.
        if(steps_timer > 0 && current_step != null && current_step.UnlimitedDurationOver && current_step.PathsComplete)
        {
            steps_timer = steps_timer - Time.fixedDeltaTime;
        }

        if (isON && steps_timer <= 0 && next_step != null)
        {
            // On timer expiry, only duration steps or an empty current step advance; dialogue
            // steps wait for confirm.
            if (current_step == null || current_step.UseDuration)
            {               
                GoToNextStep();
            }
        }

        if (!isON && timer_repeatable_cooldown > 0)
        {
            timer_repeatable_cooldown = timer_repeatable_cooldown - Time.fixedDeltaTime;
            // During the cooldown, next_step is held at the loop start, so the next run begins
            // there.
            next_step = default_repeatable_step;
        }

        // Cutscenes that don't need the hero in position check their conditions here every tick,
        // once no step is timing and no cutscene is on. Position-based ones check from
        // OnTriggerStay2D, and interact ones start only through StartManually.
        if (!needs_hero_in_position && steps_timer <= 0 && !GlobalStats.globstats.cutscene_is_ON && !needs_interact)
        {
            OnCheckCutsceneConditions();
        }

        if (isON && default_repeatable_cooldown > 0)
        {
            timer_repeatable_cooldown = default_repeatable_cooldown;
        }
    }

    bool FramesPassedSinceLastConfirm()
    {
        // For example, a step change at frame 100 lets confirm count again from frame 103.
        return ((Time.frameCount - frameOfLastStep) > 2);
    }

    void GoToNextStep()
    {
        if (next_step != null)
        {
            MarkStepchange();
            //set the timer
            steps_timer = next_step.event_duration;
            next_step.activated = true;

            // Non-repeatable chains always move along go_to_step. Repeatable ones move only when
            // there is no current step or its unlimited part is over; otherwise the same step is
            // activated again next time.
            if (repeatable_cutscene == false)
            {
                next_step = next_step.go_to_step;
            }
            else
            {
                if (current_step == null)
                {
                    //if we don't have a current step assigned to this repeatable cutscene, warn us on how to set that up
                    Debug.LogWarning("Missing current_step on repeatable cutscene step " + gameObject.name);
                    next_step = next_step.go_to_step;
                }
                else if (current_step.UnlimitedDurationOver)
                {
                    //if we have a current step to refer to, only progress to the next step after this step has played out
                    next_step = next_step.go_to_step;
                }
            }
        }
    }

    public void MarkStepchange()
    {
        frameOfLastStep = Time.frameCount;
    }

    public void ImmediatelyGoToStep(Cutscene_steps step)
    {
        // FixedUpdate activates this step on its next tick, if the cutscene is on and the current
        // step is absent or duration-based.
        steps_timer = 0;
        next_step = step;
    }

    void OnTriggerStay2D(Collider2D target)
    {
        // Only the Player-tagged collider counts, and only when this cutscene needs the hero in
        // position and nothing else is timing or running.
        if (needs_hero_in_position && steps_timer <= 0 && !needs_interact && !GlobalStats.globstats.cutscene_is_ON && target.tag=="Player") {
            if (!needs_no_monster_in_zone) {
                OnCheckCutsceneConditions();
                return;
            } 
            if (needs_no_monster_in_zone) {
                // A zero-distance BoxCast acts as an overlap test of the BoxCollider2D's size at
                // localPosition against the enemy and untouchable_enemy layers. Any hit blocks the
                // start for this tick.
                monster_is_in_zone = Physics2D.BoxCast(transform.localPosition, new Vector2(GetComponent<BoxCollider2D>().size.x, GetComponent<BoxCollider2D>().size.y), 0, new Vector2(0, 0), 0, ((1 << LayerMask.NameToLayer("enemy")) | (1 << LayerMask.NameToLayer("untouchable_enemy"))));
                if (!monster_is_in_zone) {
                    OnCheckCutsceneConditions();
                }
            }
        }
    }

    void OnCheckCutsceneConditions() {
        if (!ManualStart) {
            // ManualStart cutscenes never start here. Non-repeatable ones need their launch entry
            // not yet Completed; repeatable ones need the cooldown at zero or below.
            if ((!repeatable_cutscene && !GlobalStats.globstats.cutscenes_launched[cutscene_to_launch].Completed) || (repeatable_cutscene && timer_repeatable_cooldown <= 0)) {
                // Each gate below returns early: kills still needed, a required-on switch that is
                // off, a required-off switch that is on, or an unloaded save or wrong companion.
                if (needs_killtracker != null && needs_killtracker.GetComponent<KillTracker>().kill_need > 0) {
                    return;
                }

                if (!OnNeedSwitchONTest()) {
                    return;
                }

                if (!OnNeedSwitchOFFTest()) {
                    return;
                }

                if (RequiredCompanion != null && (!SaveData.DataLoaded || SaveData.HeroStats.CompanionKey != RequiredCompanion.CompanionKey)) {
                    return;
                }

                StartManually();
            }
        }
    }

    public void StartManually()
    {
        gameObject.SetActive(true);
        isON = true;
        // Only auto-started kinds are marked Completed, which stops non-repeatable ones from
        // passing OnCheckCutsceneConditions again.
        if (!needs_interact && !ManualStart)
        {
            GlobalStats.globstats.cutscenes_launched[cutscene_to_launch].Completed = true;
        }
        if (full_cutscene)
        {
            PlayerReference.PlayerScript.control = false;
            PlayerReference.PlayerScript.SetInCutsceneControl();
            // Horizontal speed is zeroed but vertical speed is kept, so a falling player keeps
            // falling.
            PlayerReference.PlayerScript.rigi.velocity = new Vector2(0, PlayerReference.PlayerScript.rigi.velocity.y);
        }
        
        if(FadeOutExistingVoiceTexts == true)
        {
            CanvasWorld.FadeVoiceTexts();
        }
    }

    bool OnNeedSwitchONTest()
    {
        // An empty list passes, and a single listed switch that is off fails the test.
        if (needs_switch_ON.Length != 0) {
            for (int i = 0; i < needs_switch_ON.Length; i++) {
                if (!GlobalStats.GetSwitchState(needs_switch_ON[i])) {
                    return false;
                }
            }
        }
        return true;
    }

    bool OnNeedSwitchOFFTest()
    {
        // An empty list passes, and a single listed switch that is on fails the test.
        if (needs_switch_OFF.Length != 0) {
            for (int i = 0; i < needs_switch_OFF.Length; i++) {
                if (GlobalStats.GetSwitchState(needs_switch_OFF[i])) {
                    return false;
                }
            }
        }
        return true;
    }

    void onRoomTransition(EventNotifier.Event e)
    {
        // Only PAUSE events tagged ROOM_SWITCH, arriving while the cutscene is on, trigger this.
        if (isON && ((PauseEvent)e).Tag == "ROOM_SWITCH")
        {
            //we stop our cutscene when we switch rooms, running the remaining steps immediately

            if (next_step != null)
            {
                // The pending step is run only if it hasn't run yet. Every later step along
                // go_to_step is activated and run regardless.
                if(next_step.HasRun == false)
                {
                    next_step.activated = true;
                    next_step.RunStep();
                }
                
                if (next_step != null)
                {
                    next_step = next_step.go_to_step;
                }

                //run all remaining steps as well
                while(next_step != null)
                {
                    next_step.activated = true;
                    next_step.RunStep();

                    if(next_step != null)
                    {
                        next_step = next_step.go_to_step;
                    }
                }
            }
            
            //turn the cutscene off since otherwise we'll get stuck control locked
            isON = false;
            // This runs after isON is set to false, so the stop callback in the setter has already
            // fired.
            GlobalStats.globstats.ResetCutsceneCounts();
        }
    }

}
