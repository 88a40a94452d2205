/*
 * Builds a level by picking a maze size and having the map generator build it. Start, key and door
 * then go on empty cells that stand on a wall, each chosen farther than a set gap from the one
 * before. Their world positions go into patternGenerator.reservedPoints before Do runs, and the
 * background is refreshed last. In builder mode, Start skips Generate, and the x and y fields set
 * the size.
 */
using UnityEngine;
using System.Collections.Generic;

public class Core : MonoBehaviour
{
    public bool builder;
    public MapGenerator generantor;
    public Generator patternGenerator;

    public Transform key;
    public Transform door;
    public Transform startPosition;

    public int x;
    public int y;

    void Start()
    {
        if (!builder)
        {
            Generate();
        }
    }

    public void Generate()
    {
        int xt;
        int yt;

        if(!builder)
        {
            xt = Random.Range(6, 9);
            yt = Random.Range(6, 8);
        }else
        {
            // Builder sizes become half-counts: x = 15 gives xt = 7, rebuilt below as 2*7+1 = 15,
            // and an even x = 16 also ends at 15.
            xt = (x - 1) / 2;
            yt = (y - 1) / 2;
        }

        generantor.MapSizeX = xt * 2 + 1;
        generantor.MapSizeY = yt * 2 + 1;

        // The integer Random.Range excludes its upper end, and doubling keeps the start on an even
        // cell index.
        generantor.StartX = Random.Range(generantor.RectOffsetSize, xt - generantor.RectOffsetSize) * 2;
        generantor.StartY = Random.Range(generantor.RectOffsetSize, yt - generantor.RectOffsetSize) * 2;

        generantor.Generate();

        List<Vector2> points = GetAvaliblePoints();

        int idstart = Random.Range(0, points.Count);
        Vector2 realStart = points[idstart];
        points.RemoveAt(idstart);

        Vector2 startPoint = new Vector2(realStart.x * generantor.CellSizeX + generantor.CellSizeX / 2f, realStart.y * generantor.CellSizeY);
        startPosition.position = startPoint;
        patternGenerator.reservedPoints.Add(startPoint);

        // The gap is in cell units; xt = 7 and yt = 6 give 13/3, about 4.33 cells.
        Vector2 keyPoint = PointAtDistance(realStart, (xt + yt) / 3f, ref points);

        // Cell indices become world positions through the cell size, centred across the cell; the
        // key sits 0.75 higher than start and door.
        Vector2 keyPosition = new Vector2(keyPoint.x * generantor.CellSizeX + generantor.CellSizeX / 2f, keyPoint.y * generantor.CellSizeY + 0.75f);
        key.position = keyPosition;
        patternGenerator.reservedPoints.Add(keyPosition);

        Vector2 doorPoint = PointAtDistance(keyPoint, (xt + yt) / 3f, ref points);

        Vector2 doorPosition = new Vector2(doorPoint.x * generantor.CellSizeX + generantor.CellSizeX / 2f, doorPoint.y * generantor.CellSizeY);
        door.position = doorPosition;
        patternGenerator.reservedPoints.Add(doorPosition);

        patternGenerator.Do();
        generantor.UpdateBackground();
    }

    Vector2 PointAtDistance(Vector2 cur, float distance, ref List<Vector2> points)
    {
        // Keeps only points strictly farther than distance from cur, and falls back to any
        // remaining point if none are. The pick is removed from the shared list so later picks
        // cannot reuse it.
        List<Vector2> newpoints = new List<Vector2>();

        foreach(Vector2 p in points)
        {
            if (Vector2.Distance(p, cur) > distance)
            {
                newpoints.Add(p);
            }
        }

        Vector2 retVal;
        int id;
        if (newpoints.Count > 0)
        {
            id = Random.Range(0, newpoints.Count);
            retVal = newpoints[id];
        }
        else
        {
            print("not found");
            id = Random.Range(0, points.Count);
            retVal = points[id];
        }

        points.Remove(retVal);
        return retVal;
    }

    List<Vector2> GetAvaliblePoints()
    {
        Cell[,] cells = generantor.GetMap();
        List<Vector2> points = new List<Vector2>();

        // Cells within RectOffsetSize of the border are skipped; a cell qualifies when empty with
        // a wall as its Down neighbour.
        for (int y = generantor.RectOffsetSize; y < cells.GetLength(1) - generantor.RectOffsetSize; y ++ ) {
            for (int x = generantor.RectOffsetSize; x < cells.GetLength(0) - generantor.RectOffsetSize; x++)
            {
                Cell cell = cells[x, y];
                if (cell.Type == (int)Blocks.empty && cell.Down.Type == (int)Blocks.wall)
                {
                    points.Add(new Vector2(x, y));
                }
            }
        }

        return points;
    }
}
