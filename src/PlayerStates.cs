/// <summary>
/// Movement state of the hero (player.state).
/// </summary>
public enum PlayerStates
{
    idle,
    walk,
    jumped,
    fall,
    hurt,
    washurt,
    sit
}
