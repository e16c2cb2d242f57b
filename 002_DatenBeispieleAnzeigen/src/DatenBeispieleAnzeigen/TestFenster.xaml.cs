/*
 * Draws slope obstacle polygons, their holes and an area contour onto the window's canvas, in a
 * coordinate space shifted and halved to fit the view. The constructor draws through
 * removedPointView, which simplifies each obstacle outline with Clipper before drawing; normalView
 * draws the raw points. Both paths map every coordinate through adjustViewX and adjustViewY and
 * add shapes to CanvasOfWindow in the same order: each red obstacle, then its holes, then the
 * magenta contour segments. Holes are filled white and added after their obstacle, so they are
 * painted over the red fill.
 */
using Gasse20.Model;
using System.Collections.Generic;
using ClipperLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace DatenBeispieleAnzeigen
{
    /// <summary>
    /// Interaktionslogik für TestFenster.xaml
    /// </summary>
    public partial class TestFenster : Window
    {
        /// <summary>
        /// Offsets subtracted from every incoming coordinate before halving, so input points near
        /// these values land near the canvas origin.
        /// </summary>
        const int xMin = 624000;
        const int yMin = 5732000;
        public TestFenster(SlopeObstacleArea[] obstacles, WayPoint[] areaContour)
        {
            // The canvas must exist before drawing, so InitializeComponent has to run before
            // removedPointView.
            InitializeComponent();
            removedPointView(obstacles, areaContour);
        }

        /// <param name="obstacles"></param>
        private void normalView(SlopeObstacleArea[] obstacles, WayPoint[] areaContour)
        {
            foreach (SlopeObstacleArea obstacle in obstacles)
            {
                WayPoint[] contour = obstacle.PolygonContour.Points;
                //Polygon konstruieren
                Polygon polygon = new Polygon();
                polygon.Points = new PointCollection();
                polygon.HorizontalAlignment = HorizontalAlignment.Left;
                polygon.VerticalAlignment = VerticalAlignment.Center;
                polygon.StrokeThickness = 2;
                polygon.Stroke = Brushes.DarkRed;
                polygon.Opacity = 0.9;
                polygon.Fill = new SolidColorBrush() { Color = Colors.Red };

                // Every point except the last is added, and a WPF Polygon joins its last added
                // point back to the first.
                for (int i = 0; i < contour.Length - 1; i++)
                {
                    polygon.Points.Add(new Point(adjustViewX(contour[i].X), adjustViewY(contour[i].Y)));
                }
                this.CanvasOfWindow.Children.Add(polygon);

                //Hole des Polygons
                foreach (Way hole in obstacle.PolygonHoles)
                {
                    WayPoint[] holeContour = hole.Points;

                    Polygon holePolygon = new Polygon();
                    holePolygon.Points = new PointCollection();
                    holePolygon.HorizontalAlignment = HorizontalAlignment.Left;
                    holePolygon.VerticalAlignment = VerticalAlignment.Center;
                    holePolygon.StrokeThickness = 2;
                    holePolygon.Stroke = Brushes.DarkRed;
                    holePolygon.Opacity = 0.9;
                    holePolygon.Fill = new SolidColorBrush() { Color = Colors.White };

                    for (int p = 0; p < holeContour.Length - 1; p++)
                    {
                        holePolygon.Points.Add(new Point(adjustViewX(holeContour[p].X), adjustViewY(holeContour[p].Y)));
                    }
                    this.CanvasOfWindow.Children.Add(holePolygon);
                }
            }

            // Draws the contour as separate segments from each point to the next, so n points give
            // n-1 lines, and fewer than two points draw nothing.
            for (int p = 0; p < areaContour.Length - 1; p++)
            {
                WayPoint[] contour = areaContour;
                //Polygon konstruieren
                Line areaContourLine = new Line();
                areaContourLine.HorizontalAlignment = HorizontalAlignment.Left;
                areaContourLine.VerticalAlignment = VerticalAlignment.Center;
                areaContourLine.StrokeThickness = 2;
                areaContourLine.Stroke = Brushes.Magenta;

                areaContourLine.X1 = adjustViewX(contour[p].X);
                areaContourLine.Y1 = adjustViewY(contour[p].Y);
                areaContourLine.X2 = adjustViewX(contour[p + 1].X);
                areaContourLine.Y2 = adjustViewY(contour[p + 1].Y);
                this.CanvasOfWindow.Children.Add(areaContourLine);
            }
        }

        /// <param name="obstacles"></param>
        private void removedPointView(SlopeObstacleArea[] obstacles, WayPoint[] areaContour)
        {
            foreach (SlopeObstacleArea obstacle in obstacles)
            {
                // Coordinates are scaled by 1000 and truncated to integers, because Clipper works
                // on IntPoint.
                List<IntPoint> clipperPoly = convertWayToClipperPoly(obstacle.PolygonContour.Points, 1000);
                // The tolerance is 2830 in scaled units, which is 2.83 in input units. Clipper's
                // CleanPolygon drops vertices that lie within this distance of neighbouring
                // vertices or are nearly collinear with them.
                clipperPoly = Clipper.CleanPolygon(clipperPoly, 1.415 * 2000);
                //Poly revert to Way
                WayPoint[] contour = convertBackClipperPolyToWay(clipperPoly, 1000).Points;
                //Polygon konstruieren
                Polygon polygon = new Polygon();
                polygon.Points = new PointCollection();
                polygon.HorizontalAlignment = HorizontalAlignment.Left;
                polygon.VerticalAlignment = VerticalAlignment.Center;
                polygon.StrokeThickness = 2;
                polygon.Stroke = Brushes.DarkRed;
                polygon.Opacity = 0.9;
                polygon.Fill = new SolidColorBrush() { Color = Colors.Red };

                // Unlike normalView, all cleaned points are drawn here, including the last one.
                for (int i = 0; i < contour.Length; i++)
                {
                    polygon.Points.Add(new Point(adjustViewX(contour[i].X), adjustViewY(contour[i].Y)));
                }
                this.CanvasOfWindow.Children.Add(polygon);

                //Hole des Polygons
                foreach (Way hole in obstacle.PolygonHoles)
                {
                    WayPoint[] holeContour = hole.Points;

                    Polygon holePolygon = new Polygon();
                    holePolygon.Points = new PointCollection();
                    holePolygon.HorizontalAlignment = HorizontalAlignment.Left;
                    holePolygon.VerticalAlignment = VerticalAlignment.Center;
                    holePolygon.StrokeThickness = 2;
                    holePolygon.Stroke = Brushes.DarkRed;
                    holePolygon.Opacity = 0.9;
                    holePolygon.Fill = new SolidColorBrush() { Color = Colors.White };

                    // Holes are not passed through Clipper, so they keep their raw points, minus
                    // the last one.
                    for (int p = 0; p < holeContour.Length - 1; p++)
                    {
                        holePolygon.Points.Add(new Point(adjustViewX(holeContour[p].X), adjustViewY(holeContour[p].Y)));
                    }
                    this.CanvasOfWindow.Children.Add(holePolygon);
                }
            }

            for (int p = 0; p < areaContour.Length - 1; p++)
            {
                WayPoint[] contour = areaContour;
                //Polygon konstruieren
                Line areaContourLine = new Line();
                areaContourLine.HorizontalAlignment = HorizontalAlignment.Left;
                areaContourLine.VerticalAlignment = VerticalAlignment.Center;
                areaContourLine.StrokeThickness = 2;
                areaContourLine.Stroke = Brushes.Magenta;

                areaContourLine.X1 = adjustViewX(contour[p].X);
                areaContourLine.Y1 = adjustViewY(contour[p].Y);
                areaContourLine.X2 = adjustViewX(contour[p + 1].X);
                areaContourLine.Y2 = adjustViewY(contour[p + 1].Y);
                this.CanvasOfWindow.Children.Add(areaContourLine);
            }
        }

        /// <summary>
        /// Scales each point and casts it to long, which truncates toward zero: X = 624000.1234
        /// with factor 1000 gives 624000123, so digits below 1/1000 are lost.
        /// </summary>
        private List<IntPoint> convertWayToClipperPoly(WayPoint[] contour, double scaleFactor)
        {
            List<IntPoint> result = new List<IntPoint>();
            foreach (var point in contour)
            {
                result.Add(new IntPoint((long)(point.X * scaleFactor), (long)(point.Y * scaleFactor)));
            }
            return result;
        }

        /// <summary>
        /// Reverses convertWayToClipperPoly by dividing by the same factor; with 1000, IntPoint X
        /// 624000123 becomes 624000.123.
        /// </summary>
        private Way convertBackClipperPolyToWay(List<IntPoint> path, double scaleFactor)
        {
            Way result = new Way();
            result.Points = new WayPoint[path.Count];
            for (int i = 0; i < result.Points.Length; i++)
            {
                result.Points[i] = new WayPoint(path[i].X / scaleFactor, path[i].Y / scaleFactor);
            }
            return result;
        }

        /// <summary>
        /// Shifts by xMin and halves the result: X = 624500 maps to 250.
        /// </summary>
        private double adjustViewX(double pointX)
        {
            return (pointX - xMin) / 2;
        }

        /// <summary>
        /// Y is shifted by yMin, halved and subtracted from 1000, because canvas y grows downward.
        /// Larger input Y therefore appears higher: Y = 5732400 maps to 800.
        /// </summary>
        private double adjustViewY(double pointY)
        {
            return 1000 - (pointY - yMin) / 2;
        }
    }
}
