/*
 * Holds gridded terrain data: integer X, Y and point spacing, height and slope grids, a slope grid
 * per direction, a file-name lookup keyed by direction, and the minimum and maximum of slope and
 * height.
 */
using System;
using System.Collections.Generic;

namespace Gasse20.Model.Terrain
{
    [Serializable]
    public class DigitalTerrainModel
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int PointDistance { get; set; }
        public float[,] TerrainHeight { get; set; }
        public float[,] Slope { get; set; }
        public float[,,] SlopeByDirection { get; set; }
        public float SlopeDirection { get; set; }
        public Dictionary<double, string> SlopeFileByDirection { get; set; }
        public float MinSlope { get; set; }
        public float MaxSlope { get; set; }
        public float MinHeight { get; set; }
        public float MaxHeight { get; set; }
    }
}
