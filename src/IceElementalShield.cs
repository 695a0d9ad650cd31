using UnityEngine;

/// <summary>
/// The ice shell of an ice elemental: shown and solid while Shielded, broken off by RemoveShield
/// and grown back by RegenShield.
/// </summary>
public class IceElementalShield : MonoBehaviour, IPausable
{
    public SpriteRenderer Renderer;
    public Collider2D Collider;
    public Animator Animator;
    public string BreakAnim = "break";
    public string RegenAnim = "regen";

    public bool Shielded { get; private set; } = true;

    public void RemoveShield()
    {
        if (Shielded)
            set(false, BreakAnim);
    }

    public void RegenShield()
    {
        set(true, RegenAnim);
    }

    private void set(bool shielded, string anim)
    {
        Shielded = shielded;
        if (Collider != null)
            Collider.enabled = shielded;
        if (Animator != null && !anim.IsEmpty())
            Animator.Play(anim);
        else if (Renderer != null)
            Renderer.enabled = shielded;
    }
}
