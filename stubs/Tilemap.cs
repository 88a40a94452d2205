// Stand-in for Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a grid of uint tile data
// from the origin that grows as tiles are set; there is nothing to draw.
using System;
using System.Collections.Generic;

namespace CreativeSpore.SuperTilemapEditor
{
    public struct TileData
    {
        public int tileId;
        public int brushId;

        // This stand-in's layout: tile id in the low 16 bits, brush id in the next 12.
        public TileData(uint tileData)
        {
            tileId = (int)(tileData & 0xFFFF);
            brushId = (int)(tileData >> 16 & 0xFFF);
        }
    }

    public class Tilemap : UnityEngine.MonoBehaviour
    {
        public const uint Empty = uint.MaxValue;
        readonly Dictionary<(int, int), uint> tiles = new Dictionary<(int, int), uint>();

        public int GridWidth { get; private set; }
        public int GridHeight { get; private set; }

        // An unset tile reads as Empty.
        public uint GetTileData(int gridX, int gridY)
        {
            uint tileData;
            return tiles.TryGetValue((gridX, gridY), out tileData) ? tileData : Empty;
        }

        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            tiles[(gridX, gridY)] = tileData;
            GridWidth = Math.Max(GridWidth, gridX + 1);
            GridHeight = Math.Max(GridHeight, gridY + 1);
        }

        public void UpdateMesh()
        {
        }
    }
}
