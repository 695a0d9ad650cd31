/*
 * Abstract base for objects the player can use while standing inside their 2D trigger. Trigger
 * enter and exit for a collider on layer 10 tagged "Player" set _isNear and call the subclass
 * hooks. Each physics step, while near and CanInteract holds, it marks the player as interacting,
 * shows the child InteractIcon, plays arrow_pop once per entry, and calls OnInteract on an
 * interact press unless the player is aiming or holding up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class Interactable: MonoBehaviour, IPausable
{
	public				string	GlobalSwitchRequiredOn;
	public				string	GlobalSwitchRequiredOff;
	public				string	GlobalSwitchRequiredOff2;
	protected			bool	_isNear;
	public				AudioClip arrow_pop;
	private				bool	_needArrowPop;
	private				InteractIcon _interactIconRef;
	/// <summary>
	/// Searches children, inactive ones included, and searches again on each access while nothing
	/// is found.
	/// </summary>
	private				InteractIcon _interactIcon { get {
			if (_interactIconRef == null) {
				_interactIconRef = GetComponentInChildren<InteractIcon >(true);
			}
			return _interactIconRef;
		}}

	public abstract void	OnInteract();
	public abstract void	OnEnterNearby();
	public abstract void	OnExitNearby();

	public virtual bool CanInteract() { return switchesOk() && PlayerReference.PlayerScript.control && PlayerReference.PlayerScript.grounded; }

	protected virtual void FixedUpdate()
	{
		if (_isNear && CanInteract () && InputHelper.Interact) {
			var playerController = PlayerReference.PlayerScript.controller;
			playerController.Interacting = true;

			// A press while aiming or with isholding_up above 0.035 still sets Interacting but
			// does not interact.
			if (!playerController._isAiming && playerController.isholding_up <= 0.035f)
				OnInteract ();
		}

		if (_isNear && CanInteract()) {
			PlayerReference.PlayerScript.controller.Interacting = true;
			enableIndicator ();
			if (_needArrowPop)
            {
				_needArrowPop = false;
				if (arrow_pop != null)
					AudioSfxController.PlayClipAtPoint(arrow_pop, transform.position, 0.5f, 1.0f);
			}
		} else
			disableIndicator ();
	}

	private void OnTriggerEnter2D(Collider2D target)
	{
		if (target.gameObject.layer == 10 && target.tag == "Player")
		{
			_isNear = true;
			_needArrowPop = true;
			OnEnterNearby ();
		}
	}
	
	private void OnTriggerExit2D(Collider2D target)
	{
		if (target.gameObject.layer == 10 && target.tag == "Player")
		{
			_isNear = false;
			_needArrowPop = false;
			OnExitNearby ();
		}
	}

	protected bool switchesOk() {
		// A switch name that IsEmpty() is no requirement; otherwise On must be set and both Off
		// switches clear, e.g. Off2 set blocks interaction even when On is set.
		bool setFlag = (GlobalSwitchRequiredOn.IsEmpty() || GlobalStats.GetSwitchState (GlobalSwitchRequiredOn));

		bool clearFlagNotSet = GlobalSwitchRequiredOff.IsEmpty() || !GlobalStats.GetSwitchState (GlobalSwitchRequiredOff);
		if (clearFlagNotSet && !GlobalSwitchRequiredOff2.IsEmpty()) {
			clearFlagNotSet = !GlobalStats.GetSwitchState (GlobalSwitchRequiredOff2);
		}

		return setFlag && clearFlagNotSet;
	}

	private void enableIndicator ()
    {
		_interactIcon.Show();
	}

	private void disableIndicator ()
    {
		_interactIcon.Hide ();
	}

}
