/*
 * Lets the player start a chat with an NPC. Interacting collects up to three conversations that
 * can run now, writes their choice texts and jump steps into a choice step ahead of a final
 * nevermind entry, and starts the intro cutscene. Picking a choice raises ChooseConversation1 to
 * 3. These run the matching entry of _validConvos through CampfireConversationController, which is
 * handed two builders that turn conversation entries into pooled cutscene steps. A room switch
 * clears the built steps.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;


public class NpcConversationHandler : Interactable
{
    public NpcConversationCollection AllConvos;
    public Transform OurSpeakingPosition;
    public GameObject TwigsSpeakingPosition;

    public Cutscene_starter IntroCutsceneStarter;
    public Cutscene_starter ConvoCutsceneStarter;

    public Cutscene_steps ChooseConversationStep;
    public Cutscene_steps[] StartConversationSteps;

    public Cutscene_steps NevermindStep;
    public Cutscene_steps SingleLineStepPrefab;
    public Cutscene_steps DialogChoiceStepPrefab;

    public Cutscene_steps FinalStep;

    /// <summary>
    /// Filled by StartConversation and read by the choice handlers by index. It reflects only the
    /// most recent interaction.
    /// </summary>
    private List<NpcConversation> _validConvos;


    void Awake()
    {
        _validConvos = new List<NpcConversation>(3);

        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
        EventNotifier notifier = GetComponent<EventNotifier>();
        notifier.Listen("ChooseConversation1", this, ChooseConversation1);
        notifier.Listen("ChooseConversation2", this, ChooseConversation2);
        notifier.Listen("ChooseConversation3", this, ChooseConversation3);
    }


    public override void OnInteract()
    {
        StartConversation();
    }

    public override bool CanInteract()
    {
        if(!base.CanInteract())
        {
            return false;
        }

        // Interaction is refused while any cutscene plays, while the intro starter runs, or until
        // its repeat cooldown has run out.
        return !GlobalStats.globstats.cutscene_is_ON && !IntroCutsceneStarter.isON && IntroCutsceneStarter.timer_repeatable_cooldown <= 0f;
    }

    public override void OnEnterNearby()
    {
    }

    public override void OnExitNearby()
    {
    }


    private void StartConversation()
    {
        // First, go through all the convos and find the valid ones.
        _validConvos.Clear();
        // The first three runnable conversations in AllConvos order win, and later ones are
        // ignored.
        for(int i = 0; i < AllConvos.Conversations.Length; ++i)
        {
            NpcConversation convo = AllConvos.Conversations[i];
            if(convo.CanRun())
            {
                _validConvos.Add(convo);
                if(_validConvos.Count >= 3)
                {
                    break;
                }
            }
        }

        // The last entry holds the nevermind text. It is saved before the array may be replaced by
        // a blank one.
        string nevermind_text = ChooseConversationStep.text_to_display[ChooseConversationStep.text_to_display.Length - 1];

        // The array is resized to one slot per valid conversation plus nevermind. For example, two
        // valid conversations give three slots, with nevermind at index 2.
        if(ChooseConversationStep.text_to_display.Length != _validConvos.Count + 1)
        {
            ChooseConversationStep.text_to_display = new string[_validConvos.Count + 1];
        }

        for(int i = 0; i < _validConvos.Count; ++i)
        {
            ChooseConversationStep.text_to_display[i] = _validConvos[i].DialogChoiceString;
            // StartConversationSteps needs at least as many entries as there are valid
            // conversations, up to three.
            ChooseConversationStep.choice_go_to_step[i] = StartConversationSteps[i];
        }

        // Now add the nevermind option.
        ChooseConversationStep.text_to_display[ChooseConversationStep.text_to_display.Length - 1] = nevermind_text;
        // Nevermind's jump target sits right after the last conversation, at the same index as its
        // text.
        ChooseConversationStep.choice_go_to_step[_validConvos.Count] = NevermindStep;
        IntroCutsceneStarter.StartManually();
    }

    private void runConvo(NpcConversation convo)
    {
        CampfireConversationController.RunConversationHelper(convo, gameObject, ConvoCutsceneStarter, FinalStep, addSingleLineStep, addDialogChoiceStep);
    }

    private Cutscene_steps addSingleLineStep(NpcConversationEntry entry)
    {
        // The text goes into element 0 of the pooled step's existing array, so the prefab needs at
        // least one text slot.
        Cutscene_steps new_step = SingleLineStepPrefab.PooledRetain<Cutscene_steps>();
        entry.SetupStepHelper(new_step);

        new_step.TextVoiceType = entry.VoiceType;
        new_step.text_to_display[0] = entry.Text;
        new_step.Sound_to_play = entry.SfxToPlay;
        new_step.sound_volume = entry.SfxVolume;

        // TargetNpc, Drai and any unlisted speaker teleport to our speaking position. Barbar and
        // Pip use an NPC destination with no teleport, and Twigs teleports to the Twigs position.
        switch(entry.NpcSpeaker)
        {
            case NpcConversationEntry.Speaker.TargetNpc:
            case NpcConversationEntry.Speaker.Drai:
            default:
                new_step.teleport_destination = OurSpeakingPosition.gameObject;
                new_step.npc_destination = NPC_type.none;
                break;
            case NpcConversationEntry.Speaker.Barbar:
                new_step.teleport_destination = null;
                new_step.npc_destination = NPC_type.barbar;
                break;
            case NpcConversationEntry.Speaker.Pip:
                new_step.teleport_destination = null;
                new_step.npc_destination = NPC_type.pip;
                break;
            case NpcConversationEntry.Speaker.Twigs:
                new_step.teleport_destination = TwigsSpeakingPosition;
                new_step.npc_destination = NPC_type.none;
                break;
        }

        return new_step;
    }

    private Cutscene_steps addDialogChoiceStep(NpcConversationEntry entry)
    {
        Cutscene_steps new_step = DialogChoiceStepPrefab.PooledRetain<Cutscene_steps>();
        entry.SetupStepHelper(new_step);

        // Unlike the single-line step, the choice step gets a fresh array sized to the entry's
        // choices.
        new_step.text_to_display = new string[entry.DialogChoices.Length];
        new_step.Sound_to_play = entry.SfxToPlay;
        new_step.sound_volume = entry.SfxVolume;
        for(int i = 0; i < entry.DialogChoices.Length; ++i)
        {
            new_step.text_to_display[i] = entry.DialogChoices[i].ChoiceText;
        }

        return new_step;
    }

    private void ChooseConversation1(EventNotifier.Event e)
    {
        // Each event picks the conversation at the same position in the menu built by the last
        // StartConversation, here index 0.
        runConvo(_validConvos[0]);
    }

    private void ChooseConversation2(EventNotifier.Event e)
    {
        runConvo(_validConvos[1]);
    }
    private void ChooseConversation3(EventNotifier.Event e)
    {
        runConvo(_validConvos[2]);
    }

    private void onPostRoomTransition(EventNotifier.Event e)
    {
        // Steps built for a conversation are dropped after every room switch.
        clearSteps();
    }

    private void clearSteps()
    {
        CampfireConversationController.ClearSteps(ConvoCutsceneStarter, FinalStep);
    }

}
