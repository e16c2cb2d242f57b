/*
 * Checks the RehashCalcData preprocessing steps, both one at a time and chained through
 * Stand.Prepare on the example stand. The tests cover transport distances along roads, kinds given
 * to contour points, removal of ways outside the contour, joining road ends that nearly meet,
 * cutting ways at obstacles, and starting a way where it crosses the contour.
 */
using System.Linq;
using Gasse20.Model;
using Gasse20.Preprocessing;
using MathNet.Spatial.Euclidean;
using Xunit;
using static Gasse20.Tests.Stand;

namespace Gasse20.Tests
{
    public class PreprocessingTests
    {
        [Fact]
        public void PreparedExampleCarriesTransportDistancesAndContourKindsAndLeavesNothingOutside()
        {
            // withSurroundings is the prepared data before the cut to the contour, and justContour
            // is after it.
            CalcData justContour = Prepare(Example(), out CalcData withSurroundings);

            WayPoint[] road = withSurroundings.ForestRoads.Single().Points;
            // A road's transport distance is 0 at its first point and grows by each segment's
            // length.
            Assert.Equal(0, road[0].Transport_Distance);
            for (int i = 1; i < road.Length; i++)
                Assert.Equal(road[i - 1].Transport_Distance.Value + road[i - 1].distance(road[i]), road[i].Transport_Distance.Value, 6);
            // The road runs 60 m to (1150,1060) and then to (1120,1140), which is √7300 ≈ 85.44 m,
            // so it ends at about 145.44.
            Assert.Equal(60 + new Point(1150, 1060).distance(new Point(1120, 1140)), road.Last().Transport_Distance.Value, 6);
            // Every point of the forwarder way gets transport distance 0.
            Assert.All(withSurroundings.ForwarderWays.Single().Points, p => Assert.Equal(0, p.Transport_Distance));

            // the forwarder way runs along the southern edge, nothing along the others
            Assert.All(justContour.Area.Points.Where(p => p.Y < 1000.5), p => Assert.Equal(Kind.IsForwarderWay, p.Type));
            // The band from 1000.5 to 1002 is left out because the kind changes there.
            Assert.All(justContour.Area.Points.Where(p => p.Y > 1002), p => Assert.NotEqual(Kind.IsForwarderWay, p.Type));

            // the forwarder way only touches the contour and goes; the road and obstacle stay inside
            Polygon2D contour = new Polygon2D(justContour.Area.Points.Select(p => new Point2D(p.X, p.Y)));
            // Only touching the contour is not enough, so the forwarder way is dropped from the
            // contour-only data.
            Assert.Empty(justContour.ForwarderWays);
            Assert.All(justContour.ForestRoads.SelectMany(r => r.Points).Concat(justContour.ObstacleArea.SelectMany(o => o.Points)),
                p => Assert.True(contour.EnclosesPoint(new Point2D(p.X, p.Y)), p.X + " " + p.Y));
        }

        [Fact]
        public void RoadAlongTheContourMarksItsContourPoints()
        {
            CalcData stand = Example();
            // Adds a road along the contour's west edge, from y 1000 to 1100.
            stand.ForestRoads = stand.ForestRoads.Append(new ForestRoad { Points = new[] { P(1000, 1000, Kind.IsForestRoad), P(1000, 1100, Kind.IsForestRoad) } }).ToArray();

            CalcData justContour = Prepare(stand, out _);

            WayPoint[] west = justContour.Area.Points.Where(p => p.X == 1000 && p.Y > 1001).ToArray();
            // A road point near y 1100 carries a transport distance of more than 99, measured
            // along the added road from y 1000.
            Assert.Contains(west, p => p.Type == Kind.IsForestRoad && p.Y > 1099 && p.Transport_Distance > 99);
            Assert.All(west.Where(p => p.Y < 1099), p => Assert.Equal(Kind.IsForestRoad, p.Type));
            Assert.All(west.Where(p => p.Y > 1101), p => Assert.NotEqual(Kind.IsForestRoad, p.Type));
            // each change of kind is found by halving the step down to less than 5 mm
            Assert.All(west.Zip(west.Skip(1), (a, b) => a.Type == b.Type ? 0 : a.distance(b)), gap => Assert.InRange(gap, 0, 0.005));
        }

