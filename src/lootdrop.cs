/*
 * On the first physics step with a nonzero lootchoice, drops drop[lootchoice] here and destroys
 * itself; 0 means wait, so drop[0] is never dropped this way.
 */
using UnityEngine;

public class lootdrop : MonoBehaviour {

	public int 			lootchoice;
	public GameObject[] drop;

	void FixedUpdate() {
		if(lootchoice!=0) {
			DropLoot(drop[lootchoice],transform.position);
			Destroy(this.gameObject);
		}
	}

	public static void DropLoot(GameObject loot,Vector3 origin) {
		if(GlobalLootTracker.CanSpawn()) {
			// Adds up to ±0.125 x and ±0.15 y of jitter, and only when GlobalLootTracker allows a
			// spawn.
			Instantiate(loot, new Vector2(origin.x+Random.Range(-.125f,.125f),origin.y+Random.Range(-.15f,.15f)), Quaternion.identity);
		}
	}
	public static void DropLoot(GameObject loot,Vector3 origin, float minX, float maxX) {
		if(GlobalLootTracker.CanSpawn()) {
			Instantiate(loot, new Vector2(origin.x+Random.Range(minX,maxX),origin.y+Random.Range(-.15f,.15f)), Quaternion.identity);
		}
	}
}
