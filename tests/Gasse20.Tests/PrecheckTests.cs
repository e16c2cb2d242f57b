/*
 * Checks the two input checks. CheckFaultyCalcData works on the raw example, while Precheck works
 * on data prepared by Stand.Prepare. Each must accept the example stand, reject a stated mistake
 * and name it in its German details. The Precheck tests also cover whether the stand is reached by
 * a road or way, and whether an obstacle cuts the contour into pieces that a road crosses only
 * through a connection point.
 */
using System.Linq;
using Gasse20.Model;
using Gasse20.Preprocessing;
using Xunit;
using static Gasse20.Tests.Stand;

namespace Gasse20.Tests
{
    public class PrecheckTests
    {
        [Fact]
        public void CheckFaultyCalcDataAcceptsTheExampleStand()
        {
            CalcData example = Stand.Example();
            CheckFaultyCalcData check = new CheckFaultyCalcData(example);

            // An accepted stand leaves the details empty.
            Assert.True(check.isCalcDataCorrect());
            Assert.Equal("", check.getDetails());
            Assert.Equal(6, example.Area.Points.Length); // the contour is closed already and gets no second closing point
        }

        [Fact]
        public void CheckFaultyCalcDataRejectsAMistakeAndNamesIt()
        {
            CalcData distances = Stand.Example();
            // Range(25, 20) puts the minimum above the maximum, and the message quotes that
            // condition.
            distances.SettingParameter.alley_Distance = new Range(25, 20);
            CheckFaultyCalcData distanceCheck = new CheckFaultyCalcData(distances);
            Assert.False(distanceCheck.isCalcDataCorrect());
            Assert.Contains("(input.Restrictions.Alley_Distance.min > input.Restrictions.Alley_Distance.max)", distanceCheck.getDetails());

            CalcData roadPoint = Stand.Example();
            // A forest road point of the wrong kind is named by its point index and road index.
            roadPoint.ForestRoads[0].Points[1].Type = Kind.IsForwarderWay;
            CheckFaultyCalcData roadCheck = new CheckFaultyCalcData(roadPoint);
            Assert.False(roadCheck.isCalcDataCorrect());
            Assert.Contains("Punktes mit dem Index (1) des Rückeweges mit dem Index (0)", roadCheck.getDetails());

            CalcData noSettings = Stand.Example();
            // Missing settings are reported as missing data instead of failing on null.
            noSettings.SettingParameter = null;
            CheckFaultyCalcData settingsCheck = new CheckFaultyCalcData(noSettings);
            Assert.False(settingsCheck.isCalcDataCorrect());
            Assert.Contains("Es liegen keine Restriktionsdaten vor", settingsCheck.getDetails());
        }

        [Fact]
        public void PrecheckPassesTheExampleStand()
        {
            Precheck precheck = new Precheck(Prepare(Example(), out _));

            // The prepared example passes with no details.
            Assert.True(precheck.Alright);
            Assert.Equal("", precheck.Details);
        }

        [Fact]
        public void PrecheckFailsAStandThatNoRoadOrWayReaches()
        {
            CalcData stand = Example();
            stand.ForestRoads = new ForestRoad[0];
            // Removes the roads and moves the forwarder way to y 900, south of the contour's
            // southern edge near y 1000. After that neither reaches the stand.
            stand.ForwarderWays[0].Points = new[] { P(900, 900, Kind.IsForwarderWay), P(1400, 900, Kind.IsForwarderWay) };
            // The connection point also loses its transport distance, leaving no route to the
            // stand.
            stand.ConnPoints[0][0].Transport_Distance = null;

            Precheck precheck = new Precheck(Prepare(stand, out _));

            Assert.False(precheck.Alright);
            // The failure is recorded in areaConnection and named in the details.
            Assert.False(precheck.areaConnection.alright);
            Assert.Contains("Es liegen keine Rückewege vor", precheck.Details);
        }

        [Fact]
        public void PrecheckFailsAStandThatAnObstacleCutsInTwoUnlessARoadCrossesItThroughAConnectionPoint()
        {
            CalcData stand = Example();
            // A closed 30 m band from y 950 to 1250 crosses the stand and splits it.
            stand.ObstacleArea[0].Points = new[] { P(1200, 950, Kind.IsObstacle), P(1230, 950, Kind.IsObstacle), P(1230, 1250, Kind.IsObstacle), P(1200, 1250, Kind.IsObstacle), P(1200, 950, Kind.IsObstacle) };
            // The clone is taken before Prepare, which changes its input.
            CalcData crossed = stand.Clone();

            Precheck precheck = new Precheck(Prepare(stand, out _));

            Assert.False(precheck.Alright);
            Assert.True(precheck.separationByObstacle.ObstacleCutThroughArea);
            // The failing obstacle is named by index as having no cardinal point.
            Assert.Contains("Das Hindernis mit dem Index (0) besitzt keinen Kardinalpunkt", precheck.Details);

            // A new road crosses the band from x 1120 to 1280. Its vertex at (1215,1150) lies
            // inside the band.
            crossed.ForestRoads = crossed.ForestRoads.Append(new ForestRoad { Points = new[] {
                P(1120, 1140, Kind.IsForestRoad), P(1150, 1145, Kind.IsForestRoad), P(1180, 1150, Kind.IsForestRoad), P(1215, 1150, Kind.IsForestRoad),
                P(1250, 1150, Kind.IsForestRoad), P(1270, 1140, Kind.IsForestRoad), P(1280, 1120, Kind.IsForestRoad) } }).ToArray();
            // A connection point on that vertex lets the road cross the obstacle, and with it the
            // split stand passes.
            crossed.ConnPoints[0] = crossed.ConnPoints[0].Append(new ConnectionPoint { X = 1215, Y = 1150 }).ToArray();

            Precheck crossedPrecheck = new Precheck(Prepare(crossed, out _));

            // On failure the details are shown as the assertion message.
            Assert.True(crossedPrecheck.Alright, crossedPrecheck.Details);
        }

        [Fact]
        public void SeparationByObstacleKeepsThePiecesOfEveryObstacle()
        {
            // Builds a closed 30 m band at a given x, from y 950 to 1250.
            System.Func<double, ObstacleArea> band = x => new ObstacleArea { Points = new[] {
                P(x, 950, Kind.IsObstacle), P(x + 30, 950, Kind.IsObstacle), P(x + 30, 1250, Kind.IsObstacle), P(x, 1250, Kind.IsObstacle), P(x, 950, Kind.IsObstacle) } };
            CalcData stand = Example();
            stand.ObstacleArea = new[] { band(1200), band(1060) };

            // Precheck is built on the unprepared stand here.
            var pieces = new Precheck(stand).separationByObstacle.polygonObstacleSchneider;

            // Pieces reach the east edges of both bands, at 1230 and 1090.
            Assert.Contains(pieces, piece => piece.Vertices.Any(v => v.X == 1230));
            Assert.Contains(pieces, piece => piece.Vertices.Any(v => v.X == 1090));
            // the piece west of an obstacle follows the contour across its first point
            Assert.Contains(pieces, piece => piece.Vertices.Any(v => v.X == 1000 && v.Y == 1200) && piece.Vertices.Any(v => v.X == 1060));
            // both crossings of an obstacle with one contour edge are taken once: no piece reaches across the obstacle
            Assert.DoesNotContain(pieces, piece => piece.Vertices.Any(v => v.X == 1300) && piece.Vertices.Any(v => v.X == 1060));
        }
    }
}
