/// <summary>
/// A part that a SwitchListener on the same object turns on and off.
/// </summary>
public interface Switchable
{
    void Activate(bool animate = true);
    void Deactivate(bool animate = true);
    void Unlock();
}
