/*
 * Spawns at one arena point by playing either a trap-wolf cutscene or a real-minion cutscene.
 * Spawn picks between them by chance, sets that cutscene's wait step to the requested delay, and
 * stores the elite flag. The real minion is instantiated when this object's EventNotifier raises
 * "OnCreateMinion" and is then reported through AddedMinionCallback. Separately, auto-spawn
 * replays the trap cutscene whenever a cooldown timer, advanced only while the player stands in
 * the close region, completes.
 */
using System;
using UnityEngine;

/// <summary>
/// A point in the boss arena that spawns wolfmole minion tricks.
/// </summary>
public class WolfmoleMinionSpawnPoint : MonoBehaviour
{
    public delegate void CallbackDelegate(GameObject minion, bool elite);

    [SerializeField]
    private float _baseDelay = 0.5f;
    [SerializeField]
    private Cutscene_starter _tempTrapSpawnScene = null;
    [SerializeField]
    private Cutscene_starter _realMinionSpawnScene = null;
    [SerializeField]
    private HitboxFrame _playerCloseRegion;
    [SerializeField]
    private bool _allowAutoSpawn = false;
    [SerializeField]
    private Vector2 _autoSpawnIntervalRange = Vector2.zero;
    [SerializeField]
    private NPCID _trapWolfNpcid = null;
    [SerializeField]
    private NPCBrain _wolfmoleMinionPrefab = null;
    [SerializeField]
    private NPCBrain _wolfmoleElitePrefab = null;
    [SerializeField]
    private Transform _realMinionSpawnLocation = null;
    [SerializeField]
    private SpriteRenderer _cutsceneWolfSpriteRenderer = null;
    [SerializeField]
    private Cutscene_steps _trapWaitStep = null;
    [SerializeField]
    private Cutscene_steps _minionWaitStep = null;

    /// <summary>
    /// Set by the spawn controller; receives each instantiated minion with its elite flag.
    /// </summary>
    public CallbackDelegate AddedMinionCallback;

    private Timer _autoSpawnCooldownTimer;
    private Rect _nearbyRect;
    /// <summary>
    /// Runtime switch; auto spawning also requires the serialized _allowAutoSpawn.
    /// </summary>
    private bool _canAutoSpawn;
    /// <summary>
    /// Elite flag from the last Spawn, read when OnCreateMinion fires; a second Spawn before that
    /// event changes which prefab is created.
    /// </summary>
    private bool _elite;

    public bool CanAutoSpawn
    {
        get { return _canAutoSpawn; }
        set
        {
            _canAutoSpawn = value;
            if (value)
            {
                // Enabling restarts the cooldown with a new random interval.
                resetTimer();
            }
        }
    }


    private void Awake()
    {
        _autoSpawnCooldownTimer = new Timer(1f, false, false, null);
        resetTimer();
        // The close region becomes a world rect once, centred on the position plus offset. A point
        // at (10, 0) with offset (0, 1) and size (4, 2) covers x 8–12 and y 0–2. Moving the point
        // later does not move the rect.
        _nearbyRect = new Rect(transform.position.x + _playerCloseRegion.Offset.x - _playerCloseRegion.Size.x / 2,
                               transform.position.y + _playerCloseRegion.Offset.y - _playerCloseRegion.Size.y / 2,
                               _playerCloseRegion.Size.x, _playerCloseRegion.Size.y);

        this.GetComponent<EventNotifier>().Listen("OnCreateMinion", this, this.OnCreateMinion);
    }


    /// <summary>
    /// Determines whether this point can spawn another minion.
    /// Spawn points go on cooldown for a while after they've spawned something.
    /// </summary>
    /// <returns>True if the spawn point is off cooldown.</returns>
    public bool CanSpawn()
    {
        // Free when neither cutscene is playing and the trap NPC has life above zero.
        return !_realMinionSpawnScene.isON && !_tempTrapSpawnScene.isON
            && _trapWolfNpcid != null
            && _trapWolfNpcid.life > 0;
    }

    /// <summary>
    /// Spawns a minion (real or trap).
    /// </summary>
    /// <param name="realMinionChance">Chance to spawn the real minion instead of the temporary trap.</param>
    /// <param name="elite">Whether the minion should be an elite.</param>
    public void Spawn(float realMinionChance, bool elite, float delay = 0)
    {
        _elite = elite;
        // The trap NPC is refilled to full life before either cutscene plays.
        if (_trapWolfNpcid.maxlife > 0)
        {
            _trapWolfNpcid.life = _trapWolfNpcid.maxlife;
        }
        // Random.value is never below 0, so a chance of 0 never picks the real minion.
        if (UnityEngine.Random.value < realMinionChance)
        {
            _minionWaitStep.event_duration = _baseDelay + delay;
            _realMinionSpawnScene.StartManually();
        }
        else
        {
            _trapWaitStep.event_duration = _baseDelay + delay;
            _tempTrapSpawnScene.StartManually();
        }
        // The cutscene wolf takes the colour of the prefab that will be created, so an elite shows
        // before it appears.
        _cutsceneWolfSpriteRenderer.color = elite ? _wolfmoleElitePrefab.GetComponent<SpriteRenderer>().color
                                                  : _wolfmoleMinionPrefab.GetComponent<SpriteRenderer>().color;
    }


    private void FixedUpdate()
    {
        if (this.CanAutoSpawn && _allowAutoSpawn && _nearbyRect.Contains(PlayerReference.Transform.position))
        {
            // The cooldown advances only while the player is inside the rect; time spent away does
            // not count.
            _autoSpawnCooldownTimer.update();
            if (_autoSpawnCooldownTimer.Completed)
            {
                if (_trapWolfNpcid.maxlife > 0)
                {
                    _trapWolfNpcid.life = _trapWolfNpcid.maxlife;
                }
                _tempTrapSpawnScene.StartManually();
                this.resetTimer();
            }
        }
    }


    private void OnCreateMinion(EventNotifier.Event e)
    {
        // The prefab follows the stored _elite flag and is placed at _realMinionSpawnLocation.
        NPCBrain createdMinion = Instantiate(_elite ? _wolfmoleElitePrefab : _wolfmoleMinionPrefab);
        createdMinion.transform.SetPosition2D(_realMinionSpawnLocation.position);

        if (this.AddedMinionCallback != null)
        {
            this.AddedMinionCallback(createdMinion.gameObject, _elite);
        }
    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube((Vector2)transform.position + _playerCloseRegion.Offset, _playerCloseRegion.Size);
    }


    private void resetTimer()
    {
        if (_allowAutoSpawn)
        {
            // When auto spawn is not allowed this does nothing and the timer stays stopped.
            _autoSpawnCooldownTimer.reset(UnityEngine.Random.Range(_autoSpawnIntervalRange.x, _autoSpawnIntervalRange.y));
            _autoSpawnCooldownTimer.start();
        }
    }
}
