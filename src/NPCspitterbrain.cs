/*
 * Spitter enemy brain built on NPCBrain, which registers an idle action and a spit action. It sets
 * ActionDelay from its remaining health and when it becomes aware or is hit by a trap or
 * shockwave. The health ratio also drives the sound pitch. SpitBullets launches one or three
 * pooled spit projectiles.
 */
using UnityEngine;

public class NPCspitterbrain: NPCBrain {
    public PooledObject spitterspit;
    public int spit_y_strength;
    public Animator anim;
    public AudioClip burp;
    public bool ambusher;
    public bool singleshot;
    private AudioSource _audioSource;
    private NPCID npcid_spitter;

    protected override void Awake() {
        base.Awake();
        _audioSource = GetComponent<AudioSource>();
        npcid_spitter = GetComponent<NPCID>();
        AddAction(emptyAction, 0);
        AddAction(SpitAnim, 1);
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();
        // A jump state ends on the first grounded step.
        if (_npcid.state == State.jump && _moveForward.grounded) {
            _npcid.state = State.normal;
        }
        
        // Pitch falls as health rises: full life gives 0.375 to 0.625, and near-zero life gives 1
        // to 1.25.
        _audioSource.pitch = Random.Range(1f, 1.25f) - ((float)npcid_spitter.life / (float)npcid_spitter.maxlife) / 1.6f;
    }

    void SpitAnim()
    {
        anim.Play("spitter_shoot_anim");
        // At full life the delay is about 1.94 to 2.64 seconds; at low life it approaches 2.5 to
        // 3.2.
        ActionDelay = Random.Range(2.5f, 3.2f) - (
            ((float)npcid_spitter.life / (float)npcid_spitter.maxlife) / 1.8f
        );
    }

    void SpitBullets()
    {
        _audioSource.PlayOneShot(burp, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
        // Singleshot keeps only the middle, near-vertical spit.
        if (!singleshot)
        {
            var spit1 = spitterspit.Retain();
            spit1.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-2.2f, -1.8f), spit_y_strength);
            spit1.transform.position = transform.position;
            var spit2 = spitterspit.Retain();
            spit2.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(2.2f, 1.8f), spit_y_strength);
            spit2.transform.position = transform.position;
        }
        
        var spit3 = spitterspit.Retain();
        spit3.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-0.5f, 0.5f), spit_y_strength);
        spit3.transform.position = transform.position;
    }

    override protected void ApplyDeath() {
        base.ApplyDeath();
        anim.Play("spitter_disappear_anim");
    }

    protected override void BecomeAware() {
        base.BecomeAware();
        if (ambusher) {
            // Uses the base brain's _anim, not the anim field.
            _anim.SetBool ("AWARE", true);
        }
        ActionDelay = Random.Range(1.0f, 1.7f);
    }

    public override void OnHitByTrap(GameObject trapObject) {
        base.OnHitByTrap(trapObject);
        ActionDelay = 2.0f;
    }

    public override void HitByPip(GameObject target) {
        base.HitByPip(target);
    }

    protected override void OnHitByShockwave(int damage) {
        base.OnHitByShockwave(damage);
        ActionDelay = 0;
    }
}
