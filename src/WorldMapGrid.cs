/// <summary>
/// Keeps a world map as a grid of room-sized cells built from WorldInfo level quads. Each cell
/// tracks whether it was revealed, explored or explored in a previous life, and which marker it
/// shows. The constructor sizes the grid from the first quad, places every quad and loads saved
/// values through ReloadData. Reveal, Explore, Mark and UnMark set Dirty only when they change
/// something. SaveWorldMapData writes just the dirty cells to SaveData, while
/// SaveExploredPrevLifeValues writes only the prev-life and marker values.
/// </summary>
public class WorldMapGrid
{
    /// <summary>
    /// Mark cycles MarkerIndex through 0 to 10, so Mark never produces the values 11, 12 and 13.
    /// </summary>
    public const int NUM_MARKERS = 11;
    public const int SAVE_POINT_MARKER = 11;
    public const int MERCHANT_MARKER = 12;
    public const int LOCKED_SAVE_MARKER = 13;

    private int _roomWidth;
    private int _roomHeight;
    private string _worldName;
    private MapCoord[,] _grid;

    public int Width
    {
        get;
        private set;
    }

    public int Height
    {
        get;
        private set;
    }

    /// <summary>
    /// MapCoord is a struct, so this returns a copy and changing it leaves the grid as it was; use
    /// Reveal, Explore, Mark and UnMark to change cells.
    /// </summary>
    public MapCoord GetMapCoord(int x, int y)
    {
        return _grid[x, y];
    }

    public struct MapCoord
    {
        public IntegerVector Position;
        public WorldInfo.LevelQuad LevelQuad;
        public bool Revealed;
        public bool Explored;
        public bool ExploredPrevLife;
        public int MarkerIndex;
        public bool Dirty;
    }

