using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

/// <summary>
/// Carves a maze of cells and writes it to the tilemap at the origin, each cell CellSizeX by
/// CellSizeY tiles, cell y upwards.
/// </summary>
public class MapGenerator : MonoBehaviour
{
    public int MapSizeX;
    public int MapSizeY;
    public int StartX;
    public int StartY;
    public int RectOffsetSize = 1;
    public int CellSizeX = 3;
    public int CellSizeY = 3;

    public Tilemap tilemap;
    public uint wallTile = 1;
    public uint emptyTile = Tilemap.Empty;
    public Transform background;

    private Cell[,] map;
    private static readonly (int x, int y)[] steps = { (2, 0), (-2, 0), (0, 2), (0, -2) };

    public void Generate()
    {
        map = new Cell[MapSizeX, MapSizeY];
        for (int x = 0; x < MapSizeX; x++)
        {
            for (int y = 0; y < MapSizeY; y++)
            {
                map[x, y] = new Cell { Type = (int)Blocks.wall, Down = y > 0 ? map[x, y - 1] : null };
            }
        }

        Carve(StartX, StartY);

        for (int x = 0; x < MapSizeX * CellSizeX; x++)
        {
            for (int y = 0; y < MapSizeY * CellSizeY; y++)
            {
                tilemap.SetTileData(x, y, map[x / CellSizeX, y / CellSizeY].Type == (int)Blocks.wall ? wallTile : emptyTile);
            }
        }
    }

    // Depth-first in steps of two, in random order, opening the wall cell in between.
    void Carve(int x, int y)
    {
        map[x, y].Type = (int)Blocks.empty;
        foreach ((int x, int y) step in steps.OrderBy(step => Random.value))
        {
            if (Inside(x + step.x, y + step.y) && map[x + step.x, y + step.y].Type == (int)Blocks.wall)
            {
                map[x + step.x / 2, y + step.y / 2].Type = (int)Blocks.empty;
                Carve(x + step.x, y + step.y);
            }
        }
    }

    // Never into the RectOffsetSize border.
    bool Inside(int x, int y)
    {
        return x >= RectOffsetSize && y >= RectOffsetSize && x < MapSizeX - RectOffsetSize && y < MapSizeY - RectOffsetSize;
    }

    public Cell[,] GetMap()
    {
        return map;
    }

    /// <summary>
    /// Centres the background on the map and scales it to the map's size in tiles.
    /// </summary>
    public void UpdateBackground()
    {
        float width = MapSizeX * CellSizeX, height = MapSizeY * CellSizeY;
        background.position = new Vector3(width / 2, height / 2, 0);
        background.localScale = new Vector3(width, height, 1);
    }
}
