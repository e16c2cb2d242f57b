/*
 * A WPF window draws the input of a forest-area calculation on a canvas: the contour, forest
 * roads, forwarder ways, obstacles and connection points. It also steps the user through a
 * button-driven workflow: preprocessing, precheck, alley generation in a separate window, then
 * closing. World coordinates become canvas pixels through the min_x, max_y, scale_factor and shift
 * fields, which are copied from a ScaleForDisplaying instance; every drawing method reads them
 * through adjustViewX and adjustViewY. drawing() clears the canvas and rebuilds every shape from
 * whatever data set `input` currently holds. After preprocessing, two clones are kept (with
 * surroundings, and cut to the contour), and the zoom button swaps `input` and the scaling between
 * them as a pair.
 */
using Gasse20.Model;
using Gasse20.Preprocessing;
using MathNet.Spatial.Euclidean;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace DatenBeispieleAnzeigen
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Scalings for the two clones. zoomOut is built from the raw input in the constructor and
        /// rebuilt in phase 1. zoomIn stays null until phase 1 succeeds; that is also when the zoom
        /// button first appears.
        /// </summary>
        private ScaleForDisplaying zoomIn, zoomOut;
        /// <summary>
        /// True while the contour-only clone and zoomIn are shown; zoomButtonClicked flips it
        /// together with the data and the scaling.
        /// </summary>
        private bool zoomed = false;

        public bool alright;
        /// <summary>
        /// Workflow step, 1 to 4, that decides what button_next_Phase_Click runs; drawing() only
        /// shows the zoom button once this is above 1.
        /// </summary>
        private int phase = 1;
        private double frameWidthCanvas = 40, frameWidth = 15;

        /// <summary>
        /// Stays null until phase 1 succeeds; drawing() adds it only when set.
        /// </summary>
        TextBlock textBlockWindDirection;
        /// <summary>
        /// Images are built in prepareImageWindDirection and shown only while showWindRose is true,
        /// which hovering over the wind text sets.
        /// </summary>
        Image windRoseNOSW;
        Image windRoseArrow;
        bool showWindRose = false;
        /// <summary>
        /// Created once and reused; drawing() clears the canvas, so it has to add this button again
        /// on every redraw.
        /// </summary>
        Button buttonZoom;

        /// <summary>
        /// Copy taken after CutOutAroundContour, so it holds only the data inside the contour.
        /// </summary>
        Gasse20.Model.CalcData inputJustContour;
        /// <summary>
        /// The data set currently drawn and prechecked; zooming reassigns it to one of the two
        /// clones.
        /// </summary>
        Gasse20.Model.CalcData input;
        /// <summary>
        /// Copy taken before the cut, keeping ways, roads and obstacles around the contour.
        /// </summary>
        Gasse20.Model.CalcData inputWithSourroundings;
        /// <summary>
        /// drawingAlleys reads grids[indexWinkel][indexVerschiebung], so both indices must lie
        /// inside these arrays before it runs.
        /// </summary>
        AlleyGrid[][] grids = new AlleyGrid[0][];

        /// <summary>
        /// Set only at the end of the constructor, so checkbox events raised while the window is
        /// built, or while the constructor unchecks boxes, do not trigger a redraw early.
        /// </summary>
        bool preparingFinished;

        /// <summary>
        /// Pixels per world unit (as ScaleForDisplaying computes it); together with the shifts and
        /// minima it forms the world-to-canvas transform used by adjustViewX and adjustViewY.
        /// </summary>
        double scale_factor = 0;
        double shiftX = 0;
        double shiftY = 0;

        double min_x;
        double min_y;
        double max_y = 0;
        int indexWinkel, indexVerschiebung;


        /// <summary>
        /// The zoom button is built before InitializeComponent, and the scaling after it because it
        /// needs the canvas size. Saved settings, if any, are copied into the text boxes, and
        /// checkboxes for empty data lists are disabled before the first drawing.
        /// </summary>
        public MainWindow(Gasse20.Model.CalcData _input)
        {
            input = _input;
            preparingButtonZoom();


            InitializeComponent();

            // Needs canvas.Width and canvas.Height, which only exist once InitializeComponent has
            // run.
            zoomOut = new ScaleForDisplaying(input, canvas.Width, canvas.Height, frameWidthCanvas);

            GridVoreinstellungen.Visibility = Visibility.Hidden;
            // Without saved settings the text boxes are left as they are.
            if (input.SettingParameter != null)
            {
                setSettingParameter(input.SettingParameter);
            }

            var paletteHelper = new PaletteHelper();
            paletteHelper.SetLightDark(true);

            // Same six values that setScaling(zoomOut) would copy.
            max_y = zoomOut.max_y;
            min_x = zoomOut.min_x;
            min_y = zoomOut.min_y;
            scale_factor = zoomOut.scale_factor;
            shiftX = zoomOut.shiftX;
            shiftY = zoomOut.shiftY;

            // Unchecking here keeps drawing() from iterating empty lists, and disabling stops the
            // user from re-enabling them; preparingFinished is still false, so these changes cause
            // no redraw.
            if (input.ForwarderWays.Length == 0 && input.ForwarderAreas.Length == 0)
            {
                this.checkBox_Abfuhrwege_anzeigen.IsChecked = false;
                checkBox_Abfuhrwege_anzeigen.IsEnabled = false;
            }

            if (input.ForestRoads.Length == 0)
            {
                this.checkBox_Rückewege_anzeigen.IsChecked = false;
                checkBox_Rückewege_anzeigen.IsEnabled = false;
            }

            if (input.ObstacleArea.Length == 0)
            {
                this.checkBox_Hindernisse_anzeigen.IsChecked = false;
                checkBox_Hindernisse_anzeigen.IsEnabled = false;
            }

            // First render; only after it are checkbox events allowed to redraw.
            drawing();
            preparingFinished = true;
        }

        /// <summary>
        /// Computes the bounding box of contour, forwarder ways, forest roads and obstacles into
        /// min_x, min_y and max_y; max_x is local and dropped, and scale_factor is not touched. The
        /// maxima start at 0, so when every coordinate is negative they stay 0.
        /// </summary>
        public void getScaleFactorWithSurrounding(Gasse20.Model.CalcData input)
        {
            min_x = double.MaxValue / 2;
            min_y = double.MaxValue / 2;
            max_y = 0;
            double max_x = 0;

            foreach (Gasse20.Model.WayPoint p in input.Area.Points)
            {
                if (p.X > max_x) max_x = p.X;
                if (p.X < min_x) min_x = p.X;

                if (p.Y > max_y) max_y = p.Y;
                if (p.Y < min_y) min_y = p.Y;
            }

            foreach (Gasse20.Model.ForwarderWay fw in input.ForwarderWays)
            {
                foreach (WayPoint p in fw.Points)
                {
                    if (p.X > max_x) max_x = p.X;
                    if (p.X < min_x) min_x = p.X;

                    if (p.Y > max_y) max_y = p.Y;
                    if (p.Y < min_y) min_y = p.Y;
                }
            }

            foreach (Gasse20.Model.ForestRoad fr in input.ForestRoads)
            {
                foreach (WayPoint p in fr.Points)
                {
                    if (p.X > max_x) max_x = p.X;
                    if (p.X < min_x) min_x = p.X;

                    if (p.Y > max_y) max_y = p.Y;
                    if (p.Y < min_y) min_y = p.Y;
                }
            }

            foreach (Gasse20.Model.ObstacleArea o in input.ObstacleArea)
            {
                foreach (WayPoint p in o.Points)
                {
                    if (p.X > max_x) max_x = p.X;
                    if (p.X < min_x) min_x = p.X;

                    if (p.Y > max_y) max_y = p.Y;
                    if (p.Y < min_y) min_y = p.Y;
                }
            }
        }

        /// <summary>
        /// Does not reset the minima or max_y, so it extends the bounding box already held in the
        /// fields. Its factor is world units per pixel, keeping 50 pixels of margin. Example: a
        /// 1000-unit span on a 1050-pixel canvas gives 1000 / 1000 = 1; the larger of the two axis
        /// ratios wins.
        /// </summary>
        public void getScaleFactor(Gasse20.Model.Area kontur)
        {
            double max_x = 0;

            foreach (Gasse20.Model.WayPoint p in kontur.Points)
            {
                if (p.X > max_x) max_x = p.X;
                if (p.X < min_x) min_x = p.X;

                if (p.Y > max_y) max_y = p.Y;
                if (p.Y < min_y) min_y = p.Y;
            }

            double scalex = (max_x - min_x) / (canvas.Width - 50);
            double scaley = (max_y - min_y) / (canvas.Height - 50);

            scale_factor = Math.Max(scalex, scaley);
        }

        /// <summary>
        /// Copies all six transform values at once so that the adjustView methods never mix values
        /// from two scalings; call it before drawing().
        /// </summary>
        private void setScaling(ScaleForDisplaying scale)
        {
            this.scale_factor = scale.scale_factor;
            this.shiftX = scale.shiftX;
            this.shiftY = scale.shiftY;
            this.min_x = scale.min_x;
            this.min_y = scale.min_y;
            this.max_y = scale.max_y;

        }

        /// <summary>
        /// Bounding box of the given contour only, stored in min_x, min_y and max_y; scale_factor
        /// and the shifts stay unchanged.
        /// </summary>
        public void getScaleFactorJustContour(Gasse20.Model.Area kontur)
        {
            min_x = double.MaxValue / 2;
            min_y = double.MaxValue / 2;
            max_y = 0;
            double max_x = 0;

            foreach (Gasse20.Model.WayPoint p in kontur.Points)
            {
                if (p.X > max_x) max_x = p.X;
                if (p.X < min_x) min_x = p.X;

                if (p.Y > max_y) max_y = p.Y;
                if (p.Y < min_y) min_y = p.Y;
            }
        }



        /// <summary>
        /// Maps a world x to a canvas x. Example: min_x 100, scale 2, shiftX 40, x 150 gives (150 -
        /// 100) * 2 + 40 = 140.
        /// </summary>
        private double adjustViewX(double x)
        {
            return ((x - this.min_x) * scale_factor) + shiftX;
        }

        /// <summary>
        /// Measures from max_y downwards because canvas y grows downwards, which flips the picture
        /// vertically. Example: max_y 500, scale 2, shiftY 40, y 450 gives (500 - 450) * 2 + 40 =
        /// 140.
        /// </summary>
        private double adjustViewY(double y)
        {
            return ((this.max_y - y) * scale_factor) + shiftY;
        }

        /// <summary>
        /// Both branches yield p2's type, since in the first branch p1.Type equals p2.Type.
        /// </summary>
        public Kind getTypeOfLine(WayPoint p1, WayPoint p2)
        {
            if (p1.Type == p2.Type)
            {
                return p1.Type;
            }

            return p2.Type;
        }

        /// <summary>
        /// The order of adds is the z-order: obstacles lie under the contour, and the points, wind
        /// rose, wind text and zoom button end up on top. The wind text is re-added on every call
        /// because Clear removes it too.
        /// </summary>
        public void drawing()
        {
            this.canvas.Children.Clear();

            if (checkBox_Hindernisse_anzeigen.IsChecked.Value) this.drawingObstacles();
            drawingContour();

            if (checkBox_Rückewege_anzeigen.IsChecked.Value) this.drawingForestRoads();
            if (checkBox_Abfuhrwege_anzeigen.IsChecked.Value) this.drawingForwarderWays();
            this.drawingMainPoints();
            if (showWindRose && windRoseArrow != null && windRoseNOSW != null) this.drawingWindRose();
            if (textBlockWindDirection != null) this.drawingWindDirectionText();

            // Re-added here because Clear removed it; before phase 2 zoomIn does not exist, so the
            // button must stay hidden.
            if (phase > 1) canvas.Children.Add(buttonZoom);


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
        /// Draws each connection point of the jagged ConnPoints array as a 10-pixel hollow white
        /// circle.
        /// </summary>
        private void drawingMainPoints()
        {
            foreach (Gasse20.Model.ConnectionPoint[] cA in input.ConnPoints)
            {
                foreach (Gasse20.Model.ConnectionPoint cp in cA)
                {
                    Ellipse ell = new Ellipse();
                    ell.Width = 10;
                    ell.Height = 10;
                    ell.StrokeThickness = 2;
                    ell.Stroke = Brushes.White;
                    ell.Fill = new SolidColorBrush()
                    {
                        Color = Colors.Transparent
                    };

                    ell.HorizontalAlignment = HorizontalAlignment.Left;
                    ell.VerticalAlignment = VerticalAlignment.Center;
                    // The margin acts as the top-left position; subtracting half the size centres
                    // the circle on the point. Example: a point mapped to (200, 100) gives margin
                    // (195, 95).
                    ell.Margin = new Thickness(adjustViewX(cp.X) - (ell.Width / 2), adjustViewY(cp.Y) - (ell.Height / 2), 0, 0);
                    canvas.Children.Add(ell);
                }
            }
        }

        /// <summary>
        /// Fills the contour as a translucent polygon, then draws each edge from point i to point
        /// i+1, coloured by the type of the end point. Optional index labels follow.
        /// </summary>
        private void drawingContour()
        {
            Polygon pol = new Polygon();
            pol.Points = new PointCollection();
            pol.HorizontalAlignment = HorizontalAlignment.Left;
            pol.VerticalAlignment = VerticalAlignment.Center;
            pol.StrokeThickness = 1;
            pol.Stroke = Brushes.LightSlateGray;
            pol.Opacity = 0.5;
            pol.Fill = new SolidColorBrush() { Color = Colors.LightSlateGray };

            WayPoint[] pointsInput = input.Area.Points;

            // Stops one point short of the end; a WPF Polygon closes itself back to its first
            // point.
            for (int i = 0; i < pointsInput.Length - 1; i++)
            {
                pol.Points.Add(new System.Windows.Point(adjustViewX(pointsInput[i].X), adjustViewY(pointsInput[i].Y)));
            }


            canvas.Children.Add(pol);

            for (int i = 0; i < pointsInput.Length - 1; i++)
            {
                Line lin = new Line();
                lin.HorizontalAlignment = HorizontalAlignment.Left;
                lin.VerticalAlignment = VerticalAlignment.Center;
                lin.StrokeThickness = 2;

                lin.X1 = adjustViewX(pointsInput[i].X);
                lin.Y1 = adjustViewY(pointsInput[i].Y);
                lin.X2 = adjustViewX(pointsInput[i + 1].X);
                lin.Y2 = adjustViewY(pointsInput[i + 1].Y);
                Kind kind = pointsInput[i + 1].Type;


                // Area edges are transparent; kinds not listed here leave Stroke unset, so those
                // edges are not drawn.
                switch (kind)
                {
                    case Kind.Area:
                        lin.Stroke = Brushes.Transparent;
                        break;
                    case Kind.ForestRoad:
                        lin.Stroke = Brushes.Magenta;
                        break;
                    case Kind.BufferStat:
                        lin.Stroke = Brushes.Yellow;
                        break;
                    case Kind.Obstacle:
                        lin.Stroke = Brushes.DarkRed;
                        break;
                }

                canvas.Children.Add(lin);
            }

            // Labels every point, including the last, with its array index at its top-left
            // position.
            if (checkBox_KonturIndizes.IsChecked.Value)
            {
                for (int i = 0; i < pointsInput.Length; i++)
                {
                    TextBlock text = new TextBlock();
                    text.Background = Brushes.Transparent;
                    text.FontSize = 15;
                    text.Text = i.ToString();

                    text.Margin = new Thickness(adjustViewX(pointsInput[i].X), adjustViewY(pointsInput[i].Y), 0, 0);
                    canvas.Children.Add(text);
                }
            }

        }

        /// <summary>
        /// Draws each forest road as a yellow polyline; with index labels enabled, each road's
        /// index is placed at the point halfway along its length.
        /// </summary>
        private void drawingForestRoads()
        {
            for (int j = 0; j < input.ForestRoads.Length; j++)
            {
                Polyline pol = new Polyline();
                pol.Points = new PointCollection();
                pol.HorizontalAlignment = HorizontalAlignment.Left;
                pol.VerticalAlignment = VerticalAlignment.Center;
                pol.StrokeThickness = 2;
                pol.Stroke = Brushes.Yellow;
                for (int i = 0; i < input.ForestRoads[j].Points.Length; i++)
                {
                    pol.Points.Add(new System.Windows.Point()
                    {
                        X = adjustViewX(input.ForestRoads[j].Points[i].X),
                        Y = adjustViewY(input.ForestRoads[j].Points[i].Y)
                    });
                }
                canvas.Children.Add(pol);
            }

            if (checkBox_Rückewege_Indizes.IsChecked.Value)
            {
                for (int j = 0; j < input.ForestRoads.Length; j++)
                {
                    TextBlock text = new TextBlock();
                    text.Text = j.ToString();
                    text.Background = Brushes.Transparent;

                    // Total length over consecutive points, halved to give the target distance.
                    double length = 0;
                    for (int i = 0; i < input.ForestRoads[j].Points.Length - 1; i++)
                    {
                        length += input.ForestRoads[j].Points[i].distance(input.ForestRoads[j].Points[i + 1]);
                    }
                    length = length / 2;
                    double lengthUntilHalf = 0;

                    for (int i = 0; i < input.ForestRoads[j].Points.Length - 1; i++)
                    {
                        double lengthTemp = input.ForestRoads[j].Points[i].distance(input.ForestRoads[j].Points[i + 1]);
                        lengthUntilHalf += lengthTemp;

                        // The first segment whose running total passes the half holds the
                        // midpoint. Example: segment lengths 3, 4 and 5 give a half of 6; after
                        // the second segment the total is 7 > 6, so gap = 6 - 3 = 3 along that
                        // segment. lengthTemp cannot be 0 here, because a zero segment leaves the
                        // total unchanged and it would have passed already. A road with fewer than
                        // two points or zero length gets no label.
                        if (lengthUntilHalf > length)
                        {
                            // Unit direction vector of the segment, so that gap * slope moves
                            // exactly gap world units from its start.
                            Gasse20.Model.Point slope = new Gasse20.Model.Point(input.ForestRoads[j].Points[i + 1].X - input.ForestRoads[j].Points[i].X, input.ForestRoads[j].Points[i + 1].Y - input.ForestRoads[j].Points[i].Y);
                            slope.X /= lengthTemp;
                            slope.Y /= lengthTemp;

                            double gap = length - (lengthUntilHalf - lengthTemp);

                            Gasse20.Model.Point point = new Gasse20.Model.Point(input.ForestRoads[j].Points[i].X + (gap * slope.X), input.ForestRoads[j].Points[i].Y + (gap * slope.Y));

                            text.Margin = new Thickness(adjustViewX(point.X), adjustViewY(point.Y), 0, 0);

                            canvas.Children.Add(text);

                            // Stops after the first label so each road gets exactly one.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as drawingForestRoads, but with magenta polylines, the forwarder-way index
        /// checkbox and forwarder-way labels placed at half length.
        /// </summary>
        private void drawingForwarderWays()
        {
            for (int j = 0; j < input.ForwarderWays.Length; j++)
            {
                Polyline pol = new Polyline();
                pol.Points = new PointCollection();
                pol.HorizontalAlignment = HorizontalAlignment.Left;
                pol.VerticalAlignment = VerticalAlignment.Center;
                pol.StrokeThickness = 2;
                pol.Stroke = Brushes.Magenta;
                for (int i = 0; i < input.ForwarderWays[j].Points.Length; i++)
                {
                    pol.Points.Add(new System.Windows.Point()
                    {
                        X = adjustViewX(input.ForwarderWays[j].Points[i].X),
                        Y = adjustViewY(input.ForwarderWays[j].Points[i].Y)
                    });
                }
                canvas.Children.Add(pol);
            }
            if (checkBox_Abfuhrwege_Indizes.IsChecked.Value)
            {
                for (int j = 0; j < input.ForwarderWays.Length; j++)
                {
                    TextBlock text = new TextBlock();
                    text.Text = j.ToString();
                    text.Background = Brushes.Transparent;

                    double length = 0;
                    for (int i = 0; i < input.ForwarderWays[j].Points.Length - 1; i++)
                    {
                        length += input.ForwarderWays[j].Points[i].distance(input.ForwarderWays[j].Points[i + 1]);
                    }
                    length = length / 2;
                    double lengthUntilHalf = 0;

                    for (int i = 0; i < input.ForwarderWays[j].Points.Length - 1; i++)
                    {
                        double lengthTemp = input.ForwarderWays[j].Points[i].distance(input.ForwarderWays[j].Points[i + 1]);
                        lengthUntilHalf += lengthTemp;

                        // Same midpoint search: the first segment whose running total exceeds the
                        // half length holds the label point, offset by gap along the segment's
                        // unit direction.
                        if (lengthUntilHalf > length)
                        {
                            Gasse20.Model.Point slope = new Gasse20.Model.Point(input.ForwarderWays[j].Points[i + 1].X - input.ForwarderWays[j].Points[i].X, input.ForwarderWays[j].Points[i + 1].Y - input.ForwarderWays[j].Points[i].Y);
                            slope.X /= lengthTemp;
                            slope.Y /= lengthTemp;

                            double gap = length - (lengthUntilHalf - lengthTemp);

                            Gasse20.Model.Point point = new Gasse20.Model.Point(input.ForwarderWays[j].Points[i].X + (gap * slope.X), input.ForwarderWays[j].Points[i].Y + (gap * slope.Y));

                            text.Margin = new Thickness(adjustViewX(point.X), adjustViewY(point.Y), 0, 0);

                            canvas.Children.Add(text);

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each obstacle becomes a red polygon with a dark red outline; the last point is left out,
        /// as with the contour, because the polygon closes itself.
        /// </summary>
        private void drawingObstacles()
        {
            for (int j = 0; j < input.ObstacleArea.Length; j++)
            {
                Polygon pol = new Polygon();
                pol.Stroke = Brushes.DarkRed;
                pol.HorizontalAlignment = HorizontalAlignment.Left;
                pol.VerticalAlignment = VerticalAlignment.Center;
                pol.StrokeThickness = 2;
                pol.Fill = new SolidColorBrush()
                {
                    Color = Colors.Red
                };
                pol.Points = new PointCollection();
                for (int i = 0; i < input.ObstacleArea[j].Points.Length - 1; i++)
                {
                    pol.Points.Add(new System.Windows.Point()
                    {
                        X = adjustViewX(input.ObstacleArea[j].Points[i].X),
                        Y = adjustViewY(input.ObstacleArea[j].Points[i].Y)
                    });
                }
                canvas.Children.Add(pol);
            }
        }

        /// <summary>
        /// Draws every alley of the selected grid as a dark green line between its first two
        /// points.
        /// </summary>
        private void drawingAlleys()
        {
            foreach (var line in grids[indexWinkel][indexVerschiebung].Alley)
            {
                Line l = new Line();

                l.X1 = adjustViewX(line.Points[0].X);
                l.Y1 = adjustViewY(line.Points[0].Y);
                l.X2 = adjustViewX(line.Points[1].X);
                l.Y2 = adjustViewY(line.Points[1].Y);

                l.HorizontalAlignment = HorizontalAlignment.Left;
                l.VerticalAlignment = VerticalAlignment.Center;

                l.StrokeThickness = 2;

                l.Stroke = Brushes.DarkGreen;

                canvas.Children.Add(l);
            }
        }

        /// <summary>
        /// Only builds the button and wires its handler; drawing() decides when it is on the
        /// canvas.
        /// </summary>
        private void preparingButtonZoom()
        {
            buttonZoom = new Button
            {
                Margin = new Thickness(150, 15, 0, 0),
                Content = "Zoom"
            };
            buttonZoom.Click += zoomButtonClicked;
        }


        private void setSettingParameter(Restriction settings)
        {
            textBoxMinAbstand.Text = settings.alley_Distance.min.ToString();
            textBoxMaxAbstand.Text = settings.alley_Distance.max.ToString();
            textBoxMaxGassenlaenge.Text = settings.max_Alley_Lenght.ToString();
            textBoxInkrementWinkel.Text = settings.angle_Increment.ToString();
            textBoxInkrementVerschiebung.Text = settings.shift_Increment.ToString();

            checkBox_Windrichtung_beruecksichtigen.IsChecked = settings.account_Wind;
            textBoxHauptwindrichtung.Text = settings.windDirection.ToString();

            textBoxAbweichungsToleranz.Text = settings.deviation_Tolerance.ToString();

            textBoxOptAbstand.Text = settings.optimal_alley_distance.ToString();
            textBoxHarvesterKapazitaet.Text = settings.harvester_transport_capacity.ToString();
            textBoxHarvesterGreifreichweite.Text = settings.harvester_grab_reach.ToString();
            textBoxBreiteAbfuhrWeg.Text = settings.forwarderWayWidth.ToString();
            textBoxBreiteRueckeWeg.Text = settings.forestRoadWidth.ToString();
            textBoxBreiteGasse.Text = settings.alleyWidth.ToString();

            textBoxKostenErschließung.Text = settings.costsLessDevelopArea.ToString();
            textBoxKostenVerlustflaeche.Text = settings.costsHigherLostOfProdArea.ToString();
            textBoxKostenRueckeEntfernung.Text = settings.costsHigherMeanTransportDistance.ToString();
        }

        private Restriction getSettingParameter()
        {
            return new Restriction()
            {
                alley_Distance = new Range(Convert.ToDouble(textBoxMinAbstand.Text), Convert.ToDouble(textBoxMaxAbstand.Text)),
                max_Alley_Lenght = Convert.ToDouble(textBoxMaxGassenlaenge.Text),
                angle_Increment = Convert.ToDouble(textBoxInkrementWinkel.Text),
                shift_Increment = Convert.ToDouble(textBoxInkrementVerschiebung.Text),

                account_Wind = (bool)checkBox_Windrichtung_beruecksichtigen.IsChecked,
                windDirection = Convert.ToDouble(textBoxHauptwindrichtung.Text),

                deviation_Tolerance = Convert.ToDouble(textBoxAbweichungsToleranz.Text),

                optimal_alley_distance = Convert.ToDouble(textBoxOptAbstand.Text),
                harvester_transport_capacity = Convert.ToDouble(textBoxHarvesterKapazitaet.Text),
                harvester_grab_reach = Convert.ToDouble(textBoxHarvesterGreifreichweite.Text),
                forwarderWayWidth = Convert.ToDouble(textBoxBreiteAbfuhrWeg.Text),
                forestRoadWidth = Convert.ToDouble(textBoxBreiteRueckeWeg.Text),
                alleyWidth = Convert.ToDouble(textBoxBreiteGasse.Text),

                costsLessDevelopArea = Convert.ToDouble(textBoxKostenErschließung.Text),
                costsHigherLostOfProdArea = Convert.ToDouble(textBoxKostenVerlustflaeche.Text),
                costsHigherMeanTransportDistance = Convert.ToDouble(textBoxKostenRueckeEntfernung.Text),
            };
        }

        /// <summary>
        /// Shared handler for the display checkboxes; each index checkbox is visible only while its
        /// layer is shown. The handler then redraws.
        /// </summary>
        private void checkBoxen_Was_soll_alles_angezeigt_werden(object sender, RoutedEventArgs e)
        {
            if (preparingFinished)
            {
                if (this.checkBox_Abfuhrwege_anzeigen.IsChecked.Value)
                {
                    if (checkBox_Abfuhrwege_Indizes.Visibility == Visibility.Hidden)
                    {
                        checkBox_Abfuhrwege_Indizes.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Unchecks before hiding, so that index labels of a hidden layer do not come
                    // back when the layer is shown again.
                    if (checkBox_Abfuhrwege_Indizes.Visibility == Visibility.Visible)
                    {
                        checkBox_Abfuhrwege_Indizes.IsChecked = false;
                        checkBox_Abfuhrwege_Indizes.Visibility = Visibility.Hidden;
                    }

                }

                if (this.checkBox_Rückewege_anzeigen.IsChecked.Value)
                {
                    if (checkBox_Rückewege_Indizes.Visibility == Visibility.Hidden)
                    {
                        checkBox_Rückewege_Indizes.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (checkBox_Rückewege_Indizes.Visibility == Visibility.Visible)
                    {
                        checkBox_Rückewege_Indizes.IsChecked = false;
                        checkBox_Rückewege_Indizes.Visibility = Visibility.Hidden;
                    }

                }

                drawing();
            }
        }

        /// <summary>
        /// Only relabels the checkbox; the value itself is read in getSettingParameter.
        /// </summary>
        private void checkBox_Windrichtung_beruecksichtigt(object sender, RoutedEventArgs e)
        {
            if (this.checkBox_Windrichtung_beruecksichtigen.IsChecked.Value)
            {
                this.checkBox_Windrichtung_beruecksichtigen.Content = "Ja";
            }
            else
            {
                this.checkBox_Windrichtung_beruecksichtigen.Content = "Nein";
            }
        }


        /// <summary>
        /// Parses the settings and validates the data. It then runs the preprocessing steps on
        /// input, keeps one clone before and one after cutting around the contour, and starts
        /// zoomed out on the clone with surroundings.
        /// </summary>
        private void phase1_Vorverarbeitung()
        {
            GridVoreinstellungen.Visibility = Visibility.Hidden;
            ButtonVoreinstellungen.Visibility = Visibility.Hidden;


            // On a parse error the settings panel returns and phase stays 1, so the next click
            // retries.
            try
            {
                input.SettingParameter = getSettingParameter();
            }
            catch (FormatException)
            {
                label_Information.Content = "Die Voreinstellungen enthalten ein leeres oder nicht numerisches Feld.";
                GridVoreinstellungen.Visibility = Visibility.Visible;
                ButtonVoreinstellungen.Visibility = Visibility.Visible;
                return;
            }

            CheckFaultyCalcData faultyCheck = new CheckFaultyCalcData(input);
            if (faultyCheck.isCalcDataCorrect())
            {
                // These steps change input in place, in this order; CutOutAroundContour has to
                // come after the clone below, or the surroundings would be lost.
                RehashCalcData.ClipWays.Execute(input);
                RehashCalcData.WaysThroughObstacles.Execute(input);
                RehashCalcData.AddTransportDistancesToWaysAndRoads.Execute(input);
                RehashCalcData.RehashContour.Execute(input);

                inputWithSourroundings = input.Clone();

                RehashCalcData.CutOutAroundContour.Execute(input);

                inputJustContour = input.Clone();

                // Matches zoomed being false and setScaling(zoomOut) below, keeping data and
                // scaling paired.
                input = inputWithSourroundings;

                getScaleFactorJustContour(inputJustContour.Area);

                zoomIn = new ScaleForDisplaying(inputJustContour, canvas.Width, canvas.Height, frameWidthCanvas);
                zoomOut = new ScaleForDisplaying(inputWithSourroundings, canvas.Width, canvas.Height, frameWidthCanvas);

                setScaling(zoomOut);

                label_Information.Content = "Vorverarbeitung abgeschlossen!";
                button_Daten_aufbereiten.Content = "Precheck";
                // Normalises the wind angle: -90 gives 270 and 450 gives 90. C# % keeps the sign,
                // so -400 gives -40.
                prepareTextblockWindDirection((input.SettingParameter.windDirection + 360) % 360);
                prepareImageWindDirection((input.SettingParameter.windDirection + 360) % 360);
                phase = 2;
                drawing();
            }
            else
            {
                // Invalid data skips straight to phase 4, so the next click closes the window.
                label_Information.Content = faultyCheck.getDetails();
                button_Daten_aufbereiten.Content = "Beenden";
                phase = 4;
            }
        }

        /// <summary>
        /// Runs the precheck on whichever clone `input` holds at that moment, which depends on the
        /// zoom state.
        /// </summary>
        private void phase2_Precheck()
        {
            Gasse20.Preprocessing.Precheck precheck = new Gasse20.Preprocessing.Precheck(this.input);

            if (precheck.Alright)
            {
                label_Information.Content = "Precheck erfolgreich!";
                button_Daten_aufbereiten.Content = "Gassen generieren";
                phase = 3;
            }
            else
            {
                label_Information.Content = "Precheck nicht erfolgreich\n";
                label_Information.Content += precheck.Details;
                button_Daten_aufbereiten.Content = "Beenden";
                phase = 4;
            }
            // These separator lines are drawn over the current picture only; the next drawing()
            // clears them.
            if (precheck.separationByObstacle.polygonObstacleSchneider.Length != 0) drawingObstacleTrenner(precheck.separationByObstacle.polygonObstacleSchneider);
        }


        /// <summary>
        /// Opens the generation window without blocking and hands it both clones. When that window
        /// closes with at least one alley grid, a display window opens for the result. This window
        /// moves to phase 4 at once.
        /// </summary>
        private void phase3_Gassennetze_generieren()
        {
            Windows.WindowGassengenerierung generierung = new Windows.WindowGassengenerierung(inputJustContour, inputWithSourroundings);
            generierung.Closing += (sender, e) =>
            {
                if (generierung.ResultData != null && generierung.ResultData.getAlleyGrids.Length != 0)
                {
                    new WindowGassennetzeAnzeigen(generierung.ResultData, inputJustContour, inputWithSourroundings).Show();
                }
            };
            generierung.Show();

            button_Daten_aufbereiten.Content = "Beenden";
            phase = 4;
        }

        private void phase4_Beenden()
        {
            this.Close();
        }

        /// <summary>
        /// Each click runs the current phase; the phase methods advance `phase` themselves.
        /// </summary>
        private void button_next_Phase_Click(object sender, RoutedEventArgs e)
        {
            switch (phase)
            {
                case 1:
                    phase1_Vorverarbeitung();
                    break;
                case 2:
                    phase2_Precheck();
                    break;
                case 3:
                    phase3_Gassennetze_generieren();
                    break;
                case 4:
                    phase4_Beenden();
                    break;
            }
        }

        /// <summary>
        /// Swaps the scaling and the data set together; drawing with one clone's data and the
        /// other's scaling would misplace every shape.
        /// </summary>
        private void zoomButtonClicked(object sender, RoutedEventArgs e)
        {
            if (zoomed)
            {
                zoomed = false;
                setScaling(zoomOut);
                input = inputWithSourroundings;
            }
            else
            {
                zoomed = true;
                setScaling(zoomIn);
                input = inputJustContour;
            }

            drawing();
        }

        /// <summary>
        /// Draws every edge of every separator polygon as a 3-pixel light yellow line, flattened
        /// with SelectMany.
        /// </summary>
        private void drawingObstacleTrenner(MathNet.Spatial.Euclidean.Polygon2D[] polys)
        {
            foreach (LineSegment2D edge in polys.SelectMany(poly => poly.Edges))
            {

                Line l = new Line();
                l.HorizontalAlignment = HorizontalAlignment.Left;
                l.VerticalAlignment = VerticalAlignment.Center;
                l.StrokeThickness = 3;

                l.X1 = adjustViewX(edge.StartPoint.X);
                l.Y1 = adjustViewY(edge.StartPoint.Y);
                l.X2 = adjustViewX(edge.EndPoint.X);
                l.Y2 = adjustViewY(edge.EndPoint.Y);
                l.Stroke = Brushes.LightYellow;
                canvas.Children.Add(l);
            }
        }

        /// <summary>
        /// Toggles the settings panel.
        /// </summary>
        private void ButtonVoreinstellungen_Click(object sender, RoutedEventArgs e)
        {
            if (GridVoreinstellungen.IsVisible)
            {
                GridVoreinstellungen.Visibility = Visibility.Hidden;
            }
            else
            {
                GridVoreinstellungen.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds two 150 by 150 images at the top left. The rose image stays fixed and the arrow
        /// is rotated by the wind angle. If either PNG is missing from the relative Images folder,
        /// it returns early, leaving the images without a source.
        /// </summary>
        private void prepareImageWindDirection(double angleWind)
        {
            windRoseNOSW = new Image();
            windRoseArrow = new Image();

            windRoseNOSW.HorizontalAlignment = HorizontalAlignment.Left;
            windRoseNOSW.VerticalAlignment = VerticalAlignment.Top;
            windRoseNOSW.Width = 150;
            windRoseNOSW.Height = 150;
            windRoseNOSW.Margin = new Thickness(15, 15, 0, 0);
            windRoseNOSW.Stretch = Stretch.Fill;

            windRoseArrow.HorizontalAlignment = HorizontalAlignment.Left;
            windRoseArrow.VerticalAlignment = VerticalAlignment.Top;
            windRoseArrow.Width = 150;
            windRoseArrow.Height = 150;
            windRoseArrow.Margin = new Thickness(15, 15, 0, 0);
            windRoseArrow.Stretch = Stretch.Fill;

            BitmapImage image1 = new BitmapImage();
            BitmapImage image2 = new BitmapImage();
            string pathRoseNOSW = "Images\\WindRoseNOSW.png";
            string pathRoseArrow = "Images\\WindRoseArrow.png";
            if (File.Exists(pathRoseNOSW))
            {
                image1.BeginInit();
                image1.UriSource = new Uri(pathRoseNOSW, UriKind.RelativeOrAbsolute);
                image1.EndInit();
            }
            else
            {
                return;
            }

            if (File.Exists(pathRoseArrow))
            {
                image2.BeginInit();
                image2.UriSource = new Uri(pathRoseArrow, UriKind.RelativeOrAbsolute);
                image2.EndInit();
            }
            else
            {
                return;
            }

            windRoseArrow.Source = image2;
            windRoseNOSW.Source = image1;

            windRoseArrow.OpacityMask = Brushes.Black;
            windRoseNOSW.OpacityMask = Brushes.Black;

            // Rotates about the image centre (75, 75). WPF angles turn clockwise, so a wind angle
            // of 90 gives a turn of 270 degrees.
            RotateTransform rt = new RotateTransform(360 - angleWind, windRoseArrow.Width / 2, windRoseArrow.Height / 2);
            windRoseArrow.RenderTransform = rt;
            windRoseNOSW.Measure(new System.Windows.Size(Double.MaxValue, Double.MaxValue));
            windRoseArrow.Measure(new System.Windows.Size(Double.MaxValue, Double.MaxValue));
        }

        /// <summary>
        /// Creates the wind direction label with at most two decimals. Example: 270.456 becomes
        /// "270.46 °". Hovering over the label shows the wind rose.
        /// </summary>
        private void prepareTextblockWindDirection(double angleWind)
        {
            textBlockWindDirection = new TextBlock
            {
                Background = Brushes.Transparent,
                FontSize = 18,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 5, 0, 0),
                Text = "HWR\n" + angleWind.ToString("0.##") + " °"
            };

            textBlockWindDirection.MouseEnter += mouseOverHWR;
            textBlockWindDirection.MouseLeave += mouseLeaveHWR;
        }

        /// <summary>
        /// Redraws so that drawing() adds the rose while showWindRose is true.
        /// </summary>
        private void mouseOverHWR(object sender, MouseEventArgs e)
        {
            showWindRose = true;
            drawing();
        }
        /// <summary>
        /// Removes the rose images directly without a full redraw; the flag is cleared so the next
        /// drawing() leaves them out.
        /// </summary>
        private void mouseLeaveHWR(object sender, MouseEventArgs e)
        {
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
        /// Fits the bounding box of contour, forwarder ways, forest roads and obstacles into the
        /// canvas minus frameWidth on every side. It takes the smaller axis scale so that
        /// everything fits, then centres the drawing. Example: an 800 by 600 canvas with frame 40
        /// leaves 720 by 520; data 360 by 130 gives scales 2 and 4, so 2 is used, shiftX = 40 +
        /// (720 - 720) / 2 = 40 and shiftY = 40 + (520 - 260) / 2 = 170. If all points share one x,
        /// scalex becomes infinity and scaley is chosen.
        /// </summary>
        private class ScaleForDisplaying
        {
            public double shiftX;
            public double shiftY;
            public double scale_factor;
            public double min_x = double.MaxValue / 2;
            public double min_y = double.MaxValue / 2;
            public double max_y;
            private double max_x;
            public ScaleForDisplaying(CalcData input, double canvasWidth, double canvasHeight, double frameWidth)
            {
                min_x = double.MaxValue / 2;
                min_y = double.MaxValue / 2;
                max_y = -double.MaxValue / 2;
                max_x = -double.MaxValue / 2;
                shiftX = 0;
                shiftY = 0;

                foreach (WayPoint p in input.Area.Points)
                {
                    if (p.X > max_x) max_x = p.X;
                    if (p.X < min_x) min_x = p.X;

                    if (p.Y > max_y) max_y = p.Y;
                    if (p.Y < min_y) min_y = p.Y;
                }

                foreach (ForwarderWay fw in input.ForwarderWays)
                {
                    foreach (WayPoint p in fw.Points)
                    {
                        if (p.X > max_x) max_x = p.X;
                        if (p.X < min_x) min_x = p.X;

                        if (p.Y > max_y) max_y = p.Y;
                        if (p.Y < min_y) min_y = p.Y;
                    }
                }

                foreach (ForestRoad fr in input.ForestRoads)
                {
                    foreach (WayPoint p in fr.Points)
                    {
                        if (p.X > max_x) max_x = p.X;
                        if (p.X < min_x) min_x = p.X;

                        if (p.Y > max_y) max_y = p.Y;
                        if (p.Y < min_y) min_y = p.Y;
                    }
                }

                foreach (Gasse20.Model.ObstacleArea o in input.ObstacleArea)
                {
                    foreach (WayPoint p in o.Points)
                    {
                        if (p.X > max_x) max_x = p.X;
                        if (p.X < min_x) min_x = p.X;

                        if (p.Y > max_y) max_y = p.Y;
                        if (p.Y < min_y) min_y = p.Y;
                    }
                }

                double canvasWidthWhereToDrawTheGrid = canvasWidth - 2 * frameWidth;
                double canvasHeightWhereToDrawTheGrid = canvasHeight - 2 * frameWidth;

                double scalex = (canvasWidthWhereToDrawTheGrid) / (max_x - min_x);
                double scaley = (canvasHeightWhereToDrawTheGrid) / (max_y - min_y);

                if (scalex < scaley)
                {
                    this.scale_factor = scalex;
                }
                else
                {
                    this.scale_factor = scaley;
                }

                shiftX += frameWidth;
                shiftY += frameWidth;
                shiftX += ((canvasWidthWhereToDrawTheGrid) - (max_x - min_x) * scale_factor) / 2;
                shiftY += ((canvasHeightWhereToDrawTheGrid) - (max_y - min_y) * scale_factor) / 2;
            }
        }

        public struct OwnLine
        {
            Line line;
            int lineIndex;
            int pointIndex;
        }
    }
}
