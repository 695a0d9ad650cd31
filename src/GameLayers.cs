/// <summary>
/// Physics layer numbers of the game, as listed in ProjectSettings/Layers.txt.
/// </summary>
public static class GameLayers {
	public const int GROUND = 8;

	/// <summary>
	/// The solid ground and walls on layer 8, the same layer as GROUND.
	/// </summary>
	public const int _8_PLATFORMS = GROUND;

	public enum Layer {
		HERO = 10
	}

	public static int GetLayerMask(params int[] layers) {
		int mask = 0;
		for (int i = 0; i < layers.Length; i++) {
			mask |= 1 << layers[i];
		}
		return mask;
	}

	public static int GetLayerMask(Layer layer) {
		return 1 << (int)layer;
	}
}
