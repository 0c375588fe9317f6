/*
 * Tests the scripts that run without the game scene: cut-scene part timing, the object pool,
 * platforming speed, facing and probes, and the tile-map flood fill and grid conversions. The
 * assembly attribute below turns off xUnit's parallel runs for every class. Parallel runs are a
 * problem because tests in both files share static state such as Host, Input and Console.Out.
 */
using System;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scripts that need no scene: cut-scene timing, the pool, platforming and the tile-map tools.
/// </summary>
public class ScriptTests
{
    [Fact]
    public void CutscenePartsPlayBackToBack()
    {
        var parts = new[] { new CutscenePart(0, 2), new CutscenePart(1, 3) };
        // Part 0 covers 10 to 12 and part 1 covers 12 to 15. At 13.5 the state is (13.5 - 12) / 3
        // = 0.5.
        Assert.Equal(1, Cutscenes.GetCurrentPart(10, 13.5f, parts, out float state, out bool finished).Tag);
        Assert.Equal((0.5f, false), (state, finished));
        // Exactly at 12, part 0 is still returned, with a state of 1, so a boundary belongs to the
        // part that is ending.
        Assert.Equal(0, Cutscenes.GetCurrentPart(10, 12, parts, out state, out finished).Tag);
        Assert.Equal(1f, state);
        Assert.Null(Cutscenes.GetCurrentPart(10, 15.5f, parts, out state, out finished));
        Assert.True(finished);

        var intro = new Intro { P1Duration = 1, P2Duration = 1, P3Duration = 1 };
        // Three parts of 1 last 3 in total: at 2.5 the intro is unfinished, and at 3.5 it is
        // finished.
        intro.Play(0, 2.5f, out finished);
        Assert.False(finished);
        intro.Play(0, 3.5f, out finished);
        Assert.True(finished);
    }

    [Fact]
    public void PoolGrowsReusesAndThrowsWhenEmptyWithNoIncrement()
    {
        int created = 0;
        var pool = new Pool<object>(1, 2, () => { created++; return new object(); });
        var first = pool.GetObject();
        pool.GetObject();
        // One object is made up front. The second request finds the pool empty and grows it by 2,
        // giving 3 created.
        Assert.Equal(3, created);
        pool.GetObject();
        pool.RecycleObject(first);
        // The third request used the spare object. The recycled first object is then handed back
        // without a new one being made.
        Assert.Same(first, pool.GetObject());
        Assert.Equal(3, created);

        var fixedPool = new Pool<object>(0, 0, () => new object());
        // An empty pool with an increment of 0 cannot grow and throws.
        Assert.Throws<InvalidOperationException>(() => fixedPool.GetObject());
    }

    [Fact]
    public void MoveAcceleratesCapsAndDeceleratesToZero()
    {
        // Speed 1 plus 0.5 times 1 gives 1.5. In the next check, -4.8 - 0.5 is capped at -5.
        Assert.Equal(1.5f, Platforming.Move(1, 1, 5, 0.5f, 1));
        Assert.Equal(-5f, Platforming.Move(-1, -4.8f, 5, 0.5f, 1));
        Assert.Equal(4f, Platforming.Move(0, 5, 5, 0.5f, 1));
        // With no input the speed falls toward zero from either sign and stops at 0 rather than
        // crossing it.
        Assert.Equal(0f, Platforming.Move(0, 2, 5, 0.5f, 3));
        Assert.Equal(0f, Platforming.Move(0, -2, 5, 0.5f, 3));
    }

    [Fact]
    public void ProbeFindsOnlyCollidersOnTheMaskedLayer()
    {
        Transform wall = null;
        Host.Load("Probe", () =>
        {
            // The default 1 x 1 box at x 3 spans 2.5 to 3.5.
            var go = new GameObject("Wall") { layer = LayerMask.NameToLayer("Bounds") };
            go.transform.position = new Vector3(3, 0);
            go.AddComponent<BoxCollider2D>();
            wall = go.transform;
        });
        var bounds = LayerMask.GetMask("Bounds");
        // The third argument shifts the line by 0.1: 2.45 becomes 2.55, which is inside the box.
        // 2.3 becomes 2.4, which misses. A null mask still hits the wall.
        Assert.Same(wall, Platforming.Probe(new Vector3(2.45f, 1), new Vector3(2.45f, -1), new Vector3(0.1f, 0), bounds));
        Assert.Same(wall, Platforming.Probe(new Vector3(2.45f, 1), new Vector3(2.45f, -1), new Vector3(0.1f, 0), null));
        Assert.Null(Platforming.Probe(new Vector3(2.3f, 1), new Vector3(2.3f, -1), new Vector3(0.1f, 0), bounds));
        // A mask of only Default leaves out the Bounds layer, so the wall is skipped.
        Assert.Null(Platforming.Probe(new Vector3(2.45f, 1), new Vector3(2.45f, -1), new Vector3(0.1f, 0), LayerMask.GetMask("Default")));
    }

