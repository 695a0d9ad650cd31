/*
 * Runs a firefly that blinks on and off on randomized timers and, while lit, registers itself as
 * food with pip's AI. Start offsets each new fly's first cycle using a counter shared by every
 * instance. FixedUpdate then advances a state timer, swaps states when it completes, and eases
 * alpha and light intensity over VisualFadeDuration. Each on state may move the fly to a random
 * point in one of several zones, taken in turn. TargetFood pulls pip's anchor toward the fly and,
 * once pip is done eating, switches it off, while room transitions redo food registration and
 * pause the fly whenever its scene is not the current room.
 */
using UnityEngine;
using static Easing;
using static pip;

public class Firefly : MonoBehaviour, IPausable, PipFood
{
	public int StaggerCount = 6;
	public bool Flickers = true;
	public bool AttractsPip = true;
	public FoodPriority Priority = FoodPriority.Firefly;
	public float AnchorAttractSpeed = 5f;
	public float VisualFadeDuration = 0.5f;
	
	public Vector2 FlickerOnTimeRange;
	public Vector2 FlickerOffTimeRange;
	public AudioClip EatSfx;
	
	public Transform ZoneMinPos;
	public Transform ZoneMaxPos;
	public Transform[] AdditionalZoneMins;
	public Transform[] AdditionalZoneMaxs;
	/// <summary>
	/// -1 selects ZoneMinPos/ZoneMaxPos; 0 and up index the additional zone arrays.
	/// </summary>
	private int _currentZoneIndex = -1;
	
	[Header("Optional Visualization")]
	public SpriteRenderer Renderer;
	public Light LightSource;
	
	public Flow FadeEasingFlow;
	public Function FadeEasingFunction;
	
	public string MovementAnim;
	public Animator Animator;
	
	private enum FlickerState { On, Off }
	
	private FlickerState _flickerState;
	private Timer _stateTimer;
	
	private float _fadeT;
	private bool _fading;
	
	/// <summary>
	/// Full-on levels, read in Awake from the values set on the renderer and light, so fades have a
	/// target to return to after being zeroed.
	/// </summary>
	private float _targetA;
	private float _targetIntensity;
	
	private EasingDelegate _easingDelegate;

	private PauseHandler _pauseHandler;
	private string _sceneName;
	private bool _paused;

	void Awake() {
		if (Renderer != null) {
			_targetA = Renderer.color.a;
		}
		if (LightSource != null) {
			_targetIntensity = LightSource.intensity;
		}
		
		_pauseHandler = GetComponent<PauseHandler>();
		_easingDelegate = Easing.GetFunction(FadeEasingFunction, FadeEasingFlow);
		GlobalEvents.Listen("POST_ROOM_SWITCH", this, onRoomTransition);
	}
	
	/// <summary>
	/// Shared by all fireflies, so each new flickering fly takes the next slot and wraps back to 0
	/// at its own StaggerCount.
	/// </summary>
	private static int STAGGER = 0;
	private bool _initialized;
	void Start() {
		_initialized = true;
		if (Flickers) {
			STAGGER++;
			if(STAGGER >= StaggerCount)
			{
				STAGGER = 0;
			}
			
			float onTime = flickerOnTime();
			float offTime = flickerOffTime();
			
			// Stagger the created flies around.
			float stagger = ((onTime + offTime) / StaggerCount) * STAGGER;
			// Example: StaggerCount 6, onTime 2, offTime 4, STAGGER 4 gives stagger 4, which
			// exceeds 2, so the fly starts off with 4 - (4 - 2) = 2 seconds left; STAGGER 1 gives
			// 1, so it starts on with 1 second left.
			if (stagger > onTime) {
				enterFlickerOffState(true);
				stagger -= onTime;
				_stateTimer = new Timer(offTime - stagger, false, true);
			}
			else {
				enterFlickerOnState(true);
				_stateTimer = new Timer(onTime - stagger, false, true);
			}
		}
		else {
			enterFlickerOnState(true);
		}
		
		handlePausedState(RoomLoadingManager.GetCurrentRoomName());
	}

