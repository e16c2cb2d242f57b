/*
 * Describes a polygonal area whose outline is kept both as contour lines and as a flat point
 * array. The refresh method rebuilds Points from Lines, then evens out transport distances between
 * neighbouring points of the same Kind.
 */
using System.Linq;
using System;
using System.Collections.Generic;

namespace Gasse20.Model
{
    [Serializable]
    public class Area
    {
        public WayPoint[] Points { get; set; }
        public string Description { get; set; }
        public ContourLine[] Lines = new ContourLine[0];

        /// <summary>
        /// Needs at least one line, and the first line needs at least one point. Each line
        /// contributes all of its points except its last, and the first point of Lines[0] is
        /// appended to close the ring. The points are added by reference, so the distance updates
        /// below also change the points held in Lines.
        /// </summary>
        public void refreshWayPointsAidWayPointLines()
        {
            var pointList = new List<WayPoint>();
            foreach (var line in Lines)
            {
                for (int i=0; i < line.pointsOnSameLine.Length-1; i++)
                {
                    pointList.Add(line.pointsOnSameLine[i]);
                }
            }
            pointList.Add(Lines[0].pointsOnSameLine[0]);
            this.Points = pointList.ToArray();

            //refresh Waypoints because some now is other is better
            for (int j = 0; j < this.Points.Length-1; j++)
            {
                // Forward pass: where two neighbours share a Kind and both have a distance, the
                // later point takes the earlier distance plus the step length if that is smaller.
                // For example, distances 10 and 30 with points 5 apart give 15 for the second
                // point. Updated values carry on along a run of same-Kind points.
                if (this.Points[j].Type==this.Points[j+1].Type)
                {
                    if (this.Points[j].Transport_Distance!=null && this.Points[j+1].Transport_Distance!=null)
                    {
                        double transportdistance_a = (double)this.Points[j].Transport_Distance + this.Points[j].distance(this.Points[j+1]);
                        double transportdistance_b = (double)this.Points[j+1].Transport_Distance;
                        if (transportdistance_a<transportdistance_b)
                        {
                            this.Points[j+1].Transport_Distance = transportdistance_a;
                        }
                    }
                }
            }
            // Backward pass repeats the rule from the end, so a short distance can also spread
            // toward lower indices.
            for (int j = this.Points.Length-1; j > 0  ; j--)
            {
                if (this.Points[j].Type == this.Points[j - 1].Type)
                {
                    if (this.Points[j].Transport_Distance != null && this.Points[j - 1].Transport_Distance != null)
                    {
                        double transportdistance_a = (double)this.Points[j].Transport_Distance + this.Points[j].distance(this.Points[j - 1]);
                        double transportdistance_b = (double)this.Points[j - 1].Transport_Distance;
                        if (transportdistance_a < transportdistance_b)
                        {
                            this.Points[j - 1].Transport_Distance = transportdistance_a;
                        }
                    }
                }
            }

        }
    }
}
