/*
 * Drives background music from global events. On room entry it preloads the audio of nearby
 * brushes, then picks the first eligible track of the room's brush and sends it through
 * onPlayMusic. onPlayMusic applies the priority rules, layers or crossfades through
 * MusicAudioSourceController, and records the current track, its fade times and its priority.
 * Later stop events and plays use that recorded state, and the music volume comes from
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameplayMusicManager : MonoBehaviour
{
	public MusicBrushCollection AllBrushes = null;

	private const float DEFAULT_FADE_OUT_TIME = 0.25f;
	private const float DEFAULT_FADE_TO_NOTHING_TIME = 0.5f;

	private MusicData _currentMusic = null;
	private float _fadeOutToUse = DEFAULT_FADE_OUT_TIME;
	private float _fadeToNothingToUse = DEFAULT_FADE_TO_NOTHING_TIME;
	/// <summary>
	/// These four fields describe the track that is playing now; markCurrentAsStopped resets them
	/// together.
	/// </summary>
	private MusicData.Priority _currentPriority = MusicData.Priority.OnlyOnLoad;

	private Dictionary<string, MusicBrushData> _brushes = null;
	
	/// <summary>
	/// Reused for room-driven plays. Its Overrides stays null, so every property falls back to the
	/// MusicData defaults.
	/// </summary>
	private PlayMusicEvent _internalPlayEvent = null;

	private List<string> _nearbyBrushes = null;

	private bool _usingLayering = false;

	private void Awake()
	{
		GlobalEvents.Listen("POST_ROOM_SWITCH", this, onEnteredRoom);
		GlobalEvents.Listen("play_music", this, onPlayMusic);
		GlobalEvents.Listen("fade_music", this, onFadeMusic);
		GlobalEvents.Listen("stop_music", this, onStopMusic);
		GlobalEvents.Listen("OPTION", this, onOptionsChanged);

		// Applied before any track plays, so the first track already uses the stored volume.
		updateMusicVolume();

		_internalPlayEvent = new PlayMusicEvent(null, null);

		_brushes = new Dictionary<string, MusicBrushData>(AllBrushes.Brushes.Length);
		_nearbyBrushes = new List<string>();

		for(int i = 0; i < AllBrushes.Brushes.Length; i++)
		{
			MusicBrushData brush = AllBrushes.Brushes[i];
			// Brushes are keyed by asset name, so a room's music_brush must equal a brush name; a
			// repeated name keeps the last one.
			_brushes[brush.name] = brush;
		}
	}

	private void onEnteredRoom(EventNotifier.Event e)
	{
		WorldInfo.LevelQuad level = (e as PostRoomTransitionEvent).CenteredRoom;

		//Load nearby music brush data so things can be played quickly
		WorldInfoWrapper.GetNearbyMusicBrushes(level, _nearbyBrushes);

		MusicBrushData brush = null;
		MusicData musicData = null;

		for (int b = 0; b < _nearbyBrushes.Count; b++)
		{
			if (!_nearbyBrushes[b].IsEmpty())
			{
				// The indexer throws KeyNotFoundException if a nearby brush name is not in
				// AllBrushes.
				brush = _brushes[_nearbyBrushes[b]];
				for (int m = 0; m < brush.PrioritizedMusicTracks.Length; m++)
				{
					musicData = brush.PrioritizedMusicTracks[m];
					if (musicData.Clip != null && musicData.Clip.loadState == AudioDataLoadState.Unloaded)
					{
						musicData.Clip.LoadAudioData();
					}
				}
			}
		}
		// Cleared after use so the list can be refilled on the next room entry.
		_nearbyBrushes.Clear();
		
		string brushConfigString = level.music_brush;
		if (!brushConfigString.IsEmpty())
		{
			brush = _brushes[brushConfigString];
			musicData = null;

			for (int i = 0; i < brush.PrioritizedMusicTracks.Length; i++)
			{
				musicData = brush.PrioritizedMusicTracks[i];
				// Tracks are tried in array order and the first whose switch requirements pass
				// wins.
				if(canPlayMusic(musicData))
				{
					break;
				}
				// Reset so that when no track qualifies nothing is played and the current music
				// continues.
				musicData = null;
			}
			
			if(musicData != null)
			{
				_internalPlayEvent.MusicDataToPlay = musicData;
				onPlayMusic(_internalPlayEvent);
			}
		}
	}

	private void onPlayMusic(EventNotifier.Event e)
	{
		PlayMusicEvent eventData = e as PlayMusicEvent;
		// Replaying the same MusicData is ignored, so re-entering a room with the same brush does
		// not restart the track.
		if(eventData.MusicDataToPlay == _currentMusic)
		{
			//This can happen when a room doesn't override the global brush config
			return;
		}
		AudioClip clipToPlay = eventData.MusicDataToPlay.Clip;
		if(clipToPlay != null && clipToPlay.loadState == AudioDataLoadState.Unloaded)
		{
			//Hopefully if this happens something didn't go terribly wrong, we want stuff pre-loaded whenever we can
			Debug.LogWarning($"Had to load clip '{clipToPlay.name}' when played, wasn't pre-loaded!");
			clipToPlay.LoadAudioData();
		}
		if(checkPriority(eventData.Priority))
		{
			if(eventData.Priority == MusicData.Priority.Layered)
			{
				_usingLayering = true;
				if(clipToPlay != null)
				{
					MusicAudioSourceController.PlayMusic(clipToPlay, eventData.MultipliedVolumeScale, eventData.Delay, eventData.FadeInTime);
				}
			}
			else
			{
				if (clipToPlay != null)
				{
					// _fadeOutToUse still holds the outgoing track's fade-out here, because the
					// fields are only updated below.
					MusicAudioSourceController.FadeIntoNewTrack(clipToPlay, eventData.MultipliedVolumeScale, eventData.Delay, eventData.FadeInTime, _fadeOutToUse, _usingLayering);
					_usingLayering = false;
				}
				else
				{
					// A null clip means silence: layered music is stopped entirely, otherwise only
					// the current track is stopped.
					if (_usingLayering)
					{
						MusicAudioSourceController.StopAllMusic(_fadeToNothingToUse);
						_usingLayering = false;
					}
					else
					{
						MusicAudioSourceController.StopMusic(_fadeToNothingToUse);
					}
				}
			}

			_currentMusic = eventData.MusicDataToPlay;
			_fadeOutToUse = eventData.FadeOutTime;
			_fadeToNothingToUse = eventData.FadeToNothingTime;
			_currentPriority = eventData.Priority;
		}
	}

	private void onFadeMusic(EventNotifier.Event e)
	{
		FadeMusicEvent eventData = e as FadeMusicEvent;
		MusicAudioSourceController.FadeSpecificMusicToVolume(eventData.ClipToFade, eventData.TargetVolumeScale, eventData.FadeInTime);
	}

	private void onStopMusic(EventNotifier.Event e)
	{
		StopMusicEvent eventData = e as StopMusicEvent;
		switch(eventData.TypeToStop)
		{
			case StopMusicEvent.StopType.CurrentTrack:
			{
				MusicAudioSourceController.StopMusic(_fadeToNothingToUse);
				markCurrentAsStopped();
				break;
			}
			case StopMusicEvent.StopType.SpecificClip:
			{
				// State is cleared only when the controller reports that something was stopped.
				if (MusicAudioSourceController.StopSpecificMusic(eventData.SpecificTrackToStop, eventData.SpecificTrackFadeOutTime))
				{
					markCurrentAsStopped();
				}

				break;
			}
			case StopMusicEvent.StopType.AllMusic:
			{
				if (MusicAudioSourceController.StopAllMusic(eventData.SpecificTrackFadeOutTime))
				{
					markCurrentAsStopped();
				}
				break;
			}
		}
	}

	private void markCurrentAsStopped()
	{
		// Clearing _currentMusic lets the next play pass checkPriority, and a repeat of the same
		// MusicData is no longer skipped.
		_currentMusic = null;
		_fadeOutToUse = 0;
		_fadeToNothingToUse = 0;
		_currentPriority = MusicData.Priority.OnlyOnLoad;
	}

	private void onOptionsChanged(EventNotifier.Event e)
	{
		if((e as OptionsValueChangedEvent).OptionName == "VOLUME_MUSIC")
		{
			updateMusicVolume();
		}
	}

	private void updateMusicVolume()
	{
		// The stored 0–100 setting defaults to 100; for example, 75 gives a scale of 0.75.
		float newMusicVolumeScale = PlayerPrefs.GetInt("VOLUME_MUSIC", 100) / 100f;
		MusicAudioSourceController.SetGlobalMusicVolumeScale(newMusicVolumeScale);
	}

	private bool canPlayMusic(MusicData music)
	{
		for (int i = 0; i < music.GlobalSwitchOnReqs.Length; i++)
		{
			// Missing switches read as false, so an on-requirement fails and an off-requirement
			// passes; empty arrays allow the track.
			if (!GlobalStats.GetSwitchState(music.GlobalSwitchOnReqs[i], false))
			{
				return false;
			}
		}
		for (int i = 0; i < music.GlobalSwitchOffReqs.Length; i++)
		{
			if (GlobalStats.GetSwitchState(music.GlobalSwitchOffReqs[i], false))
			{
				return false;
			}
		}
		return true;
	}

	private bool checkPriority(MusicData.Priority priority)
	{
		if(_currentMusic == null)
		{
			return true;
		}
		
		// OnlyOnLoad tracks never interrupt music that is already playing.
		if (priority == MusicData.Priority.OnlyOnLoad)
		{
			return false;
		}

		// Compares by enum order, so a track of equal priority replaces the current one.
		return priority >= _currentPriority;
	}
}
