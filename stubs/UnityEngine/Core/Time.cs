// Stand-in for Unity's UnityEngine.Time (the engine is not here): the clocks, advanced by Engine.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float _time, _fixedTime, _deltaTime, _unscaledTime, _unscaledDeltaTime;
		internal static bool _inFixed;

		public static float time { get { return _inFixed ? _fixedTime : _time; } }
		public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
		public static float unscaledTime { get { return _unscaledTime; } }
		public static float unscaledDeltaTime { get { return _inFixed ? fixedUnscaledDeltaTime : _unscaledDeltaTime; } }
		public static float fixedTime { get { return _fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedUnscaledDeltaTime { get { return timeScale > 0f ? fixedDeltaTime / timeScale : fixedDeltaTime; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		/// <summary>
		/// Here this is the sum of the deltas passed to BeginFrame, so it does not change between
		/// frames, while in Unity it is real time since startup and keeps running.
		/// </summary>
		public static float realtimeSinceStartup { get { return _unscaledTime; } }
		public static bool inFixedTimeStep { get { return _inFixed; } }

		internal static void BeginFrame(float delta)
		{
			frameCount++;
			_unscaledDeltaTime = delta;
			_unscaledTime += delta;
			_deltaTime = Mathf.Min(delta, maximumDeltaTime) * timeScale;
			_time += _deltaTime;
		}

		internal static void BeginFixedStep()
		{
			_fixedTime += fixedDeltaTime;
			_inFixed = true;
		}

		internal static void EndFixedStep() { _inFixed = false; }

		internal static void ResetClock()
		{
			_time = _fixedTime = _deltaTime = _unscaledTime = _unscaledDeltaTime = 0f;
			_inFixed = false;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 0.3333333f;
		}
	}
}