    public WorldMapGrid(WorldInfo worldInfo, string worldName)
    {
        // Cell size comes from the first quad, so level_quads must not be empty. Example: a world
        // width of 1920 with a quad width of 480 gives Width 4, and a quad at x 960 lands in
        // column 2.
        _roomWidth = worldInfo.level_quads[0].width;
        _roomHeight = worldInfo.level_quads[0].height;

        Width = worldInfo.width / _roomWidth;
        Height = worldInfo.height / _roomHeight;
        _grid = new MapCoord[Width, Height];
        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j++)
            {
                _grid[i, j].Position = new IntegerVector(i, j);
            }
        }

        for (int i = 0; i < worldInfo.level_quads.Length; i++)
        {
            WorldInfo.LevelQuad quad = worldInfo.level_quads[i];
            // Integer division maps a quad's world position to its cell, so a quad that does not
            // start on a cell boundary goes into the cell it starts in.
            _grid[quad.x / _roomWidth, quad.y / _roomHeight].LevelQuad = quad;
        }

        ReloadData(worldName);
    }

    public MapCoord MapCoordForLevelQuad(WorldInfo.LevelQuad quad)
    {
        return _grid[quad.x / _roomWidth, quad.y / _roomHeight];
    }

    public IntegerVector PositionForQuad(WorldInfo.LevelQuad quad)
    {
        return new IntegerVector(quad.x / _roomWidth, quad.y / _roomHeight);
    }

    public bool Reveal(int x, int y)
    {
        if (!_grid[x, y].Revealed)
        {
            _grid[x, y].Revealed = true;
            _grid[x, y].Dirty = true;
            return true;
        }

        return false;
    }

    public bool Explore(int x, int y)
    {
        if (!_grid[x, y].Explored)
        {
            _grid[x, y].Revealed = true;
            _grid[x, y].Explored = true;
            _grid[x, y].ExploredPrevLife = true;
            _grid[x, y].Dirty = true;
            return true;
        }

        return false;
    }

    public void Mark(int x, int y)
    {
        // Wraps after 10: index 10 becomes 0, the unmarked value.
        _grid[x, y].MarkerIndex = (_grid[x, y].MarkerIndex + 1) % NUM_MARKERS;
        _grid[x, y].Dirty = true;
    }

    public void UnMark(int x, int y)
    {
        // Dirty is set only when a marker is actually removed.
        if (_grid[x, y].MarkerIndex != 0)
        {
            _grid[x, y].Dirty = true;
        }

        _grid[x, y].MarkerIndex = 0;
    }

    public MapCoord MapCoordAtPos(int x, int y)
    {
        return _grid[x, y];
    }

    /// <summary>
    /// Returns the offset to the neighbouring cell whose quad has this scene name, checking column
    /// - 1, column + 1, row - 1 and row + 1 in that order. The current scene gives (0, 0), and any
    /// other name gives null.
    /// </summary>
    public IntegerVector? GetRoomOffsetForSceneName(string sceneName, WorldInfo.LevelQuad currentQuad)
    {
        if (currentQuad == null || _grid == null)
        {
            return null;
        }

        if (sceneName == currentQuad.name)
        {
            return new IntegerVector(0, 0);
        }

        int column = currentQuad.x / _roomWidth;
        int row = currentQuad.y / _roomHeight;

        WorldInfo.LevelQuad quad;
        if (column > 0)
        {
            quad = _grid[column - 1, row].LevelQuad;
            if (quad != null && quad.name == sceneName)
            {
                return new IntegerVector(-1, 0);
            }
        }

        if (column < Width - 1)
        {
            quad = _grid[column + 1, row].LevelQuad;
            if (quad != null && quad.name == sceneName)
            {
                return new IntegerVector(1, 0);
            }
        }

        if (row > 0)
        {
            quad = _grid[column, row - 1].LevelQuad;
            if (quad != null && quad.name == sceneName)
            {
                return new IntegerVector(0, -1);
            }
        }

        if (row < Height - 1)
        {
            quad = _grid[column, row + 1].LevelQuad;
            if (quad != null && quad.name == sceneName)
            {
                return new IntegerVector(0, 1);
            }
        }

        return null;
    }

    public void ReloadData(string worldName)
    {
        _worldName = worldName;
        System.Collections.Generic.Dictionary<int, SaveData.MapCoordModel>.ValueCollection allData = SaveData.GetAllMapCoordValues(worldName);
        if (allData != null)
        {
            foreach (SaveData.MapCoordModel data in allData)
            {
                // Only upper bounds are checked, so saved cells beyond the current grid are
                // skipped. Dirty is not set, so loaded values are not written back on the next
                // save, and cells with no saved data keep their current values.
                if (data.Position.X < Width && data.Position.Y < Height)
                {
                    _grid[data.Position.X, data.Position.Y].Revealed = data.Revealed;
                    _grid[data.Position.X, data.Position.Y].Explored = data.Explored;
                    _grid[data.Position.X, data.Position.Y].ExploredPrevLife = data.ExploredPrevLife;
                    _grid[data.Position.X, data.Position.Y].MarkerIndex = data.MarkerIndex;
                }
            }
        }
    }

    public void SaveWorldMapData()
    {
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                if (_grid[x, y].Dirty)
                {
                    // Updates an existing saved model in place or adds a new one built from the
                    // cell, then clears Dirty so each change is written once.
                    SaveData.MapCoordModel model = SaveData.GetMapCoordModel(_worldName, x, y);
                    if (model != null)
                    {
                        model.Revealed = _grid[x, y].Revealed;
                        model.Explored = _grid[x, y].Explored;
                        model.ExploredPrevLife = _grid[x, y].ExploredPrevLife;
                        model.MarkerIndex = _grid[x, y].MarkerIndex;
                    }
                    else
                    {
                        model = new SaveData.MapCoordModel(_grid[x, y]);
                        SaveData.AddMapCoordModel(_worldName, model);
                    }
                    _grid[x, y].Dirty = false;
                }
            }
        }
    }

    public void SaveExploredPrevLifeValues()
    {
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                if (_grid[x, y].MarkerIndex != 0 ||
                    _grid[x, y].ExploredPrevLife)
                {
                    // Cells with a marker or the prev-life flag are written. An existing model
                    // keeps its saved Revealed and Explored values, and a new one gets both set to
                    // false. Dirty is left as it was.
                    SaveData.MapCoordModel model = SaveData.GetMapCoordModel(_worldName, x, y);
                    if (model != null)
                    {
                        model.ExploredPrevLife = _grid[x, y].ExploredPrevLife;
                        model.MarkerIndex = _grid[x, y].MarkerIndex;
                    }
                    else
                    {
                        model = new SaveData.MapCoordModel(_grid[x, y]);
                        model.Revealed = false;
                        model.Explored = false;

                        SaveData.AddMapCoordModel(_worldName, model);
                    }
                }
            }
        }
    }
}
