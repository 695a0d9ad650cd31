/// <summary>
/// Gives the world map its grid and the coordinate of the current room.
/// </summary>
public interface MapAccessor
{
    WorldMapGrid MapGrid { get; }
    WorldMapGrid.MapCoord CurrentCoord { get; }
}
