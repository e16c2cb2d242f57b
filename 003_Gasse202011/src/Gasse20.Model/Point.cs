using System;

namespace Gasse20.Model
{
    [Serializable]
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double _x, double _y)
        {
            this.X = _x;
            this.Y = _y;
        }
        public Point(Point _pointToCopy)
        {
            this.X = _pointToCopy.X;
            this.Y = _pointToCopy.Y;
        }
        public Point()
        {
        }

        /// <summary>
        /// returns the double distance between two points
        /// </summary>
        /// <param name="point">the second point</param>
        /// <returns>distance between both points</returns>
        public double distance(Point point)
        {
            // Euclidean distance, e.g. (0,0) to (3,4) gives 5.
            double resulting_distance = Math.Sqrt(Math.Pow((this.X - point.X), 2) + Math.Pow((this.Y - point.Y), 2));
            return resulting_distance;
        }

        /// <summary>
        /// Moves this point in place; no new point is returned.
        /// </summary>
        public void shiftPerCoordinates(double shift_x, double shift_y)
        {
            this.X = X + shift_x;
            this.Y = Y + shift_y;
        }

        public void shiftPerVector(Point vector)
        {
            this.X = X + vector.X;
            this.Y = Y + vector.Y;
        }

        /// <summary>
        /// Helper funktion: returns a normalized direction vector between two points
        /// </summary>
        /// <param name="from">Point A</param>
        /// <param name="to">Point B</param>
        /// <returns>Normalized vector B-A</returns>
        public static Point getDirectionVectorNormalized(Point from, Point to)
        {
            // Identical points give a zero norm, and dividing by it would give NaN. Null is
            // returned instead, so callers must check for it.
            if (from.X == to.X && from.Y == to.Y)
                return null;
            else
            {

                double x_Vector = (to.X - from.X);
                double y_Vector = (to.Y - from.Y);
                double norm = Math.Sqrt(Math.Pow(x_Vector, 2) + Math.Pow(y_Vector, 2));
                // E.g. from (1,1) to (4,5): (3,4) divided by 5 gives (0.6, 0.8).
                Point vector = new Point(x_Vector / norm, y_Vector / norm);
                return vector;
            }
        }

    }
}
