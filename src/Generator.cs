/*
 * Stamps tile patterns onto a SuperTilemapEditor map. Do runs each configured pattern in turn and
 * rebuilds the mesh once at the end. For each pattern, the map is scanned row by row. A cell is a
 * candidate when it matches the pattern's anchor tile, lies at least reservedRadius from every
 * reserved point, and lies at least radius from earlier placements of the same pattern. The whole
 * pattern must also fit and match, and a random roll must pass. The replacement tiles are written
 * straight into the map, so cells scanned later see the tiles already changed.
 */
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public class Generator : MonoBehaviour
{
    [System.Serializable]
    public class PatternInfo
    {
        public Pattern pattern;
        [Range(0f, 1f)]
        public float propability = 0.15f;
    }

    public Tilemap tilemap;
    public uint[] backup;
    public List<Vector2> reservedPoints;
    public PatternInfo[] patterns;
    /// <summary>
    /// Tile id that acts as a wildcard: on the map it matches any pattern tile, and in tileIdsAfter
    /// it leaves the map tile unchanged.
    /// </summary>
    public int resumeId = -1;

    public void Do()
    {
        foreach (PatternInfo patternInfo in patterns)
        {
            FindPatternWithDelayChange(patternInfo, tilemap);
        }
        tilemap.UpdateMesh();
    }

    public void FindPatternWithDelayChange(PatternInfo patternInfo, Tilemap map)
    {
        List<Vector2> patternPositions = new List<Vector2>();
        Pattern pattern = patternInfo.pattern;
        float propability = patternInfo.propability;
        // Anchor is the first entry of the last stored pattern row, because the stored rows run
        // top-down while map rows grow upward; for a 3x2 pattern this is index 3.
        TileData patternTileData = new TileData(pattern.tileIdsBefore[pattern.x * (pattern.y - 1)]);
        for (int i = 0; i < map.GridHeight; i++)
        {
            for (int j = 0; j < map.GridWidth; j++)
            {
                TileData tileData = new TileData(map.GetTileData(j, i));
                // Same three-way match rule as CheckPattern: a wildcard cell; two brushed tiles
                // that share tileId or brushId; or two unbrushed tiles with equal tileId.
                if ((tileData.tileId == resumeId) || ((tileData.brushId != 0)&&(patternTileData.brushId != 0)&&((tileData.tileId == patternTileData.tileId) || (tileData.brushId == patternTileData.brushId))) || (tileData.brushId == 0) && (patternTileData.brushId == 0) && (tileData.tileId == patternTileData.tileId))
                    if (CheckDistance(new Vector2(j, i), pattern.reservedRadius, reservedPoints.ToArray()))
                        if (CheckDistance(new Vector2(j, i), pattern.radius, patternPositions.ToArray()))
                            if (CheckPattern(j, i, map, pattern) && Random.value < propability)
                            {
                                ChangePattern(j, i, map, pattern);
                                patternPositions.Add(new Vector2(j, i));
                            }
            }
        }

    }


    /// <summary>
    /// Returns false if any listed position is closer than distance; an empty list always passes.
    /// </summary>
    public bool CheckDistance(Vector2 current, float distance, Vector2[] positions)
    {
        foreach (Vector2 pos in positions)
            if (Vector2.Distance(current, pos) < distance)
                return false;
        return true;
    }

    bool CheckPattern(int x, int y, Tilemap map, Pattern pattern)
    {
        for (int i = 0; i < pattern.y; i++)
        {
            for (int j = 0; j < pattern.x; j++)
            {
                // A pattern that would extend past the right or top edge of the grid never
                // matches.
                if ((x + j >= map.GridWidth) || (y + i >= map.GridHeight))
                    return false;
                TileData tileData = new TileData(map.GetTileData(x + j, y + i)),
                    patternTileData = new TileData(pattern.tileIdsBefore[pattern.x * (pattern.y - i - 1) + j]);
                if (tileData.tileId == resumeId)
                    continue;
                if ((tileData.brushId != 0) && (patternTileData.brushId != 0) && ((tileData.tileId == patternTileData.tileId) || (tileData.brushId == patternTileData.brushId)))
                    continue;
                if ((tileData.brushId == 0) && (patternTileData.brushId == 0) && (tileData.tileId == patternTileData.tileId))
                    continue;

                return false;
            }
        }
        return true;
    }


    void ChangePattern(int x, int y, Tilemap map, Pattern pattern)
    {
        for (int i = 0; i < pattern.y; i++)
        {
            for (int j = 0; j < pattern.x; j++)
            {
                // After-tiles equal to resumeId are skipped, so only the non-wildcard cells
                // overwrite the map.
                if (new TileData(pattern.tileIdsAfter[pattern.x * (pattern.y - i - 1) + j]).tileId == resumeId)
                    continue;
                map.SetTileData(x + j, y + i, pattern.tileIdsAfter[pattern.x * (pattern.y - i - 1) + j]);
            }
        }
    }
}
