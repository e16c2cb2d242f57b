/*
 * Checks a CalcData input for feasibility before any further calculation. It asks two questions:
 * does the working area have a connection through forwarder ways, forest roads or connection
 * points, and can any obstacle that splits the area be crossed? The Precheck constructor builds an
 * AreaConnection and a SeparationByObstacle from the same input and combines their flags into
 * Alright. Their diagnostic texts are copied into Details only when that combination fails.
 * SeparationByObstacle runs as a chain through private fields: obstacle crossings of the area
 * contour pick out separators, separators are matched with connection points lying on them, and
 * those points are then tested for a way that runs through the obstacle. Static helpers supply
 * segment intersection, point-on-segment tests, tolerance comparisons and conversion to MathNet
 * Polygon2D.
 */
using Gasse20.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;



namespace Gasse20.Preprocessing
{
    /// <summary>
    /// All checks run once, inside the constructor, so changed input needs a new instance; the
    /// public flags afterwards describe only the input given at construction.
    /// </summary>
    public class Precheck
    {

        /// <summary>
        /// The same reference is handed to both nested checkers; nothing here copies or alters it.
        /// </summary>
        CalcData input;
        /// <summary>
        /// True only when the area connection check and the obstacle separation check both pass.
        /// </summary>
        public bool Alright;
        public AreaConnection areaConnection;
        public SeparationByObstacle separationByObstacle;
        public AreaCoverage areaCoverage;
        public CrossCountryTransportDistance crossCountryTransportDistance;
        public ExistingSkiddingRoads existingSkiddingRoads;
        /// <summary>
        /// Stays empty when Alright is true, even if a sub-check wrote its own messages; on failure
        /// it holds the connection texts first and the obstacle texts after them.
        /// </summary>
        public String Details = "";
        public Precheck(CalcData _input)
        {
            this.input = _input;

            // The two checkers do not depend on each other and both are always built, so both can
            // contribute details even when the first one already fails.
            this.areaConnection = new AreaConnection(input);

            this.separationByObstacle = new SeparationByObstacle(input);

            // Reads areaConnection.alright (lower case) and separationByObstacle.Alright; the
            // nested classes spell their flag differently.
            if(this.areaConnection.alright && this.separationByObstacle.Alright)
            {
                this.Alright = true;
            }
            else
            {
                this.Alright = false;
                // Concatenation order fixes the order of the report: connection problems before
                // obstacle problems.
                this.Details += areaConnection.GetDetails();
                this.Details += separationByObstacle.GetDetails();

            }
        }

        /// <summary>
        /// Returns the arithmetic mean of the coordinates, e.g. (0,0), (2,0), (2,2) gives (4/3,
        /// 2/3). An empty array divides 0.0 by 0 and yields NaN for both coordinates. If a closed
        /// polygon repeats its first point at the end, that point is counted twice.
        /// </summary>
        public Point getCenterPoint(Point[] pointArray)
        {
            double middle_X = 0.0;
            double middle_Y = 0.0;

            // Sums plainly without any guard against large magnitudes; the division by Length
            // below turns the sums into the mean.
            for (int i = 0; i < pointArray.Length; i++)
            {
                middle_X += pointArray[i].X;
                middle_Y += pointArray[i].Y;
            }
            middle_X /= pointArray.Length;
            middle_Y /= pointArray.Length;

            return new Point { X = middle_X, Y = middle_Y };
        }


        #region helpers

        /// <summary>
        /// if the Area hasn't the same start and endpoint it will make it
        /// </summary>
        /// <param name="original_array"></param>
        /// <returns></returns>
        public static WayPoint[] GetClosedArea(WayPoint[] original_array)
        {
            // Null passes straight through. Any other array must have at least one element,
            // because element 0 and the last element are read.
            if (original_array == null)
            {
                return null;
            }
            else
            {
                
                // The ends count as the same point when they are no more than 0.01 apart.
                // Otherwise a new array is built with the first element appended again, so four
                // square corners become five points ending at the first corner. An array that is
                // already closed comes back as the same instance, not a copy.
                if (!approxPointDistance(original_array[0], original_array[original_array.Length - 1], 0.01))
                {
                    List<WayPoint> neu_area_list = new List<WayPoint>();
                    neu_area_list.AddRange(original_array);
                    neu_area_list.Add(original_array[0]);

                    return neu_area_list.ToArray();
                }
                else
                {
                    return original_array;
                }
            }
          
        }


