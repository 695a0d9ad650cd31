/*
 * Runs one laser mouth's cycle. RunLaser shows the mouth; the other methods switch the damage
 * object on and off, send the shot-done trigger to the animator, show the splash and hide the
 * mouth again when it returns.
 */
using UnityEngine;

public class LamaraLaserMouth : MonoBehaviour, IPausable {
	public Animator Anim;
	public GameObject Damager;
	public GameObject Splash;

	private const string SHOT_DONE_TRIGGER = "shot_done";

	public void RunLaser() {
		gameObject.SetActive(true);
	}

	void OnShoot() {
		if(Damager != null) {
			Damager.SetActive(true);
		}
	}

	public void OnShootComplete() {
		if(Damager != null) {
			Damager.SetActive(false);
		}

		Anim.SetTrigger(SHOT_DONE_TRIGGER);
	}

	void OnReturnComplete() {
		gameObject.SetActive(false);
	}

	void OnEnableSplash() {
		Splash.SetActive(true);
	}
}
