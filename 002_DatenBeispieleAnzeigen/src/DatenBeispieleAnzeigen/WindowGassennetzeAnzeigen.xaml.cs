/*
 * Shows a set of precomputed alley grids on a WPF canvas, along with the planning area, obstacles,
 * roads, overlays and a comparison table. The grids are indexed by angle and parallel shift. The
 * chosen grid is identified by IndexWinkel and IndexVerschiebung, whose setters also pass that
 * grid to the table view model. Sliders, favourite menu entries and table row clicks all change
 * these two indexes and then call drawing(). drawing() clears the canvas and rebuilds every shape
 * from the current grid and the current input. Zooming switches the input and the scaling values
 * together, and adjustViewX/adjustViewY use those values to map world coordinates to canvas
 * pixels.
 */
using DatenBeispieleAnzeigen.ViewModels;
using DatenBeispieleAnzeigen.Windows;
using Gasse20.Model;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = Gasse20.Model.Point;

namespace DatenBeispieleAnzeigen
{
    /// <summary>
    /// Interaction logic for WindowGassennetzeAnzeigen.xaml
    /// </summary>
    public partial class WindowGassennetzeAnzeigen : Window
    {
        /// <summary>
        /// Holds the single expanded table window while it is open. It is null otherwise:
        /// tableShowOrHideColumns creates it, and its Closed handler resets the field to null.
        /// </summary>
        private WindowExpandedTableView windowExpandedTableView = null;
        private bool tableExpanded = false;
        /// <summary>
        /// Receives the table columns from index 9 onward, which the constructor removes from
        /// gridViewTabelle2.
        /// </summary>
        private List<GridViewColumn> savedColumns;

        /// <summary>
        /// The calculation result. It supplies the grid array and the area sizes shown in the
        /// details text.
        /// </summary>
        private OutputData resultData;
        /// <summary>
        /// View model bound as DataContext. Each index setter passes it the grid now shown,
        /// together with both indexes.
        /// </summary>
        private VMGassennetzAnzeigen tableDataManager;
        /// <summary>
        /// Set while the mouse is over the wind direction element. drawing() adds the wind rose
        /// elements only while this is true.
        /// </summary>
        private bool showWindRose = false;
        /// <summary>
        /// zoomIn is scaled to the contour alone and zoomOut to the contour with its surroundings.
        /// setScaling copies one of them into the scaling fields.
        /// </summary>
        private ScaleForDisplaying zoomIn, zoomOut;
        private bool _zoomed { get; set; }
        /// <summary>
        /// Besides storing the flag, the setter updates the zoom button caption to name the next
        /// action. True shows "Rauszoomen" and false shows "Ranzoomen". The null check matters
        /// because the constructor sets Zoomed before InitializeComponent creates buttonZoom.
        /// </summary>
        private bool Zoomed
        {
            get
            {
                return _zoomed;
            }
            set
            {
                _zoomed = value;
                if (buttonZoom != null)
                {
                    if (value)
                    {
                        buttonZoom.Content = "Rauszoomen";
                    }
                    else
                    {
                        buttonZoom.Content = "Ranzoomen";
                    }
                }
            }
        }
        /// <summary>
        /// True while the indexes are set from code (favourite menu, table row click). Slider
        /// ValueChanged events raised by those code changes are then routed to
        /// changedGassennetzWithFavButton, which writes the indexes into the sliders instead of
        /// reading them back.
        /// </summary>
        private bool gassenetzChangedWithButton = false;
        /// <summary>
        /// drawing() returns at once until the constructor has set up scaling, labels, table and
        /// sliders.
        /// </summary>
        private bool finishedPreparing = false;
        private int indexWinkel = 0;
        /// <summary>
        /// Selected angle, used as the first index into grids. The setter clamps the shift before
        /// storing the angle, then notifies the table with both indexes.
        /// </summary>
        private int IndexWinkel
        {
            get
            {
                return indexWinkel;
            }
            set
            {
                // Worked case: indexVerschiebung is 7 and grids[value].Length is 5, so Math.Min(7,
                // 4) gives 4. The backing field is written directly, so no second table
                // notification is raised for the shift.
                indexVerschiebung = Math.Min(indexVerschiebung, grids[value].Length - 1); //der neue Winkel kann weniger Verschiebungen haben
                indexWinkel = value;
                // The view model and the list control only exist after the constructor has created
                // them, so notification is skipped before that.
                if (tableDataManager != null && listViewTabelle != null)
                {
                    tableDataManager.changedVisualizedGrid(grids[indexWinkel][IndexVerschiebung], indexWinkel, IndexVerschiebung);
                    listViewTabelle.Items.Refresh();
                }
            }
        }
        private int indexVerschiebung = 0;
        /// <summary>
        /// Selected parallel shift, used as the second index into grids[IndexWinkel]. The setter
        /// does not range-check; callers must pass an index valid for the current angle's row.
        /// </summary>
        private int IndexVerschiebung
        {
            get
            {
                return indexVerschiebung;
            }
            set
            {
                indexVerschiebung = value;
                if (tableDataManager != null && listViewTabelle != null)
                {
                    tableDataManager.changedVisualizedGrid(grids[IndexWinkel][IndexVerschiebung], IndexWinkel, IndexVerschiebung);
                    listViewTabelle.Items.Refresh();
                }
            }
        }
        /// <summary>
        /// Jagged array: the outer index is the angle and the inner index is the shift. Each angle
        /// row can hold a different number of grids. The constructor reads grids[0][0], so the
        /// first row must not be empty.
        /// </summary>
        private AlleyGrid[][] grids;
        /// <summary>
        /// The CalcData drawn at the moment. It points to inputWithSourroundings when zoomed out
        /// and to inputJustContour when zoomed in.
        /// </summary>
        private CalcData input;
        private CalcData inputWithSourroundings;
        private CalcData inputJustContour;

        /// <summary>
        /// Semi-transparent canvas background, applied once in the constructor.
        /// </summary>
        private SolidColorBrush CanvasBackgroundColor = new SolidColorBrush()
        {
            Color = Colors.DimGray,
            Opacity = 0.5,
        };
        /// <summary>
        /// Fill of the planning area. It is also used for every hole polygon, so holes painted over
        /// a filled shape look cut out to the area background.
        /// </summary>
        private SolidColorBrush AreaBackgroundColor = new SolidColorBrush()
        {
            Color = Colors.LightSlateGray,
            Opacity = 1,
        };

        //Verschiebungen, Skalierungen am Canvas
        private double scale_factor, shiftX, shiftY, min_x, min_y, max_y;
        /// <summary>
        /// Canvas margin passed to both ScaleForDisplaying objects.
        /// </summary>
        private double frameWidthCanvas = 40;
        /// <summary>
        /// Built from grids. For each criterion it holds winkelIndex and verschiebungIndex of the
        /// best grid, which the favourite menu jumps to.
        /// </summary>
        private bestGridsCollection bestGrids;

