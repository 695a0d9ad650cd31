/*
 * Records, on every physics step, where the player's companion should stand, so that steps can be
 * replayed later than the player made them. Each CompanionStep stores the player's position, a
 * target offset behind the player's facing, and whether either moved or rode a moving platform.
 * New steps go to the front of a short list, and older ones are trimmed. Steps are handed out
 * through GetNextCompanionStep. Room transitions shift every recorded position by the room offset,
 * room appearances spawn the saved companion, and max-stamina upgrades raise its saved stamina.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompanionLeader : MonoBehaviour
{
    /// <summary>
    /// One recorded sample. Moving and PlayerMoving are true when the target or player moved more
    /// than COMPANION_MIN_DIFF since the previous sample, or when the sample is forced because the
    /// player is airborne or the list is empty.
    /// </summary>
    public struct CompanionStep
    {
        public Vector2 PlayerPos;
        public Vector2 TargetPos;
        public int Direction;
        public bool Moving;
        public bool PlayerMoving;
        public bool Grounded;
        /// <summary>
        /// OnMovingPlat stays true while airborne after leaving a platform; MovedRelativeToPlat is
        /// false when the target's shift matches the platform's own travel.
        /// </summary>
        public bool OnMovingPlat, MovedRelativeToPlat;
        public CompanionStep(Vector2 playerPos, Vector2 targetPos, int direction, bool moving, bool playerMoving, bool grounded, bool onMovingPlat, bool movedRelativeToPlat)
        {
            PlayerPos = playerPos;
            TargetPos = targetPos;
            Direction = direction;
            Moving = moving;
            PlayerMoving = playerMoving;
            Grounded = grounded;
            OnMovingPlat = onMovingPlat;
            MovedRelativeToPlat = movedRelativeToPlat;
        }
    }

    public GameObjectCollection CompanionPrefabs;
    public GameObjectCollection CompanionAccessories;
    public CompanionTypeCollection CompanionData;

    public const string COMPANION_ATTACK_TAG = "companionattack";

    public int CurrentDirection { get { return _playerScript.direction; } }
    player _playerScript;
    /// <summary>
    /// The newest step sits at index 0, and pushStep compares against that entry.
    /// </summary>
    List<CompanionStep> _companionTargetQueue;
    float _companionOffset;
    float _timeGrounded;
    /// <summary>
    /// Set while grounded on a moving platform and cleared only on landing elsewhere, so jumps off
    /// a platform are still flagged.
    /// </summary>
    bool _wasOnMovingPlatform;

    const int COMPANION_DELAY = 8;
    const float COMPANION_OFFSET = 1.0f;
    const float COMPANION_OFFSET_SPEED = 0.06f;
    const float COMPANION_MIN_DIFF = 0.0005f;
    const float GROUNDED_TIME_TO_RECORD = 0.25f;
    const float MOVING_PLATFORM_BUFFER = 0.075f;
    const int MOVING_PLATFORM_FRAMES = 5;
    const int PLAYER_MOVING_PLATFORM_FRAMES = 20;
    const int MAX_PLATFORM_FRAMES = 24;

    #region Setup
    void Awake()
    {
        _playerScript = GetComponent<player>();
        _companionTargetQueue = new List<CompanionStep>();
        GlobalEvents.Listen("ROOM_APPEAR", this, onAppear);
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
        GlobalEvents.Listen("upgrade_pickup", this, onUpgradePickup);
    }

    void Start()
    {
        // The offset starts one unit behind the facing: direction 1 gives -1, putting the target
        // one unit left of the player.
        _companionOffset = -1 * _playerScript.direction * COMPANION_OFFSET;
    }

    void onAppear(EventNotifier.Event e)
    {
        _companionOffset = -1 * _playerScript.direction * COMPANION_OFFSET;
        Companion companionObj = null;
        if (!StringExtensions.IsEmpty(GlobalStats.globstats.HeroStats.CompanionKey))
        {
            for (int i = 0; i < CompanionPrefabs.GameObjectPrefabs.Length; ++i)
            {
                GameObject companionPrefab = CompanionPrefabs.GameObjectPrefabs[i];
                if (companionPrefab.GetComponent<Companion>().CompanionKey == GlobalStats.globstats.HeroStats.CompanionKey)
                {
                    GameObject companion = Instantiate(companionPrefab);
                    
                    pushStep();
                    companionObj = companion.GetComponent<Companion>();
                    TransformExtensions.SetPosition2D(companion.transform, 9999, 9999);
                    break;
                }
            }
        }
        if (companionObj != null)
        {
            // The ROOM_APPEAR event is expected to be a FreshRoomLoadEvent; map teleports, pad
            // teleports and other loads each start following differently.
            if ((e as FreshRoomLoadEvent).LoadType == ScenePersistentLoading.PersistentLoadType.MapTeleport)
                companionObj.BeginFollowingFromTeleportLoad(-1f, false);
            else if ((e as FreshRoomLoadEvent).LoadType == ScenePersistentLoading.PersistentLoadType.PadTeleport)
                companionObj.BeginFollowingFromTeleportLoad(0.01f, false);
            else
                companionObj.BeginFollowing();
        }

    }
    #endregion

    #region Behavior
    void FixedUpdate()
    {
        if (_playerScript.screentransitionON)
            return;

        // Keeps only the 11 newest steps, which is enough to pass the 8-step delay that
        // GetNextCompanionStep waits for.
        int numFrames = 11;
        if (_companionTargetQueue.Count > numFrames)
            _companionTargetQueue.RemoveRange(numFrames, _companionTargetQueue.Count - numFrames);

        if (_playerScript.grounded)
            _timeGrounded += Time.fixedDeltaTime;
        else
            _timeGrounded = 0f;

        bool newPosSafe = true;

        if (newPosSafe)
        {
            // The offset eases toward the side behind the current facing, with
            // COMPANION_OFFSET_SPEED as the rate.
            _companionOffset = MathExtensions.Approach(_companionOffset, -1 * _playerScript.direction * COMPANION_OFFSET, COMPANION_OFFSET_SPEED);
            pushStep();
        }
    }

    public Vector2 GetTargetCompanionPosition()
    {
        Vector2 target = transform.position;
        target.x += _companionOffset;
        return target;
    }

    /// <summary>
    /// Keeps the two newest steps and drops the older backlog.
    /// </summary>
    public void WipeExtraSteps()
    {
        if (_companionTargetQueue.Count > 2)
            _companionTargetQueue.RemoveRange(2, _companionTargetQueue.Count - 2);
    }

    /// <summary>
    /// Returns null until more than COMPANION_DELAY (8) steps are queued; forceNoDelay lowers that
    /// to more than one.
    /// </summary>
    public CompanionStep? GetNextCompanionStep(bool forceNoDelay)
    {
        if (_companionTargetQueue.Count > COMPANION_DELAY || (forceNoDelay && _companionTargetQueue.Count > 1))
            return _companionTargetQueue.Pop();
        return null;
    }

    void pushStep()
    {
        Vector2 pos = transform.position;
        Vector2 target = GetTargetCompanionPosition();

        // Airborne steps and the first step always count as moving, and because || short-circuits,
        // this also keeps the [0] lookups below from running on an empty list.
        bool needsMove = !_playerScript.grounded || _companionTargetQueue.Count == 0;
        if (_playerScript.grounded && _playerScript.OnMovingPlatform)
        {
            _wasOnMovingPlatform = true;
            float platformSwapDir = _companionTargetQueue.Count == 0 ? 0f : target.x - _companionTargetQueue[0].TargetPos.x;
            float platformSwapDist = _playerScript.MovingPlatformDist;
            bool moving = needsMove || Vector2.Distance(_companionTargetQueue[0].TargetPos, target) > COMPANION_MIN_DIFF;
            bool movedRelativeToPlat = moving;
            // A shift in the platform's direction that is no larger than its travel plus
            // MOVING_PLATFORM_BUFFER is put down to the platform. Example: the platform moves 0.1
            // and the target shifts 0.12, and since 0.12 < 0.175, MovedRelativeToPlat becomes
            // false.
            if (Mathf.RoundToInt(Mathf.Sign(platformSwapDir)) == Mathf.RoundToInt(Mathf.Sign(platformSwapDist)) && Mathf.Abs(platformSwapDir) < Mathf.Abs(platformSwapDist) + MOVING_PLATFORM_BUFFER)
                movedRelativeToPlat = false;

            _companionTargetQueue.PushFront(new CompanionStep(pos, target, _playerScript.direction, moving, needsMove || Vector2.Distance(_companionTargetQueue[0].PlayerPos, pos) > COMPANION_MIN_DIFF, _playerScript.grounded, true, movedRelativeToPlat));
        }
        else
        {
            if (_wasOnMovingPlatform && _playerScript.grounded)
                _wasOnMovingPlatform = false;

            _companionTargetQueue.PushFront(new CompanionStep(pos, target, _playerScript.direction, needsMove || Vector2.Distance(_companionTargetQueue[0].TargetPos, target) > COMPANION_MIN_DIFF, needsMove || Vector2.Distance(_companionTargetQueue[0].PlayerPos, pos) > COMPANION_MIN_DIFF, _playerScript.grounded, _wasOnMovingPlatform, false));
        }
    }
    #endregion

    void onPostRoomTransition(EventNotifier.Event e)
    {
        PostRoomTransitionEvent trans = e as PostRoomTransitionEvent;
        Vector2 offset = new Vector2(trans.OffsetX, trans.OffsetY);
        // CompanionStep is a struct, so each entry is copied out, shifted and written back;
        // without the write-back the list would not change.
        for (int i = 0; i < _companionTargetQueue.Count; ++i)
        {
            CompanionStep step = _companionTargetQueue[i];
            step.PlayerPos += offset;
            step.TargetPos += offset;
            _companionTargetQueue[i] = step;
        }
    }

    void onUpgradePickup(EventNotifier.Event e)
    {
        if ((e as UpgradePickupEvent).UpgradeType.Type == UpgradeType.UpgradeCategory.MaxStamina 
            && SaveData.DataLoaded 
            && !StringExtensions.IsEmpty(SaveData.HeroStats.CompanionKey))
        {
            for (int i = 0; i < CompanionData.CompanionTypes.Length; ++i)
            {
                CompanionType type = CompanionData.CompanionTypes[i];
                // Adds one upgrade's increase, capped at MaxStamina plus one increase. Example:
                // with max 100 and increase 20, a stamina of 110 becomes 130 and is clamped to
                // 120.
                if (type.CompanionKey == SaveData.HeroStats.CompanionKey)
                    SaveData.HeroStats.CompanionStamina = Mathf.Clamp(SaveData.HeroStats.CompanionStamina + type.MaxStaminaIncreaseByUpgrade, 0, type.MaxStamina + type.MaxStaminaIncreaseByUpgrade);
            }
        }
    }
}
