using UnityEngine;

/// <summary>
/// Draws a grid of tiles as one mesh, each tile showing a cell of the material's sprite sheet.
/// Cells are numbered row by row from the sheet's top left; tile (x, y) covers TileRenderSize
/// square units from (x, y) × TileRenderSize in local space.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TileRenderer : MonoBehaviour
{
    public float TileRenderSize = 16f;
    public int SheetColumns = 4;
    public int SheetRows = 4;

    private Mesh _mesh;
    private Vector2[] _uvs;
    private int _height;

    public void CreateMapWithGrid(int[,] spriteIndices)
    {
        int width = spriteIndices.GetLength(0);
        _height = spriteIndices.GetLength(1);
        var vertices = new Vector3[width * _height * 4];
        var triangles = new int[width * _height * 6];
        _uvs = new Vector2[vertices.Length];

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < _height; y++)
            {
                int tile = x * _height + y, v = tile * 4, t = tile * 6;
                vertices[v] = new Vector3(x, y) * TileRenderSize;
                vertices[v + 1] = new Vector3(x + 1, y) * TileRenderSize;
                vertices[v + 2] = new Vector3(x, y + 1) * TileRenderSize;
                vertices[v + 3] = new Vector3(x + 1, y + 1) * TileRenderSize;
                // Two clockwise triangles: bottom-left, top-left, bottom-right and bottom-right,
                // top-left, top-right.
                triangles[t] = v;
                triangles[t + 1] = triangles[t + 4] = v + 2;
                triangles[t + 2] = triangles[t + 3] = v + 1;
                triangles[t + 5] = v + 3;
                setTileUVs(tile, spriteIndices[x, y]);
            }
        }

        _mesh = new Mesh();
        _mesh.vertices = vertices;
        _mesh.uv = _uvs;
        _mesh.triangles = triangles;
        GetComponent<MeshFilter>().mesh = _mesh;
    }

    public void SetSpriteIndexForTile(int x, int y, int index)
    {
        setTileUVs(x * _height + y, index);
        _mesh.uv = _uvs;
    }

    private void setTileUVs(int tile, int index)
    {
        float w = 1f / SheetColumns, h = 1f / SheetRows;
        float u = (index % SheetColumns) * w, v = 1f - (index / SheetColumns + 1) * h;
        int i = tile * 4;
        _uvs[i] = new Vector2(u, v);
        _uvs[i + 1] = new Vector2(u + w, v);
        _uvs[i + 2] = new Vector2(u, v + h);
        _uvs[i + 3] = new Vector2(u + w, v + h);
    }
}
