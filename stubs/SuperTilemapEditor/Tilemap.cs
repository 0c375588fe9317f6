// Stands in for the third-party tile-map package (namespace CreativeSpore.SuperTilemapEditor) that
// TilemapUtils and TilemapDrawingUtils call; no registry serves it. Written from those callers only:
// a grid of 32-bit tile data and the brush id within it. Not the real package.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tilemap : MonoBehaviour
    {
        public Vector2 CellSize = new Vector2(1, 1);

        private readonly Dictionary<(int, int), uint> cells = new Dictionary<(int, int), uint>();

        public int MinGridX { get; private set; }
        public int MaxGridX { get; private set; }
        public int MinGridY { get; private set; }
        public int MaxGridY { get; private set; }
        public int GridWidth => MaxGridX - MinGridX + 1;
        public int GridHeight => MaxGridY - MinGridY + 1;

        /// <summary>
        /// An unset cell reads as empty, 0.
        /// </summary>
        public uint GetTileData(int gridX, int gridY)
        {
            return cells.TryGetValue((gridX, gridY), out var data) ? data : 0u;
        }

        /// <summary>
        /// The grid bounds grow to hold every cell written.
        /// </summary>
        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            bool first = cells.Count == 0;
            MinGridX = first ? gridX : Math.Min(MinGridX, gridX);
            MaxGridX = first ? gridX : Math.Max(MaxGridX, gridX);
            MinGridY = first ? gridY : Math.Min(MinGridY, gridY);
            MaxGridY = first ? gridY : Math.Max(MaxGridY, gridY);
            cells[(gridX, gridY)] = tileData;
        }
    }

    public static class BrushUtil
    {
        /// <summary>
        /// The cell that holds the point: cell x spans x * size to (x + 1) * size.
        /// </summary>
        public static int GetGridX(Vector2 localPos, Vector2 cellSize) => Mathf.FloorToInt(localPos.x / cellSize.x);

        public static int GetGridY(Vector2 localPos, Vector2 cellSize) => Mathf.FloorToInt(localPos.y / cellSize.y);
    }

    public static class Tileset
    {
        /// <summary>
        /// Tile data keeps the tile in its low 16 bits and the brush id in its high 16; 0 is no brush.
        /// </summary>
        public static int GetBrushIdFromTileData(uint tileData) => (int)(tileData >> 16);
    }
}
