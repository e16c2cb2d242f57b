/*
 * Checks the static helpers of Gasse20.Calc.Terrain on small made-up rasters: slopes of a tilted
 * plane in the different slope routines, cells above a slope threshold turned into edge cells,
 * polygons and square obstacles, line rasterizing, parallel lines and interpolated heights.
 */
using System;
using System.Linq;
using Gasse20.Model;
using Gasse20.Model.Terrain;
using Xunit;
using Terrain = Gasse20.Calc.Terrain;

namespace Gasse20.Tests
{
    public class TerrainTests
    {
        /// <summary>A plane rising by 0.1 a cell along the first index (X), longer than wide.</summary>
        static float[,] Plane(int width, int height)
        {
            // The height depends only on the first index, so the gradient lies entirely along X.
            float[,] heights = new float[width, height];
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    heights[i, j] = 0.1f * i;
            return heights;
        }

        [Fact]
        public void SlopesOfATiltedPlaneAreItsGradientInTheDirectionAsked()
        {
            float[,] plane = Plane(30, 20);
            // The plane's true slope angle is atan(0.1), about 5.71°.
            double degrees = Math.Atan(0.1) * 180 / Math.PI;

            float[,,] along = Terrain.CalcSlopesNew(plane, 0);
            float[,,] across = Terrain.CalcSlopesNew(plane, 90);
            // CalcSlopesNew gives 10 (100 × 0.1) in component 0 for direction 0, and moves it to
            // component 1 for direction 90.
            Assert.Equal(10, along[10, 10, 0], 3);
            Assert.Equal(0, along[10, 10, 1], 3);
            Assert.Equal(0, across[10, 10, 0], 3);
            Assert.Equal(10, across[10, 10, 1], 3);

            // With the three extra arguments, the first dimension becomes 20 instead of 30 and the
            // inner value stays 10.
            float[,,] framed = Terrain.CalcSlopesNew(plane, 0, 6, 4, 5);
            Assert.Equal(20, framed.GetLength(0));
            Assert.Equal(10, framed[5, 5, 0], 3);

            float[,,] moving = Terrain.CalcSlopes(plane, 0);
            float[,,] turned = Terrain.CalcSlopes(plane, 90);
            // CalcSlopes gives degrees, in the other component and negative, and it also gives 0
            // in component 0 at (25,15).
            Assert.Equal(0, moving[10, 10, 0], 3);
            Assert.Equal(-degrees, moving[10, 10, 1], 3);
            Assert.Equal(-degrees, turned[10, 10, 0], 3);
            Assert.Equal(0, turned[10, 10, 1], 3);
            Assert.Equal(0, moving[25, 15, 0], 3);

            DigitalTerrainModel dtm = new DigitalTerrainModel { TerrainHeight = plane };
            // CalcMaxSlope fills both the slope per cell and the maximum with the plane's angle in
            // degrees.
            Terrain.CalcMaxSlope(ref dtm);
            Assert.Equal(degrees, dtm.Slope[10, 10], 3);
            Assert.Equal(degrees, dtm.MaxSlope, 3);
        }

        [Fact]
        public void CellsSteeperThanTheThresholdBecomeObstacles()
        {
            // Slope is indexed [y, x]. A 3 × 3 block of 30° sits at rows and columns 4 to 6.
            DigitalTerrainModel dtm = new DigitalTerrainModel { X = 1000, Y = 2000, Slope = new float[12, 10] };
            for (int y = 4; y <= 6; y++)
                for (int x = 4; x <= 6; x++)
                    dtm.Slope[y, x] = 30;

            // At threshold 20, the 8 cells around the block's centre become edges and the centre
            // does not.
            bool[,] edges = Terrain.CalcEdges(dtm, 20);
            Assert.Equal(8, edges.Cast<bool>().Count(e => e));
            Assert.False(edges[5, 5]);

            // Those 8 cells form one polygon, and none of its points is the centre (5,5).
            var polygon = Assert.Single(Terrain.CalcEdgePolygons(edges));
            Assert.Equal(8, polygon.Count());
            Assert.All(polygon, p => Assert.True(Math.Abs(p.X - 5) + Math.Abs(p.Y - 5) > 0));

            var obstacles = Terrain.GetObstacles(dtm, 20).ToArray();
            // Each of the nine steep cells gives a closed square of 5 points, with the first point
            // repeated.
            Assert.Equal(9, obstacles.Length);
            Assert.All(obstacles, o => Assert.True(o.IsClosed && o.NumPoints == 5));
            // One square has its left edge at 1000 + 4 − 1 = 1003 and its top at 2000 − 4 + 1 =
            // 1997, so X counts up from dtm.X and Y counts down from dtm.Y.
            Assert.Contains(obstacles, o => o.Coordinates.Min(c => c.X) == 1000 + 4 - 1 && o.Coordinates.Max(c => c.Y) == 2000 - 4 + 1);
            // A threshold of 0 gives no obstacles.
            Assert.Empty(Terrain.GetObstacles(dtm, 0));
        }

        [Fact]
        public void RasterAndGeometryHelpers()
        {
            // Gives one cell per step along the longer axis, including both ends. From (0,0) to
            // (5,2) that is 6 cells, with y rising at x 2 and x 4.
            Assert.Equal(new[] { (0, 0), (1, 0), (2, 1), (3, 1), (4, 2), (5, 2) }, Terrain.RasterizeLine(0, 0, 5, 2).Select(p => ((int)p.X, (int)p.Y)));
            // A steep line steps along y instead.
            Assert.Equal(new[] { (0, 0), (0, 1), (1, 2), (1, 3), (1, 4) }, Terrain.RasterizeLine(0, 0, 1, 4).Select(p => ((int)p.X, (int)p.Y)));
            // The cells run from the start towards the end, even when going down and to the left.
            Assert.Equal(new[] { (3, 0), (2, 0), (1, -1), (0, -1) }, Terrain.RasterizeLine(3, 0, 0, -1).Select(p => ((int)p.X, (int)p.Y)));

            // A distance of 2 from an eastward line gives 11 points at y 2, one for each whole x
            // from 0 to 10.
            Point[] parallel = Terrain.GetParallelLine(new Point(0, 0), new Point(10, 0), 2);
            Assert.Equal(Enumerable.Range(0, 11).Select(x => (x, 2)), parallel.Select(p => ((int)p.X, (int)p.Y)));

            float[,] heights = new float[5, 5];
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                    heights[i, j] = i + 10 * j;
            // Heights i + 10j are linear, so interpolation is exact: X indexes the first dimension
            // and Y the second. For example, (2,3.5) gives 2 + 35 = 37.
            Assert.Equal(32, Terrain.approximateHeigthofPoint(heights, new Point(2, 3)), 4);
            Assert.Equal(37, Terrain.approximateHeigthofPoint(heights, new Point(2, 3.5)), 4);
            Assert.Equal(32.5, Terrain.approximateHeigthofPoint(heights, new Point(2.5, 3)), 4);
            Assert.Equal(37.5, Terrain.approximateHeigthofPoint(heights, new Point(2.5, 3.5)), 4);
        }
    }
}
