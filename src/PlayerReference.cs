/*
 * Keeps static references to the player, pip, pip anchor and the companions currently following,
 * filled in from spawn and companion events registered in Awake. Static properties read the most
 * recently awakened instance without a null check, so they need a PlayerReference to have awakened
 * first. FogEnabled shows or hides every object in the fog array at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerReference : MonoBehaviour
{
    private static PlayerReference _instance;

    private bool _playerAlive;
    private GameObject _playerObject;
    private Transform _playerTransform;
    private player _playerScript;

    private bool _pipAlive;
    private GameObject _pipObject;
    private Transform _pipTransform;
    private pip _pipScript;

    private Transform _pipAnchorTransform;
    private pipanchorposition _pipAnchorScript;

    /// <summary>
    /// Companions in the order they started following; GetNPC treats index 0 as the companion.
    /// </summary>
    private List<GameObject> _companions;
    
    // player
    public static bool IsAlive { get { return _instance._playerAlive; } }
    public static GameObject GameObject { get { return _instance._playerObject; } }
    public static Transform Transform { get { return _instance._playerTransform; } }
    public static player PlayerScript { get { return _instance._playerScript; } }
    //pip
    public static bool PipAlive { get { return _instance._pipAlive; } }
    public static GameObject PipObject { get { return _instance._pipObject; } }
    public static Transform PipTransform { get { return _instance._pipTransform; } }
    public static pip PipScript { get { return _instance._pipScript; } }
    // pip anchor
    public static Transform PipAnchorTransform { get { return _instance._pipAnchorTransform; } }
    public static pipanchorposition PipAnchorScript { get { return _instance._pipAnchorScript; } }
    // companions
    public static int CurrentCompanionCount { get { return _instance._companions == null ? 0 : _instance._companions.Count; } }
    public static GameObject GetCompanion(int index)
    {
        // Returns null instead of throwing for an index at or past the end of the list.
        return (_instance._companions != null && index < _instance._companions.Count) ? _instance._companions[index] : null;
    }

    public GameObject[] fog;
    /// <summary>
    /// The getter reads only the first fog object's state and assumes the array is not empty. The
    /// setter applies the value to every entry.
    /// </summary>
    public static bool FogEnabled
    {
        get
        {
            return _instance.fog[0].activeInHierarchy;
        }
        set
        {
            for (int i = 0; i < _instance.fog.Length; i++)
            {
                _instance.fog[i].SetActive(value);
            }
        }
    }

    private void Awake()
    {
        _instance = this;
        // The list is created before the listeners are registered, so a companion event handled
        // later has a list to update.
        _companions = new List<GameObject>();

        GlobalEvents.Listen("PLAYER_SPAWN", this, playerSpawned);
        GlobalEvents.Listen("PIP_SPAWN", this, pipSpawned);
        GlobalEvents.Listen("PIPANCH_SPAWN", this, pipAnchorSpawned);
        GlobalEvents.Listen("COMPANION", this, onCompanionFollowing);
    }

    private void playerSpawned(EventNotifier.Event e)
    {
        _playerAlive = true;
        // Takes the object from the event and caches its transform and player component, so the
        // static getters avoid repeated lookups.
        _playerObject = (e as PlayerSpawnedEvent).PlayerObject;
        _playerTransform = _playerObject.transform;
        _playerScript = _playerObject.GetComponent<player>();
    }

    private void playerDied(EventNotifier.Event e)
    {
        _playerAlive = false;
        _playerObject = null;
        _playerTransform = null;
        _playerScript = null;
    }

    private void pipSpawned(EventNotifier.Event e)
    {
        _pipAlive = true;
        _pipObject = (e as PipSpawnedEvent).PipObject;
        _pipTransform = _pipObject.transform;
        _pipScript = _pipObject.GetComponent<pip>();
    }

    private void pipAnchorSpawned(EventNotifier.Event e)
    {
        _pipAnchorScript = (e as PipAnchorSpawnedEvent).PipAnchorScript;
        _pipAnchorTransform = _pipAnchorScript.transform;
    }

    private void onCompanionFollowing(EventNotifier.Event e)
    {
        CompanionFollowingEvent evt = e as CompanionFollowingEvent;
        if (evt.Following)
        {
            // Following adds the companion without creating a duplicate entry; stopping removes
            // it, and removing a companion that is not in the list has no effect.
            _companions.AddUnique(evt.Companion);
        }
        else
        {
            _companions.Remove(evt.Companion);
        }
    }
    
    /// <summary>
    /// The companion case returns the first following companion, or null when there are none. The
    /// Camera case returns whatever Camera.main currently resolves to.
    /// </summary>
    public static GameObject GetNPC(NPC_type type)
    {
        switch (type)
        {
            case NPC_type.barbar:
                return GameObject;
            case NPC_type.pip_anchor:
                return PipAnchorTransform.gameObject;
            case NPC_type.pip:
                return PipTransform.gameObject;
            case NPC_type.companion:
                return GetCompanion(0);
            case NPC_type.Camera:
                return Camera.main.gameObject;
            default:
                return null;
        }
    }
}
