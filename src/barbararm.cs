/*
 * Keeps an arm sprite facing the same way as the player, and lets the arm be hidden or shown
 * through Blink.
 */
using UnityEngine;

public class barbararm : MonoBehaviour, IPausable
{
    public player player;
    private SpriteRenderer spriterendererarm;
    public barbararm2 barbararm2;
    private Renderer _renderer;
    private Renderer _playerRenderer;

    void Start()
    {
        player = gameObject.GetComponentInParent<player>();
        spriterendererarm = GetComponentInChildren<SpriteRenderer>();
        _renderer = GetComponent<Renderer>();
        _playerRenderer = player.GetComponent<Renderer>();
        // The barbararm2 field must already be assigned, because this call is made on that
        // reference.
        barbararm2 = barbararm2.GetComponent<barbararm2>();
    }

    void FixedUpdate()
    {
        // A direction of -1 flips the sprite and 1 unflips it. Any other value leaves the flip as
        // it is.
        if(player.direction == -1)
        {
            spriterendererarm.flipX = true;
        }
        else if(player.direction == 1)
        {
            spriterendererarm.flipX = false;
        }
    }

    public void Blink(bool visible)
    {
        _renderer.enabled = visible;
    }
}
