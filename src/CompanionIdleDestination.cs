using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Rewired;
using NaughtyAttributes;

public class CompanionIdleDestination : Interactable
{
    public enum IdleAction
    {
        Sit,
        Stand
    }
    /// <summary>
    /// Its CompanionKey is compared with the saved hero companion key to tell whether this
    /// companion is the current follower.
    /// </summary>
    public CompanionType TargetCompanion;
    public IdleAction IdleActionType;
    public Transform portPosition;
    /// <summary>
    /// Optional switch names: companionSwitchesOk requires the joined switch on and the dead switch
    /// off, and it skips a check whose name is empty.
    /// </summary>
    public string CompanionJoinedSwitchName, CompanionDeadSwitchName;
    public GameObject CompanionPrefab;
    public GameObject cutsceneCompanion, CutsceneAccessory;
    public Cutscene_starter sitdownWhenFollower, sitdownWhenNoFollower, sitdownNoFollowerCampUnlocked, standupAndFollow;
    /// <summary>
    /// Its text_to_display and choice_go_to_step arrays are rewritten on every interaction, but the
    /// last text entry is kept and paired with NevermindStep.
    /// </summary>
    public Cutscene_steps ChooseConversationStep;
    /// <summary>
    /// Indexed in step with the offered conversations, so it needs at least as many entries as can
    /// be offered, which is three.
    /// </summary>
    public Cutscene_steps[] StartConversationSteps;
    public Cutscene_steps NevermindStep;
    public CampfireConversationController ConversationController;
    public PlayerNearby PlayerNearbyChecker;
    public bool CheckForUpgradeCount;
    [ShowIf("CheckForUpgradeCount")]
    public string GlobalSwitchToSetIfEnoughUpgrades = "STONES_READY";
    [ShowIf("CheckForUpgradeCount")]
    public GameObject TimeToTurnInUpgradesIndicator;
    bool _isShowingSittingCompanion { get { return cutsceneCompanion.activeInHierarchy; } }
    /// <summary>
    /// Conversations offered by the last StartConversation call, in dialog-choice order;
    /// ChooseConversation1 to 3 index into it.
    /// </summary>
    List<NpcConversation> _validConvos;
    void Awake()
    {
        if (portPosition == null)
            portPosition = transform;
        
        _validConvos = new List<NpcConversation>(3);

        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);
        GlobalEvents.Listen("ROOM_SWITCH", this, onPreTransition);
        // Requires an EventNotifier on the same GameObject; these named events reach the handlers
        // below.
        EventNotifier notifier = GetComponent<EventNotifier>();
        notifier.Listen("ConfirmFollower", this, ConfirmFollower);
        notifier.Listen("LeaveFollower", this, LeaveFollower);
        notifier.Listen("ChooseConversation1", this, ChooseConversation1);
        notifier.Listen("ChooseConversation2", this, ChooseConversation2);
        notifier.Listen("ChooseConversation3", this, ChooseConversation3);
        notifier.Listen("AddSittingCompanion", this, AddSittingCompanion);

        GlobalEvents.Listen("camp_comp_reload", this, onCampfireReload);
        GlobalEvents.Listen("ROOM_APPEAR", this, onCampfireReload);