	void FixedUpdate() {
		// Non-flickering flies have no state timer, so they only keep pip's chase flag set on
		// every tick.
		if (!Flickers) {
			if (AttractsPip) {
				PlayerReference.PipScript.chasingfood = true;
			}
			return;
		}
		
		_stateTimer.update();
		if (_stateTimer.Completed) {
			switchFlickerStates();
		}
		
		if (_fading) {
			_fadeT += Time.fixedDeltaTime;
			
			// Once the fade time is reached, visuals snap to exact final levels so easing rounding
			// never leaves a residue.
			if (_fadeT >= VisualFadeDuration) {
				_fading = false;
				alignVisualState(_flickerState);
			}
			else {
				easeVisualState();
			}
		}
	}
	
	/// <summary>
	/// Called with false while pip approaches and with true when pip has eaten; calls before Start
	/// are ignored.
	/// </summary>
	public void TargetFood(bool pipDoneEating) {
		if (!_initialized) return;
		
		if (pipDoneEating) {
			PlayerReference.PipAnchorTransform.SetPosition2D(transform.position.x, transform.position.y + 0.25f);
			if (EatSfx != null) {
				AudioSfxController.PlayClipAtPoint(EatSfx, transform.position, 0.65f);
			}
			enterFlickerOffState(false);
		}
		else {
			Vector2 pip = PlayerReference.PipAnchorTransform.position;
			Vector2 target = new Vector2(transform.position.x, transform.position.y + 0.25f);
			
			pip = Vector2.MoveTowards(pip, target, AnchorAttractSpeed*Time.fixedDeltaTime);
			
			PlayerReference.PipAnchorTransform.SetPosition2D(pip);
			
			// Setting Paused holds the current flicker state while pip is drawn in;
			// onRoomTransition clears it again.
			if (_stateTimer != null) {
				_stateTimer.Paused = true;
			}
		}
	}
	
	/// <summary>
	/// Until this runs _sceneName is null, so no room name matches it: the fly stays paused and is
	/// not added as food.
	/// </summary>
	private void OnFirstLoad() {
		_sceneName = gameObject.scene.name;
	}
	
	private void onRoomTransition(EventNotifier.Event e) {
		if (_stateTimer != null) {
			_stateTimer.Paused = false;
		}

		// Food is removed and then re-added only if the fly is lit and its scene is current, so
		// each transition leaves at most one fresh registration.
		if (AttractsPip && PlayerReference.PipAlive) {
			PlayerReference.PipScript.RemoveFood(this, Priority);
		}
		
		// The event must be a PostRoomTransitionEvent; any other type makes switchEvent null and
		// the next line throws.
		PostRoomTransitionEvent switchEvent = e as PostRoomTransitionEvent;
		handlePausedState(switchEvent.CenteredRoom.name);
		
		if (AttractsPip && _flickerState == FlickerState.On && _sceneName == RoomLoadingManager.GetCurrentRoomName()) {
			PlayerReference.PipScript.AddFood(this, Priority);
		}
	}
	
	/// <summary>
	/// _paused makes ManualPause and ManualResume fire once per change of room rather than on every
	/// call.
	/// </summary>
	private void handlePausedState(string currentRoom) {
		if (_pauseHandler == null) return;
		
		if (!_paused && currentRoom != _sceneName) {
			_pauseHandler.ManualPause(PauseController.PauseGroup.UniquePause);
			_paused = true;
		}
		else if (_paused && currentRoom == _sceneName) {
			_pauseHandler.ManualResume(PauseController.PauseGroup.UniquePause);
			_paused = false;
		}
	}

	private void switchFlickerStates() {
		switch (_flickerState) {
			case FlickerState.On: enterFlickerOffState(false); break;
			case FlickerState.Off: enterFlickerOnState(false); break;
		}
	}
	
