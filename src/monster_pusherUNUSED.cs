/*
 * While an enemy-layer collider stays in this trigger, moves it to the set X and Y. A coordinate
 * of 0 leaves that axis alone, so 0 can't be a target.
 */
using UnityEngine;

public class monster_pusherUNUSED : MonoBehaviour {
    public float new_monster_positionX;
    public float new_monster_positionY;

	void OnTriggerStay2D (Collider2D target) {
        if (target.gameObject.layer == LayerMask.NameToLayer("enemy"))
        {
                if (new_monster_positionX != 0)
                {
                    target.gameObject.transform.SetX(new_monster_positionX);
                }
                if (new_monster_positionY != 0)
                {   
                    target.gameObject.transform.SetY(new_monster_positionY);
                }
        }
	}
}
