using System;

/// <summary>
/// Layout of a world as stored in its JSON file (field names are the file's keys): the world's
/// size, its grid spacing and the rectangle of every room, with what the map shows for it.
/// </summary>
public class WorldInfo
{
    [Serializable]
    public class LevelQuad
    {
        public string name;
        public int x, y, width, height;
        public bool save_point;
        public int save_point_id;
        public string save_unlock_key;
        public int map_sprite;
        public int map_color;
        public bool merchant;
        public string music_brush;
    }

    public int width, height;
    public int grid_size;
    public LevelQuad[] level_quads = new LevelQuad[0];

    public WorldInfo(int width, int height, int grid_size)
    {
        this.width = width;
        this.height = height;
        this.grid_size = grid_size;
    }

    /// <summary>
    /// The room with this scene name, or null.
    /// </summary>
    public LevelQuad GetLevelQuad(string roomName)
    {
        return Array.Find(level_quads, q => q.name == roomName);
    }
}
