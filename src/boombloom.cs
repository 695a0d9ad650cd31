/*
 * Starts a delayed explosion when a fitting trigger touches the bloom. That trigger can be a
 * fire-affinity NPC other than pip_aura (when Explode_with_any_fire is set), a twigs or bloom
 * explosion, or a layer-19 collider while Pip's current aura is fire. The Timer is advanced each
 * FixedUpdate and calls explode. explode spawns an explosion tagged trap and labelled
 * BLOOM_EXPLODE_ID, which can in turn arm other blooms it touches.
 */
using UnityEngine;

public class boombloom : MonoBehaviour {
	
	public GameObject explosionDeath;
	public float DeathDelayAmount;
	public bool Explode_with_any_fire;
    public float minDistanceToExplode = 0.75f;
	
	private Timer _deathDelay;

	private const string TWIGS_EXPLODE_ID = "twigs_bomb_explosion";
	private const string BLOOM_EXPLODE_ID = "boombloom_explosion";

	void Awake()
	{
		_deathDelay = new Timer (DeathDelayAmount, false, false, explode);
	}

	void FixedUpdate()
	{
		_deathDelay.update ();
	}

	void OnTriggerEnter2D(Collider2D collision){
		checkCollision (collision);
	}

	void OnTriggerStay2D(Collider2D collision){
		checkCollision (collision);
	}

	void checkCollision(Collider2D collision){
		int lLayer = collision.gameObject.layer;
		if (lLayer == 8 || lLayer == 20) {
			return;
		}

		// Contacts are ignored unless the timer reports Paused, so a running countdown is not
		// restarted.
		if (!_deathDelay.Paused) {
			return;
		}

		NPCID lNPCID = collision.GetComponent<NPCID> ();

		if (lNPCID != null) {
			if ((Explode_with_any_fire && lNPCID.DamageAffinity == NPCID.Affinity.Fire && lNPCID.ID != "pip_aura") ||
				lNPCID.ID == TWIGS_EXPLODE_ID ||
				lNPCID.ID == BLOOM_EXPLODE_ID) {
				_deathDelay.start();
			}
		} else if (lLayer == 19 && PlayerReference.PipScript.CurrentAura.Affinity == NPCID.Affinity.Fire) {
			_deathDelay.start();
		}
	}
	
	void explode()
	{
		GameObject lExplosion = Instantiate(explosionDeath, transform.position, Quaternion.identity);
		lExplosion.GetComponent<NPCID> ().ID = BLOOM_EXPLODE_ID;
		lExplosion.gameObject.tag = "trap";

		WorldEntity entity = GetComponent<WorldEntity>();
		if (entity != null) {
			entity.Consume();
		} else {
			Destroy(gameObject);
		}
	}
	
}