        /// <summary>
        /// tempControls werden beim Zeichnen mit eingeblendet, können aber nicht mit 
        /// "deleteAll" gelöscht werden.
        /// </summary>
        private List<TextBlock> tempControlsMouseOver = new List<TextBlock>();
        /// <summary>
        /// Labels in this list are added to the canvas again on each redraw, after the roads and
        /// before the overlays.
        /// </summary>
        private List<TextBlock> tempControlsClick = new List<TextBlock>();
        /// <summary>
        /// The order of steps matters. Grids and inputs are stored before InitializeComponent. The
        /// table view model is created after it, because it takes TableCBTransportDistance by
        /// reference. Scaling, sliders and labels are set before finishedPreparing becomes true,
        /// and only then is the first drawing made.
        /// </summary>
        public WindowGassennetzeAnzeigen(OutputData _resultData, CalcData _inputJustContour, CalcData _inputWithSourroundings)
        {
            resultData = _resultData; //übergebene Gassennetze
            grids = resultData.getAlleyGrids;

            inputJustContour = _inputJustContour;
            inputWithSourroundings = _inputWithSourroundings;
            // Starts zoomed out, which matches Zoomed = false and the zoomOut scaling applied
            // below.
            input = inputWithSourroundings;

            Zoomed = false;

            // Built before the table view model, which receives it in its constructor.
            bestGrids = new bestGridsCollection(grids);

            InitializeComponent();
            ButtonShapeExportAlleyGrid.Visibility = Visibility.Collapsed;

            // TABLE


            tableDataManager = new VMGassennetzAnzeigen(
                ref TableCBTransportDistance, grids[IndexWinkel][IndexVerschiebung], IndexWinkel,
                IndexVerschiebung, bestGrids);

            // Bindings in the window's XAML resolve against the table view model.
            this.DataContext = this.tableDataManager; // used for binding

            // The list shows the view model's own item list. That is why later changes to it are
            // made visible with Items.Refresh rather than by reassigning ItemsSource.
            listViewTabelle.ItemsSource = this.tableDataManager.ItemList;

            // TABLE END


            prepareImageWindDirection((input.SettingParameter.windDirection + 360) % 360);
            // Adding 360 before the modulo maps negative wind directions into range: -90 gives 270
            // % 360 = 270. A value of 450 gives 810 % 360 = 90. Both the arrow and the text get
            // the same normalised angle.
            prepareTextblockWindDirection((input.SettingParameter.windDirection + 360) % 360);

            //Details zur Planungsfläche
            preparingTextBlockDetailsOfArea();

            // canvas.Width and canvas.Height are the sizes set on the element, available directly
            // after InitializeComponent. Both scalings use the same canvas size and margin and
            // differ only in the area they fit.
            zoomIn = new ScaleForDisplaying(inputJustContour, canvas.Width, canvas.Height, frameWidthCanvas);
            zoomOut = new ScaleForDisplaying(inputWithSourroundings, canvas.Width, canvas.Height, frameWidthCanvas);
            setScaling(zoomOut);

            //ToolTipps setzen
            setToolTips();

            canvas.Background = CanvasBackgroundColor;

            var paletteHelper = new PaletteHelper();
            paletteHelper.SetLightDark(true); //Macht Hintergrund des SystemTabs dunkel bzw hell

            // Slider positions are indexes: the angle slider runs from 0 to the number of angles
            // minus one. The shift slider's range depends on the current angle's row.
            Slider_Winkel.Maximum = grids.Length - 1;
            Slider_Verschiebung.Maximum = grids[IndexWinkel].Length - 1;

            // Shows the grid's deviation from the direction orthogonal to the main wind direction,
            // with up to three decimals.
            LabelWinkel.Content = "Winkel zur HWR: " + grids[IndexWinkel][IndexVerschiebung].target_criteria.deviationOrthogonalWindDirection.ToString("0.###") + " °";
            // At construction IndexVerschiebung is 0, so the label reads 0 m. That is the same
            // value the slider handlers produce with 0 times shift_Increment.
            LabelVerschiebung.Content = "Parallelverschiebung: " + (IndexVerschiebung).ToString("0") + " m";

            // Only from here on does drawing() actually draw.
            finishedPreparing = true;

            drawing();
            savedColumns = new List<GridViewColumn>();
            // The loop has no increment, because RemoveAt(i) moves the next column into position
            // i. With 12 columns, columns 9, 10 and 11 are saved and removed, and 9 remain. With 9
            // or fewer columns nothing happens.
            for (int i = 9; i < gridViewTabelle2.Columns.Count; )
            {
                savedColumns.Add(gridViewTabelle2.Columns[i]);
                gridViewTabelle2.Columns.RemoveAt(i);
                
            }
            this.Activate();
        }

        /// <summary>
        /// Opens the expanded table window, which shares tableDataManager with this window. A
        /// second click only brings the open window to the front.
        /// </summary>
        private void tableShowOrHideColumns(object sender, RoutedEventArgs e)
        {
            if (windowExpandedTableView == null)
            {
                windowExpandedTableView = new WindowExpandedTableView(tableDataManager);
                windowExpandedTableView.SizeToContent = SizeToContent.WidthAndHeight;
                // Resetting the field on Closed lets the next click open a new window instead of
                // activating a closed one.
                windowExpandedTableView.Closed += (senders, args) =>
                {
                    windowExpandedTableView = null;
                };
                windowExpandedTableView.Show();
            }
            else
            {
                windowExpandedTableView.Activate();
            }
        }

        /// <summary>
        /// Öffnet die Projektseite im Browser.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clickOnBravavexLogo(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.forschungsprojekt.example/gasse20.html");
        }

