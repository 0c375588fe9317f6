/*
 * Converts between grid cells, tilemap-local positions and world positions. A cell's position is
 * its centre, at (grid + 0.5) times the cell size; for example, cell (2,3) with cell size (1,1) is
 * at (2.5,3.5). The mouse helpers go from screen to world through the camera, then into the
 * tilemap's local space, then to grid coordinates.
 */
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public static class TilemapUtils
    {
        public static Vector3 GetGridWorldPos(Tilemap tilemap, int gridX, int gridY)
        {
            // TransformPoint applies the tilemap's position, rotation and scale, so the result is
            // in world space.
            return tilemap.transform.TransformPoint(new Vector2((gridX + 0.5f) * tilemap.CellSize.x, (gridY + 0.5f) * tilemap.CellSize.y));
        }

        public static Vector3 GetGridWorldPos(int gridX, int gridY, Vector2 cellSize)
        {
            // Applies no transform, so the result is the cell centre in the tilemap's local space.
            return new Vector2((gridX + 0.5f) * cellSize.x, (gridY + 0.5f) * cellSize.y);
        }

        public static int GetGridX(Tilemap tilemap, Vector2 locPosition)
        {
            return BrushUtil.GetGridX(locPosition, tilemap.CellSize);
        }

        public static int GetGridY(Tilemap tilemap, Vector2 locPosition)
        {
            return BrushUtil.GetGridY(locPosition, tilemap.CellSize);
        }

        public static int GetMouseGridX(Tilemap tilemap, Camera camera)
        {
            // Conversion to Vector2 drops the z value that ScreenToWorldPoint returns.
            Vector2 vMouseWorldPos = camera.ScreenToWorldPoint(Input.mousePosition);
            return GetGridX(tilemap, tilemap.transform.InverseTransformPoint(vMouseWorldPos));
        }

        public static int GetMouseGridY(Tilemap tilemap, Camera camera)
        {
            Vector2 vMouseWorldPos = camera.ScreenToWorldPoint(Input.mousePosition);
            return GetGridY(tilemap, tilemap.transform.InverseTransformPoint(vMouseWorldPos));
        }
    }
}
