/*
 * Ties an object to its room across room switches. OnFirstLoad records the object's position
 * relative to its scene's room offset and registers for POST_ROOM_SWITCH. After each switch,
 * onPostTransition moves the object back to that relative position and may send a RESET_ENEMY
 * event to its child notifier. It also pauses the object while its scene is not the centered room
 * and resumes it when that scene is centered again.
 */
using UnityEngine;

public class ResetOnRoomSwitch : MonoBehaviour
{
	public bool ResetPosition = true;
	
	private Vector2 _initialPos;
	private bool _paused;
	
	private PauseHandler _pauseHandler;
	private string _sceneName;
	private EventNotifier _localEventNotifier;
	private NPCID _npcid;
	private ResetEnemyEvent _resetEvent;
	
	private IntegerVector? _prevRoomOffset;
		
	private void OnFirstLoad()
	{
		_sceneName = gameObject.scene.name;
		_pauseHandler = GetComponent<PauseHandler>();
		_localEventNotifier = GetComponentInChildren<EventNotifier>();
		_npcid = GetComponent<NPCID>();
		
		GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);
		
		IntegerVector? sceneRoomOffset = RoomLoadingManager.GetRoomOffsetForSceneName(gameObject.scene.name);
		
		if (ResetPosition)
		{
			_initialPos = transform.position;
			
			if (sceneRoomOffset.HasValue)
			{
				// Offsets are in room units of 32 by 17 world units. For example, position (40, 5)
				// with offset (1, -1) stores (8, 22).
				_initialPos.x -= sceneRoomOffset.Value.X * 32;
				_initialPos.y -= sceneRoomOffset.Value.Y * 17;
			}
			
			_prevRoomOffset = sceneRoomOffset;
		}
		
		// A scene with a known offset starts paused; a later post-switch event resumes it once its
		// scene is the centered room.
		if (!_paused && sceneRoomOffset.HasValue)
		{
			_pauseHandler.ManualPause(PauseController.PauseGroup.UniquePause);
			_paused = true;
		}
	}
	
	private void onPostTransition(EventNotifier.Event e)
	{
		PostRoomTransitionEvent postTransitionEvent = e as PostRoomTransitionEvent;
		IntegerVector? roomOffset = null;

		if (ResetPosition)
		{
			roomOffset = RoomLoadingManager.GetRoomOffsetForSceneName(gameObject.scene.name);
			
			if (roomOffset.HasValue)
			{
				transform.SetPosition2D(_initialPos.x + roomOffset.Value.X * 32, _initialPos.y + roomOffset.Value.Y * 17);
			}
		}
				
		if (_localEventNotifier != null)
		{
			if (_npcid == null || _npcid.life > 0)
			{
				// The reset goes out only when the offset recorded at the previous switch was (0,
				// 0), and only if there is no NPCID or the NPC still has life.
				if (_prevRoomOffset.HasValue && _prevRoomOffset.Value.X == 0 && _prevRoomOffset.Value.Y == 0)
				{
					if (_resetEvent == null)
						_resetEvent = new ResetEnemyEvent();
					
					_localEventNotifier.SendEvent(_resetEvent, true);
				}
			}
				
			// Without ResetPosition, roomOffset was not looked up above, so it is fetched here to
			// keep _prevRoomOffset current.
			if (!ResetPosition)
				roomOffset = RoomLoadingManager.GetRoomOffsetForSceneName(gameObject.scene.name);
			
			_prevRoomOffset = roomOffset;
		}
		else if (ResetPosition)
			_prevRoomOffset = roomOffset;
			
		if (!_paused)
		{
			// Compares against the scene name captured in OnFirstLoad.
			if (postTransitionEvent.CenteredRoom.name != _sceneName)
			{
				_pauseHandler.ManualPause(PauseController.PauseGroup.UniquePause);
				_paused = true;
			}
		}
		else
		{
			if (postTransitionEvent.CenteredRoom.name == _sceneName)
			{
				_pauseHandler.ManualResume(PauseController.PauseGroup.UniquePause);
				_paused = false;
			}
		}
	}
}

public class ResetEnemyEvent : EventNotifier.Event
{
	public const string NAME = "RESET_ENEMY";

	public ResetEnemyEvent()
	{
		Name = NAME;
	}
}
