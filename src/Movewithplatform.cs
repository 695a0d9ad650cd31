/*
 * Parents a Player-tagged body to this platform while they touch, so it is carried along, and
 * unparents it on exit.
 */
using UnityEngine;

public class Movewithplatform : MonoBehaviour {

	void OnCollisionEnter2D(Collision2D target)
	{
		if(target.gameObject.tag=="Player") {
			target.collider.transform.SetParent(transform);
		}
	}

	void OnCollisionExit2D(Collision2D target) {
		if(target.gameObject.tag=="Player") {
			target.collider.transform.SetParent(null);
		}
	}
}
