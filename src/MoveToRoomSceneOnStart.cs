/*
 * Moves its own GameObject into the room scene through RoomLoadingManager once Start runs.
 */
using UnityEngine;

public class MoveToRoomSceneOnStart : MonoBehaviour
{
    private void Start()
    {
        RoomLoadingManager.MoveObjectToRoomScene(gameObject);
    }
}