        if (PlayerNearbyChecker != null)
        {
            PlayerNearbyChecker.PlayerEnteredCallback += onPlayerEntered;
        }
    }

    void OnDestroy()
    {
        GlobalEvents.RemoveAllListenersForOwner(this);
    }
    #region Interactable
    public override void OnInteract()
    {
        StartConversation();
    }

    public override bool CanInteract()
    {
        if (!base.CanInteract())
            return false;

        return _isShowingSittingCompanion 
            && !GlobalStats.globstats.cutscene_is_ON
            && !standupAndFollow.isON
            && standupAndFollow.timer_repeatable_cooldown <= 0f
            && !sitdownWhenFollower.isON
            && sitdownWhenFollower.timer_repeatable_cooldown <= 0f
            && !sitdownWhenNoFollower.isON
            && sitdownWhenNoFollower.timer_repeatable_cooldown <= 0f
            && companionSwitchesOk();
    }

    /// <summary>
    /// Returns true when no switch is named. Example: a named joined switch that is off gives
    /// false, and so does a named dead switch that is on.
    /// </summary>
    bool companionSwitchesOk()
    {
        if (!CompanionJoinedSwitchName.IsEmpty() && !GlobalStats.GetSwitchState(CompanionJoinedSwitchName, false))
            return false;
        if (!CompanionDeadSwitchName.IsEmpty() && GlobalStats.GetSwitchState(CompanionDeadSwitchName, false))
            return false;

        return true;
    }

    public override void OnEnterNearby()
    {
    }

    public override void OnExitNearby()
    {
    }
    #endregion

    #region Notifications
    private void onPostTransition(EventNotifier.Event e)
    {
        bool wasReplaced = false;
        if (RoomLoadingManager.GetCurrentRoomName() != gameObject.scene.name
            && !RoomLoadingManager.InitialLoad
            && SaveData.HeroStats.CompanionKey == TargetCompanion.CompanionKey)
        {
            cutsceneCompanion.SetActive(false);
            if (CutsceneAccessory != null)
                CutsceneAccessory.SetActive(false);

            // Only the first companion slot is checked; an empty slot or a missing Companion
            // component counts as no follower, and one is created.
            GameObject playerCompObj = PlayerReference.CurrentCompanionCount > 0 ? PlayerReference.GetCompanion(0) : null;
            Companion playerComp = playerCompObj != null ? playerCompObj.GetComponent<Companion>() : null;
            if (playerComp != null)
            {
                if (playerComp.CompanionID != TargetCompanion || !playerComp.Following)
                {
                    playerComp.ForceStopFollowing();
                    Destroy(playerComp.gameObject);

                    CreateFollower(null);
                    wasReplaced = true;
                }
            }
            else
            {
                CreateFollower(null);
                wasReplaced = true;
            }
        }

        if (!wasReplaced && !_isShowingSittingCompanion && companionSwitchesOk() && SaveData.HeroStats.CompanionKey != TargetCompanion.CompanionKey)
        {
            if (!gameObject.activeInHierarchy && sitdownNoFollowerCampUnlocked != null)
                sitdownNoFollowerCampUnlocked.StartManually();
            else
                sitdownWhenNoFollower.StartManually();
        }
    }
    private void onPreTransition(EventNotifier.Event e)
    {
        if (_isShowingSittingCompanion)
        {
            if (RoomLoadingManager.GetCurrentRoomName() == gameObject.scene.name)
            {
                if (SaveData.HeroStats.CompanionKey == TargetCompanion.CompanionKey)
                    cutsceneCompanion.SetActive(false);
            }
        }
    }
    private void onPlayerEntered()
    {
        if (companionSwitchesOk())
        {
            if (!_isShowingSittingCompanion && SaveData.DataLoaded && SaveData.HeroStats.CompanionKey == TargetCompanion.CompanionKey)
            {
                sitdownWhenFollower.StartManually();
            }
            checkToShowQuestIndicator();
        }
    }

    void onCampfireReload(EventNotifier.Event e)
    {
        // onPostTransition never reads its event argument, so null is passed.
        onPostTransition(null);
    }

    public void AddSittingCompanion(EventNotifier.Event e)
    {
        sitdownWhenNoFollower.StartManually();
        checkToShowQuestIndicator();
    }

    void checkToShowQuestIndicator()
    {
        if (CheckForUpgradeCount)
        {
            if (TimeToTurnInUpgradesIndicator != null
                && GlobalStats.GetSwitchState(GlobalSwitchToSetIfEnoughUpgrades, false))
            {
                TimeToTurnInUpgradesIndicator.SetActive(true);
            }
        }
    }

    void CreateFollower(EventNotifier.Event e)
    {
        GameObject newCompanion = Instantiate(CompanionPrefab, cutsceneCompanion.transform.position, Quaternion.identity);
        newCompanion.GetComponent<Companion>().BeginFollowingFromTeleportLoad(0.01f, true);
        if (CheckForUpgradeCount && TimeToTurnInUpgradesIndicator != null)
        {
            TimeToTurnInUpgradesIndicator.SetActive(false);
        }
    }

    void ConfirmFollower(EventNotifier.Event e)
    {
        GlobalStats.globstats.SetCompanionKey(TargetCompanion.CompanionKey);
        SaveData.HeroStats.CompanionStamina = TargetCompanion.MaxStamina;
    }

    void LeaveFollower(EventNotifier.Event e)
    {
        GlobalStats.globstats.SetCompanionKey("");
    }
    #endregion

    #region Conversation
    void StartConversation()
    {
        if (_isShowingSittingCompanion)
        {
            _validConvos.Clear();
            for (int i = 0; i < ConversationController.AllConvos.Conversations.Length; ++i)
            {
                NpcConversation convo = ConversationController.AllConvos.Conversations[i];
                if (convo.CanRun())
                {
                    _validConvos.Add(convo);
                    if (_validConvos.Count >= 3)  // max supported for now
                        break;
                }
            }

            // The last choice text is saved first because resizing the array below replaces it
            // with a new, empty one.
            string stayStepBuffer = ChooseConversationStep.text_to_display[ChooseConversationStep.text_to_display.Length - 1];
            
            // Example: two valid conversations give three texts, with indices 0 and 1 for
            // conversations and index 2 for the kept text.
            if (ChooseConversationStep.text_to_display.Length != _validConvos.Count + 1)
                ChooseConversationStep.text_to_display = new string[_validConvos.Count + 1];

            for (int i = 0; i < _validConvos.Count; ++i)
            {
                ChooseConversationStep.text_to_display[i] = _validConvos[i].DialogChoiceString;
                ChooseConversationStep.choice_go_to_step[i] = StartConversationSteps[i];
            }

            ChooseConversationStep.text_to_display[ChooseConversationStep.text_to_display.Length - 1] = stayStepBuffer;
            // Only the text array is resized, so choice_go_to_step must already hold at least one
            // more slot than there are offered conversations.
            ChooseConversationStep.choice_go_to_step[_validConvos.Count] = NevermindStep;
            
            standupAndFollow.StartManually();
        }
    }

    /// <summary>
    /// Runs the first offered conversation and records its death-persistent keys; StartConversation
    /// must have found at least one, and the second and third handlers need two and three.
    /// </summary>
    void ChooseConversation1(EventNotifier.Event e)
    {
        ConversationController.RunConversation(_validConvos[0]);
        _validConvos[0].SetDeathPersistentKeys();
    }

    void ChooseConversation2(EventNotifier.Event e)
    {
        ConversationController.RunConversation(_validConvos[1]);
        _validConvos[1].SetDeathPersistentKeys();
    }

    void ChooseConversation3(EventNotifier.Event e)
    {
        ConversationController.RunConversation(_validConvos[2]);
        _validConvos[2].SetDeathPersistentKeys();
    }
    #endregion
}
