using UnityEngine;

/// <summary>
/// Relays on/off to every Switchable part on its object, only when the state changes (the first
/// call always applies). A locked listener ignores toggles and keeps its parts in LockState.
/// </summary>
public class SwitchListener : MonoBehaviour
{
    public enum State
    {
        Active,
        Inactive
    }

    public bool Locked;
    public State LockState = State.Active;

    private Switchable[] _parts;
    private bool? _on;

    private void Start()
    {
        if (Locked)
            apply(LockState == State.Active, false);
    }

    public void ToggleIfNecessary(bool on, bool animate = true)
    {
        if (!Locked && _on != on)
            apply(on, animate);
    }

    /// <summary>
    /// Frees the listener so toggles reach its parts again, and tells the parts.
    /// </summary>
    public void Unlock()
    {
        Locked = false;
        foreach (var part in parts())
            part.Unlock();
    }

    private void apply(bool on, bool animate)
    {
        _on = on;
        foreach (var part in parts())
        {
            if (on)
                part.Activate(animate);
            else
                part.Deactivate(animate);
        }
    }

    // Found on first use: another object's Start may toggle this listener before this one's.
    private Switchable[] parts()
    {
        return _parts ?? (_parts = GetComponents<Switchable>());
    }
}
