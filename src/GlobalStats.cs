/*
 * Keeps the hero's live stats, named on/off switches, cutscene counters, escape timer and
 * assist-mode effects in one scene-wide instance, reached through the static globstats. Awake sets
 * up the first instance only. If no save is loaded yet, it loads the "demo" slot, then calls
 * reload to copy hero stats and switches out of SaveData and apply the assist flags. FixedUpdate
 * then advances health counters, assist HP regen, slow-motion aiming, the delayed XP award and the
 * escape timer. The static helpers (AwardXP, DamageHero, ChangeGold, SetSwitchState,
 * GetSwitchState) go through globstats, so they need Awake to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using System;
using Newtonsoft.Json;

public class GlobalStats : MonoBehaviour {
    /// <summary>
    /// Set only by the first instance's Awake; any later instance leaves it alone and skips all
    /// setup.
    /// </summary>
    public static GlobalStats globstats = null;

    public string DebugHeroVersion = "barbar";
    public string CurrentSaveSlot;
    public SaveData.HeroStatsModel HeroStats;
    /// <summary>
    /// When non-empty, this replaces DebugHeroVersion before the demo slot is loaded in Awake.
    /// </summary>
    public static string DEMO_HERO_VERSION = "";

    /// <summary>
    /// Both static flags are refreshed from the save in onAssistsChanged; PipCriticalStrikeStrength
    /// reads the attack flag.
    /// </summary>
    public static bool AssistBoostedAttackEnabled = false;
    public static bool AssistBoostedDefenseEnabled = false;
    public static int ORDER = 0;

    public const int GAMEPLAY_MINUTES_FOR_AGE = 180;
	public const int AGE_FOR_BEING_OLD = 1;
	/// <summary>
	/// Used as the same grey level on all three RGB channels of the ambient light in
	/// onAssistsChanged.
	/// </summary>
	public const float DEFAULT_AMBIENT = 0.0f; //RenderSettings.ambientLight
	public const float INCREASED_AMBIENT = 0.33f; //RenderSettings.ambientLight
	/// <summary>
	/// Regen waits REGEN_ASSIST_DELAY seconds after any DamageHero call, then heals REGEN_RATE
	/// times Defense per second. With Defense 30 and a 0.02 s physics step, that is max(1, 0.6) = 1
	/// HP per tick.
	/// </summary>
	private const float REGEN_ASSIST_DELAY = 5.0f;
	private const float REGEN_RATE = 1.0f;
	/// <summary>
	/// While aiming, time scale moves toward 0.4 at 2.85 per unscaled second, so going from 1 to
	/// 0.4 takes about 0.21 s.
	/// </summary>
	private const float ASSIST_SLOWMO_MULT = 0.4f;
	private const float ASSIST_SLOWMODELTA = 2.85f;
	public const float ASSIST_BOOSTATK_MULT = 2.0f;
	public const float ASSIST_BOOSTDEF_MULT = 2.0f;
	
	public const string DEATH_COUNT_KEY = "TOTAL_DEATH_COUNT";
	public const string ASSIST_SAVEFILE_KEY = "ASSISTS_USED";
	public const string ASSISTS_CHANGED_EVENT = "ASSISTS_CHANGED";
	public const string ASSIST_AMBLIGHT = "ASSIST_AMBLIGHT";
	public const string ASSIST_HPREGEN = "ASSIST_HPREGEN";
	public const string ASSIST_SLOWMOAIM = "ASSIST_SLOWMOAIM";
	public const string ASSIST_DOUBLEITEMS = "ASSIST_DOUBITEM";
	public const string ASSIST_DOUBLEHEALS = "ASSIST_DOUBHEAL";
	public const string ASSIST_BOOSTLOOT = "ASSIST_BOOSTLOOT";
	public const string ASSIST_BOOSTXP = "ASSIST_BOOSTXP";
	public const string ASSIST_BOOSTATK = "ASSIST_BOOSTATK";
	public const string ASSIST_BOOSTDEF = "ASSIST_BOOSTDEF";

	/// <summary>
	/// Base strength plus 5 per level, doubled and rounded when the attack assist is on. Base 10 at
	/// level 3 gives 25, or 50 with the boost.
	/// </summary>
	public int PipCriticalStrikeStrength
	{
        get
        {
            if (AssistBoostedAttackEnabled)
            {
                return Mathf.RoundToInt(((HeroStats.BasePipStrength + (HeroStats.Level * 5)) * ASSIST_BOOSTATK_MULT));
            }
            return HeroStats.BasePipStrength + (HeroStats.Level * 5);
        }
    }

    /// <summary>
    /// Writes the key through SaveData.HeroStats, then broadcasts COMPANION_KEY_CHANGED_EVENT so
    /// listeners can react.
    /// </summary>
    public void SetCompanionKey(string companionKey)
    {
        SaveData.HeroStats.CompanionKey = companionKey;
        GlobalEvents.SendEvent(new EventNotifier.Event(COMPANION_KEY_CHANGED_EVENT));
    }

    //assists static convenience functions
    public static bool AssistsUsed(SaveData.DiskData data=null)
    {
		// Reads the given disk data if there is one, otherwise the current SaveData; a missing key
		// counts as false.
		return (data != null ? data.DeathPersistentKeys : SaveData.DeathPersistentKeys).TryGetValue(ASSIST_SAVEFILE_KEY, out bool isAssistsUsed) && isAssistsUsed;
    }
    /// <summary>
    /// True if any of the eight listed assists is on in the given or current save; the
    /// ambient-light assist is not among the keys checked.
    /// </summary>
    public static bool AnyAssistsActivated(SaveData.DiskData data=null)
    {
        var assistsdict = data != null ? data.DeathPersistentKeys : SaveData.DeathPersistentKeys;
        if (assistsdict.TryGetValue(ASSIST_HPREGEN, out bool ison) && ison)
        {
            return true;
        }
        if (assistsdict.TryGetValue(ASSIST_SLOWMOAIM, out ison) && ison)
        {
            return true;
        }
        if (assistsdict.TryGetValue(ASSIST_DOUBLEITEMS, out ison) && ison)
        {
            return true;
        }
        if (assistsdict.TryGetValue(ASSIST_DOUBLEHEALS, out ison) && ison)
        {
            return true;
        }
        if (assistsdict.TryGetValue(ASSIST_BOOSTLOOT, out ison) && ison)
        {
            return true;
        }
        if (assistsdict.TryGetValue(ASSIST_BOOSTXP, out ison) && ison)
        {
            return true;
        }
        if (assistsdict.TryGetValue(ASSIST_BOOSTATK, out ison) && ison)
        {
            return true;
        }
        if (assistsdict.TryGetValue(ASSIST_BOOSTDEF, out ison) && ison)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reads only the currently loaded SaveData; a missing key means off.
    /// </summary>
    public static bool CheckAssist(string assistKey)
	{
        return SaveData.DeathPersistentKeys.TryGetValue(assistKey, out bool isOn) && isOn;
    }

	/// <summary>
	/// Target time scale for slow-motion aiming, either ASSIST_SLOWMO_MULT or 1.
	/// </summary>
	private float _slowMoScale = 1.0f;

	/// <summary>
	/// FixedUpdate counts this down while it is positive and keeps killsuntilnexthealth from going
	/// below zero; reload sets both to 0.
	/// </summary>
	public float timeuntilnexthealth;
	public int killsuntilnexthealth;
    public NPCVoiceType LevelUpVoiceType;
    
    //the experience points to level
	public static int[] XPtable = new int[] {0, 1500, 3200, 5100, 7200, 9500, 12000, 14700, 17600, 20700, 24000, 27500, 31200, 35100,39200,43500,48000, 52700, 57600, 62100, 67500, 73200, 79200, 85500,92100};

	/// <summary>
	/// reload marks entries Completed when their Name is in SaveData.CompletedCutscenes, and
	/// SaveCompletedCutsceneData copies newly completed names back.
	/// </summary>
	[System.Serializable]
	public struct SequenceStatus
	{
		public string Name;
		public bool Completed;
	}

	public SequenceStatus[] cutscenes_launched;

	public WorldMapGrid WorldMapData;
    
	/// <summary>
	/// Holds one pending award; AwardXP overwrites these after first completing any award still
	/// waiting on the timer.
	/// </summary>
	private Timer _xpAwardTimer;
	private int _xpToAward;
	private int _monsterLevelForXP;

	/// <summary>
	/// One instance is reused and sent again on every OnStartCutscene.
	/// </summary>
	private CutsceneStartedEvent _cutsceneStartedEvent;
	/// <summary>
	/// Full cutscenes pause the escape timer and set cutscene_is_ON; non-full ones only count
	/// toward NumberCutscenesRunning.
	/// </summary>
	private int _numNotFullCutscenesRunning;
	private int _numFullCutscenesRunning;
	private bool _sentDemoEndFadeEvent;

    private void Awake()
	{
		if (globstats == null) {
			globstats = this;
            // The one-second duration is a placeholder; AwardXP resets the timer to the requested
            // delay before starting it.
            _xpAwardTimer = new Timer(1f, loops: false, startsImmediately: false, awardXP);
            _cutsceneStartedEvent = new CutsceneStartedEvent();
            // No save is loaded yet, so a scene opened on its own runs on the "demo" slot.
            if (!SaveData.DataLoaded)
            {
                if (!DEMO_HERO_VERSION.IsEmpty())
                {
                    DebugHeroVersion = DEMO_HERO_VERSION;
                }
                // The demo slot is wiped first unless a scene-persistent load is in progress, so a
                // load keeps its data.
                if (!ScenePersistentLoading.IsLoading)
                {
                    SaveData.EraseSaveSlot("demo");
                }
                SaveData.LoadFromDisk("demo", false, DebugHeroVersion);
                LevelEditorHelper levelHelper = FindObjectOfType(typeof(LevelEditorHelper)) as LevelEditorHelper;
                // Takes the world name from a LevelEditorHelper in the scene if one exists,
                // otherwise the first map name.
                SaveData.CurrentWorldName = (levelHelper != null) ? levelHelper.WorldMapName : LevelEditorHelper.MapNameValues()[0];
            }
            else
            {
                DebugHeroVersion = SaveData.HeroStats.HeroSkin;
            }
            CurrentSaveSlot = SaveData.LoadedSaveSlotName;
			// reload calls onAssistsChanged with a null event, so loading never rescales current
			// life for the defense boost.
			reload();

			GlobalEvents.Listen("SHOW_ESCAPE_TIMER", this, onShowEscapeTimer);
            GlobalEvents.Listen("HALT_ESCAPE_TIMER", this, onHaltEscapeTimer);
            GlobalEvents.Listen(ASSISTS_CHANGED_EVENT, this, onAssistsChanged);
		}
    }
    
    /// <summary>
    /// Returns zero when no escape timer exists, including after it is halted.
    /// </summary>
    public System.TimeSpan EscapeTimeRemaining()
    {
        if (_escapeTimer != null)
        {
            return _escapeTimer.TimeSpanRemaining();
        }
        return System.TimeSpan.Zero;
    }

    /// <summary>
    /// Call this when the player has reached a particular ending - game doesn't actually completed until the 
    /// endings are watched, but game is technically "won" when you reach this time
    /// </summary>
	public void MarkGameCompleted()
	{
		// Storing the tick count lets GetGameCompletionTime leave out play time after this moment.
		_gameCompletionTicks = DateTime.Now.Ticks;
		_gameCompleted = true;;
	}

    /// <summary>
    /// Returns time spent playing the game since the last save file was created
    /// </summary>
	public System.TimeSpan GetGameCompletionTime()
	{
        if (_gameCompleted)
        {
            return SaveData.GetGameplayTimeUpToRealTime(_gameCompletionTicks);
        }
        Debug.LogWarning("Game wasn't marked as completed, so using total gameplay time as completion time.");
        return SaveData.GetTotalGameplayTime();
	}

    /// <summary>
    /// Every show creates a fresh timer of EscapeTimerDuration (600 by default), replacing any
    /// running one.
    /// </summary>
    private void onShowEscapeTimer(EventNotifier.Event e)
    {
        _escapeTimer = new Timer(EscapeTimerDuration, loops: false, startsImmediately: true, onEscapeComplete);
        GameHudScreen.Instance.ShowEscapeTimer();
    }

    /// <summary>
    /// On expiry the timer is hidden, DamageHero(1000000) drops life to 0 and sends
    /// PlayerDeathEvent, and ESCAPE_FAILED is switched on.
    /// </summary>
    private void onEscapeComplete()
    {
        GlobalEvents.SendEvent(new EventNotifier.Event("HIDE_ESCAPE_TIMER"));
        DamageHero(1000000);
        SetSwitchState(ESCAPE_FAILED_EVENT, true);
    }

    /// <summary>
    /// With the timer set to null, FixedUpdate stops ticking it and EscapeTimeRemaining returns
    /// zero.
    /// </summary>
    private void onHaltEscapeTimer(EventNotifier.Event e)
    {
        _escapeTimer = null;
    }

    // Stores the monster's level for when we do award the XP
    public static void AwardXP(int monsterlevel, int monsterXP, float delay = 0f)
    {
        // A delayed award still waiting is paid out now, so overwriting the pending values below
        // does not lose it.
        if (globstats._xpAwardTimer.IsRunning)
        {
            globstats._xpAwardTimer.complete();
        }
        globstats._xpToAward = monsterXP;
        globstats._monsterLevelForXP = monsterlevel;
        // With zero delay the award is given at once; otherwise FixedUpdate ticks the timer while
        // the game is not paused.
        if (delay == 0f)
        {
            globstats.awardXP();
        }
        else
        {
            globstats._xpAwardTimer.reset(delay);
            globstats._xpAwardTimer.start();
        }
    }

    /// <summary>
    /// Full XP if the monster is 2 or more levels above the hero, half if it is 1 above. Otherwise
    /// the XP-boost assist gives a quarter (at least 10), or else a flat 5. For a level 4 hero and
    /// 100 XP: monster 6 gives 100, monster 5 gives 50, and monster 4 gives 25 with the boost or 5
    /// without.
    /// </summary>
    void awardXP()
    {
        if (_xpToAward > 0)
        {
            if (_monsterLevelForXP > globstats.HeroStats.Level)
            {
                if ((_monsterLevelForXP - globstats.HeroStats.Level) >= 2)
                {
                    globstats.HeroStats.PersistentStats.XP += _xpToAward;
                }
                else
                {
                    globstats.HeroStats.PersistentStats.XP += _xpToAward / 2;
                }
            }
            else if (CheckAssist(ASSIST_BOOSTXP))
            {
                globstats.HeroStats.PersistentStats.XP += Mathf.Max(10, _xpToAward / 4);
            }
            else
            {
                globstats.HeroStats.PersistentStats.XP += 5;
            }
        }
        // Runs even when nothing was awarded.
        CheckLevelUp();
    }

    /// <summary>
    /// Will check xp and increment hero levels appropriately
    /// </summary>
    public void CheckLevelUp()
	{
        // XPtable[Level] is the XP needed for the next level, e.g. level 3 with 5200 XP reaches
        // XPtable[3] = 5100 and becomes level 4. At most one level is gained per call, and nothing
        // happens once Level reaches the table's 25 entries.
        if (HeroStats.Level < XPtable.Length)
        {
            if (globstats.HeroStats.XP >= XPtable[HeroStats.Level])
            {
                OnLEVELUP();
            }
        }
    }

    static void OnLEVELUP() {
		
		// The floating "LEVEL UP" text is shown only when a voice type is set and a free voice is
		// available; it is placed one unit above the player.
		if (globstats.LevelUpVoiceType) {
			var textMan = CanvasWorld.Instance.GetAvailableVoice(globstats.LevelUpVoiceType.NPCName);
			if (textMan != null && globstats != null)
			{
				textMan.DisplayText("LEVEL UP",1.3f,animateText:false, loot:true, preLocalized: false, voiceType:globstats.LevelUpVoiceType);
                textMan.transform.SetPosition2D(PlayerReference.Transform.position.x, PlayerReference.Transform.position.y + 1f);
			}
		}
		
		// The level is raised in SaveData before LevelUpEvent goes out, so listeners see the new
		// level.
		SaveData.HeroStats.PersistentStats.Level++;
		GlobalEvents.SendEvent(new LevelUpEvent());
	}

	public static void ChangeGold(int amount, bool store=false)
	{
        // A zero amount sends no event; otherwise the change goes to the current world's gold, and
        // the event carries the value ModifyGoldForWorld returns.
        if (amount != 0)
        {
            var currentWorld = RoomLoadingManager.GetCurrentWorldName();
            GlobalEvents.SendEvent(new GoldChangedEvent(globstats.HeroStats.ModifyGoldForWorld(currentWorld, amount), store), true);
		}
	}

	// Damages the player
	public static void DamageHero(int amt){
		// Life is clamped at 0, and PlayerDeathEvent is sent on every call that leaves it at or
		// below 0. Positive damage that leaves the hero alive marks the perfect-boss tracking as
		// failed.
		globstats.HeroStats.CurrentLife -= amt;

		//fixes -1 hearts, checks for death
		if(globstats.HeroStats.CurrentLife <= 0){
			globstats.HeroStats.CurrentLife = 0;
			GlobalEvents.SendEvent(new PlayerDeathEvent());
		}
        else if (globstats._trackingDamage && !globstats._wasDamagedWhileTracking && amt > 0)
        {
            globstats._wasDamagedWhileTracking = true;
        }

        // Every call, whatever the amount, restarts the regen delay, so regen pauses for
        // REGEN_ASSIST_DELAY seconds.
        globstats._regenAssistDelay.resetAndStart();
	}
	
	/// <summary>
	/// These two flags track whether the hero took damage between StartTrackingDamage and
	/// StopTrackingDamage.
	/// </summary>
	private bool _trackingDamage = false;
	private bool _wasDamagedWhileTracking = false;
	private long _gameCompletionTicks;
	private bool _gameCompleted;
	private Timer _escapeTimer;
	private bool _regeneratingEnabled;
	private Timer _regenAssistDelay;
	private bool _slowMoAimEnabled;
    public const string COMPANION_KEY_CHANGED_EVENT = "COMPA_CHANGE";
	public const string ESCAPE_FAILED_EVENT = "ESCAPE_FAILED";
    public int EscapeTimerDuration = 600;

	/// <summary>
	/// Does nothing if tracking is already on or the achievement is already unlocked, so a repeated
	/// start does not clear an earlier hit.
	/// </summary>
	public static void StartTrackingDamage()
	{
		if (!globstats._trackingDamage && !AchievementManager.CheckAchievementUnlocked("SKILL_PERFECTBOSS"))
		{
			globstats._trackingDamage = true;
			globstats._wasDamagedWhileTracking = false;
		}
	}
	
	/// <summary>
	/// Unlocks the achievement only if tracking was on and no hit was flagged, then always ends
	/// tracking.
	/// </summary>
	public static void StopTrackingDamage()
	{
		if (globstats._trackingDamage && !globstats._wasDamagedWhileTracking)
		{
			AchievementManager.UnlockAchievement("SKILL_PERFECTBOSS");
		}
		globstats._trackingDamage = false;
	}

	/// <summary>
	/// Counts only full cutscenes; the escape timer pauses only while this is true.
	/// </summary>
	public bool cutscene_is_ON
	{
        get
        {
            return _numFullCutscenesRunning > 0;
        }
	}
	
	public int NumberCutscenesRunning
	{
		get
		{
			return _numNotFullCutscenesRunning + _numFullCutscenesRunning;
		}
	}

    /// <summary>
    /// Each start must be matched by an OnStopCutscene with the same flag, or the counters stay
    /// raised until ResetCutsceneCounts.
    /// </summary>
    public void OnStartCutscene(bool fullCutscene)
    {
		if (fullCutscene)
		{
			_numFullCutscenesRunning++;
		}
		else
		{
			_numNotFullCutscenesRunning++;
		}
		GlobalEvents.SendEvent(_cutsceneStartedEvent);
    }

    public void OnStopCutscene(bool fullCutscene)
    {
		if (fullCutscene)
		{
			_numFullCutscenesRunning--;
		}
		else
		{
			_numNotFullCutscenesRunning--;
		}
    }
	
	/// <summary>
	/// Adds each completed name to SaveData only if it is not already listed, so repeated calls do
	/// not add duplicates.
	/// </summary>
	public void SaveCompletedCutsceneData()
	{
		for(int i=0; i<cutscenes_launched.Length; i++)
		{
			if(cutscenes_launched[i].Completed && !SaveData.CompletedCutscenes.Contains(cutscenes_launched[i].Name))
			{
				SaveData.CompletedCutscenes.Add(cutscenes_launched[i].Name);
			}
		}
	}
	
	public void ResetCutsceneCounts()
	{
		_numFullCutscenesRunning = 0;
		_numNotFullCutscenesRunning = 0;
	}

	void FixedUpdate(){
		if(timeuntilnexthealth > 0){
			timeuntilnexthealth -= Time.fixedDeltaTime;
		}
		if(killsuntilnexthealth < 0){
			killsuntilnexthealth = 0;
		}

        // Overhealing is undone every physics step by clamping life to MaxLife.
        if (HeroStats.CurrentLife > HeroStats.MaxLife)
        {
            HeroStats.CurrentLife = HeroStats.MaxLife;
        }
        // Regen targets Defense, not MaxLife. It runs only after the delay since the last damage
        // has finished, and it is skipped while the game is paused.
        if (_regeneratingEnabled && !PauseController.UserPaused)
        {
            _regenAssistDelay.update();
            if (_regenAssistDelay.Completed && HeroStats.CurrentLife < HeroStats.Defense)
            {
                HeroStats.CurrentLife = Mathf.RoundToInt(MathExtensions.Approach(HeroStats.CurrentLife, HeroStats.Defense, Mathf.Max(1f, REGEN_RATE * HeroStats.Defense * Time.fixedDeltaTime)));
            }
        }

        // Pausing resets time to normal speed. While the item wheel is open the time scale is left
        // as it is; otherwise it eases toward the aiming target using unscaled time, so the easing
        // rate does not slow down along with the game.
        if (_slowMoAimEnabled)
        {
            if (PauseController.UserPaused)
            {
                Time.timeScale = 1f;
                _slowMoScale = 1f;
            }
            else if (!Convert.ToBoolean(InputHelper.OpenItemWheel))
            {
                _slowMoScale = PlayerReference.IsAlive && PlayerReference.PlayerScript.controller._isAiming ? ASSIST_SLOWMO_MULT : 1f;
                Time.timeScale = MathExtensions.Approach(Time.timeScale, _slowMoScale, ASSIST_SLOWMODELTA * Time.fixedUnscaledDeltaTime);
            }
        }
        if (!PauseController.UserPaused)
        {
            _xpAwardTimer.update();
        }
        // The escape timer stands still during full cutscenes and pauses.
        if (_escapeTimer != null && !cutscene_is_ON && !PauseController.UserPaused)
        {
            _escapeTimer.update();
        }
    }

	void reload(){
		for(int i=0; i<SaveData.CompletedCutscenes.Count; i++)
		{
			for(int j=0; j<cutscenes_launched.Length; j++)
			{
				if(cutscenes_launched[j].Name == SaveData.CompletedCutscenes[i])
				{
					cutscenes_launched[j].Completed = true;
				}
			}
		}

		// Switch reads and writes after this go to the dictionary taken from SaveData.
		HeroStats = SaveData.HeroStats;
        global_switches = SaveData.GlobalSwitches;

		if(WorldMapData!=null)
		{
			WorldMapData.ReloadData(SaveData.CurrentWorldName);
		}

		ResetCutsceneCounts();

		timeuntilnexthealth = 0;
		killsuntilnexthealth = 0;

        // The timer starts on creation; complete() then ends the delay right away, so regen is not
        // held back after a load.
        if (_regenAssistDelay == null)
        {
            _regenAssistDelay = new Timer(REGEN_ASSIST_DELAY, false, true, null);
        }
        else
        {
            _regenAssistDelay.resetAndStart();
        }
        _regenAssistDelay.complete();
        onAssistsChanged(null);
    }

	/// <summary>
	/// Turning an assist on or off always resets the time scale to 1 before the new flags apply.
	/// </summary>
	void onAssistsChanged(EventNotifier.Event e)
	{
		_regeneratingEnabled = CheckAssist(ASSIST_HPREGEN);
        _slowMoAimEnabled = CheckAssist(ASSIST_SLOWMOAIM);
        Time.timeScale = 1f;
        _slowMoScale = 1f;

        AssistBoostedAttackEnabled = CheckAssist(ASSIST_BOOSTATK);
        // When the defense boost is toggled by an event and the hero is alive, life is doubled or
        // halved, then clamped to 1..MaxLife. With life 7 and MaxLife 20, switching it on gives
        // 14, and switching it off from 7 gives 4 (3.5 rounded).
        var wasBefore = AssistBoostedDefenseEnabled;
        AssistBoostedDefenseEnabled = CheckAssist(ASSIST_BOOSTDEF);
        if (e != null && HeroStats.CurrentLife > 0)
		{
			if (!wasBefore && AssistBoostedDefenseEnabled)
			{
				HeroStats.CurrentLife = Mathf.Clamp(Mathf.RoundToInt(HeroStats.CurrentLife * ASSIST_BOOSTDEF_MULT), 1, HeroStats.MaxLife);
			}
			else if (wasBefore && !AssistBoostedDefenseEnabled)
			{
				HeroStats.CurrentLife = Mathf.Clamp(Mathf.RoundToInt(HeroStats.CurrentLife / ASSIST_BOOSTDEF_MULT), 1, HeroStats.MaxLife);
			}
		}

        Color color = Color.black;
        float num = CheckAssist(ASSIST_AMBLIGHT) ? INCREASED_AMBIENT : DEFAULT_AMBIENT;
        color.r = num;
        color.g = num;
        color.b = num;
        RenderSettings.ambientLight = color;
	}

    /// <summary>
    /// Adds the switch or overwrites it, and sends SwitchToggledEvent every time, even if the value
    /// did not change.
    /// </summary>
    public static void SetSwitchState(string switchName, bool state, GameObject setter = null)
    {
        if (globstats.global_switches.ContainsKey(switchName))
        {
            globstats.global_switches[switchName] = state;
        }
        else
        {
            globstats.global_switches.Add(switchName, state);
        }

        GlobalEvents.SendEvent(new SwitchToggledEvent(switchName, state, setter));
    }

    /// <summary>
    /// Unknown switches return defaultState and are not added to the dictionary.
    /// </summary>
    public static bool GetSwitchState(string switchName, bool defaultState=false)
    {
        if (globstats.global_switches.ContainsKey(switchName))
        {
            return globstats.global_switches[switchName];
        }

        return defaultState;
    }

    /// <summary>
    /// This starting dictionary is replaced by SaveData.GlobalSwitches in reload.
    /// </summary>
    Dictionary<string, bool> global_switches = new Dictionary<string, bool>();
}

/// <summary>
/// Sender is the object that set the switch and may be null.
/// </summary>
public class SwitchToggledEvent : EventNotifier.Event
{
	public const string NAME = "switch_toggle";
    public string SwitchName;
    public bool On;
    public GameObject Sender;

    public SwitchToggledEvent(string switchName, bool on, GameObject sender)
    {
        Name = NAME;
        SwitchName = switchName;
        On = on;
        Sender = sender;
    }
}

public class PlayerDeathEvent : EventNotifier.Event
{
	public const string NAME = "player_death";

	public PlayerDeathEvent()
	{
		Name = NAME;
	}
}

public class LevelUpEvent : EventNotifier.Event
{
	public const string NAME = "levelup";

	public LevelUpEvent()
	{
		Name = NAME;
	}
}

public class GoldChangedEvent : EventNotifier.Event
{
	public const string NAME = "gold_change";
	public int NewAmount;
	public bool StorePrompt;

	/// <summary>
	/// StorePrompt carries the store flag passed to ChangeGold.
	/// </summary>
	public GoldChangedEvent(int newAmount, bool storePrompt=false)
	{
		Name = NAME;
		NewAmount = newAmount;
		StorePrompt = storePrompt;
    }
}

public class CutsceneStartedEvent : EventNotifier.Event
{
	public const string NAME = "cutscene_start";

	public CutsceneStartedEvent()
	{
		Name = NAME;
	}
}
