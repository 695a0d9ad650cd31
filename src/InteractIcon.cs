/*
 * Shows and hides an interaction prompt by driving the animator's "show" bool. Show either
 * activates the object or resets a hiding animator. The hide animation's callback then deactivates
 * the object, or resets it again if Show was called meanwhile.
 */
using UnityEngine;

public class InteractIcon : MonoBehaviour {
	private Animator _animator;

	private AnimParams.Bool _showing;

	public ControlsImage ControlsIcon;

	//animator params
	private const string SHOW = "show";

	private void Awake() {
		_animator = GetComponent<Animator>();
		_showing = new AnimParams.Bool( _animator, SHOW );
	}
	
	public void Show() {
		if ( !gameObject.activeInHierarchy ) {
			gameObject.SetActive( true );
			show();
		} else if ( !_showing.Value ) {
			_animator.Reset();
			show();
		}
	}

	public void Hide() {
		// _showing stays null until Awake runs, as on an object never activated, so Hide skips it
		// then.
		if ( _showing != null ) {
			_showing.Value = false;
		}
	}

	//animation callback
	private void OnHideComplete() {
		if ( _showing.Value ) {
			_animator.Reset();
		} else {
			gameObject.SetActive( false );
		}
	}

	private void show() {
		//conditionally flip the icon
		if ( transform.parent != null && transform.parent.localScale.x < 0f ) {
			transform.SetScaleX( -1f );
		}

		_showing.Value = true;

		ControlsIcon.Configure();
	}
}
