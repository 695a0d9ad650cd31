/*
 * Plays short in-game dialog quips in response to gameplay events. Awake sorts the serialized quip
 * collection into one list per quip type and subscribes a handler to each global event. A handler
 * first checks canRunAQuip; a find method then walks the shuffled list for its type through
 * quipOk, companionOk, a random chance roll and a type-specific predicate. runQuip starts the
 * chosen quip's entries: FixedUpdate waits out each entry's delay, shows it and schedules the
 * next. After the last entry the cooldown starts and one-time quips are recorded in save data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ContextualDialogQuipManager : MonoBehaviour, IPausable {
    /// <summary>
    /// Type-specific filter that findQuipToRun applies last, after the shared checks and the chance
    /// roll.
    /// </summary>
    private delegate bool ValidateQuipDelegate( ContextualDialogQuip quip );

    /// <summary>
    /// Read only in Awake to build _cooldown, so changing it later has no effect.
    /// </summary>
    public float GlobalQuipCooldown = 2f;
    public ContextualDialogQuipCollection AllDialogQuips;

    /// <summary>
    /// Set only when Awake runs with save data loaded; while it is null, RunQuipIfOk does nothing
    /// and QuipOk returns false.
    /// </summary>
    private static ContextualDialogQuipManager _instance;
    /// <summary>
    /// Keyed by the int value of each QuipType. A quip carrying several types sits in several
    /// lists.
    /// </summary>
    private Dictionary<Int32, List<ContextualDialogQuip>> _allQuips;
    /// <summary>
    /// The quip playing now, or the last one played; quipOk rejects it so the same quip never plays
    /// twice in a row.
    /// </summary>
    private ContextualDialogQuip _mostRecentQuip;
    private bool _runningQuip;
    private Timer _nextQuipEntryTimer;
    /// <summary>
    /// Number of entries already scheduled, so the entry due to be shown is at index _nextQuipEntry
    /// - 1.
    /// </summary>
    private int _nextQuipEntry;
    /// <summary>
    /// Text display used by the last shown entry, kept so a starting cutscene can fade it out.
    /// </summary>
    private Text_manager _mostRecentVoiceObject;
    
    private Timer _cooldown;

    /// <summary>
    /// Fallback anchor for entries with no DialogDestination; runQuip clears it and only
    /// runQuipIfOk sets it.
    /// </summary>
    private Transform _backupDialogPos;

    public const float QUIP_Y_OFFSET = 2f;

    private void Awake() {
        // Without loaded save data the component disables itself before registering listeners or
        // claiming _instance.
        if ( !SaveData.DataLoaded ) {
            enabled = false;
            return;
        }
        _instance = this;
        
        GlobalEvents.Listen( "POST_ROOM_SWITCH", this, onEnteredRoom );
        GlobalEvents.Listen( "monsterkill", this, onEnemyKilled );
        GlobalEvents.Listen( "secret_found", this, onSecretRevealed );
        GlobalEvents.Listen( "upgrade_pickup", this, onGotUpgrade );
        GlobalEvents.Listen( "switch_toggle", this, onGlobalSwitchToggled );
        GlobalEvents.Listen( "compan_atk", this, onCompanionAttack );
        GlobalEvents.Listen( "cutscene_start", this, onCutsceneStarted );

        _nextQuipEntryTimer = new Timer( 1f );
        _cooldown = new Timer( GlobalQuipCooldown, false, true  );
        // Finished from the start so the first quip isn't held back by canRunAQuip's Completed
        // check.
        _cooldown.complete();
        
        _allQuips = new Dictionary<int, List<ContextualDialogQuip>>();

        // Every enum value gets an empty list up front, so findQuipToRun's dictionary lookup
        // always finds a key, even for types with no quips.
        Array allQuipTypeValues = Enum.GetValues(typeof(ContextualDialogQuip.QuipType));
        for (int i = 0; i < allQuipTypeValues.Length; i++) {
            int quipEnumAsInt = (int)allQuipTypeValues.GetValue( i );
            var quipListForType = new List<ContextualDialogQuip>();
            _allQuips.Add( quipEnumAsInt, quipListForType );
        }

        for (int i = 0; i < AllDialogQuips.Quips.Length; i++) {
            ContextualDialogQuip quip = AllDialogQuips.Quips[i];
            
            // A quip whose types include EnteredRoom and FoundCampfire is added to both of those
            // lists.
            for (int j = 0; j < allQuipTypeValues.Length; j++) {
                var quipTypePass = (ContextualDialogQuip.QuipType) allQuipTypeValues.GetValue( j );
                if ( !quip.HasType( quipTypePass ) ) continue;
                        
                _allQuips[ (int) quipTypePass ].Add( quip );
            }
        }
    }

    private void FixedUpdate() {
        // While a quip runs, the cooldown is frozen. Each time the entry timer completes, the
        // entry whose delay just ran out is shown and the next one is scheduled.
        if ( _runningQuip ) {
            _nextQuipEntryTimer.update();
            if ( _nextQuipEntryTimer.Completed ) {
                showCurrentEntry();
                startNextEntry();
            }
            return;
        }
        
        _cooldown.update();
    }

    /// <summary>
    /// Path for scripted callers. It checks the running state, the cooldown, cutscenes (unless
    /// ignoreCutscenes is set), quipOk and companionOk, but not Chance or any type predicate.
    /// </summary>
    public static void RunQuipIfOk( ContextualDialogQuip quip, bool ignoreCutscenes, Transform backupDialogPos=null ) {
        if ( _instance != null ) _instance.runQuipIfOk( quip, ignoreCutscenes, backupDialogPos );
    }

    /// <summary>
    /// Doesn't consider cooldown, running quips or cutscenes.
    /// </summary>
    public static bool QuipOk( ContextualDialogQuip quip ) {
        return _instance != null && _instance.quipOk( quip ) && _instance.companionOk( quip );
    }
    
    private void onEnteredRoom( EventNotifier.Event e ) {
        if ( !canRunAQuip() ) return;

        PostRoomTransitionEvent ev = e as PostRoomTransitionEvent;
        if ( ev.CenteredRoom == null ) return;

        // A room with no save point, or one whose save needs an unlock key whose switch is off,
        // counts as a plain room; otherwise it counts as a campfire.
        if ( !ev.CenteredRoom.save_point || (!ev.CenteredRoom.save_unlock_key.IsEmpty() && !GlobalStats.GetSwitchState( ev.CenteredRoom.save_unlock_key, false )) ) {
            runQuip( findEnteredRoomQuip( ev.CenteredRoom.name ) );
        }
        else {
            runQuip( findFoundCampfireQuip( ev.CenteredRoom.name ) );
        }
    }

    private void onEnemyKilled( EventNotifier.Event e ) {
        if ( !canRunAQuip() ) return;
        
        monsterkill ev = e as monsterkill;
        // Kills by anything other than the hero or companion are ignored.
        if ( !ev.HitByHeroOrCompanion ) return;

        // Stays empty when the dead object has no NPCID, so only quips with an empty
        // RequirementParameter can match.
        string enemyId = "";
        if ( ev.monsterid != null ) {
            NPCID npcId = ev.monsterid.GetComponent<NPCID>();
            if ( npcId != null ) {
                enemyId = npcId.ID;
            }
        }
        
        if ( !ev.DownedByHero ) {
            runQuip( findCompanionKilledEnemyQuip( enemyId ) );
        }
        else {
            runQuip( findHeroKilledEnemyQuip( enemyId ) );
        }
    }

    private void onSecretRevealed( EventNotifier.Event e ) {
        if ( !canRunAQuip() ) return;

        SecretDiscoveredEvent ev = e as SecretDiscoveredEvent;
        if ( ev.Secret ) {
            runQuip( findSecretRevealedQuip() );
        }
        else {
            runQuip( findAreaDiscoveredQuip() );
        }
    }

    private void onGotUpgrade( EventNotifier.Event e ) {
        if ( !canRunAQuip() ) return;

        UpgradePickupEvent ev = e as UpgradePickupEvent;
        runQuip( findGotUpgradeQuip( ev.UpgradeType.name ) );
    }

    private void onGlobalSwitchToggled( EventNotifier.Event e ) {
        if ( !canRunAQuip() ) return;
        
        SwitchToggledEvent ev = e as SwitchToggledEvent;
        if ( ev.On ) {
            runQuip( findSwitchEnabledQuip( ev.SwitchName ) );
        }
        else {
            runQuip( findSwitchDisabledQuip( ev.SwitchName ) );
        }
    }

    private void onCompanionAttack( EventNotifier.Event e ) {
        if ( !canRunAQuip() ) return;

        runQuip( findCompanionAttackQuip() );
    }

    /// <summary>
    /// Stops the sequence without starting the cooldown or saving a one-time key. _mostRecentQuip
    /// is kept, so quipOk still rejects that quip next time.
    /// </summary>
    private void onCutsceneStarted( EventNotifier.Event e ) {
        if ( _runningQuip ) {
            _runningQuip = false;
            if ( _mostRecentVoiceObject != null ) {
                _mostRecentVoiceObject.FadeOut( 1.6f );
            }
        }
    }

    private void runQuip( ContextualDialogQuip quip ) {
        // The find methods return null when no quip passed every check.
        if ( quip == null ) return;
        
        _mostRecentQuip = quip;
        
        _backupDialogPos = null;
        _runningQuip = true;
        _nextQuipEntry = 0;
        // Nothing is shown yet; the first entry appears after its Delay. A quip with no entries
        // ends here at once and starts the cooldown.
        startNextEntry();
    }

    private void runQuipIfOk( ContextualDialogQuip quip, bool ignoreCutscenes, Transform backupDialogPos ) {
        if ( _runningQuip || _cooldown.IsRunning ) return;
        if ( !ignoreCutscenes && GlobalStats.globstats.NumberCutscenesRunning > 0 ) return;
        if ( !quipOk( quip ) || !companionOk( quip ) ) return;

        runQuip( quip );
        // Set after runQuip because runQuip clears it; the first entry is shown later in
        // FixedUpdate, so it still takes effect.
        _backupDialogPos = backupDialogPos;
    }

    private void showCurrentEntry() {
        // If the canvas or a free voice is missing, the entry is skipped, but FixedUpdate still
        // moves on to the next entry.
        if ( CanvasWorld.Instance == null ) {
            Debug.LogWarning( "No canvas world instance when trying to show quip '" + _mostRecentQuip.name + "'!" );
            return;
        }
        
        ContextualDialogQuip.QuipEntry quipEntry = _mostRecentQuip.QuipEntries[_nextQuipEntry - 1];
        Text_manager textManager = CanvasWorld.Instance.GetAvailableVoice( quipEntry.NpcVoice.NPCName );
        if ( textManager == null ) {
            Debug.LogWarning( "No available text manager when trying to show quip '" + _mostRecentQuip.name + "'!" );
            return;
        }

        textManager.DisplayText( quipEntry.DialogText, quipEntry.TextDuration, true, false, false, quipEntry.NpcVoice );

        // The text goes above the named NPC, else above the backup anchor, else it stays wherever
        // the text manager already is.
        if ( quipEntry.DialogDestination != NPC_type.none ) {
            GameObject npc = PlayerReference.GetNPC( quipEntry.DialogDestination );
            if ( npc != null ) {
                textManager.transform.SetPosition2D( npc.transform.position.x, npc.transform.position.y + QUIP_Y_OFFSET );
            }
            else {
                Debug.LogError("ContextualDialogQuipManager - show quip entry - NPC of type '" + quipEntry.DialogDestination + "' not found!" );
            }
        }
        else if ( _backupDialogPos != null ) {
            textManager.transform.SetPosition2D( _backupDialogPos.position.x, _backupDialogPos.position.y + QUIP_Y_OFFSET );
        }

        _mostRecentVoiceObject = textManager;
    }

    private void startNextEntry() {
        // All entries done: the cooldown starts, and a one-time quip stores its key so quipOk
        // refuses it from then on. The ContainsKey guard keeps the key from being added twice.
        if ( _nextQuipEntry >= _mostRecentQuip.QuipEntries.Length ) {
            _runningQuip = false;
            _cooldown.resetAndStart();    

            if ( _mostRecentQuip.OneTimeQuip && !SaveData.DeathPersistentKeys.ContainsKey( _mostRecentQuip.PersistentSaveKey ) ) {
                SaveData.DeathPersistentKeys.Add( _mostRecentQuip.PersistentSaveKey, true );
            }
            return;
        }
        
        // Delay is counted from when the previous entry was shown. Delays of 0.5 and 2 show the
        // entries at 0.5 s and 2.5 s after the quip starts.
        _nextQuipEntryTimer.reset( _mostRecentQuip.QuipEntries[_nextQuipEntry].Delay );
        _nextQuipEntryTimer.start();    
        ++_nextQuipEntry;
    }

    private ContextualDialogQuip findEnteredRoomQuip( string roomName ) {
        return findQuipToRun( ContextualDialogQuip.QuipType.EnteredRoom, quip => {
                // Case-insensitive substring match: a parameter of "cave" matches a room named
                // "DeepCave_02". An empty parameter matches every room.
                return quip.RequirementParameter.IsEmpty() || roomName.ToLower().Contains( quip.RequirementParameter.ToLower() );
            }
        );
    }

    private ContextualDialogQuip findCompanionKilledEnemyQuip( string enemyName ) {
        return findQuipToRun( ContextualDialogQuip.QuipType.CompanionKillsEnemy, quip => {
                return quip.RequirementParameter.IsEmpty() || enemyName.ToLower().Contains( quip.RequirementParameter.ToLower() );
            }
        );
    }

    private ContextualDialogQuip findHeroKilledEnemyQuip( string enemyName ) {
        return findQuipToRun( ContextualDialogQuip.QuipType.HeroKillsEnemy, quip => {
                return quip.RequirementParameter.IsEmpty() || enemyName.ToLower().Contains( quip.RequirementParameter.ToLower() );
            }
        );
    }

    private ContextualDialogQuip findSecretRevealedQuip() {
        return findQuipToRun( ContextualDialogQuip.QuipType.SecretRevealed, quip => true );
    }

    private ContextualDialogQuip findAreaDiscoveredQuip() {
        return findQuipToRun( ContextualDialogQuip.QuipType.AreaDiscovered, quip => true );
    }

    private ContextualDialogQuip findFoundCampfireQuip( string roomName ) {
        return findQuipToRun( ContextualDialogQuip.QuipType.FoundCampfire, quip => {
                return quip.RequirementParameter.IsEmpty() || roomName.ToLower().Contains( quip.RequirementParameter.ToLower() );
            }
        );
    }

    private ContextualDialogQuip findGotUpgradeQuip( string upgradeName ) {
        return findQuipToRun( ContextualDialogQuip.QuipType.GotUpgrade, quip => {
                return quip.RequirementParameter.IsEmpty() || upgradeName.ToLower().Contains( quip.RequirementParameter.ToLower() );
            }
        );
    }

    private ContextualDialogQuip findSwitchEnabledQuip( string globalSwitchName ) {
        return findQuipToRun( ContextualDialogQuip.QuipType.GlobalSwitchEnabled, quip => {
                // Exact, case-sensitive comparison with no empty-parameter wildcard, unlike the
                // name-based finders.
                return globalSwitchName == quip.RequirementParameter;
            }
        );
    }

    private ContextualDialogQuip findSwitchDisabledQuip( string globalSwitchName ) {
        return findQuipToRun( ContextualDialogQuip.QuipType.GlobalSwitchDisabled, quip => {
                return globalSwitchName == quip.RequirementParameter;
            }
        );
    }

    private ContextualDialogQuip findCompanionAttackQuip() {
        return findQuipToRun( ContextualDialogQuip.QuipType.CompanionAttack, quip => true );
    }

    private ContextualDialogQuip findQuipToRun( ContextualDialogQuip.QuipType quipType, ValidateQuipDelegate validateQuipDelegate ) {
        List<ContextualDialogQuip> allQuips = _allQuips[ (int)quipType ];
        // Shuffled in place on every call, so the stored order changes and each valid quip gets a
        // turn at being tried first.
        allQuips.Shuffle();

        for (int i = 0; i < allQuips.Count; i++) {
            ContextualDialogQuip quip = allQuips[i];
            if ( !quipOk( quip ) ) continue;
            if ( !companionOk( quip ) ) continue;
            // Random.value lies in [0, 1]: a Chance of 0.25 passes about one roll in four, and a
            // Chance of 1 always passes. A failed roll moves on to the next candidate rather than
            // ending the search.
            if ( UnityEngine.Random.value > quip.Chance ) continue;
            if ( !validateQuipDelegate( quip ) ) continue;
            return quip;
        }
        return null;
    }

    private bool quipOk( ContextualDialogQuip quip ) {
        // Rejects the most recent quip and any one-time quip already saved. Then every On
        // requirement switch must be set and every Off one unset.
        if ( quip == _mostRecentQuip || (quip.OneTimeQuip && SaveData.DeathPersistentKeys.ContainsKey( quip.PersistentSaveKey )) ) return false;
        
        for (int j = 0; j < quip.GlobalSwitchOnReqs.Length; j++) {
            if ( !GlobalStats.GetSwitchState( quip.GlobalSwitchOnReqs[j], false ) ) return false;
        }
        for (int j = 0; j < quip.GlobalSwitchOffReqs.Length; j++) {
            if ( GlobalStats.GetSwitchState( quip.GlobalSwitchOffReqs[j], false ) ) return false;
        }

        return true;
    }

    private bool companionOk( ContextualDialogQuip quip ) {
        // Only the companion in slot 0 is compared; a quip with no RequiredCompanion passes
        // without any companion.
        return quip.RequiredCompanion == null
               || ( PlayerReference.CurrentCompanionCount > 0 && PlayerReference.GetCompanion( 0 ).GetComponent<Companion>().CompanionID == quip.RequiredCompanion );
    }
    
    private bool canRunAQuip() {
        // Gate for the event handlers: no quip playing, cooldown finished and no cutscene running.
        return !_runningQuip && _cooldown.Completed && GlobalStats.globstats.NumberCutscenesRunning == 0;
    }
}
