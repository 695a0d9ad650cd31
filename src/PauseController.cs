using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the stack of pause layers, each a group and a tag. Every layer added sends a PauseEvent
/// and every layer released sends a ResumeEvent with the same group and tag; a release with no
/// matching layer does nothing. The same tag may be paused twice, and then needs two releases.
/// </summary>
public static class PauseController
{
	[System.Flags]
	public enum PauseGroup : uint
	{
		UserPause = 1,
		TutorialOverlay = 2,
		UniquePause = 4,
		Sequence = 8,
	}

	private static List<KeyValuePair<PauseGroup, string>> _layers = new List<KeyValuePair<PauseGroup, string>>();

	public static bool UserPaused
	{
		get { return _layers.Exists(l => l.Key == PauseGroup.UserPause); }
	}

	public static void UserPause(string tag)
	{
		pause(PauseGroup.UserPause, tag);
	}

	public static void UserResume(string tag)
	{
		resume(PauseGroup.UserPause, tag);
	}

	public static void BeginSequence(string tag)
	{
		pause(PauseGroup.Sequence, tag);
	}

	public static void EndSequence(string tag)
	{
		resume(PauseGroup.Sequence, tag);
	}

	public static void BeginTutorial(string tag)
	{
		pause(PauseGroup.TutorialOverlay, tag);
	}

	public static void EndTutorial(string tag)
	{
		resume(PauseGroup.TutorialOverlay, tag);
	}

	/// <summary>
	/// Releases every layer, newest first, so listeners that count layers return to zero.
	/// </summary>
	public static void WipeAllPauseStatus()
	{
		while (_layers.Count > 0)
		{
			var layer = _layers[_layers.Count - 1];
			resume(layer.Key, layer.Value);
		}
	}

	private static void pause(PauseGroup group, string tag)
	{
		_layers.Add(new KeyValuePair<PauseGroup, string>(group, tag));
		// Sent to inactive objects too, so that every layer counter sees each pause and resume.
		GlobalEvents.SendEvent(new PauseEvent(group, tag), true);
	}

	private static void resume(PauseGroup group, string tag)
	{
		if (_layers.Remove(new KeyValuePair<PauseGroup, string>(group, tag)))
			GlobalEvents.SendEvent(new ResumeEvent(group, tag), true);
	}
}
