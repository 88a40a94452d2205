/*
 * Tests level generation, the pattern generator's tile decoration and level lookup by Id. Each
 * test starts from a cleared Engine and a seeded Random, which are shared global state, so the
 * assembly attribute turns off parallel test runs. Generated takes a seed to a finished level.
 * CellAt and AssertThreeFloorCells turn the pattern generator's reserved points back into map
 * cells and check them.
 */
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this clears the Engine before each one.
    /// </summary>
    public LevelTests()
    {
        Engine.Clear();
    }

    // Core.Start builds the level; with sizes given, builder mode's Generate does.
    static Core Generated(int seed, int x = 0, int y = 0)
    {
        // Clearing here as well lets a test call Generated in a loop and get a fresh engine for
        // each seed.
        Engine.Clear();
        // Seeding Unity's Random before the level exists makes a given seed rebuild the same
        // layout.
        Random.InitState(seed);
        Core core = Program.Level(new GameObject("Start").transform);
        // These fields must be set before Engine.Step runs Start. The builder-mode test shows that
        // with builder on, Start leaves the map null, so Generate has to follow.
        core.builder = x > 0;
        core.x = x;
        core.y = y;
        Engine.Step(1);
        if (core.builder)
        {
            core.Generate();
        }
        return core;
    }

    static Cell CellAt(Core core, Vector2 point)
    {
        // Turns a world point into map indices by dividing by the cell size and truncating. For
        // example, with CellSizeX 4, a point at x 9.5 gives (int)2.375 = column 2.
        return core.generantor.GetMap()[(int)(point.x / core.generantor.CellSizeX), (int)(point.y / core.generantor.CellSizeY)];
    }

    static void AssertThreeFloorCells(Core core)
    {
        List<Vector2> points = core.patternGenerator.reservedPoints;
        // Three distinct cells means no two reserved points, such as key and door, share a cell.
        Assert.Equal(3, points.Select(p => CellAt(core, p)).Distinct().Count());
        // Each reserved cell must be empty and have a wall cell below it, so every point stands on
        // a floor.
        Assert.All(points, p => Assert.True(CellAt(core, p).Type == (int)Blocks.empty && CellAt(core, p).Down.Type == (int)Blocks.wall));
    }

    [Fact]
    public void StartBuildsTheMazeAndPlacesStartKeyAndDoor()
    {
        for (int seed = 1; seed <= 4; seed++)
        {
            Core core = Generated(seed);
            MapGenerator map = core.generantor;
            // The reserved points must be exactly start, key and door, in that order.
            Assert.Equal(new Vector2[] { core.startPosition.position, core.key.position, core.door.position }, core.patternGenerator.reservedPoints);
            AssertThreeFloorCells(core);
            // Takes the key's height above the bottom of its cell. With CellSizeY 4 and y 8.75,
            // (int)(8.75 / 4) = 2 and 2 * 4 = 8, which leaves 0.75. The comparison is to 3 decimal
            // places.
            Assert.Equal(0.75f, core.key.position.y - (int)(core.key.position.y / map.CellSizeY) * map.CellSizeY, 3);
            Tilemap tilemap = core.patternGenerator.tilemap;
            // Scans every tile of the pattern tilemap for at least one Grass tile, which shows
            // that decoration ran.
            Assert.Contains(Program.Grass, Enumerable.Range(0, tilemap.GridWidth).SelectMany(x => Enumerable.Range(0, tilemap.GridHeight).Select(y => tilemap.GetTileData(x, y))));
            // The background is scaled to the map's world size (cell count times cell size on each
            // axis), with z at 1.
            Assert.Equal(new Vector3(map.MapSizeX * map.CellSizeX, map.MapSizeY * map.CellSizeY, 1), map.background.localScale);
        }
    }

    [Fact]
    public void DoorNeverTakesTheKeyCellOnATightMap()
    {
        // A 7 by 7 builder map leaves little room, so twenty seeds are tried to hit the tight
        // cases.
        for (int seed = 1; seed <= 20; seed++)
        {
            AssertThreeFloorCells(Generated(seed, 7, 7));
        }
    }

    [Fact]
    public void BuilderModeSizesTheMapFromXAndYAndStartGeneratesNothing()
    {
        Core core = Program.Level(new GameObject("Start").transform);
        core.builder = true;
        core.x = 16;
        core.y = 11;
        Engine.Step(1);
        // With builder on, the Start run by this step builds no map, so GetMap is still null.
        Assert.Null(core.generantor.GetMap());

        core.Generate();
        // Generate with x 16 and y 11 gives 15 columns and 11 rows.
        Assert.Equal(15, core.generantor.GetMap().GetLength(0));
        Assert.Equal(11, core.generantor.GetMap().GetLength(1));
    }

    static string Row(Tilemap tilemap, int y)
    {
        // Renders one row as text. Each tile's data is looked up in the list Grass, 1, Keep, Empty
        // and mapped by index to g, #, k or the dot. Any other tile gives IndexOf -1, which throws
        // when indexing the string, so the test fails.
        return new string(Enumerable.Range(0, tilemap.GridWidth).Select(x => "g#k."[new[] { Program.Grass, 1u, (uint)Program.Keep, Tilemap.Empty }.ToList().IndexOf(tilemap.GetTileData(x, y))]).ToArray());
    }

    [Fact]
    public void PatternsDecorateAwayFromMatchesReservedPointsAndEdges()
    {
        // The level is built only for its pattern generator; the tilemap is then filled by hand.
        Generator generator = Program.Level(null).patternGenerator;
        Tilemap tilemap = generator.tilemap;
        // Row 0 is twelve tiles of 1 with Keep at x 3. Row 1 is empty except for a tile 1 at x 11.
        for (int x = 0; x < 12; x++)
        {
            tilemap.SetTileData(x, 0, x == 3 ? (uint)Program.Keep : 1);
            tilemap.SetTileData(x, 1, x == 11 ? 1 : Tilemap.Empty);
        }
        generator.reservedPoints.Add(new Vector2(9, 0));

        generator.Do();

        // Grass lands only at x 0, 3 and 6: none at the reserved x 9 and none at x 10, next to the
        // filled x 11. Row 0 is left unchanged.
        Assert.Equal("g..g..g....#", Row(tilemap, 1));
        Assert.Equal("###k########", Row(tilemap, 0));
        // Do adds no rows above the decorated one.
        Assert.Equal(2, tilemap.GridHeight);
    }

    [Fact]
    public void FindLevelDataByIdReturnsTheLevelOrNull()
    {
        Data data = new Data();
        data.Levels.Add(new LevelData { Id = 1 });
        data.Levels.Add(new LevelData { Id = 2 });
        // The lookup matches on Id, not on list position: Id 2 sits at index 1, and the absent Id
        // 3 gives null rather than throwing.
        Assert.Same(data.Levels[1], data.FindLevelDataById(2));
        Assert.Null(data.FindLevelDataById(3));
    }
}
