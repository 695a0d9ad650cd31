using UnityEngine;

public class nightgaunt : MonoBehaviour, IPausable {

    public bool cutscene_look_at_center = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (cutscene_look_at_center)
        {
            // Right of x = 0 the sprite is mirrored so it faces the centre.
            if (transform.position.x > 0)
                transform.localScale = new Vector3(-1f, 1f, 1f);
            else
                transform.localScale = new Vector3(1f, 1f, 1f);
        }
	}
}
