/*
 * Builds candidate layouts of straight, parallel lanes across a polygonal area and rates each
 * layout for developed area, lost production area and transport distance. Preparation runs first,
 * from the constructor or setInputData: it converts the input into segment and polygon forms,
 * narrows the permissible lane angles, precomputes Clipper polygons for obstacles, way bands and
 * reach zones, and picks the generation delegate. generateAlleyGrids then runs that delegate. For
 * each angle step, it casts parallel rays from shifted copies of the contour's vertex mean and
 * cuts each ray at the boundary, obstacles, roads and ways. It keeps the permissible pieces and
 * rates each resulting grid against the area figures stored by preparePoly. Shift workers run in
 * parallel, read the shared prepared fields, add to a shared bag and count progress in a shared
 * counter. finishGridsCalculation groups the grids by angle index and normalizes their costs, and
 * getResult returns null until that has run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClipperLib;
using Gasse20.Model;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;

namespace Gasse20.Calc
{
    /// <summary>
    /// Holds the state of one calculation run; getReadyToGenerateGrids fills the fields below, and
    /// the parallel shift workers read them while generating grids.
    /// </summary>
    public class CalcAlley
    {
        /// <summary>
        /// Signature of the generation routine chosen by determineKindOfConnection.
        /// </summary>
        delegate void generating();
        /// <summary>
        /// Stays null unless determineKindOfConnection finds a connection; generateAlleyGrids
        /// invokes it only while readyToStart is true.
        /// </summary>
        generating generate_alley_grids;

        CalcData input;
        /// <summary>
        /// Permissible lane directions in degrees; a range whose min exceeds its max wraps through
        /// 0/360, as permissible_angle_range and angle_connect treat it. It starts as the full
        /// circle, may be intersected with the wind ranges, and is then folded onto half a turn by
        /// angle_lookalike.
        /// </summary>
        Range[] permissible_angle;
        /// <summary>
        /// Result of finishGridsCalculation: the outer index groups grids of equal angleIndex, and
        /// the inner arrays are sorted by shiftmentIndex. It is null when no angle or no connection
        /// was found.
        /// </summary>
        AlleyGrid[][] alleyGrids;
        /// <summary>
        /// Written once in preparePoly and read by calc_rating_parameters and
        /// finishGridsCalculation, so preparePoly has to run before any grid is rated.
        /// </summary>
        OutputData.AreaSizes areaSizes;

        /// <summary>
        /// Boundary segments built from the area points, each carrying its type and transport
        /// distance; zero-length segments are dropped by create_line2D_array.
        /// </summary>
        OwnLine2D[] Contour_Lines;
        /// <summary>
        /// One scaled obstacle set per direction, looked up per lane angle with a 0.001 degree
        /// tolerance.
        /// </summary>
        OwnDirObstacleArea[] dir_obstacles;
        /// <summary>
        /// One segment array per absolute obstacle polygon, used for ray cuts;
        /// obstacle_polygons_Spatial holds the same shapes for midpoint containment tests.
        /// </summary>
        OwnLine2D[][] abs_obstacle_lines;
        /// <summary>
        /// One segment array per forest road, built by create_OwnLine2D_for_areapoints.
        /// </summary>
        OwnLine2D[][] forest_road_lines;
        /// <summary>
        /// One segment array per forwarder way, built the same way as the road segments.
        /// </summary>
        OwnLine2D[][] forwarder_way_lines;
        /// <summary>
        /// Filled in preparePoly. Ways whose first point has no transport distance go to
        /// waysInsideArea, and runs of road- or way-typed contour points without transport distance
        /// go to waysAtContour. Rating adds their reach zones only when a lane endpoint lies on
        /// them.
        /// </summary>
        UnconnectedWays unconnectedWays;
        /// <summary>
        /// Runs of consecutive contour points that carry a transport distance, collected in
        /// preparePoly and used by keepDevelopPolyWaysWithTransportDistance.
        /// </summary>
        List<WayPoint[]> waysWithTransportDistanceAtContour;
        /// <summary>
        /// Unscaled contour polygon; getPermissibleAlley uses it to reject lane pieces whose
        /// midpoint lies outside the area.
        /// </summary>
        Polygon2D Contour_Poly;
        /// <summary>
        /// Absolute obstacles as closed polygons; a lane piece whose midpoint falls inside any of
        /// them is rejected.
        /// </summary>
        Polygon2D[] obstacle_polygons_Spatial;
        public double currenteGridCount;
        double maxGridCount;
        /// <summary>
        /// Upper bound on the number of shift runs from getMaxGridCount; getProceedState divides by
        /// it.
        /// </summary>
        private double MaxGridCount
        {
            get { return maxGridCount; }
            set { if ((value != double.NaN)) { maxGridCount = value; } }
        }

        /// <summary>
        /// Counts finished shift runs; parallel workers raise the field through
        /// Interlocked.Increment, and getReadyToGenerateGrids resets it to 0.
        /// </summary>
        int gridCounter;
        private int GridCounter
        {
            get { return gridCounter; }
            set { if ((value != double.NaN)) { gridCounter = value; } }
        }
        /// <summary>
        /// Vertex mean of the contour; every ray of every angle starts from this point plus the
        /// shift offset.
        /// </summary>
        Point contour_centerpoint;

        /// <summary>
        /// Factor applied to coordinates before they become Clipper integer points, so one unit
        /// becomes 100 and a Clipper area is 100 × 100 = 10000 times the unscaled area, which is
        /// why area sums are divided by 10000. Rating also uses the same value as a percentage
        /// factor, and is_on_same_line uses it as a vector length.
        /// </summary>
        public const double scaleForPolyCalc = 100;

        /// <summary>
        /// Messages appended when preparation finds no usable angle or no connection; read through
        /// getDetails.
        /// </summary>
        String details = "";
        /// <summary>
        /// Set when there is nothing to compute, or by finishGridsCalculation; getResult returns
        /// data only when it is true.
        /// </summary>
        bool finished = false;
        bool started = false;
        bool readyToStart = false;

        /// <summary>
        /// Scaled contour ring, closed and reversed if needed so that Clipper.Orientation returns
        /// true; most clipping steps intersect with it.
        /// </summary>
        public List<ClipperLib.IntPoint> solutionContourPoints;
        public List<List<ClipperLib.IntPoint>> solutionAbsObstacles;
        public List<List<ClipperLib.IntPoint>> solutionRoadsAndWaysPolyBreite;
        public List<List<ClipperLib.IntPoint>> solutionRoadsErschließungWaysWithTransportdistance;
        /// <summary>
        /// Refers to the same list as solutionAbsObstacles once preparePoly has merged the
        /// obstacles and clipped them to the contour.
        /// </summary>
        public List<List<ClipperLib.IntPoint>> hindernisse;
        /// <summary>
        /// Contour minus the union of obstacles and way bands.
        /// </summary>
        List<List<ClipperLib.IntPoint>> solutionErschließbareFlaeche;
        /// <summary>
        /// Union of the obstacles and the road and way bands, each band offset to the way's width.
        /// </summary>
        List<List<ClipperLib.IntPoint>> solutionNichtErschließbarVollstaendig;
        /// <summary>
        /// Contour minus obstacles only.
        /// </summary>
        public List<List<ClipperLib.IntPoint>> solutionAreaWithoutObstacles;
        public List<List<ClipperLib.IntPoint>> testPolys;
        /// <summary>
        /// May be null; progress is reported only when a worker is present.
        /// </summary>
        private BackgroundWorker bgw;

        /// <summary>
        /// Leaves input unset; setInputData must supply data before generateAlleyGrids does
        /// anything, because readyToStart stays false until then.
        /// </summary>
        public CalcAlley()
        {
        }

        /// <summary>
        /// Preparation, including all polygon clipping in preparePoly, runs inside the constructor,
        /// so constructing can take noticeable time.
        /// </summary>
        public CalcAlley(CalcData _input, System.ComponentModel.BackgroundWorker backgroundWorker)
        {
            this.input = _input;
            this.bgw = backgroundWorker;

            // After this call readyToStart is true, or it is false with finished set when no
            // connection exists.
            this.getReadyToGenerateGrids();
        }

        public String getDetails()
        {
            return details;
        }

        public bool finishedGeneratingGrids()
        {
            return finished;
        }

        /// <summary>
        /// Replaces the input and repeats the whole preparation, so every derived field is rebuilt
        /// from the new data.
        /// </summary>
        public void setInputData(CalcData _input)
        {
            if (started == false)
            {
                this.input = _input;
                this.getReadyToGenerateGrids();
            }
        }

        /// <summary>
        /// Runs on the caller's thread and returns only after every angle and shift has been
        /// processed; progress goes out through the BackgroundWorker meanwhile.
        /// </summary>
        public void generateAlleyGrids()
        {
            //Start the real calculation inside the class
            //need running Thread in GUI-Class to get detailed information about proceeding

            if (readyToStart)
            {
                // Calls generate_trialgrid_just_discharge_path, the only routine
                // determineKindOfConnection assigns.
                this.generate_alley_grids();
            }
        }

        //UI queries this method to show actual proceed state (should be called after get_details()
        public double getProceedState()
        {
            // Percentage of shift runs done, e.g. 30 finished runs of 120 give 100 × 30 / 120 =
            // 25.
            return ((100 * GridCounter) / MaxGridCount);
        }


        //returns if this class is ready to generate Alley Grids
        public bool isReady()
        {
            return readyToStart;
        }

        //prepares all prerequisites for the grid generation from the current input data
        void getReadyToGenerateGrids()
        {
            // The full circle is the starting search space before the wind restriction.
            permissible_angle = new Gasse20.Model.Range[] { new Gasse20.Model.Range(0, 360) };  //Winkel von 0 bis 360 ist somit im Suchraum enthalten

            // Area points become typed points, then boundary segments for ray cuts and a polygon
            // for containment tests; all three come from the same point list.
            OwnPoint2D[] points = create_point2D_array_from_areapoints(input.Area.Points.ToArray());
            Contour_Lines = create_line2D_array(points);
            Contour_Poly = create_poly(points);
            // Obstacle polygons are closed by wayPointsToPoly2D if their last point differs from
            // the first.
            obstacle_polygons_Spatial = new Polygon2D[input.ObstacleArea.Length];
            for (int i = 0; i < input.ObstacleArea.Length; i++)
            {
                obstacle_polygons_Spatial[i] = wayPointsToPoly2D(input.ObstacleArea[i].Points);
            }
            get_centerpoint(input.Area.Points.ToArray());

            // Road, way and obstacle outlines become per-feature segment arrays; ray cuts run over
            // these arrays for every lane.
            forest_road_lines = new OwnLine2D[input.ForestRoads.Length][];
            for (int i = 0; i < forest_road_lines.Length; i++)
            {
                forest_road_lines[i] = CalcAlley.create_OwnLine2D_for_areapoints(input.ForestRoads[i].Points.ToArray());
            }

            forwarder_way_lines = new OwnLine2D[input.ForwarderWays.Length][];
            for (int i = 0; i < forwarder_way_lines.Length; i++)
            {
                forwarder_way_lines[i] = CalcAlley.create_OwnLine2D_for_areapoints(input.ForwarderWays[i].Points.ToArray());
            }

            abs_obstacle_lines = new OwnLine2D[input.ObstacleArea.Length][];
            for (int i = 0; i < abs_obstacle_lines.Length; i++)
            {
                abs_obstacle_lines[i] = CalcAlley.create_OwnLine2D_for_areapoints(input.ObstacleArea[i].Points.ToArray());
            }

            // Directional obstacle sets are converted with the polygon scale so that
            // getPermissibleAlley can test scaled midpoints with Clipper.
            dir_obstacles = new OwnDirObstacleArea[input.DirObstacleArea.Length];
            for (int i = 0; i < input.DirObstacleArea.Length; i++)
            {
                dir_obstacles[i] = new OwnDirObstacleArea(input.DirObstacleArea[i], scaleForPolyCalc);
            }
            //-- Vorberechnung beendet


            //-- Zulässigen Bereich für die Gassenerzeugung (angle) einschränken

            //Wind-Winkelbereich hinzufügen
            if (input.SettingParameter.account_Wind == true)
            {
                // Intersects the full circle with the two wind ranges from angle_wind;
                // angle_intersection returns null when no range overlaps.
                permissible_angle = angle_intersection(permissible_angle, angle_wind(input.SettingParameter.windDirection));
            }

            // A null range list means no direction is allowed; the message and the finished flag
            // record that outcome.
            if (permissible_angle == null)
            {
                //es ist kein Winkelbereich für die Gassenerstellung zulässig
                alleyGrids = null;
                // The message text is shown to the user through getDetails.
                details += "- Kein zulässiger Winkel zur Gassenerzeugung gefunden.\n";
                finished = true;
            }

            //Konturschwerpunkt berechnen
            contour_centerpoint = get_centerpoint(input.Area.Points.ToArray());

            // Folds ranges that are 180° apart into one, because a lane at angle θ and at θ + 180
            // is the same line; a single range wider than 180° is trimmed there.
            permissible_angle = angle_lookalike(permissible_angle);  //Winkelbereich auf 0-180° vereinfachen
            for (int i = 0; i < permissible_angle.Length; i++)
            {
                // Widens each range outward to whole degrees so stepping starts on an integer,
                // e.g. 67.5..135 becomes 67..135.
                permissible_angle[i].min = Math.Floor(permissible_angle[i].min);
                permissible_angle[i].max = Math.Ceiling(permissible_angle[i].max);
            }

            //-- Einschränkung für zulässigen Bereich beendet

            MaxGridCount = getMaxGridCount();

            // The grid count must come after the rounding above because it uses the final ranges.
            // preparePoly must finish before readyToStart is set, because rating reads the
            // polygons and areaSizes it stores.
            preparePoly();

            GridCounter = 0;
            // determineKindOfConnection runs after this and may set readyToStart back to false
            // when no connection exists.
            this.readyToStart = true;

            //choose algorythm to run
            this.determineKindOfConnection();
        }

        /// <summary>
        /// Converts way points into a closed MathNet polygon, appending the first point when the
        /// last lies more than 1e-7 away; it reads the first element, so the array must not be
        /// empty.
        /// </summary>
        static Polygon2D wayPointsToPoly2D(WayPoint[] wayPoints)
        {
            List<Point2D> points = new List<Point2D>();

            for (int i = 0; i < wayPoints.Length; i++)
            {
                points.Add(new Point2D(wayPoints[i].X, wayPoints[i].Y));


            }
            // Points closer than 1e-7 count as already closed, so no duplicate closing vertex is
            // added.
            if (wayPoints[0].distance(wayPoints[wayPoints.Length - 1]) > 0.0000001)
            {
                points.Add(points[0]);
            }
            return new Polygon2D(points);
        }

        /// <summary>
        /// Chooses what generateAlleyGrids will run. Each of the three cases with some connection
        /// assigns generate_trialgrid_just_discharge_path; with neither connection, preparation
        /// ends with a message and readyToStart false.
        /// </summary>
        void determineKindOfConnection()
        {
            // True when any boundary segment is typed ForestRoad; forwarder ways on the contour do
            // not count here.
            bool connectionWithDischargePath = is_discharge_path_connected(Contour_Lines);
            // Any connection point to neighbouring lanes counts as a connection.
            bool connectionWithNeighborAlleys = input.ConnPoints.Length != 0;

            if (connectionWithDischargePath == true && connectionWithNeighborAlleys == true)
            {
                generate_alley_grids = generate_trialgrid_just_discharge_path;
            }
            else if (connectionWithDischargePath == true)
            {
                generate_alley_grids = generate_trialgrid_just_discharge_path;
            }
            else if (connectionWithNeighborAlleys == true)
            {
                generate_alley_grids = generate_trialgrid_just_discharge_path;
            }
            else
            {
                // Without any way to carry wood out, no grid is computed and getResult returns the
                // area sizes with null grids.
                alleyGrids = null;
                details += "- Keine Rückewege, keine Abfuhrwege und keine Anbindung an Rückegassen benachbarter Flächen gefunden.\n Keine Abfuhr bzw. Abtransport möglich.\n";
                finished = true;
                readyToStart = false;
                return;
            }
        }

        /// <summary>
        /// Estimates the number of shift runs as (angle steps) × (shifts per angle), using the same
        /// formulas as the generator. Example: range 67..135 with increment 5 gives 1 + floor(68 /
        /// 5) = 14 steps; optimal distance 20 with shift increment 3 gives ceil(6.67) = 7 shifts,
        /// so 98 runs in total.
        /// </summary>
        long getMaxGridCount()
        {
            long sumPermissibleAngle = 0;
            foreach (Gasse20.Model.Range range in permissible_angle)
            {
                // Adding 360 before the modulo handles wrapping ranges: 300..30 gives (30 − 300 +
                // 360) % 360 = 90 degrees of span. A span of exactly 360 gives 0, i.e. a single
                // step.
                sumPermissibleAngle = sumPermissibleAngle + 1 + (long)((range.max - range.min + 360) % 360 / input.SettingParameter.angle_Increment);
            }

            // Shifts cover one lane spacing, since shifting by a whole spacing repeats the grid.
            long maxGridTmp = (long)Math.Ceiling(input.SettingParameter.optimal_alley_distance / input.SettingParameter.shift_Increment);

            return sumPermissibleAngle * maxGridTmp;
        }

        /// <summary>
        /// Returns the grouped grids, or null before generation or when nothing was possible.
        /// </summary>
        public AlleyGrid[][] getAlleyGrids()
        {
            if (alleyGrids == null)
            {
                return null;
            }
            else
            {
                return alleyGrids;
            }

        }


        /// <summary>
        /// Enumerates every angle step of every permissible range and, per angle, every shift
        /// offset in parallel. For each shift it walks outward from the contour's vertex mean in
        /// lane-spacing steps, first in the positive perpendicular direction and then in the
        /// negative one, cutting each ray into permissible pieces until a ray no longer crosses the
        /// area. Each shift with at least one lane is rated and added to the bag, which
        /// finishGridsCalculation then groups and normalizes.
        /// </summary>
        void generate_trialgrid_just_discharge_path()
        {
            // Parallel.For workers add grids concurrently, so a thread-safe bag is used instead of
            // a list.
            ConcurrentBag<AlleyGrid> alleyGridList = new ConcurrentBag<AlleyGrid>();

            for (int i = 0; i < permissible_angle.Length; i++)
            {
                // Same step count as getMaxGridCount: e.g. 67..135 with increment 5 gives 14
                // angles, 67, 72, …, 132.
                int count = 1 + (int)((permissible_angle[i].max - permissible_angle[i].min + 360) % 360 / input.SettingParameter.angle_Increment);
                for (int currentAngleIndex = 0; currentAngleIndex < count; currentAngleIndex++)
                {
                    // For a wrapping range the angle can exceed 360, e.g. min 300, index 18,
                    // increment 5 gives 390; the trigonometry below handles this directly.
                    double currentAngle = (input.SettingParameter.angle_Increment * currentAngleIndex) + permissible_angle[i].min;
                    // Folds the direction into [0, 180) for the obstacle lookup, e.g. 390 gives
                    // (390 + 360) % 180 = 30, and 210 gives 30 as well.
                    double searchAngle = (currentAngle + 360) % 180; //180°-Symmetrie

                    // Both lookups return null when no set has this direction within 0.001
                    // degrees.
                    OwnDirObstacleArea currentDirObstacles = Array.Find<OwnDirObstacleArea>(dir_obstacles, p => Math.Abs(p.Angle - searchAngle) < 0.001);
                    SlopeObstacleAreasPerDirection currentSlopeObstacles = Array.Find<SlopeObstacleAreasPerDirection>(input.DirObstacleArea, p => Math.Abs(p.Angle - searchAngle) < 0.001);

                    // When directional obstacle sets exist, only angles that have a set are
                    // processed; without any sets every angle is processed.
                    if ((currentDirObstacles != null) || input.DirObstacleArea.Length == 0)
                    {
                        double currentAlleydistance = input.SettingParameter.optimal_alley_distance;

                        // Number of offsets per angle, e.g. spacing 20 and shift increment 3 give
                        // ceil(6.67) = 7 offsets: 0, 3, …, 18.
                        int shiftCount = (int)Math.Ceiling(input.SettingParameter.optimal_alley_distance / input.SettingParameter.shift_Increment); //Anzahl an benötigten Verschiebungen pro Winkel
                        // Unit vector at angle + 90°, pointing across the lanes; shifts and
                        // neighbour steps both move along it.
                        Point VectorOrthogonalAlleyDirection = new Point(Math.Cos((currentAngle + 90.0) / 180.0 * Math.PI), Math.Sin((currentAngle + 90.0) / 180.0 * Math.PI));  //Einheitsvektor orthogonal zur Gassenrichtung
                        // Moving a ray start by this vector reaches the next lane one full spacing
                        // away.
                        Point VectorToNeighborAlley = new Point(VectorOrthogonalAlleyDirection.X * currentAlleydistance, VectorOrthogonalAlleyDirection.Y * currentAlleydistance); //Rückegassenabstand als Schiebevektor des Linienstarts

                        if (bgw != null)
                        {
                            // The percent argument is a fixed 5; the actual percentage travels in
                            // the user state from getProceedState.
                            bgw.ReportProgress(5, getProceedState());
                        }

                        // Each shift index builds its own grid from local state, reads the shared
                        // prepared fields, and then increments the shared counter through
                        // Interlocked once per shift, whether or not a grid came out.
                        Parallel.For(0, shiftCount, currentShiftmentIndex =>
                        {
                            // Outer list: one entry per ray that produced lanes, ordered across
                            // the area; inner list: the lane pieces on that ray.
                            List<List<OwnLine2D>> currentGrid = new List<List<OwnLine2D>>();

                            // Walk direction: +1 walks along the perpendicular vector, −1 against
                            // it; the first miss while walking +1 switches to −1, and the second
                            // miss ends the shift.
                            int j = 1;
                            // Start point for this shift: the vertex mean moved by shiftIndex ×
                            // shift increment across the lanes, e.g. index 2 with increment 3
                            // moves it 6 units.
                            Point aktuell = new Point(contour_centerpoint.X + VectorOrthogonalAlleyDirection.X * currentShiftmentIndex * input.SettingParameter.shift_Increment, contour_centerpoint.Y + VectorOrthogonalAlleyDirection.Y * currentShiftmentIndex * input.SettingParameter.shift_Increment);
                            // Working copy that is stepped lane by lane, while aktuell keeps the
                            // start for the switch to the negative side.
                            Point tmp = new Point(aktuell);
                            while (true)
                            {
                                //-- zurückgelegte Länge wird für die Abstandsberechnung von Gassen benötigt
                                //-- 1. Berechnung des Linienstartpunkts und der Linie
                                //-- 2. Ermittlung der Kontur-Schnittpunkte
                                //-- 3. Berechnung des arbeitsfähigen Abschnitts
                                //-- 4. Schnittpunktberechnung mit Hindernissen
                                //-- 5. Schnittpunktberechnung mit Forstwegen
                                //-- 6. Schnittpunktberechnung mit Rückewegen
                                //-- 7. Rückegassen zulässig?
                                //-- 8. neue Gasse um Länge des Rückegassenabstands verschieben und Berechnung erneut beginnend bei 1.
                                //-- 9. falls 8. fehlschlägt, wird die aktuelle Verschiebung beendet

                                Point2D local_start_alley = new Point2D(tmp.X, tmp.Y);
                                // Unit direction of the lane at the current angle; together with
                                // the start point it defines the ray.
                                Vector2D alley_direction = Vector2D.FromPolar(1, Angle.FromDegrees(currentAngle));

                                //Line to calculate cutpoits between alley and area
                                Line2D alley_line = new Line2D(local_start_alley, local_start_alley + alley_direction);

                                // Fewer than two boundary cuts mean the ray no longer crosses the
                                // area, which signals the end of the walk in the current
                                // direction.
                                List<OwnPoint2D> area_intersections = intersection_check_Contour(Contour_Lines, alley_line);

                                // On the first miss, the walk restarts one spacing on the negative
                                // side of aktuell so that the start ray is not visited twice; on
                                // the second miss the shift is complete.
                                if (area_intersections.Count < 2)
                                {
                                    if (j >= 0)
                                    {
                                        j = -1;
                                        tmp = new Point(aktuell);
                                        // With j = −1 this places the next ray one full spacing on
                                        // the negative side of the start.
                                        tmp.shiftPerCoordinates(j * VectorToNeighborAlley.X, j * VectorToNeighborAlley.Y);
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                //-- Ermittlung der Schnittpunktdaten aller Hindernisse, die die Rückegasse schneiden

                                area_intersections.AddRange(Lines_intersection(abs_obstacle_lines, alley_line, Kind.ObstacleArea));

                                //-- z.B. Hangneigung in x/y-Richtung
                                if (!(currentSlopeObstacles is null) && currentSlopeObstacles.Obstacles.Length != 0)
                                {
                                    // Directional obstacles are cut with a line through the ray's
                                    // start point at the obstacle set's angle, which matches the
                                    // lane direction modulo 180.
                                    area_intersections.AddRange(intersection_check_DirObstacles(new Point(tmp.X, tmp.Y), currentSlopeObstacles));
                                }



                                //-- Ermittlung der Schnittpunktdaten aller Forstwege, die die Rückegasse schneiden

                                area_intersections.AddRange(Lines_intersection(forest_road_lines, alley_line, Kind.ForestRoad));

                                //-- Ermittlung der Schnittpunktdaten aller Rückewege
                                area_intersections.AddRange(Lines_intersection(forwarder_way_lines, alley_line, Kind.ForwarderWay));

                                //-- Punkt nach Distanz zum Gassenstart sortieren
                                area_intersections = sort_points_on_line(area_intersections);
                                //-- Prüfung ob Gassen zulässig


                                List<OwnLine2D> permissibleAlleys = permissible_alleys(area_intersections, Contour_Poly, currentAngle, currentDirObstacles);
                                // Rays whose pieces were all rejected leave no entry, but the walk
                                // still continues past them.
                                if (permissibleAlleys.Count > 0)
                                {
                                    // Positive-side rays are inserted at the front and
                                    // negative-side rays appended, so the list runs from the far
                                    // positive edge through the start ray to the far negative
                                    // edge. OwnLine2D_to_AlleyGrid_with_rating relies on this
                                    // order for neighbour spacings.
                                    if (j < 0)
                                    {
                                        currentGrid.Add(permissibleAlleys);
                                    }
                                    else
                                    {
                                        currentGrid.Insert(0, permissibleAlleys);
                                    }
                                }
                                // Steps to the next ray one spacing away in the current walk
                                // direction.
                                tmp.shiftPerCoordinates(j * VectorToNeighborAlley.X, j * VectorToNeighborAlley.Y);
                            }
                            //-- Bewertung und Rückgabe der Gasse
                            if (currentGrid.Count > 0)
                            {
                                // The grid is rated right away inside the worker; shiftmentIndex
                                // and angleIndex are stored so finishGridsCalculation can sort the
                                // grids later.
                                alleyGridList.Add(OwnLine2D_to_AlleyGrid_with_rating(currentGrid, Contour_Poly, currentDirObstacles, currentAngle, currentAlleydistance, currentShiftmentIndex, currentAngleIndex));
                            }

                            //do some user info stuff
                            Interlocked.Increment(ref gridCounter);
                        });
                    }
                }
            }

            // Runs after all Parallel.For loops have returned, so the bag is complete.
            alleyGrids = finishGridsCalculation(alleyGridList);
        }

        void generate_trialgrid_just_neighbor_alleys()
        {
        }

        void generate_trialgrid_ways_and_neighbor_alleys()
        {

        }




        /// <summary>
        /// Groups grids by angleIndex, counting up from 0, sorts each group by shiftmentIndex, and
        /// then normalizes costs across all grids. angleIndex restarts at 0 for every permissible
        /// range, so grids with equal index from different ranges share a group.
        /// </summary>
        AlleyGrid[][] finishGridsCalculation(ConcurrentBag<AlleyGrid> unsortedGrids)
        {
            // Each entry holds all grids of one angle index, ordered by shift.
            List<AlleyGrid[]> sortedGridsByParallelism = new List<AlleyGrid[]>();
            int b = 0;

            List<AlleyGrid> alleysAtColumb = new List<AlleyGrid>();

            // Local flag that shadows the field; it marks that the previous index had no grids.
            bool finished = false;

            // Ends after two consecutive empty indices with no higher index left; single gaps are
            // skipped. With an empty bag, index 0 sets the flag, index 1 is empty too, and the
            // method returns an empty array.
            while (true)
            {
                foreach (AlleyGrid item in unsortedGrids)
                {
                    if (item.angleIndex == b)
                    {
                        alleysAtColumb.Add(item);
                    }
                }
                // An empty index only ends the loop when the previous index was empty too and
                // nothing higher exists.
                if (alleysAtColumb.Count == 0)
                {
                    // Any(...) rescans the whole bag, so a gap followed by higher indices keeps
                    // the loop going.
                    if (finished == true && !unsortedGrids.Any(item => item.angleIndex > b))
                    {
                        break;
                    }
                    finished = true;
                    b++;
                    continue;
                }
                finished = false;
                // Sorting by shiftmentIndex restores the shift order that Parallel.For lost.
                alleysAtColumb.Sort((x, y) => x.shiftmentIndex.CompareTo(y.shiftmentIndex));
                sortedGridsByParallelism.Add(alleysAtColumb.ToArray());
                alleysAtColumb.Clear();
                b++;
            }



            unsortedGrids = new ConcurrentBag<AlleyGrid>(); //speicher freigeben

            //-- normalisierung der Kosten entsprechend der theoretischen uneingeschränkten Erschließung des Bestands
            double maxDevelopArea = 0;
            // Large starting values so that the first grid seen sets the minimum.
            double minTransportDistance = double.MaxValue / 2;
            double minLostOfProductionArea = double.MaxValue / 2;

            // First pass finds the best value of each criterion over all grids: the largest
            // development share, the smallest mean transport distance and the smallest lost area.
            foreach (var columb in sortedGridsByParallelism)
            {
                foreach (var row in columb)
                {
                    if (row.target_criteria.Development_area.curent > maxDevelopArea)
                    {
                        maxDevelopArea = row.target_criteria.Development_area.curent;
                    }
                    if (row.target_criteria.transport_distance.mean < minTransportDistance)
                    {
                        minTransportDistance = row.target_criteria.transport_distance.mean;
                    }
                    if (row.target_criteria.lost_of_production_area < minLostOfProductionArea)
                    {
                        minLostOfProductionArea = row.target_criteria.lost_of_production_area;
                    }
                }
            }

            // Development_area.curent is a percentage of the total area, so multiplying by the
            // total and dividing by 100 gives an area again, e.g. 80 % of 12.5 gives 10.
            double maxDevelopAreaNew = maxDevelopArea * areaSizes.getTotalAreaSize / scaleForPolyCalc;
            double newMinTotalCost = double.MaxValue / 2;

            foreach (var columb in sortedGridsByParallelism)
            {
                foreach (var row in columb)
                {
                    double costFactor_lost_DevelopArea_scaling_factor = input.SettingParameter.costsLessDevelopArea;
                    double costFactor_transportDistance_scaling_factor = input.SettingParameter.costsHigherMeanTransportDistance;
                    double costFactor_lostOfProduction_scaling_factor = input.SettingParameter.costsHigherLostOfProdArea;

                    double newRowDevelopArea = row.target_criteria.Development_area.curent * areaSizes.getTotalAreaSize / scaleForPolyCalc;

                    // Cost of developing less than the best grid; the grid with the largest
                    // development area costs 0 here.
                    row.target_criteria.costs_developArea = (maxDevelopAreaNew - newRowDevelopArea) * costFactor_lost_DevelopArea_scaling_factor;

                    // Extra mean transport distance over the best grid, weighted by this grid's
                    // developed area divided by 10000 and by the configured factor.
                    row.target_criteria.costs_transportDistance = (row.target_criteria.transport_distance.mean - minTransportDistance) * (newRowDevelopArea / 10000) * costFactor_transportDistance_scaling_factor;

                    row.target_criteria.costs_lostOfProduction = (row.target_criteria.lost_of_production_area - minLostOfProductionArea) * costFactor_lostOfProduction_scaling_factor;
                    // Sum of the three weighted costs; each part is zero for the grid that is best
                    // in that criterion.
                    row.target_criteria.costs_sum = row.target_criteria.costs_developArea + row.target_criteria.costs_transportDistance + row.target_criteria.costs_lostOfProduction;
                    if (row.target_criteria.costs_sum < newMinTotalCost)
                    {
                        newMinTotalCost = row.target_criteria.costs_sum;
                    }
                }
            }

            //-- normalisieren der Gesamtkosten derart, dass mind. ein Grid total_cost=0 besitzt
            foreach (var columb in sortedGridsByParallelism)
            {
                foreach (var row in columb)
                {
                    // Subtracting the smallest sum gives at least one grid a total of 0, e.g. sums
                    // 5, 8, 12 become 0, 3, 7.
                    row.target_criteria.costs_sum = row.target_criteria.costs_sum - newMinTotalCost;
                }
            }

            // Sets the field rather than the local flag of the same name, which enables getResult.
            this.finished = true;
            return sortedGridsByParallelism.ToArray();
        }

        /// <summary>
        /// Returns null until finished is set, either by finishGridsCalculation or by a preparation
        /// that found nothing to compute.
        /// </summary>
        public OutputData getResult()
        {
            if (finished)
            {
                return new OutputData(alleyGrids, areaSizes);
            }
            else
            {
                return null;
            }
        }

        //-- liegt der Schnittpunkt der Alleygeraden innerhalb der Strecke (auch bei senkrechten Strecken, mit Rundungstoleranz)?
        static bool isOnSegment(Point2D point, Line2D segment)
        {
            // Accepts a point lying on the segment's line when it falls inside the segment's
            // bounding box widened by 1e-6; the tolerance keeps vertical and horizontal segments,
            // whose box has zero width, from rejecting their own points.
            const double tolerance = 0.000001;
            return point.X >= Math.Min(segment.StartPoint.X, segment.EndPoint.X) - tolerance && point.X <= Math.Max(segment.StartPoint.X, segment.EndPoint.X) + tolerance
                && point.Y >= Math.Min(segment.StartPoint.Y, segment.EndPoint.Y) - tolerance && point.Y <= Math.Max(segment.StartPoint.Y, segment.EndPoint.Y) + tolerance;
        }

        //-- Berechnung der Schnittpunkte des Alleystrahls mit der Bestandsgrenze
        List<OwnPoint2D> intersection_check_Contour(OwnLine2D[] contour_Lines, Line2D alley)
        {
            // Collects the ray's cuts with each boundary segment, drops cuts within
            // deviation_Tolerance of an earlier one, and gives each cut a transport distance. When
            // the distance is unknown on a road or way segment, it also marks that segment and its
            // same-typed neighbours as connected.
            List<OwnPoint2D> area_intersections = new List<OwnPoint2D>();
            for (int i = 0; i < contour_Lines.Length; i++)
            {
                Point2D? point2D = alley.IntersectWith(contour_Lines[i].Line);
                if (point2D != null && isOnSegment(point2D.Value, contour_Lines[i].Line))
                {
                    //namen cut_point
                    bool haveToAddIt = true;
                    // Two adjacent segments meeting at a vertex the ray passes through would
                    // otherwise report the same point twice.
                    for (int j = 0; j < area_intersections.Count; j++)
                    {
                        if (approx_point(point2D.Value.X, point2D.Value.Y, area_intersections[j].Point.X, area_intersections[j].Point.Y, input.SettingParameter.deviation_Tolerance))
                        {
                            haveToAddIt = false;
                            break;
                        }
                    }
                    if (haveToAddIt == true)
                    {
                        //namen point_distance
                        //erstellt Konturschnittpunktliste
                        double? distanceOfIntersectionPoint = null;
                        // A distance is derived only when both segment ends know theirs; otherwise
                        // it stays null.
                        if (contour_Lines[i].Points[0].transportDistance.HasValue && contour_Lines[i].Points[1].transportDistance.HasValue)
                        {
                            // Forwarder way segments whose both ends truncate to 0 (values below 1
                            // count as 0) give the cut distance 0 instead of the endpoint formula.
                            if (!(contour_Lines[i].Type == Kind.ForwarderWay &&
                            ((int)contour_Lines[i].Points[0].transportDistance.Value == 0 && (int)contour_Lines[i].Points[1].transportDistance.Value == 0)))
                            {
                                // Distance via each end: the end's own transport distance plus the
                                // straight distance to the cut, e.g. ends at 50 and 80 with the
                                // cut 10 and 20 away give 60 and 100.
                                double length1 = contour_Lines[i].Points[0].transportDistance.Value + contour_Lines[i].Points[0].distance(point2D.Value.X, point2D.Value.Y);
                                double length2 = contour_Lines[i].Points[1].transportDistance.Value + contour_Lines[i].Points[1].distance(point2D.Value.X, point2D.Value.Y);

                                // The shorter route wins, e.g. min(60, 100) = 60.
                                distanceOfIntersectionPoint = Math.Min(length1, length2);
                            }
                            else
                            {
                                distanceOfIntersectionPoint = 0;
                            }
                        }


                        //stellt Verbindung her, wo es ausnahmsweise nicht vorher befüllt wurde
                        //befüllen anbindung von befahrbaren feldrändern und befahrbaren rückegassen zu gassen
                        //sollten sich somit an jeder stelle an der optimalen winker 90° mit der Kontur schneiden
                        //mehr steckenmit Alley.Winkel als es Einträge in Arryays gibt entstehen dann neue Möglichkeiten
                        if (distanceOfIntersectionPoint == null)
                        {
                            // Only road or way segments get the connection mark, and only once;
                            // the walks below stop at the first segment of another type.
                            if (contour_Lines[i].Type == Kind.ForwarderWay ||
                            contour_Lines[i].Type == Kind.ForestRoad)
                            {
                                if (contour_Lines[i].connectedToAlley == false)
                                {
                                    contour_Lines[i].connectedToAlley = true;
                                    // Walks forward around the closed contour with wrap-around,
                                    // e.g. with 6 segments and i = 4 it visits 5, 0, 1, … until
                                    // the type changes or it returns to i.
                                    for (int j = (i + 1) % contour_Lines.Length; j != i; j = (j + 1) % contour_Lines.Length)
                                    {
                                        if (contour_Lines[j % contour_Lines.Length].Type != contour_Lines[i].Type)
                                        {
                                            break;
                                        }
                                        contour_Lines[j % contour_Lines.Length].connectedToAlley = true;
                                    }
                                    // The same walk backwards; stepping from index 0 wraps to the
                                    // last segment.
                                    for (int j = (i - 1 + contour_Lines.Length) % contour_Lines.Length; j != i; j = j - 1 < 0 ? j + contour_Lines.Length - 1 : j - 1)
                                    {
                                        if (contour_Lines[j].Type != contour_Lines[i].Type)
                                        {
                                            break;
                                        }
                                        contour_Lines[j].connectedToAlley = true;
                                    }
                                }
                            }
                        }

                        //erstellen des Linienobjekts
                        OwnPoint2D area_intersection = new OwnPoint2D
                        {
                            Point = new Point2D(point2D.Value.X, point2D.Value.Y),
                            Type = contour_Lines[i].Type,
                            transportDistance = distanceOfIntersectionPoint,
                        };
                        // The cut stores the segment's type, so later steps know whether this lane
                        // end touches a road, a way or plain boundary.
                        area_intersections.Add(area_intersection);
                    }
                }
            }

            return area_intersections;
        }

        //-- Berechnung der Schnittpunkte des Alleystrahls mit dem Forstweg
        public List<OwnPoint2D> intersection_check_forestRoad(OwnLine2D[] roadLines, Line2D alley)
        {
            // Same cut and de-duplication as for the contour, but every cut is typed ForestRoad
            // and gets the endpoint distance formula or null, without the forwarder-way zero rule
            // and without connection marks.
            List<OwnPoint2D> area_intersections = new List<OwnPoint2D>();
            for (int i = 0; i < roadLines.Length; i++)
            {
                Point2D? point2D = alley.IntersectWith(roadLines[i].Line);
                if (point2D != null && isOnSegment(point2D.Value, roadLines[i].Line))
                {
                    //namen cut_point
                    bool haveToAddIt = true;
                    for (int j = 0; j < area_intersections.Count; j++)
                    {
                        if (approx_point(point2D.Value.X, point2D.Value.Y, area_intersections[j].Point.X, area_intersections[j].Point.Y, input.SettingParameter.deviation_Tolerance))
                        {
                            haveToAddIt = false;
                            break;
                        }
                    }
                    if (haveToAddIt == true)
                    {
                        //namen point_distance
                        //erstellt Konturschnittpunktliste
                        double? distanceOfIntersectionPoint = null;
                        if (roadLines[i].Points[0].transportDistance.HasValue && roadLines[i].Points[1].transportDistance.HasValue)
                        {
                            double length1 = roadLines[i].Points[0].transportDistance.Value + roadLines[i].Points[0].distance(point2D.Value.X, point2D.Value.Y);
                            double length2 = roadLines[i].Points[1].transportDistance.Value + roadLines[i].Points[1].distance(point2D.Value.X, point2D.Value.Y);

                            distanceOfIntersectionPoint = Math.Min(length1, length2);
                        }

                        //erstellen des Linienobjekts
                        OwnPoint2D area_intersection = new OwnPoint2D
                        {
                            Point = new Point2D(point2D.Value.X, point2D.Value.Y),
                            Type = Kind.ForestRoad,
                            transportDistance = distanceOfIntersectionPoint,
                        };
                        area_intersections.Add(area_intersection);
                    }
                }
            }

            return area_intersections;
        }


        //-- Berechnung der Schnittpunkte des Alleystrahls mit dem Rückeweg
        public List<OwnPoint2D> intersection_check_ForWarderWay(OwnLine2D[] wayLines, Line2D alley)
        {
            // Cuts the ray with forwarder way segments. Segment types come from their first point,
            // so only segments typed ForwarderWay get the 0 distance; other types use the endpoint
            // formula.
            List<OwnPoint2D> area_intersections = new List<OwnPoint2D>();
            for (int i = 0; i < wayLines.Length; i++)
            {
                Point2D? point2D = alley.IntersectWith(wayLines[i].Line);
                if (point2D != null && isOnSegment(point2D.Value, wayLines[i].Line))
                {
                    //namen cut_point
                    bool haveToAddIt = true;
                    for (int j = 0; j < area_intersections.Count; j++)
                    {
                        if (approx_point(point2D.Value.X, point2D.Value.Y, area_intersections[j].Point.X, area_intersections[j].Point.Y, input.SettingParameter.deviation_Tolerance))
                        {
                            haveToAddIt = false;
                            break;
                        }
                    }
                    if (haveToAddIt == true)
                    {
                        //namen point_distance
                        //erstellt Konturschnittpunktliste
                        double? distanceOfIntersectionPoint = null;
                        if (wayLines[i].Points[0].transportDistance.HasValue && wayLines[i].Points[1].transportDistance.HasValue)
                        {

                            // A cut on a forwarder way with known end distances counts as a direct
                            // exit point, so its distance is 0.
                            if (!(wayLines[i].Type == Kind.ForwarderWay))
                            {
                                double length1 = wayLines[i].Points[0].transportDistance.Value + wayLines[i].Points[0].distance(point2D.Value.X, point2D.Value.Y);
                                double length2 = wayLines[i].Points[1].transportDistance.Value + wayLines[i].Points[1].distance(point2D.Value.X, point2D.Value.Y);

                                distanceOfIntersectionPoint = Math.Min(length1, length2);
                            }
                            else
                            {
                                distanceOfIntersectionPoint = 0;
                            }
                        }


                        //stellt Verbindung her, wo es ausnahmsweise nicht vorher befüllt wurde
                        //befüllen anbindung von befahrbaren feldrändern und befahrbaren rückegassen zu gassen
                        //sollten sich somit an jeder stelle an der optimalen winker 90° mit der Kontur schneiden
                        //mehr steckenmit Alley.Winkel als es Einträge in Arryays gibt entstehen dann neue Möglichkeiten
                        if (distanceOfIntersectionPoint == null)
                        {
                            // Unlike the contour version, only the cut segment itself is marked;
                            // neighbours are not walked.
                            if (wayLines[i].Type == Kind.ForwarderWay ||
                            wayLines[i].Type == Kind.ForestRoad)
                            {
                                if (wayLines[i].connectedToAlley == false)
                                {
                                    wayLines[i].connectedToAlley = true;
                                }
                            }
                        }

                        //erstellen des Linienobjekts
                        OwnPoint2D area_intersection = new OwnPoint2D
                        {
                            Point = new Point2D(point2D.Value.X, point2D.Value.Y),
                            Type = wayLines[i].Type,
                            transportDistance = distanceOfIntersectionPoint
                        };
                        area_intersections.Add(area_intersection);
                    }
                }
            }

            return area_intersections;
        }


        //-- Berechnung der Schnittpunkte des Alleystrahls mit dem Hindernissen
        public List<OwnPoint2D> intersection_check_Obstacles(OwnLine2D[] obstacleLines, Line2D alley)
        {
            // Cuts the ray with absolute obstacle outlines using the same de-duplication and
            // distance rules as the forwarder way version; obstacle points normally have no
            // transport distance, so their cuts mostly carry null.
            List<OwnPoint2D> area_intersections = new List<OwnPoint2D>();
            for (int i = 0; i < obstacleLines.Length; i++)
            {
                Point2D? point2D = alley.IntersectWith(obstacleLines[i].Line);
                if (point2D != null && isOnSegment(point2D.Value, obstacleLines[i].Line))
                {
                    //namen cut_point
                    bool haveToAddIt = true;
                    for (int j = 0; j < area_intersections.Count; j++)
                    {
                        if (approx_point(point2D.Value.X, point2D.Value.Y, area_intersections[j].Point.X, area_intersections[j].Point.Y, input.SettingParameter.deviation_Tolerance))
                        {
                            haveToAddIt = false;
                            break;
                        }
                    }
                    if (haveToAddIt == true)
                    {
                        //namen point_distance
                        //erstellt Konturschnittpunktliste
                        double? distanceOfIntersectionPoint = null;
                        if (obstacleLines[i].Points[0].transportDistance.HasValue && obstacleLines[i].Points[1].transportDistance.HasValue)
                        {

                            // This branch only matters when obstacle points carry a transport
                            // distance.
                            if (!(obstacleLines[i].Type == Kind.ForwarderWay))
                            {
                                double length1 = obstacleLines[i].Points[0].transportDistance.Value + obstacleLines[i].Points[0].distance(point2D.Value.X, point2D.Value.Y);
                                double length2 = obstacleLines[i].Points[1].transportDistance.Value + obstacleLines[i].Points[1].distance(point2D.Value.X, point2D.Value.Y);

                                distanceOfIntersectionPoint = Math.Min(length1, length2);
                            }
                            else
                            {
                                distanceOfIntersectionPoint = 0;
                            }
                        }


                        //stellt Verbindung her, wo es ausnahmsweise nicht vorher befüllt wurde
                        //befüllen anbindung von befahrbaren feldrändern und befahrbaren rückegassen zu gassen
                        //sollten sich somit an jeder stelle an der optimalen winker 90° mit der Kontur schneiden
                        //mehr steckenmit Alley.Winkel als es Einträge in Arryays gibt entstehen dann neue Möglichkeiten
                        if (distanceOfIntersectionPoint == null)
                        {
                            if (obstacleLines[i].Type == Kind.ForwarderWay ||
                            obstacleLines[i].Type == Kind.ForestRoad)
                            {
                                if (obstacleLines[i].connectedToAlley == false)
                                {
                                    obstacleLines[i].connectedToAlley = true;
                                }
                            }
                        }

                        //erstellen des Linienobjekts
                        OwnPoint2D area_intersection = new OwnPoint2D
                        {
                            Point = new Point2D(point2D.Value.X, point2D.Value.Y),
                            Type = obstacleLines[i].Type,
                            transportDistance = distanceOfIntersectionPoint
                        };
                        area_intersections.Add(area_intersection);
                    }
                }
            }

            return area_intersections;
        }

        //-- Berechnung der Schnittpunkte des Alleystrahls mit dem Hindernissen
        public List<OwnPoint2D> intersection_check_DirObstacles(Point pointOnAlley, SlopeObstacleAreasPerDirection ObstacleArea)
        {
            // Cuts a line through pointOnAlley at the set's direction with every obstacle of that
            // set. Hole cuts are collected only for obstacles whose outer contour was cut, and
            // they are typed ObstacleAreaHole; all cuts have a null transport distance.
            List<OwnPoint2D> area_intersections = new List<OwnPoint2D>();
            double gradientTestLine;
            // 90, 270 and other odd multiples of 90 get an infinite slope explicitly, because tan
            // would return a very large finite number there.
            if (ObstacleArea.Angle % 90 == 0 && ObstacleArea.Angle % 180 != 0) //für 90° wird eine Exceptiondie abgefangen, für 90 darf dieser Fall trozdem nicht auftreten
            {
                gradientTestLine = Double.PositiveInfinity;
            }
            else
            {
                // Angle in degrees converted to radians for the slope of the test line.
                gradientTestLine = Math.Tan(ObstacleArea.Angle / 180.0f * Math.PI);  //Gradient der Linie, auf der die Hindernisse liegen
            }

            // Each obstacle keeps its own de-duplication list with a fixed 1e-6 tolerance, so cuts
            // of different obstacles are never merged.
            foreach (var obstacle in ObstacleArea.Obstacles)
            {
                bool firstTimeFindet = false;
                List<OwnPoint2D> tmp_obstacleIntersections = new List<OwnPoint2D>();
                // Only consecutive point pairs are tested, so the closing edge counts only when
                // the point list repeats its first point at the end.
                for (int i = 0; i < obstacle.PolygonContour.Points.Length - 1; i++)
                {

                    Point cut_point = intersectionCheck(gradientTestLine, pointOnAlley, obstacle.PolygonContour.Points[i], obstacle.PolygonContour.Points[i + 1]);

                    if (!(cut_point is null))
                    {
                        //namen cut_point
                        bool haveToAddIt = true;
                        for (int j = 0; j < tmp_obstacleIntersections.Count; j++)
                        {
                            if (approx_point(cut_point.X, cut_point.Y, tmp_obstacleIntersections[j].Point.X, tmp_obstacleIntersections[j].Point.Y, 0.000001))
                            {
                                haveToAddIt = false;
                                break;
                            }
                        }

                        if (haveToAddIt == true)
                        {
                            //erstellen des Linienobjekts
                            OwnPoint2D area_intersection = new OwnPoint2D
                            {
                                Point = new Point2D(cut_point.X, cut_point.Y),
                                Type = Kind.ObstacleArea,
                                transportDistance = null,
                            };
                            tmp_obstacleIntersections.Add(area_intersection);
                            if (firstTimeFindet == false)
                            {
                                firstTimeFindet = true;
                            }
                        }
                    }
                } // to avoid unneeded tests wee call holes only if current hindernis was cut by testline

                // Holes cannot be cut by a line that misses the outer contour, so they are skipped
                // in that case.
                if (firstTimeFindet == true)
                {
                    foreach (var hole in obstacle.PolygonHoles)
                    {
                        List<OwnPoint2D> tmp_holeIntersections = new List<OwnPoint2D>();
                        for (int i = 0; i < hole.Points.Length - 1; i++)
                        {
                            Point cut_point = intersectionCheck(gradientTestLine, pointOnAlley, hole.Points[i], hole.Points[i + 1]);

                            if (!(cut_point is null))
                            {
                                //namen cut_point
                                bool haveToAddIt = true;
                                for (int j = 0; j < tmp_holeIntersections.Count; j++)
                                {
                                    if (approx_point(cut_point.X, cut_point.Y, tmp_holeIntersections[j].Point.X, tmp_holeIntersections[j].Point.Y, 0.000001))
                                    {
                                        haveToAddIt = false;
                                        break;
                                    }
                                }

                                if (haveToAddIt == true)
                                {
                                    //erstellen des Linienobjekts
                                    OwnPoint2D area_intersection = new OwnPoint2D
                                    {
                                        Point = new Point2D(cut_point.X, cut_point.Y),
                                        Type = Kind.ObstacleAreaHole,
                                        transportDistance = null,
                                    };
                                    tmp_holeIntersections.Add(area_intersection);
                                }
                            }
                        }

                        //stick together if actual hole was cut by line
                        area_intersections.AddRange(tmp_holeIntersections);
                    }

                    //stick together if whole hindernis contour was cut by line
                    area_intersections.AddRange(tmp_obstacleIntersections);
                }
            }

            return area_intersections;
        }

        /// <summary>
        /// Returns where the infinite line through pointOnTestLine with the given slope crosses the
        /// segment point1–point2, or null. Vertical segments and a vertical test line are handled
        /// separately; in the general case the two line equations are solved for x. Parallel lines
        /// give an infinite or NaN x, which fails the range check and yields null.
        /// </summary>
        public Point intersectionCheck(double gradientTestLine, Point pointOnTestLine, Point point1, Point point2)
        {
            double checkX;
            //Punkte auf einer Linie müssen x- und y-Werte aufweisen, testen ob punkte gleich
            if (point2.X - point1.X == 0 || double.IsInfinity((point2.Y - point1.Y) / (point2.X - point1.X)))
            {
                //vertikale Linie wird getestet
                if (!Double.IsInfinity(gradientTestLine))
                {
                    // Vertical segment: the test line's y at the segment's x, accepted when it
                    // lies within the segment's y range.
                    double cut_point_y = gradientTestLine * (point2.X - pointOnTestLine.X) + pointOnTestLine.Y;
                    if (cut_point_y <= Math.Max(point2.Y, point1.Y) && cut_point_y >= Math.Min(point2.Y, point1.Y))
                    {
                        checkX = point2.X;
                        return new Point(checkX, cut_point_y);
                    }
                }
            }
            else
            {
                //berechnung des schnittpunktes zweir geraden
                if (Double.IsInfinity(gradientTestLine))
                {
                    //testgerade ist vertikal
                    if (pointOnTestLine.X <= Math.Max(point2.X, point1.X) && pointOnTestLine.X >= Math.Min(point2.X, point1.X))
                    {
                        // Vertical test line: the segment's line is evaluated at the test line's
                        // x, after checking that x lies within the segment's x range.
                        checkX = (point2.Y - point1.Y) / (point2.X - point1.X) * (pointOnTestLine.X - point2.X) + point2.Y;
                        return new Point(pointOnTestLine.X, checkX);
                    }

                    return null;
                }
                // Slope of the segment from its two points.
                double gardienten_steigung = (point2.Y - point1.Y) / (point2.X - point1.X);
                // Solves m1(x − px) + py = m2(x − x2) + y2 for x. Example: slope 1 through (0,0)
                // and a segment from (0,2) to (2,0) with slope −1 give x = (0 + 2 + 0 − 0) / 2 =
                // 1, i.e. the point (1,1).
                double cut_point_x = ((gradientTestLine * pointOnTestLine.X) - (gardienten_steigung * point2.X) + point2.Y - pointOnTestLine.Y) / (gradientTestLine - gardienten_steigung);
                // The solved point lies on the segment's line, so checking the x range alone
                // decides whether it is on the segment.
                if (cut_point_x <= Math.Max(point2.X, point1.X) && cut_point_x >= Math.Min(point2.X, point1.X))
                {
                    //x
                    return new Point(cut_point_x, (gradientTestLine * (cut_point_x - pointOnTestLine.X)) + pointOnTestLine.Y);
                }
            }


            return null;
        }


        //egeal wie schnell, lieber lesbarer methodencode
        public List<OwnPoint2D> Lines_intersection(OwnLine2D[][] test_lines, Line2D alleyLine, Kind type)
        {
            // Applies the kind-specific cut method to every feature's segment array and
            // concatenates the results; any other kind returns an empty list.
            List<OwnPoint2D> area_intersections = new List<OwnPoint2D>();
            switch (type)
            {
                // With Contour, each array is treated as its own closed ring for the connection
                // walk.
                case Kind.Contour:
                    for (int i = 0; i < test_lines.Length; i++)
                    {
                        area_intersections.AddRange(intersection_check_Contour(test_lines[i], alleyLine));
                    }
                    break;
                case Kind.ForestRoad:
                    for (int i = 0; i < test_lines.Length; i++)
                    {
                        area_intersections.AddRange(intersection_check_forestRoad(test_lines[i], alleyLine));
                    }
                    break;
                case Kind.ForwarderWay:
                    for (int i = 0; i < test_lines.Length; i++)
                    {
                        area_intersections.AddRange(intersection_check_ForWarderWay(test_lines[i], alleyLine));
                    }
                    break;
                case Kind.ObstacleArea:
                    for (int i = 0; i < test_lines.Length; i++)
                    {
                        area_intersections.AddRange(intersection_check_Obstacles(test_lines[i], alleyLine));
                    }
                    break;
                default:
                    break;
            }

            return area_intersections;
        }


        //-- Berechnung des zulässigen Bereichs der Gasse

        public List<OwnLine2D> permissible_alleys(List<OwnPoint2D> area_intersections, Polygon2D Contour_Poly, double current_angel, OwnDirObstacleArea currentDirObstacles)
        {
            // Tests every pair of neighbouring cuts on the sorted ray as a candidate piece. A
            // piece with no transport distance, where neither end reaches a road or way, is held
            // back, and the next piece that has a distance is extended back to the held start when
            // that longer piece is also permissible. Finally, pieces no longer than the harvester
            // reach are dropped.
            List<OwnLine2D> alleys_per_line = new List<OwnLine2D>();
            // Index of the first cut of a run of permissible pieces without transport distance;
            // null when no such run is pending.
            Nullable<int> pointBeforeVoidDistance = null;

            // Needs at least two cuts; the caller guarantees this because the ray crossed the
            // contour at least twice.
            for (int j = 0; j < area_intersections.Count - 1; j++)
            {
                //area_lines[k], area_lines[k + 1]  ..  k+0 and k+1
                OwnLine2D permissibleAlley = getPermissibleAlley(area_intersections[j], area_intersections[j + 1], current_angel, currentDirObstacles);

                if (permissibleAlley != null)
                {
                    // Example: cuts A, B, C, where A–B has no distance and B–C ends on a road. A–B
                    // is held, and at B–C the piece A–C is tried; if its midpoint is also inside
                    // the area and free, A–C replaces B–C.
                    if (permissibleAlley.transportDistance != null)
                    {
                        // The held run is cleared whether or not the extension succeeded, so an
                        // extension is tried only once.
                        if (pointBeforeVoidDistance != null)
                        {
                            // The longer piece gets its distance from the reachable end, so its
                            // mean distance grows with the added length.
                            OwnLine2D saveOldAlley = getPermissibleAlley(area_intersections[pointBeforeVoidDistance.Value], area_intersections[j + 1], current_angel, currentDirObstacles);
                            if (saveOldAlley != null)
                            {
                                if (saveOldAlley.transportDistance != null)
                                {
                                    permissibleAlley = saveOldAlley;
                                }
                            }
                            pointBeforeVoidDistance = null;
                        }
                        alleys_per_line.Add(permissibleAlley);
                    }
                    else
                    {
                        // Only the first piece of a run is remembered, so an extension always
                        // reaches back to the run's start.
                        if (pointBeforeVoidDistance == null)
                        {
                            pointBeforeVoidDistance = j;
                        }
                    }
                }
                else
                {
                    // A rejected piece, e.g. one crossing an obstacle, breaks the run, because an
                    // extension would have to pass through it.
                    if (pointBeforeVoidDistance != null)
                    {
                        pointBeforeVoidDistance = null;
                    }
                }
            }

            // A run still pending at the end of the ray is extended to the last cut.
            if (pointBeforeVoidDistance != null)
            {
                //last one in list
                OwnLine2D saveOldAlley = getPermissibleAlley(area_intersections[pointBeforeVoidDistance.Value], area_intersections[area_intersections.Count - 1], current_angel, currentDirObstacles);
                if (saveOldAlley != null)
                {
                    if (saveOldAlley.transportDistance != null)
                    {
                        alleys_per_line.Add(saveOldAlley);
                    }
                }
            }

            // Filtert alle Gassen aus, die nicht länger als die Greiferreichweite sind
            for (int i = 0; i < alleys_per_line.Count;)
            {
                // A piece no longer than the reach of the harvester grab is removed, as is a piece
                // exactly that long; the index is not advanced after a removal.
                if (alleys_per_line[i].Line.Length <= input.SettingParameter.harvester_grab_reach)
                {
                    alleys_per_line.RemoveAt(i);
                    continue;
                }
                i++;
            }
            return alleys_per_line;
        }

        /// <summary>
        /// Accepts the piece between two cuts when its midpoint lies outside every absolute
        /// obstacle, outside every directional obstacle (unless inside one of that obstacle's
        /// holes), inside the contour, and the piece has non-zero length. An accepted piece gets a
        /// mean transport distance from whichever ends know theirs; a piece where neither end knows
        /// one has a null distance.
        /// </summary>
        public OwnLine2D getPermissibleAlley(OwnPoint2D point1, OwnPoint2D point2, double current_angel, OwnDirObstacleArea currentDirObstacles)
        {
            //ienen point finden der Punkt auf der Gerade genau in der Mitte
            double middlePointX = Math.Min(point1.Point.X, point2.Point.X) + (Math.Abs(point1.Point.X - point2.Point.X) / 2);
            // Min plus half the absolute difference is simply the midpoint of each coordinate.
            double middlePointY = Math.Min(point1.Point.Y, point2.Point.Y) + (Math.Abs(point1.Point.Y - point2.Point.Y) / 2);
            Point2D middlePointRounded = new Point2D(middlePointX, middlePointY);

            bool overObjects = false;

            // Zero length marks two cuts at the same place, which are rejected below.
            double distanceOfTestPoint = point1.Point.DistanceTo(point2.Point);

            // Absolute obstacles are checked first; one hit is enough to reject the piece.
            foreach (Polygon2D hindernis in obstacle_polygons_Spatial)
            {
                if (hindernis.EnclosesPoint(middlePointRounded))
                {
                    overObjects = true;
                    break;
                }

            }

            if (overObjects == false)
            {
                // Directional obstacles apply only when the current angle has a set.
                if (currentDirObstacles != null)
                {
                    foreach (var obstacle in currentDirObstacles.Obstacles)
                    {
                        // The midpoint is scaled by the obstacle's own factor to match its Clipper
                        // polygon; a result of +1 (inside) or −1 (on the boundary) both count as
                        // hitting the obstacle.
                        if (ClipperLib.Clipper.PointInPolygon(new ClipperLib.IntPoint(middlePointX * obstacle.ScaleFaktor, middlePointY * obstacle.ScaleFaktor), obstacle.ObstacleOwnLine2D) != 0)
                        {
                            // foundNoHole becomes true when the midpoint lies in one of the
                            // obstacle's holes, which exempts it from that obstacle.
                            bool foundNoHole = false;

                            foreach (var hole in obstacle.HolesAsOwnLine2D)
                            {
                                if (ClipperLib.Clipper.PointInPolygon(new ClipperLib.IntPoint(middlePointX * obstacle.ScaleFaktor, middlePointY * obstacle.ScaleFaktor), hole) != 0)
                                {
                                    foundNoHole = true;
                                    break;
                                }
                            }
                            // The loop stops at the first obstacle whose area, outside its holes,
                            // contains the midpoint.
                            if (foundNoHole == false)
                            {
                                overObjects = true;
                                break;
                            }
                        }
                    }
                }
            }

            //Abstand zum Kontur
            bool overArea = Contour_Poly.EnclosesPoint(middlePointRounded);


            // Non-short-circuit & evaluates every operand, which makes no difference here since
            // they are plain booleans.
            if (overObjects == false & overArea == true & distanceOfTestPoint > 0)
            {
                OwnLine2D tmp_line = new OwnLine2D();
                tmp_line.Points = new OwnPoint2D[] { point1, point2 };

                tmp_line.Line = new Line2D(point1.Point, point2.Point);
                tmp_line.Type = Kind.Line;
                tmp_line.Angle = current_angel;

                // Both ends known: half of (d1 + d2 + length), e.g. 40, 100 and length 20 give 80.
                if (point1.transportDistance != null && point2.transportDistance != null)
                {
                    // The result lies between the smaller end distance plus half the length and
                    // the larger end distance plus half the length.
                    tmp_line.transportDistance = 0.5 * (tmp_line.Points[0].transportDistance.Value + tmp_line.Points[1].transportDistance.Value + distanceOfTestPoint);
                }
                else if (point1.transportDistance != null)
                {
                    // One end known: that end's distance plus half the length, e.g. 40 and length
                    // 20 give 50.
                    tmp_line.transportDistance = 0.5 * distanceOfTestPoint + tmp_line.Points[0].transportDistance.Value;
                }
                else if (point2.transportDistance != null)
                {
                    tmp_line.transportDistance = 0.5 * distanceOfTestPoint + tmp_line.Points[1].transportDistance.Value;
                }

                return tmp_line;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Spacing between two lanes, measured from line2's start point to line1.
        /// </summary>
        public double get_alley_distance(OwnLine2D line1, OwnLine2D line2)
        {
            // With the flag false, the perpendicular foot may lie beyond line1's ends, so parallel
            // lanes of different length still give their spacing.
            Line2D orthogonalLine = line1.Line.LineTo(line2.Line.StartPoint, false);
            return orthogonalLine.Length;
        }

        /// <summary>
        /// Signed deviation of a lane from the nearest direction perpendicular to the wind, trying
        /// the lane and its reverse. Example with wind 0: the targets are 90 and 270; lane 100
        /// gives 10 against 90, its reverse 280 gives 10 against 270, and the result is 10.
        /// </summary>
        public double calcAbweichungOptWindrichtung(double alleyAngle)
        {
            double resultDiv;

            // The two directions perpendicular to the wind.
            double optWindDir1 = (input.SettingParameter.windDirection + 90.0) % 360.0;
            double optWindDir2 = (input.SettingParameter.windDirection + 270.0) % 360.0;

            double compareAngle1 = alleyAngle;
            double compareAngle2 = (alleyAngle + 180) % 360.0;
            double abweichung1, abweichung2;

            // Each comparison picks the nearer target by plain subtraction without wrapping past
            // 360; the second pass over the reversed lane covers the wrap cases.
            if (Math.Abs(compareAngle1 - optWindDir1) < Math.Abs(compareAngle1 - optWindDir2))
            {
                abweichung1 = (compareAngle1 - optWindDir1);
            }
            else
            {
                abweichung1 = (compareAngle1 - optWindDir2);
            }
            if (Math.Abs(compareAngle2 - optWindDir1) < Math.Abs(compareAngle2 - optWindDir2))
            {
                abweichung2 = (compareAngle2 - optWindDir1);
            }
            else
            {
                abweichung2 = (compareAngle2 - optWindDir2);
            }
            // On equal magnitude, the deviation of the reversed lane is returned.
            if (Math.Abs(abweichung1) < Math.Abs(abweichung2))
            {
                resultDiv = abweichung1;
            }
            else
            {
                resultDiv = abweichung2;
            }
            return resultDiv;
        }

        /// <summary>
        /// Copies a three-level list into a jagged array of the same shape.
        /// </summary>
        public AlleyGrid[][][] List3D_to_Array3D(List<List<List<AlleyGrid>>> alley_grids)
        {
            AlleyGrid[][][] saveGridsAsArray = new AlleyGrid[alley_grids.Count][][];
            for (int i = 0; i < alley_grids.Count; i++)
            {
                saveGridsAsArray[i] = new AlleyGrid[alley_grids[i].Count][];
                for (int j = 0; j < alley_grids[i].Count; j++)
                {
                    saveGridsAsArray[i][j] = alley_grids[i][j].ToArray();
                }
            }
            return saveGridsAsArray;
        }

        /// <summary>
        /// Wraps each grid into its own one-by-one block so a flat list fits the three-level array
        /// shape.
        /// </summary>
        public AlleyGrid[][][] List1D_to_Array3D(List<AlleyGrid> alley_grids)
        {
            AlleyGrid[][][] saveGridsAsArray = new AlleyGrid[alley_grids.Count][][];
            for (int i = 0; i < alley_grids.Count; i++)
            {
                saveGridsAsArray[i] = new AlleyGrid[1][];
                saveGridsAsArray[i][0] = new AlleyGrid[1];
                saveGridsAsArray[i][0][0] = alley_grids[i];
            }
            return saveGridsAsArray;
        }


        /// <summary>
        /// umrechung der Gassenlinien in ein bewertetes AlleyGrid
        /// </summary>
        /// <returns>Alley object</returns>
        public AlleyGrid OwnLine2D_to_AlleyGrid_with_rating(List<List<OwnLine2D>> old_grid, Polygon2D Contour_Poly, OwnDirObstacleArea currentDirObstacles, double alley_angle, double? alley_distance, int shiftmentIndex, int angleIndex)
        {
            // Rates the grid first, then flattens its rows into a single Alley list. Each lane
            // records its row index, the neighbour rows' positions and the spacing to each
            // neighbour; the first and last rows get ([-1], -1) on their open side.
            AlleyGrid new_grid = calc_rating_parameters(old_grid, Contour_Poly, currentDirObstacles, alley_angle);
            new_grid.shiftmentIndex = shiftmentIndex;
            new_grid.angleIndex = angleIndex;
            new_grid.angle = alley_angle;
            new_grid.Alley_distance_in_meter = alley_distance;
            // Spacing computed for row i towards row i + 1; it carries over and becomes row i +
            // 1's left spacing in the next iteration.
            double distance = 0;
            for (int i = 0; i < old_grid.Count; i++)
            {
                Tuple<int[], double> neighbor_alley_left;
                if (i > 0)
                {
                    // Left neighbours are the previous row's lanes, which fill the flat list right
                    // before this row; they are listed from last to first, e.g. rows of sizes 2
                    // and 3 give [1, 0] for the second row.
                    int[] targInx = new int[old_grid[i - 1].Count];
                    for (int j = 0; j < old_grid[i - 1].Count; j++)
                    {
                        // Alley.Count equals the number of lanes already flattened, so the
                        // previous row ends at Count − 1.
                        targInx[j] = new_grid.Alley.Count - j - 1;
                    }
                    neighbor_alley_left = new Tuple<int[], double>(targInx, distance);
                }
                else
                {
                    // No neighbour on this side.
                    neighbor_alley_left = new Tuple<int[], double>(new int[] { -1 }, -1);
                }

                Tuple<int[], double> neighbor_alley_right;
                if (i < old_grid.Count - 1)
                {
                    // Measured between the first lanes of both rows, which are parallel, so this
                    // is the row spacing.
                    distance = get_alley_distance(old_grid[i][0], old_grid[i + 1][0]);
                    int[] targInx = new int[old_grid[i + 1].Count];
                    for (int j = 0; j < old_grid[i + 1].Count; j++)
                    {
                        // Indices counted upward from the current flat list length plus one.
                        targInx[j] = new_grid.Alley.Count + j + 1;
                    }
                    neighbor_alley_right = new Tuple<int[], double>(targInx, distance);
                }
                else
                {
                    neighbor_alley_right = new Tuple<int[], double>(new int[] { -1 }, -1);
                }

                for (int j = 0; j < old_grid[i].Count; j++)
                {
                    HarvesterWay new_line = new HarvesterWay();
                    WayPoint[] saveLinePoints = new WayPoint[2];

                    saveLinePoints[0] = new WayPoint
                    {
                        X = old_grid[i][j].Line.StartPoint.X,
                        Y = old_grid[i][j].Line.StartPoint.Y,
                        Type = old_grid[i][j].Points[0].Type,
                        Transport_Distance = old_grid[i][j].Points[0].transportDistance
                    };
                    saveLinePoints[1] = new WayPoint
                    {
                        X = old_grid[i][j].Line.EndPoint.X,
                        Y = old_grid[i][j].Line.EndPoint.Y,
                        Type = old_grid[i][j].Points[1].Type,
                        Transport_Distance = old_grid[i][j].Points[1].transportDistance
                    };

                    new_line.Points = saveLinePoints;
                    new_line.length = new_line.Points[0].distance(new_line.Points[1]);
                    new_line.mean_transport_distance = old_grid[i][j].transportDistance;
                    new_line.neighbor_left = neighbor_alley_left;
                    new_line.neighbor_right = neighbor_alley_right;
                    // AlleyGrid_to_OwnLine2D regroups lanes by this index, so consecutive lanes of
                    // one row must share it.
                    new_line.line_index = i;
                    new_line.angel = old_grid[i][j].Angle;
                    new_grid.Alley.Add(new_line);
                }
            }
            return new_grid;
        }

        /// <summary>
        /// Rebuilds rows of segments from a flat lane list, starting a new row whenever line_index
        /// changes; transport distances are not carried back. The lane list must not be empty.
        /// </summary>
        public List<List<OwnLine2D>> AlleyGrid_to_OwnLine2D(AlleyGrid old_grid)
        {
            List<List<OwnLine2D>> new_lines = new List<List<OwnLine2D>>();

            new_lines.Add(new List<OwnLine2D>());
            // Row index of the first lane; later lanes are compared against the running value.
            int inx = old_grid.Alley[0].line_index;
            WayPoint[] start_point = old_grid.Alley[0].Points.ToArray();

            OwnPoint2D[] start_line = new OwnPoint2D[2];
            start_line[0] = new OwnPoint2D
            {
                Point = new Point2D(start_point[0].X, start_point[0].Y),
                Type = start_point[0].Type
            };
            start_line[1] = new OwnPoint2D
            {
                Point = new Point2D(start_point[1].X, start_point[1].Y),
                Type = start_point[1].Type
            };
            new_lines[0].Add(new OwnLine2D
            {
                Line = new Line2D(start_line[0].Point, start_line[1].Point),
                Points = start_line,
                Type = Kind.Line,
                Angle = old_grid.Alley[0].angel
            });

            for (int i = 1; i < old_grid.Alley.Count; i++)
            {
                // Only a change against the previous lane starts a new row, so rows must be
                // contiguous in the list.
                if (old_grid.Alley[i].line_index != inx)
                {
                    new_lines.Add(new List<OwnLine2D>());
                    inx = old_grid.Alley[i].line_index;
                }
                start_point = old_grid.Alley[i].Points.ToArray();

                start_line = new OwnPoint2D[2];
                start_line[0] = new OwnPoint2D
                {
                    Point = new Point2D(start_point[0].X, start_point[0].Y),
                    Type = start_point[0].Type
                };
                start_line[1] = new OwnPoint2D
                {
                    Point = new Point2D(start_point[1].X, start_point[1].Y),
                    Type = start_point[1].Type
                };
                new_lines[new_lines.Count - 1].Add(new OwnLine2D
                {
                    Line = new Line2D(start_line[0].Point, start_line[1].Point),
                    Points = start_line,
                    Type = Kind.Line,
                    Angle = old_grid.Alley[i].angel
                });

            }

            return new_lines;
        }

        /// <summary>
        /// Converts Clipper output back to unscaled points, splitting rings into outer shapes and
        /// holes by their orientation.
        /// </summary>
        Polygone clipperPolyToPointPoly(List<List<ClipperLib.IntPoint>> sourcePoly)
        {
            List<OwnPolygon2> subjects = new List<OwnPolygon2>();
            List<OwnPolygon2> holes = new List<OwnPolygon2>();
            for (int i = 0; i < sourcePoly.Count; i++)
            {
                List<Point> points = new List<Point>();
                for (int k = 0; k < sourcePoly[i].Count; k++)
                {
                    points.Add(new Point
                    {
                        X = sourcePoly[i][k].X / scaleForPolyCalc,
                        Y = sourcePoly[i][k].Y / scaleForPolyCalc
                    });
                }
                // Clipper returns outer rings and holes with opposite orientation, so the sign
                // tells them apart.
                if (ClipperLib.Clipper.Orientation(sourcePoly[i]))
                {
                    subjects.Add(new OwnPolygon2
                    {
                        Points = points.ToArray()
                    });
                }
                else
                {
                    holes.Add(new OwnPolygon2
                    {
                        Points = points.ToArray()
                    });
                }
            }
            return new Polygone
            {
                PolygonSubjects = subjects.ToArray(),
                PolygonHoles = holes.ToArray()
            };
        }

        //-- Prüfung ob zwei Linien sich exakt überdecken
        public bool is_on_same_line(OwnLine2D a, OwnLine2D b)
        {
            // Two lines count as the same line when their angles differ by at most 0.1 degrees and
            // a line at 90° to b, through b's first point, meets a's line within 1 unit of that
            // point.
            if (approx_value(a.Angle, b.Angle, 0.1))
            {
                // Half-length of the crossing line is scaleForPolyCalc units on each side of b's
                // first point.
                Vector2D senkVect = Vector2D.FromPolar(scaleForPolyCalc, Angle.FromDegrees(b.Angle + 90));
                Line2D senkedLine = new Line2D(b.Points[0].Point + senkVect, b.Points[0].Point - senkVect);
                // The explicit cast assumes an intersection exists; with angles within 0.1 degrees
                // the crossing line is almost perpendicular to a, so the two cannot be parallel.
                Point2D temp = (Point2D)a.Line.IntersectWith(senkedLine);

                if (approx_point(temp.X, temp.Y, b.Points[0].Point.X, b.Points[0].Point.Y, 1))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Projects b onto the segment a1–a2 and returns the projected point when b lies within
        /// tolerance of it and the projection falls inside the segment, otherwise null. Vertical
        /// and horizontal segments are handled separately because their slope or inverse slope is
        /// infinite.
        /// </summary>
        public Point isPointOnLine(Point a1, Point a2, Point b, double tollerance)
        {
            //Punkte auf einer Linie müssen x- und y-Werte aufweisen, testen ob punkte gleich
            if (double.IsInfinity((a1.Y - a2.Y) / (a1.X - a2.X)))
            {
                // Vertical segment: b must lie within the y range and within tolerance of the
                // segment's x.
                if (b.Y <= Math.Max(a1.Y, a2.Y) && b.Y >= Math.Min(a1.Y, a2.Y))        //Overlab y-range
                {
                    if (approx_value(a1.X, b.X, tollerance))
                    {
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
            else if (double.IsInfinity((a1.X - a2.X) / (a1.Y - a2.Y)))
            {
                if (b.X <= Math.Max(a1.X, a2.X) && b.X >= Math.Min(a1.X, a2.X))        //Overlab x-range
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
            // Slope of the lines perpendicular to the segment; the perpendiculars through a1 and
            // a2 bound the band in which b's projection stays on the segment.
            double perpendicularAngle = -(a1.X - a2.X) / (a1.Y - a2.Y); //Errechnet sich aus der Formel des Anstiegs zweier senkrecht aufeinander stehenden Linien,, m*p= -1. Eliminieert p.
            double perpendicularAngleLine1Y = perpendicularAngle * (b.X - a1.X) + a1.Y; //Errechnet sich aus der Geradenformel mit gegebenem m, x und y,ermittelt yb
            double perpendicularAngleLine2Y = perpendicularAngle * (b.X - a2.X) + a2.Y; //Errechnet sich aus der Geradenformel mit gegebenem m, x und y,ermittelt yb
                                                                                        //yb muss zwischen den berechneten yb's liegen, die die erhaltene Gerade schneidet. Wenn das nicht so ist, liegt Punkt nicht auf der Linie
            if (b.Y <= Math.Max(perpendicularAngleLine1Y, perpendicularAngleLine2Y) && b.Y >= Math.Min(perpendicularAngleLine1Y, perpendicularAngleLine2Y))
            {
                //a1 soll Punkt plus senkrechte Linie sein
                double gradientOnLine = -(1 / perpendicularAngle);
                Point newpoint = new Point();
                // Foot of the perpendicular from b. Example: a1 (0,0), a2 (4,4), b (2,3) give
                // perpendicular slope −1, band y from −2 to 6 at x = 2, and a foot at (2.5, 2.5).
                newpoint.X = ((gradientOnLine * a1.X) - a1.Y + (-perpendicularAngle * b.X) + b.Y) / (gradientOnLine - perpendicularAngle); //schnittpunktformel nach x umstellen mit xa=x und x,ya=y
                newpoint.Y = gradientOnLine * (newpoint.X - a1.X) + a1.Y; // 1 punktform nach yb mit newpoint

                // In that example the distance is about 0.71, so the foot is returned for
                // tolerance 1 and null for tolerance 0.5.
                double newDistance = newpoint.distance(b);
                // if distance testpoint is further then selected tollerance the line is not intersected
                if (newDistance > tollerance)
                {
                    return null;
                }
                else
                {
                    return newpoint;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True when the point lies within tolerance of any segment of the polyline.
        /// </summary>
        public bool isPointOnWay(Point point, Point[] way, double tollerance)
        {
            for (int j = 0; j < way.Length - 1; j++)
            {
                if (!(isPointOnLine(way[j], way[j + 1], point, tollerance) is null))
                {
                    //hier ist es egal wenn der wegpunkt überlapt wird, wenn alley eienn harvest way schneidet, reicht es 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any endpoint of any lane in the grid lies on the way; rating uses it to decide
        /// whether an unconnected way's reach zone counts.
        /// </summary>
        public bool isAlleyConnectedToWay(List<List<OwnLine2D>> grid, Point[] way, double tollerance)
        {
            foreach (var columb in grid)
            {
                foreach (var row in columb)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (isPointOnWay(new Point(row.Points[i].Point.X, row.Points[i].Point.Y), way, tollerance))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        //-- Prüfung ob zwei Linien jeweils senkrecht zueinander und überlappend sind

        public bool is_parallel_neighbor(OwnLine2D a, OwnLine2D b)
        {
            // Compares the shorter distance from a's endpoints to the segment b with the distance
            // from a's first point to b's infinite line; equality within 1 unit returns true.
            const double tolerance = 1; //1 == mm (umrechnung schon drin)

            double distanceToLineStart, distanceToLineEnd;
            distanceToLineStart = b.Line.LineTo(a.Points[0].Point, true).Length;
            distanceToLineEnd = b.Line.LineTo(a.Points[1].Point, true).Length;

            // With the flag true the distance is measured to the segment itself, so an endpoint
            // beyond b's ends gets a longer distance than the perpendicular.
            double small = Math.Min(distanceToLineStart, distanceToLineEnd);
            double high = b.Line.LineTo(a.Points[0].Point, false).Length;

            // Equal distances mean the nearer endpoint's perpendicular foot lies on b.
            if (approx_value(small, high, tolerance))
            {
                return true;
            }
            return false;
        }


        //-- Prüfung ob der Abtransport für mindestens eine Rückegasse pro Fläche zu erwarten ist

        public bool is_discharge_path_connected(OwnLine2D[] Contour_Lines)
        {
            // An empty contour or one without any ForestRoad segment gives false.
            bool isConnection = false;
            if (Contour_Lines.Length != 0)
            {
                for (int i = 0; i < Contour_Lines.Length; i++)
                {
                    // Only ForestRoad segments count; forwarder way segments on the contour are
                    // not checked here.
                    if (Contour_Lines[i].Type == Kind.ForestRoad)
                    {
                        isConnection = true;
                    }
                }
            }
            return isConnection;
        }

        /// <summary>
        /// True when either point is typed as a road, a forwarder way or one of the two
        /// neighbour-lane kinds.
        /// </summary>
        public bool is_point_enabling_discharge(OwnPoint2D area_intersection1, OwnPoint2D area_intersection2)
        {
            if (area_intersection1.Type == Kind.ForestRoad
                || area_intersection1.Type == Kind.ForwarderWay
                || area_intersection1.Type == Kind.neighborAlleyToFindNeighborPoints
                || area_intersection1.Type == Kind.neighborAlleyToFindNeighborPointsClose
                || area_intersection2.Type == Kind.ForestRoad
                || area_intersection2.Type == Kind.ForwarderWay
                || area_intersection2.Type == Kind.neighborAlleyToFindNeighborPoints
                || area_intersection2.Type == Kind.neighborAlleyToFindNeighborPointsClose)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Euclidean distance within the deviation, bounds included. With Double.Epsilon on
        /// Clipper's integer coordinates this means exact equality, since integer points differ by
        /// at least 1.
        /// </summary>
        public bool approx_point(double ax, double ay, double bx, double by, double deviation)
        {
            if (Math.Sqrt(Math.Pow(ax - bx, 2) + Math.Pow(ay - by, 2)) > deviation)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Absolute difference within the deviation, bounds included.
        /// </summary>
        public bool approx_value(double a, double b, double deviation)
        {
            if (Math.Abs(a - b) > deviation)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Builds all scaled Clipper polygons used later for rating. The obstacles and the road and
        /// way bands at their width are merged and clipped to the contour. Reach zones of every way
        /// with a transport distance are buffered and merged, have obstacles removed, and only the
        /// pieces touched by such a way are kept. Ways without a transport distance are stored for
        /// later. Finally the area figures for the bar chart go into areaSizes.
        /// </summary>
        private void preparePoly()
        {
            waysWithTransportDistanceAtContour = new List<WayPoint[]>();
            unconnectedWays = new UnconnectedWays();
            // One Clipper instance is reused; each step calls Clear so no earlier paths leak into
            // it.
            ClipperLib.Clipper c = new ClipperLib.Clipper();
            // Keeps collinear vertices in the results instead of merging them.
            c.PreserveCollinear = true;

            solutionContourPoints = new List<ClipperLib.IntPoint>();
            solutionAbsObstacles = new List<List<ClipperLib.IntPoint>>();
            solutionRoadsAndWaysPolyBreite = new List<List<ClipperLib.IntPoint>>();
            solutionRoadsErschließungWaysWithTransportdistance = new List<List<ClipperLib.IntPoint>>();
            solutionErschließbareFlaeche = new List<List<ClipperLib.IntPoint>>();
            solutionNichtErschließbarVollstaendig = new List<List<ClipperLib.IntPoint>>();
            solutionAreaWithoutObstacles = new List<List<ClipperLib.IntPoint>>();


            //-- aufbereiten der Konturpunkte
            foreach (WayPoint point in input.Area.Points)
            {
                // Scaling by 100 keeps two decimal places when coordinates become integers.
                solutionContourPoints.Add(new ClipperLib.IntPoint(point.X * scaleForPolyCalc, point.Y * scaleForPolyCalc));
            }

            //-- letzter Konturpunkt ist nicht identisch mit dem ersten => füge ersten Punkt am Ende an
            if (approx_point(solutionContourPoints[0].X, solutionContourPoints[0].Y, solutionContourPoints[solutionContourPoints.Count - 1].X, solutionContourPoints[solutionContourPoints.Count - 1].Y, Double.Epsilon) == false)
            {
                // Closes the ring when the last point differs from the first.
                solutionContourPoints.Add(solutionContourPoints[0]);
            }

            //-- falls Konturpolygonzug entgegen dem Uhrzeigersinn definiert wurde => ändern in Uhrzeigersinn
            if (!ClipperLib.Clipper.Orientation(solutionContourPoints))
            {
                // Reverses the ring when Clipper.Orientation is false, so the contour and
                // obstacles have the same orientation, which the Orientation-based filters below
                // rely on.
                solutionContourPoints.Reverse();
            }

            //-- aufbereiten der Konturhindernispunkte

            for (int i = 0; i < input.ObstacleArea.Length; i++)
            {
                // Each obstacle becomes its own scaled, closed ring before merging.
                solutionAbsObstacles.Add(new List<ClipperLib.IntPoint>());
                for (int j = 0; j < input.ObstacleArea[i].Points.Length; j++)
                {
                    solutionAbsObstacles[i].Add(new ClipperLib.IntPoint(input.ObstacleArea[i].Points[j].X * scaleForPolyCalc, input.ObstacleArea[i].Points[j].Y * scaleForPolyCalc));
                }

                // The closing check uses the unscaled points, so any nonzero gap appends the first
                // point.
                if (input.ObstacleArea[i].Points[0].distance(input.ObstacleArea[i].Points[input.ObstacleArea[i].Points.Length - 1]) > Double.Epsilon)
                {
                    solutionAbsObstacles[i].Add(solutionAbsObstacles[i][0]);
                }
            }

            //-- falls Hindernispolygonzug entgegen dem Uhrzeigersinn definiert wurde => ändern in Uhrzeigersinn
            foreach (List<IntPoint> item in solutionAbsObstacles)
            {
                // Obstacles get the same orientation as the contour before the union.
                if (!ClipperLib.Clipper.Orientation(item))
                {
                    item.Reverse();
                }
            }

            //alle Hindernisse dürfen sich nicht überlappen, darf ansonsten nicht in create_poly berücksichtigt werden
            c.Clear();
            // An empty subject with all obstacles as clip paths makes the union return the merged
            // outline of the clip polygons, so overlapping obstacles are not counted twice.
            c.AddPath(new List<IntPoint>(), PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            // The result overwrites the obstacle list in place.
            c.Execute(ClipType.ctUnion, solutionAbsObstacles, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            //Hindernisse auf die Kontur beschränken
            c.Clear();
            // Parts of obstacles outside the contour are cut away.
            c.AddPaths(solutionAbsObstacles, PolyType.ptSubject, true);
            c.AddPath(solutionContourPoints, PolyType.ptClip, true);
            // After this step solutionAbsObstacles holds the merged obstacles clipped to the
            // contour, and every later use reads it.
            c.Execute(ClipType.ctIntersection, solutionAbsObstacles, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            // Shares the list rather than copying it.
            hindernisse = solutionAbsObstacles;

            // Each road becomes a band: the open polyline is offset on both sides with butt ends.
            foreach (ForestRoad way in input.ForestRoads)
            {
                List<List<ClipperLib.IntPoint>> solutionRoadsPolyBreite = new List<List<ClipperLib.IntPoint>>();
                List<ClipperLib.IntPoint> saveSinglePointData = new List<ClipperLib.IntPoint>();
                for (int j = 0; j < way.Points.Length; j++)
                {
                    saveSinglePointData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * way.Points[j].X, scaleForPolyCalc * way.Points[j].Y));
                }
                // Miter limit 2 and arc tolerance 0.25 in scaled units.
                ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                offset.AddPath(saveSinglePointData, JoinType.jtSquare, EndType.etOpenButt);
                // Offset by half the width on each side, e.g. width 4 gives 2 × 100 = 200 scaled
                // units.
                offset.Execute(ref solutionRoadsPolyBreite, input.SettingParameter.forestRoadWidth / 2.0 * scaleForPolyCalc);
                solutionRoadsAndWaysPolyBreite.AddRange(solutionRoadsPolyBreite);
            }

            foreach (ForwarderWay way in input.ForwarderWays)
            {
                List<List<ClipperLib.IntPoint>> solutionRoadsPolyBreite = new List<List<ClipperLib.IntPoint>>();
                List<ClipperLib.IntPoint> saveSinglePointData = new List<ClipperLib.IntPoint>();
                for (int j = 0; j < way.Points.Length; j++)
                {
                    saveSinglePointData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * way.Points[j].X, scaleForPolyCalc * way.Points[j].Y));
                }
                ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                offset.AddPath(saveSinglePointData, JoinType.jtSquare, EndType.etOpenButt);
                offset.Execute(ref solutionRoadsPolyBreite, input.SettingParameter.forwarderWayWidth / 2.0 * scaleForPolyCalc);

                solutionRoadsAndWaysPolyBreite.AddRange(solutionRoadsPolyBreite);
            }

            // The bands get the same orientation before the union.
            foreach (List<ClipperLib.IntPoint> item in solutionRoadsAndWaysPolyBreite)
            {
                if (!ClipperLib.Clipper.Orientation(item))
                {
                    item.Reverse();
                }
            }

            //add way area to hindernisse
            c.Clear();
            // Same empty-subject union as for obstacles, merging overlapping road and way bands.
            c.AddPath(new List<IntPoint>(), PolyType.ptSubject, true);
            c.AddPaths(solutionRoadsAndWaysPolyBreite, PolyType.ptClip, true);
            c.Execute(ClipType.ctUnion, solutionRoadsAndWaysPolyBreite, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            //wege sollen nur innerhalb des areals liegen
            c.Clear();
            // Bands are clipped to the contour so that only their inside part counts as lost area.
            c.AddPaths(solutionRoadsAndWaysPolyBreite, PolyType.ptSubject, true);
            c.AddPath(solutionContourPoints, PolyType.ptClip, true);
            c.Execute(ClipType.ctIntersection, solutionRoadsAndWaysPolyBreite, PolyFillType.pftNonZero, PolyFillType.pftNonZero);


            //-- erstelle Linienzug (ohne Breite) für alle Abfuhr- und Rückewege für die Prüfung, ob diese innerhalb der Kontur notwendig sind
            //-- i) Forestroad-Erschließung
            double erschließungsRadius = input.SettingParameter.harvester_grab_reach * scaleForPolyCalc;
            //-- innerhalb der Kontur
            foreach (ForestRoad item_way in input.ForestRoads)
            {
                // Only the first point's transport distance decides; such ways count as connected
                // and get a reach zone, the others are kept for rating.
                if (item_way.Points[0].Transport_Distance == null)
                {
                    unconnectedWays.waysInsideArea.Add(item_way.Points);
                    continue;
                }
                List<List<ClipperLib.IntPoint>> saveLineRoadPolyData = new List<List<ClipperLib.IntPoint>>();
                List<ClipperLib.IntPoint> saveSinglePointData = new List<ClipperLib.IntPoint>();
                for (int item_point = 0; item_point < item_way.Points.Length; item_point++)
                {         
                        saveSinglePointData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * item_way.Points[item_point].X, scaleForPolyCalc * item_way.Points[item_point].Y));                
                }
                ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                offset.AddPath(saveSinglePointData, JoinType.jtSquare, EndType.etOpenRound);
                // Round ends extend the reach zone by the grab reach beyond both ends of the way.
                offset.Execute(ref saveLineRoadPolyData, erschließungsRadius);
                solutionRoadsErschließungWaysWithTransportdistance.AddRange(saveLineRoadPolyData);
            }

            //-- ii) Forwarderway_poly-Erschließung
            foreach (ForwarderWay item_way in input.ForwarderWays)
            {
                if (item_way.Points[0].Transport_Distance == null)
                {
                    unconnectedWays.waysInsideArea.Add(item_way.Points);
                    continue;
                }
                List<List<ClipperLib.IntPoint>> saveLineRoadPolyData = new List<List<ClipperLib.IntPoint>>();
                List<ClipperLib.IntPoint> saveSinglePointData = new List<ClipperLib.IntPoint>();
                for (int item_point = 0; item_point < item_way.Points.Length; item_point++)
                {             
                        saveSinglePointData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * item_way.Points[item_point].X, scaleForPolyCalc * item_way.Points[item_point].Y));
                    
                }
                ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                offset.AddPath(saveSinglePointData, JoinType.jtSquare, EndType.etOpenRound);
                offset.Execute(ref saveLineRoadPolyData, erschließungsRadius);
                solutionRoadsErschließungWaysWithTransportdistance.AddRange(saveLineRoadPolyData);
            }

            //-- innerhalb der Kontur
            //-- iii) Contourweg-Erschließung
            List<WayPoint> tmpSinglePolyAtContourWithTransportDistance = new List<WayPoint>();
            // Contour points without a transport distance but typed as a road or way are gathered
            // into runs of unconnected ways along the boundary.
            List<WayPoint> tmpSinglePolyAtContourWithoutTransportDistance = new List<WayPoint>();

            // Walks the contour once. Example: P0 and P1 have distances, P2 and P3 are roads
            // without one, P4 is plain and P5 has a distance. [P0, P1] closes at P2, [P2, P3]
            // closes at P4, and [P5] is flushed after the loop.
            foreach (WayPoint item_way in input.Area.Points)
            {
                // Consecutive points with a distance form one run.
                if (item_way.Transport_Distance != null)
                {
                    tmpSinglePolyAtContourWithTransportDistance.Add(item_way);
                    continue;
                }
                else
                {
                    // A point without a distance ends the current run, which is stored and
                    // buffered by the grab reach.
                    if (tmpSinglePolyAtContourWithTransportDistance.Count > 0)
                    {
                        waysWithTransportDistanceAtContour.Add(tmpSinglePolyAtContourWithTransportDistance.ToArray());

                        List<List<ClipperLib.IntPoint>> saveLineRoadPolyData = new List<List<ClipperLib.IntPoint>>();
                        List<ClipperLib.IntPoint> saveSinglePointData = new List<ClipperLib.IntPoint>();
                        for (int i = 0; i < tmpSinglePolyAtContourWithTransportDistance.Count; i++)
                        {
                            saveSinglePointData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * tmpSinglePolyAtContourWithTransportDistance[i].X, scaleForPolyCalc * tmpSinglePolyAtContourWithTransportDistance[i].Y));
                        }
                        ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                        offset.AddPath(saveSinglePointData, JoinType.jtSquare, EndType.etOpenRound);
                        offset.Execute(ref saveLineRoadPolyData, erschließungsRadius);
                        solutionRoadsErschließungWaysWithTransportdistance.AddRange(saveLineRoadPolyData);

                        tmpSinglePolyAtContourWithTransportDistance.Clear();
                    }
                    // Road- or way-typed points without a distance start or extend an unconnected
                    // run.
                    if (item_way.Type == Kind.ForestRoad || item_way.Type == Kind.ForwarderWay)
                    {
                        tmpSinglePolyAtContourWithoutTransportDistance.Add(item_way);
                        continue;
                    }
                    else
                    {
                        // Any other point closes the pending unconnected run.
                        if (tmpSinglePolyAtContourWithoutTransportDistance.Count > 0)
                        {
                            unconnectedWays.waysAtContour.Add(tmpSinglePolyAtContourWithoutTransportDistance.ToArray());
                            tmpSinglePolyAtContourWithoutTransportDistance.Clear();
                        }
                    }
                }
            }
            //way at actual
            if (tmpSinglePolyAtContourWithTransportDistance.Count > 0)
            {
                // Flushes a run that reached the end of the point list; runs are not joined across
                // the closing point.
                waysWithTransportDistanceAtContour.Add(tmpSinglePolyAtContourWithTransportDistance.ToArray());

                List<List<ClipperLib.IntPoint>> saveLineRoadPolyData = new List<List<ClipperLib.IntPoint>>();
                List<ClipperLib.IntPoint> saveSinglePointData = new List<ClipperLib.IntPoint>();
                for (int i = 0; i < tmpSinglePolyAtContourWithTransportDistance.Count; i++)
                {
                    saveSinglePointData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * tmpSinglePolyAtContourWithTransportDistance[i].X, scaleForPolyCalc * tmpSinglePolyAtContourWithTransportDistance[i].Y));
                }
                ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                offset.AddPath(saveSinglePointData, JoinType.jtSquare, EndType.etOpenRound);
                offset.Execute(ref saveLineRoadPolyData, erschließungsRadius);
                solutionRoadsErschließungWaysWithTransportdistance.AddRange(saveLineRoadPolyData);

                tmpSinglePolyAtContourWithTransportDistance.Clear();
            }
            // Same flush for an unconnected run still open at the end.
            if (tmpSinglePolyAtContourWithoutTransportDistance.Count > 0)
            {
                unconnectedWays.waysAtContour.Add(tmpSinglePolyAtContourWithoutTransportDistance.ToArray());
                tmpSinglePolyAtContourWithoutTransportDistance.Clear();
            }

            //prune polys outside territory, testen erst nachdem kontur erreicht wird
            foreach (var currentPoly in solutionRoadsErschließungWaysWithTransportdistance)
            {
                // Buffers get the same orientation before the union.
                if (Clipper.Orientation(currentPoly) == false)
                {
                    currentPoly.Reverse();
                }
            }

            c.Clear();
            // Merges overlapping reach zones into one outline.
            c.AddPath(new List<IntPoint>(), PolyType.ptSubject, true);
            c.AddPaths(solutionRoadsErschließungWaysWithTransportdistance, PolyType.ptClip, true);
            c.Execute(ClipType.ctUnion, solutionRoadsErschließungWaysWithTransportdistance, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            c.Clear();

            c.AddPaths(solutionRoadsErschließungWaysWithTransportdistance, PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            // Obstacles are cut out of the reach zones, which can split them into separate pieces.
            c.Execute(ClipType.ctDifference, solutionRoadsErschließungWaysWithTransportdistance, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            for (int i = 0; i < solutionRoadsErschließungWaysWithTransportdistance.Count;)
            {
                // Drops outer pieces that no way with a transport distance touches, e.g. a part
                // cut off behind an obstacle; holes are kept.
                if (Clipper.Orientation(solutionRoadsErschließungWaysWithTransportdistance[i]) == true && keepDevelopPolyWaysWithTransportDistance(solutionRoadsErschließungWaysWithTransportdistance[i]) == false)
                {
                    solutionRoadsErschließungWaysWithTransportdistance.RemoveAt(i);
                    continue;
                }
                i++;
            }


            //-- hier erhalte ich die Nutzfläche der Haltung ohne Abzüge durch keine Erschließungspolygone
            c.Clear();
            // Everything that cannot be developed: obstacles plus road and way bands.
            c.AddPath(new List<IntPoint>(), PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            c.AddPaths(solutionRoadsAndWaysPolyBreite, PolyType.ptClip, true);
            c.Execute(ClipType.ctUnion, solutionNichtErschließbarVollstaendig, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            c.Clear();
            // Contour minus the blocked parts, with even-odd filling.
            c.AddPath(solutionContourPoints, PolyType.ptSubject, true);
            c.AddPaths(solutionNichtErschließbarVollstaendig, PolyType.ptClip, true);
            c.Execute(ClipType.ctDifference, solutionErschließbareFlaeche, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
            c.Clear();
            // Contour minus obstacles only.
            c.AddPath(solutionContourPoints, PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            c.Execute(ClipType.ctDifference, solutionAreaWithoutObstacles, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);


            //-- Hier beginnt die Auswertung für das Balkendiagramm
            double contour_area_size = Math.Abs(Clipper.Area(solutionContourPoints) / 10000);
            // Clipper.Area is signed, so summing outer rings and holes gives the net blocked area;
            // dividing by 10000 undoes the 100 × 100 scale.
            double abs_contour_area_size = 0;
            foreach (List<IntPoint> item in solutionNichtErschließbarVollstaendig)
            {
                // Holes come with opposite orientation and subtract themselves.
                abs_contour_area_size += Clipper.Area(item);
            }
            abs_contour_area_size = abs_contour_area_size / 10000;
            // Area that could be developed: contour minus obstacles and way bands.
            double sum_development_area = contour_area_size - abs_contour_area_size;
            double hindernissArea = 0;
            foreach (var item in hindernisse)
            {
                hindernissArea = hindernissArea + Clipper.Area(item);
            }
            hindernissArea = hindernissArea / 10000;

            double rueckeWayArea = 0;
            foreach (var item in solutionRoadsAndWaysPolyBreite)
            {
                rueckeWayArea = rueckeWayArea + Clipper.Area(item);
            }
            // Road and way band area in unscaled units.
            rueckeWayArea = rueckeWayArea / 10000;

            //namen speichern
            areaSizes = new OutputData.AreaSizes(contour_area_size, sum_development_area, hindernissArea, rueckeWayArea);

            //-- Ende Balkendiagramm Auswertung
        }

        /// <summary>
        /// Rates one grid. Each lane gets a reach rectangle and a width rectangle; both are
        /// combined with the prepared polygons into the developed area and the lost production
        /// area. Lengths, crossing count, development share, loss and transport distances are then
        /// summarized into target_criteria, and the polygons are stored for display.
        /// </summary>
        public AlleyGrid calc_rating_parameters(List<List<OwnLine2D>> grid, Polygon2D Contour_Poly, OwnDirObstacleArea currentDirObstacles, double angle)
        {
            AlleyGrid current_grid = new AlleyGrid
            {
                Alley = new List<HarvesterWay>(),
                Alley_distance_in_meter = 0,
                target_criteria = new Rating
                {
                    alley_lenght = new Rating_subtyp1(),
                    crossing_intensity = 0,
                    Development_area = new Rating_subtyp2()
                }
            };

            // Reach in unscaled units; the rectangles below are built unscaled and scaled per
            // corner.
            double erschließungsRadius = input.SettingParameter.harvester_grab_reach;
            // The same reach in scaled units, used as offset delta for unconnected ways.
            double polyUnionErschließung = erschließungsRadius * scaleForPolyCalc;
            double alleyWidth = input.SettingParameter.alleyWidth;


            List<List<ClipperLib.IntPoint>> alleys = new List<List<ClipperLib.IntPoint>>();
            List<List<ClipperLib.IntPoint>> alleysWidth = new List<List<ClipperLib.IntPoint>>();
            for (int i = 0; i < grid.Count; i++)
            {
                for (int j = 0; j < grid[i].Count; j++)
                {
                    List<ClipperLib.IntPoint> alleyRect = new List<ClipperLib.IntPoint>();
                    List<ClipperLib.IntPoint> alleyWidthRect = new List<ClipperLib.IntPoint>();

                    Point2D s = grid[i][j].Points[0].Point;
                    Point2D e = grid[i][j].Points[1].Point;
                    // Segment length; lanes from permissible_alleys are longer than the grab
                    // reach, so this is never zero.
                    double lenLine = s.DistanceTo(e);
                    // Unit vector along the lane.
                    Point normLine = new Point((e.X - s.X) / lenLine, (e.Y - s.Y) / lenLine);
                    Point vekLine = new Point(normLine.X * erschließungsRadius, normLine.Y * erschließungsRadius);
                    // Perpendicular to the lane with the reach as its length.
                    Point vekNormalLine = new Point(-normLine.Y * erschließungsRadius, normLine.X * erschließungsRadius);
                    // Perpendicular with half the lane width as its length.
                    Point vekNormalLineAlleyWidth = new Point(-normLine.Y * (alleyWidth / 2), normLine.X * (alleyWidth / 2));

                    // Reach rectangle: the lane extended by the reach at both ends and sides.
                    // Example: (0,0)–(10,0) with reach 10 gives corners (−10,10), (−10,−10),
                    // (20,−10), (20,10), each times 100.
                    alleyRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (s.X - vekLine.X + vekNormalLine.X), scaleForPolyCalc * (s.Y - vekLine.Y + vekNormalLine.Y)));
                    alleyRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (s.X - vekLine.X - vekNormalLine.X), scaleForPolyCalc * (s.Y - vekLine.Y - vekNormalLine.Y)));
                    alleyRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (e.X + vekLine.X - vekNormalLine.X), scaleForPolyCalc * (e.Y + vekLine.Y - vekNormalLine.Y)));
                    alleyRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (e.X + vekLine.X + vekNormalLine.X), scaleForPolyCalc * (e.Y + vekLine.Y + vekNormalLine.Y)));

                    // Width rectangle: the lane itself at full lane width. Example: the same lane
                    // with width 4 gives (0,2), (0,−2), (10,−2), (10,2), each times 100.
                    alleyWidthRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (s.X + vekNormalLineAlleyWidth.X), scaleForPolyCalc * (s.Y + vekNormalLineAlleyWidth.Y)));
                    alleyWidthRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (s.X - vekNormalLineAlleyWidth.X), scaleForPolyCalc * (s.Y - vekNormalLineAlleyWidth.Y)));
                    alleyWidthRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (e.X - vekNormalLineAlleyWidth.X), scaleForPolyCalc * (e.Y - vekNormalLineAlleyWidth.Y)));
                    alleyWidthRect.Add(new ClipperLib.IntPoint(scaleForPolyCalc * (e.X + vekNormalLineAlleyWidth.X), scaleForPolyCalc * (e.Y + vekNormalLineAlleyWidth.Y)));

                    alleys.Add(alleyRect);
                    alleysWidth.Add(alleyWidthRect);
                }
            }

            List<List<ClipperLib.IntPoint>> developPolyData = new List<List<ClipperLib.IntPoint>>();
            List<List<ClipperLib.IntPoint>> developPolyDataAtContour = new List<List<ClipperLib.IntPoint>>();
            // An unconnected way inside the area adds its reach zone only when a lane endpoint
            // lies on it, because only then can wood leave through it.
            foreach (WayPoint[] DrP in unconnectedWays.waysInsideArea)
            {
                // Tolerance 1e-5 in unscaled units, so a lane ending on the way within that
                // distance connects it.
                if (!(isAlleyConnectedToWay(grid, DrP, 0.00001)))
                {
                    continue;
                }

                List<List<ClipperLib.IntPoint>> solutionS = new List<List<ClipperLib.IntPoint>>();
                List<ClipperLib.IntPoint> saveLineRoadPolyData = new List<ClipperLib.IntPoint>();
                for (int j = 0; j < DrP.Length; j++)
                {
                    saveLineRoadPolyData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * DrP[j].X, scaleForPolyCalc * DrP[j].Y));
                }
                ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                offset.AddPath(saveLineRoadPolyData, JoinType.jtSquare, EndType.etOpenRound);
                // Offset by the scaled reach with round ends, the same buffer as for connected
                // ways.
                offset.Execute(ref solutionS, polyUnionErschließung);
                developPolyData.AddRange(solutionS);

            }

            // Same rule for unconnected runs along the contour.
            foreach (WayPoint[] DrP in unconnectedWays.waysAtContour)
            {
                if (isAlleyConnectedToWay(grid, DrP, 0.00001) == false)
                {
                    continue;
                }

                List<List<ClipperLib.IntPoint>> solutionS = new List<List<ClipperLib.IntPoint>>();
                List<ClipperLib.IntPoint> saveLineRoadPolyData = new List<ClipperLib.IntPoint>();
                for (int j = 0; j < DrP.Length; j++)
                {
                    saveLineRoadPolyData.Add(new ClipperLib.IntPoint(scaleForPolyCalc * DrP[j].X, scaleForPolyCalc * DrP[j].Y));
                }
                ClipperLib.ClipperOffset offset = new ClipperLib.ClipperOffset(2.0, 0.25);
                offset.AddPath(saveLineRoadPolyData, JoinType.jtSquare, EndType.etOpenRound);
                offset.Execute(ref solutionS, polyUnionErschließung);
                developPolyDataAtContour.AddRange(solutionS);

            }

            ////-- Verlustfläche: Wege und Gassenbreite ohne Hindernisse innerhalb der Kontur
            ClipperLib.Clipper c = new ClipperLib.Clipper();
            // Lost area: road and way bands plus lane width rectangles, minus obstacles, within
            // the contour.
            List<List<ClipperLib.IntPoint>> verlustFlacheSuppe = new List<List<ClipperLib.IntPoint>>();

            c.Clear();
            // Empty-subject union merges bands and lane rectangles so that overlaps count once.
            c.AddPath(new List<IntPoint>(), PolyType.ptSubject, true);
            c.AddPaths(solutionRoadsAndWaysPolyBreite, PolyType.ptClip, true);
            c.AddPaths(alleysWidth, PolyType.ptClip, true);
            c.Execute(ClipType.ctUnion, verlustFlacheSuppe, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            c.Clear();
            // Obstacles are not lost by the lanes, so they are removed.
            c.AddPaths(verlustFlacheSuppe, PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            c.Execute(ClipType.ctDifference, verlustFlacheSuppe, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
            c.Clear();
            // Restricts the lost area to the contour.
            c.AddPaths(verlustFlacheSuppe, PolyType.ptSubject, true);
            c.AddPath(solutionContourPoints, PolyType.ptClip, true);
            c.Execute(ClipType.ctIntersection, verlustFlacheSuppe, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            // Developed area: merged lane reach rectangles, reach zones of connected unconnected
            // ways, and the prepared reach zones of ways with a transport distance.
            List<List<ClipperLib.IntPoint>> erschließungsSuppe = new List<List<ClipperLib.IntPoint>>();
            List<List<ClipperLib.IntPoint>> combPolySubject = new List<List<ClipperLib.IntPoint>>();
            List<List<ClipperLib.IntPoint>> combPolyArea = new List<List<ClipperLib.IntPoint>>();
            List<List<ClipperLib.IntPoint>> combPolyAtContour = new List<List<ClipperLib.IntPoint>>();

            c.Clear();
            // Merges all lane reach rectangles into one outline.
            c.AddPath(new List<IntPoint>(), PolyType.ptSubject, true);
            c.AddPaths(alleys, PolyType.ptClip, true);
            c.Execute(ClipType.ctUnion, combPolySubject, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            c.Clear();
            // Obstacles split the reach area into pieces.
            c.AddPaths(combPolySubject, PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            c.Execute(ClipType.ctDifference, combPolySubject, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            // Keeps only outer pieces that some lane actually crosses, so parts behind an obstacle
            // do not count; holes are kept.
            for (int i = 0; i < combPolySubject.Count;)
            {
                if (Clipper.Orientation(combPolySubject[i]) == true && keepDevelopPolyAlleys(combPolySubject[i], grid) == false)
                {
                    combPolySubject.RemoveAt(i);
                    continue;
                }
                i++;
            }

            c.Clear();
            // Reach zones of connected inside ways, with obstacles removed.
            c.AddPaths(developPolyData, PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            c.Execute(ClipType.ctDifference, combPolyArea, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            // Keeps outer pieces that touch one of the inside ways.
            for (int i = 0; i < combPolyArea.Count;)
            {
                if (Clipper.Orientation(combPolyArea[i]) == true && keepDevelopPolyWaysWithoutTransportDistanceInArea(combPolyArea[i]) == false)
                {
                    combPolyArea.RemoveAt(i);
                    continue;
                }
                i++;
            }


            c.Clear();
            // Reach zones of connected contour runs, with obstacles removed, using even-odd
            // filling.
            c.AddPaths(developPolyDataAtContour, PolyType.ptSubject, true);
            c.AddPaths(solutionAbsObstacles, PolyType.ptClip, true);
            c.Execute(ClipType.ctDifference, combPolyAtContour, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
            for (int i = 0; i < combPolyAtContour.Count;)
            {
                if (Clipper.Orientation(combPolyAtContour[i]) == true && keepDevelopPolyWaysWithoutTransportAtContour(combPolyAtContour[i], grid) == false)
                {
                    combPolyAtContour.RemoveAt(i);
                    continue;
                }
                i++;
            }

            // Union of all development sources into one area.
            c.Clear();
            c.AddPaths(new List<List<ClipperLib.IntPoint>>(), PolyType.ptSubject, true);
            c.AddPaths(combPolySubject, PolyType.ptClip, true);
            c.AddPaths(combPolyAtContour, PolyType.ptClip, true);
            c.AddPaths(combPolyArea, PolyType.ptClip, true);
            c.AddPaths(solutionRoadsErschließungWaysWithTransportdistance, PolyType.ptClip, true);
            c.Execute(ClipType.ctUnion, erschließungsSuppe, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            c.Clear();
            // Reach zones extend beyond the boundary, so they are cut to the contour.
            c.AddPaths(erschließungsSuppe, PolyType.ptSubject, true);
            c.AddPath(solutionContourPoints, PolyType.ptClip, true);
            c.Execute(ClipType.ctIntersection, erschließungsSuppe, PolyFillType.pftNonZero, PolyFillType.pftNonZero);


            c.Clear();
            // Road and way bands are not developable, so they are cut out.
            c.AddPaths(erschließungsSuppe, PolyType.ptSubject, true);
            c.AddPaths(solutionRoadsAndWaysPolyBreite, PolyType.ptClip, true);
            c.Execute(ClipType.ctDifference, erschließungsSuppe, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            c.Clear();
            // Repeats the contour clipping of the lost area.
            c.AddPaths(verlustFlacheSuppe, PolyType.ptSubject, true);
            c.AddPath(solutionContourPoints, PolyType.ptClip, true);
            c.Execute(ClipType.ctIntersection, verlustFlacheSuppe, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            //-- Bewertung der Ergebnisse

            ////-- Bereich B: Länge des Gassensystems
            double min_space = Double.MaxValue / 2;
            // Length summary over all lanes: minimum, maximum, total and mean.
            double max_space = 0;
            double lenrueck = 0;
            int lencounter = 0;
            // The grid holds at least one lane, so the mean below has a non-zero divisor.
            for (int i = 0; i < grid.Count; i++)
            {
                for (int j = 0; j < grid[i].Count; j++)
                {
                    lenrueck = lenrueck + grid[i][j].Line.Length;
                    if (grid[i][j].Line.Length > max_space)
                    {
                        max_space = grid[i][j].Line.Length;
                    }
                    if (grid[i][j].Line.Length < min_space)
                    {
                        min_space = grid[i][j].Line.Length;
                    }

                    lencounter++;
                }
            }
            // Stored as minimum, maximum, total and mean lane length.
            current_grid.target_criteria.alley_lenght.min = min_space;
            current_grid.target_criteria.alley_lenght.max = max_space;
            current_grid.target_criteria.alley_lenght.total = lenrueck;
            current_grid.target_criteria.alley_lenght.mean = lenrueck / lencounter;
            // Total lane length divided by the potential development area over 10000.
            current_grid.target_criteria.alley_density = lenrueck / (areaSizes.getPotentialDevelopAreaSize / 10000); ///  auch verhandelbar angesichts streifennutzung und baumseitiger seitliche Befahrung    --->  bezug auf gesamtfläche schafft vergleichbarkeit

            // Counts lanes above a length threshold: 600 when both ends have a transport distance,
            // 300 when one end does.
            int crossAreaCount = 0;

            foreach (var item in grid)
            {
                foreach (var item2 in item)
                {
                    // Lanes with no known distance at either end are not counted;
                    // permissible_alleys never keeps such lanes.
                    if (item2.Points[0].transportDistance != null && item2.Points[1].transportDistance != null)
                    {
                        if (item2.Line.Length > 600)
                        {
                            crossAreaCount++;
                        }
                    }
                    else if (item2.Points[0].transportDistance != null || item2.Points[1].transportDistance != null)
                    {
                        if (item2.Line.Length > 300)
                        {
                            crossAreaCount++;
                        }
                    }
                }
            }
            // Share of counted lanes in percent, e.g. 2 of 10 lanes give 2 × 100 / 10 = 20.
            current_grid.target_criteria.crossing_intensity = crossAreaCount * scaleForPolyCalc / lencounter;

            ////-- Bereich B: akkumulierte Werte von nicht-Erschließung
            current_grid.target_criteria.Development_area.curent = 0;
            // Clipper areas are signed, so holes in the developed area subtract themselves.
            for (int i = 0; i < erschließungsSuppe.Count; i++)
            {
                double b_area = Clipper.Area(erschließungsSuppe[i]);
                current_grid.target_criteria.Development_area.curent = current_grid.target_criteria.Development_area.curent + b_area;
            }
            // Undoes the 100 × 100 scale.
            current_grid.target_criteria.Development_area.curent = current_grid.target_criteria.Development_area.curent / 10000;
            // Upper bound in percent: the potential development share of the total area, at most
            // 100, e.g. potential 9 of total 12 gives 75.
            current_grid.target_criteria.Development_area.max_possible = Math.Min(scaleForPolyCalc, scaleForPolyCalc * (areaSizes.getPotentialDevelopAreaSize / areaSizes.getTotalAreaSize));
            // Developed area in percent of the total, capped at that bound, e.g. 10 of 12 gives
            // 83.3, capped to 75.
            current_grid.target_criteria.Development_area.curent = Math.Min(current_grid.target_criteria.Development_area.max_possible, (scaleForPolyCalc * (current_grid.target_criteria.Development_area.curent / areaSizes.getTotalAreaSize)));

            //--
            current_grid.target_criteria.lost_of_production_area = 0;
            // Net lost production area, holes subtracted through the signed areas.
            for (int i = 0; i < verlustFlacheSuppe.Count; i++)
            {
                double verlustflaeche = Clipper.Area(verlustFlacheSuppe[i]);
                current_grid.target_criteria.lost_of_production_area = current_grid.target_criteria.lost_of_production_area + verlustflaeche;
            }
            // Undoes the 100 × 100 scale.
            current_grid.target_criteria.lost_of_production_area = current_grid.target_criteria.lost_of_production_area / 10000;



            ////-- Bereich C: Erschließungsansätze
            min_space = double.MaxValue / 2;
            // Transport distance summary over all lanes, using each lane's mean from
            // getPermissibleAlley.
            max_space = 0;


            // Sum of all lane means; every lane kept by permissible_alleys has a transport
            // distance.
            double count = 0;
            foreach (var grids in grid)
            {
                foreach (var alley in grids)
                {
                    if (alley.transportDistance.HasValue && alley.transportDistance.Value < min_space)
                    {
                        min_space = alley.transportDistance.Value;
                    }
                    if (alley.transportDistance.HasValue && alley.transportDistance.Value > max_space)
                    {
                        max_space = alley.transportDistance.Value;
                    }
                    // The total is later divided by the lane count.
                    count = count + alley.transportDistance.Value;
                }
            }
            current_grid.target_criteria.transport_distance.min = min_space;
            current_grid.target_criteria.transport_distance.max = max_space;
            current_grid.target_criteria.transport_distance.total = count;
            // Plain average over lanes, not weighted by lane length.
            current_grid.target_criteria.transport_distance.mean = count / lencounter;
            // Signed deviation of this grid's angle from the directions perpendicular to the wind.
            current_grid.target_criteria.deviationOrthogonalWindDirection = calcAbweichungOptWindrichtung(angle);

            // Polygons are converted back to unscaled coordinates for display.
            current_grid.polyErschließung = clipperPolyToPointPoly(erschließungsSuppe);
            current_grid.polyVerlustFlaeche = clipperPolyToPointPoly(verlustFlacheSuppe);

            current_grid.testPolys = clipperPolyToPointPoly(solutionNichtErschließbarVollstaendig);

            return current_grid;
        }

        /// <summary>
        /// Sums a strip area over the grid: each lane of the first and the last row adds 11 × its
        /// length, and each lane of the other rows adds its length times the spacing to the next
        /// row, capped at 22. A grid with one row counts that row twice.
        /// </summary>
        public double calc_development_area(List<List<OwnLine2D>> grid)
        {
            double a_sum = 0;
            double length = 0;
            // Length of each first-row lane from its end points.
            for (int j = 0; j < grid[0].Count; j++)
            {
                length = Math.Sqrt(Math.Pow(grid[0][j].Points[0].Point.X - grid[0][j].Points[1].Point.X, 2) + Math.Pow(grid[0][j].Points[0].Point.Y - grid[0][j].Points[1].Point.Y, 2));
                a_sum = a_sum + (11 * length);
            }

            for (int j = 0; j < grid[grid.Count - 1].Count; j++)
            {
                length = Math.Sqrt(Math.Pow(grid[grid.Count - 1][j].Points[0].Point.X - grid[grid.Count - 1][j].Points[1].Point.X, 2) + Math.Pow(grid[grid.Count - 1][j].Points[0].Point.Y - grid[grid.Count - 1][j].Points[1].Point.Y, 2));
                a_sum = a_sum + (11 * length);
            }

            // Every row except the last uses the spacing to the following row.
            for (int i = 0; i < grid.Count - 1; i++)
            {
                for (int j = 0; j < grid[i].Count; j++)
                {
                    double aLen = grid[i][j].Line.Length;
                    // Perpendicular distance from the next row's first point to this lane's line,
                    // not limited to the lane's extent.
                    double bLen = grid[i][j].Line.LineTo(grid[i + 1][0].Points[0].Point, false).Length;     // Abstand Gasse-orthogonal der n+1-ten Gasse zu einem Schnittpunkt der n-ten Gasse
                    // Each lane contributes at most 22 units of spacing.
                    a_sum = a_sum + aLen * Math.Min(bLen, 22);

                }
            }
            return a_sum;
        }

        /// <summary>
        /// True when at least one lane, clipped as an open two-point path against the polygon,
        /// leaves a piece inside it.
        /// </summary>
        bool keepDevelopPolyAlleys(List<ClipperLib.IntPoint> developPoly, List<List<OwnLine2D>> harvesterWays)
        {
            foreach (var harvester in harvesterWays)
            {
                foreach (var sub in harvester)
                {
                    ClipperLib.Clipper c = new ClipperLib.Clipper();
                    ClipperLib.PolyTree t = new ClipperLib.PolyTree();

                    List<ClipperLib.IntPoint> holePoints = new List<ClipperLib.IntPoint>();
                    holePoints.Add(new ClipperLib.IntPoint(sub.Line.StartPoint.X * scaleForPolyCalc, sub.Line.StartPoint.Y * scaleForPolyCalc));
                    holePoints.Add(new ClipperLib.IntPoint(sub.Line.EndPoint.X * scaleForPolyCalc, sub.Line.EndPoint.Y * scaleForPolyCalc));

                    // Open paths return their clip result only through a PolyTree, so the result
                    // is collected there instead of in a path list.
                    c.AddPath(holePoints, PolyType.ptSubject, false);
                    c.AddPath(developPoly, PolyType.ptClip, true);
                    c.Execute(ClipType.ctIntersection, t, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                    // Any child in the tree means some part of the lane lies inside.
                    if (t.ChildCount > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when any forest road, any contour run with a transport distance or any forwarder
        /// way passes through the polygon; roads and ways are tested whatever their first point's
        /// distance.
        /// </summary>
        bool keepDevelopPolyWaysWithTransportDistance(List<ClipperLib.IntPoint> developPoly)
        {
            foreach (var harvester in input.ForestRoads)
            {

                ClipperLib.Clipper c = new ClipperLib.Clipper();
                ClipperLib.PolyTree t = new ClipperLib.PolyTree();

                List<ClipperLib.IntPoint> holePoints = new List<ClipperLib.IntPoint>();
                foreach (WayPoint point in harvester.Points)
                {
                    holePoints.Add(new ClipperLib.IntPoint(point.X * scaleForPolyCalc, point.Y * scaleForPolyCalc));
                }

                c.AddPath(holePoints, PolyType.ptSubject, false);
                c.AddPath(developPoly, PolyType.ptClip, true);
                c.Execute(ClipType.ctIntersection, t, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                if (t.ChildCount > 0)
                {
                    return true;
                }
            }
            // Contour runs are the ones collected in preparePoly.
            foreach (WayPoint[] harvester in waysWithTransportDistanceAtContour)
            {

                ClipperLib.Clipper c = new ClipperLib.Clipper();
                ClipperLib.PolyTree t = new ClipperLib.PolyTree();

                List<ClipperLib.IntPoint> holePoints = new List<ClipperLib.IntPoint>();
                foreach (WayPoint point in harvester)
                {
                    holePoints.Add(new ClipperLib.IntPoint(point.X * scaleForPolyCalc, point.Y * scaleForPolyCalc));
                }

                c.AddPath(holePoints, PolyType.ptSubject, false);
                c.AddPath(developPoly, PolyType.ptClip, true);
                c.Execute(ClipType.ctIntersection, t, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                if (t.ChildCount > 0)
                {
                    return true;
                }
            }

            // Forwarder ways are checked last; the first hit ends the search.
            foreach (var harvester in input.ForwarderWays)
            {

                ClipperLib.Clipper c = new ClipperLib.Clipper();
                ClipperLib.PolyTree t = new ClipperLib.PolyTree();

                List<ClipperLib.IntPoint> holePoints = new List<ClipperLib.IntPoint>();
                foreach (WayPoint point in harvester.Points)
                {
                    holePoints.Add(new ClipperLib.IntPoint(point.X * scaleForPolyCalc, point.Y * scaleForPolyCalc));
                }

                c.AddPath(holePoints, PolyType.ptSubject, false);
                c.AddPath(developPoly, PolyType.ptClip, true);
                c.Execute(ClipType.ctIntersection, t, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                if (t.ChildCount > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when an unconnected way inside the area passes through the polygon.
        /// </summary>
        bool keepDevelopPolyWaysWithoutTransportDistanceInArea(List<ClipperLib.IntPoint> developPoly)
        {
            foreach (WayPoint[] harvester in unconnectedWays.waysInsideArea)
            {

                ClipperLib.Clipper c = new ClipperLib.Clipper();
                ClipperLib.PolyTree t = new ClipperLib.PolyTree();

                List<ClipperLib.IntPoint> holePoints = new List<ClipperLib.IntPoint>();
                for (int i = 0; i < harvester.Length; i++)
                {
                    holePoints.Add(new ClipperLib.IntPoint(harvester[i].X * scaleForPolyCalc, harvester[i].Y * scaleForPolyCalc));
                }

                c.AddPath(holePoints, PolyType.ptSubject, false);
                c.AddPath(developPoly, PolyType.ptClip, true);
                c.Execute(ClipType.ctIntersection, t, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                if (t.ChildCount > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when an unconnected contour run passes through the polygon.
        /// </summary>
        bool keepDevelopPolyWaysWithoutTransportAtContour(List<ClipperLib.IntPoint> developPoly, List<List<OwnLine2D>> harvesterWays)
        {
            foreach (var harvester in unconnectedWays.waysAtContour)
            {

                ClipperLib.Clipper c = new ClipperLib.Clipper();
                ClipperLib.PolyTree t = new ClipperLib.PolyTree();

                List<ClipperLib.IntPoint> holePoints = new List<ClipperLib.IntPoint>();
                for (int i = 0; i < harvester.Length; i++)
                {
                    holePoints.Add(new ClipperLib.IntPoint(harvester[i].X * scaleForPolyCalc, harvester[i].Y * scaleForPolyCalc));
                }

                c.AddPath(holePoints, PolyType.ptSubject, false);
                c.AddPath(developPoly, PolyType.ptClip, true);
                c.Execute(ClipType.ctIntersection, t, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                if (t.ChildCount > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mean of all points except the last, which is assumed to repeat the first. Example:
        /// (0,0), (2,0), (2,2), (0,2), (0,0) give (1,1). This is the vertex mean, not the area
        /// centroid.
        /// </summary>
        public Point get_centerpoint(WayPoint[] points)
        {
            Point centerpoint = new Point
            {
                X = 0,
                Y = 0
            };
            // Skipping the last point keeps the closing duplicate from being counted twice.
            for (int i = 0; i < points.Length - 1; i++)
            {
                centerpoint.X = centerpoint.X + points[i].X;
                centerpoint.Y = centerpoint.Y + points[i].Y;
            }
            // Divides by the same count of points that were summed.
            centerpoint.X = centerpoint.X / (points.Length - 1);
            centerpoint.Y = centerpoint.Y / (points.Length - 1);

            return centerpoint;
        }

        /// <summary>
        /// Shoelace area of a point polygon, taken relative to its vertex mean; a polygon whose end
        /// is more than 1 unit from its start gets its first point appended to the caller's list.
        /// </summary>
        public double calc_area_size_of_polygon(List<Point> polygon)
        {
            // Closes the ring when the gap between start and end exceeds 1 unit.
            if (approx_point(polygon[0].X, polygon[0].Y, polygon[polygon.Count - 1].X, polygon[polygon.Count - 1].Y, 1) == false)
            {
                polygon.Add(polygon[0]);
            }
            //-- zur Sicherheit die Konturschwerpunktbestimmung erneut druchführen
            Point konturschwerpunkt = new Point
            {
                X = 0,
                Y = 0
            };
            for (int i = 0; i < polygon.Count - 1; i++)
            {
                konturschwerpunkt.X = konturschwerpunkt.X + polygon[i].X;
                konturschwerpunkt.Y = konturschwerpunkt.Y + polygon[i].Y;
            }
            konturschwerpunkt.X = konturschwerpunkt.X / (polygon.Count - 1);
            konturschwerpunkt.Y = konturschwerpunkt.Y / (polygon.Count - 1);

            // For a closed ring the shoelace sum is the same around any reference point, so the
            // mean only keeps the numbers small.
            double erg = 0;
            for (int i = 0; i < polygon.Count - 1; i++)
            {
                Point point_1_in_Dreieck = new Point
                {
                    X = polygon[i].X - konturschwerpunkt.X,
                    Y = polygon[i].Y - konturschwerpunkt.Y
                };
                Point point_2_in_Dreieck = new Point
                {
                    X = polygon[i + 1].X - konturschwerpunkt.X,
                    Y = polygon[i + 1].Y - konturschwerpunkt.Y
                };
                // Twice the signed area of the triangle between the reference point and this edge.
                double d = point_1_in_Dreieck.X * point_2_in_Dreieck.Y - point_2_in_Dreieck.X * point_1_in_Dreieck.Y;
                erg = erg + d;
            }
            erg = Math.Abs(erg) / 2;
            return erg;
        }

        /// <summary>
        /// Shoelace area of a MathNet polygon, wrapping from the last vertex to the first by the
        /// modulo index.
        /// </summary>
        public double calc_area_size_of_polygon2(Polygon2D polygon2D)
        {
            List<Point2D> polygon = polygon2D.Vertices.ToList();
            //-- zur Sicherheit die Konturschwerpunktbestimmung erneut druchführen
            Point konturschwerpunkt = new Point
            {
                X = 0,
                Y = 0
            };
            for (int i = 0; i < polygon.Count; i++)
            {
                konturschwerpunkt.X = konturschwerpunkt.X + polygon[i].X;
                konturschwerpunkt.Y = konturschwerpunkt.Y + polygon[i].Y;
            }
            // The reference point does not affect the result, since the shoelace sum over a closed
            // ring does not change when every point is shifted.
            konturschwerpunkt.X = konturschwerpunkt.X / (polygon.Count - 1);
            konturschwerpunkt.Y = konturschwerpunkt.Y / (polygon.Count - 1);

            double erg = 0;
            // Example: square (0,0), (2,0), (2,2), (0,2) gives an absolute sum of 8, halved to 4.
            for (int i = 0; i < polygon.Count; i++)
            {
                Point point_1_in_Dreieck = new Point
                {
                    X = polygon[i].X - konturschwerpunkt.X,
                    Y = polygon[i].Y - konturschwerpunkt.Y
                };
                Point point_2_in_Dreieck = new Point
                {
                    X = polygon[(i + 1) % polygon.Count].X - konturschwerpunkt.X,
                    Y = polygon[(i + 1) % polygon.Count].Y - konturschwerpunkt.Y
                };
                double d = point_1_in_Dreieck.X * point_2_in_Dreieck.Y - point_2_in_Dreieck.X * point_1_in_Dreieck.Y;
                erg = erg + d;
            }
            erg = Math.Abs(erg) / 2;
            return erg;
        }


        /// <summary>
        /// Shoelace area over the first points of a segment list; appends the first segment to the
        /// caller's list when the last start is more than 1 unit from the first.
        /// </summary>
        public double calc_area_size_of_polygon3(List<OwnLine2D> polygon)
        {
            // Compares the start points of the first and last segment to decide whether the ring
            // is closed.
            if (approx_point(polygon[0].Points[0].Point.X, polygon[0].Points[0].Point.Y, polygon[polygon.Count - 1].Points[0].Point.X, polygon[polygon.Count - 1].Points[0].Point.Y, 1) == false)
            {
                polygon.Add(polygon[0]);
            }
            //-- zur Sicherheit die Konturschwerpunktbestimmung erneut druchführen
            Point konturschwerpunkt = new Point
            {
                X = 0,
                Y = 0
            };
            for (int i = 0; i < polygon.Count - 1; i++)
            {
                konturschwerpunkt.X = konturschwerpunkt.X + polygon[i].Points[0].Point.X;
                konturschwerpunkt.Y = konturschwerpunkt.Y + polygon[i].Points[0].Point.Y;
            }
            konturschwerpunkt.X = konturschwerpunkt.X / (polygon.Count - 1);
            konturschwerpunkt.Y = konturschwerpunkt.Y / (polygon.Count - 1);

            double erg = 0;
            for (int i = 0; i < polygon.Count - 1; i++)
            {
                Point point_1_in_Dreieck = new Point
                {
                    X = polygon[i].Points[0].Point.X - konturschwerpunkt.X,
                    Y = polygon[i].Points[0].Point.Y - konturschwerpunkt.Y
                };
                Point point_2_in_Dreieck = new Point
                {
                    X = polygon[i + 1].Points[0].Point.X - konturschwerpunkt.X,
                    Y = polygon[i + 1].Points[0].Point.Y - konturschwerpunkt.Y
                };
                double d = point_1_in_Dreieck.X * point_2_in_Dreieck.Y - point_2_in_Dreieck.X * point_1_in_Dreieck.Y;
                erg = erg + d;
            }
            erg = Math.Abs(erg) / 2;
            return erg;
        }

        /// <summary>
        /// One typed point per way point, copying position, type and transport distance.
        /// </summary>
        public OwnPoint2D[] create_point2D_array_from_areapoints(WayPoint[] points)
        {
            OwnPoint2D[] point_2D_array = new OwnPoint2D[points.Length];
            for (int i = 0; i < point_2D_array.Length; i++)
            {
                point_2D_array[i] = new OwnPoint2D
                {
                    Point = new Point2D(points[i].X, points[i].Y),
                    Type = points[i].Type,
                    transportDistance = points[i].Transport_Distance
                };
            }

            return point_2D_array;
        }

        /// <summary>
        /// Segments between consecutive points; zero-length pairs are skipped, and a single point
        /// gives an empty array.
        /// </summary>
        public OwnLine2D[] create_line2D_array(OwnPoint2D[] points)
        {
            List<OwnLine2D> line_2D_array = new List<OwnLine2D>();
            if (points.Length != 0)
            {
                // The last point ends the last segment; the ring is not closed back to the first
                // point here.
                for (int i = 0; i < points.Length - 1; i++)
                {
                    // Exactly equal points are skipped; nearly equal points still form a segment.
                    if (points[i].Point.DistanceTo(points[i + 1].Point) != 0)
                    {
                        line_2D_array.Add(new OwnLine2D(points[i], points[i + 1]));
                    }
                }
            }
            else
            {
                return new OwnLine2D[] { };
            }

            return line_2D_array.ToArray();
        }
        /// <summary>
        /// Segments between consecutive way points, typed by their first point. Pairs closer than
        /// 1e-12 are skipped unless their types differ; then a segment is still added.
        /// </summary>
        public static OwnLine2D[] create_OwnLine2D_for_areapoints(WayPoint[] points)
        {
            List<OwnLine2D> listOfLines = new List<OwnLine2D>();
            for (int i = 0; i < points.Length - 1; i++)
            {
                OwnLine2D line;
                // Distances of 1e-12 or more form a normal segment.
                if (points[i].distance(points[i + 1]) >= 1e-12)
                {
                    OwnPoint2D point1 = new OwnPoint2D
                    {
                        Point = new Point2D(points[i].X, points[i].Y),
                        Type = points[i].Type,
                        transportDistance = points[i].Transport_Distance
                    };
                    OwnPoint2D point2 = new OwnPoint2D
                    {
                        Point = new Point2D(points[i + 1].X, points[i + 1].Y),
                        Type = points[i + 1].Type,
                        transportDistance = points[i + 1].Transport_Distance
                    };
                    line = new OwnLine2D
                    {
                        Line = new Line2D(point1.Point, point2.Point),
                        Points = new OwnPoint2D[] { point1, point2 },
                        Type = point1.Type
                    };
                    listOfLines.Add(line);
                }
                else
                {
                    // Coincident points with the same type add nothing.
                    if (points[i].Type != points[i + 1].Type)
                    {
                        // Adding negative infinity moves this first point to negative infinity in
                        // both coordinates, while the type and transport distance are kept.
                        OwnPoint2D point1 = new OwnPoint2D
                        {
                            Point = new Point2D(points[i].X + double.NegativeInfinity, points[i].Y + double.NegativeInfinity),
                            Type = points[i].Type,
                            transportDistance = points[i].Transport_Distance
                        };
                        OwnPoint2D point2 = new OwnPoint2D
                        {
                            Point = new Point2D(points[i + 1].X, points[i + 1].Y),
                            Type = points[i + 1].Type,
                            transportDistance = points[i + 1].Transport_Distance
                        };
                        line = new OwnLine2D
                        {
                            Line = new Line2D(point1.Point, point2.Point),
                            Points = new OwnPoint2D[] { point1, point2 },
                            Type = point1.Type
                        };
                        listOfLines.Add(line);
                    }

                }

            }

            return listOfLines.ToArray();
        }

        /// <summary>
        /// Segment arrays per forest road via create_line2D_array, so zero-length pairs are
        /// dropped; no roads give an empty outer array.
        /// </summary>
        public OwnLine2D[][] create_OwnLine2D_for_points()
        {
            if (input.ForestRoads.Length != 0)
            {
                OwnLine2D[][] line_2D_array = new OwnLine2D[input.ForestRoads.Length][];
                for (int i = 0; i < input.ForestRoads.Length; i++)
                {
                    OwnPoint2D[] points = create_point2D_array_from_areapoints(input.ForestRoads[i].Points.ToArray());
                    line_2D_array[i] = create_line2D_array(points);
                }
                return line_2D_array;
            }
            else
            {
                return new OwnLine2D[][] { };
            }
        }
        /// <summary>
        /// Polygon from the points in order; an empty array returns null.
        /// </summary>
        public Polygon2D create_poly(OwnPoint2D[] points)
        {
            if (points.Length == 0)
            {
                return null;
            }

            Point2D[] point_2D_array = new Point2D[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                point_2D_array[i] = points[i].Point;
            }

            return new Polygon2D(point_2D_array);
        }


        /// <summary>
        /// Sorts the cuts along the ray: by X, or by Y when the first two cuts share X rounded to 4
        /// decimals, i.e. for a vertical ray. At least two cuts are required.
        /// </summary>
        public List<OwnPoint2D> sort_points_on_line(List<OwnPoint2D> points)
        {
            // Example: cuts at x = 5.00001 and 5.00002 round to the same value, so the list is
            // sorted by Y.
            if (Math.Round(points[0].Point.X, 4) != Math.Round(points[1].Point.X, 4))
            {
                points.Sort(delegate (OwnPoint2D x, OwnPoint2D y) { return x.Point.X.CompareTo(y.Point.X); });
            }
            else
            {
                points.Sort(delegate (OwnPoint2D x, OwnPoint2D y) { return x.Point.Y.CompareTo(y.Point.Y); });
            }
            return points;
        }

        /// <summary>
        /// Direction in degrees from the first point to the second when xdiff is positive;
        /// otherwise 0. Example: (0,0) to (1,1) gives 45, and (0,0) to (1,−1) gives −45, normalized
        /// to 315.
        /// </summary>
        public double angleOfAlley(double x1, double y1, double x2, double y2)
        {
            double angleResult = 0;
            double ydiff = y2 - y1;
            double xdiff = x2 - x1;

            // ydiff / MaxValue is infinite only when ydiff itself is infinite.
            if (!Double.IsInfinity(ydiff / Double.MaxValue))
            {
                // Leftward and vertical directions stay at 0.
                if (xdiff > 0)
                {
                    angleResult = normalize_angle(Math.Atan(ydiff / xdiff) / Math.PI * 180);
                }
            }

            return angleResult;
        }
        /// <summary>
        /// Intersects two angle ranges, either of which may wrap through 0/360 (min &gt; max).
        /// Returns null for a null input or no overlap. Example: normal [10,100] and [50,200] give
        /// [50,100]; two wrapping ranges [300,60] and [330,30] give [330,30].
        /// </summary>
        public Gasse20.Model.Range permissible_angle_range(Gasse20.Model.Range a, Gasse20.Model.Range b)
        {
            if (a is null || b is null)
            {
                return null;
            }
            Gasse20.Model.Range c = new Gasse20.Model.Range();
            // Handles both ranges wrapping, or both normal and overlapping; taking the larger min
            // and the smaller max yields the common part in both cases.
            if ((a.min > a.max && b.min > b.max) || (a.min < a.max && b.min < b.max && a.max >= b.min && b.max >= a.min))
            {
                c.max = Math.Min(a.max, b.max);
                c.min = Math.Max(a.min, b.min);
            }
            else if (a.min > a.max)
            {
                // a wraps and b is normal: overlap on a's low side, e.g. a [300,60] and b [30,120]
                // give [30,60].
                if (a.max >= b.min)
                {
                    c.max = Math.Min(a.max, b.max);
                    c.min = b.min;
                }
                else if (b.max >= a.min)
                {
                    c.max = b.max;
                    c.min = Math.Max(a.min, b.min);
                }
                else
                {
                    return null;
                }


            }
            else if (b.min > b.max)
            {
                if (b.max >= a.min)
                {
                    c.max = Math.Min(a.max, b.max);
                    c.min = a.min;
                }
                else if (a.max >= b.min)
                {
                    c.max = a.max;
                    c.min = Math.Max(a.min, b.min);
                }

                else
                {
                    return null;
                }

            }
            else if (a.max == a.min)
            {
                // a is a single angle: it is kept when it lies strictly inside b, or equals b when
                // b is a single angle too.
                if ((b.min > b.max && (a.max < b.max || a.max > b.min))
                    || (b.min < b.max && a.max < b.max && a.max > b.min)
                    || (b.min == b.max && a.max == b.min))
                {
                    c.max = a.max;
                    c.min = a.max;
                }
                else
                {
                    return null;
                }
            }
            else if (b.max == b.min)
            {
                if ((a.min > a.max && (b.max < a.max || b.max > a.min))
                 || (a.min < a.max && b.max < a.max && b.max > a.min))
                {
                    c.max = b.max;
                    c.min = b.max;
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
            return c;
        }

        /// <summary>
        /// Returns the two permissible ranges for wind, from wind + 67.5 to wind + 135 and the same
        /// range turned by 180°. Example: wind 0 gives [67.5,135] and [247.5,315].
        /// </summary>
        public Gasse20.Model.Range[] angle_wind(double wind_direction)
        {
            //berechnet die 90 Grad Winkelbereiche senkrecht zur Windrichtung als zulässige Winkelbereiche für die Gassenerzeugung
            Gasse20.Model.Range[] angle = new Gasse20.Model.Range[2];
            // Both ends are normalized into (0, 360].
            angle[0] = new Gasse20.Model.Range(normalize_angle(wind_direction + 67.5), normalize_angle(wind_direction + 135));
            angle[1] = new Gasse20.Model.Range(normalize_angle(angle[0].min + 180), normalize_angle(angle[0].max + 180));

            return angle;
        }

        public double normalize_angle(double a)
        {
            //normiert den Winkel a auf den Bereich 0-360
            while (a <= 0)
            {
                // Example: −30 becomes 330, and 0 becomes 360.
                a = a + 360;
            }
            // Example: 400 becomes 40.
            if (a > 360)
            {
                a = a % 360;
            }
            return a;
        }

        /// <summary>
        /// Pairwise intersection of two range lists; returns null when either is null or when no
        /// pair overlaps.
        /// </summary>
        public Gasse20.Model.Range[] angle_intersection(Gasse20.Model.Range[] a, Gasse20.Model.Range[] b)
        {
            //bildet den Winkeldurchschnitt zweier Winkelarrays
            if (a == null || b == null)
            {
                return null;
            }
            List<Gasse20.Model.Range> c = new List<Gasse20.Model.Range>();
            // Every range of a is tested against every range of b, so the result can hold up to
            // a.Length × b.Length pieces.
            for (int i = 0; i < a.Length; i++)
            {
                for (int j = 0; j < b.Count(); j++)
                {
                    Gasse20.Model.Range temp = permissible_angle_range(a[i], b[j]);
                    if (!(temp is null))
                    {
                        c.Add(temp);
                    }
                }
            }

            // An empty result is returned as null, which getReadyToGenerateGrids treats as no
            // permissible angle.
            if (c.Count != 0)
            {
                return c.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Merges overlapping ranges in place: an earlier entry absorbs a later one, and the later
        /// entry is set to null. The same array object is returned.
        /// </summary>
        public Gasse20.Model.Range[] angle_connect(Gasse20.Model.Range[] b)
        {
            //vereinigt nebeneinander liegende Winkelbereiche des Winkelarrays b
            if (b.Length != 0 && b != null)
            {
                // a refers to the same array as b, so merges change the caller's array and its
                // Range objects.
                Gasse20.Model.Range[] a = b;
                for (int i = 0; i < a.Length - 1; i++)
                {
                    for (int j = a.Length - 1; j > i; j--)
                    {
                        if (a[i] is null || a[j] is null)
                        {
                            continue;
                        }
                        // Both normal: overlapping ranges join, e.g. [10,50] and [40,90] give
                        // [10,90].
                        if (a[i].min <= a[i].max && a[j].min <= a[j].max)
                        {
                            if (a[i].max >= a[j].min && a[j].max >= a[i].min)
                            {
                                a[i].min = Math.Min(a[i].min, a[j].min);
                                a[i].max = Math.Max(a[i].max, a[j].max);
                                a[j] = null;
                                continue;
                            }
                            if (a[j].max >= a[i].min && a[i].max >= a[j].min)
                            {
                                a[i].min = Math.Min(a[i].min, a[j].min);
                                a[i].max = Math.Max(a[i].max, a[j].max);
                                a[j] = null;
                                continue;
                            }
                        }

                        else if (a[i].min > a[i].max && a[j].min > a[j].max)
                        {
                            // Two wrapping ranges both contain 0 and are joined into one.
                            a[i].min = Math.Min(a[i].min, a[j].min);
                            a[i].max = Math.Max(a[i].max, a[j].max);
                            a[j] = null;
                            continue;
                        }
                        else if (a[i].min > a[i].max)
                        {
                            if (a[i].max >= a[j].min)
                            {
                                a[i].min = a[i].min;
                                a[i].max = Math.Max(a[i].max, a[j].max);
                                a[j] = null;
                                continue;
                            }
                            else if (a[j].max >= a[i].min)
                            {
                                a[i].min = Math.Min(a[i].min, a[j].min);
                                a[i].max = a[i].max;
                                a[j] = null;
                                continue;
                            }
                        }
                        else
                        {
                            if (a[j].max >= a[i].min)
                            {
                                a[i].min = a[j].min;
                                a[i].max = Math.Max(a[i].max, a[j].max);
                                a[j] = null;
                                continue;
                            }
                            else if (a[i].max >= a[j].min)
                            {
                                a[i].min = Math.Min(a[i].min, a[j].min);
                                a[i].max = a[j].max;
                                a[j] = null;
                                continue;
                            }
                        }
                    }
                }

                return b;
            }
            return null;
        }

        /// <summary>
        /// Folds ranges that are 180° apart into one, because a lane direction and its reverse are
        /// the same line. With several ranges, later ranges are turned by 180° in place and merged
        /// through angle_connect, and null entries are dropped. Example: [67.5,135] and [247.5,315]
        /// become [67.5,135].
        /// </summary>
        public Gasse20.Model.Range[] angle_lookalike(Gasse20.Model.Range[] a)
        {
            //fasst um 180° symmetrische Winkelbereiche zusammen
            if (a == null)
            {
                return null;
            }

            // A single range is not compared with itself; only the trimming below applies.
            if (a.Length > 1)
            {
                List<Gasse20.Model.Range> permissible = new List<Gasse20.Model.Range>();

                // sorted refers to the same array as a, so the turned ranges change the caller's
                // array.
                Gasse20.Model.Range[] sorted = a;
                for (int i = 0; i < a.Length - 1; i++)
                {
                    for (int j = a.Length - 1; j > i; j--)
                    {
                        // Turning is done before the overlap test, e.g. [247.5,315] becomes
                        // [67.5,135] and then matches the first range.
                        sorted[j].min = normalize_angle(a[j].min + 180);
                        sorted[j].max = normalize_angle(a[j].max + 180);
                        // Merging only runs when the turned range overlaps the earlier one.
                        if (!(permissible_angle_range(sorted[j], sorted[i]) is null))
                        {
                            sorted = angle_connect(sorted);
                        }
                    }
                }

                for (int j = 0; j < a.Length; j++)
                {
                    if (!(sorted[j] is null))
                    {
                        permissible.Add(sorted[j]);
                    }
                }

                return permissible.ToArray();
            }

            // A single range wider than 180° would visit each direction twice, so it is cut to
            // half a turn minus one step, e.g. [0,360] with increment 5 becomes [0,175].
            if ((a[0].max - a[0].min) > 180)
            {
                a[0].max = a[0].min + 180 - input.SettingParameter.angle_Increment;
            }
            return a;
        }
    }
}
