/*
 * Autosaves once when the player touches this trigger, keyed by scene and object name. It can also
 * place the player, Pip and Pip's anchor at its stored positions. The once-only flag resets after
 * each room switch, and no save happens during the initial room load.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
    public Transform BarbarPos;
    public Transform PipPos;
    public Transform PipAnchorPos;

    bool _hasRun;

    public string CheckpointKey {
        get {
            return gameObject.scene.name + "_" + gameObject.name;
        }
    }

    void Awake() {
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);
    }

    public void PlaceHeroObjects() {
        if (PlayerReference.IsAlive) {
            PlayerReference.Transform.SetPosition2D(BarbarPos.position);
            PlayerReference.PipTransform.SetPosition2D(PipPos.position);
            PlayerReference.PipAnchorTransform.SetPosition2D(PipAnchorPos.position);
        } else {
            Debug.LogError("No player reference when trying to load from checkpoint");
        }
    }

    void OnTriggerEnter2D(Collider2D target) {
        handleCollision(target);
    }

    /// <summary>
    /// Stay is handled too, so a player already inside when the flag resets or the initial load
    /// ends still triggers the save.
    /// </summary>
    void OnTriggerStay2D(Collider2D target) {
        handleCollision(target);
    }

    void handleCollision(Collider2D target) {
        if (!_hasRun && target.tag == "Player" && !RoomLoadingManager.InitialLoad) {
            _hasRun = true;

            // Need to dupe this code here since it's mainly geared towards saving at bonfires
            GlobalEvents.SendEvent(new SaveGameEvent(false, true), false);
            SaveData.GatherMiscSaveData();
            SaveData.ExclusiveAutosaveToDisk(true, CheckpointKey, null);
        }
    }

    void onPostTransition(EventNotifier.Event e) {
        _hasRun = false;
    }
}
