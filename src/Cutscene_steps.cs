/*
 * Runs one step of a cutscene driven by a parent Cutscene_starter: once the activated flag is set,
 * the next FixedUpdate calls RunStep, which records this step as the starter's current_step and
 * then performs every configured action in a fixed order, from branching and purchases through
 * movement, dialogue, sound and animation to events and companion hiring. Branching steps choose
 * the starter's next_step from choice_go_to_step, either right away or later through ResolveChoice
 * when the player picks a dialogue option. Progress is exposed through UseDuration,
 * UnlimitedDurationOver, PathsComplete and step_dialogue_finish_time. Direct child CutscenePather
 * objects found in Awake report back through a callback that marks paths complete once all of them
 * are done. A step runs once per activation, and only a single time unless the starter is
 * repeatable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements IPausable; the step passes itself to PausableWait in reactivate_unlimited.
/// </summary>
public class Cutscene_steps : MonoBehaviour, IPausable
{
    /// <summary>
    /// When the step waits on child paths, Awake raises this to at least MIN_PATH_DURATION.
    /// </summary>
    public float event_duration;
    /// <summary>
    /// Cleared when a branch or purchase step runs; for repeatable cutscenes a branch step turns it
    /// back on after 0.1 seconds.
    /// </summary>
    public bool unlimited_duration;
    public bool enable_hero;
    public bool enable_pip;
    public bool disable_hero;
    public bool disable_pip;
    public bool disable_anchor_follow_hero;
    public bool enable_anchor_follow_hero;
    /// <summary>
    /// Used only when GLOBALSWITCH_CHECK is empty: the branch goes to choice_go_to_step[0] with a
    /// controller and to [1] without one.
    /// </summary>
    public bool CONTROLLER_CHECK;
    /// <summary>
    /// Takes priority over CONTROLLER_CHECK: the branch goes to choice_go_to_step[1] when the
    /// switch reads true and to [0] otherwise.
    /// </summary>
    public string GLOBALSWITCH_CHECK;

    /// <summary>
    /// Set at the start of RunStep; after that, FixedUpdate runs the step again only if the starter
    /// is repeatable.
    /// </summary>
    private bool has_ran;

    /// <summary>
    /// One of the three conditions that make UseDuration true.
    /// </summary>
    [SerializeField]
    private bool use_text_duration;

    /// <summary>
    /// A single entry is shown as one line by runDialogue; with activate_dialogue_controller, the
    /// entries become choices whose index also selects choice_go_to_step.
    /// </summary>
    [TextArea]
    public string[] text_to_display;
    /// <summary>
    /// Awake forces this to false when there are no child paths, so PathsComplete is then always
    /// true.
    /// </summary>
    public bool WaitForPathsToComplete = true;
    public GameObject[] dialogue_text;
    public NPCVoiceType TextVoiceType;
    public bool use_teleport_destination_fortext = true;
    /// <summary>
    /// positionVoiceToUse subtracts another 0.5, so the default of 1.5 places the text 1 unit above
    /// the target.
    /// </summary>
    public float text_destination_Y_offset = 1.5f;
    public float text_duration = 1f;
    public bool activate_dialogue_controller;
    public float text_destination_X_offset;
    /// <summary>
    /// If assigned, RunStep sets its enabled flag to render_is_on.
    /// </summary>
    public SpriteRenderer spriterenderer;
    public bool render_is_on;
    /// <summary>
    /// Targets for flips and movement when npc_source is other; on a purchase, the sprite of the
    /// first entry is what the pickup callback shows.
    /// </summary>
    public GameObject[] linked_gameobject;
    public NPC_type npc_source;
    public NPC_type npc_destination;
    public GameObject teleport_destination;
    /// <summary>
    /// Moves only the y position to the destination and keeps the current x.
    /// </summary>
    public bool only_Y;
    /// <summary>
    /// A relative x/y offset applied after any teleport; the zero vector skips the offset, and z is
    /// ignored.
    /// </summary>
    public Vector3 tweentransition;
    /// <summary>
    /// Passed to LeanTween.move as the tween time; 0 applies the offset at once.
    /// </summary>
    public float tween_speed;
    /// <summary>
    /// Matched by index with created_obj_destination and created_obj_offset: object i spawns at
    /// destination i plus offset i, with z set to 0.
    /// </summary>
    public GameObject[] Create_this;
    public GameObject[] created_obj_destination;
    public Vector3[] created_obj_offset;
    public GameObject[] Destroy_this;
    public GameObject[] Disable_this;
    public GameObject[] Enable_this;
    /// <summary>
    /// Matched by index with animation_clip: anim[i] plays the state that has clip i's name.
    /// </summary>
    public Animator[] anim;
    public AnimationClip[] animation_clip;
    public AudioClip Sound_to_play;
    public float sound_volume = 1f;
    public float fadeout_duration = 0.25f;
    /// <summary>
    /// Both music flags only log an error in runSound; no music is started or stopped.
    /// </summary>
    public bool is_music;
    public bool stop_music;
    public bool release_control;
    /// <summary>
    /// Ends the cutscene by clearing the starter's isON, but only when UseDuration is true.
    /// </summary>
    public bool last_cutscene_step;
    public Cutscene_steps go_to_step;
    /// <summary>
    /// Branch targets. Controller and switch branches use indices 0 and 1. Purchases use 0 for too
    /// little gold, 1 for a successful buy and 2 when the item can't be held, falling back to 0
    /// with fewer than three entries. Dialogue choices use the picked index.
    /// </summary>
    public Cutscene_steps[] choice_go_to_step;
    public bool flipx;
    public bool scale_flipx;
    public direction_to_take direction;
    public spawner[] spawner_activate;

    /// <summary>
    /// Values above 0 shake the main camera with this impact; 0 or less does nothing.
    /// </summary>
    public int shakepower;

    public string GlobalEventMessage;
    public string set_this_global_switch_ON;
    public string set_this_global_switch_OFF;
    /// <summary>
    /// With npc_source other, it is sent as an event named this to event_trigger_target; with
    /// companion, it is broadcast as a message to the first companion.
    /// </summary>
    public string run_this_function;
    public EventNotifier event_trigger_target;
    /// <summary>
    /// When true, text_to_display[0] is shown as written and LocalizationManager is skipped.
    /// </summary>
    [HideInInspector]
    public bool TextPreLocalized;

    /// <summary>
    /// If assigned, this companion starts following when the step runs.
    /// </summary>
    public Companion Companion;

    public bool IsPurchaseStep;
    public UpgradeType Purchase_loot;
    public bool HideStoreObjOnPurchase;

    /// <summary>
    /// Invoked in RunStep after the child paths start and before the hero, pip and object actions.
    /// </summary>
    public delegate void RunStepDelegate();
    public RunStepDelegate RunStepCallback;

    /// <summary>
    /// Set to Time.fixedTime by the completion callback of the text display; it is not serialized,
    /// so it starts at 0 each session.
    /// </summary>
    [NonSerialized]
    public float step_dialogue_finish_time;

    /// <summary>
    /// Written through the activated property and read by FixedUpdate.
    /// </summary>
    [ReadOnly, SerializeField]
    private bool _activated;
    /// <summary>
    /// True when there is no text, when the starter is not a full cutscene, or when
    /// use_text_duration is set; otherwise dialogue is shown with duration -1.
    /// </summary>
    public bool UseDuration { get { return text_to_display.Length < 1 || !_starter.full_cutscene || use_text_duration; } }
    public bool HasRun { get { return has_ran; } }
    /// <summary>
    /// On a change from false to true, resets _pathsComplete to true when there are no paths and to
    /// false otherwise, so each new activation waits on the paths again.
    /// </summary>
    public bool activated
    {
        set
        {
            if (!_activated && value)
            {
                _pathsComplete = (_paths == null);
            }
            _activated = value;
        }
    }

    /// <summary>
    /// Always true for steps without unlimited_duration; otherwise it waits for
    /// MarkUnlimetedDurationComplete or ResolveChoice.
    /// </summary>
    public bool UnlimitedDurationOver { get { return !unlimited_duration || _unlimitedDurationOver; } }
    private bool _unlimitedDurationOver;

    public bool PathsComplete { get { return !WaitForPathsToComplete || _pathsComplete; } }
    private bool _pathsComplete;

    /// <summary>
    /// Stays null when Awake finds no CutscenePather children; the null value is what marks a step
    /// with no paths.
    /// </summary>
    private List<CutscenePather> _paths;

    public void MarkUnlimetedDurationComplete()
    {
        _unlimitedDurationOver = true;
    }

    private Cutscene_starter _starterRef;
    /// <summary>
    /// Resolved lazily as well, so the starter is found even if it is accessed before Awake.
    /// </summary>
    private Cutscene_starter _starter
    {
        get
        {
            if (_starterRef == null)
            {
                _starterRef = GetComponentInParent<Cutscene_starter>();
            }

            return _starterRef;
        }
    }

    public Cutscene_starter GetStarter()
    {
        return _starter;
    }

    /// <summary>
    /// Caches the starter and registers every direct child that has a CutscenePather; deeper
    /// descendants are not scanned.
    /// </summary>
    private void Awake()
    {
        _starterRef = GetComponentInParent<Cutscene_starter>();

        if (transform.childCount > 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                CutscenePather path = transform.GetChild(i).GetComponent<CutscenePather>();
                if (path != null)
                {
                    addPath(path);
                }
            }
        }

        if (this._paths == null)
        {
            //No paths for this step, don't wait for anything.
            this.WaitForPathsToComplete = false;
        }
        else
        {
            // Example: a path step with event_duration 0 and WaitForPathsToComplete set is raised
            // to 0.05.
            if (this.WaitForPathsToComplete && event_duration < MIN_PATH_DURATION)
            {
                event_duration = MIN_PATH_DURATION;
            }
        }
    }

    const float MIN_PATH_DURATION = 0.05f;

    /// <summary>
    /// Runs the step on the physics tick after activation; RunStep clears the flag first, so the
    /// step runs once per activation.
    /// </summary>
    private void FixedUpdate()
    {
        if (_activated)
        {
            if (!has_ran || _starter.repeatable_cutscene)
            {
                // Clears any earlier unlimited-duration completion so that a rerun waits again.
                _unlimitedDurationOver = false;
                RunStep();
            }
        }
    }

    /// <summary>
    /// has_ran and the activation flag are set before any action, and current_step is set before
    /// the branch checks write next_step.
    /// </summary>
    public void RunStep()
    {
        has_ran = true;
        activated = false;

        _starter.current_step = this;

        switchCheck();

        // Runs after switchCheck, so on a step set up for both, the purchase outcome decides
        // next_step.
        purchaseCheck();

        runPaths();

        //Old system
        if (RunStepCallback != null)
        {
            RunStepCallback();
        }

        // Movement, dialogue and the rest follow the hero and pip toggles, so they act on objects
        // that have already been enabled or disabled.
        heroAndPipChecks();

        flipChecks();

        objectLifetimeChecks();

        runObjectMovement();

        runDialogue();

        if (this.spriterenderer != null)
        {
            this.spriterenderer.enabled = this.render_is_on;
        }
        
        runSound();

        playAnimations();

        runScreenShake();

        runSpawners();

        releasePlayerControl();

        endCutsceneCheck();

        dialogControllerCheck();

        handleMessageSends();

        companionHireCheck();
    }

    private void switchCheck()
    {
        if (CONTROLLER_CHECK || !GLOBALSWITCH_CHECK.IsEmpty())
        {
            //Enables 2 different triggers to activate in cutscene. 
            //Set NOT_USING_CONTROLLER in the next trigger to make sure that 
            //they don't happen at the same time
            if (!GLOBALSWITCH_CHECK.IsEmpty())
            {
                // Example: a switch that reads true gives choice 1, so next_step becomes
                // choice_go_to_step[1].
                int choice = GlobalStats.GetSwitchState(GLOBALSWITCH_CHECK, false) ? 1 : 0;
                go_to_step = choice_go_to_step[choice];
                _starter.next_step = go_to_step;
            }
            else if (CONTROLLER_CHECK)
            {
                int choice = InputHelper.IsUsingController ? 0 : 1;
                go_to_step = choice_go_to_step[choice];
                _starter.next_step = go_to_step;
            }

            // Because unlimited_duration is serialized state, a repeatable cutscene would
            // otherwise treat this step as limited on every later run.
            if (unlimited_duration)
            {
                unlimited_duration = false;

                //Start a delay to reactivate unlimited_duration - prevents
                //unlimited_duration steps from continuing forever.
                if (_starter.repeatable_cutscene)
                {
                    StartCoroutine(reactivate_unlimited());
                }
            }
        }
    }

    private void purchaseCheck()
    {
        // Deducts gold and routes next_step by the outcome; gold is checked before capacity, so a
        // player short on gold goes to index 0 even when the item can't be held.
        if (IsPurchaseStep && Purchase_loot != null)
        {
            bool lootObtained = true;

            // Example: cost 30 and 20 gold in the current world sends the player to
            // choice_go_to_step[0] with nothing charged.
            if (GlobalStats.globstats.HeroStats.GetGoldForWorld(RoomLoadingManager.GetCurrentWorldName()) < Purchase_loot.Cost)
            {
                _starter.next_step = choice_go_to_step[0];
                lootObtained = false;
            }
            else if (!ShopData.CanPurchase(Purchase_loot))
            {
                //This loot type can't be held any longer. Goto the next node!
                int noMoreNodeIndex = choice_go_to_step.Length > 2 ? 2 : 0;
                // With only two choices, index 0 is used again for the case where the item can't
                // be held.
                _starter.next_step = choice_go_to_step[noMoreNodeIndex];
                lootObtained = false;
            }
            else
            {
                // Example: 50 gold and a cost of 30 leave 20, and the step goes to
                // choice_go_to_step[1].
                GlobalStats.ChangeGold(-Purchase_loot.Cost);
                _starter.next_step = choice_go_to_step[1];
            }

            //We don't update immediately, we wait to see what the player does!
            unlimited_duration = false;

            // The loot is shown and the upgrade applied only after gold has been deducted.
            if(lootObtained)
            {
                OnLootGain();
            }
        }
    }

    private void runPaths()
    {
        if(_paths != null)
        {
            for (int i = 0; i < _paths.Count; i++)
            {
                // Paths start before the hero, object and dialogue actions of the same step.
                _paths[i].Run();
            }
        }
    }

    private void heroAndPipChecks()
    {
        // In each pair below, the disable flag wins when both flags are set.
        if (disable_anchor_follow_hero)
        {
            PlayerReference.PipAnchorScript.follow_hero = false;
        }
        else if (enable_anchor_follow_hero)
        {
            PlayerReference.PipAnchorScript.follow_hero = true;
        }

        if (disable_hero)
        {
            PlayerReference.PlayerScript.Deactivate();
        }
        else if (enable_hero)
        {
            PlayerReference.PlayerScript.Activate();
        }

        if (disable_pip)
        {
            PlayerReference.PipObject.SetActive(false);
        }
        else if (enable_pip)
        {
            PlayerReference.PipObject.SetActive(true);
        }
    }

    /// <summary>
    /// flipx flips SpriteRenderers of linked objects for other, or sets the hero's direction to -1
    /// or 1 for barbar; scale_flipx sets the x scale to -1 or 1 on linked objects or on the first
    /// companion. Any direction other than left or right leaves the target unchanged.
    /// </summary>
    private void flipChecks()
    {
        if (flipx)
        {
            if (npc_source == NPC_type.other)
            {
                for (int i = 0; i < linked_gameobject.Length; i++)
                {
                    if (linked_gameobject[i] == null)
                    {
                        Debug.LogError("Null linked gameobject when attempting sprite flip in cutscene step '" + gameObject.name + "'.");
                        continue;
                    }

                    SpriteRenderer sr = linked_gameobject[i].GetComponent<SpriteRenderer>();
                    if (sr == null)
                    {
                        Debug.LogError("No SpriteRenderer on linked object '" + linked_gameobject[i].name + "', attempting sprite flip in cutscene step '" + gameObject.name + "'.");
                        continue;
                    }

                    if (direction == direction_to_take.left)
                    {
                        sr.flipX = true;
                    }
                    else if (direction == direction_to_take.right)
                    {
                        sr.flipX = false;
                    }
                }
            }
            else if (npc_source == NPC_type.barbar)
            {
                if (direction == direction_to_take.left)
                {
                    PlayerReference.PlayerScript.direction = -1;
                }
                else if (direction == direction_to_take.right)
                {
                    PlayerReference.PlayerScript.direction = 1;
                }
            }
        }

        if (scale_flipx)
        {
            if (npc_source == NPC_type.other)
            {
                for (int i = 0; i < linked_gameobject.Length; i++)
                {
                    if (linked_gameobject[i] == null)
                    {
                        Debug.LogError("Null linked gameobject when attempting scale flip in cutscene step '" + gameObject.name + "'.");
                        continue;
                    }

                    if (direction == direction_to_take.left)
                    {
                        linked_gameobject[i].transform.SetScaleX(-1);
                    }
                    else if (direction == direction_to_take.right)
                    {
                        linked_gameobject[i].transform.SetScaleX(1);
                    }
                }
            }

            if (npc_source == NPC_type.companion)
            {
                if (PlayerReference.CurrentCompanionCount <= 0)
                {
                    Debug.LogError("No current companion found, attempting scale flip of companion in cutscene step '" + gameObject.name + "'.");
                    // Leaves only flipChecks; RunStep still goes on to the remaining actions.
                    return;
                }

                if (direction == direction_to_take.left)
                {
                    PlayerReference.GetCompanion(0).transform.SetScaleX(-1);
                }
                else if (direction == direction_to_take.right)
                {
                    PlayerReference.GetCompanion(0).transform.SetScaleX(1);
                }
            }
        }
    }

    /// <summary>
    /// Runs destroy, disable, enable and then create, so an object listed in both Disable_this and
    /// Enable_this ends up active.
    /// </summary>
    private void objectLifetimeChecks()
    {
        if (Destroy_this != null)
        {
            for (int i = 0; i < Destroy_this.Length; i++)
            {
                if (Destroy_this[i] != null)
                {
                    Destroy(Destroy_this[i]);
                }
            }
        }

        if (Disable_this != null)
        {
            for (int i = 0; i < Disable_this.Length; i++)
            {
                if (Disable_this[i] != null)
                {
                    Disable_this[i].SetActive(false);
                }
            }
        }

        if (Enable_this != null)
        {
            for (int i = 0; i < Enable_this.Length; i++)
            {
                if (Enable_this[i] != null)
                {
                    Enable_this[i].SetActive(true);
                }
            }
        }

        if (Create_this != null)
        {
            for (int i = 0; i < Create_this.Length; i++)
            {
                if (Create_this[i] != null)
                {
                    // Objects with a PooledObject come from ObjectPools.Retain; all others are
                    // instantiated.
                    PooledObject pooled = Create_this[i].GetComponent<PooledObject>();
                    if (pooled == null)
                    {
                        // Places the copy at destination i plus offset i, with z 0 and no
                        // rotation.
                        Instantiate(Create_this[i], new Vector3(created_obj_destination[i].transform.position.x + created_obj_offset[i].x, created_obj_destination[i].transform.position.y + created_obj_offset[i].y, 0), Quaternion.identity);
                    }
                    else if (created_obj_destination.Length <= i)
                    {
                        Debug.LogError("Not enough created obj destinations: " + transform.parent.name + "." + gameObject.name);
                    }
                    else
                    {
                        // Only x and y are set on the pooled object.
                        ObjectPools.Retain(pooled)
                            .transform.SetPosition2D(created_obj_destination[i].transform.position.x + created_obj_offset[i].x,
                                         created_obj_destination[i].transform.position.y + created_obj_offset[i].y);
                    }
                }
            }
        }
    }

    private void runObjectMovement()
    {
        // Each linked object is first placed at teleport_destination, or at the npc_destination
        // NPC when there is no teleport target, and is then shifted by tweentransition.
        if (linked_gameobject.Length != 0 && npc_source == NPC_type.other)
        {
            for (int i = 0; i < linked_gameobject.Length; i++)
            {
                if (linked_gameobject[i] == null)
                {
                    Debug.LogError("Missing linked gameobject for runObjectMovement on cutscene step " + gameObject.name + " in scene " + gameObject.scene.name);
                    continue;
                }

                Transform t = linked_gameobject[i].transform;
                if (teleport_destination != null)
                {
                    if (only_Y)
                    {
                        t.SetY(teleport_destination.transform.position.y);
                    }
                    else
                    {
                        t.SetPosition2D(teleport_destination.transform.position);
                    }
                }
                else if (npc_destination != NPC_type.other)
                {
                    // A missing NPC is only logged at info level and the object stays where it is.
                    GameObject npc = PlayerReference.GetNPC(npc_destination);
                    if (npc != null)
                    {
                        if (only_Y)
                        {
                            t.SetY(npc.transform.position.y);
                        }
                        else
                        {
                            t.SetPosition2D(npc.transform.position);
                        }
                    }
                    else
                    {
                        Debug.Log("Cutscene_steps - teleport destination - NPC of type '" + npc_destination + "' not found. Might be ok in some cases.");
                    }
                }

                // Example: tweentransition (2,1,0) moves an object at (5,3) to (7,4) at once when
                // tween_speed is 0, or over 0.5 seconds when it is 0.5.
                if (tweentransition != new Vector3(0, 0))
                {
                    if (tween_speed == 0)
                    {
                        t.SetPosition2D(t.position.x + tweentransition.x, t.position.y + tweentransition.y);
                    }
                    else
                    {
                        // The target is computed from the position after any teleport above.
                        LeanTween.move(linked_gameobject[i], new Vector3(t.position.x + tweentransition.x, t.position.y + tweentransition.y, 0), tween_speed);
                    }
                }
            }
        }

        // For a named NPC source, only teleport_destination is used as a destination;
        // npc_destination is not used here.
        if (npc_source != NPC_type.other)
        {
            if (teleport_destination != null)
            {
                GameObject npc = PlayerReference.GetNPC(npc_source);
                if (npc != null)
                {
                    npc.transform.SetPosition2D(teleport_destination.transform.position);
                }
                else
                {
                    Debug.LogError("Cutscene_steps - teleport source - NPC of type '" + npc_source + "' not found!");
                }
            }

            if (tweentransition != new Vector3(0, 0))
            {
                GameObject npc = PlayerReference.GetNPC(npc_source);
                if (npc != null)
                {
                    if (tween_speed == 0)
                    {
                        npc.transform.SetPosition2D(npc.transform.position.x + tweentransition.x, npc.transform.position.y + tweentransition.y);
                    }
                    else
                    {
                        LeanTween.move(npc, new Vector3(npc.transform.position.x + tweentransition.x, npc.transform.position.y + tweentransition.y, 0), tween_speed);
                    }
                }
                else
                {
                    Debug.LogError("Cutscene_steps - tween source - NPC of type '" + npc_source + "' not found!");
                }
            }
        }
    }

    private void runDialogue()
    {
        // A line is shown only when there is exactly one text entry and no choice controller.
        if (activate_dialogue_controller == false && text_to_display.Length == 1)
        {
            Text_manager voiceToUse;
            // With no voice type set, an error is logged and a voice is requested with an empty
            // name.
            if (TextVoiceType == null)
            {
                Debug.LogError("Missing TextVoiceType for: " + text_to_display + " Step: " + gameObject.name);
                voiceToUse = CanvasWorld.Instance.GetAvailableVoice("");
            }
            else
            {
                voiceToUse = CanvasWorld.Instance.GetAvailableVoice(TextVoiceType.NPCName);
            }

            string localizedText = (TextPreLocalized) ?
                this.text_to_display[0] : LocalizationManager.GetLocalizedText(text_to_display[0], getSource());

            // Purchase steps pass the text through the upgrade's FillInText before display.
            if (Purchase_loot != null)
            {
                localizedText = Purchase_loot.FillInText(localizedText);
            }

            //Even if use_text_duration is false we still want to use it if it's a skipable full_cutscene (delay cutscene)
            float dialogueDuration = (UseDuration) ? text_duration : -1;

            // The completion callback records the finish time in step_dialogue_finish_time; the
            // duration is -1 whenever UseDuration is false.
            voiceToUse.DisplayText(localizedText, dialogueDuration, true, false, true, TextVoiceType, delegate ()
            {
                step_dialogue_finish_time = Time.fixedTime;
            });

            if(use_teleport_destination_fortext)
            {
                positionVoiceToUse(voiceToUse);
            }
        }
    }

    /// <summary>
    /// Uses teleport_destination first, then the npc_destination NPC; the extra -0.5 on y applies
    /// in both cases. Example: a target at (4,2) with offsets 0 and 1.5 puts the text at (4,3).
    /// </summary>
    private void positionVoiceToUse(Text_manager voiceToUse)
    {
        if (teleport_destination != null)
        {
            voiceToUse.transform.SetPosition2D(teleport_destination.transform.position.x + text_destination_X_offset,
                               teleport_destination.transform.position.y + text_destination_Y_offset - 0.5f);
        }
        else if (npc_destination != NPC_type.other)
        {
            GameObject npc = PlayerReference.GetNPC(npc_destination);
            if (npc != null)
            {
                // Converting to Vector2 drops the NPC's z.
                Vector2 npcXY = npc.transform.position;

                voiceToUse.transform.SetPosition2D(npcXY.x + text_destination_X_offset,
                                   npcXY.y + text_destination_Y_offset - 0.5f);
            }
            else
            {
                Debug.LogError("Cutscene_steps - dialogue display - NPC of type '" + npc_destination + "' not found!");
            }
        }
        else
        {
            Debug.LogError("Cutscene_steps - no teleport destination set for dialog! obj: " + this.gameObject.name);
        }
    }

    private void runSound()
    {
        if (Sound_to_play != null)
        {
            // Non-music sounds play on the nearest AudioSource found on this object or its
            // parents.
            if (!is_music)
            {
                AudioSource parentSource = this.GetComponentInParent<AudioSource>();
                if (parentSource != null)
                {
                    // Example: sound_volume 0.5 with a global SFX volume of 0.8 plays at 0.4.
                    parentSource.PlayOneShot(Sound_to_play, this.sound_volume * AudioSfxController.GetSfxVolume());
                }
                else
                {
                    // Without an AudioSource the raw sound_volume is passed, and any SFX scaling
                    // is left to AudioSfxController.
                    AudioSfxController.PlayClipAtPoint(Sound_to_play, transform.position, this.sound_volume);
                }
            }
            else
            {
                Debug.LogError("Attempted to use old system to play sound '" + Sound_to_play.name + "' in room '" + gameObject.scene.name + "' from cutscene '" + transform.parent.gameObject.name + "'.");
            }
        }

        if (stop_music)
        {
            Debug.LogError("Attempted to use old system to stop sound in room '" + gameObject.scene.name + "' from cutscene '" + transform.parent.gameObject.name + "'.");
        }
    }

    private void playAnimations()
    {
        // Each anim[i] plays the state named by animation_clip[i]; a missing state only logs a
        // warning, and Play is still called.
        if (anim != null)
        {
            for (int i = 0; i < anim.Length; i++)
            {
                if(!anim[i].HasState(0, Animator.StringToHash(animation_clip[i].name)))
                {
                    Debug.LogWarning("Cutscene Step '" + gameObject.name + "': Animator for '"+ anim[i].gameObject.name + "' has no state titled '" + animation_clip[i].name + "'.");
                }
                anim[i].Play(animation_clip[i].name);
            }
        }

        //Special Case
        if (anim == null || anim.Length == 0)
        {
            // With no animators, a barbar step that has at least two clips plays the second one,
            // index 1, on the player's Animator.
            if (animation_clip != null && animation_clip.Length > 1 && npc_source == NPC_type.barbar)
            {
                PlayerReference.GameObject.GetComponent<Animator>().Play(animation_clip[1].name);
            }
        }
    }

    private void runScreenShake()
    {
        if (shakepower > 0)
        {
            CameraShakeHelpers.ShakeWithImpact(Camera.main, shakepower);
        }
    }

    private void runSpawners()
    {
        if (spawner_activate != null)
        {
            for (int i = 0; i < spawner_activate.Length; i++)
            {
                // Turns each spawner on and copies its timer_until_spawn into startspawn.
                spawner_activate[i].spawning = true;
                spawner_activate[i].startspawn = spawner_activate[i].timer_until_spawn;
            }
        }
    }

    private void releasePlayerControl()
    {
        if (release_control)
        {
            PlayerReference.PlayerScript.control = true;
        }
    }

    private void endCutsceneCheck()
    {
        // A step whose text waits for input, with UseDuration false, does not end the cutscene
        // here even when it is marked last.
        if (UseDuration && last_cutscene_step)
        {
            _starter.isON = false;
        }
    }

    private void dialogControllerCheck()
    {
        // Opens the choice screen with the text entries as options; the player's pick comes back
        // through ResolveChoice.
        if (activate_dialogue_controller)
        {
            if (text_to_display.Length == 0)
            {
                Debug.LogWarning("Activating dialogue controller with no text to display on cutscene step '" + gameObject.name + "'!");
            }

            DialogueSelectScreen diagSelectScreen = GameHudScreen.Instance.ShowDialogSelect();
            diagSelectScreen.SetTextChoices(text_to_display);
            diagSelectScreen.choice_delegate = ResolveChoice;
        }
    }

    private void handleMessageSends()
    {
        // Runs in this order: global event, switch on, switch off, then run_this_function. Naming
        // the same switch in both switch fields leaves it off.
        if(!GlobalEventMessage.IsEmpty())
        {
            EventNotifier.Event e = new EventNotifier.Event();
            e.Name = GlobalEventMessage;

            GlobalEvents.SendEvent(e);
        }

        if (!set_this_global_switch_ON.IsEmpty())
        {
            GlobalStats.SetSwitchState(set_this_global_switch_ON, true);
        }

        if (!set_this_global_switch_OFF.IsEmpty())
        {
            GlobalStats.SetSwitchState(set_this_global_switch_OFF, false);
        }

        //Send run_this_function as an event to a script - player, or companion
        if (!run_this_function.IsEmpty())
        {
            if (npc_source == NPC_type.other)
            {
                if (event_trigger_target == null)
                {
                    Debug.LogError("Missing event_trigger_target on cutscene step " + gameObject.name + " on cutscene " + transform.parent.gameObject.name);
                    // Leaves only this method; companionHireCheck in RunStep still runs.
                    return;
                }

                EventNotifier.Event info = new EventNotifier.Event();
                info.Name = run_this_function;

                event_trigger_target.SendEvent(info);
            }
            else if (npc_source == NPC_type.companion)
            {
                GameObject companion = PlayerReference.GetCompanion(0);
                if (companion == null)
                {
                    Debug.LogError("No companion exists to target on cutscene step " + gameObject.name + " on cutscene " + transform.parent.gameObject.name);
                    return;
                }

                // Activated first, because Unity does not deliver BroadcastMessage to inactive
                // objects.
                companion.SetActive(true);
                companion.BroadcastMessage(run_this_function);
            }
        }
    }

    private void companionHireCheck()
    {
        if (Companion != null)
        {
            Companion.BeginFollowing();
        }
    }

    /// <summary>
    /// Waits 0.1 seconds of pausable time, then turns unlimited_duration back on.
    /// </summary>
    IEnumerator reactivate_unlimited()
    {
        yield return PausableWait.WaitForSecondsPausable(this, 0.1f);
        unlimited_duration = true;
    }

    /// <summary>
    /// Called by the dialogue select screen with the picked index; it shows that entry and routes
    /// next_step to the matching choice_go_to_step entry. Example: picking 1 shows
    /// text_to_display[1] and goes to choice_go_to_step[1].
    /// </summary>
    void ResolveChoice(int choice)
    {
        _starter.MarkStepchange();

        //Run this line of text, go to this step
        Text_manager voiceToUse = CanvasWorld.Instance.GetAvailableVoice(TextVoiceType.NPCName);
        //Even if use_text_duration is false we still want to use it if it's a skipable full_cutscene (delay cutscene)
        float dialogueDuration = (UseDuration) ? text_duration : -1;
        // The entry is shown as stored, without the localization lookup that runDialogue performs.
        voiceToUse.DisplayText(this.text_to_display[choice], dialogueDuration, true, false, false, TextVoiceType, delegate ()
        {
            step_dialogue_finish_time = Time.fixedTime;
        });
        if (use_teleport_destination_fortext)
        {
            positionVoiceToUse(voiceToUse);
        }
        else
        {
            // Without the destination option, the text is placed relative to the player.
            voiceToUse.transform.SetPosition2D(PlayerReference.Transform.position.x + text_destination_X_offset,
                                                PlayerReference.Transform.position.y + text_destination_Y_offset - 0.5f);
        }

        _starter.next_step = choice_go_to_step[choice];

        // Ends the unlimited wait so that UnlimitedDurationOver becomes true.
        _unlimitedDurationOver = true;
    }

    /// <summary>
    /// For upgrades whose type is not None, shows the sprite of the first linked object through the
    /// inventory's first-pickup callback when the player is alive and the callback is set; the
    /// upgrade is applied in every case.
    /// </summary>
    void OnLootGain()
    {
        // show the loot!
        if (Purchase_loot.Type != UpgradeType.UpgradeCategory.None)
        {
            if (PlayerReference.IsAlive && PlayerReference.PlayerScript.Inventory.FirstItemPickupCallback != null)
            {
                if (linked_gameobject.Length > 0)
                {
                    SpriteRenderer sr = linked_gameobject[0].GetComponent<SpriteRenderer>();
                    if (sr != null)
                    {
                        PlayerReference.PlayerScript.Inventory.FirstItemPickupCallback(sr.sprite);
                        if (HideStoreObjOnPurchase)
                        {
                            // Hides the store object's sprite only when a sprite was shown.
                            sr.enabled = false;
                        }
                    }
                }
            }
        }

        ShopData.ApplyUpgrade(Purchase_loot, true);
    }

    void addPath(CutscenePather path)
    {
        //First path being added. Assume all other paths are OK and we'll just add this one.
        if (_paths == null)
        {
            // The child count is an upper bound on the number of paths, so the list does not need
            // to grow.
            _paths = new List<CutscenePather>(this.transform.childCount);
        }

        _paths.Add(path);

        // Each path reports its completion to pathComplete.
        path.PathCompleteCallback += pathComplete;
    }

    /// <summary>
    /// Called when any path finishes; sets _pathsComplete only once every registered path reports
    /// Complete, and ignores which path called.
    /// </summary>
    void pathComplete(Pathing.IPather path)
    {
        for(int i = 0; i < _paths.Count; i++)
        {
            if(!_paths[i].Complete)
            {
                //No need to check further.
                return;
            }
        }

        //All paths are complete.
        _pathsComplete = true;
    }

    /// <summary>
    /// Supplies the source argument for the localization lookup in runDialogue; it returns null.
    /// </summary>
    private string getSource()
    {
        return null;
    }
}
