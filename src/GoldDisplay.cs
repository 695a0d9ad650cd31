/*
 * Shows the current world's gold total, counting the displayed number toward the saved amount and
 * hiding itself after a delay. Each "gold_change" event reveals the panel, reloads the target from
 * save data and resets the hide timer. FixedUpdate moves the shown amount toward the target and
 * starts the hide countdown only once the two match.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldDisplay : MonoBehaviour, IPausable
{
	public float TimeBeforeDisappearing = 4f;
	public float StoreTimeBeforeDisappearing = 12f;
	public float IncrementsPerSecond = 60f;
	public string VisibleParameter = "Visible";
	public string GoldSpinAnim = "UIGoldSpin";

	public Animator Animator;
	public Animator GoldAnimator;
	public Text AmountText;

	private float _timeVisible;
	private bool _store;
	private bool _visible;
	/// <summary>
	/// Kept as a float so fractional steps add up across ticks; the displayed value is rounded.
	/// </summary>
	private float _gold;
	private int _target;
	private bool _firstTimeRan;

	private void Awake()
	{
		GlobalEvents.Listen("gold_change", this, onGoldChanged);
	}

	private void onGoldChanged(EventNotifier.Event e)
	{
		var evnt = e as GoldChangedEvent;
		_timeVisible = 0;
		_visible = true;
		Animator.SetBool(VisibleParameter, true);
		_target = SaveData.HeroStats.GetGoldForWorld(RoomLoadingManager.GetCurrentWorldName());
		// The first event snaps straight to the target, so the first display doesn't count up from
		// zero.
		if (!_firstTimeRan)
		{
			_gold = _target;
			_firstTimeRan = true;
		}
		int current = Mathf.RoundToInt(_gold);
		AmountText.text = string.Empty + current;
		if (evnt.StorePrompt)
		{
			_store = true;
		}
		// The spin plays only when the event's amount differs from the number currently shown.
		if (evnt.NewAmount != current)
		{
			GoldAnimator.Play(GoldSpinAnim);
		}
	}

	private void FixedUpdate()
	{
		if (_visible)
		{
			int current = Mathf.RoundToInt(_gold);
			if (current != _target)
			{
				// With the default 60 per second and a 0.02 s fixed step, Approach is given a step
				// of 1.2 per tick.
				_gold = _gold.Approach(_target, IncrementsPerSecond * Time.fixedDeltaTime);
				current = Mathf.RoundToInt(_gold);
				AmountText.text = string.Empty + current;
			}
			else
			{
				_timeVisible += Time.fixedDeltaTime;
				// A store prompt lengthens the delay from 4 to 12 seconds by default. The flag is
				// cleared on hide, so the next reveal uses the short delay unless it also prompts.
				if (_timeVisible > (_store ? StoreTimeBeforeDisappearing : TimeBeforeDisappearing))
				{
					_store = false;
					_visible = false;
					Animator.SetBool(VisibleParameter, false);
				}	
			}
		}
	}

}
