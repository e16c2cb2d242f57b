/*
 * Represents a polyline of WayPoints with a width and an ID. Its helpers insert points by building
 * a new, longer array.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class Way
    {   
        public WayPoint[] Points { get; set; }
        public double Width { get; set; }
        public int ID { get; set; }

        public Way(WayPoint[] points)
        {
            this.Points = points;
        }

        /// <summary>
        /// Deep copy: each point is copied, so edits to the new way's points do not touch the
        /// source way.
        /// </summary>
        public Way(Way way)
        {
            this.Points = new WayPoint[way.Points.Length];
            for (int j = 0; j < this.Points.Length; j++)
            {
                this.Points[j] = new WayPoint(way.Points[j]);
            }
            this.ID = way.ID;
            this.Width = way.Width;
        }

        public Way()
        {
        }

        /// <summary>
        /// index may range from 0 to Points.Length. The copy goes at index, and every later point
        /// moves up one place.
        /// </summary>
        public void insertPoint (int index, WayPoint newPoint)
        {
            WayPoint[] arr = new WayPoint[Points.Length+1];
            for (int i = 0; i<index; i++)
            {
                arr[i] = Points[i];
            }
            arr[index] = new WayPoint(newPoint);
            for (int i = index+1; i<arr.Length; i++)
            {
                arr[i] = Points[i-1];
            }
            Points = arr;
        }

        /// <summary>
        /// Puts a copy of newPoint just before the last point, keeping the end point last: [A, B,
        /// C] becomes [A, B, copy, C]. Points must not be empty.
        /// </summary>
        public void addPoint(WayPoint newPoint)
        {
            WayPoint[] arr = new WayPoint[Points.Length + 1];
            for (int i = 0; i < arr.Length - 2; i++)
            {
                arr[i] = Points[i];
            }
            arr[arr.Length - 2] = new WayPoint(newPoint);
            arr[arr.Length - 1] = Points[Points.Length - 1];
            Points = arr;
        }
    }
}
