/*
 * Asset listing hero skins as a single array.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Hero Skin Collection", menuName = "Hero Skin Collection")]
public class HeroSkinCollection : ScriptableObject
{
    public HeroSkinData[] AllSkins;
}
