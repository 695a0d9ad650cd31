/// <summary>
/// Named characters that PlayerReference.GetNPC can look up.
/// </summary>
public enum NPC_type
{
    none,
    barbar,
    pip,
    pip_anchor,
    companion,
    Camera,
    other
}
