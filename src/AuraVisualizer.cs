/*
 * Drives Pip's look per aura affinity: ChangeToAura applies the matching AuraInfo's light and
 * sphere colour, animator controller and outline flag, optionally with a tinted switch effect and
 * sound. Awake indexes AuraData by affinity and must run before ChangeToAura. FixedUpdate ticks a
 * timer; when it completes, onParticle spawns a random aura particle near Pip if Pip is fast
 * enough and re-arms the timer with a random interval.
 */
using System.Collections.Generic;
using PixelArtRotation;
using UnityEngine;

public class AuraVisualizer : MonoBehaviour, IPausable
{
	public Light MainLight;
	public Rigidbody2D PipRigidbody;
	public Animator PipAnimator;
	public SpriteRenderer PipOutlineSprite;
	public AudioSource Audio;

	public PooledObject AuraSwitchFxPrefab;
	public AuraInfo[] AuraData;
	public SpriteRenderer AuraSphere;
	[System.Serializable]
	public class AuraInfo
	{
		public NPCID.Affinity AuraAffinity;
		public AnimatorOverrideController AnimController;
		public bool UseAuraOutlineSprite;
		public Color AuraLightColor;
		public AudioClip SwitchToSfx;
		public float SfxVolume;
		public Vector2 SfxPitchRange;
		public PooledObject[] Particles;
		public Vector2 ParticleIntervalRange;
		public HitboxFrame ParticleSpawnRegion;
		public float MinSqrPipVelocityForParticle = 4f;
	}
	private Dictionary<NPCID.Affinity, AuraInfo> _auraData;
	private Timer _particleSpawnTimer;
	private AuraInfo _currentAura;

	public void ChangeToAura(NPCID.Affinity auraAffinity, bool animateSwitch = true)
    {
		// Throws KeyNotFoundException when the affinity has no entry in AuraData.
		_currentAura = _auraData[auraAffinity];
		MainLight.color = _currentAura.AuraLightColor;
		AuraSphere.color = _currentAura.AuraLightColor;
		PipAnimator.runtimeAnimatorController = _currentAura.AnimController;
		PipOutlineSprite.enabled = _currentAura.UseAuraOutlineSprite;

		if(animateSwitch)
        {
			PooledObject fx = AuraSwitchFxPrefab.Retain();
			fx.transform.SetPosition2D(transform.position);
			SpriteRenderer renderer = fx.GetComponentInChildren<SpriteRenderer>();
			// Keeps the effect sprite's alpha but takes the aura's RGB: aura (1, 0, 0, 1) on a
			// sprite with alpha 0.5 gives (1, 0, 0, 0.5).
			Color renColor = renderer.color;
			float alpha = renColor.a;
			renColor = _currentAura.AuraLightColor;
			renColor.a = alpha;
			renderer.color = renColor;
			if(_currentAura.SwitchToSfx != null)
            {
				Audio.PlayOneShot(_currentAura.SwitchToSfx, _currentAura.SfxVolume * AudioSfxController.GetSfxVolume(), _currentAura.SfxPitchRange);
			}
		}
	}

	private void Awake()
	{
		_particleSpawnTimer = new Timer(1f, false,true);
		_auraData = new Dictionary<NPCID.Affinity, AuraInfo>(AuraData.Length);
		// Indexing [0] throws on an empty AuraData, and duplicate affinities make the Add below
		// throw ArgumentException.
		_currentAura = AuraData[0];
		for (int i = 0; i < AuraData.Length; i++)
		{
			_auraData.Add(AuraData[i].AuraAffinity, AuraData[i]);
		}
	}

	private void FixedUpdate()
	{
		_particleSpawnTimer.update();
		if(_particleSpawnTimer.Completed)
		{
			onParticle();
		}
	}

	void onParticle()
    {
		// The threshold is a squared speed, so the default 4 means Pip must move faster than 2
		// units per second.
		if(PipRigidbody.velocity.sqrMagnitude > _currentAura.MinSqrPipVelocityForParticle)
        {
			if(_currentAura.Particles != null && _currentAura.Particles.Length > 0)
            {
				HitboxFrame region = _currentAura.ParticleSpawnRegion;
				Vector2 posToSpawn = transform.position;
				// Picks a uniform point inside the region's box, centred on position plus Offset;
				// for example, Size (2, 1) allows x within ±1 and y within ±0.5.
				posToSpawn += region.Offset;
				float halfWidth = region.Size.x * 0.5f;
				float halfHeight = region.Size.y * 0.5f;
				posToSpawn.x += Random.Range(-halfWidth, halfWidth);
				posToSpawn.y += Random.Range(-halfHeight, halfHeight);
				PooledObject particle = _currentAura.Particles[Random.Range(0, _currentAura.Particles.Length)].Retain();
				particle.transform.SetPosition2D(posToSpawn);
				Rigidbody2D rigi = particle.GetComponent<Rigidbody2D>();
				if(rigi != null)
                {
					rigi.simulated = false;
					rigi.gravityScale = 0f;
				}
            }
			// The timer is re-armed only inside the speed check, so no new interval is scheduled
			// while Pip is slow.
			Vector2 range = _currentAura.ParticleIntervalRange;
			_particleSpawnTimer.reset(Random.Range(range.x, range.y));
			_particleSpawnTimer.start();
		}
	}
}
