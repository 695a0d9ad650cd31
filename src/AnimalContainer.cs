/*
 * Asset that holds a list of Animal entries as a ScriptableObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalContainer : ScriptableObject
{
	public List<Animal> allAnimals;
}
