using UnityEngine;

//this is the script that handles the behaviour of collectibles and their retrieving on collision with a pickup collider

public class collectible : MonoBehaviour {

	/// <summary>
	/// Gold added on pickup; it is passed straight to ChangeGold, so a negative value removes gold.
	/// </summary>
	public int value;
	public AudioClip pickedup;

	void OnTriggerEnter2D(Collider2D target) {			
		if (target.gameObject.tag == "pickupcollider") {
			AudioSfxController.PlayClipAtPoint(pickedup, new Vector3(transform.position.x, transform.position.y-0.05f, transform.position.z), 1f);
			GlobalStats.ChangeGold (value);
			// Destroying on the first contact stops the gold from being counted twice.
			Destroy (gameObject);
		}
	}
}
