/// <summary>
/// Layer numbers by role, as listed in ProjectSettings/Layers.txt; cast to int to compare with
/// GameObject.layer.
/// </summary>
public enum Layers {
	World = GameLayers.GROUND,
	NPC = 9
}
