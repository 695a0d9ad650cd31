/*
 * Gives a physics prop its sounds: a thud on landing after a fall, a scrape while it is pushed
 * sideways, and a tink with spark effects when a hero attack hits it. Start also turns off
 * collisions between layers 12 and 11 and puts the sprite at a random sorting order from -10000 to
 * -101.
 */
using System.Collections;
using UnityEngine;

public class props:MonoBehaviour,IPausable 
{
	public FadeEffect FadeEffect;
	public FadeEffect FadeEffect2;
	public AudioClip thud;
	public AudioClip pushstone;
	public AudioClip tink;
	public Rigidbody2D rigi;

	private bool fastandfurious;
	private bool pushsoundON;
	void Start () 
	{
		rigi = GetComponent<Rigidbody2D>();
		Physics2D.IgnoreLayerCollision(12,11,true);
		GetComponent<SpriteRenderer>().sortingOrder = Random.Range(-10000,-100);
	}
	void FixedUpdate() 
	{
		if (gameObject.GetComponent<CircleCollider2D>().IsTouchingLayers(LayerMask.GetMask("Ground")) | gameObject.GetComponent<CircleCollider2D>().IsTouchingLayers(LayerMask.GetMask("platform")) && fastandfurious) 
		{
			gameObject.GetComponent<AudioSource>().PlayOneShot(thud, 0.3f * AudioSfxController.GetSfxVolume());
			fastandfurious = false;
		}
		// A downward speed over 0.5 marks the prop as falling so the next contact can thud; a
		// vertical speed of exactly zero clears the mark.
		if (rigi.velocity.y < -0.5f)
		{
			fastandfurious = true;
		}
		else if (rigi.velocity.y == 0)
		{
			fastandfurious = false;
		}
		// pushsoundON allows one scrape at a time and clears after a pausable 0.12 to 0.32
		// seconds, so the sound repeats while sideways speed stays above 0.2.
		if(rigi.velocity.x>0.2f && !pushsoundON || rigi.velocity.x<-0.2f && !pushsoundON)
		{
			StartCoroutine(PushSound());
		}
	}
	IEnumerator PushSound()
	{
		gameObject.GetComponent<AudioSource>().pitch = 0.95f+Random.Range(0,0.1f);
		gameObject.GetComponent<AudioSource>().PlayOneShot(pushstone, 0.9f * AudioSfxController.GetSfxVolume());
		pushsoundON = true;
		yield return this.WaitForSecondsPausable(0.12f+Random.Range(0,0.2f));
		pushsoundON = false;
	}
    private void OnTriggerEnter2D(Collider2D target)
    {
        if (target.gameObject.GetComponent<Collider2D>().IsTouchingLayers(LayerMask.GetMask("prop"))) 
		{
			if(target.tag == "heroattack")
			{
				var attackInterface = target.GetComponent<HeroAttackInterface>();
				// Setting HasHit makes one attack give one tink. Each of the three sparks gets a
				// random whole-degree angle and flies at speed 4 from the attack's position.
				if(!attackInterface.HasHit)
				{
					gameObject.GetComponent<AudioSource>().pitch = 0.95f+Random.Range(0,0.15f);
					gameObject.GetComponent<AudioSource>().PlayOneShot(tink, 0.8f * AudioSfxController.GetSfxVolume());
					attackInterface.HasHit = true;
					FadeEffect myfade2 = FadeEffect2.PooledRetain(transform.position);
					myfade2.transform.position = new Vector2(target.transform.position.x,target.transform.position.y);
					for(int i=0;i<3;i++)
					{
						FadeEffect myfade = FadeEffect.PooledRetain(transform.position);
						var angle = Random.Range(0, 360);
						var rotationRadians = (angle / 180f) * Mathf.PI;
						myfade.GetComponent<Rigidbody2D>().MoveRotation(angle);
						myfade.transform.position = new Vector2(target.transform.position.x,target.transform.position.y);
						myfade.GetComponent<Rigidbody2D>().velocity = new Vector3(4f*Mathf.Cos(rotationRadians),4f*Mathf.Sin(rotationRadians));
					}
				}
				
			}
		}
    }
}