        /// <summary>
        /// Das momentan gewählte AlleyGrid wird als linien-shape exportiert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonClickedExportAlleyGridAsLineShape(object sender, RoutedEventArgs e)
        {

            // An empty grid is rejected before any dialog is shown, so the export never writes a
            // shapefile with no features.
            if (grids[IndexWinkel][IndexVerschiebung].Alley.Count == 0)
            {

                System.Windows.MessageBox.Show(
                    "Das aktuell dargestellte Gassennetz besitzt keine Gassen",
                    "Keine Gassen im Gassennetz",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            using (System.Windows.Forms.SaveFileDialog f = new System.Windows.Forms.SaveFileDialog())
            {
                // The dialog is shown again after every rejected name. Only a valid name (break)
                // or a cancel (return) leaves the loop.
                while (true)
                {
                    f.Title = "Ordner auswählen und Namen für die Shape-Datei wählen";
                    f.DefaultExt = "shape";
                    f.Filter = "shape dateien (*.shp)|*.shp";
                    f.FileName = "Gassen";
                    f.ValidateNames = true;


                    if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    // Takes the part after the last backslash and splits it at dots.
                    // "C:\data\Gassen.shp" gives ["Gassen", "shp"] and is accepted. "a.b.shp"
                    // gives three parts and is rejected. "Gassen neu.shp" fails the pattern
                    // because of the space.
                    string[] FileNamePointCount = f.FileName.Split('\\').LastOrDefault().Split('.');

                    if (FileNamePointCount.Length == 2
                        && FileNamePointCount[0] != ""
                        && Regex.IsMatch(FileNamePointCount[0], "^[a-zA-Z0-9_]+$"))
                    {
                        //Dateiname korrekt
                        break;
                    }
                    else
                    {
                        //Dateiname unkorrekt
                        MessageBox.Show(
                        "Der gewünschte Dateiname ist unzulässig.\n" +
                        "Bitte keine Leer- oder Sonderzeichen verwenden",
                        "Unzulässiger Dateiname",
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    }
                }

                // Reached only after a name passed the check, so f.FileName is the accepted path.
                exportAlleyAsLineShape(f.FileName);
            }
        }

        /// <summary>
        /// Die Anleitung wird geöffnet. Sie liegt zwei Ordnerebenen über dem Programmverzeichnis unter assets\Manual.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonClickedOpenManuel(object sender, RoutedEventArgs e)
        {
            //Pfad wo Executable liegt
            String path = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;

            //2 Ordner rausgehen
            path = Directory.GetParent(Directory.GetParent(path).ToString()).ToString();

            //Anleitung in Ordner Manual
            path = path + @"\assets\Manual\Bedienungsanleitung.pdf";

            // Example: an executable in X\bin\Release leads to
            // X\assets\Manual\Bedienungsanleitung.pdf. Any exception thrown while starting the
            // file is caught, and the user gets a message box instead.
            try
            {
                //Anleitung wird ausgeführt und geöffnet
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception)
            {
                MessageBox.Show(
                    "Bedienungsanleitung konnte nicht gefunden werden.\n" +
                    "\n" +
                    "Bitte kontaktieren Sie das Musterinstitut",
                    "Fehler",
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }


        /// <summary>
        ///  Übernimmt die Skalierung für die Darstellung.
        /// </summary>
        /// <param name="scale"></param>
        private void setScaling(ScaleForDisplaying scale)
        {
            // Copies the six values that adjustViewX and adjustViewY read. The next drawing() call
            // uses the new mapping.
            scale_factor = scale.scale_factor;
            shiftX = scale.shiftX;
            shiftY = scale.shiftY;
            min_x = scale.min_x;
            min_y = scale.min_y;
            max_y = scale.max_y;
        }

        /// <summary>
        /// Schreibt das aktuell ausgewählte Gassennetz als Linienshape an die Speicherposition.
        /// </summary>
        /// <param name="path"></param>
        private void exportAlleyAsLineShape(String path)
        {
            // Builds a line feature set where each alley becomes a two-point LineString from
            // Points[0] to Points[1]. Further points of an alley are not exported. Coordinates are
            // written in world units, not canvas pixels.
            DotSpatial.Data.FeatureSet fs = new DotSpatial.Data.FeatureSet(DotSpatial.Topology.FeatureType.Line);

            foreach (HarvesterWay alley in grids[IndexWinkel][IndexVerschiebung].Alley)
            {
                fs.AddFeature(new DotSpatial.Topology.LineString(
                    new List<DotSpatial.Topology.Coordinate>()
                    {
                        new DotSpatial.Topology.Coordinate(alley.Points[0].X, alley.Points[0].Y),
                        new DotSpatial.Topology.Coordinate(alley.Points[1].X, alley.Points[1].Y)
                    }
                    ));
            }
            // The second argument allows an existing file at the path to be overwritten.
            fs.SaveAs(path, true);
        }


        /// <summary>
        /// stellt einen Scalierungsfaktor für so dar, dass die Kontur nicht das ursprüngliche Bild überlappt.
        /// </summary>
        /// <param name="kontur"></param>
        public void getScaleFactor(Area kontur)
        {
            //BESTIMMUNG DES SCALIERUNGSFAKTORS
            double max_x = 0;
            //min_x, min_y, max_y sind Attr.Größe
            //orientiert sich einerseits an den Planungsflächenpolygonen, sowie am max_y_wert

            foreach (var item in kontur.Points)
            {
                // max_x starts at 0, while min_x, min_y and max_y keep their current field values.
                // The resulting bounds cover those values together with all contour points.
                if (item.X > max_x)
                {
                    max_x = item.X;
                }
                if (item.X < min_x)
                {
                    min_x = item.X;
                }
                if (item.Y > max_y)
                {
                    max_y = item.Y;
                }
                if (item.Y < min_y)
                {
                    min_y = item.Y;
                }
            }

            // Example: bounds 1000 wide and 600 high on a canvas of 550 by 450. Then scale_x =
            // 1000 / 500 = 2 and scale_y = 600 / 400 = 1.5, so scale_factor becomes the larger
            // value, 2.
            double scale_x = (max_x - min_x) / (canvas.Width - 50);
            double scale_y = (max_y - min_y) / (canvas.Height - 50);
            scale_factor = Math.Max(scale_x, scale_y);
        }

        /// <summary>
        /// Setzt die ToolTipps
        /// </summary>
        private void setToolTips()
        {
            LabelWinkel.ToolTip =
            "Gibt an, um wie viel Grad die Gassenrichtung \n" +
            "von der optimalen Gassenrichtung (senkrecht zur Hauptwindrichtung) abweicht.";
        }

        /// <summary>
        /// berechnet aus dem Weltkoordinatensystem das Fensterkoordinatensystem um.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private double adjustViewX(double x)
        {
            // Example: min_x 100, scale_factor 0.5, shiftX 20. World x 300 maps to (300 - 100) *
            // 0.5 + 20 = 120.
            return (x - min_x) * scale_factor
              + shiftX;
        }
        /// <summary>
        /// berechnet aus dem Weltkoordinatensystem das Fensterkoordinatensystem um.
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        private double adjustViewY(double y)
        {
            // The subtraction from max_y flips the axis, because world y grows upward while canvas
            // y grows downward. With max_y 500, scale_factor 0.5 and shiftY 10, y 500 maps to 10
            // and y 400 maps to 60.
            return (max_y - y) * scale_factor
              + shiftY;
        }

        /// <summary>
        /// <para>Zeichnet den Canvas neu: Fläche, Hindernisse, Gassen, Kontur, Wege,
        /// die eingeblendeten Beschriftungen, Erschließung bzw. Verlustfläche und die Windrichtung.</para>
        /// </summary>
        public void drawing()
        {
            // Prevents drawing before the constructor has set up scaling and inputs.
            if (!finishedPreparing)//Muss noch aufgefüllt werden
            {
                return;
            }

            // Every redraw starts from an empty canvas. Child order decides stacking, so the order
            // of the calls below sets which shapes lie on top.
            canvas.Children.Clear();

            drawingAreaPoly();

            // The display switches are MenuItems, so IsChecked is a plain bool here.
            if (checkBox_Hindernisse_anzeigen.IsChecked)
            {
                drawingAbsObstacles();
                drawingDirObstacles();
            }

            // Alleys come after area and obstacles so they stay visible. The contour lines that
            // follow lie above the alleys.
            drawingAlleys();//Gassen

            //Planungsfläche

            drawingContour();


            if (checkBox_Rückewege_anzeigen.IsChecked)
            {
                drawingForestRoads();
            }
            if (checkBox_Abfuhrwege_anzeigen.IsChecked)
            {
                drawingForwarderWays();//Abfuhrwege
            }

            //Nur bei Maus Move / Click -> bring die Texts in den Vordergrund für Alleys

            foreach (var item in tempControlsClick) //bring die Texts, die angeklickt wurden, in den Vordergrund
            {
                // Clear removed these labels from the canvas, so they have to be added again.
                // Adding them after the roads keeps the text above lines and areas.
                canvas.Children.Add(item);
            }
            foreach (var item in tempControlsMouseOver) //bring die Texts, auf die die Maus gezogen wird, in den Vordergrund
            {
                canvas.Children.Add(item);
            }
            //Texts End


            if (checkBox_Erschließung_anzeigen.IsChecked)
            {
                // This overlay and the loss area overlay are kept mutually exclusive by the
                // checkbox handlers. Each covers the labels drawn before it.
                drawingErschließung();
            }

            if (checkBox_Verlust_anzeigen.IsChecked)
            {
                drawingVerlustflaeche();
            }

            // Clear also removed the wind rose elements. They return only while the mouse is over
            // the wind direction element.
            if (showWindRose && windRoseArrow != null && windRoseNOSW != null)
            {
                drawingWindRose();
            }

            if (textBlockWindDirection != null)
            {
                // The wind direction text is re-added on every redraw, so it sits above all other
                // shapes.
                drawingWindDirectionText();
            }

        }

        private void drawingWindDirectionText()
        {
            canvas.Children.Add(textBlockWindDirection);
        }

        private void drawingWindRose()
        {
            canvas.Children.Add(windRoseNOSW);
            canvas.Children.Add(windRoseArrow);
        }

        /// <summary>
        /// drawingErschließung nutzt Polygone fürs Zeichnen
        /// </summary>
        private void drawingErschließung()
        {
            // Fills each subject polygon in semi-transparent white. Holes are painted afterwards
            // in the area color, which is why the subjects loop must come first.
            Polygone item = grids[IndexWinkel][IndexVerschiebung].polyErschließung;

            foreach (var poly in item.PolygonSubjects)
            {
                Polygon polygon = new Polygon();

                //Create and optionally name the shape.
                polygon.Fill = new SolidColorBrush()
                {
                    Color = Colors.White,
                    Opacity = 0.7
                };

                //Create a collection of points to define the polygon.
                polygon.Points = new PointCollection();
                polygon.HorizontalAlignment = HorizontalAlignment.Left;
                polygon.VerticalAlignment = VerticalAlignment.Center;
                polygon.StrokeThickness = 1; //Linestärke
                polygon.Stroke = Brushes.Black; // Randstrich der Linienstärke

                //Create some (x,y)-points.
                foreach (Point p in poly.Points)
                {
                    polygon.Points.Add(new System.Windows.Point(adjustViewX(p.X), adjustViewY(p.Y)));
                }
                canvas.Children.Add(polygon);
            }


            // Holes drawn after the subjects cover them, so the area background shows through
            // where the holes are.
            foreach (var item_hole in item.PolygonHoles)
            {
                Polygon polygon = new Polygon();

                //Create and optionally name the shape.
                polygon.Fill = new SolidColorBrush()
                {
                    Color = AreaBackgroundColor.Color,
                    Opacity = 1,
                };
                //Create a collection of points to define the polygon.
                polygon.Points = new PointCollection();
                polygon.HorizontalAlignment = HorizontalAlignment.Left;
                polygon.VerticalAlignment = VerticalAlignment.Center;
                polygon.StrokeThickness = 1; //Linestärke
                polygon.Stroke = Brushes.Black; // Randstrich der Linienstärke

                //Create some (x,y)-points.
                foreach (Point p in item_hole.Points)
                {
                    polygon.Points.Add(new System.Windows.Point(adjustViewX(p.X), adjustViewY(p.Y)));
                }
                canvas.Children.Add(polygon);
            }
        }

        /// <summary>
        /// drawingVerlustflaeche nutzt Polygone fürs Zeichnen
        /// </summary>
        private void drawingVerlustflaeche()
        {
            // Same layering as drawingErschließung: opaque BlueViolet subjects first, then holes
            // in the area color on top.
            Polygone item = grids[IndexWinkel][IndexVerschiebung].polyVerlustFlaeche;

            foreach (var poly in item.PolygonSubjects)
            {
                Polygon polygon = new Polygon();

                //Create and optionally name the shape.
                polygon.Fill = new SolidColorBrush()
                {
                    Color = Colors.BlueViolet,
                    Opacity = 1f
                };

                //Create a collection of points to define the polygon.
                polygon.Points = new PointCollection();
                polygon.HorizontalAlignment = HorizontalAlignment.Left;
                polygon.VerticalAlignment = VerticalAlignment.Center;
                polygon.StrokeThickness = 1; //Linestärke
                polygon.Stroke = Brushes.Black; // Randstrich der Linienstärke

                //Create some (x,y)-points.
                foreach (Point p in poly.Points)
                {
                    polygon.Points.Add(new System.Windows.Point(adjustViewX(p.X), adjustViewY(p.Y)));
                }
                canvas.Children.Add(polygon);
            }


            // Painting holes after the subjects makes them appear as gaps in the loss area.
            foreach (var item_hole in item.PolygonHoles)
            {
                Polygon polygon = new Polygon();

                //Create and optionally name the shape.
                polygon.Fill = new SolidColorBrush()
                {
                    Color = AreaBackgroundColor.Color,
                    Opacity = 1,
                };
                //Create a collection of points to define the polygon.
                polygon.Points = new PointCollection();
                polygon.HorizontalAlignment = HorizontalAlignment.Left;
                polygon.VerticalAlignment = VerticalAlignment.Center;
                polygon.StrokeThickness = 1; //Linestärke
                polygon.Stroke = Brushes.Black; // Randstrich der Linienstärke

                //Create some (x,y)-points.
                foreach (Point p in item_hole.Points)
                {
                    polygon.Points.Add(new System.Windows.Point(adjustViewX(p.X), adjustViewY(p.Y)));
                }
                canvas.Children.Add(polygon);
            }
        }

        /// <summary>
        /// Die Kontur des Inputs (CalcData)
        /// </summary>
        private void drawingContour()
        {
            // Draws the contour as separate segments from point i to point i+1, so n points give
            // n-1 segments. Each segment gets its own color according to its edge type.
            WayPoint[] vpContour = input.Area.Points;

            for (int i = 0; i < vpContour.Length - 1; i++)
            {
                Line l = new Line();
                l.HorizontalAlignment = HorizontalAlignment.Left;
                l.VerticalAlignment = VerticalAlignment.Center;
                l.StrokeThickness = 2;
                l.X1 = adjustViewX(vpContour[i].X);
                l.Y1 = adjustViewY(vpContour[i].Y);
                l.X2 = adjustViewX(vpContour[i + 1].X);
                l.Y2 = adjustViewY(vpContour[i + 1].Y);


                // The color follows the type of the segment's end point. _notSet segments are
                // added but transparent. Any Kind not listed leaves Stroke unset, so that segment
                // is invisible too.
                Kind KindOfIndex = vpContour[i + 1].Type;

                switch (KindOfIndex)
                {
                    case Kind._notSet: //nicht gesetzt
                        {
                            l.Stroke = Brushes.Transparent;
                            break;
                        }
                    case Kind.wall: //Wand
                        {
                            l.Stroke = Brushes.Magenta;
                            break;
                        }
                    case Kind.slope_obstacle: //Hangneigungshinderniss
                        {
                            l.Stroke = Brushes.Yellow;
                            break;
                        }
                    case Kind.absolute_obstacle: //Harter Hinderniss
                        {
                            l.Stroke = Brushes.DarkRed;
                            break;
                        }
                }
                canvas.Children.Add(l);
            }
        }

        /// <summary>
        /// Zeichnet nur die Fläche
        /// </summary>
        private void drawingAreaPoly()
        {
            // First shape on the canvas; all later shapes are painted on top of this filled area.
            Polygon p = new Polygon();
            p.Points = new PointCollection();
            p.HorizontalAlignment = HorizontalAlignment.Left;
            p.VerticalAlignment = VerticalAlignment.Center;
            p.StrokeThickness = 1;
            p.Stroke = Brushes.LightSlateGray;
            p.Opacity = 0.9;
            p.Fill = AreaBackgroundColor;

            WayPoint[] vpContour = input.Area.Points;

            // The last point is left out. WPF's Polygon closes the outline back to the first point
            // by itself.
            for (int i = 0; i < vpContour.Length - 1; i++)
            {
                p.Points.Add(new System.Windows.Point(adjustViewX(vpContour[i].X), adjustViewY(vpContour[i].Y)));
            }
            canvas.Children.Add(p);
        }

        /// <summary>
        /// Die Rückewege des Inputs (CalcData) = ForestRoads
        /// </summary>
        private void drawingForestRoads()
        {
            // Each forest road becomes an open yellow polyline through all of its points.
            for (int i = 0; i < input.ForestRoads.Length; i++)
            {

                Polyline y = new Polyline();
                //Create a collection of points to define the polygon.
                y.Points = new PointCollection();
                //Create some (x,y)-points.
                y.HorizontalAlignment = HorizontalAlignment.Left;
                y.VerticalAlignment = VerticalAlignment.Center;
                y.StrokeThickness = 2;
                y.Stroke = Brushes.Yellow;
                for (int j = 0; j < input.ForestRoads[i].Points.Length; j++)
                {
                    y.Points.Add(new System.Windows.Point()
                    {
                        X = adjustViewX(input.ForestRoads[i].Points[j].X),
                        Y = adjustViewY(input.ForestRoads[i].Points[j].Y)
                    });
                }
                canvas.Children.Add(y);
            }
        }

        /// <summary>
        /// Die Abfuhrenwege des Inputs (CalcData) = ForwarderWays
        /// und die Abfuhrenflächen des Inputs (CalcData) = ForwarderAreas
        /// </summary>
        private void drawingForwarderWays()
        {
            // Forwarder ways become open magenta polylines through all points. Forwarder areas
            // follow as unfilled magenta outlines.
            for (int i = 0; i < input.ForwarderWays.Length; i++)
            {

                Polyline y = new Polyline();
                //Create a collection of points to define the polygon.
                y.Points = new PointCollection();
                //Create some (x,y)-points.
                y.HorizontalAlignment = HorizontalAlignment.Left;
                y.VerticalAlignment = VerticalAlignment.Center;
                y.StrokeThickness = 2;
                y.Stroke = Brushes.Magenta;
                for (int j = 0; j < input.ForwarderWays[i].Points.Length; j++)
                {
                    y.Points.Add(new System.Windows.Point()
                    {
                        X = adjustViewX(input.ForwarderWays[i].Points[j].X),
                        Y = adjustViewY(input.ForwarderWays[i].Points[j].Y)
                    });
                }
                canvas.Children.Add(y);
            }
            // As in drawingAreaPoly, the last point of each area is skipped and the Polygon closes
            // itself.
            for (int i = 0; i < input.ForwarderAreas.Length; i++)
            {
                Polygon y = new Polygon
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    StrokeThickness = 2,
                    Stroke = Brushes.Magenta
                };
                //Create a collection of points to define the polygon.
                y.Points = new PointCollection();
                //Create some (x,y)-points.
                for (int j = 0; j < input.ForwarderAreas[i].Points.Length - 1; j++)
                {
                    y.Points.Add(new System.Windows.Point()
                    {
                        X = adjustViewX(input.ForwarderAreas[i].Points[j].X),
                        Y = adjustViewY(input.ForwarderAreas[i].Points[j].Y)
                    });
                }
                canvas.Children.Add(y);
            }
        }

        /// <summary>
        /// Die harten Hindernisse des Inputs (CalcData) = ObstacleArea
        /// </summary>
        private void drawingAbsObstacles()
        {
            // Hard obstacles are drawn as red filled polygons, one per ObstacleArea entry.
            for (int i = 0; i < input.ObstacleArea.Length; i++)
            {

                Polygon y = new Polygon
                {
                    Stroke = Brushes.DarkRed,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    StrokeThickness = 1,
                    Fill = new SolidColorBrush() { Color = Colors.Red }
                };
                y.Points = new PointCollection();
                for (int j = 0; j < input.ObstacleArea[i].Points.Length - 1; j++)
                {
                    y.Points.Add(new System.Windows.Point
                    {
                        X = adjustViewX(input.ObstacleArea[i].Points[j].X),
                        Y = adjustViewY(input.ObstacleArea[i].Points[j].Y)
                    });
                }
                canvas.Children.Add(y);
            }
        }

        /// <summary>
        /// Die Hangneigungshindernisse des Inputs (CalcData) = DirObstacleArea
        /// </summary>
        private void drawingDirObstacles()
        {
            // Reduces the grid angle to [0, 180), since a line direction repeats every 180
            // degrees. Angle 200 gives 560 % 180 = 20, and angle -30 gives 330 % 180 = 150.
            float searchAngle = (float)(((grids[IndexWinkel][IndexVerschiebung]).angle + 360) % 180);
            // The angle is matched with a tolerance of 0.001 against the slope obstacle sets of
            // inputJustContour, whatever the zoom state. If no set matches, nothing is drawn.
            SlopeObstacleAreasPerDirection control = Array.Find(inputJustContour.DirObstacleArea, p => (Math.Abs(p.Angle - searchAngle) < 0.001));

            if (control == null)
            {
                return;
            }

            // Each obstacle is painted as a red polygon, and its holes are then painted over it in
            // the area color.
            foreach (var item in control.Obstacles)
            {
                Polygon contour = new Polygon
                {
                    Stroke = Brushes.DarkRed,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    StrokeThickness = 1,
                    Fill = new SolidColorBrush() { Color = Colors.Red }
                };
                //Create a collection of points to define the polygon.
                contour.Points = new PointCollection();
                //Create some (x,y)-points.
                for (int j = 0; j < item.PolygonContour.Points.Length - 1; j++)
                {
                    contour.Points.Add(new System.Windows.Point()
                    {
                        X = adjustViewX(item.PolygonContour.Points[j].X),
                        Y = adjustViewY(item.PolygonContour.Points[j].Y)
                    });
                }
                canvas.Children.Add(contour);

                foreach (Way hole in item.PolygonHoles)
                {
                    Polygon polygonHole = new Polygon
                    {
                        Stroke = Brushes.DarkRed,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        StrokeThickness = 1,
                        Fill = AreaBackgroundColor
                    };
                    //Create a collection of points to define the polygon.
                    polygonHole.Points = new PointCollection();
                    //Create some (x,y)-points.
                    for (int j = 0; j < hole.Points.Length - 1; j++)
                    {
                        polygonHole.Points.Add(new System.Windows.Point()
                        {
                            X = adjustViewX(hole.Points[j].X),
                            Y = adjustViewY(hole.Points[j].Y)
                        });
                    }
                    canvas.Children.Add(polygonHole);

                }
            }
        }

        /// <summary>
        /// Zeichnet die Gassen
        /// </summary>
        private void drawingAlleys()
        {
            // Creates a fresh Line for each alley on every redraw, so the mouse handlers are
            // attached anew each time.
            List<HarvesterWay> alleys = grids[IndexWinkel][IndexVerschiebung].Alley;
            for (int i = 0; i < alleys.Count; i++)
            {
                Line l = new Line();
                // mouseOverAlley finds the alley again by comparing this line's endpoints with
                // recomputed canvas coordinates.
                l.MouseEnter += mouseOverAlley;
                l.MouseLeave += mouseLeaveAlley;
                l.MouseUp += mouseClickedAlley;


                l.X1 = adjustViewX(alleys[i].Points[0].X);
                l.Y1 = adjustViewY(alleys[i].Points[0].Y);
                l.X2 = adjustViewX(alleys[i].Points[1].X);
                l.Y2 = adjustViewY(alleys[i].Points[1].Y);
                l.HorizontalAlignment = HorizontalAlignment.Left;
                l.VerticalAlignment = VerticalAlignment.Center;
                l.StrokeThickness = 2;
                l.Stroke = new SolidColorBrush() { Color = Colors.LightGreen };
                canvas.Children.Add(l);
            }
        }
        /// <summary>
        /// Um eine Option aus zu schließen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxen_Was_soll_alles_angezeigt_werden(object sender, RoutedEventArgs e)
        {
            // Both menu items must exist before the handler acts. Checking one of them while the
            // other is checked unchecks the other, then redraws. The cast requires sender to be a
            // MenuItem.
            if (checkBox_Erschließung_anzeigen != null && checkBox_Verlust_anzeigen != null)
            {
                MenuItem checkBox = (MenuItem)sender;
                if (checkBox == checkBox_Erschließung_anzeigen && checkBox_Erschließung_anzeigen.IsChecked && checkBox_Verlust_anzeigen.IsChecked)
                {
                    checkBox_Verlust_anzeigen.IsChecked = false;
                }
                else if (checkBox == checkBox_Verlust_anzeigen && checkBox_Erschließung_anzeigen.IsChecked && checkBox_Verlust_anzeigen.IsChecked)
                {
                    checkBox_Erschließung_anzeigen.IsChecked = false;
                }

                drawing();
            }
        }

        /// <summary>
        /// Reads the sliders back into the indexes and handles only one change per call, angle
        /// first. Adding 0.5 before the integer cast rounds to the nearest index: 2.6 gives 3 and
        /// 2.4 gives 2.
        /// </summary>
        private void changedGassennetzWithSliders()
        {
            bool gridChanged = false;
            if (IndexWinkel != (int)(Slider_Winkel.Value + 0.5))
            {
                gridChanged = true;
                // The IndexWinkel setter has already clamped the shift to the new row, so the
                // label read next uses a valid grid.
                IndexWinkel = (int)(Slider_Winkel.Value + 0.5);
                LabelWinkel.Content = "Winkel zur HWR: " + grids[IndexWinkel][IndexVerschiebung].target_criteria.deviationOrthogonalWindDirection.ToString("0.###") + " °";
                // Setting Slider_Verschiebung.Value raises its ValueChanged event synchronously,
                // which runs this method again before the following lines execute.
                if (Slider_Verschiebung.Value > grids[IndexWinkel].Length - 1)
                {
                    Slider_Verschiebung.Value = Math.Min(Slider_Verschiebung.Maximum, grids[IndexWinkel].Length - 1);
                    Slider_Verschiebung.Maximum = grids[IndexWinkel].Length - 1;
                    IndexVerschiebung = (int)(Slider_Verschiebung.Value + 0.5);
                    LabelVerschiebung.Content = "Parallelverschiebung: " + (IndexVerschiebung * input.SettingParameter.shift_Increment).ToString("0") + " m";
                }
                else
                {
                    Slider_Verschiebung.Maximum = grids[IndexWinkel].Length - 1;
                }
            }
            else if (IndexVerschiebung != (int)(Slider_Verschiebung.Value + 0.5))
            {
                gridChanged = true;
                IndexVerschiebung = (int)(Slider_Verschiebung.Value + 0.5);
                LabelVerschiebung.Content = "Parallelverschiebung: " + IndexVerschiebung.ToString("0") + " m";
            }
            // Converts the shift index to metres. Index 3 with a shift_Increment of 20 gives
            // "Parallelverschiebung: 60 m".
            if (gridChanged)
            {
                LabelVerschiebung.Content =
                    "Parallelverschiebung: " + (IndexVerschiebung * input.SettingParameter.shift_Increment)
                    .ToString("0.###") + " m";
            }

            // Redraws even when neither slider changed.
            drawing();
        }

        /// <summary>
        /// Wird beim Favoriten-Buttonclick benutzt, statt der offiziellen Änderungsmethoden des Sliders
        /// </summary>
        private void changedGassennetzWithFavButton()
        {
            // Works in the opposite direction to changedGassennetzWithSliders: the indexes are
            // already set and are written into the sliders. With gassenetzChangedWithButton true,
            // the ValueChanged events raised by these assignments come back here instead of
            // overwriting the indexes.
            bool gridChanged = false;
            if (IndexWinkel != (int)(Slider_Winkel.Value + 0.5))
            {
                gridChanged = true;
                // This assignment can re-enter the method through Slider_Winkel_ValueChanged. In
                // that nested call the angle already matches, so only the shift branch can run.
                Slider_Winkel.Value = IndexWinkel;
                LabelWinkel.Content = "Winkel zur HWR: " + grids[IndexWinkel][IndexVerschiebung].target_criteria.deviationOrthogonalWindDirection.ToString("0.##") + " °";
            }
            if (IndexVerschiebung != (int)(Slider_Verschiebung.Value + 0.5))
            {
                gridChanged = true;
                // The value is first limited to the current row, then Maximum is set for that row,
                // then the exact index is set.
                Slider_Verschiebung.Value = (int)Math.Min(IndexVerschiebung, grids[IndexWinkel].Length - 1);
                Slider_Verschiebung.Maximum = grids[IndexWinkel].Length - 1;
                Slider_Verschiebung.Value = IndexVerschiebung;
                LabelVerschiebung.Content = "Parallelverschiebung: " + (IndexVerschiebung * input.SettingParameter.shift_Increment).ToString("0.###") + " m";
            }


            // Redraws only if a slider had to be moved.
            if (gridChanged)
            {
                drawing();
            }
        }

        /// <summary>
        /// Chooses the sync direction by the flag. Slider moves by the user read the sliders; moves
        /// made from code write the indexes into the sliders.
        /// </summary>
        private void Slider_Winkel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (gassenetzChangedWithButton)
            {
                changedGassennetzWithFavButton();
                return;
            }
            else
            {
                changedGassennetzWithSliders();
            }
        }

        private void Slider_Verschiebung_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (gassenetzChangedWithButton)
            {
                changedGassennetzWithFavButton();
                return;
            }
            else
            {
                changedGassennetzWithSliders();
            }
        }

        /// <summary>
        /// The Name of the clicked MenuItem chooses which best grid to show. The flag stays true
        /// for the whole switch, so slider events raised inside changedGassennetzWithFavButton do
        /// not read the indexes back. An unknown name changes nothing.
        /// </summary>
        private void ButtonFavoritAnzeigen_Click(object sender, RoutedEventArgs e)
        {
            gassenetzChangedWithButton = true;

            String Name = (sender as MenuItem).Name;
            if (Name != null)
            {
                switch (Name)
                {
                    case "FavErschließungsgrad":
                        {

                            // The angle is set before the shift because the angle setter clamps
                            // the shift. Setting the shift afterwards restores the exact stored
                            // index. Each setter notifies the table once.
                            IndexWinkel = bestGrids.besteNetzErschliessung.winkelIndex;
                            IndexVerschiebung = bestGrids.besteNetzErschliessung.verschiebungIndex;
                            changedGassennetzWithFavButton();
                            break;
                        }
                    case "FavGassendichte":
                        {

                            IndexWinkel = bestGrids.besteNetzGassendichte.winkelIndex;
                            IndexVerschiebung = bestGrids.besteNetzGassendichte.verschiebungIndex;
                            changedGassennetzWithFavButton();
                            break;
                        }
                    case "FavGassenlaenge":
                        {

                            IndexWinkel = bestGrids.besteNetzGassenlänge.winkelIndex;
                            IndexVerschiebung = bestGrids.besteNetzGassenlänge.verschiebungIndex;
                            changedGassennetzWithFavButton();
                            break;
                        }
                    case "FavRueckeent":
                        {

                            IndexWinkel = bestGrids.besteNetzRueckeentfernung.winkelIndex;
                            IndexVerschiebung = bestGrids.besteNetzRueckeentfernung.verschiebungIndex;
                            changedGassennetzWithFavButton();
                            break;
                        }
                    case "FavBefIntens":
                        {

                            IndexWinkel = bestGrids.besteNetzBefahrungsinten.winkelIndex;
                            IndexVerschiebung = bestGrids.besteNetzBefahrungsinten.verschiebungIndex;
                            changedGassennetzWithFavButton();

                            break;
                        }
                    case "FavVerlustProdFl":
                        {

                            IndexWinkel = bestGrids.besteNetzVerlustProdFl.winkelIndex;
                            IndexVerschiebung = bestGrids.besteNetzVerlustProdFl.verschiebungIndex;
                            changedGassennetzWithFavButton();
                            break;
                        }
                    case "FavWindrichtung":
                        {

                            IndexWinkel = bestGrids.besteNetzWindrichtung.winkelIndex;
                            IndexVerschiebung = bestGrids.besteNetzWindrichtung.verschiebungIndex;
                            changedGassennetzWithFavButton();
                            break;
                        }
                }

            }
            // Restores normal slider handling once the jump is finished.
            gassenetzChangedWithButton = false;
        }

        /// <summary>
        /// Gassennetzgrenze
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_Verschiebung_Copy_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Both branches redraw, so the flag has no effect on this slider.
            if (gassenetzChangedWithButton)
            {
                drawing();
                return;
            }
            else
            {
                drawing();
            }
        }

        /// <summary>
        /// ViewButton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ViewTreeClicked(object sender, RoutedEventArgs e)
        {
            // Toggles expansion on click. The sender must be a TreeViewItem.
            TreeViewItem s = sender as TreeViewItem;

            if (s.IsExpanded)
            {
                s.IsExpanded = false;
            }
            else
            {
                s.IsExpanded = true;
            }
        }


        /// <summary>
        /// The expanded table window shares this window's view model, so it is closed together with
        /// it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (windowExpandedTableView != null)
            {
                windowExpandedTableView.Close();
            }
        }

