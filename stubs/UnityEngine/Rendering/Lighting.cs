// Stand-in for Unity's Light, RenderSettings, Gizmos and particle types (the engine is not here and draws nothing):
// they keep their settings; a ParticleSystem keeps whether it plays and emits.
namespace UnityEngine
{
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
	}

	/// <summary>Draws nothing: there is no scene view.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public MinMaxCurve(float constant) { this.constant = constant; }
		}

		/// <summary>A view on the system, as in Unity: setting a member on a copy sets it on the system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem _system;
			internal MainModule(ParticleSystem system) { _system = system; }
			public bool prewarm { get { return _system._prewarm; } set { _system._prewarm = value; } }
			public float simulationSpeed { get { return _system._simulationSpeed; } set { _system._simulationSpeed = value; } }
		}

		bool _prewarm;
		float _simulationSpeed = 1f;
		[System.NonSerialized] bool _playing;

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return _playing; } }
		public bool isEmitting { get { return _playing; } }
		public void Play() { _playing = true; }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { _playing = false; }

		// Plays on awake, as Unity's default has it.
		internal override void EngineAwake() { _playing = true; }
	}

	public sealed class ParticleSystemForceField : Behaviour
	{
		public ParticleSystem.MinMaxCurve directionX { get; set; }
		public ParticleSystem.MinMaxCurve directionY { get; set; }
	}
}