        /// <summary>
        /// Tests whether b lies on segment a1–a2 within tolerance and returns the point on the
        /// segment that matches b, or null. WayPoint and ConnectionPoint values are passed here
        /// where Point is expected. Vertical and horizontal segments are handled separately,
        /// because the slope and the perpendicular slope become infinite for them. A segment whose
        /// endpoints are identical gives 0/0 = NaN, which is not infinite. It therefore reaches the
        /// general branch, where every comparison with NaN fails and null is returned.
        /// </summary>
        public static Point isPointOnLine(Point a1, Point a2, Point b, double tollerance)
        {
            // Equal X with differing Y makes this quotient ±Infinity, which marks a vertical
            // segment.
            if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X)))
            {    
                // b must lie within the segment's Y span; only the horizontal offset is then
                // compared with the tolerance.
                if (b.Y <= Math.Max(a1.Y, a2.Y) && b.Y >= Math.Min(a1.Y, a2.Y))
                {
                    if (approx_value(a1.X, b.X, tollerance))
                    {
                        // The matching point keeps b's height and takes the segment's X.
                        return new Point { X = a1.X, Y = b.Y };
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }

            }
            // Equal Y with differing X makes the inverse quotient infinite, which marks a
            // horizontal segment; the logic mirrors the vertical case.
            if (double.IsInfinity((a1.X - a2.X) / (a1.Y - a2.Y)))
            {
                if (b.X <= Math.Max(a1.X, a2.X) && b.X >= Math.Min(a1.X, a2.X))
                {
                    if (approx_value(a1.Y, b.Y, tollerance))
                    {
                        return new Point { X = b.X, Y = a1.Y };
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }

            }
            // k is the slope of the perpendicular to the segment, the negative reciprocal of the
            // segment slope.
            double k = -(a1.X - a2.X) / (a1.Y - a2.Y);

            // b1 and b2 are the perpendiculars through a1 and a2, evaluated at b.X. b lies between
            // them exactly when its projection falls within the segment.
            double b1 = k * (b.X - a1.X) + a1.Y;
            double b2 = k * (b.X - a2.X) + a2.Y;

            // Example: a1=(0,0), a2=(2,2), b=(1,1.1) gives k=-1, b1=-1 and b2=3. 1.1 lies in
            // [-1,3], so b is inside the strip.
            if (b.Y <= Math.Max(b1, b2) && b.Y >= Math.Min(b1, b2))
            {
                double k2, distance_to_b;
                // k2 is the segment slope again; it is recomputed from k, so the two are exact
                // reciprocals.
                k2 = -1 / k;
                Point res = new Point();
                // Intersects the segment line (slope k2 through a1) with the perpendicular through
                // b (slope k). In the example x=(0-0+1+1.1)/2=1.05 and y=1.05.
                res.X = (k2 * a1.X - a1.Y - k * b.X + b.Y) / (k2 - k);
                res.Y = k2 * (res.X - a1.X) + a1.Y;
                distance_to_b = res.distance(b);
                // A b that lies inside the strip but too far from the line is still rejected; the
                // foot point is returned only when its distance to b is within the tolerance.
                if (distance_to_b > tollerance)
                {
                    return null;
                }
                else
                {
                    return res;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Intersects segments a1–a2 and b1–b2 and returns the crossing or null. Vertical segments
        /// are detected through an infinite slope and handled separately. Parallel non-vertical
        /// segments end in a division by zero whose Infinity or NaN fails the range test. Inside
        /// SeparationByObstacle, unqualified calls do not reach this method: they resolve to that
        /// class's own version of the same name.
        /// </summary>
        public static Point intersection_between2lines(Point a1, Point a2, Point b1, Point b2)
        {
            if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X)))//[x_max] ist nicht berechenbar und muss anders berechnet werden
            {
                // Both segments vertical: they can only meet when they share the same X.
                if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X)))//[x_min] ist nicht berechenbar und muss anders berechnet werden
                {
                    // A deviation of 0 makes this an exact equality test of the X values.
                    if(approx_value(a1.X,b1.X,0.0))
                    {
                        // Disjoint Y ranges on the same vertical line do not overlap, so there is
                        // no intersection.
                        if (Math.Max(a1.Y, a2.Y) < Math.Min(b1.Y, b2.Y) || Math.Max(b1.Y, b2.Y) < Math.Min(a1.Y, a2.Y))
                        {
                            return null;
                        }
                        double res_x, res_y;
                        res_x = a1.X;
                        // For overlapping collinear vertical segments the midpoint of the shared Y
                        // range is returned; e.g. (1,0)-(1,4) and (1,2)-(1,6) overlap on [2,4] and
                        // give (1,3).
                        res_y = (Math.Min(Math.Max(b1.Y, b2.Y), Math.Max(a1.Y, a2.Y)) +
                                Math.Max(Math.Min(b1.Y, b2.Y), Math.Min(a1.Y, a2.Y))) / 2.0;
                         
                        return new Point { X = res_x, Y = res_y };
                    }

                    return null;
                }
                // Only a is vertical: b's line is evaluated at x = a1.X to get the candidate
                // height.
                double y = (b1.Y - b2.Y) / (b1.X - b2.X) * (a1.X - b1.X) + b1.Y;

                // The candidate must lie in both Y spans, and a's X must lie within b's X span;
                // otherwise the lines cross outside the segments.
                if (y <= Math.Max(a1.Y,a2.Y) && y <= Math.Max(b1.Y, b2.Y) && y >= Math.Min(a1.Y, a2.Y) && y >= Math.Min(b1.Y, b2.Y)
                    && a1.X >= Math.Min(b1.X, b2.X) && a1.X <= Math.Max(b1.X, b2.X))
                {
                    
                    double res_x, res_y;
                    res_x = a1.X;
                    res_y = y;
                    return new Point { X = res_x, Y = res_y };
                }
                return null;
            }
            // Mirror case: only b is vertical, so a's line is evaluated at b's X.
            if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X)))
            {
                double y = (a1.Y - a2.Y) / (a1.X - a2.X) * (b1.X - a1.X) + a1.Y;
                if (y <= Math.Max(a1.Y, a2.Y) && y <= Math.Max(b1.Y, b2.Y) && y >= Math.Min(a1.Y, a2.Y) && y >= Math.Min(b1.Y, b2.Y)
                    && b1.X >= Math.Min(a1.X, a2.X) && b1.X <= Math.Max(a1.X, a2.X))
                {
                    
                   double res_x, res_y;

                    res_x = b1.X;
                    res_y = y;

                    return new Point { X = res_x, Y = res_y };
                }
                return null;
            }
            // General case, both non-vertical; e.g. a (0,0)-(2,2) and b (0,2)-(2,0) give k1=1 and
            // k2=-1.
            double k1 = (a1.Y - a2.Y) / (a1.X - a2.X);
            double k2 = (b1.Y - b2.Y) / (b1.X - b2.X);

            // Solves k1(x-a1.X)+a1.Y = k2(x-b1.X)+b1.Y for x. In the example sx=(0-0+2-0)/2=1, and
            // sy below becomes 1.
            double sx = (k1 * a1.X - k2 * b1.X + b1.Y - a1.Y) / (k1 - k2);

            // Checking X ranges is enough here, because on a non-vertical segment X decides the
            // position along it.
            if (sx <= Math.Max(a1.X, a2.X) && sx <= Math.Max(b1.X, b2.X) && sx >= Math.Min(a1.X, a2.X) && sx >= Math.Min(b1.X, b2.X))
            {
                double sy = k1 * (sx - a1.X) + a1.Y;

                return new Point { X = sx, Y = sy };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Inclusive comparison: a difference exactly equal to deviation still counts as
        /// approximately equal.
        /// </summary>
        public static bool approx_value(double a, double b, double deviation)
        {
            if (Math.Abs(a - b) > deviation)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Compares the Euclidean distance inclusively; e.g. (0,0) and (0.003,0.004) are 0.005
        /// apart, which passes at 0.01.
        /// </summary>
        public static bool approxPointDistance(Point a, Point b, double deviation)
        {
            
            if(Math.Sqrt( Math.Pow(a.X -b.X,2.0) + Math.Pow(a.Y -b.Y,2.0))> deviation)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies only X and Y into MathNet points and does not close the ring. The input must be
        /// non-null. AreaConnection_1 calls this method with a Precheck qualifier.
        /// </summary>
        public static Polygon2D points_to_polygon(WayPoint[] ori_points)
        {
            Point2D[] res_array = new Point2D[ori_points.Length];

            for (int i = 0; i < res_array.Length; i++)
            {
                res_array[i] = new Point2D(ori_points[i].X, ori_points[i].Y);
            }

            return new Polygon2D(res_array);
        }

        #endregion



        #region classes


        /// <summary>
        /// Decides whether the area is reachable. Four independent criteria run in the constructor,
        /// and passing any one of them is enough.
        /// </summary>
        public class AreaConnection
        {
            /// <summary>
            /// True when at least one of the four criteria below holds.
            /// </summary>
            public bool alright;

            /// <summary>
            /// Declared nullable but always assigned in the constructor, so the .Value reads below
            /// cannot meet null.
            /// </summary>
            public bool? forwarderWayDirectlyConnected = null;
            public bool? ForestRoadConnected = null;
            public bool? KardinalPointAvailableConnectedToForwarderWay = null;
            public bool? KardinalPointAvailableConnectedToForestRoad = null;

            /// <summary>
            /// Only AreaConnection_2 writes here, so the report never mentions the other three
            /// criteria.
            /// </summary>
            private String Details = "";

            public AreaConnection(CalcData input)
            {
                // All four checks always run before the results are combined. AreaConnection_2
                // therefore records its message even when another criterion succeeds, although
                // Precheck passes it on only if the whole check fails.
                forwarderWayDirectlyConnected = AreaConnection_1(input);
                ForestRoadConnected = AreaConnection_2(input);
                KardinalPointAvailableConnectedToForwarderWay = AreaConnection_3(input);
                KardinalPointAvailableConnectedToForestRoad = AreaConnection_4(input);

                // One true criterion is enough; e.g. a single connection point tied to a forest
                // road makes the area count as connected.
                if (forwarderWayDirectlyConnected.Value || ForestRoadConnected.Value
                    || KardinalPointAvailableConnectedToForwarderWay.Value || KardinalPointAvailableConnectedToForestRoad.Value)
                {
                    this.alright = true;
                }
                else
                {
                    this.alright = false;
                }
            }


            public string GetDetails()
            {
                return this.Details;
            }

            /// <summary>
            /// First criterion: the area is marked offline, or a forwarder way has a vertex inside
            /// the area polygon.
            /// </summary>
            private bool AreaConnection_1(CalcData input)
            {
                // an Area made offline counts as connected
                { 
                    foreach (var item in input.Area.Points)
                    {
                        if (item.Type == Kind.offline)
                        {
                            return true;
                        }
                    }
                }

                // The polygon is built from the area vertices as given, closed or not.
                var inputArea = Precheck.points_to_polygon(input.Area.Points);
                foreach (var item in input.ForwarderWays)
                {
                    foreach (var wayPoints in item.Points)
                    {
                        // Only vertices of a forwarder way are tested. A way that crosses the area
                        // without any vertex inside it does not satisfy this criterion.
                        if (inputArea.EnclosesPoint(new Point2D(wayPoints.X, wayPoints.Y)))
                        {
                            //mindestens eine der ForwarderWays liegt in der Fläche
                            return true;
                        }
                    }
                }
                return false;
            }


            /// <summary>
            /// Second criterion: forest roads exist, at least one of them carries a transport
            /// distance on its first point, and the area has a cardinal point with a transport
            /// distance. The first two failures append a German message; the last one returns false
            /// without a message.
            /// </summary>
            private bool AreaConnection_2(CalcData input)
            {
                // Without forest roads the criterion fails at once.
                if (input.ForestRoads.Length == 0)
                {
                    // Only the wording depends on the number of forwarder ways, singular for fewer
                    // than two and plural otherwise; the result is false either way.
                    if (input.ForwarderWays.Length < 2)
                    {
                        Details += "- Es liegen keine Rückewege vor\n" +
                                    "und der angegebene Abfuhrweg verläuft\n" +
                                    "außerhalb der Teilfläche.\n" +
                                    " Keine Abfuhr möglich.\n";
                                    
                    }
                    else
                    {
                        Details += "- Es liegen keine Rückewege vor\n" +
                                    "und die angegebenen Abfuhrwege verlaufen\n" +
                                    "außerhalb der Teilfläche.\n" +
                                    " Keine Abfuhr möglich.\n";
                    }
                  
                    return false;
                }
                // Only the count of this list is used; the collected road indices are not read
                // later.
                List<int> pointPos = new List<int>();

                for (int i = 0; i < input.ForestRoads.Length; i++)
                {
                    // Reads Points[0], so each forest road must have at least one point; only the
                    // first point's Transport_Distance is checked.
                    if (input.ForestRoads[i].Points[0].Transport_Distance != null)
                    {
                        pointPos.Add(i);
                    }
                }

                // No road with a transport distance means no connection; the message again
                // switches between singular and plural.
                if (pointPos.Count == 0)
                {

                    if (input.ForwarderWays.Length < 2)
                    {
                        Details += "- Kein Rückeweg ist mit dem angegebenen Abfuhrweg verbunden\n" +
                            " Keine Abfuhr möglich.\n";
                    }
                    else
                    {
                        Details += "- Kein Rückeweg ist mit einem \n" +
                                    "der angegebenen Abfuhrwege verbunden\n" +
                                    "Keine Abfuhr möglich.\n";
                    }

                   
                    return false;

                }

                //If there aren't any Forestroadpoints with distance to the Forwarderway, then the Forestroad isn't connected to the ForwarderWays

                foreach (var p in input.Area.Points)
                {
                    // Success requires an area point of kind cardinalpoint with a
                    // Transport_Distance; every other kind of area point is ignored.
                    if (p.Type == Kind.cardinalpoint)
                    {
                        if (p.Transport_Distance != null)
                        {
                            return true;
                        }
                    }
                }

                // Reached when roads carry distances but no cardinal point does; no message is
                // written for this case.
                return false;
            }

            /// <summary>
            /// Third criterion: any connection point, in any of the jagged ConnPoints groups, that
            /// has a Transport_Distance and is connected to a forwarder way. The scan stops at the
            /// first match.
            /// </summary>
            private bool AreaConnection_3(CalcData input)
            {
                for (int i = 0; i < input.ConnPoints.Length; i++)
                {
                    for (int j = 0; j < input.ConnPoints[i].Length; j++)
                    {
                        //Schaut ob ein Transport & Verbindung zum Abfuhrweg vorhanden ist
                        if (input.ConnPoints[i][j].Transport_Distance != null
                            && input.ConnPoints[i][j].ConnectedTo == ConnectionPoint.IsConnectedTo.IsForwarderWay)
                        {
                            return true;
                        }
                    }
                }
                return false;

            }
            /// <summary>
            /// Fourth criterion: same scan as AreaConnection_3, but looks for a connection to a
            /// forest road. An empty ConnPoints array makes both criteria false.
            /// </summary>
            private bool AreaConnection_4(CalcData input)
            {
                for (int i = 0; i < input.ConnPoints.Length; i++)
                {
                    for (int j = 0; j < input.ConnPoints[i].Length; j++)
                    {
                        if (input.ConnPoints[i][j].Transport_Distance != null
                            && input.ConnPoints[i][j].ConnectedTo == ConnectionPoint.IsConnectedTo.IsForestRoad)
                        {
                            return true;
                        }
                    }
                }
                return false;

            }
        }

        /// <summary>
        /// Checks whether obstacles that cut the area can be crossed. The constructor steps pass
        /// results to each other through the private fields, so their order is fixed: separators
        /// first, then connection points on them, then ways through them.
        /// </summary>
        public class SeparationByObstacle
        {

            /// <summary>
            /// Requires every separating obstacle to have a connection point and a way through it;
            /// when no obstacle separates the area, both parts are true and so is this flag.
            /// </summary>
            public bool Alright;

            /// <summary>
            /// True when at least one obstacle was kept as a separator; this flag is reported but
            /// does not enter Alright.
            /// </summary>
            public bool? ObstacleCutThroughArea = null;
            public bool? CardinalPointOnObstacle = null;
            public bool? PathTroughObstacle = null;

            /// <summary>
            /// Filled by SeparationByObstacle_2 with only those separators that have connection
            /// points; SeparationByObstacle_3 iterates over it.
            /// </summary>
            ObstacleSeperatorWithConnPoint[] obstacleSeperatorsWithConnPoint;
            /// <summary>
            /// Filled by SeparationByObstacle_1; SeparationByObstacle_2 reads it and relies on this
            /// assignment having happened first.
            /// </summary>
            ObstacleSeperator[] obstacleSeperators;

            /// <summary>
            /// Starts as an empty array so that the Concat calls in SeparationByObstacle_1 can
            /// append pieces from several obstacles.
            /// </summary>
            public Polygon2D[] polygonObstacleSchneider = new Polygon2D[] { };
            private String Details = "";

            public SeparationByObstacle(CalcData input)
            {
                // Must run first, because SeparationByObstacle_2 and _3 read the fields it fills.
                obstacleSeperators = SeparationByObstacle_1(input);
                ObstacleCutThroughArea = obstacleSeperators.Length != 0;
                CardinalPointOnObstacle = SeparationByObstacle_2(input);
                PathTroughObstacle = SeparationByObstacle_3(input);
                // Both Values are set just above, so reading them cannot throw.
                Alright = CardinalPointOnObstacle.Value && PathTroughObstacle.Value;
            }
            public String GetDetails()
            {
                return this.Details;
            }

            /// <summary>
            /// Subtracts each obstacle from the area with Clipper on integer coordinates and counts
            /// the larger outer pieces of the result.
            /// </summary>
            private void SeparationByObstacle_1neu(CalcData input)
            {
                // Coordinates are multiplied by 1000 and then cast to long, which cuts toward
                // zero; 12.3456 becomes 12345.
                double factor_long = 1000;
                // This threshold is compared after the Clipper area has been divided by factor²,
                // so it is in squared input units.
                double sqare_distance_for_outsiede_area =25;

                List<ClipperLib.IntPoint> contourPoints = new List<ClipperLib.IntPoint>();
                for (int i = 0; i < input.Area.Points.Length; i++)
                {
                    contourPoints.Add(new ClipperLib.IntPoint((long)(input.Area.Points[i].X * factor_long),
                                                            (long)(input.Area.Points[i].Y * factor_long)));
                }
               // Clipper receives a closed path: the first point is appended when the ends are
               // more than 0.01 apart. This call reaches the outer approxPointDistance, because
               // this class defines none of its own.
               if( !approxPointDistance(input.Area.Points[0],
                            input.Area.Points[input.Area.Points.Length-1],0.01))
                {
                    contourPoints.Add(contourPoints[0]);
                }
             
                // Each obstacle is clipped separately against the full area contour, never against
                // the remains from an earlier obstacle.
                for (int i = 0; i < input.ObstacleArea.Length; i++)
                {
                    List<ClipperLib.IntPoint> obstaclePoints = new List<ClipperLib.IntPoint>();
                    for (int j = 0; j < input.ObstacleArea[i].Points.Length; j++)
                    {
                        obstaclePoints.Add(
                            new ClipperLib.IntPoint(
                                (long)(input.ObstacleArea[i].Points[j].X * factor_long),
                                (long)(input.ObstacleArea[i].Points[j].Y * factor_long)));
                    }
                    
                    if (!approxPointDistance 
                        (input.ObstacleArea[i].Points[0],
                        input.ObstacleArea[i].Points[input.ObstacleArea[i].Points.Length - 1], 0.01))
                     {
                        obstaclePoints.Add(obstaclePoints[0]);
                    }
                    // A fresh Clipper per obstacle keeps the paths of different obstacles apart;
                    // the area is the subject and the obstacle is the clip.
                    ClipperLib.Clipper clipp = new ClipperLib.Clipper();
                    clipp.AddPath(contourPoints, ClipperLib.PolyType.ptSubject, true);
                    clipp.AddPath(obstaclePoints, ClipperLib.PolyType.ptClip, true);
                    List<List<ClipperLib.IntPoint>> result = new List<List<ClipperLib.IntPoint>>();

                    // Difference means area minus obstacle, with NonZero filling on both paths. An
                    // obstacle that splits the area leaves more than one result path.
                    clipp.Execute(ClipperLib.ClipType.ctDifference,result,ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
                    if (result.Count >1)
                    {

                        int removed = 0;
                        foreach (List<ClipperLib.IntPoint>item in result)
                        {
                            // Counts paths that Clipper.Orientation reports as positive and whose
                            // area exceeds 25; e.g. a scaled area of 30,000,000 divided by
                            // 1,000,000 gives 30, which counts.
                            if (ClipperLib.Clipper.Orientation(item)&& ClipperLib.Clipper.Area(item) / (factor_long * factor_long) > sqare_distance_for_outsiede_area)
                            {
                                removed++;
                            }
                        }

                    }

                }


            }




            /// <summary>
            /// Finds, for each obstacle, the points where its edges cross the area contour. It also
            /// builds polygons for the pieces between consecutive crossings and appends them to
            /// polygonObstacleSchneider. Only obstacles with more than three distinct crossings are
            /// returned as separators.
            /// </summary>
            private ObstacleSeperator[] SeparationByObstacle_1(CalcData input)
            {
                // The contour is used as given. Because only consecutive point pairs form edges,
                // the closing edge exists only if the last point repeats the first.
                WayPoint[] contour_points = input.Area.Points;


                List<ObstacleSeperator> neu_intersection = new List<ObstacleSeperator>();

                for (int k = 0; k < input.ObstacleArea.Length; k++)
                {


                    ObstacleSeperator new_obstacle_seperator = new ObstacleSeperator()
                    {
                        obsticle_index = k
                    };


                    List<IntersectionObstacleAndContour> intersections = new List<IntersectionObstacleAndContour>();

                    // ToArray makes a separate array, but it holds the same point references as
                    // the input.
                    WayPoint[] obstacle_points = input.ObstacleArea[k].Points.ToArray();                 
                    
                    // Every obstacle edge is tested against every contour edge, so the cost grows
                    // with the product of both edge counts.
                    for (int i = 0; i < obstacle_points.Length - 1; i++)
                    {
                        for (int j = 0; j < contour_points.Length - 1; j++)
                        {
                            // Unqualified, this resolves to SeparationByObstacle's own
                            // intersection_between2lines. That version returns null for two
                            // vertical edges and for slopes closer than 1e-6.
                            Point intersection = intersection_between2lines(contour_points[j], contour_points[j + 1],
                                                                            obstacle_points[i], obstacle_points[i + 1]);
                            if (intersection != null)
                            {
                                bool equal_to_another_intersection = false;

                                foreach (var possible_equal_item in intersections)
                                {
                                    // A crossing within 1e-6 of one already found is dropped. A
                                    // crossing exactly at a shared vertex is hit by two adjacent
                                    // edges but recorded only once, with the edge pair found
                                    // first.
                                    if (possible_equal_item.coord_intersection.distance(intersection) < 0.000001)
                                    {
                                        equal_to_another_intersection = true;
                                        break;
                                    }
                                }
                                if (!equal_to_another_intersection)
                                {
                                    intersections.Add(new IntersectionObstacleAndContour()
                                    {
                                        index_contour_neighborpoints = new int[] { j, j + 1 },
                                        index_obstacle_neighborpoints = new int[] { i, i + 1 },
                                        coord_intersection = intersection
                                    });
                                }
                            }
                        }
                    }
                    // One crossing cannot bound a piece, so polygons are built only from two
                    // crossings upward.
                    if (intersections.Count > 1)
                    {
                        // Orders crossings by the start index of their contour edge. List.Sort is
                        // not stable, but crossings on the same edge are reordered below anyway.
                        intersections.Sort((x, y) => x.index_contour_neighborpoints[0].CompareTo(y.index_contour_neighborpoints[0]));

                        List<IntersectionObstacleAndContour> intersections_sorted = new List<IntersectionObstacleAndContour>();

                        // Groups crossings that share a contour edge. For start indices [2,2,5],
                        // i=0 collects both 2s, i=1 is skipped, and i=2 forms the group [5].
                        for (int i = 0; i < intersections.Count; i++)
                        {
                            if (i > 0 && intersections[i - 1].index_contour_neighborpoints[0] == intersections[i].index_contour_neighborpoints[0])
                            {
                                continue; //gehört schon zur Gruppe des vorigen Schnittpunkts
                            }
                            List<IntersectionObstacleAndContour> intersection_help = new List<IntersectionObstacleAndContour>();

                            intersection_help.Add(intersections[i]);

                            // Running j up to Count lets the last group be flushed when j reaches
                            // the end of the list.
                            for (int j = i + 1; j <= intersections.Count; j++)
                            {
                                if (j < intersections.Count && intersections[j].index_contour_neighborpoints[0] == intersections[i].index_contour_neighborpoints[0])
                                {
                                    intersection_help.Add(intersections[j]);
                                }
                                else
                                {
                                    // All members of a group share the same contour edge, so both
                                    // distances are measured from that edge's start vertex; this
                                    // orders the crossings along the edge.
                                    intersection_help.Sort((x, y) => (contour_points[x.index_contour_neighborpoints[0]]
                                                        .distance(x.coord_intersection))
                                                 .CompareTo(contour_points[x.index_contour_neighborpoints[0]]
                                                        .distance(y.coord_intersection)));

                                    intersections_sorted.AddRange(intersection_help);

                                    break;
                                }
                            }
                        }

                        List<Polygon2D> neu_obstacle_area_polygons = new List<Polygon2D>();

                        Polygon2D obstacle_polygon = points_to_polygon(obstacle_points);
                        Polygon2D contour_polygon = points_to_polygon(contour_points);

                        for (int i = 0; i < intersections_sorted.Count; i++)
                        {
                            // Pairs wrap around through the modulo, so the last crossing is paired
                            // with the first one.
                            if (intersections_sorted[i].index_contour_neighborpoints[0] == intersections_sorted[(i + 1) % intersections_sorted.Count].index_contour_neighborpoints[0])
                            {
                                //die beiden Punkte sind im gleichen Rechteck


                                double x_mid = (intersections_sorted[i].coord_intersection.X + intersections_sorted[(i + 1) % intersections_sorted.Count].coord_intersection.X) / 2;
                                double y_mid = (intersections_sorted[i].coord_intersection.Y + intersections_sorted[(i + 1) % intersections_sorted.Count].coord_intersection.Y) / 2;
                                // The midpoint of two crossings on the same contour edge decides
                                // the case. If it lies inside the obstacle, the gap between them
                                // is obstacle and no piece is built.
                                if (!obstacle_polygon.EnclosesPoint(new Point2D(x_mid, y_mid)))
                                {
                                    //der Mittelpunkt zwischen den beiden Punkten liegt nicht im Hindernis
                                    List<Point2D> help_points = new List<Point2D>();

                                    help_points.Add(new Point2D(
                                                        intersections_sorted[i].coord_intersection.X,
                                                        intersections_sorted[i].coord_intersection.Y));
                                    help_points.Add(new Point2D(
                                                        intersections_sorted[(i + 1) % intersections_sorted.Count].coord_intersection.X,
                                                        intersections_sorted[(i + 1) % intersections_sorted.Count].coord_intersection.Y));

                                    // For each crossing, the end vertex of the obstacle edge that
                                    // lies inside the area contour is chosen, so the piece follows
                                    // the obstacle's inner side.
                                    int startIndex = 0;


                                    x_mid = (obstacle_points[intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[0]].X);
                                    y_mid = (obstacle_points[intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[0]].Y);
                                    if (contour_polygon.EnclosesPoint(new Point2D(x_mid, y_mid)))
                                    {
                                        startIndex = intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[0];
                                    }
                                    else
                                    {
                                        startIndex = intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[1];
                                    }

                                    int endIndex = 0;

                                    x_mid = obstacle_points[intersections_sorted[i].index_obstacle_neighborpoints[0]].X;
                                    y_mid = obstacle_points[intersections_sorted[i].index_obstacle_neighborpoints[0]].Y;
                                    if (contour_polygon.EnclosesPoint(new Point2D(x_mid, y_mid)))
                                    {
                                        endIndex = intersections_sorted[i].index_obstacle_neighborpoints[0];
                                    }
                                    else
                                    {
                                        endIndex = intersections_sorted[i].index_obstacle_neighborpoints[1];
                                    }
                                    // Swapping gives ascending indices, so the vertex loop below
                                    // never wraps across obstacle index 0.
                                    if (startIndex > endIndex)
                                    {
                                        int help2 = endIndex;
                                        endIndex = startIndex;
                                        startIndex = help2;
                                    }
                                    for (int j = startIndex; j <= endIndex; j++)
                                    {
                                        help_points.Add(new Point2D(obstacle_points[j].X, obstacle_points[j].Y));
                                    }

                                    // Repeating the first point closes the ring of the piece.
                                    help_points.Add(help_points[0]);//closing the obstacle


                                    neu_obstacle_area_polygons.Add(new Polygon2D(help_points));

                                }
                            }
                            else
                            {
                                // The two crossings lie on different contour edges, so the piece
                                // also runs along the contour between them.
                                List<Point2D> help_points = new List<Point2D>();

                                help_points.Add(new Point2D(
                                                    intersections_sorted[i].coord_intersection.X,
                                                    intersections_sorted[i].coord_intersection.Y));

                                // Walks the contour modulo Length-1, which skips the duplicated
                                // closing point. With five points, a crossing on edge [1,2] and
                                // the next on edge [3,4], it adds vertices 2 and 3 and stops at
                                // index 0.
                                for (int j = intersections_sorted[i].index_contour_neighborpoints[1];
                                    j != (intersections_sorted[(i + 1) % intersections_sorted.Count].index_contour_neighborpoints[0] + 1) % (contour_points.Length - 1);
                                    j = (j + 1) % (contour_points.Length - 1)) //auch über den Anfangspunkt der Kontur hinweg
                                {
                                    help_points.Add(new Point2D(contour_points[j].X, contour_points[j].Y));
                                }


                                help_points.Add(new Point2D(
                                                    intersections_sorted[(i + 1) % intersections_sorted.Count].coord_intersection.X,
                                                    intersections_sorted[(i + 1) % intersections_sorted.Count].coord_intersection.Y));

                                int startIndex = 0;

                                double x_mid, y_mid;
                                x_mid = obstacle_points[intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[0]].X;
                                y_mid = obstacle_points[intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[0]].Y;
                                if (contour_polygon.EnclosesPoint(new Point2D(x_mid, y_mid)))//damit die gleiche Drehrichtung fest gesetzt wird
                                {
                                    startIndex = intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[0];
                                }
                                else
                                {
                                    startIndex = intersections_sorted[(i + 1) % intersections_sorted.Count].index_obstacle_neighborpoints[1];
                                }

                                int endIndex = 0;

                                x_mid = obstacle_points[intersections_sorted[i].index_obstacle_neighborpoints[0]].X;
                                y_mid = obstacle_points[intersections_sorted[i].index_obstacle_neighborpoints[0]].Y;
                                if (contour_polygon.EnclosesPoint(new Point2D(x_mid, y_mid)))
                                {
                                    endIndex = intersections_sorted[i].index_obstacle_neighborpoints[0];
                                }
                                else
                                {
                                    endIndex = intersections_sorted[i].index_obstacle_neighborpoints[1];
                                }
                                if (startIndex > endIndex)
                                {
                                    int help2 = endIndex;
                                    endIndex = startIndex;
                                    startIndex = help2;
                                }
                                // As in the same-edge case, obstacle vertices are added in
                                // ascending index order between the two chosen ends.
                                for (int j = startIndex; j <= endIndex; j++)
                                {
                                    help_points.Add(new Point2D(obstacle_points[j].X, obstacle_points[j].Y));
                                }

                                help_points.Add(help_points[0]);//closing the obstacle

                                neu_obstacle_area_polygons.Add(new Polygon2D(help_points));
                            }
                        }

                        for (int i = 0; i < neu_obstacle_area_polygons.Count; i++)
                        {
                            
                            calc_area_size_of_polygon2(neu_obstacle_area_polygons[i]);
                            calc_area_size_of_polygon2(contour_polygon);

                        }
                        // Pieces from all obstacles accumulate here, including obstacles later
                        // rejected by the more-than-three test.
                        this.polygonObstacleSchneider = this.polygonObstacleSchneider.Concat(neu_obstacle_area_polygons).ToArray();
                    }

                    // Stores the crossings in the order sorted by contour edge when there were at
                    // least two, not in the within-edge order used for the pieces.
                    new_obstacle_seperator.intersections = intersections.ToArray();
                    // A separator needs at least four distinct crossings; an obstacle that crosses
                    // the contour only twice is not returned.
                    if (new_obstacle_seperator.intersections.Length > 3)
                        neu_intersection.Add(new_obstacle_seperator);
                }
                return neu_intersection.ToArray();
            }




            /// <summary>
            /// Collects, for each separator, the connection points that lie inside the obstacle or
            /// on one of its edges. Separators without any such point get a German message and are
            /// dropped. The result is false as soon as one separator is dropped.
            /// </summary>
            private bool SeparationByObstacle_2(CalcData input)
            {
                List<ObstacleSeperatorWithConnPoint> obstacleSeperatorsWithConnPoint = new List<ObstacleSeperatorWithConnPoint>();

                foreach (var obstacleSeperator in this.obstacleSeperators)
                {
                    List<ConnectionPoint> connPoints = new List<ConnectionPoint>();

                    // obsticle_index indexes input.ObstacleArea, the same array
                    // SeparationByObstacle_1 used.
                    WayPoint[] obsticle_area = input.ObstacleArea[obstacleSeperator.obsticle_index].Points;
                    Polygon2D obstacle_polygon = points_to_polygon(obsticle_area);

                    foreach (var connPointArray in input.ConnPoints)
                    {
                        foreach (var connItem in connPointArray)
                        {
                            // A point inside the obstacle polygon is taken directly, without
                            // testing the edges.
                            if (obstacle_polygon.EnclosesPoint(new Point2D(connItem.X, connItem.Y)))
                            {
                                connPoints.Add(connItem);
                            }
                            else
                            {
                                for (int i = 0; i < obsticle_area.Length - 1; i++)
                                {
                                    // Uses Precheck.isPointOnLine with the tolerance from the
                                    // settings. A point close to several edges is added once per
                                    // edge, so connPoints can hold duplicates.
                                    if (Precheck.isPointOnLine(obsticle_area[i], obsticle_area[i + 1],
                                            connItem, input.SettingParameter.deviation_Tolerance) != null)
                                    {
                                        connPoints.Add(connItem);
                                    }
                                }
                            }
                        }
                    }
                    if (connPoints.Count == 0)
                    {
                        this.Details += "- Das Hindernis mit dem Index (" + obstacleSeperator.obsticle_index +
                                        ") besitzt keinen Kardinalpunkt zur Überwindung.\n";
                    }
                    else
                    {
                        ObstacleSeperatorWithConnPoint new_obstacle_seperator =
                                    new ObstacleSeperatorWithConnPoint(obstacleSeperator, connPoints.ToArray());

                        obstacleSeperatorsWithConnPoint.Add(new_obstacle_seperator);
                    }
                }

                this.obstacleSeperatorsWithConnPoint = obstacleSeperatorsWithConnPoint.ToArray();

                // A shorter filtered array means at least one obstacle lacks a connection point.
                // With no separators at all the result is true.
                if (this.obstacleSeperators.Length > this.obstacleSeperatorsWithConnPoint.Length)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// For each separator that has connection points, looks for a forwarder way or forest
            /// road that passes through one of those points and crosses the obstacle's edges at
            /// least twice. Every obstacle without such a way adds a German message and makes the
            /// result false.
            /// </summary>
            private bool SeparationByObstacle_3(CalcData input)
            {
                bool alright_ = true;

                // Each obstacle is judged on its own; one failing obstacle does not stop the
                // checks of the others.
                foreach (var obstSep in this.obstacleSeperatorsWithConnPoint)//each obstacle
                {
                    bool both_sides_connected = false;


                    WayPoint[] points_of_obstacle = input.ObstacleArea[obstSep.obsticle_index].Points;


                    // The repeated both_sides_connected checks end all nested loops once a
                    // qualifying way is found for this obstacle.
                    foreach (var connPoints in obstSep.connPoints)//each connectionPoint
                    {
                        if (both_sides_connected)
                        {
                            break;
                        }
                        foreach (var forwWay in input.ForwarderWays)//each forwarderway
                        {
                            if (both_sides_connected)
                            {
                                break;
                            }
                            for (int i = 0; i < forwWay.Points.Length - 1; i++)//each section in forwarderway
                            {
                                if (both_sides_connected)
                                {
                                    break;
                                }
                                // The connection point must lie on some section of the way, within
                                // the settings tolerance.
                                if (Precheck.isPointOnLine(forwWay.Points[i], forwWay.Points[i + 1],
                                    connPoints, input.SettingParameter.deviation_Tolerance) != null)
                                {
                                    List<Point> intersections = new List<Point>();

                                    // Crossings are counted over every section of that way, not
                                    // only near the connection point. They resolve to this class's
                                    // own intersection_between2lines and are not deduplicated.
                                    for (int j = 0; j < forwWay.Points.Length - 1; j++)
                                    {
                                        for (int k = 0; k < points_of_obstacle.Length - 1; k++)
                                        {
                                            Point inter_point = intersection_between2lines(
                                                forwWay.Points[j], forwWay.Points[j + 1],
                                                points_of_obstacle[k], points_of_obstacle[k + 1]);

                                            if (inter_point != null)
                                            {
                                                intersections.Add(inter_point);
                                            }
                                        }
                                    }

                                    // Two or more crossings are enough; e.g. a way that enters and
                                    // leaves the obstacle once gives two.
                                    if (intersections.Count > 1)
                                    {
                                        //Kardinalpunkt liegt auf dem Weg und es schneidet das Hindernis, also verbindet es beide Seiten des Hindernisses
                                        both_sides_connected = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (both_sides_connected)
                        {
                            break;
                        }
                        // Forest roads are tried only when no forwarder way has qualified for this
                        // connection point; the test is the same.
                        foreach (var forestRoad in input.ForestRoads)//each forestroads
                        {
                            if (both_sides_connected)
                            {
                                break;
                            }
                            for (int i = 0; i < forestRoad.Points.Length - 1; i++)//each section in forestRoads
                            {
                                if (both_sides_connected)
                                {
                                    break;
                                }
                                if (Precheck.isPointOnLine(forestRoad.Points[i], forestRoad.Points[i + 1],
                                    connPoints, input.SettingParameter.deviation_Tolerance) != null)
                                {
                                    List<Point> intersections = new List<Point>();

                                    for (int j = 0; j < forestRoad.Points.Length - 1; j++)
                                    {
                                        for (int k = 0; k < points_of_obstacle.Length - 1; k++)
                                        {
                                            Point inter_point = intersection_between2lines(
                                                forestRoad.Points[j], forestRoad.Points[j + 1],
                                                points_of_obstacle[k], points_of_obstacle[k + 1]);

                                            if (inter_point != null)
                                            {
                                                intersections.Add(inter_point);
                                            }
                                        }
                                    }
                                    if (intersections.Count > 1)
                                    {
                                        //Kardinalpunkt liegt auf dem Weg und es schneidet das Hindernis, also verbindet es beide Seiten des Hindernisses
                                        both_sides_connected = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Reached after all connection points and ways have been tried without
                    // success.
                    if (!both_sides_connected)//there hasn't been any cardinalpoint or connectionpoints wich connect the both sides of the obstacle 
                    {
                        alright_ = false;
                        this.Details += "-Für das Hindernis mit dem Index ("+ obstSep.obsticle_index +") existiert zwar ein Kardinalpunkt,\n" +
                                                                                "jedoch kein Weg, der durch den Kardinalpunkt und durch das Hindernis verläuft,\n" +
                                                                                "um beide Seiten des Hindernisses miteinander zu verbinden.\n";
                    }
                }

               

                return alright_;
            }


            #region

            /// <summary>
            /// Same conversion as the outer points_to_polygon; inside this class, unqualified calls
            /// resolve to this copy.
            /// </summary>
            private Polygon2D points_to_polygon(WayPoint[] ori_points)
            {
                Point2D[] res_array = new Point2D[ori_points.Length];

                for (int i = 0; i < res_array.Length; i++)
                {
                    res_array[i] = new Point2D(ori_points[i].X, ori_points[i].Y);
                }

                return new Polygon2D(res_array);
            }



            /// <summary>
            /// Returns the enclosed area with the shoelace formula, summed relative to the vertex
            /// mean. A unit square (0,0),(1,0),(1,1),(0,1) has mean (0.5,0.5); each of the four
            /// cross products is 0.5, the sum is 2, and half of it gives 1.
            /// </summary>
            public double calc_area_size_of_polygon2(Polygon2D _polygon)
            {
                List<Point2D> polygon;
                /// am Ende des Polygon muss der gleiche punkt wie am anfang sein, ansonsten falscher Flächeninhalt
                if (_polygon.Vertices.First().DistanceTo(_polygon.Vertices.Last()) > 0.0001)
                {
                    // The vertices are copied into a new list before the closing point is
                    // appended, so the polygon passed in is not changed.
                    List<Point2D> help_helper_points = new List<Point2D>(_polygon.Vertices);
                    help_helper_points.Add(help_helper_points[0]);
                    polygon = help_helper_points;
                }
                else
                {
                    polygon = _polygon.Vertices.ToList();
                }

                /// Flächenmittelpunkt herausspüren, also die mittlere Stelle des Polygon
                Point middle_point = new Point { X = 0.0, Y = 0.0 };
                // Averages over Count-1 points, which leaves out the closing duplicate so the
                // first vertex is not weighted twice.
                for (int i = 0; i < polygon.Count - 1; i++)
                {
                    middle_point.X += polygon[i].X / (polygon.Count - 1);
                    middle_point.Y += polygon[i].Y / (polygon.Count - 1);
                }

                double Flächeninhalt = 0.0;
                /// Flächeninhalt_berechnen: Flaecheninhalt = Dreieck aufsummieren: (point_1_in_Dreieck - middle_point) X (point_2_in_Dreieck - middle_point)
                for (int i = 0; i < polygon.Count - 1; i++)
                {
                    Point point_1_in_Dreieck = new Point { X = polygon[i].X - middle_point.X, Y = polygon[i].Y - middle_point.Y };
                    Point point_2_in_Dreieck = new Point { X = polygon[(i + 1) % polygon.Count].X - middle_point.X, Y = polygon[(i + 1) % polygon.Count].Y - middle_point.Y };
                    double res_this_dreieck = point_1_in_Dreieck.X * point_2_in_Dreieck.Y - point_2_in_Dreieck.X * point_1_in_Dreieck.Y;
                    Flächeninhalt += res_this_dreieck;

                }
                // The absolute value makes the result independent of winding direction.
                Flächeninhalt = Math.Abs(Flächeninhalt) / 2.0;
                return Flächeninhalt;
            }




            /// <summary>
            /// if the Area hasn't the same start and endpoint it will make it
            /// </summary>
            /// <param name="original_array"></param>
            /// <returns></returns>
            private WayPoint[] closed_area(WayPoint[] original_array)
            {
                // Arrays with at most two points are returned unchanged.
                if (original_array.Length > 2)
                {

                    // Compares object identity, not coordinates. A separate point with the same
                    // position as the first still causes the first point to be appended.
                    if (object.ReferenceEquals(original_array[0], original_array[original_array.Length - 1]))
                    {
                        return original_array;
                    }
                    else
                    {

                        List<WayPoint> neu_area_list = new List<WayPoint>();
                        neu_area_list.AddRange(original_array);
                        neu_area_list.Add(original_array[0]);

                        return neu_area_list.ToArray();
                    }
                }
                else
                {
                    return original_array;
                }
            }

            /// <summary>
            /// gives a Point with the intersection point of the 2 given lines.
            /// if there isn't any intersection it will give null
            /// </summary>
            /// <param name="a1">
            /// first point of first line
            /// </param>
            /// <param name="a2">
            /// second point of first line
            /// </param>
            /// <param name="b1">
            /// first point of second line
            /// </param>
            /// <param name="b2">
            /// second point of second line
            /// </param>
            /// <returns></returns>
            public static Point intersection_between2lines(Point a1, Point a2, Point b1, Point b2)
            {
                // Differs from the outer version of this name. Two vertical segments always give
                // null, even when they overlap on the same line, and slopes closer than 1e-6 are
                // treated as parallel and give null before any division.
                if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X)))//[x_min..x_max] ist nicht berechenbar und muss anders berechnet werden
                {
                    if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X)))//[x_min] ist nicht berechenbar und muss anders berechnet werden
                    {
                       return null;
                    }
                    //(b1.Y - b2.Y) / (b1.X - b2.X)* (x - b1.X) + b1.Y   ~ (y - b1.Y)* (b1.X - b2.X) / (b1.Y - b2.Y) + b1.X
                    double y = (b1.Y - b2.Y) / (b1.X - b2.X) * (a1.X - b1.X) + b1.Y;

                    if (y <= Math.Max(a1.Y, a2.Y) && y <= Math.Max(b1.Y, b2.Y) && y >= Math.Min(a1.Y, a2.Y) && y >= Math.Min(b1.Y, b2.Y)
                        && a1.X >= Math.Min(b1.X, b2.X) && a1.X <= Math.Max(b1.X, b2.X))
                    {
                        double x = a1.X;

                        return new Point { X = x, Y = y };
                    }
                    return null;
                }
                if (double.IsInfinity((b1.Y - b2.Y) / (b1.X - b2.X)))
                {


                    //(a1.Y - a2.Y) / (a1.X - a2.X)* (x - a1.X) + a1.Y   ~   (y - a1.Y)* (a1.X - a2.X) / (a1.Y - a2.Y) + a1.X

                    double y = (a1.Y - a2.Y) / (a1.X - a2.X) * (b1.X - a1.X) + a1.Y;

                    if (y <= Math.Max(a1.Y, a2.Y) && y <= Math.Max(b1.Y, b2.Y) && y >= Math.Min(a1.Y, a2.Y) && y >= Math.Min(b1.Y, b2.Y)
                        && b1.X >= Math.Min(a1.X, a2.X) && b1.X <= Math.Max(a1.X, a2.X))
                    {
                        double x = b1.X;

                        return new Point { X = x, Y = y };
                    }
                    return null;
                }
                double k1 = (a1.Y - a2.Y) / (a1.X - a2.X);
                double k2 = (b1.Y - b2.Y) / (b1.X - b2.X);

                // Rejects near-parallel lines before dividing by k1-k2. Without this check sx
                // could become huge or non-finite.
                if (Math.Abs(k1 - k2) < 0.000001)
                {
                    return null;
                }

                double sx = (k1 * a1.X - k2 * b1.X + b1.Y - a1.Y) / (k1 - k2);

                if (sx <= Math.Max(a1.X, a2.X) && sx <= Math.Max(b1.X, b2.X) && sx >= Math.Min(a1.X, a2.X) && sx >= Math.Min(b1.X, b2.X))
                {
                    double sy = k1 * (sx - a1.X) + a1.Y;

                    return new Point { X = sx, Y = sy };
                }
                else
                {
                    return null;
                }
            }


            /// <summary>
            /// Inclusive tolerance test, identical to Precheck.approx_value but visible only inside
            /// this class.
            /// </summary>
            private static bool approx_value(double a, double b, double deviation)
            {
                if (Math.Abs(a - b) > deviation)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            #endregion
        }


        public class AreaCoverage
        {
            private bool alright;


            public AreaCoverage()
            {
            }
        }


        public class CrossCountryTransportDistance
        {
            private bool alright;


            public CrossCountryTransportDistance()
            {
            }
        }


        public class ExistingSkiddingRoads
        {
            private bool alright;


            public ExistingSkiddingRoads()
            {
            }
        }


        /// <summary>
        /// Links an obstacle, by its index into input.ObstacleArea, to the distinct crossings of
        /// its edges with the area contour.
        /// </summary>
        private class ObstacleSeperator
        {
            public int obsticle_index { set; get; }
            public IntersectionObstacleAndContour[] intersections;
        }

        /// <summary>
        /// One crossing point, with the vertex index pairs (always i and i+1) of the contour edge
        /// and the obstacle edge that produced it.
        /// </summary>
        private class IntersectionObstacleAndContour
        {
            public Point coord_intersection { set; get; }
            public int[] index_contour_neighborpoints { set; get; }
            public int[] index_obstacle_neighborpoints { set; get; }
        }

        /// <summary>
        /// A separator together with the connection points found on or inside its obstacle.
        /// </summary>
        private class ObstacleSeperatorWithConnPoint : ObstacleSeperator
        {
            public ConnectionPoint[] connPoints;

            public ObstacleSeperatorWithConnPoint(ObstacleSeperator seperator, ConnectionPoint[] _connPoints)
            {
                this.obsticle_index = seperator.obsticle_index;
                // Assigns the same intersections array; the elements are shared with the original
                // separator, not copied.
                this.intersections = seperator.intersections;
                this.connPoints = _connPoints;
            }
        }

        #endregion



    }
}
