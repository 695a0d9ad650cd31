/*
 * Each physics tick clamps the charge to 0..1. The charge rises by charge_rate per second while
 * charging and falls by loss_rate otherwise, except for a sticky crystal that is already charged.
 * The crystal turns on at 0.99 and off once the charge drops below uncharged_value. Turning on or
 * off sets state, mirrors it to the named global switch and toggles every listed SwitchListener. A
 * locked SwitchListener on the same object freezes those transitions and takes over the charging
 * decision from pip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//a crystal that charges up while pip's light aura touches it and toggles its switch listeners once fully charged

public class crystalswitch : MonoBehaviour, IPausable, Switchable {

	public float charge_rate;
	public float loss_rate;
	public bool sticky;
	public float current_charge;
	private bool charged;
	private bool charging;
	public GameObject light1;
	public GameObject light2;
	public FadeEffect charge_VFX;
	public Animator anim;
	private bool has_charged;
	public SimpleParticleEmitter particles_light;
	private AudioSource audiosource;
	public AudioClip resonance;
	private float soundtimer;
	public SwitchListener[] SwitchListeners;
	private float soundcooldown;
	private bool has_rang;
	public string global_switch_name;
	public float uncharged_value = 0.95f;
	public float closeDelay = 0.3f;
	public switchstate state = switchstate.OFF;

	private SwitchListener _ourListener;

	public enum switchstate {
		ON = 0,
		OFF = 1,
	}

	void Start() {
		audiosource = GetComponent<AudioSource>();
		anim = GetComponent<Animator>();
		_ourListener = GetComponent<SwitchListener>();

		for (int i = 0; i < SwitchListeners.Length; i++) {
			// charged is false here unless Activate ran first. Listeners are set with false as the
			// second argument, unlike the true passed on later changes.
			SwitchListeners[i].ToggleIfNecessary(charged, false);
		}
	}

	void FixedUpdate() {
		// The clamp runs before this tick's change, so the charge can overshoot for one tick. For
		// example, 0.98 plus 0.05 gives 1.03 until the next tick clamps it.
		current_charge = Mathf.Clamp(current_charge, 0, 1);
		anim.SetBool("charged", charged);

		if (soundtimer > 0) {
			soundtimer = soundtimer - Time.fixedDeltaTime;
		}
		if (soundcooldown > 0) {
			soundcooldown = soundcooldown - Time.fixedDeltaTime;
		}

		//a locked listener keeps the crystal in its current state
		if (_ourListener == null || !_ourListener.Locked) {
			// Activate is called every tick while the charge stays at 0.99 or above. has_charged
			// limits the VFX to one burst per charge.
			if (current_charge >= 0.99) {
				Activate(true);
			}
			// With the default 0.95, a charged crystal stays on between 0.95 and 0.99. Clearing
			// has_charged lets the next activation replay the VFX.
			if (current_charge < uncharged_value && charged) {
				Deactivate(true);
				has_charged = false;
			}
		}

		//lights grow with the charge
		if (current_charge <= 0) {
			light1.SetActive(false);
			light2.SetActive(false);
		} else {
			light1.SetActive(true);
			light2.SetActive(true);
			// The range scales with the charge, for example 11 at full charge and 5.5 at half.
			light1.GetComponent<Light>().range = current_charge * 11;
			light2.GetComponent<Light>().range = current_charge * 11;
		}

		if (_ourListener != null && _ourListener.Locked) {
			// While locked, charging follows the lock state instead of pip, and no resonance is
			// played.
			charging = _ourListener.LockState == SwitchListener.State.Active;
			if (!sticky) {
				particles_light.enabled = false;
			}
		} else {
			// Charging needs pip's aura tagged lightaura and a pip-layer collider within 0.1 of
			// the crystal's centre.
			charging = PlayerReference.PipScript.aura.tag == "lightaura" && Physics2D.OverlapCircle(transform.position, 0.1f, 1 << LayerMask.NameToLayer("pip")) != null;

			if (charging) {
				// Below 0.95, a low tone plays at most every 0.025 s at half the charge (0.6 gives
				// 0.3 times the SFX volume). Near full, a single louder ring plays; has_rang
				// re-arms it only when a low tone plays again.
				if (current_charge < 0.95f && soundcooldown <= 0) {
					soundcooldown = 0.025f;
					audiosource.PlayOneShot(resonance, current_charge / 2 * AudioSfxController.GetSfxVolume(), 0.47f);
					has_rang = false;
				} else if (!has_rang && current_charge >= 0.98f && current_charge <= 1 && soundtimer <= 0) {
					has_rang = true;
					soundtimer = 0.4f;
					audiosource.PlayOneShot(resonance, 0.64f * AudioSfxController.GetSfxVolume(), 0.9f);
				}
			}
		}

		if (charging && current_charge < 1) {
			// For example, a charge_rate of 0.5 at a fixed step of 0.02 adds 0.01 per tick, so
			// reaching 0.99 from 0 takes 99 ticks.
			current_charge = current_charge + charge_rate * Time.fixedDeltaTime;
			particles_light.enabled = true;
		} else {
			// A non-sticky crystal that is still charging at full keeps its particles on.
			if (sticky || !charging) {
				particles_light.enabled = false;
			}

			//lose charge over time unless a sticky crystal is already charged
			if (!charging && current_charge > 0) {
				// A charged sticky crystal holds its charge. Otherwise the charge decays, with a
				// low hum whenever the source is idle.
				if (!charged || !sticky) {
					if (!audiosource.isPlaying) {
						audiosource.PlayOneShot(resonance, current_charge / 2 * AudioSfxController.GetSfxVolume(), 0.2f);
					}
					current_charge = current_charge - loss_rate * Time.fixedDeltaTime;
				}
			}
		}
	}

	IEnumerator deactivateNow() {
		// Listeners are toggled as soon as the coroutine starts; the closeDelay wait comes after
		// them.
		for (int i = 0; i < SwitchListeners.Length; i++) {
			SwitchListeners[i].ToggleIfNecessary(false, true);
		}
		yield return PausableWait.WaitForSecondsPausable(this, closeDelay, true);
	}

	IEnumerator activateNow() {
		for (int i = 0; i < SwitchListeners.Length; i++) {
			SwitchListeners[i].ToggleIfNecessary(true, true);
		}
		yield return PausableWait.WaitForSecondsPausable(this, closeDelay, true);
	}

	void setGlobalSwitch(switchstate targetState) {
		bool targetOn = targetState == switchstate.ON;
		// The global switch is written only when it is named and its current value, read with a
		// default of false, differs from the target.
		if (!StringExtensions.IsEmpty(global_switch_name) && GlobalStats.GetSwitchState(global_switch_name, false) != targetOn) {
			GlobalStats.SetSwitchState(global_switch_name, targetOn, gameObject);
		}
	}

	public void Activate(bool animate) {
		charged = true;
		if (!has_charged) {
			has_charged = true;
			charge_VFX.PooledRetain(new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
		}
		state = switchstate.ON;
		setGlobalSwitch(switchstate.ON);
		StartCoroutine(activateNow());
	}

	public void Deactivate(bool animate) {
		charged = false;
		setGlobalSwitch(switchstate.OFF);
		state = switchstate.OFF;
		StartCoroutine(deactivateNow());
	}

	public void Unlock() {
	}
}
