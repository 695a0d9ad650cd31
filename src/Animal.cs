using UnityEngine;

/// <summary>
/// An entry of AnimalContainer.allAnimals.
/// </summary>
public class Animal : ScriptableObject
{
}
