/*
 * Describes a slope by longitudinal and cross values, with an optional position and direction.
 * Each constructor fills only what it receives. The three-argument form leaves Direction null, the
 * two-argument form leaves both Position and Direction null, and the parameterless form leaves
 * both slopes at zero.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class Slope
    {
        public Point Position { get; set; }

        public Point Direction { get; set; }

        public double LongitudinalSlope { get; set; }

        public double CrossSlope { get; set; }

        public Slope(Point position, Point direction, double longitudinalSlope, double crossSlope)
        {
            this.Position = position;
            this.Direction = direction;
            this.LongitudinalSlope = longitudinalSlope;
            this.CrossSlope = crossSlope;
        }

        public Slope(Point position, double longitudinalSlope, double crossSlope)
        {
            this.Position = position;
            this.LongitudinalSlope = longitudinalSlope;
            this.CrossSlope = crossSlope;
        }

        public Slope(double longitudinalSlope, double crossSlope)
        {
            this.LongitudinalSlope = longitudinalSlope;
            this.CrossSlope = crossSlope;
        }

        public Slope()
        {
        }
    }
}
