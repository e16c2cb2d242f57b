/*
 * Runs CalcAlley's alley-grid generation end to end on the example stand, which Stand.Prepare has
 * already preprocessed and cut to the contour. Generate calls generateAlleyGrids and then
 * getResult. The result is read as rows of AlleyGrid: one row per angle, with one entry per shift
 * step, and each grid carries a Rating. The tests check the alleys' geometry, how costs scale with
 * the settings, the wind limit on angles, the slope obstacles per direction, the check for a
 * discharge connection, and the choice of the best grid per criterion by bestGridsCollection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DatenBeispieleAnzeigen;
using Gasse20.Calc;
using Gasse20.Model;
using MathNet.Spatial.Euclidean;
using Newtonsoft.Json;
using Xunit;
using static Gasse20.Tests.Stand;

namespace Gasse20.Tests
{
    public class CalcTests
    {
        /// <summary>The generation as WindowGassengenerierung runs it, on the prepared data of the contour alone.</summary>
        static OutputData Generate(CalcData justContour)
        {
            // BackgroundWorker.ReportProgress throws unless WorkerReportsProgress is set, so the
            // worker is created with it on and the calculation may report progress.
            CalcAlley calc = new CalcAlley(justContour, new BackgroundWorker { WorkerReportsProgress = true });
            // getResult is read only after generateAlleyGrids has run on the same instance.
            calc.generateAlleyGrids();
            return calc.getResult();
        }

        /// <summary>
        /// Gives the direction of the alley's first segment in degrees, folded into 0 to 180 so
        /// that an alley and its reverse match.
        /// </summary>
        static double Direction(HarvesterWay alley)
        {
            double angle = Math.Atan2(alley.Points[1].Y - alley.Points[0].Y, alley.Points[1].X - alley.Points[0].X) * 180 / Math.PI;
            // Example: from (0,0) to (-1,-1), Atan2 gives -135°, +360 gives 225, and % 180 gives
            // 45, the same as from (0,0) to (1,1).
            return (angle + 360) % 180;
        }

        [Fact]
        public void GenerationGivesARatedGridPerAngleAndShiftStep()
        {
            CalcData justContour = Prepare(Example(), out _);
            Polygon2D contour = new Polygon2D(justContour.Area.Points.Select(p => new Point2D(p.X, p.Y)));
            // Counts a point as inside if it lies within the contour or within 1 cm of an edge,
            // because alley ends lie on the contour. Zip pairs each vertex with the next one and
            // wraps back to the first. The contour is already closed, so that wrap makes a
            // zero-length edge, which the DistanceTo > 0 test skips.
            Func<WayPoint, bool> inContour = p => contour.EnclosesPoint(new Point2D(p.X, p.Y))
                || contour.Vertices.Zip(contour.Vertices.Skip(1).Append(contour.Vertices.First()), (a, b) => a.DistanceTo(b) > 0 && new LineSegment2D(a, b).ClosestPointTo(new Point2D(p.X, p.Y)).DistanceTo(new Point2D(p.X, p.Y)) < 0.01).Any(near => near);

            OutputData result = Generate(justContour);

            AlleyGrid[][] rows = result.getAlleyGrids;
            // Six rows at 30° steps cover the angles 0 to 150.
            Assert.Equal(6, rows.Length);
            for (int row = 0; row < rows.Length; row++)
            {
                // Each row holds exactly two shifts, indexed 0 and 1.
                Assert.Equal(new[] { 0, 1 }, rows[row].Select(g => g.shiftmentIndex));
                foreach (AlleyGrid grid in rows[row])
                {
                    Assert.Equal(row * 30.0, grid.angle);
                    Assert.Equal(20, grid.Alley_distance_in_meter);
                    Assert.NotEmpty(grid.Alley);
                    // (-sin, cos) is the unit normal of the angle's direction. A point's dot
                    // product with it is the signed offset of the alley's line across the grid.
                    double normalX = -Math.Sin(grid.angle * Math.PI / 180), normalY = Math.Cos(grid.angle * Math.PI / 180);
                    double firstOffset = grid.Alley[0].Points[0].X * normalX + grid.Alley[0].Points[0].Y * normalY;
                    foreach (HarvesterWay alley in grid.Alley)
                    {
                        Assert.Equal(2, alley.Points.Length);
                        Assert.All(alley.Points, p => Assert.True(inContour(p), p.X + " " + p.Y));
                        // grid.angle % 180 compares on the same folded scale as Direction. The %
                        // 179.99 turns a direction just under 180 into almost 0 when the angle is
                        // 0.
                        Assert.Equal(0, Math.Abs(Direction(alley) - grid.angle % 180) % 179.99, 2);
                        // Each alley's offset from the first one must be a whole number of 20 m
                        // spacings. For example, at angle 0 the normal is (0,1), so alleys at Y
                        // 1005 and 1045 give 2 steps.
                        double steps = (alley.Points[0].X * normalX + alley.Points[0].Y * normalY - firstOffset) / 20;
                        Assert.Equal(Math.Round(steps), steps, 3);
                    }

                    Rating rating = grid.target_criteria;
                    Assert.True(rating.alley_density > 0 && rating.alley_lenght.total > 0);
                    // The total alley length in the rating must equal the sum of the alleys' own
                    // lengths.
                    Assert.Equal(grid.Alley.Sum(a => a.length), rating.alley_lenght.total, 3);
                    Assert.InRange(rating.Development_area.curent, 0.1, 100);
                    // The mean transport distance must lie between its minimum and its maximum.
                    Assert.InRange(rating.transport_distance.mean, rating.transport_distance.min, rating.transport_distance.max);
                    Assert.True(rating.transport_distance.min >= 0);
                }
            }

            AlleyGrid[] grids = rows.SelectMany(r => r).ToArray();
            // Costs are relative: the cheapest grid of all rows has costs_sum 0.
            Assert.Equal(0, grids.Min(g => g.target_criteria.costs_sum));
            // The grid with the largest developed area has development costs of 0.
            Assert.Equal(0, grids.OrderBy(g => -g.target_criteria.Development_area.curent).First().target_criteria.costs_developArea);
            Assert.All(grids, g => Assert.True(g.target_criteria.costs_developArea >= 0 && g.target_criteria.costs_lostOfProduction >= 0));
            // The total area of the example stand is about 58600 m², within 5.
            Assert.InRange(result.getAreaSizes.getTotalAreaSize, 58600 - 5, 58600 + 5);
        }

        [Fact]
        public void CostsFollowTheCostSettings()
        {
            CalcData cheap = Prepare(Example(), out _);
            // Clone gives both runs the same prepared data, so grid i is the same angle and shift
            // in both rating arrays.
            CalcData dear = cheap.Clone();
            dear.SettingParameter.costsLessDevelopArea *= 2;
            dear.SettingParameter.costsHigherLostOfProdArea *= 3;
            dear.SettingParameter.costsHigherMeanTransportDistance *= 4;

            Rating[] cheapRatings = Generate(cheap).getAlleyGrids.SelectMany(r => r).Select(g => g.target_criteria).ToArray();
            Rating[] dearRatings = Generate(dear).getAlleyGrids.SelectMany(r => r).Select(g => g.target_criteria).ToArray();

            for (int i = 0; i < cheapRatings.Length; i++)
            {
                // Each cost component scales linearly with its own factor: 2×, 3× and 4× the
                // factors give 2×, 3× and 4× the costs.
                Assert.Equal(2 * cheapRatings[i].costs_developArea, dearRatings[i].costs_developArea, 3);
                Assert.Equal(3 * cheapRatings[i].costs_lostOfProduction, dearRatings[i].costs_lostOfProduction, 3);
                Assert.Equal(4 * cheapRatings[i].costs_transportDistance, dearRatings[i].costs_transportDistance, 3);
            }
        }

        [Fact]
        public void WindLeavesOnlyAnglesNearTheOrthogonalOfTheWindDirection()
        {
            // The settings are changed before Prepare, because Prepare runs on the changed copy.
            CalcData stand = Example();
            stand.SettingParameter.account_Wind = true;
            stand.SettingParameter.windDirection = 270;
            stand.SettingParameter.angle_Increment = 5;

            AlleyGrid[][] rows = Generate(Prepare(stand, out _)).getAlleyGrids;

            // the code permits wind + 67.5° to wind + 135° (and the opposite direction): 337° to 405°
            Assert.Equal(14, rows.Length);
            foreach (AlleyGrid grid in rows.SelectMany(r => r))
            {
                Assert.InRange(grid.angle, 337, 405);
                // C#'s % keeps the sign, so the deviation is signed: 400 gives 40 and 340 gives
                // -20.
                double off = (grid.angle - 360) % 180;
                Assert.Equal(off, grid.target_criteria.deviationOrthogonalWindDirection, 6);
                // An angle of 400 is checked as a direction of 400 % 180 = 40.
                Assert.All(grid.Alley, a => Assert.Equal(0, Math.Abs(Direction(a) - grid.angle % 180) % 179.99, 2));
            }
        }

        [Fact]
        public void SlopeObstaclesKeepTheAlleysOfTheirDirectionOut()
        {
            CalcData justContour = Prepare(Example(), out _);
            // A closed 50 m by 30 m rectangle from (1220,1015) to (1270,1045) is an obstacle for
            // the 30° direction only.
            string json = "{\"Angle\": 30, \"Obstacles\": [{\"PolygonContour\": {\"Points\": [{\"X\":1220,\"Y\":1015},{\"X\":1270,\"Y\":1015},"
                + "{\"X\":1270,\"Y\":1045},{\"X\":1220,\"Y\":1045},{\"X\":1220,\"Y\":1015}]}, \"PolygonHoles\": []}]}";
            // maps for 30° and 150° only: the angles between them give no grid
            justContour.DirObstacleArea = new[] { JsonConvert.DeserializeObject<SlopeObstacleAreasPerDirection>(json),
                JsonConvert.DeserializeObject<SlopeObstacleAreasPerDirection>("{\"Angle\": 150, \"Obstacles\": []}") };

            AlleyGrid[][] rows = Generate(justContour).getAlleyGrids;

            // Only the two angles that have a map produce a row.
            Assert.Equal(new[] { 30.0, 150.0 }, rows.Select(r => r[0].angle));
            // Exactly one grid in the 30° row has shift index 0.
            AlleyGrid grid = Assert.Single(rows[0], g => g.shiftmentIndex == 0);
            Assert.Equal(30, grid.angle);
            // At least one alley ends on the rectangle's west edge (x 1220) or south edge (y
            // 1015), so alleys are cut at the obstacle.
            Assert.Contains(grid.Alley, a => a.Points.Any(p => Math.Abs(p.X - 1220) < 0.01 || Math.Abs(p.Y - 1015) < 0.01));
            foreach (HarvesterWay alley in grid.Alley)
            {
                // Samples 101 points along each alley and requires none to lie inside the
                // rectangle shrunk by 1 cm, so touching an edge is allowed.
                for (double t = 0; t <= 1; t += 0.01)
                {
                    double x = alley.Points[0].X + t * (alley.Points[1].X - alley.Points[0].X);
                    double y = alley.Points[0].Y + t * (alley.Points[1].Y - alley.Points[0].Y);
                    Assert.False(x > 1220.01 && x < 1269.99 && y > 1015.01 && y < 1044.99, x + " " + y);
                }
            }
        }

        [Fact]
        public void DischargeNeedsAForestRoadOnTheContourOrANeighbourConnection()
        {
            // The parameterless instance is used only for its helper methods.
            CalcAlley calc = new CalcAlley();
            // Only the segment from (10,10) to (0,10) has ForestRoad points at both ends, and that
            // is enough for a connected discharge path.
            WayPoint[] lastSegmentOnRoad = { P(0, 0, Kind.Contour), P(10, 0, Kind.Contour), P(10, 10, Kind.ForestRoad), P(0, 10, Kind.ForestRoad) };
            Assert.True(calc.is_discharge_path_connected(calc.create_line2D_array(calc.create_point2D_array_from_areapoints(lastSegmentOnRoad))));

            CalcData noRoad = Example();
            noRoad.ForestRoads = new ForestRoad[0];
            noRoad.ConnPoints = new ConnectionPoint[0][];
            // With no forest roads and no connection points, the prepared stand has no way out.
            CalcAlley unconnected = new CalcAlley(Prepare(noRoad, out _), new BackgroundWorker { WorkerReportsProgress = true });
            // The missing connection is already known before generation. Generation then leaves
            // the grids null and gives the reason in the details.
            Assert.False(unconnected.isReady());
            unconnected.generateAlleyGrids();
            Assert.Null(unconnected.getResult().getAlleyGrids);
            Assert.Contains("Keine Abfuhr", unconnected.getDetails());
        }

        [Fact]
        public void BestGridsNameTheBestGridOfEachCriterion()
        {
            AlleyGrid[][] rows = Generate(Prepare(Example(), out _)).getAlleyGrids;
            AlleyGrid[] grids = rows.SelectMany(r => r).ToArray();

            bestGridsCollection best = new bestGridsCollection(rows);

            // Checks that a BestGrid's stored indices point at the same grid object, and that its
            // value of the criterion is the highest or lowest of all grids.
            Action<BestGrid, Func<Rating, double>, bool> isBest = (bestGrid, value, highest) =>
            {
                Assert.Same(rows[bestGrid.winkelIndex][bestGrid.verschiebungIndex], bestGrid.grid);
                Assert.Equal(highest ? grids.Max(g => value(g.target_criteria)) : grids.Min(g => value(g.target_criteria)), value(bestGrid.grid.target_criteria));
            };
            isBest(best.besteNetzErschliessung, r => r.Development_area.curent, true);
            isBest(best.besteNetzRueckeentfernung, r => r.transport_distance.mean, false);
            isBest(best.besteNetzVerlustProdFl, r => r.lost_of_production_area, false);
            isBest(best.besteNetzBefahrungsinten, r => r.crossing_intensity, false);
            // The deviation from the wind direction is signed, so the best grid is the one with
            // the smallest absolute deviation.
            isBest(best.besteNetzWindrichtung, r => Math.Abs(r.deviationOrthogonalWindDirection), false);
            isBest(best.besteNetzGassendichte, r => r.alley_density, false);
            isBest(best.besteNetzGassenlänge, r => r.alley_lenght.total, false);
            isBest(best.besteNetzGesamtKosten, r => r.costs_sum, false);
        }
    }
}
