using UnityEngine;

//Scriptable Object that holds a selection of prefabs.
//Example Use: give Samurai Sludge a Prefab List of snakes to spawn.
[CreateAssetMenu(fileName = "Game Object Collection", menuName = "Prefab List")]
public class GameObjectCollection : ScriptableObject
{
    //Stores a list of prefabs.
    public GameObject[] GameObjectPrefabs;
}