	private void enterFlickerOnState(bool initial) {
		_flickerState = FlickerState.On;
		
		// Add the firefly to the AI.
		if (AttractsPip && _sceneName == RoomLoadingManager.GetCurrentRoomName()) {
			PlayerReference.PipScript.AddFood(this, Priority);
		}
		
		// Randomly set the position inside the zone.
		if (ZoneMinPos != null && ZoneMaxPos != null) {
			Transform min = ZoneMinPos;
			Transform max = ZoneMaxPos;
			
			// Zones cycle per on state: with two additional zones the sequence is additional 0,
			// additional 1, main, then repeats. AdditionalZoneMaxs must be at least as long as
			// AdditionalZoneMins.
			if (AdditionalZoneMins != null && AdditionalZoneMins.Length > 0) {
				_currentZoneIndex++;
				if (_currentZoneIndex >= AdditionalZoneMins.Length) _currentZoneIndex = -1;
				
				if (_currentZoneIndex >= 0) {
					min = AdditionalZoneMins[_currentZoneIndex];
					max = AdditionalZoneMaxs[_currentZoneIndex];
				}
			}
			
			transform.SetPosition2D(
				Random.Range(min.position.x, max.position.x),
				Random.Range(min.position.y, max.position.y));
		}
		
		if (!initial) {
			alignVisualState(FlickerState.Off);
			beginFlicker(flickerOnTime());
		}
		else {
			alignVisualState(FlickerState.On);
		}
	}
	
	private void enterFlickerOffState(bool initial) {
		_flickerState = FlickerState.Off;
		
		// Remove the firefly from the AI.
		if (AttractsPip) {
			PlayerReference.PipScript.RemoveFood(this, Priority);
		}
		
		if (!initial) {
			alignVisualState(FlickerState.On);
			beginFlicker(flickerOffTime());
		}
		else {
			alignVisualState(FlickerState.Off);
		}
	}
	
	private void alignVisualState(FlickerState state) {
		if (Renderer != null) {
			Color col = Renderer.color;
			col.a = _flickerState == FlickerState.On ? _targetA : 0f;
			Renderer.color = col;
		}
		if (LightSource != null) {
			LightSource.intensity = _flickerState == FlickerState.On ? _targetIntensity : 0f;
		}
		
		// Starting at a random normalized time and speed between 0.85 and 1.15 keeps neighbouring
		// flies out of step.
		if (Animator != null && _flickerState == FlickerState.On && !MovementAnim.IsEmpty()) {
			// Randomize the animation a bit.
			Animator.Play(MovementAnim, 0, Random.value);
			Animator.speed = Random.Range(0.85f, 1.15f);
		}
	}
	
	private void easeVisualState() {
		// The delegate takes time, start, change and duration. Fading out starts at the target and
		// changes by minus the target, so with _targetA 0.8 alpha falls from 0.8 to 0 at
		// VisualFadeDuration.
		if (Renderer != null) {
			Color col = Renderer.color;
			col.a = _flickerState == FlickerState.On ?
				_easingDelegate(_fadeT, 0f, _targetA, VisualFadeDuration) :
				_easingDelegate(_fadeT, _targetA, -_targetA, VisualFadeDuration);
			Renderer.color = col;
		}
		if (LightSource != null) {
			LightSource.intensity = _flickerState == FlickerState.On ?
				_easingDelegate(_fadeT, 0f, _targetIntensity, VisualFadeDuration) :
				_easingDelegate(_fadeT, _targetIntensity, -_targetIntensity, VisualFadeDuration);
		}
	}
	
	private void beginFlicker(float duration) {
		// The Flickers check keeps a non-flickering fly eaten in TargetFood from touching its null
		// state timer.
		if (Flickers) {
			_fadeT = 0f;
			_fading = true;
			
			_stateTimer.reset(duration);
			_stateTimer.start();
		}
	}
	
	private float flickerOnTime() {
		// Durations come from the vector's x (minimum) and y (maximum) in seconds.
		return Random.Range(FlickerOnTimeRange.x, FlickerOnTimeRange.y);
	}
	
	private float flickerOffTime() {
		return Random.Range(FlickerOffTimeRange.x, FlickerOffTimeRange.y);
	}
}
