/// <summary>
/// Side a cutscene step sends its subject toward.
/// </summary>
public enum direction_to_take
{
    left,
    right
}
