/*
 * Breadth-first flood fill over a tilemap's grid, using a LinkedList as a first-in first-out
 * queue. Two cells match when they have the same brush id, if the start cell has a nonzero brush
 * id, and otherwise when their raw tile data is identical. FloodFill writes tileData into every
 * four-connected matching cell. FloodFillPreview walks the same region without writing and
 * collects cell positions scaled by cell size. The Vector2 overloads convert a local position to
 * grid coordinates through BrushUtil first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public static class TilemapDrawingUtils
    {
        /// <summary>
        /// Seconds of real time after which FloodFill empties its queue, leaving the region partly
        /// filled.
        /// </summary>
        public const float k_timeToAbortFloodFill = 5f;

        private struct Point
        {
            public int X;
            public int Y;
            public Point(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        public static void FloodFill(Tilemap tilemap, Vector2 vLocalPos, uint tileData)
        {
            int gridX = BrushUtil.GetGridX(vLocalPos, tilemap.CellSize);
            int gridY = BrushUtil.GetGridY(vLocalPos, tilemap.CellSize);
            FloodFill(tilemap, gridX, gridY, tileData);
        }

        public static void FloodFill( Tilemap tilemap, int gridX, int gridY, uint tileData )
        {
            float fTimeBegin = Time.realtimeSinceStartup;

            LinkedList<Point> pointsQueue = new LinkedList<Point>();
            uint tileDataToReplace = tilemap.GetTileData(gridX, gridY);
            // The start cell is written whether or not the fill goes on.
            tilemap.SetTileData(gridX, gridY, tileData);
            bool isFloodFillByBrushId = Tileset.GetBrushIdFromTileData(tileDataToReplace) != 0;
            // FloodFill keeps no visited set. A cell counts as done once its new data no longer
            // matches, so a fill whose new data still matches the old would enqueue the same cells
            // again forever; this check skips that case.
            if (isFloodFillByBrushId
                ? Tileset.GetBrushIdFromTileData(tileDataToReplace) != Tileset.GetBrushIdFromTileData(tileData)
                : tileDataToReplace != tileData
            ){                
                pointsQueue.AddLast(new Point(gridX, gridY));
                while (pointsQueue.Count > 0)
                {
                    Point currPoint = pointsQueue.First.Value;
                    pointsQueue.RemoveFirst();

                    Point[] neightbours = new Point[]{
                        new Point(0, -1), new Point(0, +1), new Point(-1, 0), new Point(+1, 0)
                    };

                    foreach( Point t in neightbours)
                    {
                        Point neightbour = new Point(currPoint.X + t.X, currPoint.Y + t.Y);
                        uint neightbourTileData = tilemap.GetTileData(neightbour.X, neightbour.Y);
                        if (neightbour.X >= tilemap.MinGridX && neightbour.X <= tilemap.MaxGridX
                            && neightbour.Y >= tilemap.MinGridY && neightbour.Y <= tilemap.MaxGridY
                            && (isFloodFillByBrushId
                                ? (Tileset.GetBrushIdFromTileData(tileDataToReplace) == Tileset.GetBrushIdFromTileData(neightbourTileData))
                                : tileDataToReplace == neightbourTileData
                            )
                        ){
                            pointsQueue.AddLast(neightbour);
                            // Writing at enqueue time marks the cell as done straight away, so a
                            // neighbour reached from two sides is queued only once.
                            tilemap.SetTileData(neightbour.X, neightbour.Y, tileData);
                        }
                    }

                    // Measured from realtimeSinceStartup, so the limit holds even when the game's
                    // time scale is changed.
                    float fExecutionTime = Time.realtimeSinceStartup - fTimeBegin;
                    if (fExecutionTime > k_timeToAbortFloodFill)
                    {
                        pointsQueue.Clear(); // abort flood fill
                    }
                }
            }
        }

        public static void FloodFillPreview(Tilemap tilemap, Vector2 vLocalPos, uint tileData, List<Vector2> outFilledPoints, uint maxPoints = uint.MaxValue)
        {
            int mouseGridX = BrushUtil.GetGridX(vLocalPos, tilemap.CellSize);
            int mouseGridY = BrushUtil.GetGridY(vLocalPos, tilemap.CellSize);
            FloodFillPreview(tilemap,mouseGridX,mouseGridY, tileData, outFilledPoints, maxPoints);
        }

        /// <summary>
        /// Read-only version of FloodFill. It appends matching cells to outFilledPoints until the
        /// region is exhausted or the list holds maxPoints entries. The list is not cleared first,
        /// and entries already in it count toward maxPoints.
        /// </summary>
        public static void FloodFillPreview(Tilemap tilemap, int gridX, int gridY, uint tileData, List<Vector2> outFilledPoints, uint maxPoints = uint.MaxValue)
        {
            // A start cell outside the bounds adds nothing and returns, which also keeps the
            // matrix index below in range.
            if (gridX < tilemap.MinGridX || gridX > tilemap.MaxGridX || gridY < tilemap.MinGridY || gridY > tilemap.MaxGridY)
            {
                return;
            }

            // Visited flags, needed here because the preview never writes to the tilemap. The
            // index is the row offset from MinGridY times GridWidth plus the column offset from
            // MinGridX. For example, with MinGridX -2, MinGridY -1 and width 5, cell (0,1) maps to
            // 2*5+2 = 12.
            var arrFilledMatrix = new bool[tilemap.GridWidth * tilemap.GridHeight];

            LinkedList<Point> pointsQueue = new LinkedList<Point>();
            uint tileDataToReplace = tilemap.GetTileData(gridX, gridY);
            // Positions are grid coordinates scaled by CellSize; for example, cell (3,2) with cell
            // size (0.5,0.5) gives (1.5,1). The start cell is added even when the check below ends
            // the walk.
            outFilledPoints.Add(Vector2.Scale(new Vector2(gridX, gridY), tilemap.CellSize));
            arrFilledMatrix[(gridY - tilemap.MinGridY) * tilemap.GridWidth + (gridX - tilemap.MinGridX)] = true;

            bool isFloodFillByBrushId = Tileset.GetBrushIdFromTileData(tileDataToReplace) != 0;
            if (isFloodFillByBrushId
                ? Tileset.GetBrushIdFromTileData(tileDataToReplace) != Tileset.GetBrushIdFromTileData(tileData)
                : tileDataToReplace != tileData
                )
            {
                pointsQueue.AddLast(new Point(gridX, gridY));
                while (pointsQueue.Count > 0)
                {
                    Point currPoint = pointsQueue.First.Value;
                    pointsQueue.RemoveFirst();

                    Point[] neighbours = new Point[]{
                        new Point(0, -1), new Point(0, +1), new Point(-1, 0), new Point(+1, 0)
                    };

                    foreach( Point t in neighbours)
                    {
                        Point neighbour = new Point(currPoint.X + t.X, currPoint.Y + t.Y);

                        if (neighbour.X >= tilemap.MinGridX && neighbour.X <= tilemap.MaxGridX
                            && neighbour.Y >= tilemap.MinGridY && neighbour.Y <= tilemap.MaxGridY
                            && !arrFilledMatrix[(neighbour.Y - tilemap.MinGridY) * tilemap.GridWidth + (neighbour.X - tilemap.MinGridX)]
                        ){
                            uint neighbourTileData = tilemap.GetTileData(neighbour.X, neighbour.Y);
                            if (isFloodFillByBrushId
                            ? (Tileset.GetBrushIdFromTileData(tileDataToReplace) == Tileset.GetBrushIdFromTileData(neighbourTileData))
                            : (tileDataToReplace == neighbourTileData)
                            ) {
                                pointsQueue.AddLast(neighbour);
                                arrFilledMatrix[(neighbour.Y - tilemap.MinGridY) * tilemap.GridWidth + (neighbour.X - tilemap.MinGridX)] = true;
                                outFilledPoints.Add(Vector2.Scale(new Vector2(neighbour.X, neighbour.Y), tilemap.CellSize));
                                // The count is compared with a uint, so the default uint.MaxValue
                                // sets no practical limit.
                                if (outFilledPoints.Count >= maxPoints)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
