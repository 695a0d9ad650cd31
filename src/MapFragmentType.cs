/*
 * Asset holding a list of room names for a map fragment.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Map Fragment Type", menuName = "Maps/New Map Fragment Type")]
public class MapFragmentType : ScriptableObject
{
    public string[] RoomsToReveal;
}
