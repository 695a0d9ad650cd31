/*
 * Moves the AudioListener to the player's x and y on every physics step while the player is alive.
 * It also exposes the last instance that awoke as Instance.
 */
using UnityEngine;

public class audiolistener_object : MonoBehaviour
{
    public static audiolistener_object Instance { get; private set; }
    
    void Awake()
    {
        Instance = this;
        
        var audioListener = this.GetComponent<AudioListener>();
        // The object moves in FixedUpdate, so the listener's velocity for Doppler is sampled on
        // the fixed step too.
        audioListener.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
    }

    void FixedUpdate()
    {
        if (PlayerReference.IsAlive)
        {
            this.transform.SetPosition2D(PlayerReference.Transform.position.x, PlayerReference.Transform.position.y);
        }
    }
}