    [Fact]
    public void DirectionFlipsWithSpeedAndHoldsAtRest()
    {
        var target = new GameObject("Target").transform;
        Platforming.DoUpdateDirection(-2, target);
        Assert.Equal(-1f, target.localScale.x);
        // A speed of 0 keeps the last facing.
        Platforming.DoUpdateDirection(0, target);
        Assert.Equal(-1f, target.localScale.x);
        Platforming.DoUpdateDirection(3, target);
        Assert.Equal(1f, target.localScale.x);
    }

    /// <summary>
    /// A 4 x 3 map: a region of tile data 1 in the left three columns, walled by 2 in the right one.
    /// </summary>
    private static Tilemap Map(uint region)
    {
        var map = new GameObject("Map").AddComponent<Tilemap>();
        for (int x = 0; x < 4; x++)
            for (int y = 0; y < 3; y++)
                map.SetTileData(x, y, x == 3 ? 2u : region);
        return map;
    }

    [Fact]
    public void FloodFillPaintsTheMatchingRegionByTileData()
    {
        var map = Map(1);
        map.SetTileData(1, 1, 3);
        // The point (0.5, 0.5) is cell (0, 0). The isolated 3 and the column of 2 stay untouched,
        // and reading off the map gives 0.
        TilemapDrawingUtils.FloodFill(map, new Vector2(0.5f, 0.5f), 7);
        Assert.Equal(7u, map.GetTileData(2, 2));
        Assert.Equal(3u, map.GetTileData(1, 1));
        Assert.Equal(2u, map.GetTileData(3, 0));
        Assert.Equal(0u, map.GetTileData(-1, 0));
    }

    [Fact]
    public void FloodFillByBrushIdJoinsTilesOfOneBrush()
    {
        var map = Map(0x10001);
        map.SetTileData(1, 1, 0x10005);
        // 0x10001 and 0x10005 differ only in their low 16 bits, and both are filled, while the
        // column of 2 stays unchanged.
        TilemapDrawingUtils.FloodFill(map, 0, 0, 0x20001);
        Assert.Equal(0x20001u, map.GetTileData(1, 1));
        Assert.Equal(0x20001u, map.GetTileData(2, 2));
        Assert.Equal(2u, map.GetTileData(3, 1));
    }

    [Fact]
    public void FloodFillPreviewLeavesTheMapAndHonoursBoundsAndMaxPoints()
    {
        var map = Map(1);
        map.CellSize = new Vector2(0.5f, 0.5f);
        var points = new List<Vector2>();
        // With cells of 0.5, the point (0.2, 0.2) lies in cell (0, 0). The 3 x 3 region yields 9
        // points, and the map keeps its data.
        TilemapDrawingUtils.FloodFillPreview(map, new Vector2(0.2f, 0.2f), 7, points);
        Assert.Equal(9, points.Count);
        Assert.Contains(new Vector2(1, 0.5f), points);
        Assert.Equal(1u, map.GetTileData(0, 0));

        points.Clear();
        // Column 4 is off the map, so nothing is added. The last argument caps the count at 4.
        TilemapDrawingUtils.FloodFillPreview(map, 4, 0, 7, points);
        Assert.Empty(points);
        TilemapDrawingUtils.FloodFillPreview(map, 0, 0, 7, points, 4);
        Assert.Equal(4, points.Count);
    }

    [Fact]
    public void CellCentreAndCellOfAPoint()
    {
        var map = new GameObject("Map").AddComponent<Tilemap>();
        map.transform.position = new Vector3(10, 0);
        map.CellSize = new Vector2(2, 1);
        var centre = TilemapUtils.GetGridWorldPos(map, 2, 3);
        // Centre of cell (2, 3): 10 + 2 × 2 + 1 = 15 and 3 × 1 + 0.5 = 3.5.
        Assert.Equal((15f, 3.5f), (centre.x, centre.y));
        // The map's offset of 10 is not applied here: 2.5 / 2 floors to 1.
        Assert.Equal(1, TilemapUtils.GetGridX(map, new Vector2(2.5f, 0)));
        // -0.5 floors to -1 rather than truncating to 0.
        Assert.Equal(-1, TilemapUtils.GetGridY(map, new Vector2(0, -0.5f)));
    }
}
