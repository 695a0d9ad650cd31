/*
 * Turns an NpcConversation tree into pooled cutscene steps parented under a Cutscene_starter, then
 * starts that starter. RunConversation passes this component's prefab-based step builders to the
 * static RunConversationHelper. The helper releases old steps, marks the conversation as seen in a
 * global switch, and builds steps recursively from the first entry. Single-line entries chain
 * through go_to_step, and dialog choices get one branch per choice. A missing entry resolves to
 * FinalStep. Built steps are also released after each room switch, with FinalStep always kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampfireConversationController : MonoBehaviour {
    public NpcConversationCollection AllConvos;
    public Transform OurSpeakingPosition;
    public Transform DraiSpeakingPosition;
    public Transform TwigsSpeakingPosition;
    public Transform DrakeSpeakingPosition;
    public GameObject CustomSpeakingPosition;
    public Cutscene_starter CutsceneStarter;
    public Cutscene_steps SingleLineStepPrefab;
    public Cutscene_steps DialogChoiceStepPrefab;
    public Cutscene_steps FinalStep;

    void Awake() {
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
    }

    /// <summary>
    /// Uses this object for the seen-switch and this component's builders, so speaker positions
    /// come from its own inspector fields.
    /// </summary>
    public void RunConversation(NpcConversation convo) {
        RunConversationHelper(convo, gameObject, CutsceneStarter, FinalStep, addSingleLineStep, addDialogChoiceStep);
    }

    public delegate Cutscene_steps AddStepDelegate(NpcConversationEntry entry);
    /// <summary>
    /// Being static and taking its step factories as delegates, it depends on no instance state. It
    /// clears first because every step it builds is reparented under the starter, and the starter's
    /// children are what ClearSteps releases.
    /// </summary>
    public static void RunConversationHelper(NpcConversation convo, GameObject obj, Cutscene_starter starter, Cutscene_steps finalStep, AddStepDelegate addSingleLineCallback, AddStepDelegate addDialogChoiceCallback) {
        ClearSteps(starter, finalStep);

        // Mark later conversation viewing
        GlobalStats.SetSwitchState(convo.GetGlobalSwitchKey(), true, obj);

        Cutscene_steps firstStepScript = addStepForEntry(convo.FirstEntry, starter, finalStep, addSingleLineCallback, addDialogChoiceCallback);
        // The starter points at the first entry for all three roles before StartManually runs.
        starter.next_step = firstStepScript;
        starter.current_step = firstStepScript;
        starter.default_repeatable_step = firstStepScript;

        starter.StartManually();
    }

    public static void ClearSteps(Cutscene_starter starter, Cutscene_steps finalStep) {
        // Every child of the starter is expected to carry a Cutscene_steps component. All of them
        // except finalStep go back to the pool.
        for(int i = 0; i < starter.transform.childCount; i++) {
            Cutscene_steps step = starter.transform.GetChild(i).GetComponent<Cutscene_steps>();
            // Don't delete final step, duh
            if (step != finalStep) {
                step.PooledRelease();
            }
        }
    }

    /// <summary>
    /// Builds depth-first: a step's successors are created and attached before the step itself is
    /// reparented. A null entry ends its branch at the single shared finalStep. An entry reached by
    /// two choices is built twice, once per path.
    /// </summary>
    static Cutscene_steps addStepForEntry(NpcConversationEntry entry, Cutscene_starter starter, Cutscene_steps finalStep, AddStepDelegate addSingleLineCallback, AddStepDelegate addDialogChoiceCallback) {
        if (entry == null) {
            return finalStep;
        }

        Cutscene_steps stepScript = null;

        switch (entry.Type) {
            case NpcConversationEntry.EntryType.DialogChoice:
                stepScript = addDialogChoiceCallback(entry);
                // Holds one target per choice, in DialogChoices order, so displayed choice i leads
                // to choice_go_to_step[i].
                stepScript.choice_go_to_step = new Cutscene_steps[entry.DialogChoices.Length];
                for (int i = 0; i < entry.DialogChoices.Length; i++) {
                    stepScript.choice_go_to_step[i] = addStepForEntry(entry.DialogChoices[i].NextEntry, starter, finalStep, addSingleLineCallback, addDialogChoiceCallback);
                }
                break;
            default:
                stepScript = addSingleLineCallback(entry);
                stepScript.go_to_step = addStepForEntry(entry.NextEntry, starter, finalStep, addSingleLineCallback, addDialogChoiceCallback);
                break;
        }

        stepScript.transform.SetParent(starter.transform, false);
        stepScript.transform.localPosition = Vector3.zero;
        // Puts the new step just before the previous last child, so if finalStep is last it stays
        // last. Example: children [A, Final] become [A, Final, New] after SetParent; childCount -
        // 2 = 1 moves New, giving [A, New, Final].
        stepScript.transform.SetSiblingIndex(starter.transform.childCount - 2);

        return stepScript;
    }

    /// <summary>
    /// Only the first text slot is written, so the single-line prefab's text_to_display must
    /// already hold at least one element.
    /// </summary>
    Cutscene_steps addSingleLineStep(NpcConversationEntry entry) {
        Cutscene_steps stepScript = SingleLineStepPrefab.PooledRetain();
        entry.SetupStepHelper(stepScript);

        stepScript.TextVoiceType = entry.VoiceType;
        stepScript.text_to_display[0] = entry.Text;
        stepScript.Sound_to_play = entry.SfxToPlay;
        stepScript.sound_volume = entry.SfxVolume;

        // Barbar and Pip are targeted through npc_destination with no teleport point. Other named
        // speakers teleport to their fixed positions, and any unlisted speaker uses
        // OurSpeakingPosition.
        switch (entry.NpcSpeaker) {
            case NpcConversationEntry.Speaker.Barbar:
                stepScript.teleport_destination = null;
                stepScript.npc_destination = NPC_type.barbar;
                break;
            case NpcConversationEntry.Speaker.Pip:
                stepScript.teleport_destination = null;
                stepScript.npc_destination = NPC_type.pip;
                break;
            case NpcConversationEntry.Speaker.Drai:
                stepScript.teleport_destination = DraiSpeakingPosition.gameObject;
                stepScript.npc_destination = NPC_type.none;
                break;
            case NpcConversationEntry.Speaker.Twigs:
                stepScript.teleport_destination = TwigsSpeakingPosition.gameObject;
                stepScript.npc_destination = NPC_type.none;
                break;
            case NpcConversationEntry.Speaker.Drake:
                stepScript.teleport_destination = DrakeSpeakingPosition.gameObject;
                stepScript.npc_destination = NPC_type.none;
                break;
            case NpcConversationEntry.Speaker.Custom1:
                stepScript.teleport_destination = CustomSpeakingPosition;
                stepScript.npc_destination = NPC_type.none;
                break;
            default:
                stepScript.teleport_destination = OurSpeakingPosition.gameObject;
                stepScript.npc_destination = NPC_type.none;
                break;
        }

        return stepScript;
    }

    Cutscene_steps addDialogChoiceStep(NpcConversationEntry entry) {
        Cutscene_steps stepScript = DialogChoiceStepPrefab.PooledRetain();
        entry.SetupStepHelper(stepScript);
        // A fresh array sized to the choices replaces the prefab's text list, keeping text index i
        // aligned with choice_go_to_step[i].
        stepScript.text_to_display = new string[entry.DialogChoices.Length];

        stepScript.Sound_to_play = entry.SfxToPlay;
        stepScript.sound_volume = entry.SfxVolume;

        for (int i = 0; i < entry.DialogChoices.Length; i++) {
            stepScript.text_to_display[i] = entry.DialogChoices[i].ChoiceText;
        }

        return stepScript;
    }

    /// <summary>
    /// Returns the built steps to the pool after a room switch so none stay parented under the
    /// starter.
    /// </summary>
    void onPostRoomTransition(EventNotifier.Event e) {
        ClearSteps(CutsceneStarter, FinalStep);
    }
}
