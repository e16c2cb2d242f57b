/*
 * Cleans up the geometry of a CalcData in place before calculation. Ways are joined at nearly
 * touching ends, split where they run through obstacle polygons and given transport distances;
 * then the area contour is resampled and the ways are trimmed to it. RehashCalcData.Execute runs
 * five nested steps in a fixed order, each reading and replacing ForestRoads, ForwarderWays or
 * Area on the same CalcData, so every step works on the result of the one before. Transport
 * distance starts at zero on forwarder-way points and grows along forest roads through junction
 * nodes. deviation_Tolerance from SettingParameter is the distance under which two points count as
 * the same, or a point counts as lying on a segment.
 */
using Gasse20.Model;
using MathNet.Spatial.Euclidean;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gasse20.Preprocessing
{
    public class RehashCalcData
    {
        /// <summary>
        /// Runs the steps in a fixed order on one shared object. Joining comes first, so obstacle
        /// splitting sees whole ways. Splitting comes before the distance step, so the distance
        /// graph is built only from the pieces that remain. Transport distances must exist before
        /// RehashContour, which copies them onto contour points while classifying them. They must
        /// also exist before CutOutAroundContour, which interpolates them at the points where ways
        /// are cut.
        /// </summary>
        public static void Execute(CalcData rawInput)
        {
            // Wegeverbindung, Entfernung zu den Abfuhrwegen
            ClipWays.Execute(rawInput);
            // Splitting here means the junction nodes built in the next step only connect pieces
            // that lie outside obstacles, plus obstacle stretches kept because a connection point
            // lies on them.
            WaysThroughObstacles.Execute(rawInput);
            AddTransportDistancesToWaysAndRoads.Execute(rawInput);

            // Kontur neu zuscheiden
            RehashContour.Execute(rawInput);
            // This step tests ways against input.Area.Points, the listed contour vertices. It does
            // not use the Lines that RehashContour has just built.
            CutOutAroundContour.Execute(rawInput);
        }
        /// <summary>
        /// Joins ways whose end points lie within deviation_Tolerance of each other into one
        /// polyline. ForestRoads and ForwarderWays are handled separately, so a forest road is
        /// never joined to a forwarder way. The static geometry helpers in this class also appear,
        /// in their own copies, in the other nested classes.
        /// </summary>
        public class ClipWays
        {
            /// <summary>
            /// Pairs are compared in index order, and the first end pair found within tolerance
            /// decides the join. Road b is folded into road a and removed; then the scan of a
            /// restarts, so chains such as A-B-C end up as one road after repeated passes. Every
            /// way needs at least one point, because the first and last points are read without a
            /// check. The joined Points array is written onto the existing road object, which the
            /// original array also holds.
            /// </summary>
            public static void Execute(CalcData rawInput)
            {
                // A list copy lets merged-away roads be removed while looping. The road objects
                // inside it are the same ones the input array refers to.
                var lastForestRoads = rawInput.ForestRoads.ToList();

                for (int a = 0; a < lastForestRoads.Count; a++)
                {
                    for (int b = a + 1; b < lastForestRoads.Count; b++)
                    {
                        Point start_A = lastForestRoads[a].Points[0];
                        Point end_A = lastForestRoads[a].Points[lastForestRoads[a].Points.Length - 1];
                        Point start_B = lastForestRoads[b].Points[0];
                        Point end_B = lastForestRoads[b].Points[lastForestRoads[b].Points.Length - 1];

                        // The four end-to-end distances decide which ends touch. Example with
                        // tolerance 0.5: A = (0,0)->(10,0) and B = (20,0)->(10.2,0) give 20, 10.2,
                        // 10 and 0.2. Only end_A_to_end_B is below tolerance, so the fourth branch
                        // joins them.
                        double start_A_to_start_B = start_A.distance(start_B);
                        double start_A_to_end_B = start_A.distance(end_B);
                        double end_A_to_start_B = end_A.distance(start_B);
                        double end_A_to_end_B = end_A.distance(end_B);

                        // The two starts touch. The inner comparison picks B's orientation: if B's
                        // end is even closer to A's start than B's start is, B goes in front
                        // unreversed; otherwise B is reversed so start_B sits next to A. In both
                        // cases A's own first point is dropped, so B's touching point stands for
                        // the junction and no pair of nearly equal points remains.
                        if (start_A_to_start_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList;

                            if (start_A_to_end_B < start_A_to_start_B)
                            {
                                newWayPointList = lastForestRoads[a].Points.ToList();
                                newWayPointList.RemoveAt(0);
                                newWayPointList.InsertRange(0, lastForestRoads[b].Points);
                            }
                            else
                            {
                                newWayPointList = lastForestRoads[a].Points.ToList();
                                newWayPointList.RemoveAt(0);
                                newWayPointList.InsertRange(0, lastForestRoads[b].Points.Reverse<WayPoint>());
                            }
                            lastForestRoads[a].Points = newWayPointList.ToArray();
                            lastForestRoads.RemoveAt(b);
                            // a-- together with the outer a++ keeps a unchanged. The break
                            // restarts the inner scan at a+1, which is needed because indices
                            // after b shifted down and A's ends have moved.
                            a--;
                            break;
                        }
                        else if (start_A_to_end_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList = lastForestRoads[a].Points.ToList();
                            newWayPointList.RemoveAt(0);
                            newWayPointList.InsertRange(0, lastForestRoads[b].Points);
                            lastForestRoads[a].Points = newWayPointList.ToArray();
                            lastForestRoads.RemoveAt(b);
                            a--;
                            break;
                        }
                        else if (end_A_to_start_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList;

                            if (end_A_to_end_B < end_A_to_start_B)
                            {
                                newWayPointList = lastForestRoads[a].Points.ToList();
                                newWayPointList.RemoveAt(newWayPointList.Count - 1);
                                newWayPointList.AddRange(lastForestRoads[b].Points.Reverse<WayPoint>());
                            }
                            else
                            {
                                newWayPointList = lastForestRoads[a].Points.ToList();
                                newWayPointList.RemoveAt(newWayPointList.Count - 1);
                                newWayPointList.AddRange(lastForestRoads[b].Points);
                            }
                            lastForestRoads[a].Points = newWayPointList.ToArray();
                            lastForestRoads.RemoveAt(b);
                            a--;
                            break;
                        }
                        else if (end_A_to_end_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList = lastForestRoads[a].Points.ToList();
                            newWayPointList.RemoveAt(newWayPointList.Count - 1);
                            newWayPointList.AddRange(lastForestRoads[b].Points.Reverse<WayPoint>());
                            lastForestRoads[a].Points = newWayPointList.ToArray();
                            lastForestRoads.RemoveAt(b);
                            a--;
                            break;
                        }
                    }
                }
                // The array shrank by one entry per join.
                rawInput.ForestRoads = lastForestRoads.ToArray();

                // Forwarder ways get the same joining with the same tolerance, independent of the
                // forest roads.
                var lastForwarderWays = rawInput.ForwarderWays.ToList();

                for (int a = 0; a < lastForwarderWays.Count; a++)
                {
                    for (int b = a + 1; b < lastForwarderWays.Count; b++)
                    {
                        Point start_A = lastForwarderWays[a].Points[0];
                        Point end_A = lastForwarderWays[a].Points[lastForwarderWays[a].Points.Length - 1];
                        Point start_B = lastForwarderWays[b].Points[0];
                        Point end_B = lastForwarderWays[b].Points[lastForwarderWays[b].Points.Length - 1];

                        double start_A_to_start_B = start_A.distance(start_B);
                        double start_A_to_end_B = start_A.distance(end_B);
                        double end_A_to_start_B = end_A.distance(start_B);
                        double end_A_to_end_B = end_A.distance(end_B);

                        // The branch logic matches the forest road loop line for line. A change to
                        // the join rules has to be made in both loops to keep roads and forwarder
                        // ways treated alike.
                        if (start_A_to_start_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList;

                            if (start_A_to_end_B < start_A_to_start_B)
                            {
                                newWayPointList = lastForwarderWays[a].Points.ToList();
                                newWayPointList.RemoveAt(0);
                                newWayPointList.InsertRange(0, lastForwarderWays[b].Points);
                            }
                            else
                            {
                                newWayPointList = lastForwarderWays[a].Points.ToList();
                                newWayPointList.RemoveAt(0);
                                newWayPointList.InsertRange(0, lastForwarderWays[b].Points.Reverse<WayPoint>());
                            }
                            lastForwarderWays[a].Points = newWayPointList.ToArray();
                            lastForwarderWays.RemoveAt(b);
                            a--;
                            break;
                        }
                        else if (start_A_to_end_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList = lastForwarderWays[a].Points.ToList();
                            newWayPointList.RemoveAt(0);
                            newWayPointList.InsertRange(0, lastForwarderWays[b].Points);
                            lastForwarderWays[a].Points = newWayPointList.ToArray();
                            lastForwarderWays.RemoveAt(b);
                            a--;
                            break;
                        }
                        else if (end_A_to_start_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList;

                            if (end_A_to_end_B < end_A_to_start_B)
                            {
                                newWayPointList = lastForwarderWays[a].Points.ToList();
                                newWayPointList.RemoveAt(newWayPointList.Count - 1);
                                newWayPointList.AddRange(lastForwarderWays[b].Points.Reverse<WayPoint>());
                            }
                            else
                            {
                                newWayPointList = lastForwarderWays[a].Points.ToList();
                                newWayPointList.RemoveAt(newWayPointList.Count - 1);
                                newWayPointList.AddRange(lastForwarderWays[b].Points);
                            }
                            lastForwarderWays[a].Points = newWayPointList.ToArray();
                            lastForwarderWays.RemoveAt(b);
                            a--;
                            break;
                        }
                        else if (end_A_to_end_B < rawInput.SettingParameter.deviation_Tolerance)
                        {
                            List<WayPoint> newWayPointList = lastForwarderWays[a].Points.ToList();
                            newWayPointList.RemoveAt(newWayPointList.Count - 1);
                            newWayPointList.AddRange(lastForwarderWays[b].Points.Reverse<WayPoint>());
                            lastForwarderWays[a].Points = newWayPointList.ToArray();
                            lastForwarderWays.RemoveAt(b);
                            a--;
                            break;
                        }
                    }
                }
                // Written back only after all forwarder joins are done, so forest roads and
                // forwarder ways do not influence each other here.
                rawInput.ForwarderWays = lastForwarderWays.ToArray();
            }

            /// <summary>
            /// Returns true when the two values differ by no more than deviation, so a difference
            /// exactly equal to deviation still counts as close. If either value is NaN, the
            /// comparison is false and the result is true.
            /// </summary>
            public static bool approx_value(double a, double b, double deviation)
            {
                if (Math.Abs(a - b) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Euclidean distance test with the same inclusive bound. Example: (0,0) and (3,4) are
            /// 5 apart, so deviation 5 gives true and 4.99 gives false.
            /// </summary>
            public static bool approxPointDistance(Point a, Point b, double deviation)
            {
                if (Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Intersects the closed segments a1-a2 and b1-b2 and returns the crossing point, or
            /// null. Slopes are computed as dy/dx, so a vertical segment (dx = 0, dy ≠ 0) gives an
            /// infinite slope and takes one of the first two branches, where the other line is
            /// evaluated at the vertical X. Two vertical segments give null. A zero-length segment
            /// gives 0/0 = NaN, which is not infinite; the NaN then fails every range comparison,
            /// so the result is null.
            /// </summary>
            public static Point intersection_between2lines(Point a1, Point a2, Point b1, Point b2)
            {
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //Steigung -Ungendlich
                {
                    if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //beide Steigung -Unendlich
                    {
                        return null;
                    }
                    else //Steigung -Ungendlich und nicht beide Steigung -Unendlich
                    {
                        // This is line B at x = a1.X. The checks that follow need this Y inside
                        // both segments' Y spans and a1.X inside B's X span. The bounds are
                        // inclusive, so segments that only touch at an end still return that
                        // point.
                        double result_Y = (((b1.Y - b2.Y) / (b1.X - b2.X)) * (a1.X - b1.X)) + b1.Y;
                        if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                        {
                            if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (a1.X >= Math.Min(b1.X, b2.X)) && (a1.X <= Math.Max(b1.X, b2.X)))
                            {
                                double result_X = a1.X;
                                return new Point()
                                {
                                    X = result_X,
                                    Y = result_Y
                                };
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                }
                else if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //Steigung -Ungendlich (Da Linie 1 Steigung 0 ist. -> im else-Teil)
                {
                    // Mirror case, with A evaluated at B's X. Example: A (0,0)-(4,2) and vertical
                    // B (2,-1)-(2,3): slope 0.5, so result_Y = 0.5*(2-0)+0 = 1. That is inside
                    // both spans, so (2,1) is returned.
                    double result_Y = (((a1.Y - a2.Y) / (a1.X - a2.X)) * (b1.X - a1.X)) + a1.Y;
                    if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                    {
                        if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (b1.X >= Math.Min(a1.X, a2.X)) && (b1.X <= Math.Max(a1.X, a2.X)))
                        {
                            double result_X = b1.X;
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else
                {
                    double a = (a1.Y - a2.Y) / (a1.X - a2.X);
                    double b = (b1.Y - b2.Y) / (b1.X - b2.X);

                    // Slopes closer than 1e-7 are treated as parallel. This includes collinear
                    // overlapping segments, which return null rather than any shared point.
                    if (Math.Abs(a - b) < 0.0000001)
                        return null;

                    //x-Wert schneidene Geraden
                    double result_X = ((a * a1.X) - (b * b1.X) + b1.Y - a1.Y) / (a - b);
                    //Durch x-Wert Funktionswert der Geraden 1 und y-Wert des Schnittpunkts ermittelt
                    double result_Y = (a * (result_X - a1.X)) + a1.Y;

                    // For two non-vertical lines, a point on both lines lies within both segments
                    // exactly when its X lies within both X spans, so Y needs no check. Example: A
                    // (0,0)-(4,4) and B (0,4)-(4,0) have slopes 1 and -1. Then result_X = (0 - 0 +
                    // 4 - 0)/2 = 2 and result_Y = 2, inside both spans.
                    if ((result_X <= Math.Max(a1.X, a2.X)) && (result_X <= Math.Max(b1.X, b2.X)))
                    {
                        if ((result_X >= Math.Min(a1.X, a2.X)) && (result_X >= Math.Min(b1.X, b2.X)))
                        {
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// Projects b onto segment a1-a2. Returns the foot of the perpendicular if the
            /// projection falls within the segment and the foot is no further than tollerance from
            /// b; otherwise returns null. Vertical and horizontal segments are handled apart,
            /// because the general branch divides by dy and by the perpendicular slope. A
            /// zero-length segment reaches the general branch, where 0/0 makes every comparison
            /// false, so it returns null.
            /// </summary>
            public static Point isPointOnLine(Point a1, Point a2, Point b, double tollerance)
            {
                //first check if a1 and b intersect with the same x coordinate
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //slope is infinity -> a1 and a2 have the same x coordinate
                {
                    // Vertical case: b's Y is tested against the segment's Y span, inclusively,
                    // and then only the horizontal offset is checked. The returned foot is (a1.X,
                    // b.Y).
                    if (b.Y <= Math.Max(a1.Y, a2.Y) && b.Y >= Math.Min(a1.Y, a2.Y))
                    {
                        if (approx_value(a1.X, b.X, tollerance))
                        {
                            return new Point()
                            {
                                X = a1.X,
                                Y = b.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.Y is not between a.Y and a2.Y
                        return null;
                }
                else if (double.IsInfinity((a1.X - a2.X) / (a1.Y - a2.Y))) //slope is infinity -> a1 and a2 have the same Y coordinate
                {
                    // Horizontal case: the X span is tested first, then the vertical offset. The
                    // returned foot is (b.X, a1.Y).
                    if (b.X <= Math.Max(a1.X, a2.X) && b.X >= Math.Min(a1.X, a2.X))
                    {
                        if (approx_value(a1.Y, b.Y, tollerance))
                        {
                            return new Point()
                            {
                                X = b.X,
                                Y = a1.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.X is not between a.Y and a2.Y
                        return null;
                }
                else
                {
                    //calculate linear function derived from a1 and a2
                    //then check if b.X lies between the x coordinates of a1 and a2
                    //then calculate Y(b.X) and compare it to b.Y
                    //if distance between b and y(b.X) is smaller than tollerance return Y(b.X)

                    //m-value
                    double m = -(a1.X - a2.X) / (a1.Y - a2.Y);

                    //B-value for a1
                    double b_1 = (m * (b.X - a1.X)) + a1.Y;

                    //B-value for a2
                    double b_2 = (m * (b.X - a2.X)) + a2.Y;

                    // m = -dx/dy is the slope of the perpendicular, not of the segment. So b_1 and
                    // b_2 are the heights at b.X of the perpendiculars through a1 and through a2.
                    // b lying between them means its projection falls inside the segment.
                    if (b.Y <= Math.Max(b_1, b_2) && b.Y >= Math.Min(b_1, b_2)) //B-value is in between a1.Y and a2.Y
                    {
                        //m2-value
                        double m2 = -1 / m;

                        Point Y = new Point();

                        // This intersects the segment line y = m2(x - a1.X) + a1.Y, where m2 =
                        // -1/m is the segment's own slope, with the perpendicular y = m(x - b.X) +
                        // b.Y through b. Example: a1 (0,0), a2 (4,4), b (1,3) give m = -1, b_1 =
                        // -1, b_2 = 7, so b lies between. Then m2 = 1 and X = (0 + 1 + 3)/2 = 2, Y
                        // = 2.
                        Y.X = (((m2 * a1.X) - a1.Y) + (-m * b.X) + b.Y) / (m2 - m);

                        //Y-Wert im Schnittpunkt der Funktionen
                        Y.Y = (m2 * (Y.X - a1.X)) + a1.Y;

                        // The foot (2,2) from the example is about 1.41 from b, so tollerance 2
                        // returns it and tollerance 1 returns null. A distance exactly equal to
                        // the tolerance is accepted.
                        if (Y.distance(b) > tollerance)
                            return null;
                        else
                            return Y;
                    }
                    else
                        return null;
                }
            }
        }


        /**********************************************************************************************************************************************/
        /**********************************************************************************************************************************************/
        /**********************************************************************************************************************************************/

        public class WaysThroughObstacles
        {
            string infoMessage = "";
            /// <summary>
            /// Constructing the object runs the whole static step on rawInput. The instance holds
            /// no result of it.
            /// </summary>
            public WaysThroughObstacles(CalcData rawInput)
            {
                Execute(rawInput);
            }
            /// <summary>
            /// Replaces every forest road and forwarder way by the pieces that cutWays leaves. A
            /// way may become several ways or vanish entirely. Each piece is a new object on which
            /// only Points and the configured width from SettingParameter are set. The obstacle
            /// polygons are built once here and shared by both passes.
            /// </summary>
            public static void Execute(CalcData input)
            {
                Polygon2D[] obstaclePolys = new Polygon2D[input.ObstacleArea.Length];
                for (int i = 0; i < obstaclePolys.Length; i++)
                {
                    obstaclePolys[i] = convertToSpatialPolygon(input.ObstacleArea[i].Points);
                }
                //cut forestroads
                List<ForestRoad> cutForestrRoads = new List<ForestRoad>();
                foreach (var oriForestroad in input.ForestRoads)
                {
                    // Points inserted at obstacle crossings get Kind.Rueckweg on forest roads and
                    // Kind.Abfuhrweg on forwarder ways, so they match the way they sit on.
                    var poPoints = cutWays(input, oriForestroad.Points, Kind.Rueckweg, obstaclePolys);
                    foreach (var points in poPoints)
                    {
                        cutForestrRoads.Add((new ForestRoad()
                        {
                            Points = points,
                            Width = input.SettingParameter.forestRoadWidth
                        }));
                    }
                }
                input.ForestRoads = cutForestrRoads.ToArray();

                //cut forwarderways
                var cutForwarderWays = new List<ForwarderWay>();
                foreach (var oriForwarderway in input.ForwarderWays)
                {
                    var poPoints = cutWays(input, oriForwarderway.Points, Kind.Abfuhrweg, obstaclePolys);
                    foreach (var points in poPoints)
                    {
                        cutForwarderWays.Add((new ForwarderWay()
                        {
                            Points = points,
                            Width = input.SettingParameter.forwarderWayWidth
                        }));
                    }
                }
                input.ForwarderWays = cutForwarderWays.ToArray();
            }
            /// <summary>
            /// Works in two passes. First, every original segment is intersected with every
            /// obstacle edge and the crossings are inserted. Second, each segment is classified by
            /// whether its midpoint lies inside an obstacle polygon, and the polyline is cut into
            /// runs. Outside runs are kept. An inside run is dropped unless a connection point lies
            /// on it; then it is kept and its neighbouring outside runs stay joined. Each piece
            /// returned has at least two points, so a way with fewer than two points yields none.
            /// </summary>
            private static WayPoint[][] cutWays(CalcData input, WayPoint[] _wayPoints, Kind wayType, Polygon2D[] obstaclePolys)
            {
                var forestRoadPointList = _wayPoints.ToList();
                // Holds the crossings of one segment across all obstacles and is cleared after
                // that segment.
                List<WayPoint> intersectionPoints = new List<WayPoint>();

                //Add cut points
                for (int i = 0; i < forestRoadPointList.Count - 1; i++)
                {
                    foreach (var area in input.ObstacleArea)
                    {
                        // Obstacle edges run between consecutive listed points only. A closing
                        // edge from the last point back to the first is tested only if the
                        // obstacle repeats its first point at the end.
                        for (int j = 0; j < area.Points.Length - 1; j++)
                        {
                            var intersectionPoint = intersection_between2lines(forestRoadPointList[i], forestRoadPointList[i + 1], area.Points[j], area.Points[j + 1]);
                            if (intersectionPoint != null)
                                intersectionPoints.Add(new WayPoint(intersectionPoint, wayType, null));
                        }
                    }
                    // One crossing: it is inserted and skipped, so together with the loop's own
                    // i++ the next segment examined is the original next one. Example: P0,P1 with
                    // crossing X becomes P0,X,P1, and i moves from 0 to 2.
                    if (intersectionPoints.Count == 1)
                    {
                        forestRoadPointList.Insert(i + 1, intersectionPoints[0]);
                        i++;
                    }
                    else if (intersectionPoints.Count > 1)
                    {
                        // Several crossings on one segment are sorted by distance from the
                        // segment's start, so the polyline stays in travel order. i then skips all
                        // of them, so the new sub-segments are not intersected again.
                        intersectionPoints.Sort((x, y) => x.distance(forestRoadPointList[i]).CompareTo(y.distance(forestRoadPointList[i])));
                        forestRoadPointList.InsertRange(i + 1, intersectionPoints);
                        i += intersectionPoints.Count;
                    }
                    intersectionPoints.Clear();
                }

                //cut the cut ways at cut points and add them to the final list of ways
                var finalForestRoadPoints = new List<WayPoint[]>();
                var tempForestRoadPoints = new List<WayPoint>();
                var tempObstacleRoadPoints = new List<WayPoint>();
                for (int i = 0; i < forestRoadPointList.Count - 1; i++)
                {

                    //check if way is inside an obstacle area
                    Point2D wayMiddle = new Point2D((forestRoadPointList[i].X + forestRoadPointList[i + 1].X) / 2, (forestRoadPointList[i].Y + forestRoadPointList[i + 1].Y) / 2);
                    // Pass one split segments at the obstacle crossings it found, so the midpoint
                    // is taken to stand for the whole segment.
                    bool isInsideObstacleArea = false;
                    for (int j = 0; j < obstaclePolys.Length; j++)
                    {
                        if (obstaclePolys[j].EnclosesPoint(wayMiddle))
                        {
                            isInsideObstacleArea = true;
                            break;
                        }
                    }
                    if (isInsideObstacleArea)
                    {
                        // An inside run begins with the point where it entered. That is also the
                        // last point of the open outside piece, so a run that is kept joins the
                        // piece without a gap.
                        if (tempObstacleRoadPoints.Count == 0)
                        {
                            tempObstacleRoadPoints.Add(forestRoadPointList[i]);
                        }
                        tempObstacleRoadPoints.Add(forestRoadPointList[i + 1]);
                    }
                    else
                    {
                        {
                            // This is the first outside segment after an inside run, so the run's
                            // fate is decided before the outside segment is added.
                            if (tempObstacleRoadPoints.Count > 0)
                            {
                                //check if conn point is in obstacle area
                                bool isConnectedToConnPoint = false;
                                // Only the first group of ConnPoints is searched. A connection
                                // point within deviation_Tolerance of any segment of the run keeps
                                // the whole run.
                                foreach (var connPoint in input.ConnPoints[0])
                                {
                                    if (isConnectedToConnPoint)
                                        break;

                                    //check if connpoint is connected to line A
                                    for (int j = 0; j < tempObstacleRoadPoints.Count - 1; j++)
                                    {
                                        if (isPointOnLine(tempObstacleRoadPoints[j], tempObstacleRoadPoints[j + 1], connPoint, input.SettingParameter.deviation_Tolerance) != null)
                                        {
                                            isConnectedToConnPoint = true;
                                            break;
                                        }
                                    }
                                }

                                if (isConnectedToConnPoint)
                                {
                                    // The run is kept. Its first point is added only when the
                                    // piece is still empty, because otherwise that point already
                                    // ends the piece.
                                    if (tempForestRoadPoints.Count == 0)
                                    {
                                        tempForestRoadPoints.Add(tempObstacleRoadPoints[0]);
                                    }
                                    for (int j = 1; j < tempObstacleRoadPoints.Count; j++)
                                    {
                                        tempForestRoadPoints.Add(tempObstacleRoadPoints[j]);
                                    }
                                }
                                else
                                {
                                    // The run is dropped. The piece collected so far is finished
                                    // as a way of its own, and a new piece will begin at the run's
                                    // exit point.
                                    if (tempForestRoadPoints.Count > 0)
                                    {
                                        //Write finalForestRoadPoints
                                        finalForestRoadPoints.Add(tempForestRoadPoints.ToArray());
                                        tempForestRoadPoints.Clear();
                                    }
                                }
                                tempObstacleRoadPoints.Clear();
                            }

                            // A piece begins with the start point of its first outside segment.
                            // Example: way P0..P4 with P1-P2 and P2-P3 inside an obstacle and no
                            // connection point. This gives piece [P0,P1] and run [P1,P2,P3]. At
                            // P3-P4, [P0,P1] is emitted and [P3,P4] starts; it is emitted after
                            // the loop.
                            if (tempForestRoadPoints.Count == 0)
                            {
                                tempForestRoadPoints.Add(forestRoadPointList[i]);
                            }
                            tempForestRoadPoints.Add(forestRoadPointList[i + 1]);
                        }
                    }
                }
                // A run still open when the way ends is kept only if it is connected. Otherwise it
                // is left out, and any open piece is emitted just below.
                if (tempObstacleRoadPoints.Count > 0)
                {
                    //check if conn point is in obstacle area
                    bool isConnectedToConnPoint = false;
                    foreach (var connPoint in input.ConnPoints[0])
                    {
                        if (isConnectedToConnPoint)
                            break;

                        //check if connpoint is connected to line A
                        for (int j = 0; j < tempObstacleRoadPoints.Count - 1; j++)
                        {
                            if (isPointOnLine(tempObstacleRoadPoints[j], tempObstacleRoadPoints[j + 1], connPoint, input.SettingParameter.deviation_Tolerance) != null)
                            {
                                isConnectedToConnPoint = true;
                                break;
                            }
                        }
                    }

                    if (isConnectedToConnPoint)
                    {
                        if (tempForestRoadPoints.Count == 0)
                        {
                            tempForestRoadPoints.Add(tempObstacleRoadPoints[0]);
                        }
                        for (int j = 1; j < tempObstacleRoadPoints.Count; j++)
                        {
                            tempForestRoadPoints.Add(tempObstacleRoadPoints[j]);
                        }
                    }
                }
                // Emits the last open piece, so a way that never enters an obstacle comes back
                // whole as a single piece.
                if (tempForestRoadPoints.Count > 0)
                {
                    finalForestRoadPoints.Add(tempForestRoadPoints.ToArray());
                }
                return finalForestRoadPoints.ToArray();
            }

            /// <summary>
            /// Performs the same two-pass cut for forest roads, with a difference from cutWays.
            /// Pass one writes the inserted crossing points straight into the Points arrays of the
            /// existing road objects. Pass two then builds new roads with forestRoadWidth and
            /// replaces input.ForestRoads.
            /// </summary>
            private static void cutForestRoads(CalcData input)
            {
                /**************************************** Ways through obstacles ****************************************/
                //cut forestroads coming straight through the obstacle due to high deviation tollerance
                for (int i = 0; i < input.ForestRoads.Length; i++)
                {
                    // The point list is a copy of the array, but its WayPoint objects are the
                    // road's own. Only the inserted crossing points are new.
                    var forestRoadPointList = input.ForestRoads[i].Points.ToList();
                    List<WayPoint> intersectionPoints = new List<WayPoint>();
                    for (int j = 0; j < forestRoadPointList.Count - 1; j++)
                    {
                        foreach (var area in input.ObstacleArea)
                        {
                            for (int l = 0; l < area.Points.Length - 1; l++)
                            {
                                var intersectionPoint = intersection_between2lines(forestRoadPointList[j], forestRoadPointList[j + 1], area.Points[l], area.Points[l + 1]);
                                if (intersectionPoint != null)
                                    intersectionPoints.Add(new WayPoint(intersectionPoint, Kind.Rueckweg, null));
                            }
                        }
                        if (intersectionPoints.Count == 1)
                        {
                            forestRoadPointList.Insert(j + 1, intersectionPoints[0]);
                            j++;
                        }
                        else if (intersectionPoints.Count > 1)
                        {
                            intersectionPoints.Sort((x, y) => x.distance(forestRoadPointList[j]).CompareTo(y.distance(forestRoadPointList[j])));
                            forestRoadPointList.InsertRange(j + 1, intersectionPoints);
                            j += intersectionPoints.Count;
                        }
                        intersectionPoints.Clear();
                    }
                    // Writing here changes the existing road objects, so anyone holding
                    // input.ForestRoads sees the inserted points even before the array is replaced
                    // at the end.
                    input.ForestRoads[i].Points = forestRoadPointList.ToArray();
                }
                //remove remaining forestroads in the obstacle areas
                Polygon2D[] obstaclePolys = new Polygon2D[input.ObstacleArea.Length];
                for (int i = 0; i < obstaclePolys.Length; i++)
                {
                    obstaclePolys[i] = convertToSpatialPolygon(input.ObstacleArea[i].Points);
                }
                List<ForestRoad> cutForestrRoads = new List<ForestRoad>();
                for (int i = 0; i < input.ForestRoads.Length; i++)
                {
                    // In pass two, finalForestRoadPointList plays the part of the open piece and
                    // tempForestRoadPointList the part of the inside run, as the two lists do in
                    // cutWays.
                    List<WayPoint> finalForestRoadPointList = new List<WayPoint>();
                    List<WayPoint> tempForestRoadPointList = new List<WayPoint>();
                    for (int j = 0; j < input.ForestRoads[i].Points.Length - 1; j++)
                    {
                        //check if way is inside an obstacle area
                        Point2D wayMiddle = new Point2D((input.ForestRoads[i].Points[j].X + input.ForestRoads[i].Points[j + 1].X) / 2, (input.ForestRoads[i].Points[j].Y + input.ForestRoads[i].Points[j + 1].Y) / 2);
                        bool isInsideObstacleArea = false;
                        for (int k = 0; k < obstaclePolys.Length; k++)
                        {
                            if (obstaclePolys[k].EnclosesPoint(wayMiddle))
                            {
                                isInsideObstacleArea = true;
                                break;
                            }
                        }
                        if (isInsideObstacleArea)
                        {
                            if (tempForestRoadPointList.Count == 0)
                            {
                                tempForestRoadPointList.Add(input.ForestRoads[i].Points[j]);
                            }
                            tempForestRoadPointList.Add(input.ForestRoads[i].Points[j + 1]);
                        }
                        else
                        {
                            {
                                if (tempForestRoadPointList.Count > 0)
                                {
                                    //check if conn point is in obstacle area
                                    bool isConnectedToConnPoint = false;
                                    // As in cutWays, only the first group of ConnPoints is
                                    // consulted, and any connection point near a run segment
                                    // counts.
                                    foreach (var connPoint in input.ConnPoints[0])
                                    {
                                        if (isConnectedToConnPoint)
                                            break;

                                        //check if connpoint is connected to line A
                                        for (int k = 0; k < tempForestRoadPointList.Count - 1; k++)
                                        {
                                            if (isPointOnLine(tempForestRoadPointList[k], tempForestRoadPointList[k + 1], connPoint, input.SettingParameter.deviation_Tolerance) != null)
                                            {
                                                isConnectedToConnPoint = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (isConnectedToConnPoint)
                                    {
                                        if (finalForestRoadPointList.Count == 0)
                                        {
                                            finalForestRoadPointList.Add(tempForestRoadPointList[0]);
                                        }
                                        for (int k = 1; k < tempForestRoadPointList.Count; k++)
                                        {
                                            finalForestRoadPointList.Add(tempForestRoadPointList[k]);
                                        }
                                    }
                                    else
                                    {
                                        tempForestRoadPointList.Clear();
                                        if (finalForestRoadPointList.Count > 0)
                                        {
                                            //Write finalForestRoadPointList
                                            cutForestrRoads.Add(new ForestRoad()
                                            {
                                                Points = finalForestRoadPointList.ToArray(),
                                                Width = input.SettingParameter.forestRoadWidth
                                            });
                                            finalForestRoadPointList.Clear();
                                        }
                                    }
                                }

                                if (finalForestRoadPointList.Count == 0)
                                {
                                    finalForestRoadPointList.Add(input.ForestRoads[i].Points[j]);
                                }
                                finalForestRoadPointList.Add(input.ForestRoads[i].Points[j + 1]);
                            }
                        }
                    }
                    // A run still open at the end of the road is judged by the same connection
                    // test as one closed by an outside segment.
                    if (tempForestRoadPointList.Count > 0)
                    {
                        //check if conn point is in obstacle area
                        bool isConnectedToConnPoint = false;
                        foreach (var connPoint in input.ConnPoints[0])
                        {
                            if (isConnectedToConnPoint)
                                break;

                            //check if connpoint is connected to line A
                            for (int j = 0; j < tempForestRoadPointList.Count - 1; j++)
                            {
                                if (isPointOnLine(tempForestRoadPointList[j], tempForestRoadPointList[j + 1], connPoint, input.SettingParameter.deviation_Tolerance) != null)
                                {
                                    isConnectedToConnPoint = true;
                                    break;
                                }
                            }
                        }

                        if (isConnectedToConnPoint)
                        {
                            if (finalForestRoadPointList.Count == 0)
                            {
                                finalForestRoadPointList.Add(tempForestRoadPointList[0]);
                            }
                            for (int j = 1; j < tempForestRoadPointList.Count; j++)
                            {
                                finalForestRoadPointList.Add(tempForestRoadPointList[j]);
                            }
                        }
                        else
                        {
                            tempForestRoadPointList.Clear();
                            if (finalForestRoadPointList.Count > 0)
                            {
                                //Write finalForestRoadPointList
                                cutForestrRoads.Add(new ForestRoad()
                                {
                                    Points = finalForestRoadPointList.ToArray(),
                                    Width = input.SettingParameter.forestRoadWidth
                                });
                                finalForestRoadPointList.Clear();
                            }
                        }
                    }
                    else if (finalForestRoadPointList.Count > 0)
                    {
                        //Write finalForestRoadPointList
                        cutForestrRoads.Add(new ForestRoad()
                        {
                            Points = finalForestRoadPointList.ToArray(),
                            Width = input.SettingParameter.forestRoadWidth
                        });
                    }
                }
                input.ForestRoads = cutForestrRoads.ToArray();
            }

            /// <summary>
            /// The forwarder-way counterpart of cutForestRoads. Inserted points get Kind.Abfuhrweg
            /// and the new ways get forwarderWayWidth; the two passes are the same.
            /// </summary>
            private static void cutForwarderWays(CalcData input)
            {
                /**************************************** Ways through obstacles ****************************************/
                //cut forwarderways coming straight through the obstacle due to high deviation tollerance
                for (int i = 0; i < input.ForwarderWays.Length; i++)
                {
                    var forwarderWayPointList = input.ForwarderWays[i].Points.ToList();
                    List<WayPoint> intersectionPoints = new List<WayPoint>();
                    for (int j = 0; j < forwarderWayPointList.Count - 1; j++)
                    {
                        foreach (var area in input.ObstacleArea)
                        {
                            for (int l = 0; l < area.Points.Length - 1; l++)
                            {
                                var intersectionPoint = intersection_between2lines(forwarderWayPointList[j], forwarderWayPointList[j + 1], area.Points[l], area.Points[l + 1]);
                                if (intersectionPoint != null)
                                    intersectionPoints.Add(new WayPoint(intersectionPoint, Kind.Abfuhrweg, null));
                            }
                        }
                        if (intersectionPoints.Count == 1)
                        {
                            forwarderWayPointList.Insert(j + 1, intersectionPoints[0]);
                            j++;
                        }
                        else if (intersectionPoints.Count > 1)
                        {
                            intersectionPoints.Sort((x, y) => x.distance(forwarderWayPointList[j]).CompareTo(y.distance(forwarderWayPointList[j])));
                            forwarderWayPointList.InsertRange(j + 1, intersectionPoints);
                            j += intersectionPoints.Count;
                        }
                        intersectionPoints.Clear();
                    }
                    // As with forest roads, pass one writes the longer point arrays into the
                    // existing forwarder way objects.
                    input.ForwarderWays[i].Points = forwarderWayPointList.ToArray();
                }
                //remove remaining forwarderways in the obstacle areas
                Polygon2D[] obstaclePolys = new Polygon2D[input.ObstacleArea.Length];
                for (int i = 0; i < obstaclePolys.Length; i++)
                {
                    obstaclePolys[i] = convertToSpatialPolygon(input.ObstacleArea[i].Points);
                }
                List<ForwarderWay> cutForwarderWays = new List<ForwarderWay>();
                for (int i = 0; i < input.ForwarderWays.Length; i++)
                {
                    List<WayPoint> finalForwarderWayPointList = new List<WayPoint>();
                    List<WayPoint> tempForwarderWayPointList = new List<WayPoint>();
                    for (int j = 0; j < input.ForwarderWays[i].Points.Length - 1; j++)
                    {
                        //check if way is inside an obstacle area
                        Point2D wayMiddle = new Point2D((input.ForwarderWays[i].Points[j].X + input.ForwarderWays[i].Points[j + 1].X) / 2, (input.ForwarderWays[i].Points[j].Y + input.ForwarderWays[i].Points[j + 1].Y) / 2);
                        bool isInsideObstacleArea = false;
                        for (int k = 0; k < obstaclePolys.Length; k++)
                        {
                            if (obstaclePolys[k].EnclosesPoint(wayMiddle))
                            {
                                isInsideObstacleArea = true;
                                break;
                            }
                        }
                        if (isInsideObstacleArea)
                        {
                            if (tempForwarderWayPointList.Count == 0)
                            {
                                tempForwarderWayPointList.Add(input.ForwarderWays[i].Points[j]);
                            }
                            tempForwarderWayPointList.Add(input.ForwarderWays[i].Points[j + 1]);
                        }
                        else
                        {
                            {
                                if (tempForwarderWayPointList.Count > 0)
                                {
                                    //check if conn point is in obstacle area
                                    bool isConnectedToConnPoint = false;
                                    foreach (var connPoint in input.ConnPoints[0])
                                    {
                                        if (isConnectedToConnPoint)
                                            break;

                                        //check if connpoint is connected to line A
                                        for (int k = 0; k < tempForwarderWayPointList.Count - 1; k++)
                                        {
                                            if (isPointOnLine(tempForwarderWayPointList[k], tempForwarderWayPointList[k + 1], connPoint, input.SettingParameter.deviation_Tolerance) != null)
                                            {
                                                isConnectedToConnPoint = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (isConnectedToConnPoint)
                                    {
                                        if (finalForwarderWayPointList.Count == 0)
                                        {
                                            finalForwarderWayPointList.Add(tempForwarderWayPointList[0]);
                                        }
                                        for (int k = 1; k < tempForwarderWayPointList.Count; k++)
                                        {
                                            finalForwarderWayPointList.Add(tempForwarderWayPointList[k]);
                                        }
                                    }
                                    else
                                    {
                                        tempForwarderWayPointList.Clear();
                                        if (finalForwarderWayPointList.Count > 0)
                                        {
                                            //Write finalForwarderWayPointList
                                            cutForwarderWays.Add(new ForwarderWay()
                                            {
                                                Points = finalForwarderWayPointList.ToArray(),
                                                Width = input.SettingParameter.forwarderWayWidth
                                            });
                                            finalForwarderWayPointList.Clear();
                                        }
                                    }
                                }

                                if (finalForwarderWayPointList.Count == 0)
                                {
                                    finalForwarderWayPointList.Add(input.ForwarderWays[i].Points[j]);
                                }
                                finalForwarderWayPointList.Add(input.ForwarderWays[i].Points[j + 1]);
                            }
                        }
                    }
                    if (tempForwarderWayPointList.Count > 0)
                    {
                        //check if conn point is in obstacle area
                        bool isConnectedToConnPoint = false;
                        foreach (var connPoint in input.ConnPoints[0])
                        {
                            if (isConnectedToConnPoint)
                                break;

                            //check if connpoint is connected to line A
                            for (int j = 0; j < tempForwarderWayPointList.Count - 1; j++)
                            {
                                if (isPointOnLine(tempForwarderWayPointList[j], tempForwarderWayPointList[j + 1], connPoint, input.SettingParameter.deviation_Tolerance) != null)
                                {
                                    isConnectedToConnPoint = true;
                                    break;
                                }
                            }
                        }

                        if (isConnectedToConnPoint)
                        {
                            if (finalForwarderWayPointList.Count == 0)
                            {
                                finalForwarderWayPointList.Add(tempForwarderWayPointList[0]);
                            }
                            for (int j = 1; j < tempForwarderWayPointList.Count; j++)
                            {
                                finalForwarderWayPointList.Add(tempForwarderWayPointList[j]);
                            }
                        }
                        else
                        {
                            tempForwarderWayPointList.Clear();
                            if (finalForwarderWayPointList.Count > 0)
                            {
                                //Write finalForwarderWayPointList
                                cutForwarderWays.Add(new ForwarderWay()
                                {
                                    Points = finalForwarderWayPointList.ToArray(),
                                    Width = input.SettingParameter.forwarderWayWidth
                                });
                                finalForwarderWayPointList.Clear();
                            }
                        }
                    }
                    else if (finalForwarderWayPointList.Count > 0)
                    {
                        //Write finalForwarderWayPointList
                        cutForwarderWays.Add(new ForwarderWay()
                        {
                            Points = finalForwarderWayPointList.ToArray(),
                            Width = input.SettingParameter.forwarderWayWidth
                        });
                    }
                }
                input.ForwarderWays = cutForwarderWays.ToArray();
            }

            /// <summary>
            /// Same inclusive check as ClipWays.approx_value; isPointOnLine in this class calls
            /// this copy. Example: 3.0 and 3.4 with deviation 0.5 differ by 0.4, so the result is
            /// true.
            /// </summary>
            public static bool approx_value(double a, double b, double deviation)
            {
                if (Math.Abs(a - b) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Inclusive Euclidean distance test. Example: (1,1) and (2,2) are about 1.414 apart,
            /// so deviation 1.4 gives false and 1.5 gives true.
            /// </summary>
            public static bool approxPointDistance(Point a, Point b, double deviation)
            {
                if (Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same segment crossing test as in ClipWays. Here cutWays passes a way segment as a
            /// and an obstacle edge as b. The bounds are inclusive, so a way passing exactly
            /// through an obstacle vertex can be reported by both edges meeting there, and each
            /// report becomes an inserted point.
            /// </summary>
            public static Point intersection_between2lines(Point a1, Point a2, Point b1, Point b2)
            {
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //Steigung -Ungendlich
                {
                    if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //beide Steigung -Unendlich
                    {
                        return null;
                    }
                    else //Steigung -Ungendlich und nicht beide Steigung -Unendlich
                    {
                        // Vertical example: way (0,0)-(0,4) against edge (-1,1)-(1,3). The edge
                        // slope is 1, so result_Y = 1*(0-(-1)) + 1 = 2. Both Y spans and the
                        // edge's X span contain the point, so (0,2) is returned.
                        double result_Y = (((b1.Y - b2.Y) / (b1.X - b2.X)) * (a1.X - b1.X)) + b1.Y;
                        if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                        {
                            if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (a1.X >= Math.Min(b1.X, b2.X)) && (a1.X <= Math.Max(b1.X, b2.X)))
                            {
                                double result_X = a1.X;
                                return new Point()
                                {
                                    X = result_X,
                                    Y = result_Y
                                };
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                }
                else if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //Steigung -Ungendlich (Da Linie 1 Steigung 0 ist. -> im else-Teil)
                {
                    double result_Y = (((a1.Y - a2.Y) / (a1.X - a2.X)) * (b1.X - a1.X)) + a1.Y;
                    if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                    {
                        if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (b1.X >= Math.Min(a1.X, a2.X)) && (b1.X <= Math.Max(a1.X, a2.X)))
                        {
                            double result_X = b1.X;
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else
                {
                    // Both slopes are finite here, because vertical segments were handled above.
                    // They can still be NaN for a zero-length segment, which then yields null.
                    double a = (a1.Y - a2.Y) / (a1.X - a2.X);
                    double b = (b1.Y - b2.Y) / (b1.X - b2.X);

                    if (Math.Abs(a - b) < 0.0000001)
                        return null;

                    //x-Wert schneidene Geraden
                    double result_X = ((a * a1.X) - (b * b1.X) + b1.Y - a1.Y) / (a - b);
                    //Durch x-Wert Funktionswert der Geraden 1 und y-Wert des Schnittpunkts ermittelt
                    double result_Y = (a * (result_X - a1.X)) + a1.Y;

                    if ((result_X <= Math.Max(a1.X, a2.X)) && (result_X <= Math.Max(b1.X, b2.X)))
                    {
                        if ((result_X >= Math.Min(a1.X, a2.X)) && (result_X >= Math.Min(b1.X, b2.X)))
                        {
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// Same projection test as in ClipWays. In this class it decides whether a connection
            /// point lies on an inside run, so its tolerance decides which obstacle stretches
            /// survive.
            /// </summary>
            public static Point isPointOnLine(Point a1, Point a2, Point b, double tollerance)
            {
                //first check if a1 and b intersect with the same x coordinate
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //slope is infinity -> a1 and a2 have the same x coordinate
                {
                    if (b.Y <= Math.Max(a1.Y, a2.Y) && b.Y >= Math.Min(a1.Y, a2.Y))
                    {
                        if (approx_value(a1.X, b.X, tollerance))
                        {
                            return new Point()
                            {
                                X = a1.X,
                                Y = b.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.Y is not between a.Y and a2.Y
                        return null;
                }
                else if (double.IsInfinity((a1.X - a2.X) / (a1.Y - a2.Y))) //slope is infinity -> a1 and a2 have the same Y coordinate
                {
                    // Horizontal example: segment (0,5)-(10,5), point (4,5.3), tolerance 0.5. X =
                    // 4 is within 0 to 10 and the Y offset is 0.3, so the foot (4,5) is returned.
                    if (b.X <= Math.Max(a1.X, a2.X) && b.X >= Math.Min(a1.X, a2.X))
                    {
                        if (approx_value(a1.Y, b.Y, tollerance))
                        {
                            return new Point()
                            {
                                X = b.X,
                                Y = a1.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.X is not between a.Y and a2.Y
                        return null;
                }
                else
                {
                    //calculate linear function derived from a1 and a2
                    //then check if b.X lies between the x coordinates of a1 and a2
                    //then calculate Y(b.X) and compare it to b.Y
                    //if distance between b and y(b.X) is smaller than tollerance return Y(b.X)

                    //m-value
                    double m = -(a1.X - a2.X) / (a1.Y - a2.Y);

                    //B-value for a1
                    double b_1 = (m * (b.X - a1.X)) + a1.Y;

                    //B-value for a2
                    double b_2 = (m * (b.X - a2.X)) + a2.Y;

                    if (b.Y <= Math.Max(b_1, b_2) && b.Y >= Math.Min(b_1, b_2)) //B-value is in between a1.Y and a2.Y
                    {
                        //m2-value
                        double m2 = -1 / m;

                        Point Y = new Point();

                        Y.X = (((m2 * a1.X) - a1.Y) + (-m * b.X) + b.Y) / (m2 - m);

                        //Y-Wert im Schnittpunkt der Funktionen
                        Y.Y = (m2 * (Y.X - a1.X)) + a1.Y;

                        if (Y.distance(b) > tollerance)
                            return null;
                        else
                            return Y;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// Copies only X and Y into MathNet Point2D values, so the polygon used for
            /// EnclosesPoint ignores each point's kind and transport distance. The order of the
            /// points defines the polygon's edges.
            /// </summary>
            private static Polygon2D convertToSpatialPolygon(WayPoint[] points)
            {
                Point2D[] spatialPoints = new Point2D[points.Length];
                for (int ix = 0; ix < points.Length; ix++)
                {
                    spatialPoints[ix] = new Point2D(points[ix].X, points[ix].Y);
                }
                return new Polygon2D(spatialPoints);
            }

            /// <summary>
            /// Same coordinate copy as above, without building a polygon.
            /// </summary>
            private static Point2D[] convertToSpatialPointArray(WayPoint[] points)
            {
                Point2D[] spatialPoints = new Point2D[points.Length];
                for (int ix = 0; ix < points.Length; ix++)
                {
                    spatialPoints[ix] = new Point2D(points[ix].X, points[ix].Y);
                }
                return spatialPoints;
            }
        }


        /**********************************************************************************************************************************************/
        /**********************************************************************************************************************************************/
        /**********************************************************************************************************************************************/
        public class AddTransportDistancesToWaysAndRoads
        {
            /// <summary>
            /// Wraps a forest road together with its junction nodes. ToArray copies only the array,
            /// so the wrapper and the original road share the same WayPoint objects. A
            /// Transport_Distance set through one is seen through the other, while inserted points
            /// appear only in the wrapper until they are written back.
            /// </summary>
            private class ForestRoadWithNodes : ForestRoad
            {
                public List<Node> nodes;

                public ForestRoadWithNodes(ForestRoad forestRoad)
                {
                    Points = forestRoad.Points.ToArray();
                    Width = forestRoad.Width;
                    nodes = new List<Node>();
                }
            }

            /// <summary>
            /// Same wrapper for forwarder ways. Its nodes link forwarder points to forest road
            /// points.
            /// </summary>
            private class ForwarderWayWithNodes : ForwarderWay
            {
                public List<Node> nodes;

                public ForwarderWayWithNodes(ForwarderWay forwarderWay)
                {
                    Points = forwarderWay.Points.ToArray();
                    Width = forwarderWay.Width;
                    nodes = new List<Node>();
                }
            }

            /// <summary>
            /// A directed link from a point on one way to a point on a forest road within
            /// deviation_Tolerance, stored as indices into the wrapper arrays. Nodes are built
            /// after all crossing points are inserted and nothing is inserted later, so the indices
            /// stay valid. Node does not override Equals, so the processed check in
            /// expandTransportDistancesSub compares references.
            /// </summary>
            private class Node
            {
                /// <summary>
                /// This is the forwarder way's index for links held by a forwarder wrapper, and the
                /// road's own index for links held by a forest road wrapper.
                /// </summary>
                public int sourceWayIndex;
                public int sourcePointIndex;
                /// <summary>
                /// Always indexes rückewegeNodes, because both node builders point their links at
                /// forest roads.
                /// </summary>
                public int targetWayIndex;
                public int targetPointIndex;

                public Node(int _sourceWayIndex, int _sourcePointIndex, int _targetWayIndex, int _targetPointIndex)
                {
                    sourceWayIndex = _sourceWayIndex;
                    sourcePointIndex = _sourcePointIndex;
                    targetWayIndex = _targetWayIndex;
                    targetPointIndex = _targetPointIndex;
                }
            }

            /// <summary>
            /// Set only by the CalcData constructor, which turns everythingFine false and adds one
            /// message line for each forest road left without a distance.
            /// </summary>
            bool everythingFine = true;
            string infoMessage = "";
            /// <summary>
            /// Counts calls to expandTransportDistancesSub over the object's lifetime. It is never
            /// reset.
            /// </summary>
            public double loopCounter = 0;

            /// <summary>
            /// Runs the same steps as Execute on this instance, then reports forest roads whose
            /// first point still has no transport distance. Only the first point of each road is
            /// inspected for that report.
            /// </summary>
            public AddTransportDistancesToWaysAndRoads(CalcData input)
            {
                ForestRoad[] rückewege = input.ForestRoads;
                ForwarderWay[] abfuhrwege = input.ForwarderWays;
                Restriction restrictions = input.SettingParameter;

                // convert input.Way into a list of WaysAndNodes
                ForestRoadWithNodes[] rückewegeNodes = new ForestRoadWithNodes[rückewege.Length];
                for (int i = 0; i < rückewege.Length; i++)
                {
                    rückewegeNodes[i] = new ForestRoadWithNodes(rückewege[i]);
                }
                ForwarderWayWithNodes[] abfuhrwegeNodes = new ForwarderWayWithNodes[abfuhrwege.Length];
                for (int i = 0; i < abfuhrwege.Length; i++)
                {
                    abfuhrwegeNodes[i] = new ForwarderWayWithNodes(abfuhrwege[i]);
                }
                // The order matters. Crossing points must be inserted first, so that crossings
                // become shared coordinates that the node builders can pair. Forwarder points must
                // be zeroed before the expansion reads them as starting values. Both node lists
                // must exist before the expansion walks them.
                addPointsOfIntersections(rückewegeNodes, abfuhrwegeNodes);
                setForwaderWayTransportdistance(abfuhrwegeNodes);
                getMainNodes(rückewegeNodes, abfuhrwegeNodes, restrictions);
                getNodes(rückewegeNodes, restrictions);
                expandTransportDistances(rückewegeNodes, abfuhrwegeNodes, restrictions);

                // The wrappers' arrays, which may now hold crossing points, are copied back by
                // index onto the caller's road objects. The wrappers were created in the same
                // index order.
                for (int i = 0; i < rückewegeNodes.Length; i++)
                {
                    rückewege[i].Points = rückewegeNodes[i].Points;
                }
                for (int i = 0; i < abfuhrwegeNodes.Length; i++)
                {
                    abfuhrwege[i].Points = abfuhrwegeNodes[i].Points;
                }

                for (int i = 0; i < rückewege.Length; i++)
                {
                    // A forest road never reached from a forwarder way keeps a null distance at
                    // its first point. The message names that road's index.
                    if (rückewege[i].Points[0].Transport_Distance == null)
                    {
                        infoMessage += "Der Rückeweg mit dem Index (" + i.ToString() + ") ist an keinen Abfuhrweg angebunden\n";
                        everythingFine = false;
                    }
                }
            }

            /// <summary>
            /// Used by Execute to get an instance for the instance methods. It does nothing itself.
            /// </summary>
            public AddTransportDistancesToWaysAndRoads()
            {
            }

            /// <summary>
            /// The form used by RehashCalcData: the same pipeline as the CalcData constructor,
            /// without the report. Forwarder ways get distance 0 and each forwarder/forest contact
            /// becomes a node. Distances then grow along forest roads by segment length and pass
            /// into other forest roads at shared points.
            /// </summary>
            public static void Execute(CalcData input)
            {
                ForestRoad[] rückewege = input.ForestRoads;
                ForwarderWay[] abfuhrwege = input.ForwarderWays;
                Restriction restrictions = input.SettingParameter;

                var self = new AddTransportDistancesToWaysAndRoads();
                // convert input.Way into a list of WaysAndNodes
                ForestRoadWithNodes[] rückewegeNodes = new ForestRoadWithNodes[rückewege.Length];
                for (int i = 0; i < rückewege.Length; i++)
                {
                    rückewegeNodes[i] = new ForestRoadWithNodes(rückewege[i]);
                }
                ForwarderWayWithNodes[] abfuhrwegeNodes = new ForwarderWayWithNodes[abfuhrwege.Length];
                for (int i = 0; i < abfuhrwege.Length; i++)
                {
                    abfuhrwegeNodes[i] = new ForwarderWayWithNodes(abfuhrwege[i]);
                }
                self.addPointsOfIntersections(rückewegeNodes, abfuhrwegeNodes);
                self.setForwaderWayTransportdistance(abfuhrwegeNodes);
                self.getMainNodes(rückewegeNodes, abfuhrwegeNodes, restrictions);
                self.getNodes(rückewegeNodes, restrictions);
                self.expandTransportDistances(rückewegeNodes, abfuhrwegeNodes, restrictions);

                for (int i = 0; i < rückewegeNodes.Length; i++)
                {
                    rückewege[i].Points = rückewegeNodes[i].Points;
                }

                for (int i = 0; i < abfuhrwegeNodes.Length; i++)
                {
                    abfuhrwege[i].Points = abfuhrwegeNodes[i].Points;
                }
            }

            /// <summary>
            /// Inserts each crossing as a new point into both polylines, so crossings become shared
            /// vertices. Every forwarder way is crossed with every forest road, then every pair of
            /// forest roads is crossed; forwarder ways are not crossed with each other. Inserted
            /// points get only Type, X and Y from the object initializer, so they carry no
            /// transport distance yet.
            /// </summary>
            private void addPointsOfIntersections(ForestRoadWithNodes[] rückewegeNodes, ForwarderWayWithNodes[] abfuhrwegeNodes)
            {
                foreach (var abfuhrwegNode in abfuhrwegeNodes)
                {
                    //convert abfuhrwegNode to a list for easier handling
                    var abfuhrwegPointList = abfuhrwegNode.Points.ToList();

                    foreach (var rückewegNode in rückewegeNodes)
                    {
                        //convert rückewegNode to a list for easier handling
                        var rückewegPointList = rückewegNode.Points.ToList();

                        //search intersections
                        for (int abfuhrwegPointListIndex = 0; abfuhrwegPointListIndex < abfuhrwegPointList.Count - 1; abfuhrwegPointListIndex++)
                        {
                            // After a crossing, both indices step past the new point. The forest
                            // road index also steps over the rest of the split segment through the
                            // loop's own increment. Later comparisons for this forwarder segment
                            // use only its part beyond the crossing.
                            for (int rueckewegPointListIndex = 0; rueckewegPointListIndex < rückewegPointList.Count - 1; rueckewegPointListIndex++)
                            {
                                //calculate intersection point
                                var intersectionPoint = intersection_between2lines(abfuhrwegPointList[abfuhrwegPointListIndex], abfuhrwegPointList[abfuhrwegPointListIndex + 1],
                                    rückewegPointList[rueckewegPointListIndex], rückewegPointList[rueckewegPointListIndex + 1]);
                                if (intersectionPoint != null)
                                {
                                    //add intersection to both WayPointLists
                                    rückewegPointList.Insert(rueckewegPointListIndex + 1, new WayPoint()
                                    {
                                        Type = Kind.Rueckweg,
                                        X = intersectionPoint.X,
                                        Y = intersectionPoint.Y
                                    });
                                    rueckewegPointListIndex++;
                                    abfuhrwegPointList.Insert(abfuhrwegPointListIndex + 1, new WayPoint()
                                    {
                                        Type = Kind.Abfuhrweg,
                                        X = intersectionPoint.X,
                                        Y = intersectionPoint.Y
                                    });
                                    abfuhrwegPointListIndex++;
                                }
                            }
                        }
                        //convert the lists back to the WayPoint[] arrays
                        rückewegNode.Points = rückewegPointList.ToArray();
                    }
                    // Each forest road is written back right after its pass, so it gathers
                    // crossings from every forwarder way in turn. The forwarder way is written
                    // back once, after all forest roads.
                    abfuhrwegNode.Points = abfuhrwegPointList.ToArray();
                }
                //to check for intersections between the forest roads themselves
                for (int rueckewegNodeIndex = 0; rueckewegNodeIndex < rückewegeNodes.Length; rueckewegNodeIndex++)
                {
                    // Road i's list is read once and written back after all later roads. Road j's
                    // list is written back after each pair, so when j later becomes the first road
                    // it already holds its crossing with road i.
                    var rückewegPointList = rückewegeNodes[rueckewegNodeIndex].Points.ToList();
                    for (int rueckewegNodeIndex2 = rueckewegNodeIndex + 1; rueckewegNodeIndex2 < rückewegeNodes.Length; rueckewegNodeIndex2++)
                    {
                        var rückewegPointList2 = rückewegeNodes[rueckewegNodeIndex2].Points.ToList();

                        //search intersections
                        for (int rueckewegPointListIndex = 0; rueckewegPointListIndex < rückewegPointList.Count - 1; rueckewegPointListIndex++)
                        {
                            for (int rueckewegPointListIndex2 = 0; rueckewegPointListIndex2 < rückewegPointList2.Count - 1; rueckewegPointListIndex2++)
                            {
                                //calculate intersection point
                                var intersectionPoint = intersection_between2lines(rückewegPointList[rueckewegPointListIndex], rückewegPointList[rueckewegPointListIndex + 1],
                                    rückewegPointList2[rueckewegPointListIndex2], rückewegPointList2[rueckewegPointListIndex2 + 1]);
                                // Crossings between two forest roads get Kind.Rueckweg on both
                                // sides.
                                if (intersectionPoint != null)
                                {
                                    //add intersection to both WayPointLists
                                    rückewegPointList.Insert(rueckewegPointListIndex + 1, new WayPoint()
                                    {
                                        Type = Kind.Rueckweg,
                                        X = intersectionPoint.X,
                                        Y = intersectionPoint.Y
                                    });
                                    rueckewegPointListIndex++;
                                    rückewegPointList2.Insert(rueckewegPointListIndex2 + 1, new WayPoint()
                                    {
                                        Type = Kind.Rueckweg,
                                        X = intersectionPoint.X,
                                        Y = intersectionPoint.Y
                                    });
                                    rueckewegPointListIndex2++;
                                }
                            }
                        }
                        rückewegeNodes[rueckewegNodeIndex2].Points = rückewegPointList2.ToArray();
                    }
                    rückewegeNodes[rueckewegNodeIndex].Points = rückewegPointList.ToArray();
                }
            }

            /// <summary>
            /// Forwarder ways are the destination, so all their points, inserted crossings
            /// included, start at distance 0. The WayPoint objects are shared with the input ways,
            /// so the caller's points change as well.
            /// </summary>
            private void setForwaderWayTransportdistance(ForwarderWayWithNodes[] abfuhrwegeNodes)
            {
                foreach (var abfuhrwegNode in abfuhrwegeNodes)
                {
                    foreach (var abfuhrwegPoint in abfuhrwegNode.Points)
                    {
                        abfuhrwegPoint.Transport_Distance = 0;
                    }
                }
            }

            /// <summary>
            /// Links every forwarder point to every forest road point within deviation_Tolerance
            /// and stores the link on the forwarder wrapper. Crossings inserted earlier sit at the
            /// same coordinates on both ways (distance 0), so each crossing yields a link. A road
            /// end that merely stops near a forwarder point is linked too. The work grows with the
            /// product of all point counts.
            /// </summary>
            private void getMainNodes(ForestRoadWithNodes[] rückewegeNodes, ForwarderWayWithNodes[] abfuhrwegeNodes, Restriction restrictions)
            {
                for (int abfuhrwegNodeIndex = 0; abfuhrwegNodeIndex < abfuhrwegeNodes.Length; abfuhrwegNodeIndex++)
                {
                    var abfuhrwegPoints = abfuhrwegeNodes[abfuhrwegNodeIndex].Points;

                    for (int rueckewegNodeIndex = 0; rueckewegNodeIndex < rückewegeNodes.Length; rueckewegNodeIndex++)
                    {
                        var rueckewegPoints = rückewegeNodes[rueckewegNodeIndex].Points;

                        for (int abfuhrwegPointIndex = 0; abfuhrwegPointIndex < abfuhrwegPoints.Length; abfuhrwegPointIndex++)
                        {
                            for (int rueckewegPointIndex = 0; rueckewegPointIndex < rueckewegPoints.Length; rueckewegPointIndex++)
                            {
                                // Forwarder vertices that are not crossings can link here as well,
                                // when a forest road vertex lies within tolerance.
                                if (approxPointDistance(abfuhrwegPoints[abfuhrwegPointIndex], rueckewegPoints[rueckewegPointIndex], restrictions.deviation_Tolerance))
                                {
                                    // A link counts as existing when forwarder point, road index
                                    // and road point index all match. The forwarder way index is
                                    // implicit, because each way keeps its own list.
                                    bool nodeExists = false;
                                    foreach (var existingNode in abfuhrwegeNodes[abfuhrwegNodeIndex].nodes)
                                    {
                                        if (existingNode.sourcePointIndex == abfuhrwegPointIndex && existingNode.targetWayIndex == rueckewegNodeIndex && existingNode.targetPointIndex == rueckewegPointIndex)
                                        {
                                            nodeExists = true;
                                            break;
                                        }
                                    }
                                    if (!nodeExists)
                                    {
                                        abfuhrwegeNodes[abfuhrwegNodeIndex].nodes.Add(new Node(
                                            abfuhrwegNodeIndex,
                                            abfuhrwegPointIndex,
                                            rueckewegNodeIndex,
                                            rueckewegPointIndex
                                            )
                                        );
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Links points of different forest roads that lie within deviation_Tolerance, in both
            /// directions. The link i-&gt;j goes on road i and j-&gt;i on road j, so the expansion
            /// can pass from either road into the other. Points of the same road are never linked.
            /// </summary>
            private void getNodes(ForestRoadWithNodes[] rückewegeNodes, Restriction restrictions)
            {
                for (int rueckewegNodeIndex = 0; rueckewegNodeIndex < rückewegeNodes.Length; rueckewegNodeIndex++)
                {
                    for (int rueckewegNodeIndex2 = rueckewegNodeIndex + 1; rueckewegNodeIndex2 < rückewegeNodes.Length; rueckewegNodeIndex2++)
                    {
                        for (int rueckewegPointIndex = 0; rueckewegPointIndex < rückewegeNodes[rueckewegNodeIndex].Points.Length; rueckewegPointIndex++)
                        {
                            for (int rueckewegPointIndex2 = 0; rueckewegPointIndex2 < rückewegeNodes[rueckewegNodeIndex2].Points.Length; rueckewegPointIndex2++)
                            {
                                // Every point pair of the two roads is compared, so one crossing
                                // inserted on both roads, plus any vertices close to it, can yield
                                // several links.
                                if (approxPointDistance(rückewegeNodes[rueckewegNodeIndex].Points[rueckewegPointIndex], rückewegeNodes[rueckewegNodeIndex2].Points[rueckewegPointIndex2], restrictions.deviation_Tolerance))
                                {
                                    bool nodeExists = false;
                                    foreach (var existingNode in rückewegeNodes[rueckewegNodeIndex].nodes)
                                    {
                                        if (existingNode.sourcePointIndex == rueckewegPointIndex && existingNode.targetWayIndex == rueckewegNodeIndex2 && existingNode.targetPointIndex == rueckewegPointIndex2)
                                        {
                                            nodeExists = true;
                                            break;
                                        }
                                    }
                                    if (!nodeExists)
                                    {
                                        rückewegeNodes[rueckewegNodeIndex].nodes.Add(new Node(
                                            rueckewegNodeIndex,
                                            rueckewegPointIndex,
                                            rueckewegNodeIndex2,
                                            rueckewegPointIndex2
                                            )
                                        );
                                    }
                                    // The check is reset for the reverse link, which lives in road
                                    // j's own list.
                                    nodeExists = false;
                                    foreach (var existingNode in rückewegeNodes[rueckewegNodeIndex2].nodes)
                                    {
                                        if (existingNode.sourcePointIndex == rueckewegPointIndex2 && existingNode.targetWayIndex == rueckewegNodeIndex && existingNode.targetPointIndex == rueckewegPointIndex)
                                        {
                                            nodeExists = true;
                                            break;
                                        }
                                    }
                                    if (!nodeExists)
                                    {
                                        rückewegeNodes[rueckewegNodeIndex2].nodes.Add(new Node(
                                            rueckewegNodeIndex2,
                                            rueckewegPointIndex2,
                                            rueckewegNodeIndex,
                                            rueckewegPointIndex
                                            )
                                        );
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Seeds each forest road point reached by a forwarder link with that forwarder point's
            /// distance, which is 0, then spreads it. A seed runs only when it improves the stored
            /// value, meaning the stored value is null or larger. Each seed gets a fresh processed
            /// list, so a node visited under one seed can be visited again under the next.
            /// </summary>
            private void expandTransportDistances(ForestRoadWithNodes[] rückewegeNodes, ForwarderWayWithNodes[] abfuhrwegeNodes, Restriction restrictions)
            {
                foreach (var abfuhrwegNode in abfuhrwegeNodes)
                {
                    foreach (var node in abfuhrwegNode.nodes)
                    {
                        // Comparisons of double? values are false when either side is null, so the
                        // explicit null test is what lets a first value be written.
                        var standingTransportDistance = rückewegeNodes[node.targetWayIndex].Points[node.targetPointIndex].Transport_Distance;
                        var incomingTransportDistance = abfuhrwegNode.Points[node.sourcePointIndex].Transport_Distance;

                        if (standingTransportDistance == null || incomingTransportDistance < standingTransportDistance)
                        {
                            rückewegeNodes[node.targetWayIndex].Points[node.targetPointIndex].Transport_Distance = incomingTransportDistance;
                            var nodes = new List<Node>();
                            expandTransportDistancesSub(node, nodes, rückewegeNodes, abfuhrwegeNodes, restrictions);

                        }
                    }
                }
            }

            /// <summary>
            /// Spreads the distance at the node's target point along that forest road in both
            /// directions, adding segment lengths. Each direction stops at the first neighbour that
            /// already has an equal or smaller distance; upPointIndex and downPointIndex mark the
            /// stretch that was reached. Links of this road that start inside that stretch pass
            /// their value to the linked road's point and recurse there. Each node is entered once
            /// per seed, which bounds the recursion.
            /// </summary>
            private void expandTransportDistancesSub(Node node, List<Node> processedNodes, ForestRoadWithNodes[] rückewegeNodes, ForwarderWayWithNodes[] abfuhrwegeNodes, Restriction restrictions)
            {
                loopCounter++;
                int? upPointIndex = node.targetPointIndex;
                int? downPointIndex = node.targetPointIndex;
                var rueckewegNode = rückewegeNodes[node.targetWayIndex];
                double? transportDistance;
                double geomDistance;
                double? oldTransportDistance;

                //upwards
                for (int i = node.targetPointIndex; i > 0; i--)
                {
                    // Example: road points (0,0), (3,0), (3,4) seeded at index 1 with 0 and no
                    // earlier values. Walking up sets index 0 to 0 + 3 = 3 and upPointIndex to 0.
                    // Walking down sets index 2 to 0 + 4 = 4 and downPointIndex to 2.
                    oldTransportDistance = rückewegeNodes[node.targetWayIndex].Points[i - 1].Transport_Distance;
                    transportDistance = rückewegeNodes[node.targetWayIndex].Points[i].Transport_Distance + rückewegeNodes[node.targetWayIndex].Points[i].distance(rückewegeNodes[node.targetWayIndex].Points[i - 1]);
                    // If the current point has no distance, the sum is null. A null sum is not
                    // less than anything, so a neighbour holding a value stops the walk. A
                    // neighbour that is null is overwritten, even with null.
                    if (oldTransportDistance != null && !(transportDistance < oldTransportDistance))
                    {
                        break;
                    }
                    rückewegeNodes[node.targetWayIndex].Points[i - 1].Transport_Distance = transportDistance;
                    upPointIndex = i - 1;
                }

                //downwards
                for (int i = node.targetPointIndex; i < rückewegeNodes[node.targetWayIndex].Points.Length - 1; i++)
                {
                    // The downward walk uses the same stopping rule, toward the road's last point.
                    oldTransportDistance = rückewegeNodes[node.targetWayIndex].Points[i + 1].Transport_Distance;
                    transportDistance = rückewegeNodes[node.targetWayIndex].Points[i].Transport_Distance + rückewegeNodes[node.targetWayIndex].Points[i].distance(rückewegeNodes[node.targetWayIndex].Points[i + 1]);
                    if (oldTransportDistance != null && !(transportDistance < oldTransportDistance))
                    {
                        break;
                    }
                    rückewegeNodes[node.targetWayIndex].Points[i + 1].Transport_Distance = transportDistance;
                    downPointIndex = i + 1;
                }

                // Recorded before the links are followed, so this node is not entered again within
                // the same seed.
                processedNodes.Add(node);

                foreach (var nextNode in rückewegeNodes[node.targetWayIndex].nodes)
                {
                    // Only links that start inside the stretch just walked are followed. Both
                    // bounds start at targetPointIndex, so the lifted int? comparisons never meet
                    // null here.
                    if (nextNode.sourcePointIndex >= upPointIndex && nextNode.sourcePointIndex <= downPointIndex)
                    {
                        bool isProcessed = false;
                        foreach (var n1 in processedNodes)
                        {
                            // Equals compares references, so two distinct Node objects with the
                            // same indices are both followed.
                            if (n1.Equals(nextNode))
                            {
                                isProcessed = true;
                            }
                        }
                        if (!isProcessed)
                        {
                            transportDistance = rückewegeNodes[nextNode.sourceWayIndex].Points[nextNode.sourcePointIndex].Transport_Distance;
                            oldTransportDistance = rückewegeNodes[nextNode.targetWayIndex].Points[nextNode.targetPointIndex].Transport_Distance;
                            // The linked point is updated only when its value improves, but the
                            // recursion runs either way, so its road is walked from that point
                            // with whatever value it now holds.
                            if (oldTransportDistance == null || transportDistance < oldTransportDistance)
                            {
                                rückewegeNodes[nextNode.targetWayIndex].Points[nextNode.targetPointIndex].Transport_Distance = transportDistance;
                            }
                            expandTransportDistancesSub(nextNode, processedNodes, rückewegeNodes, abfuhrwegeNodes, restrictions);
                        }
                    }
                }
            }

            /// <summary>
            /// Instance copy of the inclusive distance test, used by both node builders.
            /// </summary>
            private bool approxPointDistance(Point a, Point b, double deviation)
            {
                if (Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Differs from the other copies in two ways. It returns null when both segments are
            /// horizontal, and it treats slopes as parallel only when they are exactly equal, so
            /// nearly parallel segments still go through the crossing formula and the span checks.
            /// </summary>
            private Point intersection_between2lines(Point a1, Point a2, Point b1, Point b2)
            {
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //Steigung -Ungendlich
                {
                    if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //beide Steigung -Unendlich
                    {
                        return null;
                    }
                    else //Steigung -Ungendlich und nicht beide Steigung -Unendlich
                    {
                        double result_Y = (((b1.Y - b2.Y) / (b1.X - b2.X)) * (a1.X - b1.X)) + b1.Y;
                        if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                        {
                            if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (a1.X >= Math.Min(b1.X, b2.X)) && (a1.X <= Math.Max(b1.X, b2.X)))
                            {
                                double result_X = a1.X;
                                return new Point()
                                {
                                    X = result_X,
                                    Y = result_Y
                                };
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                }
                else if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //Steigung -Ungendlich (Da Linie 1 Steigung 0 ist. -> im else-Teil)
                {
                    double result_Y = (((a1.Y - a2.Y) / (a1.X - a2.X)) * (b1.X - a1.X)) + a1.Y;
                    if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                    {
                        if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (b1.X >= Math.Min(a1.X, a2.X)) && (b1.X <= Math.Max(a1.X, a2.X)))
                        {
                            double result_X = b1.X;
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else if (double.IsInfinity((a1.X - a2.X) / (a1.Y - a2.Y)) && double.IsInfinity((b1.X - b2.X) / (b1.Y - b2.Y))) //beide Steigung 0
                {
                    // dx/dy is infinite for a horizontal segment, so two horizontal segments
                    // return null here, even when they overlap.
                    return null;
                }
                else
                {
                    double a = (a1.Y - a2.Y) / (a1.X - a2.X);
                    double b = (b1.Y - b2.Y) / (b1.X - b2.X);

                    // Exact comparison: slopes that differ only by rounding still reach the
                    // crossing formula below.
                    if (a == b)
                        return null;

                    //x-Wert schneidene Geraden
                    double result_X = ((a * a1.X) - (b * b1.X) + b1.Y - a1.Y) / (a - b);
                    //Durch x-Wert Funktionswert der Geraden 1 und y-Wert des Schnittpunkts ermittelt
                    double result_Y = (a * (result_X - a1.X)) + a1.Y;

                    if ((result_X <= Math.Max(a1.X, a2.X)) && (result_X <= Math.Max(b1.X, b2.X)))
                    {
                        if ((result_X >= Math.Min(a1.X, a2.X)) && (result_X >= Math.Min(b1.X, b2.X)))
                        {
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
            }
        }


        /**********************************************************************************************************************************************/
        /**********************************************************************************************************************************************/
        /**********************************************************************************************************************************************/

        public class RehashContour
        {
            /// <summary>
            /// Rebuilds area.Lines from the contour vertices. Each vertex is classified by what it
            /// touches, and each edge is sampled at most 0.2 apart. Wherever the classification
            /// changes between samples, bisection narrows the change to a few thousandths. Each
            /// line gets its start vertex, the point pairs bracketing every change, and its end
            /// vertex. Classification reads the ways and obstacles as left by the earlier steps,
            /// including their transport distances.
            /// </summary>
            public static void Execute(CalcData input)
            {
                var area = input.Area;
                //Wege werden nicht gebraucht, aber lässt sich auch nützlich (Umgruppieren)
                var forestRoads = input.ForestRoads;
                var forwarderWays = input.ForwarderWays;
                var restrictions = input.SettingParameter;
                var obstacleArea = input.ObstacleArea;
                var connPoints = input.ConnPoints;

                var pointList = new List<WayPoint>();

                // determineTypeOfContourPoint returns a copy, so this loop leaves area.Points
                // untouched.
                foreach (var oriPoint in area.Points)
                {
                    pointList.Add(determineTypeOfContourPoint(input, oriPoint));
                }

                // One line per pair of consecutive vertices. A closing line back to the first
                // vertex exists only if the list repeats it at the end. An empty point list gives
                // length -1, and the allocation throws.
                area.Lines = new ContourLine[pointList.Count - 1];

                // xStep bounds the sampling distance along an edge; globalStep is the resolution
                // the bisection should reach.
                double xStep = 0.2;
                double globalStep = 0.005;
                // The number of halvings needed to get from xStep to globalStep: log2(0.2/0.005) =
                // log2(40) ≈ 5.32, plus 0.5 gives 5.82, rounded up to 6. Six halvings of a step of
                // at most 0.2 leave at most 0.2/64 ≈ 0.0031 between the bracketing points.
                int a_Maximum_Durchlauf = (int)Math.Ceiling(Math.Log(xStep / globalStep, 2) + 0.5);

                for (int index = 0; index < pointList.Count - 1; index++)
                {
                    // The per-axis steps below reach the end vertex in NumberOfCalcSteps equal
                    // steps. Example: an edge of length 1.05 gives ceil(5.25) = 6 steps of 0.175;
                    // length 1.0 gives 5 steps of 0.2. The added 0.5 does not change the truncated
                    // count. A zero-length edge gives 0 steps and NaN step sizes, but its equal
                    // end points are classified alike, so no bisection runs.
                    List<WayPoint> tempPointList = new List<WayPoint>();

                    // Schritte nach Veränderung Richtung Anfangspunkt
                    int NumberOfCalcSteps = (int)(Math.Ceiling(pointList[index].distance(pointList[index + 1]) / xStep) + 0.5);

                    // Schrittlänge
                    double x_Step = (pointList[index + 1].X - pointList[index].X) / NumberOfCalcSteps;
                    double y_Step = (pointList[index + 1].Y - pointList[index].Y) / NumberOfCalcSteps;

                    // last holds the previous sample. The loop covers the inner samples 1 to
                    // NumberOfCalcSteps - 1, and the end vertex is compared after the loop.
                    WayPoint last = new WayPoint(pointList[index]);
                    WayPoint next;
                    for (int forstepIndex = 1; forstepIndex < NumberOfCalcSteps; forstepIndex++)
                    {
                        // New samples start as Kind.Unknown with no distance.
                        // determineTypeOfContourPoint keeps that type when the point touches
                        // nothing.
                        next = new WayPoint(last.X + x_Step, last.Y + y_Step, Kind.Unknown, null);
                        next = determineTypeOfContourPoint(input, next);
                        // Only a change of Type starts a search. A change in transport distance
                        // alone does not.
                        if (last.Type != next.Type)
                        {
                            // Binary Search
                            var step_Down = new WayPoint();
                            var step_Up = new WayPoint(last);
                            var step_Changed = new WayPoint(next);

                            // Each probe goes halfway across the remaining bracket from step_Up. A
                            // probe of the old type moves step_Up forward; any other type becomes
                            // step_Changed. Example: edge (0,0)-(1,0), vertical forwarder way at x
                            // = 0.53, tolerance 0.1, nothing else nearby. Samples 0.4 and 0.6
                            // differ. Probes 0.5, 0.45, 0.425, 0.4375, 0.43125 and 0.428125 leave
                            // step_Up at 0.428125 and step_Changed at 0.43125.
                            for (int incrementIndex = 1; incrementIndex <= a_Maximum_Durchlauf; incrementIndex++)
                            {
                                step_Down = new WayPoint(step_Up.X + (x_Step / Math.Pow(2, incrementIndex)), step_Up.Y + (y_Step / Math.Pow(2, incrementIndex)), Kind.Unknown, null);
                                step_Down = determineTypeOfContourPoint(input, step_Down);
                                if (step_Down.Type == last.Type)
                                {
                                    step_Up = new WayPoint(step_Down);
                                }
                                else
                                {
                                    step_Changed = new WayPoint(step_Down);
                                }
                            }
                            // Both bracketing points are stored: the last found of the old type,
                            // then the first found of the new type. A probe of a third type also
                            // counts as changed.
                            tempPointList.Add(new WayPoint(step_Up));
                            tempPointList.Add(new WayPoint(step_Changed));
                        }
                        // The next sample continues from the classified point, so positions are
                        // built by repeated addition of the step.
                        last = next;
                    }
                    // The last inner sample is compared with the end vertex as classified at the
                    // start, so a change within the final step is bracketed too. On a one-step
                    // edge this is the only comparison, and last is the start vertex.
                    next = new WayPoint(pointList[index + 1]);
                    if (last.Type != next.Type)
                    {
                        // Binary Search
                        var step_Down = new WayPoint();
                        var step_Up = new WayPoint(last);
                        var step_Changed = new WayPoint(next);

                        for (int incrementIndex = 1; incrementIndex <= a_Maximum_Durchlauf; incrementIndex++)
                        {
                            step_Down = new WayPoint(step_Up.X + (x_Step / Math.Pow(2, incrementIndex)), step_Up.Y + (y_Step / Math.Pow(2, incrementIndex)), Kind.Unknown, null);
                            step_Down = determineTypeOfContourPoint(input, step_Down);
                            if (step_Down.Type == last.Type)
                            {
                                step_Up = new WayPoint(step_Down);
                            }
                            else
                            {
                                step_Changed = new WayPoint(step_Down);
                            }
                        }
                        tempPointList.Add(new WayPoint(step_Up));
                        tempPointList.Add(new WayPoint(step_Changed));
                    }
                    // tempPointList holds only change brackets, in order along the edge. An edge
                    // with no change gets an empty list.
                    area.Lines[index] = new ContourLine(pointList[index], tempPointList, pointList[index + 1]);
                }
                // Called once, after every line has been set.
                area.refreshWayPointsAidWayPointLines();
            }

            /// <summary>
            /// Returns a copy of the point with Type and Transport_Distance set by the first match,
            /// in this order: forwarder ways (distance 0), forest roads (distance taken from the
            /// road), obstacle outlines, then obstacle interiors (both with no distance). A point
            /// matching nothing keeps its incoming values. Matching is inclusive within
            /// deviation_Tolerance, against vertices and by projection onto segments. Every way and
            /// obstacle needs at least one point, because its last point is read by index.
            /// </summary>
            private static WayPoint determineTypeOfContourPoint(CalcData input, WayPoint contourpoint)
            {
                var rueckewege = input.ForestRoads;
                var abfuhrwege = input.ForwarderWays;
                var obstacleArea = input.ObstacleArea;
                var restrictions = input.SettingParameter;

                var temporaryContourPoint = new WayPoint(contourpoint);
                //überprüfe ob Punkt auf Abfuhrwegpunkt liegt


                for (int IX_abfuhrwege = 0; IX_abfuhrwege < abfuhrwege.Length; IX_abfuhrwege++)
                {
                    // Vertices 0 to n-2 are tested here, together with the segment that starts at
                    // each. The final vertex has no following segment and is tested after this
                    // loop.
                    for (int IY_abfuhrwege = 0; IY_abfuhrwege < (abfuhrwege[IX_abfuhrwege].Points.Length - 1); IY_abfuhrwege++)   //Wählt mit IY Ally-Punkt aus
                    {
                        if (temporaryContourPoint.distance(abfuhrwege[IX_abfuhrwege].Points[IY_abfuhrwege]) <= restrictions.deviation_Tolerance)
                        {
                            temporaryContourPoint.Transport_Distance = 0;
                            temporaryContourPoint.Type = Kind.Abfuhrweg;
                            return temporaryContourPoint;
                        }
                        if (isPointOnLine(abfuhrwege[IX_abfuhrwege].Points[IY_abfuhrwege], abfuhrwege[IX_abfuhrwege].Points[IY_abfuhrwege + 1], temporaryContourPoint, restrictions.deviation_Tolerance) != null)
                        {
                            temporaryContourPoint.Transport_Distance = 0;
                            temporaryContourPoint.Type = Kind.Abfuhrweg;
                            return temporaryContourPoint;
                        }
                    }
                    // The last vertex of each forwarder way gets the same distance 0 and Abfuhrweg
                    // type.
                    if (temporaryContourPoint.distance(abfuhrwege[IX_abfuhrwege].Points[abfuhrwege[IX_abfuhrwege].Points.Length - 1]) <= restrictions.deviation_Tolerance)
                    {
                        temporaryContourPoint.Transport_Distance = 0;
                        temporaryContourPoint.Type = Kind.Abfuhrweg;
                        return temporaryContourPoint;
                    }
                }
                //überprüfe ob Punkt auf Rückewegpunkt liegt
                for (int IX_rueckewege = 0; IX_rueckewege < rueckewege.Length; IX_rueckewege++)
                {
                    for (int IY_rueckewege = 0; IY_rueckewege < (rueckewege[IX_rueckewege].Points.Length - 1); IY_rueckewege++)
                    {
                        if (temporaryContourPoint.distance(rueckewege[IX_rueckewege].Points[IY_rueckewege]) <= restrictions.deviation_Tolerance)
                        {
                            temporaryContourPoint.Transport_Distance = rueckewege[IX_rueckewege].Points[IY_rueckewege].Transport_Distance;
                            temporaryContourPoint.Type = Kind.Rueckweg;
                            return temporaryContourPoint;
                        }
                        var pointOnRoad = isPointOnLine(rueckewege[IX_rueckewege].Points[IY_rueckewege], rueckewege[IX_rueckewege].Points[IY_rueckewege + 1], temporaryContourPoint, restrictions.deviation_Tolerance);
                        if (pointOnRoad != null)
                        {
                            // On a forest road segment, the distance is the shorter route along
                            // the road to the projected foot. Example: end distances 10 and 14,
                            // segment length 6, foot 2 from the first end: 10 + 2 = 12 against 14
                            // + 4 = 18, so 12. If either end has no distance, the point gets none.
                            if (rueckewege[IX_rueckewege].Points[IY_rueckewege].Transport_Distance != null && rueckewege[IX_rueckewege].Points[IY_rueckewege + 1].Transport_Distance != null)
                            {
                                var a = rueckewege[IX_rueckewege].Points[IY_rueckewege].Transport_Distance.Value + rueckewege[IX_rueckewege].Points[IY_rueckewege].distance(pointOnRoad);
                                var b = rueckewege[IX_rueckewege].Points[IY_rueckewege + 1].Transport_Distance.Value + rueckewege[IX_rueckewege].Points[IY_rueckewege + 1].distance(pointOnRoad);
                                temporaryContourPoint.Transport_Distance = Math.Min(a, b);
                            }
                            else
                            {
                                temporaryContourPoint.Transport_Distance = null;
                            }
                            temporaryContourPoint.Type = Kind.Rueckweg;
                            return temporaryContourPoint;
                        }
                    }

                    // A road's last vertex passes on its own stored distance, which may be null.
                    if (temporaryContourPoint.distance(rueckewege[IX_rueckewege].Points[rueckewege[IX_rueckewege].Points.Length - 1]) <= restrictions.deviation_Tolerance)
                    {
                        temporaryContourPoint.Transport_Distance = rueckewege[IX_rueckewege].Points[rueckewege[IX_rueckewege].Points.Length - 1].Transport_Distance;
                        temporaryContourPoint.Type = Kind.Rueckweg;
                        return temporaryContourPoint;
                    }
                }
                //überprüfe ob Wand unterbricht
                for (int IX_hinderniss = 0; IX_hinderniss < obstacleArea.Length; IX_hinderniss++)
                {
                    // Obstacle vertices and edges within tolerance count as Hinterniss before the
                    // interior test, so points just outside an obstacle wall are caught as well.
                    for (int IY_hinderniss = 0; IY_hinderniss < (obstacleArea[IX_hinderniss].Points.Length - 1); IY_hinderniss++)
                    {
                        if (temporaryContourPoint.distance(obstacleArea[IX_hinderniss].Points[IY_hinderniss]) <= restrictions.deviation_Tolerance)
                        {
                            temporaryContourPoint.Transport_Distance = null;
                            temporaryContourPoint.Type = Kind.Hinterniss;
                            return temporaryContourPoint;
                        }
                        if (isPointOnLine(obstacleArea[IX_hinderniss].Points[IY_hinderniss], obstacleArea[IX_hinderniss].Points[IY_hinderniss + 1], temporaryContourPoint, restrictions.deviation_Tolerance) != null)
                        {
                            temporaryContourPoint.Transport_Distance = null;
                            temporaryContourPoint.Type = Kind.Hinterniss;
                            return temporaryContourPoint;
                        }
                    }
                    if (temporaryContourPoint.distance(obstacleArea[IX_hinderniss].Points[obstacleArea[IX_hinderniss].Points.Length - 1]) <= restrictions.deviation_Tolerance)
                    {
                        temporaryContourPoint.Transport_Distance = null;
                        temporaryContourPoint.Type = Kind.Hinterniss;
                        return temporaryContourPoint;
                    }
                }

                //Punkt in einem Hindernisbereich
                MathNet.Spatial.Euclidean.Point2D p = new MathNet.Spatial.Euclidean.Point2D(temporaryContourPoint.X, temporaryContourPoint.Y);
                // A polygon is built for every obstacle on each call, because the method receives
                // only the CalcData and keeps nothing between calls.
                for (int i = 0; i < obstacleArea.Length; i++)
                {
                    MathNet.Spatial.Euclidean.Point2D[] points1 = new MathNet.Spatial.Euclidean.Point2D[obstacleArea[i].Points.Length];
                    for (int j = 0; j < obstacleArea[i].Points.Length; j++)
                    {
                        points1[j] = new MathNet.Spatial.Euclidean.Point2D(obstacleArea[i].Points[j].X, obstacleArea[i].Points[j].Y);
                    }
                    var p1 = new MathNet.Spatial.Euclidean.Polygon2D(points1);
                    if (p1.EnclosesPoint(p))
                    {
                        temporaryContourPoint.Type = Kind.Hinterniss;
                        temporaryContourPoint.Transport_Distance = null;
                        return temporaryContourPoint;
                    }
                }
                // No match: the copy is returned unchanged, which is Kind.Unknown with no distance
                // for sampled points.
                return temporaryContourPoint;
            }

            /// <summary>
            /// Same projection test as in ClipWays. determineTypeOfContourPoint uses a non-null
            /// result as a hit, and on forest roads it also measures distances from the returned
            /// foot.
            /// </summary>
            public static Point isPointOnLine(Point a1, Point a2, Point b, double tollerance)
            {
                //first check if a1 and b intersect with the same x coordinate
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //slope is infinity -> a1 and a2 have the same x coordinate
                {
                    if (b.Y <= Math.Max(a1.Y, a2.Y) && b.Y >= Math.Min(a1.Y, a2.Y))
                    {
                        if (approx_value(a1.X, b.X, tollerance))
                        {
                            return new Point()
                            {
                                X = a1.X,
                                Y = b.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.Y is not between a.Y and a2.Y
                        return null;
                }
                else if (double.IsInfinity((a1.X - a2.X) / (a1.Y - a2.Y))) //slope is infinity -> a1 and a2 have the same Y coordinate
                {
                    // Horizontal example: edge (2,1)-(8,1), point (5,1.2), tolerance 0.3. 5 lies
                    // within 2 to 8 and the offset is 0.2, so the foot (5,1) is returned.
                    if (b.X <= Math.Max(a1.X, a2.X) && b.X >= Math.Min(a1.X, a2.X))
                    {
                        if (approx_value(a1.Y, b.Y, tollerance))
                        {
                            return new Point()
                            {
                                X = b.X,
                                Y = a1.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.X is not between a.Y and a2.Y
                        return null;
                }
                else
                {
                    //calculate linear function derived from a1 and a2
                    //then check if b.X lies between the x coordinates of a1 and a2
                    //then calculate Y(b.X) and compare it to b.Y
                    //if distance between b and y(b.X) is smaller than tollerance return Y(b.X)

                    //m-value
                    double m = -(a1.X - a2.X) / (a1.Y - a2.Y);

                    //B-value for a1
                    double b_1 = (m * (b.X - a1.X)) + a1.Y;

                    //B-value for a2
                    double b_2 = (m * (b.X - a2.X)) + a2.Y;

                    if (b.Y <= Math.Max(b_1, b_2) && b.Y >= Math.Min(b_1, b_2)) //B-value is in between a1.Y and a2.Y
                    {
                        //m2-value
                        double m2 = -1 / m;

                        Point Y = new Point();

                        Y.X = (((m2 * a1.X) - a1.Y) + (-m * b.X) + b.Y) / (m2 - m);

                        //Y-Wert im Schnittpunkt der Funktionen
                        Y.Y = (m2 * (Y.X - a1.X)) + a1.Y;

                        if (Y.distance(b) > tollerance)
                            return null;
                        else
                            return Y;
                    }
                    else
                        return null;
                }
            }
            
            /// <summary>
            /// This copy is called by isPointOnLine in this class, for the vertical and horizontal
            /// cases.
            /// </summary>
            public static bool approx_value(double a, double b, double deviation)
            {
                if (Math.Abs(a - b) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Inclusive distance test. Example: points (2,3) and (2,3.5) with deviation 0.5 give
            /// true.
            /// </summary>
            public static bool approxPointDistance(Point a, Point b, double deviation)
            {
                if (Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same crossing test as in ClipWays, with slopes closer than 1e-7 treated as parallel.
            /// </summary>
            public static Point intersection_between2lines(Point a1, Point a2, Point b1, Point b2)
            {
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //Steigung -Ungendlich
                {
                    if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //beide Steigung -Unendlich
                    {
                        return null;
                    }
                    else //Steigung -Ungendlich und nicht beide Steigung -Unendlich
                    {
                        double result_Y = (((b1.Y - b2.Y) / (b1.X - b2.X)) * (a1.X - b1.X)) + b1.Y;
                        if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                        {
                            if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (a1.X >= Math.Min(b1.X, b2.X)) && (a1.X <= Math.Max(b1.X, b2.X)))
                            {
                                double result_X = a1.X;
                                return new Point()
                                {
                                    X = result_X,
                                    Y = result_Y
                                };
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                }
                else if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //Steigung -Ungendlich (Da Linie 1 Steigung 0 ist. -> im else-Teil)
                {
                    double result_Y = (((a1.Y - a2.Y) / (a1.X - a2.X)) * (b1.X - a1.X)) + a1.Y;
                    if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                    {
                        if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (b1.X >= Math.Min(a1.X, a2.X)) && (b1.X <= Math.Max(a1.X, a2.X)))
                        {
                            double result_X = b1.X;
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else
                {
                    // Example: A (0,0)-(2,2) and B (0,1)-(2,1) give slopes 1 and 0. Then result_X
                    // = (0 - 0 + 1 - 0)/1 = 1 and result_Y = 1, inside both X spans, so (1,1).
                    double a = (a1.Y - a2.Y) / (a1.X - a2.X);
                    double b = (b1.Y - b2.Y) / (b1.X - b2.X);

                    if (Math.Abs(a - b) < 0.0000001)
                        return null;

                    //x-Wert schneidene Geraden
                    double result_X = ((a * a1.X) - (b * b1.X) + b1.Y - a1.Y) / (a - b);
                    //Durch x-Wert Funktionswert der Geraden 1 und y-Wert des Schnittpunkts ermittelt
                    double result_Y = (a * (result_X - a1.X)) + a1.Y;

                    if ((result_X <= Math.Max(a1.X, a2.X)) && (result_X <= Math.Max(b1.X, b2.X)))
                    {
                        if ((result_X >= Math.Min(a1.X, a2.X)) && (result_X >= Math.Min(b1.X, b2.X)))
                        {
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// Turns a point array into a MathNet polygon from X and Y only, in the listed order.
            /// </summary>
            public static MathNet.Spatial.Euclidean.Polygon2D points_to_polygon(WayPoint[] ori_points)
            {
                var spatialPoints = new MathNet.Spatial.Euclidean.Point2D[ori_points.Length];
                for (int ix = 0; ix < spatialPoints.Length; ix++)
                {
                    spatialPoints[ix] = new MathNet.Spatial.Euclidean.Point2D(ori_points[ix].X, ori_points[ix].Y);
                }
                return new MathNet.Spatial.Euclidean.Polygon2D(spatialPoints);
            }
        }

        /// <summary>
        /// Trims ways to the area contour. Each way is walked vertex by vertex, and each stretch
        /// inside the contour becomes a way of its own, cut at the contour edge with an
        /// interpolated transport distance. Finished ways are numbered, and ways lying wholly on
        /// the contour border are then removed.
        /// </summary>
        public class CutOutAroundContour
        {
            /// <summary>
            /// Forest roads and forwarder ways are handled in two similar blocks. Inside and
            /// outside are judged by EnclosesPoint at vertices only, so a segment whose two ends
            /// are inside stays whole even if it leaves the contour in between.
            /// </summary>
            public static void Execute(CalcData input)
            {
                // Built from Area.Points, not from the Lines set by RehashContour.
                Polygon2D contour = convertToSpatialPolygon(input.Area.Points);

                /**************************************** Rückeweg ****************************************/
                var finalForestRoads = new List<ForestRoad>();
                // IDs are assigned from 0 in emission order and restart at 0 for forwarder ways.
                // The border filter removes ways after numbering, so the kept IDs may have gaps.
                int counter = 0;
                // Declared outside the road loop. It is cleared when a piece is emitted or an
                // entry from outside starts.
                var tempForestRoadPoints = new List<WayPoint>();
                foreach (ForestRoad rueckewegeEntries in input.ForestRoads)
                {
                    // True while the walk is inside the contour and collecting a piece.
                    bool isForestRoadStarted = false;

                    MathNet.Spatial.Euclidean.Point2D[] rueckewegPoints = convertToSpatialPointArray(rueckewegeEntries.Points);

                    //check if first point of forestroute is insode the contour. If so set isForestRoadStarted
                    if (contour.EnclosesPoint(rueckewegPoints[0]))
                    {
                        // A road that starts inside begins its piece with its own first point,
                        // keeping that point's distance.
                        isForestRoadStarted = true;
                        tempForestRoadPoints.Add(rueckewegeEntries.Points[0]);
                    }

                    for (int rueckewegPointId = 1; rueckewegPointId < rueckewegeEntries.Points.Length; rueckewegPointId++)
                    {
                        if (contour.EnclosesPoint(rueckewegPoints[rueckewegPointId]))
                        {
                            if (isForestRoadStarted)
                            {
                                tempForestRoadPoints.Add(rueckewegeEntries.Points[rueckewegPointId]);
                            }
                            else
                            {
                                // Entering from outside. The segment from the outside point to
                                // this inside point is crossed with the contour edges in list
                                // order, and the first edge that crosses supplies the new start
                                // point.
                                isForestRoadStarted = true;
                                //if first point is outside the forestroute starts inside the contour. Therefore the outsidepoint is cut
                                tempForestRoadPoints.Clear();
                                //add first intersection between forest route and contour line
                                for (int contourPointId = 0; contourPointId < input.Area.Points.Length - 1; contourPointId++)
                                {
                                    var outsidePoint = intersection_between2lines(rueckewegeEntries.Points[rueckewegPointId], rueckewegeEntries.Points[rueckewegPointId - 1], input.Area.Points[contourPointId], input.Area.Points[contourPointId + 1]);
                                    if (outsidePoint != null)
                                    {
                                        double? transportDistance;
                                        // The cut point's distance is the shorter of the two
                                        // routes along the segment. Example: outside point at 20,
                                        // inside point at 12, segment length 10, cut 4 from the
                                        // inside point: 4 + 12 = 16 against 6 + 20 = 26, so 16.
                                        if (rueckewegeEntries.Points[rueckewegPointId].Transport_Distance != null && rueckewegeEntries.Points[rueckewegPointId - 1].Transport_Distance != null)
                                        {
                                            var a = outsidePoint.distance(rueckewegeEntries.Points[rueckewegPointId]) + rueckewegeEntries.Points[rueckewegPointId].Transport_Distance.Value;
                                            var b = outsidePoint.distance(rueckewegeEntries.Points[rueckewegPointId - 1]) + rueckewegeEntries.Points[rueckewegPointId - 1].Transport_Distance.Value;
                                            transportDistance = Math.Min(a, b);
                                        }
                                        else
                                        {
                                            transportDistance = null;
                                        }
                                        tempForestRoadPoints.Add(new WayPoint(outsidePoint, Kind.Rueckweg, transportDistance));
                                        break;
                                    }
                                }
                                //if no intersection was found due to deviation tolerance, the point which was too far outside the border will be added as starting point
                                if (tempForestRoadPoints.Count == 0)
                                {
                                    tempForestRoadPoints.Add(rueckewegeEntries.Points[rueckewegPointId - 1]);
                                }
                                // The inside point follows the new start, so from here the piece
                                // holds at least two points.
                                tempForestRoadPoints.Add(rueckewegeEntries.Points[rueckewegPointId]);
                            }
                        }
                        else
                        {
                            // Leaving the contour. The piece is closed with the crossing point of
                            // the last segment, then emitted if it has at least two points.
                            if (isForestRoadStarted)
                            {
                                isForestRoadStarted = false;
                                //calculate pathintersection between the line of the way and the line segments of the contour
                                bool pointPlaced = false;
                                for (int contourPointId = 0; contourPointId < input.Area.Points.Length - 1; contourPointId++)
                                {
                                    var outsidePoint = intersection_between2lines(rueckewegeEntries.Points[rueckewegPointId], rueckewegeEntries.Points[rueckewegPointId - 1], input.Area.Points[contourPointId], input.Area.Points[contourPointId + 1]);
                                    if (outsidePoint != null)
                                    {
                                        pointPlaced = true;
                                        double? transportDistance;
                                        if (rueckewegeEntries.Points[rueckewegPointId].Transport_Distance != null && rueckewegeEntries.Points[rueckewegPointId - 1].Transport_Distance != null)
                                        {
                                            var a = outsidePoint.distance(rueckewegeEntries.Points[rueckewegPointId]) + rueckewegeEntries.Points[rueckewegPointId].Transport_Distance.Value;
                                            var b = outsidePoint.distance(rueckewegeEntries.Points[rueckewegPointId - 1]) + rueckewegeEntries.Points[rueckewegPointId - 1].Transport_Distance.Value;
                                            transportDistance = Math.Min(a, b);
                                        }
                                        else
                                        {
                                            transportDistance = null;
                                        }
                                        tempForestRoadPoints.Add(new WayPoint(outsidePoint, Kind.Rueckweg, transportDistance));
                                        break;
                                    }
                                }

                                // No edge crossing was found. Each end of the segment is projected
                                // onto each contour edge with isPointOnLine; the foot closest to
                                // its end becomes the last point and takes that end's transport
                                // distance.
                                if (!pointPlaced)
                                {
                                    // Half of double.MaxValue is a start value larger than any
                                    // real distance.
                                    double minimalDistance = double.MaxValue / 2;
                                    WayPoint onLinePoint = null;
                                    for (int j = 0; j < input.Area.Points.Length - 1; j++)
                                    {
                                        for (int i = rueckewegPointId - 1; i < rueckewegPointId + 1; i++)
                                        {
                                            var newPoint = isPointOnLine(input.Area.Points[j], input.Area.Points[j + 1], rueckewegeEntries.Points[i], input.SettingParameter.deviation_Tolerance);
                                            if (newPoint != null && newPoint.distance(rueckewegeEntries.Points[i]) < minimalDistance)
                                            {
                                                minimalDistance = newPoint.distance(rueckewegeEntries.Points[i]);
                                                onLinePoint = new WayPoint(newPoint, Kind.Rueckweg, rueckewegeEntries.Points[i].Transport_Distance);
                                            }
                                        }
                                    }
                                    if (onLinePoint != null)
                                    {
                                        tempForestRoadPoints.Add(new WayPoint(onLinePoint));
                                    }
                                }
                                // Pieces with fewer than two points are not emitted.
                                if (tempForestRoadPoints.Count > 1)
                                {
                                    finalForestRoads.Add(new ForestRoad()
                                    {
                                        ID = counter,
                                        Points = tempForestRoadPoints.ToArray(),
                                        Width = input.SettingParameter.forestRoadWidth
                                    });
                                    counter++;
                                }
                                tempForestRoadPoints.Clear();
                            }
                        }
                    }
                    // A road that ends inside the contour emits its open piece here.
                    if (tempForestRoadPoints.Count > 1)
                    {
                        finalForestRoads.Add(new ForestRoad()
                        {
                            ID = counter,
                            Points = tempForestRoadPoints.ToArray(),
                            Width = input.SettingParameter.forestRoadWidth
                        });
                        tempForestRoadPoints.Clear();
                        counter++;
                    }
                }

                // Removes ways whose points are all on the border, meaning within
                // deviation_Tolerance of a contour vertex or projecting onto a contour edge within
                // it. One point off the border keeps the way. i-- after RemoveAt keeps the index
                // on the element that moved into place.
                for (int i = 0; i < finalForestRoads.Count; i++)
                {
                    bool inContour = false;
                    foreach (var point in finalForestRoads[i].Points)
                    {
                        bool onBorder = false;
                        for (int j = 0; j < input.Area.Points.Length - 1; j++)
                        {
                            // The vertex test is strict (<), while isPointOnLine's is inclusive. A
                            // point exactly at tolerance from a vertex therefore counts as on the
                            // border only through the edge test.
                            if (point.distance(input.Area.Points[j]) < input.SettingParameter.deviation_Tolerance || isPointOnLine(input.Area.Points[j], input.Area.Points[j + 1], point, input.SettingParameter.deviation_Tolerance) != null)
                            {
                                onBorder = true;
                                break;
                            }
                        }
                        if (!onBorder)
                        {
                            inContour = true;
                            break;
                        }
                    }
                    // A way with no points leaves inContour false and is removed too.
                    if (!inContour)
                    {
                        finalForestRoads.RemoveAt(i);
                        i--;
                    }
                }
                // Forest roads are replaced before the forwarder block runs. That block reads only
                // ForwarderWays and Area.
                input.ForestRoads = finalForestRoads.ToArray();

                /**************************************** Abfuhrweg ****************************************/
                var finalForwarderWays = new List<ForwarderWay>();
                // Forwarder way IDs count from 0 again.
                counter = 0;
                var tempForwarderWayPoints = new List<WayPoint>();
                foreach (ForwarderWay abfuhrwegeEntries in input.ForwarderWays)
                {
                    bool isForwarderWayStarted = false;

                    MathNet.Spatial.Euclidean.Point2D[] abfuhrwegPoints = convertToSpatialPointArray(abfuhrwegeEntries.Points);

                    //check if first point of forestroute is insode the contour. If so set isForwarderWayStarted
                    if (contour.EnclosesPoint(abfuhrwegPoints[0]))
                    {
                        isForwarderWayStarted = true;
                        tempForwarderWayPoints.Add(abfuhrwegeEntries.Points[0]);
                    }

                    for (int abfuhrwegPointId = 1; abfuhrwegPointId < abfuhrwegeEntries.Points.Length; abfuhrwegPointId++)
                    {
                        if (contour.EnclosesPoint(abfuhrwegPoints[abfuhrwegPointId]))
                        {
                            if (isForwarderWayStarted)
                            {
                                tempForwarderWayPoints.Add(abfuhrwegeEntries.Points[abfuhrwegPointId]);
                            }
                            else
                            {
                                isForwarderWayStarted = true;
                                //if first point is outside the forestroute starts inside the contour. Therefore the outsidepoint is cut
                                tempForwarderWayPoints.Clear();
                                //add first intersection between forest route and contour line
                                for (int contourPointId = 0; contourPointId < input.Area.Points.Length - 1; contourPointId++)
                                {
                                    var outsidePoint = intersection_between2lines(abfuhrwegeEntries.Points[abfuhrwegPointId], abfuhrwegeEntries.Points[abfuhrwegPointId - 1], input.Area.Points[contourPointId], input.Area.Points[contourPointId + 1]);
                                    if (outsidePoint != null)
                                    {
                                        double? transportDistance;
                                        if (abfuhrwegeEntries.Points[abfuhrwegPointId].Transport_Distance != null && abfuhrwegeEntries.Points[abfuhrwegPointId - 1].Transport_Distance != null)
                                        {
                                            // After AddTransportDistancesToWaysAndRoads, forwarder
                                            // points carry 0. When both ends are 0, the cut point
                                            // is set to 0 directly rather than 0 plus a distance
                                            // along the segment.
                                            if (abfuhrwegeEntries.Points[abfuhrwegPointId].Transport_Distance == 0 && abfuhrwegeEntries.Points[abfuhrwegPointId - 1].Transport_Distance == 0)
                                            {
                                                transportDistance = 0;
                                            }
                                            else
                                            {
                                                var a = outsidePoint.distance(abfuhrwegeEntries.Points[abfuhrwegPointId]) + abfuhrwegeEntries.Points[abfuhrwegPointId].Transport_Distance.Value;
                                                var b = outsidePoint.distance(abfuhrwegeEntries.Points[abfuhrwegPointId - 1]) + abfuhrwegeEntries.Points[abfuhrwegPointId - 1].Transport_Distance.Value;
                                                transportDistance = Math.Min(a, b);
                                            }
                                        }
                                        else
                                        {
                                            transportDistance = null;
                                        }
                                        tempForwarderWayPoints.Add(new WayPoint(outsidePoint, Kind.Abfuhrweg, transportDistance));
                                        break;
                                    }
                                }
                                // Unlike the forest road block, no fallback start is added when no
                                // crossing is found, so the piece then begins at the inside point.
                                tempForwarderWayPoints.Add(abfuhrwegeEntries.Points[abfuhrwegPointId]);
                            }
                        }
                        else
                        {
                            // Unlike the forest road block, there is no projection fallback when
                            // leaving. Without a crossing, the piece ends at its last inside
                            // point.
                            if (isForwarderWayStarted)
                            {
                                isForwarderWayStarted = false;
                                //calculate pathintersection between the line of the way and the line segments of the contour
                                for (int contourPointId = 0; contourPointId < input.Area.Points.Length - 1; contourPointId++)
                                {
                                    var outsidePoint = intersection_between2lines(abfuhrwegeEntries.Points[abfuhrwegPointId], abfuhrwegeEntries.Points[abfuhrwegPointId - 1], input.Area.Points[contourPointId], input.Area.Points[contourPointId + 1]);
                                    if (outsidePoint != null)
                                    {
                                        double? transportDistance;
                                        if (abfuhrwegeEntries.Points[abfuhrwegPointId].Transport_Distance != null && abfuhrwegeEntries.Points[abfuhrwegPointId - 1].Transport_Distance != null)
                                        {
                                            if (abfuhrwegeEntries.Points[abfuhrwegPointId].Transport_Distance == 0 && abfuhrwegeEntries.Points[abfuhrwegPointId - 1].Transport_Distance == 0)
                                            {
                                                transportDistance = 0;
                                            }
                                            else
                                            {
                                                var a = outsidePoint.distance(abfuhrwegeEntries.Points[abfuhrwegPointId]) + abfuhrwegeEntries.Points[abfuhrwegPointId].Transport_Distance.Value;
                                                var b = outsidePoint.distance(abfuhrwegeEntries.Points[abfuhrwegPointId - 1]) + abfuhrwegeEntries.Points[abfuhrwegPointId - 1].Transport_Distance.Value;
                                                transportDistance = Math.Min(a, b);
                                            }
                                        }
                                        else
                                        {
                                            transportDistance = null;
                                        }
                                        tempForwarderWayPoints.Add(new WayPoint(outsidePoint, Kind.Abfuhrweg, transportDistance));
                                        break;
                                    }
                                }
                                // Pieces with fewer than two points are not emitted.
                                if (tempForwarderWayPoints.Count > 1)
                                {
                                    finalForwarderWays.Add(new ForwarderWay()
                                    {
                                        ID = counter,
                                        Points = tempForwarderWayPoints.ToArray(),
                                        Width = input.SettingParameter.forwarderWayWidth
                                    });
                                    counter++;
                                }
                                tempForwarderWayPoints.Clear();
                            }
                        }
                    }
                    if (tempForwarderWayPoints.Count > 1)
                    {
                        finalForwarderWays.Add(new ForwarderWay()
                        {
                            ID = counter,
                            Points = tempForwarderWayPoints.ToArray(),
                            Width = input.SettingParameter.forwarderWayWidth
                        });
                        counter++;
                    }
                    // Cleared after every forwarder way, so nothing carries over into the next
                    // one.
                    tempForwarderWayPoints.Clear();
                }

                // Same border filter as for forest roads, with the same strict vertex test and
                // inclusive edge test.
                for (int i = 0; i < finalForwarderWays.Count; i++)
                {
                    bool inContour = false;
                    foreach (var point in finalForwarderWays[i].Points)
                    {
                        bool onBorder = false;
                        for (int j = 0; j < input.Area.Points.Length - 1; j++)
                        {
                            if (point.distance(input.Area.Points[j]) < input.SettingParameter.deviation_Tolerance || isPointOnLine(input.Area.Points[j], input.Area.Points[j + 1], point, input.SettingParameter.deviation_Tolerance) != null)
                            {
                                onBorder = true;
                                break;
                            }
                        }
                        if (!onBorder)
                        {
                            inContour = true;
                            break;
                        }
                    }
                    if (!inContour)
                    {
                        finalForwarderWays.RemoveAt(i);
                        i--;
                    }
                }
                input.ForwarderWays = finalForwarderWays.ToArray();
            }

            /// <summary>
            /// Copies X and Y of each point into a MathNet polygon, in list order.
            /// </summary>
            private static Polygon2D convertToSpatialPolygon(WayPoint[] points)
            {
                Point2D[] spatialPoints = new MathNet.Spatial.Euclidean.Point2D[points.Length];
                for (int ix = 0; ix < spatialPoints.Length; ix++)
                {
                    spatialPoints[ix] = new MathNet.Spatial.Euclidean.Point2D(points[ix].X, points[ix].Y);
                }
                return new MathNet.Spatial.Euclidean.Polygon2D(spatialPoints);
            }

            /// <summary>
            /// Copies X and Y into Point2D values, one per way point, so array indices match the
            /// way's Points.
            /// </summary>
            private static Point2D[] convertToSpatialPointArray(WayPoint[] points)
            {
                Point2D[] spatialPoints = new Point2D[points.Length];
                for (int ix = 0; ix < spatialPoints.Length; ix++)
                {
                    spatialPoints[ix] = new Point2D(points[ix].X, points[ix].Y);
                }
                return spatialPoints;
            }

            /// <summary>
            /// Crossing test as in ClipWays. Example: way (5,2)-(5,-2) against contour edge
            /// (0,0)-(10,0). The way is vertical and the edge slope is 0, so result_Y = 0*(5-0)+0 =
            /// 0. That lies within both Y spans, and 5 lies within the edge's X span, so (5,0) is
            /// returned.
            /// </summary>
            public static Point intersection_between2lines(Point a1, Point a2, Point b1, Point b2)
            {
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //Steigung -Ungendlich
                {
                    if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //beide Steigung -Unendlich
                    {
                        return null;
                    }
                    else //Steigung -Ungendlich und nicht beide Steigung -Unendlich
                    {
                        double result_Y = (((b1.Y - b2.Y) / (b1.X - b2.X)) * (a1.X - b1.X)) + b1.Y;
                        if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                        {
                            if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (a1.X >= Math.Min(b1.X, b2.X)) && (a1.X <= Math.Max(b1.X, b2.X)))
                            {
                                double result_X = a1.X;
                                return new Point()
                                {
                                    X = result_X,
                                    Y = result_Y
                                };
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                }
                else if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X))) //Steigung -Ungendlich (Da Linie 1 Steigung 0 ist. -> im else-Teil)
                {
                    double result_Y = (((a1.Y - a2.Y) / (a1.X - a2.X)) * (b1.X - a1.X)) + a1.Y;
                    if ((result_Y <= Math.Max(a1.Y, a2.Y)) && (result_Y <= Math.Max(b1.Y, b2.Y)))
                    {
                        if ((result_Y >= Math.Min(a1.Y, a2.Y)) && (result_Y >= Math.Min(b1.Y, b2.Y)) && (b1.X >= Math.Min(a1.X, a2.X)) && (b1.X <= Math.Max(a1.X, a2.X)))
                        {
                            double result_X = b1.X;
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else
                {
                    double a = (a1.Y - a2.Y) / (a1.X - a2.X);
                    double b = (b1.Y - b2.Y) / (b1.X - b2.X);

                    if (Math.Abs(a - b) < 0.0000001)
                        return null;

                    //x-Wert schneidene Geraden
                    double result_X = ((a * a1.X) - (b * b1.X) + b1.Y - a1.Y) / (a - b);
                    //Durch x-Wert Funktionswert der Geraden 1 und y-Wert des Schnittpunkts ermittelt
                    double result_Y = (a * (result_X - a1.X)) + a1.Y;

                    if ((result_X <= Math.Max(a1.X, a2.X)) && (result_X <= Math.Max(b1.X, b2.X)))
                    {
                        if ((result_X >= Math.Min(a1.X, a2.X)) && (result_X >= Math.Min(b1.X, b2.X)))
                        {
                            return new Point()
                            {
                                X = result_X,
                                Y = result_Y
                            };
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// This copy is called by isPointOnLine in this class.
            /// </summary>
            public static bool approx_value(double a, double b, double deviation)
            {
                if (Math.Abs(a - b) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Inclusive Euclidean distance test, matching the other copies.
            /// </summary>
            public static bool approxPointDistance(Point a, Point b, double deviation)
            {
                if (Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)) > deviation) //Differenz der Werte ist zu groß
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Projection test as in ClipWays. Here it supplies the exit fallback for forest roads
            /// and the border test in both filters.
            /// </summary>
            public static Point isPointOnLine(Point a1, Point a2, Point b, double tollerance)
            {
                //first check if a1 and b intersect with the same x coordinate
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X))) //slope is infinity -> a1 and a2 have the same x coordinate
                {
                    if (b.Y <= Math.Max(a1.Y, a2.Y) && b.Y >= Math.Min(a1.Y, a2.Y))
                    {
                        if (approx_value(a1.X, b.X, tollerance))
                        {
                            return new Point()
                            {
                                X = a1.X,
                                Y = b.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.Y is not between a.Y and a2.Y
                        return null;
                }
                else if (double.IsInfinity((a1.X - a2.X) / (a1.Y - a2.Y))) //slope is infinity -> a1 and a2 have the same Y coordinate
                {
                    if (b.X <= Math.Max(a1.X, a2.X) && b.X >= Math.Min(a1.X, a2.X))
                    {
                        if (approx_value(a1.Y, b.Y, tollerance))
                        {
                            return new Point()
                            {
                                X = b.X,
                                Y = a1.Y
                            };
                        }
                        else
                            return null;
                    }
                    else // b.X is not between a.Y and a2.Y
                        return null;
                }
                else
                {
                    //calculate linear function derived from a1 and a2
                    //then check if b.X lies between the x coordinates of a1 and a2
                    //then calculate Y(b.X) and compare it to b.Y
                    //if distance between b and y(b.X) is smaller than tollerance return Y(b.X)

                    //m-value
                    double m = -(a1.X - a2.X) / (a1.Y - a2.Y);

                    //B-value for a1
                    double b_1 = (m * (b.X - a1.X)) + a1.Y;

                    //B-value for a2
                    double b_2 = (m * (b.X - a2.X)) + a2.Y;

                    // b lies between the perpendiculars through a1 and a2, so its projection falls
                    // inside the segment. Only then is the foot computed and its distance checked.
                    if (b.Y <= Math.Max(b_1, b_2) && b.Y >= Math.Min(b_1, b_2)) //B-value is in between a1.Y and a2.Y
                    {
                        //m2-value
                        double m2 = -1 / m;

                        Point Y = new Point();

                        Y.X = (((m2 * a1.X) - a1.Y) + (-m * b.X) + b.Y) / (m2 - m);

                        //Y-Wert im Schnittpunkt der Funktionen
                        Y.Y = (m2 * (Y.X - a1.X)) + a1.Y;

                        if (Y.distance(b) > tollerance)
                            return null;
                        else
                            return Y;
                    }
                    else
                        return null;
                }
            }
        }
    }
}