        /// <summary>
        /// Checking this overlay switches the loss area overlay off, so the two are never drawn
        /// together.
        /// </summary>
        private void checkBox_Erschließung_anzeigen_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_Erschließung_anzeigen != null && checkBox_Verlust_anzeigen != null)
            {

                if (checkBox_Erschließung_anzeigen.IsChecked && checkBox_Verlust_anzeigen.IsChecked)
                {
                    checkBox_Verlust_anzeigen.IsChecked = false;
                }
                drawing();
            }
        }

        /// <summary>
        /// Mirror of the handler above: checking the loss area switches the development overlay
        /// off.
        /// </summary>
        private void checkBox_Verlust_anzeigen_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_Erschließung_anzeigen != null && checkBox_Verlust_anzeigen != null)
            {

                if (checkBox_Verlust_anzeigen.IsChecked && checkBox_Erschließung_anzeigen.IsChecked)
                {
                    checkBox_Erschließung_anzeigen.IsChecked = false;
                }
                drawing();
            }
        }

        /////\//\//\/// TOOLTIPS ///\//\///\/////
        /// <summary>
        /// Fängt an auf die Gasse zu zeigen, die nach der Mausposition angaben in der Alleys-Liste steht,
        /// dann wird die Methode drawing aufgerufen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mouseOverAlley(object sender, MouseEventArgs e)
        {
            // Finds the alley whose recomputed canvas endpoints lie within 1 pixel of the hovered
            // line's endpoints; the first match wins. For it, the method builds a distance label
            // at each end and an info label beside the middle, stores them and redraws. Without a
            // match nothing happens.
            Line item = sender as Line;

            foreach (var alley in grids[IndexWinkel][IndexVerschiebung].Alley)
            {

                Gasse20.Model.Point p1 = new Point(adjustViewX(alley.Points[0].X), adjustViewY(alley.Points[0].Y));
                Gasse20.Model.Point p2 = new Point(adjustViewX(alley.Points[1].X), adjustViewY(alley.Points[1].Y));
                if (p1.distance(new Point(item.X1, item.Y1)) < 1 && p2.distance(new Point(item.X2, item.Y2)) < 1)
                {
                    TextBlock distance1 = new TextBlock();
                    TextBlock distance2 = new TextBlock();
                    TextBlock gassenInfo = new TextBlock();

                    distance1.FontSize = 18;
                    distance2.FontSize = 18;

                    distance1.Background = Brushes.Transparent;
                    distance2.Background = Brushes.Transparent;

                    // A missing transport distance at an end point is shown as "X".
                    if (alley.Points[0].Transport_Distance != null)
                    {
                        distance1.Text = alley.Points[0].Transport_Distance.Value.ToString("0.##") + " m";
                    }
                    else
                    {
                        distance1.Text = "X";
                    }
                    if (alley.Points[1].Transport_Distance != null)
                    {
                        distance2.Text = alley.Points[1].Transport_Distance.Value.ToString("0.##") + " m";
                    }
                    else
                    {
                        distance2.Text = "X";
                    }

                    // Measuring with unlimited space fills DesiredSize with the unconstrained text
                    // size, which the placement below needs.
                    distance1.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    distance2.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));



                    // Starts each distance label centred on its end point.
                    Point p1Text = new Point(item.X1 - (distance1.DesiredSize.Width / 2), item.Y1 - (distance1.DesiredSize.Height / 2));
                    Point p2Text = new Point(item.X2 - (distance2.DesiredSize.Width / 2), item.Y2 - (distance2.DesiredSize.Height / 2));
                    // Unit vector along the line in canvas coordinates. It moves the labels off
                    // the line ends.
                    Point direction = new Point(item.X2 - item.X1, item.Y2 - item.Y1);
                    double length = Math.Sqrt(Math.Pow(item.X2 - item.X1, 2) + Math.Pow(item.Y2 - item.Y1, 2));

                    direction.X /= length;
                    direction.Y /= length;

                    double shiftByDirection = 15;
                    // Label 1 moves backwards beyond the start point and label 2 forwards beyond
                    // the end point. The distance is half the label size plus 15. For a
                    // left-to-right line, direction (1, 0), a 40 px wide label 1 moves 35 px left.
                    Point shiftPoint1 = new Point(-direction.X * (distance1.DesiredSize.Width / 2 + shiftByDirection), -direction.Y * (distance1.DesiredSize.Height / 2 + shiftByDirection));
                    Point shiftPoint2 = new Point(direction.X * (distance2.DesiredSize.Width / 2 + shiftByDirection), direction.Y * (distance2.DesiredSize.Height / 2 + shiftByDirection));

                    p1Text.X += shiftPoint1.X;
                    p1Text.Y += shiftPoint1.Y;

                    p2Text.X += shiftPoint2.X;
                    p2Text.Y += shiftPoint2.Y;

                    distance1.Margin = new Thickness(p1Text.X, p1Text.Y, 0, 0);
                    distance2.Margin = new Thickness(p2Text.X, p2Text.Y, 0, 0);

                    gassenInfo.Background = Brushes.Transparent;
                    gassenInfo.FontSize = 18;

                    gassenInfo.Text = "Gassenlänge: " + alley.length.ToString("0.##") + " m";
                    if (alley.mean_transport_distance != null)
                    {
                        gassenInfo.Text += "\nRückeentf.: " + ((double)alley.mean_transport_distance).ToString("0.##") + " m";
                    }
                    else
                    {
                        gassenInfo.Text += "\nRückeentf.: kein direkter Abtransport";
                    }

                    gassenInfo.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));

                    // Starts the info label centred on the line's midpoint.
                    Point pnew = new Point((item.X1 + item.X2) / 2 - gassenInfo.DesiredSize.Width / 2, (item.Y1 + item.Y2) / 2 - (gassenInfo.DesiredSize.Height / 2));


                    Point direction_Text = new Point(item.X2 - item.X1, item.Y2 - item.Y1);

                    double length_text = Math.Sqrt(Math.Pow(item.X2 - item.X1, 2) + Math.Pow(item.Y2 - item.Y1, 2));

                    direction_Text.X /= length_text;
                    direction_Text.Y /= length_text;

                    // Rotating the direction gives a perpendicular: (1, 0) becomes (0, -1), which
                    // points upward on the canvas.
                    Point orthDirection = new Point((direction_Text.Y), -direction_Text.X);

                    double shiftByOrthDirection = 20;
                    Point pnOrth = new Point(orthDirection.X * (shiftByOrthDirection + gassenInfo.DesiredSize.Width / 2), orthDirection.Y * (shiftByOrthDirection + gassenInfo.DesiredSize.Height / 2));

                    // If the label would leave the canvas on the perpendicular side, it is placed
                    // on the opposite side of the line instead. The check uses ActualWidth and
                    // ActualHeight.
                    if ((pnew.X + pnOrth.X < 0) || (pnew.X + pnOrth.X + gassenInfo.DesiredSize.Width > canvas.ActualWidth) || (pnew.Y + pnOrth.Y < 0) || (pnew.Y + pnOrth.Y + gassenInfo.DesiredSize.Height > canvas.ActualHeight))
                    {
                        pnew.X -= orthDirection.X * (shiftByOrthDirection + gassenInfo.DesiredSize.Width / 2);
                        pnew.Y -= orthDirection.Y * (shiftByOrthDirection + gassenInfo.DesiredSize.Height / 2);
                    }
                    else
                    {
                        pnew.X += orthDirection.X * (shiftByOrthDirection + gassenInfo.DesiredSize.Width / 2);
                        pnew.Y += orthDirection.Y * (shiftByOrthDirection + gassenInfo.DesiredSize.Height / 2);
                    }
                    gassenInfo.Margin = new Thickness(pnew.X, pnew.Y, 0, 0);

                    // drawing() adds these labels after the roads, so they appear above the grid
                    // lines.
                    this.tempControlsMouseOver.Add(gassenInfo);
                    this.tempControlsMouseOver.Add(distance1);
                    this.tempControlsMouseOver.Add(distance2);

                    drawing();
                    return;
                }
            }
        }
        /// <summary>
        /// Entfernt die Beschriftungen der Gasse, über der die Maus lag, und zeichnet neu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mouseLeaveAlley(object sender, MouseEventArgs e)
        {
            // Removing the hover labels and redrawing makes them disappear once the mouse leaves
            // the alley.
            this.tempControlsMouseOver.Clear();
            drawing();
        }

        // CLICK
        private void mouseClickedAlley(object sender, MouseEventArgs e)
        {
        }
        /////\//\//\/// TOOLTIPS end ///\//\///\/////


        private void prepareImageWindDirection(double angleWind)
        {
            // WPF rotates clockwise for positive angles, so 360 - angleWind turns the arrow
            // counter-clockwise by the wind angle around its centre. An angle of 90 gives a 270
            // degree clockwise turn, the same as 90 counter-clockwise.
            RotateTransform transform = new RotateTransform(360 - angleWind, windRoseArrow.Width / 2, windRoseArrow.Height / 2);
            windRoseArrow.RenderTransform = transform;
        }

        private void prepareTextblockWindDirection(double angleWind)
        {
            textBlockWindDirection.Background = Brushes.Transparent;
            textBlockWindDirection.Text = "HWR\n" + angleWind.ToString("0.##") + " °";
        }

        private void preparingTextBlockDetailsOfArea()
        {
            // Sizes are divided by 10000 for display in hectares: 25000 becomes 2.5 ha.
            // Percentages are the part divided by the total size times 100.
            textBlockDetailsPlanungsflaeche.Text =
                "Gesamtfläche:\t\t" + (resultData.getAreaSizes.getTotalAreaSize / 10000).ToString("0.###") + " ha";
            textBlockDetailsPlanungsflaeche.Text +=
                "\nHolzboden:\t\t" + (resultData.getAreaSizes.getPotentialDevelopAreaSize / 10000).ToString("0.###") +
                 " ha (" + ((resultData.getAreaSizes.getPotentialDevelopAreaSize / resultData.getAreaSizes.getTotalAreaSize) * 100).ToString("0.##") + " % der Gesamtfläche)";
            textBlockDetailsPlanungsflaeche.Text +=
                "\nAbfuhr- und Rückewege:\t" + (resultData.getAreaSizes.getForwarderwayAndForestRoadAreaSize / 10000).ToString("0.###") +
                 " ha (" + ((resultData.getAreaSizes.getForwarderwayAndForestRoadAreaSize / resultData.getAreaSizes.getTotalAreaSize) * 100).ToString("0.##") + " % der Gesamtfläche)";
            textBlockDetailsPlanungsflaeche.Text +=
                "\ngeplanter Gassenabstand:\t" + input.SettingParameter.optimal_alley_distance.ToString("0.###") + " m";
        }

        /// <summary>
        /// Scaling and input are switched together. adjustViewX and adjustViewY must use the bounds
        /// of the same CalcData that drawing() then reads.
        /// </summary>
        private void zoomButtonClicked(object sender, RoutedEventArgs e)
        {
            if (Zoomed)
            {
                Zoomed = false;
                setScaling(zoomOut);
                input = inputWithSourroundings;
            }
            else
            {
                Zoomed = true;
                setScaling(zoomIn);
                input = inputJustContour;
            }
            drawing();
        }

        private void mouseOverHWR(object sender, MouseEventArgs e)
        {
            // Only sets the flag; the wind rose appears through the redraw.
            showWindRose = true;
            drawing();
        }

        private void mouseLeaveHWR(object sender, MouseEventArgs e)
        {
            // Removes the wind rose directly, without a full redraw. With showWindRose false,
            // later redraws leave it out.
            if (canvas.Children.Contains(windRoseArrow))
            {
                canvas.Children.Remove(windRoseArrow);
            }
            if (canvas.Children.Contains(windRoseNOSW))
            {
                canvas.Children.Remove(windRoseNOSW);
            }
            showWindRose = false;
        }

        /// <summary>
        /// Adds the current grid to the table unless an entry with the same angle and shift index
        /// already exists. In that case the existing entry's designation is shown.
        /// </summary>
        private void GassenNetzSpeichern_Click(object sender, RoutedEventArgs e)
        {
            bool alreadyAdded = false;
            String gridNames = "";

            // Starts at index 1, so the first entry of ItemList is not compared. If several
            // entries match, the last one's designation is reported.
            for (int i = 1; i < tableDataManager.ItemList.Count; i++)
            {
                VMGassennetzAnzeigen.ItemForTable item = tableDataManager.ItemList[i];

                if (IndexWinkel == item.indexAngle && IndexVerschiebung == item.indexShiftment)
                {
                    alreadyAdded = true;
                    gridNames = item.gridDesignation;
                }
            }

            if (true == alreadyAdded)
            {
                System.Windows.MessageBox.Show(
                    "Das Gassennetz ist bereits unter der Bezeichnung \n\"" + gridNames + "\" enthalten.",
                    "INFO",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Asterisk);

                return;
            }

            tableDataManager.addNewGrid(false, "", grids[IndexWinkel][IndexVerschiebung], IndexWinkel, IndexVerschiebung);
        }

        private void deleteGridFromList(VMGassennetzAnzeigen.ItemForTable item)
        {
            // After the view model removes the entry, both list views are refreshed so neither
            // shows a removed row.
            tableDataManager.deleteGrid(item);

            listViewTabelle.Items.Refresh();
            if (windowExpandedTableView != null)
            {
                windowExpandedTableView.listViewTabelle.Items.Refresh();
            }
            gassenetzChangedWithButton = false;
        }

        private void changedSelection(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles clicks on table rows. A click inside a TextBox focuses it if the name is
        /// editable, and a click on a Button deletes the entry. Any other click changes the
        /// selection and the comparison grid, and can switch the displayed grid.
        /// </summary>
        private void itemClicked(object sender, MouseButtonEventArgs e)
        {
            //kriege ListViewItem
            ListViewItem item = sender as ListViewItem;


            if (item == null)
                return;

            VMGassennetzAnzeigen.ItemForTable HeaderOrItem = item.Content as VMGassennetzAnzeigen.ItemForTable;

            if (HeaderOrItem == null)
            {
                return;
            }

            DependencyObject original = (DependencyObject)e.OriginalSource;
            // Walks up at most 15 visual parents from the clicked element to find out whether the
            // click hit a TextBox or a Button.
            for (int i = 15; original != null && i > 0; original = VisualTreeHelper.GetParent(original), i--)
            {
                if (original is TextBox)
                {
                    if (!HeaderOrItem.gridDesignationReadOnly)
                    {
                        ((TextBox)(original)).Focus();
                    }
                    return;
                }
                else if (original is Button)
                {
                    deleteGridFromList(HeaderOrItem);
                    return;
                }
            }

            // Clicking the already selected row toggles comparison: it clears the comparison grid
            // if one is set, otherwise it sets this row.
            if (item.IsSelected)
            {
                if (tableDataManager.gridForComparison != null)
                {
                    tableDataManager.gridForComparisonChanged(null);
                }
                else
                {
                    tableDataManager.gridForComparisonChanged(HeaderOrItem);
                }
            }
            else
            {
                // Selecting another row moves an active comparison to that row. It also switches
                // the displayed grid to the row's indexes, angle first because the angle setter
                // clamps the shift.
                item.IsSelected = true;
                if (tableDataManager.gridForComparison != null)
                {
                    tableDataManager.gridForComparisonChanged(HeaderOrItem);
                }

                if (IndexWinkel != HeaderOrItem.indexAngle)
                {
                    IndexWinkel = HeaderOrItem.indexAngle;
                }
                if (IndexVerschiebung != HeaderOrItem.indexShiftment)
                {
                    IndexVerschiebung = HeaderOrItem.indexShiftment;
                }

                // The sliders are synced through the favourite path, with the flag set, so their
                // ValueChanged events do not overwrite the indexes just taken from the row.
                gassenetzChangedWithButton = true;
                changedGassennetzWithFavButton();
                gassenetzChangedWithButton = false;
            }

            // Both list views share the view model's data and need a refresh to show the new
            // selection state.
            listViewTabelle.Items.Refresh();
            if (windowExpandedTableView != null)
            {
                windowExpandedTableView.listViewTabelle.Items.Refresh();
            }

        }
        private void TableComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TableCBTransportDistance != null && tableDataManager != null)
            {
                // The combo box is passed by reference to the view model, which reacts to the new
                // choice. Refresh then recomputes the table values and both list views are
                // redrawn.
                tableDataManager.ComboBoxChoiceChanged(ref TableCBTransportDistance);

                tableDataManager.refresh();
                listViewTabelle.Items.Refresh();
                if (windowExpandedTableView != null)
                {
                    windowExpandedTableView.listViewTabelle.Items.Refresh();
                }
            }
        }

        public string permissibleGridName(string gridName)
        {
            return null;
        }

        private void TextBoxGridBezeichnung_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox))
            {
                return;
            }

            // Clearing keyboard focus on Return raises LostKeyboardFocus, whose handler commits
            // the entered name.
            if (e.Key == Key.Return)
            {
                Keyboard.ClearFocus();
            }
        }
        private void TextBoxGridBezeichnung_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Übernimmt die eingegebene Bezeichnung in das Tabellenelement. Ist sie leer, wird eine
        /// freie Standardbezeichnung vergeben, ist sie schon vergeben, wird eine Nummer angehängt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxGridBezeichnung_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Walks up at most 15 visual parents to find the ListViewItem that holds the edited
            // TextBox. If none is found, the name is not changed.
            TextBox text = sender as TextBox;

            if (text == null)
            {
                return;
            }

            DependencyObject original = (DependencyObject)e.OriginalSource;
            for (int i = 15; original != null && i > 0; original = VisualTreeHelper.GetParent(original), i--)
            {
                if (!(original is ListViewItem))
                {
                    continue;
                }

                VMGassennetzAnzeigen.ItemForTable item = (original as ListViewItem).Content as VMGassennetzAnzeigen.ItemForTable;

                if (item == null)
                {
                    return;
                }

                // An empty name gets the first free default "Gassennetz (n)". If "Gassennetz (1)"
                // is used by another entry, "Gassennetz (2)" is tried, and so on. The loop ends
                // because the item list is finite.
                if (text.Text == "")
                {
                    //freie Standardbezeichnung suchen
                    for (int number = 1; ; number++)
                    {
                        string defaultName = "Gassennetz (" + number.ToString() + ")";
                        // Comparing with other != item keeps the edited entry's own current name
                        // from counting as taken.
                        if (!tableDataManager.ItemList.Any(other => other != item && other.gridDesignation == defaultName))
                        {
                            item.gridDesignation = defaultName;
                            text.Text = defaultName;
                            return;
                        }
                    }
                }

                //bei doppelter Bezeichnung Nummer anhängen
                string newName = text.Text;
                int suffix = 1;
                // Each candidate is built from the typed text, so suffixes do not pile up. If
                // "Nord" and "Nord (1)" are taken, the result is "Nord (2)".
                while (tableDataManager.ItemList.Any(other => other != item && other.gridDesignation == newName))
                {
                    newName = text.Text + " (" + suffix.ToString() + ")";
                    suffix++;
                }
                item.gridDesignation = newName;
                text.Text = newName;
                return;
            }
        }
    }
}
