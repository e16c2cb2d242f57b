using Gasse20.Model;
using MathNet.Spatial.Euclidean;
using System;

namespace Gasse20.Calc
{
    public class OwnPoint2D
    {
        public Point2D Point { get; set; }
        public Gasse20.Model.Kind Type { get; set; }
        public double? transportDistance { get; set; }

        public double distance(OwnPoint2D point)
        {
            return Math.Sqrt(Math.Pow(this.Point.X - point.Point.X, 2) + Math.Pow(this.Point.Y - point.Point.Y, 2));
        }

        public double distance(double x, double y)
        {
            return Math.Sqrt(Math.Pow(this.Point.X - x, 2) + Math.Pow(this.Point.Y - y, 2));
        }
    }

    public class OwnLine2D
    {
        public Line2D Line { get; set; }
        public double Angle { get; set; }
        public OwnPoint2D[] Points { get; set; }
        public Gasse20.Model.Kind Type { get; set; }
        public double? transportDistance { get; set; }
        public bool connectedToAlley;

        public OwnLine2D()
        {
        }

        public OwnLine2D(OwnPoint2D point1, OwnPoint2D point2)
        {
            this.Points = new OwnPoint2D[] { point1, point2 };
            this.Line = new Line2D(point1.Point, point2.Point);
            this.Type = typeOfLine(point1.Type, point2.Type);
        }

        public OwnLine2D(OwnPoint2D point1, OwnPoint2D point2, Gasse20.Model.Kind lineType)
        {
            this.Points = new OwnPoint2D[] { point1, point2 };
            this.Line = new Line2D(point1.Point, point2.Point);
            this.Type = lineType;
        }

        /// <summary>
        /// Determine the type of a line between two points from the type of the two points.
        /// </summary>
        /// <returns>The kind of the line.</returns>
        public Gasse20.Model.Kind typeOfLine(Gasse20.Model.Kind typ1, Gasse20.Model.Kind typ2)
        {
            //If the points are from the same kind, the line has the same kind
            if (typ1 == typ2)
            {
                return typ1;
            }
            //When one point defines a crossing-point, the line is also a crossing-object-line
            if (typ1 == Gasse20.Model.Kind.CrossingObject || typ2 == Gasse20.Model.Kind.CrossingObject)
            {
                return Gasse20.Model.Kind.CrossingObject;
            }
            //if one point belongs to an obstacle, the line between these points also belong to an obstacle
            if (typ1 == Gasse20.Model.Kind.Obstacle || typ2 == Gasse20.Model.Kind.Obstacle)
            {
                return Gasse20.Model.Kind.Obstacle;
            }
            //If one point belongs to an alley, the line between these points belongs also to an alley
            if (typ1 == Gasse20.Model.Kind.Alley || typ2 == Gasse20.Model.Kind.Alley)
            {
                return Gasse20.Model.Kind.Alley;
            }

            //The only case left is that one point belongs to a path and the other point belongs to a border. 
            //In this case the line belongs also to a path. Because paths are prefered compared to borders.
            return Gasse20.Model.Kind.Path;
        }

    }

}