        [Fact]
        public void ClipWaysJoinsRoadsThatMeetWithinTheTolerance()
        {
            CalcData stand = Example();
            stand.ForestRoads = new[]
            {
                new ForestRoad { Points = new[] { P(1150, 1000, Kind.IsForestRoad), P(1150, 1060, Kind.IsForestRoad) } },
                new ForestRoad { Points = new[] { P(1120, 1140, Kind.IsForestRoad), P(1150, 1060.5, Kind.IsForestRoad) } },
                new ForestRoad { Points = new[] { P(1050, 1050, Kind.IsForestRoad), P(1050, 1150, Kind.IsForestRoad) } },
            };

            // The first road ends at (1150,1060) and the second at (1150,1060.5). Their ends are
            // 0.5 m apart and count as meeting. The third road meets neither and stays separate.
            RehashCalcData.ClipWays.Execute(stand);

            Assert.Equal(2, stand.ForestRoads.Length);
            // The joined road runs along the first road and then along the second one reversed.
            // The joint keeps the second road's end, so y 1060.5 is used instead of 1060.
            Assert.Equal(new[] { 1150, 1150, 1120.0 }, stand.ForestRoads[0].Points.Select(p => p.X));
            Assert.Equal(new[] { 1000, 1060.5, 1140 }, stand.ForestRoads[0].Points.Select(p => p.Y));
        }

        [Fact]
        public void WaysThroughObstaclesCutsAWayUnlessAConnectionPointLetsItCross()
        {
            CalcData stand = Example();
            // The road at y 1120 runs through the example obstacle, whose edges lie at x 1220 and
            // 1260.
            stand.ForestRoads = new[] { new ForestRoad { Points = new[] { P(1200, 1120, Kind.IsForestRoad), P(1280, 1120, Kind.IsForestRoad) } } };

            CalcData crossing = stand.Clone();
            // Moves the connection point onto the road inside the obstacle.
            crossing.ConnPoints[0][0].X = 1240;
            crossing.ConnPoints[0][0].Y = 1120;

            RehashCalcData.WaysThroughObstacles.Execute(stand);
            Assert.Equal(2, stand.ForestRoads.Length);
            // Without a crossing, the road is cut at both obstacle edges, leaving two pieces.
            Assert.Equal(new[] { 1200, 1220.0 }, stand.ForestRoads[0].Points.Select(p => p.X));
            Assert.Equal(new[] { 1260, 1280.0 }, stand.ForestRoads[1].Points.Select(p => p.X));

            RehashCalcData.WaysThroughObstacles.Execute(crossing);
            // With the connection point, the road stays whole and gains the two edge crossings as
            // points.
            Assert.Equal(new[] { 1200, 1220, 1260, 1280.0 }, crossing.ForestRoads.Single().Points.Select(p => p.X));

            // a road beside the obstacle's vertical edges does not meet them
            CalcData beside = Example();
            beside.ForestRoads = new[] { new ForestRoad { Points = new[] { P(1270, 1120, Kind.IsForestRoad), P(1290, 1120, Kind.IsForestRoad) } } };
            RehashCalcData.WaysThroughObstacles.Execute(beside);
            Assert.Equal(new[] { 1270, 1290.0 }, beside.ForestRoads.Single().Points.Select(p => p.X));
        }

        [Fact]
        public void CutOutAroundContourStartsAWayWhereItCrossesTheContour()
        {
            CalcData stand = Example();
            // The road starts at x 990, outside the contour's west edge at x 1000.
            stand.ForestRoads = new[] { new ForestRoad { Points = new[] { P(990, 1100, Kind.IsForestRoad), P(1050, 1100, Kind.IsForestRoad) } } };

            RehashCalcData.CutOutAroundContour.Execute(stand);

            // The outside part is dropped, and the road now starts at the crossing point
            // (1000,1100).
            Assert.Equal(new[] { (1000.0, 1100.0), (1050.0, 1100.0) }, stand.ForestRoads.Single().Points.Select(p => (p.X, p.Y)));
        }
    }
}
