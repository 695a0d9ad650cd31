/*
 * Chooses which room layout in this scene is shown. The default layout is used until a global
 * switch enables randomness, and after that a random layout is picked from the array. A choice is
 * made on the first Update and again on each ROOM_SWITCH event that fires while the current room
 * is this object's scene. The previous choice is hidden first, which returns its children to it
 * and deactivates every layout object.
 */
using UnityEngine;

public class PalaceOfVisionsRoomSelector : MonoBehaviour
{
    public const string PALACEOFVISIONSRANDOMKEY = "PalaceOfVisions_EnableRandom";

    public PalaceOfVisionRoom layoutBeforeRandomness;

    public PalaceOfVisionRoom[] layouts;
    PalaceOfVisionRoom _selectedRoom;

    bool _chooseRoom = true;
    void Start()
    {
        GlobalEvents.Listen("ROOM_SWITCH", this, OnRoomSwitched);
        // Deactivates every layout before the first Update selects one.
        HideSelectedRoom();
    }
    private void Update()
    {
        if (_chooseRoom)
        {
            _chooseRoom = false;
            if (_selectedRoom != null)
            {
                HideSelectedRoom();
            }
            SelectRoom();
        }
    }

    void OnRoomSwitched(EventNotifier.Event e)
    {
        if (RoomLoadingManager.GetCurrentRoomName() == gameObject.scene.name)
        {
            if (_selectedRoom != null)
            {
                HideSelectedRoom();
            }
            SelectRoom();
        }
    }

    public void SelectRoom()
    {
        if (!GlobalStats.GetSwitchState(PALACEOFVISIONSRANDOMKEY, false))
        {
            if (layoutBeforeRandomness != null)
            {
                _selectedRoom = layoutBeforeRandomness;
                _selectedRoom.DisplayRoom();
            }
            else
            {
                Debug.LogError("Palace of Visions Randomness not yet triggered, but no default layout exists. Be sure to drag a default layout on the gameobject!");
            }
        }
        else
        {

            // With int arguments the upper bound is excluded, so with 3 layouts roomNum is 0, 1 or
            // 2.
            int roomNum = UnityEngine.Random.Range(0, layouts.Length);
            _selectedRoom = layouts[roomNum];
            _selectedRoom.DisplayRoom();
        }
    }

    public void HideSelectedRoom()
    {
        if (_selectedRoom != null)
        {
            _selectedRoom.HideRoom();
        }
        if (layoutBeforeRandomness.gameObject.activeInHierarchy)
            layoutBeforeRandomness.gameObject.SetActive(false);

        foreach (PalaceOfVisionRoom room in layouts)
        {
            if (room.gameObject.activeInHierarchy) 
                room.gameObject.SetActive(false);
        }
    }
}
