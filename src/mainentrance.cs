/*
 * Removes this object on wake once the global main_entrance_open switch is set.
 */
using UnityEngine;

public class mainentrance : MonoBehaviour {

	void Awake()
    {
        if (GlobalStats.GetSwitchState("main_entrance_open"))
            Destroy(gameObject);
    }

    void OnOpenCinematic() {
    }
}
