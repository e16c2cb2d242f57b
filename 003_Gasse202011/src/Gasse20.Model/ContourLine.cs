/*
 * Holds an ordered chain of WayPoints with a cached count, which every mutating method refreshes
 * after it replaces the array. Start and end points are stored by reference, while intermediate
 * and inserted points are copied. As a result, later edits to the caller's sub-points do not reach
 * the line.
 */
using System;
using System.Collections.Generic;

namespace Gasse20.Model
{
    [Serializable]
    public class ContourLine
    {
        public WayPoint[] pointsOnSameLine;
        private int CountOfPoints;

        /// <summary>
        /// Leaves pointsOnSameLine null and the count at zero; the insert and add methods need an
        /// array to work on.
        /// </summary>
        public ContourLine()
        {
        }
        public ContourLine(WayPoint startpoint, WayPoint endpoint)
        {
            pointsOnSameLine = new WayPoint[] { startpoint, endpoint };
            refreshCountOfPoints();
        }
        public ContourLine(WayPoint startpoint, List<WayPoint> subPoints, WayPoint endpoint)
        {
            WayPoint[] arr = new WayPoint[2 + subPoints.Count];
            arr[0] = startpoint;
            for (int i = 0; i < subPoints.Count; i++)
            {
                arr[i + 1] = new WayPoint(subPoints[i]);
            }
            arr[arr.Length - 1] = endpoint;
            this.pointsOnSameLine = arr;
            refreshCountOfPoints();
        }
        public WayPoint[] getPointsOfThisLine()
        {
            return pointsOnSameLine;
        }
        /// <summary>
        /// index may range from 0 to the current length. The copy goes at index, and every later
        /// point moves up one place.
        /// </summary>
        public void insertSubPoint(int index, WayPoint newPoint)
        {
            WayPoint[] arr = new WayPoint[pointsOnSameLine.Length + 1];
            for (int i = 0; i < index; i++)
            {
                arr[i] = pointsOnSameLine[i];
            }
            arr[index] = new WayPoint(newPoint);
            for (int i = index + 1; i < arr.Length; i++)
            {
                arr[i] = pointsOnSameLine[i - 1];
            }
            pointsOnSameLine = arr;
            refreshCountOfPoints();
        }
        /// <summary>
        /// Inserts a copy just before the last point, so the end point stays last: [A, B] becomes
        /// [A, copy of N, B]. Needs at least one existing point.
        /// </summary>
        public void addSubPoint(WayPoint newPoint)
        {
            WayPoint[] arr = new WayPoint[pointsOnSameLine.Length + 1];
            for (int i = 0; i < arr.Length - 2; i++)
            {
                arr[i] = pointsOnSameLine[i];
            }
            arr[arr.Length - 2] = new WayPoint(newPoint);
            arr[arr.Length - 1] = pointsOnSameLine[pointsOnSameLine.Length - 1];
            pointsOnSameLine = arr;
            refreshCountOfPoints();
        }

        public int getCountOfPoints ()
        {
            return CountOfPoints;
        }
        private void refreshCountOfPoints ()
        {
            CountOfPoints = pointsOnSameLine.Length;
        }

    }
}
