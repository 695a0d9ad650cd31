/*
 * Shows a tilemap only while its room is the current one. The pre-room-switch event makes it
 * visible when RoomLoadingManager gives it no offset, and the post-switch event hides it once it
 * has one. OnFirstLoad subscribes to both events and can hide it right away.
 */
using UnityEngine;

public class RoomSpecificTilemap : MonoBehaviour
{
    public CreativeSpore.SuperTilemapEditor.STETilemap TilemapComponent;
    public bool AttemptDisableOnFirstLoad = true;
    
    private string _sceneName;
    private bool _currentRoom;
    
    private void OnFirstLoad()
    {
        _sceneName = gameObject.scene.name;
        
        GlobalEvents.Listen("ROOM_SWITCH", this, onPreTransition);
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);
        
        if (AttemptDisableOnFirstLoad)
            attemptDisable(true);
    }

    public void ForceAttemptEnable()
    {
        attemptEnable();
    }

    private void onPreTransition(EventNotifier.Event e)
    {
        attemptEnable();
    }

    private void onPostTransition(EventNotifier.Event e)
    {
        attemptDisable(true);
    }
    
    private void attemptEnable()
    {
        var offset = RoomLoadingManager.GetRoomOffsetForObject(transform);
        if (!offset.HasValue)
        {
            TilemapComponent.IsVisible = true;
        }
    }

    /// <summary>
    /// Hiding is skipped while the tilemap is already hidden. With checkRoom false it hides
    /// whatever the room.
    /// </summary>
    private void attemptDisable(bool checkRoom)
    {
        if (TilemapComponent.IsVisible) {
            //hide the tilemap when transitioning away from this room
            if (!checkRoom || RoomLoadingManager.GetRoomOffsetForObject(transform) != null)
            {
                TilemapComponent.IsVisible = false;
            }
        }
    }
}
