/*
 * Checks that CalcData.Clone copies every nesting level, and reads tile extents and direction from
 * the name of a slope obstacle file.
 */
using Gasse20.Model;
using Xunit;

namespace Gasse20.Tests
{
    public class ModelTests
    {
        [Fact]
        public void CloneGivesADeepCopy()
        {
            CalcData original = Stand.Example();

            CalcData copy = original.Clone();
            // Changes the copy at three depths: a contour point, a road point's kind and a
            // settings range.
            copy.Area.Points[0].X += 5;
            copy.ForestRoads[0].Points[1].Type = Kind.IsObstacle;
            copy.SettingParameter.alley_Distance.min = 1;

            Assert.Equal(original.Area.Points.Length, copy.Area.Points.Length);
            Assert.Equal(original.Area.Points[0].X + 5, copy.Area.Points[0].X);
            // The original keeps its road point kind and its minimum alley distance of 18, so the
            // copy shares neither object.
            Assert.Equal(Kind.IsForestRoad, original.ForestRoads[0].Points[1].Type);
            Assert.Equal(18, original.SettingParameter.alley_Distance.min);
            Assert.Equal(original.ConnPoints[0][0].X, copy.ConnPoints[0][0].X);
        }

        [Fact]
        public void SlopeObstacleFileNameGivesTileExtentsAndDirection()
        {
            // The directory part is dropped from the name. The numbers after "dgm" are read as x,
            // y, size and direction.
            SlopeObstacleFiles file = SlopeObstacleFiles.getSlopeObstacleFileInfoFromPath("/daten/dgm_350_5600_2_45.slopeObstacle");

            Assert.Equal("dgm_350_5600_2_45.slopeObstacle", file.FileName);
            Assert.Equal(45f, file.Direction);
            Assert.Equal(350000, file.ExtentionFrom.X);
            Assert.Equal(5600000, file.ExtentionFrom.Y);
            // The upper extent is inclusive: 350 · 1000 + 2 · 1000 − 1 = 351999.
            Assert.Equal(351999, file.ExtentionTo.X);
            Assert.Equal(5601999, file.ExtentionTo.Y);

            // A wrong extension, a non-numeric field or a missing field each give null instead of
            // an exception.
            Assert.Null(SlopeObstacleFiles.getSlopeObstacleFileInfoFromPath("dgm_350_5600_2_45.json"));
            Assert.Null(SlopeObstacleFiles.getSlopeObstacleFileInfoFromPath("dgm_350_x_2_45.slopeObstacle"));
            Assert.Null(SlopeObstacleFiles.getSlopeObstacleFileInfoFromPath("dgm_350_5600_45.slopeObstacle"));
        }
    }
}
