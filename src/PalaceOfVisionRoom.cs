using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PalaceOfVisionRoom : MonoBehaviour
{
    /// <summary>
    /// Filled from the direct children only; deeper descendants move with their parents.
    /// </summary>
    List<Transform> RoomObjects;

    private void Awake()
    {
        TrackChildren();
    }

    /// <summary>
    /// Reads children in index order at the time of the call.
    /// </summary>
    void TrackChildren()
    {
        RoomObjects = new List<Transform>();
        int childCount = transform.childCount;
        for (int i = 0; i < transform.childCount; i++)
        {
            RoomObjects.Add(transform.GetChild(i));
        }
    }

    /// <summary>
    /// Breaks apart children objects so that they are only a part of the room scene and not of the
    /// root parent object
    /// </summary>
    public void DisplayRoom()
    {
        if (RoomObjects == null) TrackChildren();
        for (int i = 0; i < RoomObjects.Count; i++)
        {
            if (RoomObjects[i] != null)
            {
                // Unparenting keeps world position; the objects then go to the scene of this root
                // object.
                RoomObjects[i].SetParent(null, true);
                SceneManager.MoveGameObjectToScene(RoomObjects[i].gameObject, gameObject.scene);
            }
        }
    }

    /// <summary>
    /// Parents children back into root object
    /// </summary>
    public void HideRoom()
    {
        if (RoomObjects != null)
        {
            for (int i = 0; i < RoomObjects.Count; i++)
            {
                if (RoomObjects[i] != null)
                {
                    // Objects that were destroyed are skipped; null clears the list so the next
                    // display gathers the children again.
                    RoomObjects[i].SetParent(transform, true);
                }
            }
            RoomObjects = null;
        }
    }
}
