// Stand-in for Unity's AnimationClip, AnimationEvent and the legacy Animation component (the engine is not here): a
// clip is data (name, length, events); nothing is sampled, but events reach the GameObject as Unity sends them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;

		/// <summary>Calls the function on the GameObject's scripts with the parameter its signature takes.</summary>
		internal void SendTo(GameObject go)
		{
			foreach (object v in new object[] { stringParameter, floatParameter, intParameter, this, objectReferenceParameter })
				if (go.GetComponents<MonoBehaviour>().Any(mb => Messages.Find(mb.GetType(), functionName, v)?.GetParameters().Length == 1))
				{
					go.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
					return;
				}
			go.SendMessage(functionName, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class AnimationClip : Object
	{
		List<AnimationEvent> _events = new List<AnimationEvent>();

		/// <summary>Seconds (settable here: Unity reads it from the clip's keys).</summary>
		public float length { get; set; } = 1f;
		public AnimationEvent[] events { get { return _events.ToArray(); } set { _events = value.OrderBy(e => e.time).ToList(); } }
		public void AddEvent(AnimationEvent evt) { _events.Add(evt); _events = _events.OrderBy(e => e.time).ToList(); }

		/// <summary>The events a playback from time <paramref name="from"/> (excluded) to <paramref name="to"/> passes.</summary>
		internal IEnumerable<AnimationEvent> EventsBetween(float from, float to) { return _events.Where(e => e.time > from && e.time <= to); }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		[NonSerialized] bool _playing;

		public bool isPlaying { get { return _playing; } }
		public bool Play() { _playing = clip != null; return _playing; }
		public void Stop() { _playing = false; }
	}
}
