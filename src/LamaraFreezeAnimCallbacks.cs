/*
 * Animation callbacks that toggle a frozen look. OnFreeze stops the animators, swaps in the
 * unsaturated material and plays the freeze sound once per freeze. ResetShake restores the cached
 * materials and speed and plays the unfreeze sound. ShakeUpdate must be called repeatedly; each
 * timer tick shifts the object to alternate sides, spawns dust and plays a shake sound.
 */
using System;
using UnityEngine;

public class LamaraFreezeAnimCallbacks : MonoBehaviour, IPausable
{
	public AudioSource Audio;
	public SpriteRenderer[] Renderers;
	public Animator[] Animators;
	public Material UnsaturatedMaterial;
	public float ShakeOffset = 0.1f;
	public float ShakeInterval = 0.05f;
	public float ShakeVolume = 1f;
	public AudioClip ShakeSfx;
	public Vector2 ShakePitchRange;
	public float FreezeVolume = 1f;
	public AudioClip FreezeSfx;
	public float UnfreezeVolume = 1f;
	public AudioClip UnfreezeSfx;
	public Vector2 UnfreezePitch;
	public HitboxFrameVisualizer ParticleSpawnArea;
	public Vector2 MaxParticleVelocity;
	public FadeEffect DustParticle;
	private Material[] _saturatedMaterials;
	private Timer _shakeTimer;
	private int _shakeDir = -1;
	private bool _frozen;

	private void Awake()
	{
		this._shakeTimer = new Timer(this.ShakeInterval, true, true, new Timer.TimerCallback(this.onShake));
		this._saturatedMaterials = new Material[this.Renderers.Length];
		for (int i = 0; i < this.Renderers.Length; i++)
		{
			// Reading .material gives each renderer its own instance, which is cached here so
			// ResetShake can put it back through sharedMaterial.
			this._saturatedMaterials[i] = this.Renderers[i].material;
		}
	}

	public void ShakeUpdate()
	{
		this._shakeTimer.update();
	}

	public void ResetShake()
	{
		// The _frozen flag makes repeated calls play the unfreeze or freeze sound only on a real
		// change.
		if (this._frozen)
		{
			this._frozen = false;
			this.Audio.PlayOneShot(this.UnfreezeSfx, this.UnfreezeVolume * AudioSfxController.GetSfxVolume(), this.UnfreezePitch);
		}
		for (int i = 0; i < this.Animators.Length; i++)
		{
			this.Animators[i].speed = 1f;
		}
		for (int j = 0; j < this.Renderers.Length; j++)
		{
			this.Renderers[j].sharedMaterial = this._saturatedMaterials[j];
		}
		this._shakeTimer.resetAndStart();
		// Recenters the shake offset and restarts the interval.
		base.transform.SetLocalX(0f);
	}

	public void OnFreeze()
	{
		if (!this._frozen)
		{
			this._frozen = true;
			this.Audio.PlayOneShot(this.FreezeSfx, this.FreezeVolume * AudioSfxController.GetSfxVolume());
		}
		for (int i = 0; i < this.Animators.Length; i++)
		{
			this.Animators[i].speed = 0f;
		}
		for (int j = 0; j < this.Renderers.Length; j++)
		{
			this.Renderers[j].sharedMaterial = this.UnsaturatedMaterial;
		}
		this._shakeTimer.resetAndStart();
		base.transform.SetLocalX(0f);
	}

	private void onShake()
	{
		// Example: with offset 0.1 and direction -1, x becomes -0.1 and the direction flips to 1
		// before the dust spawns, so the dust uses the opposite side.
		base.transform.SetLocalX(this._shakeDir * this.ShakeOffset);
		this._shakeDir = -this._shakeDir;
		this.spawnEarthParticle();
		this.Audio.PlayOneShot(this.ShakeSfx, this.ShakeVolume * AudioSfxController.GetSfxVolume(), this.ShakePitchRange);
	}

	private void spawnEarthParticle()
	{
		Vector2 vector = base.transform.position;
		// The area offset is mirrored by the direction, a random point is taken inside the Size
		// box, and the dust's x speed follows the direction while its y speed is between 0 and the
		// maximum.
		vector.x += this._shakeDir * this.ParticleSpawnArea.Data.Offset.x;
		vector.y += this.ParticleSpawnArea.Data.Offset.y;
		float num = this.ParticleSpawnArea.Data.Size.x / 2f;
		vector.x += UnityEngine.Random.Range(-num, num);
		num = this.ParticleSpawnArea.Data.Size.y / 2f;
		vector.y += UnityEngine.Random.Range(-num, num);
		FadeEffect fadeEffect = this.DustParticle.PooledRetain(vector, Quaternion.identity);
		fadeEffect.GetComponent<Rigidbody2D>().velocity = new Vector2(this._shakeDir * UnityEngine.Random.Range(0f, this.MaxParticleVelocity.x), UnityEngine.Random.Range(0f, this.MaxParticleVelocity.y));
	}
}
