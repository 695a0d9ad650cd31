// Stand-in for the LeanTween tweening package (global namespace); only what the game calls: LeanTween.move with its
// completion callback, frame timing and easing, run each frame by a hidden "~LeanTween" object, and the LeanTest members
// that src/LeanTester.cs reads. Tweens run on scaled time (or frames), linear unless an ease is set.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public enum LeanTweenType { linear, easeInOutSine }

public class LeanTween
{
	static readonly List<LTDescr> _tweens = new List<LTDescr>();
	static Driver _driver;

	/// <summary>Moves the object's position to <paramref name="to"/> over <paramref name="time"/> seconds (or frames).</summary>
	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		if (_driver == null)
		{
			_tweens.Clear();
			var go = new GameObject("~LeanTween");
			Object.DontDestroyOnLoad(go);
			_driver = go.AddComponent<Driver>();
		}
		var d = new LTDescr { target = gameObject, to = to, time = time };
		_tweens.Add(d);
		return d;
	}

	/// <summary>A 2D move keeps the object's z.</summary>
	public static LTDescr move(GameObject gameObject, Vector2 to, float time)
	{
		return move(gameObject, new Vector3(to.x, to.y, gameObject.transform.position.z), time);
	}

	sealed class Driver : Component
	{
		internal override void EngineUpdate()
		{
			foreach (LTDescr d in _tweens.ToArray())
				if (d.Step()) _tweens.Remove(d);
		}
	}
}

/// <summary>One running tween; the set* calls configure it and return it.</summary>
public class LTDescr
{
	internal GameObject target;
	internal Vector3 from, to;
	internal float time, passed;
	bool _started, _useFrames;
	LeanTweenType _ease;
	Action _onComplete;

	public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }
	public LTDescr setUseFrames(bool useFrames) { _useFrames = useFrames; return this; }
	public LTDescr setEase(LeanTweenType easeType) { _ease = easeType; return this; }

	/// <summary>Advances one frame; true when done (or when the object is gone).</summary>
	internal bool Step()
	{
		if (target == null) return true;
		if (!_started) { _started = true; from = target.transform.position; }
		passed += _useFrames ? 1f : Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
		if (_ease == LeanTweenType.easeInOutSine) t = -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
		target.transform.position = Vector3.LerpUnclamped(from, to, t);
		if (passed < time) return false;
		_onComplete?.Invoke();
		return true;
	}
}

/// <summary>LeanTween's test reporter, as src/LeanTester.cs uses it.</summary>
public class LeanTest
{
	public static bool testsFinished;

	public static string formatB(string str) { return "<b>" + str + "</b>"; }

	/// <summary>Logs the results; the stand-in runs no tests of its own.</summary>
	public static void overview() { Debug.Log("Out of 0 tests 0 passed, 0 failed."); }
}
