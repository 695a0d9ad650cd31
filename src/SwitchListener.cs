using UnityEngine;

/// <summary>
/// Relays on/off to every Switchable part on its object, only when the state changes (the first
/// call always applies). A locked listener ignores toggles; parts that care (a crystal switch)
/// read LockState to hold themselves in it.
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

    public void ToggleIfNecessary(bool on, bool animate = true)
    {
        if (Locked || _on == on)
            return;

        _on = on;
        // Found on first use, so a toggle from another object's Awake still reaches the parts.
        if (_parts == null)
            _parts = GetComponents<Switchable>();
        foreach (var part in _parts)
        {
            if (on)
                part.Activate(animate);
            else
                part.Deactivate(animate);
        }
    }
}
