/// <summary>
/// Marks a component that the pause system may disable while its object is paused (see
/// PauseHandler). It has no members.
/// </summary>
public interface IPausable
{
}
