/*
 * Runs the preprocessing of a CalcData on a BackgroundWorker while this window shows progress and
 * an estimated remaining time through its VMVorverarbeitung DataContext. The worker validates the
 * input, optionally picks slope-obstacle files that cover the area contour, loads and clips them,
 * and merges them per angle. It then closes small gaps between obstacles, runs two preprocessing
 * steps and a precheck. Progress uses two ReportProgress calls: one carries the file count, and a
 * value of 1 is sent after each loaded file. A one-second DispatcherTimer turns those counts into
 * percent and seconds. On completion the results are stored in InputJustContour and
 * InputWithSurroundings, and the window closes itself.
 */
using ClipperLib;
using DatenBeispieleAnzeigen.ViewModels;
using Gasse20.Model;
using Gasse20.Preprocessing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DatenBeispieleAnzeigen.Windows
{
    /// <summary>
    /// Interaction logic for WindowVorverarbeitung.xaml
    /// </summary>
    public partial class WindowVorverarbeitung : Window
    {
        VMVorverarbeitung _status { get; set; }
        Stopwatch _stopwatchMilliSecTotal { get; set; }
        int _numberOfFiles { get; set; }
        int _finishedFiles { get; set; }
        /// <summary>
        /// Counter raised by update() on each per-file progress report. SecondlyRefresh compares it
        /// with _finishedFiles to detect that a new file has finished since the last tick.
        /// </summary>
        int _newFinishedFiles { get; set; }
        CalcData _inputWithSurroundings { get; set; }
        CalcData _inputJustContour { get; set; }

        /// <summary>
        /// View model taken from the window's DataContext after InitializeComponent. It receives
        /// ProgressPercent, RestzeitWertSekunden and the Finished flag.
        /// </summary>
        public VMVorverarbeitung Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public Stopwatch StopwatchMilliSecTotal
        {
            get { return _stopwatchMilliSecTotal; }
            set { _stopwatchMilliSecTotal = value; }
        }

        public int NumberOfFiles
        {
            get { return _numberOfFiles; }
            set { _numberOfFiles = value; }
        }

        public int FinishedFiles
        {
            get { return _finishedFiles; }
            set { _finishedFiles = value; }
        }

        //wurde von einem Thread abgeändert, daher keine Klammern
        public int newFinishedFiles
        {
            get { return _newFinishedFiles; }
            set { _newFinishedFiles = value; }
        }

        public CalcData InputWithSurroundings
        {
            get { return _inputWithSurroundings; }
            set { _inputWithSurroundings = value; }
        }

        public CalcData InputJustContour
        {
            get { return _inputJustContour; }
            set { _inputJustContour = value; }
        }

        /// <summary>
        /// Sets up the display, the refresh timer and the background worker, and starts the worker
        /// at once. The caller reads InputJustContour and InputWithSurroundings once the window has
        /// closed.
        /// </summary>
        public WindowVorverarbeitung(CalcData _RawCalcData, SlopeObstacleFiles[] slopeObstacleFiles)
        {
            NumberOfFiles = 0;
            FinishedFiles = 0;
            // BackgroundWorker passes a single object to DoWork, so the raw data and the file list
            // travel together as one tuple that bgw_process unpacks.
            Tuple<CalcData, SlopeObstacleFiles[]> argument = new Tuple<CalcData, SlopeObstacleFiles[]>(_RawCalcData, slopeObstacleFiles);
            InitializeComponent();
            // Cast only after InitializeComponent, because DataContext is read from the loaded
            // XAML.
            Status = (VMVorverarbeitung)DataContext;

            // One-second ticks drive SecondlyRefresh. Between file completions they count the
            // remaining-time display down by one second per tick.
            DispatcherTimer timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1)
            };
            timer.Tick += SecondlyRefresh;
            timer.Start();
            // Stops the timer when the window closes, including the Close() issued by
            // bgw_Finished, so no ticks run against a closed window.
            Closed += (sender, e) => timer.Stop();

            //Hintergrundabeiter
            BackgroundWorker bgw_preprocess = new BackgroundWorker { WorkerReportsProgress = true };
            // The three handlers are attached before RunWorkerAsync so that no progress or
            // completion event can be missed.
            bgw_preprocess.DoWork += new DoWorkEventHandler(bgw_process);
            bgw_preprocess.ProgressChanged += new ProgressChangedEventHandler(bgw_ProgressChanged);
            bgw_preprocess.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_Finished);


            //StartTime
            StopwatchMilliSecTotal = new Stopwatch();
            // Started just before the worker, so elapsed time covers the whole background run used
            // in the remaining-time estimate.
            StopwatchMilliSecTotal.Start();


            bgw_preprocess.RunWorkerAsync(argument);
        }

        //erneuert jede Sekunde die korrekte Anzeige des Inhaltes
        private void SecondlyRefresh(object sender, EventArgs e)
        {
            // After bgw_Finished sets Finished, the display is no longer changed.
            if (Status.Finished == false)
            {
                if (newFinishedFiles != FinishedFiles)
                {
                    FinishedFiles = newFinishedFiles;
                    // Whole seconds via integer division, e.g. 30999 ms gives 30.
                    long elapsedSec = StopwatchMilliSecTotal.ElapsedMilliseconds / 1000;
                    double progressPercent = FinishedFiles / (double)NumberOfFiles * 100;
                    // Linear extrapolation: the time per percent so far times the percent still
                    // open. Example: 30 s elapsed with 3 of 10 files gives 30 %, and 30 / 30 * 70
                    // = 70 s remaining.
                    long differenceSec = (long)((elapsedSec / progressPercent) * (100 - progressPercent));
                    Status.ProgressPercent = progressPercent;
                    Status.RestzeitWertSekunden = differenceSec;
                }
                else
                {
                    // No file has finished since the last tick, so the previous estimate is
                    // counted down by one second, stopping at zero.
                    if (Status.RestzeitWertSekunden > 0)
                    {
                        Status.RestzeitWertSekunden--;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. e.Result is false when the run stops early, or a tuple (just
        /// contour, with surroundings) on success. bgw_Finished tells these cases apart by type.
        /// </summary>
        private void bgw_process(object sender, DoWorkEventArgs e)
        {
            //Übernahme der Parameter
            var args = (Tuple<CalcData, SlopeObstacleFiles[]>)e.Argument;
            // The worker continues on the result of Clone() rather than on the caller's object.
            CalcData _rawCalcData = args.Item1.Clone();
            SlopeObstacleFiles[] selectedSlopeObstacleFiles = args.Item2;
            //PRECHECKS
            CheckFaultyCalcData _checkFaultyCalcData = new CheckFaultyCalcData(_rawCalcData);

            // First gate: CheckFaultyCalcData reports problems in the raw data. The user sees its
            // details, and the run ends with result false.
            if (!_checkFaultyCalcData.isCalcDataCorrect())
            {
                MessageBox.Show(_checkFaultyCalcData.getDetails(), "Fehler in den Daten festgestellt", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                e.Result = false;
                return;
            }

            // Einlesen der Height_Obstacle Maps
            SlopeObstacleAreasPerDirection[] AllSlopeObstaclesPerDirection = new SlopeObstacleAreasPerDirection[0];
            // A null or empty file list skips obstacle loading, leaving
            // AllSlopeObstaclesPerDirection as the empty array.
            if (selectedSlopeObstacleFiles != null)
            {
                if (selectedSlopeObstacleFiles.Length > 0)
                {
                    // Item2 false means the user chose to stop. A null return means the user chose
                    // to continue without height obstacles.
                    Tuple<SlopeObstacleFiles[], bool> selectedMaps = selectionOfSlopeObstacleData(selectedSlopeObstacleFiles, _rawCalcData.Area.Points);
                    // The null check keeps the "continue without obstacles" case out of this
                    // branch and sends it to the else branch with no maps.
                    if (selectedMaps != null && selectedMaps.Item2 == false)
                    {
                        //nicht mit den Daten fortfahren
                        e.Result = false;
                        return;
                    }
                    else
                    {
                        // selectedMaps is null when the user chose to continue without obstacles,
                        // so selectedMapsOnly becomes null and nothing is loaded.
                        SlopeObstacleFiles[] selectedMapsOnly = selectedMaps?.Item1;
                        // The first progress report sends the file count, which
                        // bgw_ProgressChanged stores in NumberOfFiles. loadAndPrecalculatePolys
                        // then sends 1 per file.
                        if (selectedMapsOnly != null)
                        {
                            ((BackgroundWorker)sender).ReportProgress(selectedMapsOnly.Length);
                            // Obstacles are clipped against the raw area contour here, before the
                            // CalcData preprocessing steps below run.
                            AllSlopeObstaclesPerDirection = loadAndPrecalculatePolys(selectedMapsOnly, _rawCalcData.Area.Points, (BackgroundWorker)sender);
                        }
                    }
                }
            }

            //PREPROCESSING
            CalcData inputWithSurroundings = PreprocessingCalcDataStep1(_rawCalcData);
            // Step 2 works on the step 1 result. Both are returned: the step 1 result as
            // InputWithSurroundings, the step 2 result as InputJustContour.
            CalcData inputJustContour = PreprocessingCalcDataStep2(inputWithSurroundings);
            // Only the contour-only data receives the obstacle areas; the surroundings data keeps
            // whatever DirObstacleArea it already had.
            inputJustContour.DirObstacleArea = AllSlopeObstaclesPerDirection;
            //PRECHECK
            Precheck checkData = new Precheck(inputJustContour);
            // Second gate, after preprocessing. It is run on the contour-only data that already
            // carries the obstacles.
            if (!checkData.Alright)
            {
                MessageBox.Show(checkData.Details, "Precheck hat Auffälligkeit festgesstellt", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                e.Result = false;
                return;
            }

            Thread.Sleep(1);
            // Item1 is the contour-only data and Item2 the data with surroundings; bgw_Finished
            // reads them in this order.
            e.Result = new Tuple<CalcData, CalcData>(inputJustContour, inputWithSurroundings);
        }

        /// <summary>
        /// Runs on the UI thread. ProgressPercentage is used as a message code rather than a
        /// percentage: 1 means one file finished, any other value is the total number of files.
        /// </summary>
        void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                update();
            }
            else
            {
                NumberOfFiles = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Runs after the worker ends by returning, by returning false, or by throwing. Only a
        /// tuple result fills the two output properties, and the window closes in every case.
        /// </summary>
        void bgw_Finished(object sender, RunWorkerCompletedEventArgs e)
        {
            //status update
            Status.Finished = true;
            // An exception from bgw_process arrives here as e.Error and is only shown to the user.
            // The outputs stay unset.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Fehler bei der Vorverarbeitung", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (e.Result is Tuple<CalcData, CalcData>)
            {
                //ggf. an den "parent" übergeben, dass dies hier gut gegangen ist.
                Tuple<CalcData, CalcData> result = (Tuple<CalcData, CalcData>)e.Result;
                InputJustContour = result.Item1;
                InputWithSurroundings = result.Item2;
            }

            // Closing also fires the Closed handler that stops the refresh timer.
            Close();
        }

        void update()
        {
            newFinishedFiles++;
        }

        /// <summary>
        /// Checks that the obstacle files cover every 2000×2000 tile of the contour's bounding box,
        /// with 180 files per tile. If anything is missing, the user is asked whether to continue.
        /// Returns null for "continue without obstacles", (files, false) for "stop", and (all
        /// matching files, true) when no problem was found.
        /// </summary>
        private Tuple<SlopeObstacleFiles[], bool> selectionOfSlopeObstacleData(SlopeObstacleFiles[] slopeObstacleFiles, WayPoint[] areaContourPoints)
        {
            // areaContourPoints must hold at least one point, because the bounding box starts from
            // index 0.
            List<SlopeObstacleFiles> selectedFiles = new List<SlopeObstacleFiles>();
            bool alright = true;

            //large bounding box
            double xMinInContour = areaContourPoints[0].X;
            double yMinInContour = areaContourPoints[0].Y;
            double xMaxInContour = areaContourPoints[0].X;
            double yMaxInContour = areaContourPoints[0].Y;
            foreach (WayPoint item in areaContourPoints)
            {
                if (item.X > xMaxInContour)
                {
                    xMaxInContour = item.X;
                }
                if (item.Y > yMaxInContour)
                {
                    yMaxInContour = item.Y;
                }
                if (item.X < xMinInContour)
                {
                    xMinInContour = item.X;
                }
                if (item.Y < yMinInContour)
                {
                    yMinInContour = item.Y;
                }
            }
            // Snaps the box outward to a grid of even thousands. For the minimum: 3500 → 3 → 3 - 1
            // = 2 → 2000.
            int maskStartX = (int)xMinInContour / 1000;
            maskStartX = maskStartX - (maskStartX % 2);
            maskStartX = maskStartX * 1000;
            int maskStartY = (int)yMinInContour / 1000;
            maskStartY = maskStartY - (maskStartY % 2);
            maskStartY = maskStartY * 1000;
            // For the maximum the value is rounded up, then up again to an even number: 4300 →
            // ceil 4.3 = 5 → 5 + 1 = 6 → 6000. 7200 → 8 stays 8000.
            int maskEndX = (int)Math.Ceiling(xMaxInContour / 1000);
            maskEndX = maskEndX + (maskEndX % 2);
            maskEndX = maskEndX * 1000;
            int maskEndY = (int)Math.Ceiling(yMaxInContour / 1000);
            maskEndY = maskEndY + (maskEndY % 2);
            maskEndY = maskEndY * 1000;

            string filesCheck = "";
            // Walks the tiles by their lower-left corner. Example: x from 2000 to 6000 (exclusive)
            // visits 2000 and 4000, and each tile spans 2000 units.
            for (int x = maskStartX; x < maskEndX; x = x + 2000)
            {
                for (int y = maskStartY; y < maskEndY; y = y + 2000)
                {
                    //die 180 files für x und y finden
                    List<SlopeObstacleFiles> selectedFilesForDatasets = new List<SlopeObstacleFiles>();
                    // A file belongs to a tile only if its ExtentionFrom matches the tile corner
                    // exactly.
                    foreach (SlopeObstacleFiles item in slopeObstacleFiles)
                    {
                        if (item.ExtentionFrom.X == x && item.ExtentionFrom.Y == y)
                        {
                            selectedFilesForDatasets.Add(item);
                        }
                    }
                    // Any count that is not a multiple of 180 is reported as incomplete. A count
                    // of 0 passes that test (0 % 180 == 0) and is caught by the next branch as not
                    // found. Only 180, 360 and so on are accepted.
                    if (selectedFilesForDatasets.Count % 180 != 0)
                    {
                        filesCheck += "Für das Areal, das die Koordinaten " + (x / 1000) + "_" + (y / 1000) + " im Namen enthält, sind nicht alle Daten für alle Richtungen enthalten\n";
                    }
                    else if (selectedFilesForDatasets.Count == 0)
                    {
                        filesCheck += "Die Dateien, die die Koordinaten " + (x / 1000) + "_" + (y / 1000) + " im Namen enthalten, konnten nicht gefunden werden\n";
                    }
                    else
                    {
                        selectedFiles.AddRange(selectedFilesForDatasets);
                    }
                }
            }

            // All tile problems are collected first, so the user sees a single dialog listing
            // every affected tile.
            if (filesCheck != "")
            {
                if (MessageBox.Show("Möchten Sie ohne Höhenhindernisse \ndie Gassennetzgenerierung fortsetzen?\n\n" + filesCheck, "Daten fehlen", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // Yes means continue without height obstacles. The null return tells
                    // bgw_process to load nothing.
                    return null;
                }
                else
                {
                    // No means stop. Files found for the other tiles are still returned, but with
                    // false, so bgw_process aborts.
                    alright = false;
                }
            }

            return new Tuple<SlopeObstacleFiles[], bool>(selectedFiles.ToArray(), alright);
        }

        /// <summary>
        /// Loads each selected JSON file, keeps only the obstacle parts inside the area contour,
        /// and merges files of the same Angle into one entry. It reports 1 per file and finally
        /// closes small gaps per direction.
        /// </summary>
        private SlopeObstacleAreasPerDirection[] loadAndPrecalculatePolys(SlopeObstacleFiles[] selectedMaps, WayPoint[] areaContourPoints, BackgroundWorker bgw)
        {
            //large bounding box
            double xMinInContour = areaContourPoints[0].X;
            double xMaxInContour = xMinInContour;
            double yMinInContour = areaContourPoints[0].Y;
            double yMaxInContour = yMinInContour;
            // The else-if is enough because min and max start at the same point, so a value below
            // the minimum can never also be above the maximum.
            foreach (WayPoint item in areaContourPoints)
            {
                if (item.X < xMinInContour)
                {
                    xMinInContour = item.X;
                }
                else if (item.X > xMaxInContour)
                {
                    xMaxInContour = item.X;
                }
                if (item.Y < yMinInContour)
                {
                    yMinInContour = item.Y;
                }
                else if (item.Y > yMaxInContour)
                {
                    yMaxInContour = item.Y;
                }
            }

            //0.   Convert contour to clipper poly
            List<SlopeObstacleAreasPerDirection> AllSlopeObstaclesPerDirection = new List<SlopeObstacleAreasPerDirection>();
            // Converted once with factor 1000 and reused as the clip subject for every file.
            List<IntPoint> areaContourClipperPoints = convertPolyToIntPointList(areaContourPoints, 1000);
            for (int i = 0; i < selectedMaps.Length; i++)
            {
                //1.    Load JSON
                string json = File.ReadAllText(selectedMaps[i].FilePath);
                // Each file deserializes into one direction entry with an Angle and its Obstacles.
                SlopeObstacleAreasPerDirection newSlopeObstacle = JsonConvert.DeserializeObject<SlopeObstacleAreasPerDirection>(json);

                //2.    cut off Obstacles that don't have to be considered 
                newSlopeObstacle.Obstacles = getIntersectedPartOfObstaclePolyWithAreaContour(newSlopeObstacle.Obstacles, areaContourClipperPoints, xMinInContour, xMaxInContour, yMinInContour, yMaxInContour);

                //3.    concatenate if angle is same as in another area
                bool concatenated = false;
                // Tiles with the same angle are merged by exact equality of Angle. Existing
                // obstacles come first, then the new ones. Without a match, the file becomes a new
                // direction entry.
                for (int j = 0; j < AllSlopeObstaclesPerDirection.Count; j++)
                {
                    if (AllSlopeObstaclesPerDirection[j].Angle == newSlopeObstacle.Angle)
                    {
                        List<SlopeObstacleArea> obstaclesFromPresent = new List<SlopeObstacleArea>();
                        //first, add the ones that are present
                        obstaclesFromPresent.AddRange(AllSlopeObstaclesPerDirection[j].Obstacles);
                        //second add the new ones
                        obstaclesFromPresent.AddRange(newSlopeObstacle.Obstacles);
                        AllSlopeObstaclesPerDirection[j].Obstacles = obstaclesFromPresent.ToArray();
                        concatenated = true;
                        break;
                    }
                }
                if (!concatenated)
                {
                    AllSlopeObstaclesPerDirection.Add(newSlopeObstacle);
                }
                // Value 1 is the per-file code that bgw_ProgressChanged turns into update().
                bgw.ReportProgress(1);
            }

            // Runs once after all files are merged, so obstacles from neighbouring tiles of one
            // direction are closed together.
            closingObstacles(AllSlopeObstaclesPerDirection);

            //LIST zu ARRAY
            return AllSlopeObstaclesPerDirection.ToArray();
        }

        /// <summary>
        /// Intersects every obstacle that overlaps the contour's bounding box with the area contour
        /// (coordinates scaled by 1000, even-odd filling). Each resulting piece becomes a new
        /// SlopeObstacleArea with the clipped holes whose first point lies inside it. Obstacles
        /// with no intersection are dropped.
        /// </summary>
        private SlopeObstacleArea[] getIntersectedPartOfObstaclePolyWithAreaContour(SlopeObstacleArea[] oriSlopeObstacles, List<IntPoint> areaContour, double xMin, double xMax, double yMin, double yMax)
        {
            int scaleFactor = 1000;
            //1.    convert obstacles to ClipperPolys
            //first convert the areaContour, which can be done directly
            //2.    Check if they interfere
            //cancel, when not
            //cut out every hole
            //transfer them into a global list
            Clipper clipperInstance = new Clipper(0);
            // The Clipper instance is reused, which is why every Execute is followed by Clear().
            List<SlopeObstacleArea> SlopeObstaclesIntersectedWithAreaContour = new List<SlopeObstacleArea>();

            foreach (SlopeObstacleArea obstaclesInOneDirection in oriSlopeObstacles)
            {
                // Strict comparisons: an obstacle whose extent only touches the box edge is
                // skipped before any clipping.
                if (obstaclesInOneDirection.ExpansionFrom.X < xMax && obstaclesInOneDirection.ExpansionFrom.Y < yMax && obstaclesInOneDirection.ExpansionTo.X > xMin && obstaclesInOneDirection.ExpansionTo.Y > yMin)
                {
                    //Quick Check: only obstacles whose expansion overlaps the bounding box of the contour
                    List<List<IntPoint>> intersectedParts = new List<List<IntPoint>>();
                    List<IntPoint> obstacle = convertPolyToIntPointList(obstaclesInOneDirection.PolygonContour.Points, scaleFactor);

                    // Contour as subject and obstacle as clip, so the intersection keeps only
                    // obstacle area inside the contour.
                    clipperInstance.AddPath(areaContour, PolyType.ptSubject, true);
                    clipperInstance.AddPath(obstacle, PolyType.ptClip, true);
                    clipperInstance.Execute(ClipType.ctIntersection, intersectedParts, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
                    // Clear removes both paths so that the hole clipping below starts from an
                    // empty instance.
                    clipperInstance.Clear();
                    // Holes are only processed when some part of the obstacle lies inside the
                    // contour.
                    if (intersectedParts.Count > 0)
                    {
                        //mindestens ein Polygon wird von der Mask geschnitten
                        //the holes
                        List<List<IntPoint>> intersectedHoles = new List<List<IntPoint>>();
                        List<List<IntPoint>> holes = new List<List<IntPoint>>();
                        // Each hole is scaled like the contour and reversed before clipping.
                        foreach (Way hole in obstaclesInOneDirection.PolygonHoles)
                        {
                            holes.Add(convertPolyToIntPointList(hole.Points, scaleFactor));
                            holes[holes.Count - 1].Reverse();
                        }

                        // The holes are cut to the area contour as well, so a hole reaching past
                        // the contour keeps only its inside part.
                        clipperInstance.AddPath(areaContour, PolyType.ptSubject, true);
                        clipperInstance.AddPaths(holes, PolyType.ptClip, true);
                        clipperInstance.Execute(ClipType.ctIntersection, intersectedHoles, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
                        clipperInstance.Clear();

                        //Dieser Schritt ist notwendig, da die clipperInstance sonst die außen, liegenden Löcher auch berücksichtigt. Wir achten aber nur auf die innen.
                        for (int i = 0; i < intersectedHoles.Count; i++)
                        {
                            //umdrehen
                            intersectedHoles[i].Reverse();
                        }

                        //jede der geschnittenen Flächen...
                        foreach (List<IntPoint> wayCut in intersectedParts)
                        {
                            List<Way> holesInside = new List<Way>();
                            //...bekommt die Holes zugeteilt, die sich innen befinden
                            for (int i = 0; i < intersectedHoles.Count;)
                            {
                                // Assignment is tested by the first vertex of the hole only. A
                                // nonzero result means inside or on the boundary of this piece.
                                if (Clipper.PointInPolygon(intersectedHoles[i][0], wayCut) != 0)
                                {
                                    holesInside.Add(convertBackClipperPolyToWay(intersectedHoles[i], Kind.Landfill, scaleFactor));
                                    // A hole is removed once assigned, so it belongs to at most
                                    // one piece. Holes inside no piece are dropped. The index is
                                    // only advanced when nothing was removed.
                                    intersectedHoles.RemoveAt(i);
                                    continue;
                                }
                                i++;
                            }

                            // Clipper results are open vertex lists; convertBackClipperPolyToWay
                            // closes them by repeating the first point.
                            SlopeObstacleArea newSlopeObstacleAreas = new SlopeObstacleArea(convertBackClipperPolyToWay(wayCut, Kind.Contour, scaleFactor), holesInside.ToArray());
                            SlopeObstaclesIntersectedWithAreaContour.Add(newSlopeObstacleAreas);
                        }
                    }
                }
            }

            return SlopeObstaclesIntersectedWithAreaContour.ToArray();
        }

        /// <summary>
        /// Closes gaps narrower than about 2 m within each direction. Every obstacle contour is
        /// grown by 1 m, the results are unioned, and the union is shrunk by 1 m. Negatively
        /// oriented rings from the shrink, such as cavities enclosed by merged obstacles, are kept
        /// as extra holes. All holes are then reassigned to the new contours by their first point.
        /// </summary>
        private void closingObstacles(List<SlopeObstacleAreasPerDirection> allSlopeObstaclesPerDirection)
        {
            // Scale 100 gives a resolution of 0.01 in the coordinate unit. The 1 m offset becomes
            // 100 in Clipper units.
            int scaleFactor = 100;
            double offset = 1;//1m breit
            foreach (SlopeObstacleAreasPerDirection inOneDirection in allSlopeObstaclesPerDirection)
            {
                // Collects every existing hole of the direction first, because the merged contours
                // are rebuilt and the holes must be handed out again.
                List<Way> holes = new List<Way>();
                foreach (SlopeObstacleArea eachPoly in inOneDirection.Obstacles)
                {
                    holes.AddRange(eachPoly.PolygonHoles);
                }

                List<List<IntPoint>> obstacleExpanded = new List<List<IntPoint>>();
                // Miter limit 2 and arc tolerance 0.25, with miter joins for both the grow and the
                // shrink pass.
                ClipperOffset clipperInstance = new ClipperOffset(2, 0.25);
                foreach (SlopeObstacleArea eachPoly in inOneDirection.Obstacles)
                {
                    List<IntPoint> pathExpanded = new List<IntPoint>();
                    // Skips the last point, which repeats the first in closed ways.
                    for (int i = 0; i < eachPoly.PolygonContour.Points.Length - 1; i++)
                    {
                        pathExpanded.Add(new IntPoint((long)(scaleFactor * eachPoly.PolygonContour.Points[i].X), (long)(scaleFactor * eachPoly.PolygonContour.Points[i].Y)));
                    }
                    clipperInstance.AddPath(pathExpanded, JoinType.jtMiter, EndType.etClosedPolygon);
                }
                // The grow pass; overlapping grown shapes can still exist as separate paths at
                // this point.
                clipperInstance.Execute(ref obstacleExpanded, offset * scaleFactor);

                Clipper clipperInstanceExp = new Clipper();
                clipperInstanceExp.AddPath(new List<IntPoint>(), PolyType.ptSubject, true);
                clipperInstanceExp.AddPaths(obstacleExpanded, PolyType.ptClip, true);
                // Union with non-zero filling merges the overlapping grown shapes into single
                // outlines. The empty subject path leaves the clip paths to define the result.
                clipperInstanceExp.Execute(ClipType.ctUnion, obstacleExpanded, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                clipperInstance.Clear();
                clipperInstance.AddPaths(obstacleExpanded, JoinType.jtMiter, EndType.etClosedPolygon);
                // The shrink pass brings the outlines back to their original size, but gaps that
                // were bridged while grown stay filled.
                clipperInstance.Execute(ref obstacleExpanded, -offset * scaleFactor);

                for (int i = 0; i < obstacleExpanded.Count; i++)
                {
                    // Rings with negative orientation are interior rings of the shrunk result.
                    // They are turned into Landfill holes and removed from the outline list.
                    if (!Clipper.Orientation(obstacleExpanded[i]))
                    {
                        //Das Array hat gazugemachtes break, wegen Vollgelaufenen Hohlrum, auch als Way übergeben
                        WayPoint[] hole = new WayPoint[obstacleExpanded[i].Count + 1];
                        for (int j = 0; j < obstacleExpanded[i].Count; j++)
                        {
                            hole[j] = new WayPoint((double)obstacleExpanded[i][j].X / scaleFactor, (double)obstacleExpanded[i][j].Y / scaleFactor, Kind.Landfill);
                        }
                        // Closes the ring by repeating the first point, the same convention used
                        // by the other conversions.
                        hole[hole.Length - 1] = hole[0];
                        holes.Add(new Way(hole));
                        // Removing shifts later entries down, so the index is decremented to
                        // recheck the same position.
                        obstacleExpanded.RemoveAt(i);
                        i--;
                    }
                }

                SlopeObstacleArea[] closedObstacles = new SlopeObstacleArea[obstacleExpanded.Count];
                for (int i = 0; i < obstacleExpanded.Count; i++)
                {
                    //Suche alle entsprechenden Löcher
                    List<Way> holesToContour = new List<Way>();
                    // Holes are matched to the contour in which their first point lies, by scaling
                    // that point back by 100.
                    for (int j = 0; j < holes.Count; j++)
                    {
                        if (Clipper.PointInPolygon(new IntPoint(holes[j].Points[0].X * scaleFactor, holes[j].Points[0].Y * scaleFactor), obstacleExpanded[i]) != 0)
                        {
                            //Loch angehört der Contour i
                            holesToContour.Add(holes[j]);
                            // An assigned hole is removed, so later contours cannot claim it
                            // again; j is stepped back to match the shift.
                            holes.RemoveAt(j);
                            j--;
                        }
                    }

                    // One extra slot for the closing point copied from index 0.
                    WayPoint[] contour = new WayPoint[obstacleExpanded[i].Count + 1];
                    for (int j = 0; j < obstacleExpanded[i].Count; j++)
                    {
                        contour[j] = new WayPoint((double)obstacleExpanded[i][j].X / scaleFactor, (double)obstacleExpanded[i][j].Y / scaleFactor, Kind.Contour);
                    }
                    contour[contour.Length - 1] = contour[0];
                    closedObstacles[i] = new SlopeObstacleArea(new Way(contour), holesToContour.ToArray());
                }
                inOneDirection.Obstacles = closedObstacles;
            }
        }

        /// <summary>
        /// Scales a closed WayPoint ring by scaleFactor and offsets it by growfactor in scaled
        /// units, with the same miter settings as closingObstacles. Returns the offset polygons.
        /// </summary>
        private List<List<IntPoint>> convertWaypointPolyToClipperPoly(WayPoint[] oriPoints, int scaleFactor, int growfactor)
        {
            //Convert Points to IntPoints
            List<IntPoint> path = new List<IntPoint>();
            List<List<IntPoint>> expanded = new List<List<IntPoint>>();
            ClipperOffset clipperInstance = new ClipperOffset(2, 0.25);
            for (int i = 0; i < oriPoints.Length - 1; i++)
            {
                path.Add(new IntPoint((long)(scaleFactor * oriPoints[i].X), (long)(scaleFactor * oriPoints[i].Y)));
            }
            clipperInstance.AddPath(path, JoinType.jtMiter, EndType.etClosedPolygon);
            // The offset may yield several polygons or none, so the result is a list of paths.
            clipperInstance.Execute(ref expanded, growfactor);

            return expanded;
        }

        /// <summary>
        /// Scales each coordinate by scaleFactor before Clipper converts it to IntPoint. With 1000,
        /// 12.3456 becomes 12345.6. Skips the last point, matching the closing copy of the first
        /// point that convertBackClipperPolyToWay and closingObstacles append.
        /// </summary>
        private List<IntPoint> convertPolyToIntPointList(WayPoint[] waypoints, int scaleFactor)
        {
            //Convert Points to IntPoints
            //Clipper uses only integers, therefore the coordinates are scaled

            List<IntPoint> path = new List<IntPoint>();
            // Needs at least one point, since the loop stops one before the end.
            for (int i = 0; i < waypoints.Length - 1; i++)
            {
                path.Add(new IntPoint((waypoints[i].X * scaleFactor), (waypoints[i].Y * scaleFactor)));
            }
            return path;
        }
        /// <summary>
        /// Inverse of convertPolyToIntPointList: divides by scaleFactor as a double and tags every
        /// point with wayType. Example: X 12345 at scale 1000 becomes 12.345.
        /// </summary>
        private Way convertBackClipperPolyToWay(List<IntPoint> path, Kind wayType, double scaleFactor)
        {
            Way newWay = new Way();
            newWay.Points = new WayPoint[path.Count + 1];

            for (int i = 0; i < path.Count; i++)
            {
                // Dividing by a double keeps the fractional part instead of truncating.
                newWay.Points[i] = new WayPoint(path[i].X / scaleFactor, path[i].Y / scaleFactor, wayType);
            }
            // The closing point is the same WayPoint instance as the first point, not a new one.
            newWay.Points[newWay.Points.Length - 1] = newWay.Points[0];

            return newWay;
        }

        /// <summary>
        /// Works on rawInput.Clone() and runs the four RehashCalcData steps in this fixed order.
        /// The result is kept as the data with surroundings.
        /// </summary>
        private CalcData PreprocessingCalcDataStep1(CalcData rawInput)
        {
            CalcData newCalcData = rawInput.Clone();

            // Each step changes newCalcData in place, and the next one sees the changes of the
            // steps before it.
            RehashCalcData.ClipWays.Execute(newCalcData);
            RehashCalcData.WaysThroughObstacles.Execute(newCalcData);
            RehashCalcData.AddTransportDistancesToWaysAndRoads.Execute(newCalcData);
            RehashCalcData.RehashContour.Execute(newCalcData);
            return newCalcData;
        }

        /// <summary>
        /// Applies CutOutAroundContour to a clone of the step 1 result, so that result can still be
        /// returned unchanged as InputWithSurroundings.
        /// </summary>
        private CalcData PreprocessingCalcDataStep2(CalcData PreprocessingCalcDataWithSurrounding)
        {
            //um nicht sowiso schon angeschlagene Daten zusätzlich zu belasten, entsprechend ein Clone erstellen
            CalcData preData = PreprocessingCalcDataWithSurrounding.Clone();

            // The result is the contour-only data. bgw_process then attaches the obstacle areas to
            // it and runs the Precheck on it.
            RehashCalcData.CutOutAroundContour.Execute(preData);

            return preData;
        }

        private void getTotalNumberOfObstacles()
        {
        }

    }
}
