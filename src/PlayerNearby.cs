using System;
using UnityEngine;

/// <summary>
/// A trigger that reports when the player walks into it.
/// </summary>
public class PlayerNearby : MonoBehaviour
{
    public Action PlayerEnteredCallback;

    private void OnTriggerEnter2D(Collider2D target)
    {
        if (target.tag == "Player" && PlayerEnteredCallback != null)
            PlayerEnteredCallback();
    }
}
