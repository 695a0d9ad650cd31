/*
 * Keeps the world as a grid of additively loaded room scenes: one center room at the origin plus
 * whichever of its four neighbors exist, each placed one room width or height away. Awake works
 * out the starting room and world, Start loads that room, and FixedUpdate holds the initial pause
 * until every room counted for the first load has arrived. After that, FixedUpdate watches the
 * tracked object. Once it crosses a room edge, attemptMoveToNeighbor shifts every root object back
 * by one room, loads the new neighbors and tweens the player. When OnTransitionComplete is called,
 * scenes that are no longer tracked are unloaded and the shared scene is cleared. The counters for
 * pending loads and unloads keep the next transition from starting until both reach zero.
 */
using Rewired;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RoomLoadingManager : MonoBehaviour, MapAccessor
{
    /// <summary>
    /// Size of one room in world units. Moving one room to the right shifts every root object by
    /// -32 on x, and moving one room up shifts it by -17 on y.
    /// </summary>
    public const int UNITS_WIDTH = 32;
    public const int UNITS_HEIGHT = 17;

    /// <summary>
    /// Initial capacity of the reused root-object list, so gathering a room's root objects usually
    /// doesn't grow it.
    /// </summary>
    public const int MAX_OBJECTS_IN_ROOM = 256;

    public string WorldMapName = "WorldNew";

    /// <summary>
    /// Half of UNITS_WIDTH and UNITS_HEIGHT. After recentering, the center room spans -16..16 on x
    /// and -8.5..8.5 on y.
    /// </summary>
    public const float ROOM_X_BOUND = 16;
    public const float ROOM_Y_BOUND = 8.5f;

    /// <summary>
    /// Upper limit on the horizontal speed given back to the player in OnTransitionComplete.
    /// </summary>
    private const float MAX_PLAYER_SPEED_ON_TRANSITION = 20;
    /// <summary>
    /// Vertical speed given to the player when a transition went upward, so they keep rising into
    /// the new room.
    /// </summary>
    private const float PLAYER_UP_SPEED_ON_UP_TRANSITION = 60;

    public string InitialRoomName = "RoomSwitch1";

    public Transform Tracker;
    /// <summary>
    /// Root objects listed here are not shifted by recenter, not sent the first-load message, and
    /// not destroyed when unloadQuads clears the shared scene.
    /// </summary>
    public List<GameObject> IgnoreRecenterObjects;
    /// <summary>
    /// Shared-scene root objects that unloadQuads keeps alive. The spawn handlers add the player,
    /// the pip, the pip anchor and following companions.
    /// </summary>
    public List<GameObject> DontDestroyObjects;
    public UpgradeType[] UpgradeTypeAchsToCheck;

    /// <summary>
    /// Extra distance past the room bound before the tracker counts as having left. With 0.02, x
    /// must exceed 16.02 to trigger a move to the right.
    /// </summary>
    public float RoomBuffer = 0.02f;
    /// <summary>
    /// Length of the cooldown timer, which is restarted at the start of every transition.
    /// </summary>
    public float MinTimeBetweenSceneTransitions = 0.05f;

    public string GlobalSwitchCheckForRowrLore;
    public LoreItem RowrLoreItem;


    public WorldMapGrid MapGrid { get; private set; }

    public WorldMapGrid.MapCoord CurrentCoord { get; private set; }

    private const string ON_FIRST_LOAD = "OnFirstLoad";
    private const string INITIAL_PAUSE = "INITIAL";


    private static RoomLoadingManager _instance;
    /// <summary>
    /// These read the single instance assigned in Awake, so they throw a NullReferenceException if
    /// no manager has awoken yet.
    /// </summary>
    public static bool InTransition { get { return _instance._inTransition; } }
    public static bool InitialLoad { get { return !_instance._initialLoadDone; } }



    /// <summary>
    /// The room currently at the origin. It is replaced at the start of a transition, before the
    /// new neighbors are loaded.
    /// </summary>
    private WorldInfo.LevelQuad _currentLevelQuad;

    /// <summary>
    /// Reused buffer of root objects, shared by recenter, sendFirstLoadMessage, unloadQuads and
    /// unloadScene.
    /// </summary>
    private List<GameObject> _rootObjects;
    private WorldInfo.LevelQuad[] _savePointRooms;

    /// <summary>
    /// A single instance that is resent for every transition.
    /// </summary>
    private RoomTransitionEvent _transitionEvent;

    private Timer _timeBetweenTransitionsTimer;

    private bool _inTransition;
    private bool _upTransition;

    /// <summary>
    /// Scratch list used both for the scenes to recenter and for the scenes to unload.
    /// </summary>
    private List<Scene> _scenes;

    /// <summary>
    /// Records which loaded scene is the center and which fill each neighbor slot. MoveCenter
    /// shifts these slots on each transition.
    /// </summary>
    private LoadedScenesStruct _loadedRoomScenes;

    /// <summary>
    /// The scene that was active in Awake. It holds the manager and persistent objects, and
    /// unloadQuads never unloads it.
    /// </summary>
    private Scene _sharedScene;

    /// <summary>
    /// Outstanding async unloads and neighbor loads. FixedUpdate starts no new transition until
    /// both are zero.
    /// </summary>
    private int _scenesToUnload;
    private int _scenesToLoad;

    /// <summary>
    /// Offset applied by the last recenter, reported in PostRoomTransitionEvent.
    /// </summary>
    private Vector3 _recenterOffset;

    private bool _initialLoadDone;
    /// <summary>
    /// The first load is finished once _initialRoomsLoaded reaches _initialRoomsToLoad. Each room
    /// is counted in _initialRoomsToLoad when its load starts and in _initialRoomsLoaded when it
    /// completes.
    /// </summary>
    private int _initialRoomsToLoad;
    private int _initialRoomsLoaded;

    private ScenePersistentLoading.PersistentLoadType _loadType;

    /// <summary>
    /// Set by onPlayerSpawn and consumed by the next FixedUpdate, which sends FreshRoomLoadEvent.
    /// </summary>
    private bool _needTeleportEvent;



    void Awake()
    {
        Application.targetFrameRate = 60;
        _instance = this;
        // A stored "FPS" of 0 caps a frame's delta time at one 60 Hz frame. Any other value allows
        // two frames (0.033333).
        if (PlayerPrefs.GetInt("FPS", 0) == 0)
        {
            Time.maximumDeltaTime = 0.016667f;
        }
        else
        {
            Time.maximumDeltaTime = 0.033333f;
        }

        // See if we're telepping.
        if (ScenePersistentLoading.IsLoading)
        {
            // A persistent load is pending here, so its room name, world name and load type
            // replace the inspector defaults.
            ScenePersistentLoading.LoadInfo loadInfo = ScenePersistentLoading.ConsumeLoad().Value;
            InitialRoomName = loadInfo.LevelToLoad;
            WorldMapName = loadInfo.WorldName;
            _loadType = loadInfo.LoadType;
            if (loadInfo.ChangedWorlds)
            {
                // World changed, must send event about gold change.
                GoldChangedEvent goldEvent = new GoldChangedEvent(0, false);
                // The same event object is sent twice: first with amount 0, then with the gold
                // saved for the new world.
                GlobalEvents.SendEvent(goldEvent);
                goldEvent.NewAmount = GlobalStats.globstats.HeroStats.GetGoldForWorld(loadInfo.WorldName);
                GlobalEvents.SendEvent(goldEvent);
            }
        }

        _rootObjects = new List<GameObject>(MAX_OBJECTS_IN_ROOM);
        _scenes = new List<Scene>(5);

        _transitionEvent = new RoomTransitionEvent(this);

        _sharedScene = SceneManager.GetActiveScene();

        WorldInfoWrapper.GatherWorldInfo(WorldMapName);
        _currentLevelQuad = WorldInfoWrapper.Info.GetLevelQuad(InitialRoomName);

        // If the room isn't in the named world, every other world listed by LevelEditorHelper is
        // searched in order, and the first world containing the room becomes WorldMapName.
        if (_currentLevelQuad == null)
        {
            Debug.LogError("Couldn't find level quad '" + InitialRoomName + "' in world '" + WorldMapName + "', may need to set world name on LevelEditorHelper in this room.");
            Debug.Log("Will now try to load this room from other worlds");

            // Try every other world until the room turns up.
            string originalWorldName = WorldMapName;
            string[] worldNames = LevelEditorHelper.MapNameValues();
            bool foundInOtherWorld = false;
            for (int i = 0; i < worldNames.Length; i++)
            {
                if (worldNames[i] == WorldMapName)
                {
                    continue;
                }
                WorldMapName = worldNames[i];
                WorldInfoWrapper.GatherWorldInfo(WorldMapName);
                _currentLevelQuad = WorldInfoWrapper.Info.GetLevelQuad(InitialRoomName);
                if (_currentLevelQuad != null)
                {
                    Debug.Log("Found missing level quad in a different world: " + worldNames[i]);
                    foundInOtherWorld = true;
                    break;
                }
            }

            // If no world has the room, the original name is restored and the component disables
            // itself, so its update methods stop running.
            if (!foundInOtherWorld)
            {
                WorldMapName = originalWorldName;
                Debug.LogError("Couldn't find level quad '" + InitialRoomName + "' in any worlds, backup fix failed.");
                enabled = false;
                return;
            }
        }

        // The cooldown is finished immediately so that the first room change isn't delayed.
        _timeBetweenTransitionsTimer = new Timer(MinTimeBetweenSceneTransitions, false, true);
        _timeBetweenTransitionsTimer.complete();

        MapGrid = new WorldMapGrid(WorldInfoWrapper.Info, WorldMapName);
        GlobalStats.globstats.WorldMapData = MapGrid;

        // Must come after the quad is resolved, because a null quad has already caused an early
        // return above.
        CurrentCoord = MapGrid.MapCoordForLevelQuad(_currentLevelQuad);

        compileSavePointRooms();

        GlobalEvents.Listen("PLAYER_SPAWN", this, onPlayerSpawn);
        GlobalEvents.Listen("PIP_SPAWN", this, onPipSpawn);
        GlobalEvents.Listen("PIPANCH_SPAWN", this, onPipAnchorSpawn);
        GlobalEvents.Listen("COMPANION", this, onCompanionFollowing);
        GlobalEvents.Listen("SAVE", this, onSaveGame);
    }

    void Start()
    {
        // Keeps the music source from being shifted during recentering. The INITIAL pause is
        // released by FixedUpdate once the initial rooms have loaded.
        IgnoreRecenterObjects.Add(MusicAudioSourceController.GetGameObject());
        PauseController.UserPause(INITIAL_PAUSE);
        // There is no center scene yet, so loadQuad takes the initial-room path.
        loadQuad(InitialRoomName);
        checkAchsForTrackedUpgrades();
    }

    void FixedUpdate()
    {
        // Player spawned.
        if (_needTeleportEvent)
        {
            _needTeleportEvent = false;
            GlobalEvents.SendEvent(new FreshRoomLoadEvent(_loadType));
        }

        // Load neighbors before killing the current level
        if (!_initialLoadDone) // Game Start!
        {
            // The center room's callback counts its own completion and starts its neighbor loads
            // in one call, so this check can't pass in between. For example, a center with three
            // neighbors needs 4 of 4.
            if (_initialRoomsLoaded >= _initialRoomsToLoad)
            {
                PauseController.UserResume(INITIAL_PAUSE);
                GlobalEvents.SendEvent(new PostRoomTransitionEvent(0, 0, _currentLevelQuad));
                sendInitialLoadCompleteMessages();
                _initialLoadDone = true;
            }
        }
        else if (!_inTransition)
        {
            // The cooldown only advances between transitions. It is restarted when a transition
            // begins.
            _timeBetweenTransitionsTimer.update();
            // Moves only once the cooldown is done and no scene loads or unloads are pending, so
            // transitions never overlap.
            if (_timeBetweenTransitionsTimer.Completed && Tracker != null && _scenesToUnload <= 0 && _scenesToLoad <= 0)
            {
                IntegerVector? offset = GetRoomOffsetForObject(Tracker);
                if (offset != null)
                {
                    attemptMoveToNeighbor(offset.Value.X, offset.Value.Y);
                }
            }
        }
    }

    /// <summary>
    /// Runs after a transition. It unloads rooms that are no longer center or neighbors, ends the
    /// ROOM_SWITCH pause and restores the player's motion.
    /// </summary>
    public void OnTransitionComplete()
    {
        unloadQuads();

        _inTransition = false;
        PauseController.EndSequence("ROOM_SWITCH");

        GlobalEvents.SendEvent(new PostRoomTransitionEvent(_recenterOffset.x, _recenterOffset.y, _currentLevelQuad));

        PlayerReference.PlayerScript.EndScreenTransition();

        // Update player velocity.
        var rigi = PlayerReference.PlayerScript.rigi;
        // Keeps the direction but caps the speed. For example, a cached speed of -35 becomes -20,
        // while 12 stays 12.
        float x = Mathf.Sign(_cachedPlayerVX) * Mathf.Min(Mathf.Abs(_cachedPlayerVX), MAX_PLAYER_SPEED_ON_TRANSITION);
        float y = _upTransition ? PLAYER_UP_SPEED_ON_UP_TRANSITION : 0;
        rigi.velocity = new Vector2(x, y);
    }

    /// <summary>
    /// Horizontal velocity captured by attemptMoveToNeighbor before zeroing the player, then
    /// restored in capped form in OnTransitionComplete.
    /// </summary>
    private float _cachedPlayerVX;






    #region Static methods

    public static IntegerVector? GetRoomOffsetForObject(Transform t)
    {
        return GetRoomOffsetForObject(t, _instance.RoomBuffer);
    }

    /// <summary>
    /// Checks x before y, so an object past a corner reports only the horizontal direction. For
    /// example, x 16.5 with y 9 gives (1, 0).
    /// </summary>
    public static IntegerVector? GetRoomOffsetForObject(Transform t, float buffer)
    {
        if (t.position.x > ROOM_X_BOUND + buffer)
        {
            return new IntegerVector(1, 0);
        }
        else if (t.position.x < -ROOM_X_BOUND - buffer)
        {
            return new IntegerVector(-1, 0);
        }
        else if (t.position.y > ROOM_Y_BOUND + buffer)
        {
            return new IntegerVector(0, 1);
        }
        else if (t.position.y < -ROOM_Y_BOUND - buffer)
        {
            return new IntegerVector(0, -1);
        }
        return null;
    }

    /// <summary>
    /// Returns null when no manager exists. Otherwise the map grid resolves the scene's offset
    /// relative to the current room.
    /// </summary>
    public static IntegerVector? GetRoomOffsetForSceneName(string sceneName)
    {
        if(_instance == null)
        {
            return null;
        }
        return _instance.MapGrid.GetRoomOffsetForSceneName(sceneName, _instance._currentLevelQuad);
    }

    /// <summary>
    /// Only objects in the shared scene are moved. Inside the bounds they go to the center scene.
    /// Outside, they go to the neighbor scene in that direction, and stay put if that neighbor
    /// isn't loaded.
    /// </summary>
    public static void MoveObjectToRoomScene(GameObject go)
    {
        if (go.scene != _instance._sharedScene)
        {
            return;
        }
        IntegerVector? roomOffset = GetRoomOffsetForObject(go.transform);
        Scene? scene = roomOffset != null ? _instance._loadedRoomScenes.GetNeighbor(roomOffset.Value.X, roomOffset.Value.Y) : _instance._loadedRoomScenes.CenterScene;
        if(scene != null)
        {
            SceneManager.MoveGameObjectToScene(go, scene.Value);
        }
    }

    /// <summary>
    /// Save-point rooms in the order produced by compileSavePointRooms.
    /// </summary>
    public static WorldInfo.LevelQuad[] GetSavePointRooms()
    {
        return _instance._savePointRooms;
    }

    public static string GetCurrentRoomName()
    {
        var coord = _instance.CurrentCoord;
        if(coord.LevelQuad == null)
        {
            return null;
        }
        return coord.LevelQuad.name;
    }

    /// <summary>
    /// Works even without a manager by reading the room's LevelEditorHelper, or else the first
    /// world name.
    /// </summary>
    public static string GetCurrentWorldName()
    {
        if (_instance != null)
        {
            return _instance.WorldMapName;
        }
        // No manager running, fall back on the room's editor helper or the first world.
        LevelEditorHelper helper = FindObjectOfType<LevelEditorHelper>();
        if (helper == null)
        {
            return LevelEditorHelper.MapNameValues()[0];
        }
        return helper.WorldMapName;
    }

    #endregion






    #region Quad unloading State Machine

    private void attemptMoveToNeighbor(int xOffset, int yOffset)
    {
        // Without a neighbor in that direction nothing changes. FixedUpdate then tries again on
        // each step while the tracker stays outside the bounds.
        WorldInfo.LevelQuad newQuad = WorldInfoWrapper.GetLevelQuadNeighbor(_currentLevelQuad, xOffset, yOffset);
        if (newQuad != null)
        {
            _inTransition = true;
            _timeBetweenTransitionsTimer.resetAndStart();

            // Recenter over the center of the new quad.
            recenter(-xOffset * UNITS_WIDTH, -yOffset * UNITS_HEIGHT);

            _upTransition = yOffset > 0;

            // The current quad and coordinate are updated before loadQuad, so the neighbor lookups
            // are made relative to the new room.
            _currentLevelQuad = newQuad;
            CurrentCoord = MapGrid.MapCoordForLevelQuad(_currentLevelQuad);

            // Shifting the slots first makes the center name match newQuad, so loadQuad loads only
            // the missing neighbors instead of taking the initial-room path.
            _loadedRoomScenes.MoveCenter(xOffset, yOffset);

            // Load the neighbor, begin state machine
            loadQuad(newQuad.name);

            PauseController.BeginSequence("ROOM_SWITCH");

            // Send transition event
            GlobalEvents.SendEvent(_transitionEvent, false);


            PlayerReference.PlayerScript.StartScreenTransition();
            // Temporary - Must be after event above for the player impulse event, until we change how the player works.
            {
                // Send player along!
                var rigi = PlayerReference.PlayerScript.rigi;
                // The velocity is saved for OnTransitionComplete. The player is then tweened 0.25
                // units further in the travel direction over 9 frames.
                _cachedPlayerVX = rigi.velocity.x;
                rigi.velocity = Vector2.zero;

                Vector3 movePosition = new Vector3(PlayerReference.Transform.position.x + xOffset * 0.25f, PlayerReference.Transform.position.y + yOffset * 0.25f, PlayerReference.Transform.position.z);
                LeanTween.move(PlayerReference.GameObject, movePosition, 9f).setUseFrames(true).setEase(LeanTweenType.easeInOutSine);
            }
        }
    }

    /// <summary>
    /// Shifts the roots of every loaded room scene and of the shared scene by the same offset. Room
    /// scenes that aren't loaded are skipped with a warning.
    /// </summary>
    private void recenter(int x, int y)
    {
        _recenterOffset = new Vector3(x, y);
        _loadedRoomScenes.GetAllScenes(_scenes);
        for (int i = 0; i < _scenes.Count; i++)
        {
            if (!_scenes[i].isLoaded)
            {
                Debug.LogWarning("Scene " + _scenes[i].name + " isn't loaded when trying to recenter!");
                continue;
            }

            _scenes[i].GetRootGameObjects(_rootObjects);

            recenterRootObjects(_recenterOffset);
        }
        _sharedScene.GetRootGameObjects(_rootObjects);
        recenterRootObjects(_recenterOffset);

        CanvasWorld.RecenterVoices(_recenterOffset);

        _rootObjects.Clear();
    }

    private void recenterRootObjects(Vector3 recenterOffset)
    {
        for (int i = 0; i < _rootObjects.Count; i++)
        {
            if (!IgnoreRecenterObjects.Contains(_rootObjects[i]))
            {
                _rootObjects[i].transform.position += recenterOffset;
            }
        }
    }

    /// <summary>
    /// Inactive roots are switched on only for the broadcast, because BroadcastMessage doesn't
    /// reach inactive objects, and are then switched back off. Each root is also passed to
    /// OnLightLoaded.
    /// </summary>
    private void sendFirstLoadMessage()
    {
        // Send First load message.
        for (int i = 0; i < _rootObjects.Count; i++)
        {
            if (!IgnoreRecenterObjects.Contains(_rootObjects[i]))
            {
                GameObject go = _rootObjects[i];
                bool isInactive = !go.activeInHierarchy;
                if (isInactive)
                {
                    go.SetActive(true);
                }
                _rootObjects[i].BroadcastMessage(ON_FIRST_LOAD, SendMessageOptions.DontRequireReceiver);
                if (isInactive)
                {
                    go.SetActive(false);
                }
                OnLightLoaded.Invoke(go);
            }
        }
    }

    /// <summary>
    /// Resets the pending-load count. If no center is loaded, or the center differs from quadName,
    /// the whole room is loaded; otherwise only its missing neighbors are.
    /// </summary>
    private void loadQuad(string quadName)
    {
        _scenesToLoad = 0;
        if (_loadedRoomScenes.CenterScene == null || _loadedRoomScenes.CenterScene.Value.name != quadName) // Initial room load, which has different logic.
        {
            loadInitialRoom(quadName);
            return;
        }
        
        loadNeighbor(1, 0);
        loadNeighbor(-1, 0);
        loadNeighbor(0, 1);
        loadNeighbor(0, -1);
    }

    /// <summary>
    /// Counted toward the initial load before the async load starts. When Unity can't find the
    /// scene, the operation is null and nothing more happens.
    /// </summary>
    private void loadInitialRoom(string roomName)
    {
        _initialRoomsToLoad++;
        AsyncOperation op = SceneManager.LoadSceneAsync(roomName, LoadSceneMode.Additive);
        if(op == null)
        {
            Debug.LogWarning("Unable to load scene " + roomName + ", probably needs to be added to build settings!");
            return;
        }
        op.completed += (op2 =>
        {
            initialSceneLoadComplete(roomName);
        });
    }

    /// <summary>
    /// Skips slots that are already filled and directions with no room. The counters go up before
    /// the async load and are undone if it can't start.
    /// </summary>
    private void loadNeighbor(int x, int y)
    {
        if(!_loadedRoomScenes.GetNeighbor(x,y).HasValue)
        {
            WorldInfo.LevelQuad neighborQuad = WorldInfoWrapper.GetLevelQuadNeighbor(_currentLevelQuad, x, y);
            if (neighborQuad != null)
            {
                _scenesToLoad++;
                if(!_initialLoadDone)
                {
                    _initialRoomsToLoad++;
                }
                string quadName = neighborQuad.name;
                AsyncOperation op = SceneManager.LoadSceneAsync(quadName, LoadSceneMode.Additive);
                if(op == null)
                {
                    Debug.LogWarning("Unable to load scene " + quadName + ", probably needs to be added to build settings!");
                    _scenesToLoad--;
                    if(!_initialLoadDone)
                    {
                        _initialRoomsToLoad--;
                    }
                    return;
                }
                op.completed += (op2 => 
                {
                    neighborSceneLoadComplete(quadName, x, y);
                });
            }
        }
    }

    /// <summary>
    /// Makes the loaded scene the center of a fresh LoadedScenesStruct and sends first-load
    /// messages. On a plain load with save data, the hero is placed at the checkpoint whose key
    /// matches the saved name, and the neighbors are then started.
    /// </summary>
    private void initialSceneLoadComplete(string roomName)
    {
        Scene scene = SceneManager.GetSceneByName(roomName);
        _loadedRoomScenes = new LoadedScenesStruct(scene);

        scene.GetRootGameObjects(_rootObjects);
        sendFirstLoadMessage();

        if (_loadType == ScenePersistentLoading.PersistentLoadType.Nothing && SaveData.DataLoaded && !SaveData.CheckpointName.IsEmpty())
        {
            // Place hero!
            Checkpoint[] checkpoints = FindObjectsOfType<Checkpoint>();
            for(int i = 0; i < checkpoints.Length; i++)
            {
                if (checkpoints[i].CheckpointKey == SaveData.CheckpointName)
                {
                    checkpoints[i].PlaceHeroObjects();
                    break;
                }
            }
        }

        _initialRoomsLoaded++;

        loadNeighbor(1, 0);
        loadNeighbor(-1, 0);
        loadNeighbor(0, 1);
        loadNeighbor(0, -1);
    }

    private void sendInitialLoadCompleteMessages()
    {
        GlobalEvents.SendEvent(new EventNotifier.Event { Name = "FADE_SCREEN_IN" }, false);
    }

    /// <summary>
    /// Puts the scene in its slot and moves its roots one room away in that direction. For example,
    /// (0, -1) shifts them by -17 on y.
    /// </summary>
    private void neighborSceneLoadComplete(string roomName, int x, int y)
    {
        Scene openedScene = SceneManager.GetSceneByName(roomName);
        _loadedRoomScenes.SetNeighbor(x, y, openedScene);

        openedScene.GetRootGameObjects(_rootObjects);
        recenterRootObjects(new Vector3(x * UNITS_WIDTH, y * UNITS_HEIGHT));
        sendFirstLoadMessage();

        _scenesToLoad--;

        if(!_initialLoadDone)
        {
            _initialRoomsLoaded++;
        }
    }

    /// <summary>
    /// Collects every loaded scene except the shared scene and those still tracked as center or
    /// neighbor, then starts unloading them.
    /// </summary>
    private void unloadQuads()
    {
        _scenes.Clear();
        for(int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if(scene.name != _sharedScene.name && !_loadedRoomScenes.HasSceneNamed(scene.name))
            {
                if(!scene.isLoaded)
                {
                    Debug.LogWarning("Attempting to unload scene " + scene.name + " but it's already unloaded! Current quad: " + _currentLevelQuad.name + ". This might just mean that we finished loading the neighbor rooms after the scene transition finished, scenes left to load = " + _scenesToLoad);
                    continue;
                }
                _scenes.Add(scene);
            }
        }
        // Reset before counting, so that each unloadScene call adds exactly one pending unload,
        // which its completion callback removes.
        _scenesToUnload = 0;
        for(int i = 0; i < _scenes.Count; i++)
        {
            _scenesToUnload++;
            unloadScene(_scenes[i]);
        }

        // Also needs cleanup in shared scene.
        _sharedScene.GetRootGameObjects(_rootObjects);
        for(int i = 0; i < _rootObjects.Count; i++)
        {
            GameObject go = _rootObjects[i];
            if (!IgnoreRecenterObjects.Contains(go) && !DontDestroyObjects.Contains(go))
            {
                WorldEntityHelpers.Unload(go);
                // Destroy it, using the pool if available.
                PooledObject pooled = go.GetComponent<PooledObject>();
                if (pooled != null)
                {
                    pooled.Release();
                }
                else
                {
                    Destroy(go);
                }
            }
        }
    }

    /// <summary>
    /// Each root gets WorldEntityHelpers.Unload before the async scene unload. The completion
    /// callback lowers _scenesToUnload.
    /// </summary>
    private void unloadScene(Scene scene)
    {
        scene.GetRootGameObjects(_rootObjects);
        for(int i = 0; i < _rootObjects.Count; i++)
        {
            WorldEntityHelpers.Unload(_rootObjects[i]);
        }
        SceneManager.UnloadSceneAsync(scene).completed += sceneUnloadComplete;
    }

    private void sceneUnloadComplete(AsyncOperation op)
    {
        _scenesToUnload--;
    }

    #endregion

    #region Global Object Management


    /// <summary>
    /// The spawned player becomes the tracked object, moves to the shared scene and is kept through
    /// room changes. The teleport event goes out on the next FixedUpdate.
    /// </summary>
    private void onPlayerSpawn(EventNotifier.Event e)
    {
        GameObject player = ((PlayerSpawnedEvent)e).PlayerObject;
        Tracker = player.transform;
        SceneManager.MoveGameObjectToScene(player, _sharedScene);
        DontDestroyObjects.Add(player);

        _needTeleportEvent = true;
    }

    private void onPipSpawn(EventNotifier.Event e)
    {
        GameObject pip = ((PipSpawnedEvent)e).PipObject;
        SceneManager.MoveGameObjectToScene(pip, _sharedScene);
        DontDestroyObjects.Add(pip);
    }

    private void onPipAnchorSpawn(EventNotifier.Event e)
    {
        GameObject pip = ((PipAnchorSpawnedEvent)e).PipAnchorScript.gameObject;
        SceneManager.MoveGameObjectToScene(pip, _sharedScene);
        DontDestroyObjects.Add(pip);
    }

    /// <summary>
    /// AddUnique stops repeated following events from listing a companion twice. When it stops
    /// following, it is only dropped from the keep list while still sitting in the shared scene, so
    /// the next unloadQuads removes it unless it is in IgnoreRecenterObjects.
    /// </summary>
    private void onCompanionFollowing(EventNotifier.Event e)
    {
        CompanionFollowingEvent companionEvent = (CompanionFollowingEvent)e;
        GameObject companion = companionEvent.Companion;
        Animator companionAccessory = companion.GetComponent<Companion>().AccessoryAnimator;
        if (companionEvent.Following)
        {
            SceneManager.MoveGameObjectToScene(companion, _sharedScene);
            DontDestroyObjects.AddUnique(companion);
            if (companionAccessory != null)
            {
                SceneManager.MoveGameObjectToScene(companionAccessory.gameObject, _sharedScene);
                DontDestroyObjects.AddUnique(companionAccessory.gameObject);
            }
        }
        else
        {
            DontDestroyObjects.Remove(companion);
            if (companionAccessory != null)
            {
                DontDestroyObjects.Remove(companionAccessory.gameObject);
            }
        }
    }

    /// <summary>
    /// Unlocks any tracked upgrade achievement whose saved upgrade count has reached its
    /// requirement, skipping types that raise hearts. It also handles 10 or more hearts and the
    /// switch-gated RowrLore entry.
    /// </summary>
    private void checkAchsForTrackedUpgrades()
    {
        // Achievements for metagame upgrades!
        UpgradeType type;
        for (int i = 0; i < UpgradeTypeAchsToCheck.Length; i++)
        {
            type = UpgradeTypeAchsToCheck[i];
            if (type.HeartsIncrease <= 0 && type.AchAndTracked() && 
                SaveData.GetTotalUpgradeCount(type.Type) >= type.NumReqForAchievement && 
                !AchievementManager.CheckAchievementUnlocked(type.AchievementKey))
            {
                // Unlock Achievement!
                AchievementManager.UnlockAchievement(type.AchievementKey);
            }
        }
        
        if (SaveData.HeroStats.NumHearts >= 10 && !AchievementManager.CheckAchievementUnlocked("UPGRADE_HEARTS"))
        {
            // Unlock Achievement!
            AchievementManager.UnlockAchievement("UPGRADE_HEARTS");
        }

        if (!GlobalSwitchCheckForRowrLore.IsEmpty() && GlobalStats.GetSwitchState(GlobalSwitchCheckForRowrLore))
        {
            SaveData.UnlockedLoreItems.AddUnique(RowrLoreItem.name);
        }

        AchievementManager.InitializeAchievements();
    }

    /// <summary>
    /// Stores the room at the origin and the current world so that a later load can start there.
    /// </summary>
    private void onSaveGame(EventNotifier.Event e)
    {
        SaveData.CurrentRoomName = _currentLevelQuad.name;
        SaveData.CurrentWorldName = GetCurrentWorldName();
    }

    #endregion





    #region Other Stuff

    private void compileSavePointRooms()
    {
        List<WorldInfo.LevelQuad> rooms = new List<WorldInfo.LevelQuad>();
        for(int i = 0; i < WorldInfoWrapper.Info.level_quads.Length; i++)
        {
            if(WorldInfoWrapper.Info.level_quads[i].save_point)
            {
                rooms.Add(WorldInfoWrapper.Info.level_quads[i]);
            }
        }
        // Sorts by save_point_id from highest to lowest, with name order breaking ties. For
        // example, ids 2 and 5 put the 5 room first.
        rooms.Sort((a, b) => { return (a.save_point_id != b.save_point_id) ? b.save_point_id - a.save_point_id : a.name.CompareTo(b.name); });

        _savePointRooms = rooms.ToArray();
    }

    #endregion

    /// <summary>
    /// Serializable so the callback can be set up in the inspector. It is invoked for each root
    /// object that gets the first-load message.
    /// </summary>
    [System.Serializable]
    public class LightLoadedCallback : UnityEngine.Events.UnityEvent<GameObject>{ }

    public LightLoadedCallback OnLightLoaded;

}
