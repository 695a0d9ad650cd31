/*
 * Plays a sequence of stills through a rotating set of panels, advancing on confirm input after
 * each slide finishes and loading a scene after the last. A timer lasting the lerp duration blocks
 * input while panels move, and its callback checks whether the sequence is exhausted.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class StillsMenu : MonoBehaviour
{
	public float LerpDuration = 0.5f;
	public bool LerpInFirstStill = true;
	public string SceneToLoadWhenDone = "MainMenu";
	public StillEntry[] StillsToDisplay;
	public StillPanel[] StillPanels;
	private Timer _lerpTimer;
	private int _currentStill;
	private int _currentPanel;
	private void Awake()
	{
		_lerpTimer = new Timer(LerpDuration, false, false, onLerpComplete);
	}
	
	private void Start()
	{
		if (LerpInFirstStill)
		{
			// Starting at -1 makes the first advance show still 0 on panel 0 with nothing to slide
			// out.
			_currentStill = -1;
			_currentPanel = -1;
			lerpInNextStill();
		}
	}
	
	private void FixedUpdate()
	{
		if (!_lerpTimer.IsRunning)
		{
			if (InputHelper.Confirm)
			{
				lerpInNextStill();
			}
		}
		else
		{
			_lerpTimer.update();
		}
	}
	
	private void lerpInNextStill()
	{
		if (_currentStill >= StillsToDisplay.Length)
		{
			return;
		}
		if (_currentPanel >= 0)
		{
			StillPanels[_currentPanel].LerpOut(LerpDuration);
		}
		// Panels are reused in a cycle; with two panels, still 2 returns to panel 0.
		_currentPanel++;
		if (_currentPanel >= StillPanels.Length)
		{
			_currentPanel = 0;
		}
		_currentStill++;
		// Past the last still only the outgoing panel moves, but the timer still runs so its
		// callback loads the scene.
		if (_currentStill < StillsToDisplay.Length)
		{
			StillEntry stillEntry = StillsToDisplay[_currentStill];
			bool hasImage = stillEntry.StillImage != null;
			bool hasVideo = stillEntry.Video != null;
			if (hasImage && hasVideo)
			{
				StillPanels[_currentPanel].LerpIn(stillEntry.StillImage, stillEntry.Video, stillEntry.VideoOffset, LerpDuration);
			}
			else if (hasImage)
			{
				StillPanels[_currentPanel].LerpIn(stillEntry.StillImage, LerpDuration);
			}
			else
			{
				StillPanels[_currentPanel].LerpIn(stillEntry.Video, stillEntry.VideoOffset, LerpDuration);
			}
		}
		_lerpTimer.resetAndStart();
	}
	
	private void onLerpComplete()
	{
		if (_currentStill < StillsToDisplay.Length)
		{
			return;
		}
		SceneManager.LoadScene(SceneToLoadWhenDone);
	}
	
	[Serializable]
	public class StillEntry
	{
		public Sprite StillImage;
		public VideoClip Video;
		public Vector2 VideoOffset;
	}
}
