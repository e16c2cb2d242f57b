/*
 * OwnPolygon with an extent given by two corner points. Either the caller supplies the corners, or
 * they are derived as the axis-aligned bounding box of the contour. ExpansionFrom then holds the
 * minimum coordinates and ExpansionTo the maximum coordinates.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class SlopeObstacleArea: OwnPolygon
    {
        private Point _expansionFrom { get; set; }
        public Point ExpansionFrom
        {
            get { return this._expansionFrom; }
            set { this._expansionFrom = value; }
        }

        private Point _expansionTo { get; set; }
        public Point ExpansionTo
        {
            get { return this._expansionTo; }
            set { this._expansionTo = value; }
        }

        public SlopeObstacleArea(Point expansionFrom, Point expansionTo, Way polygonContour, Way[] polygonHoles)
            : base(polygonContour, polygonHoles)
        {
            this.ExpansionFrom = expansionFrom;
            this.ExpansionTo = expansionTo;
        }

        /// <summary>
        /// Needs a contour with at least one point; holes do not affect the box. For example,
        /// points (2,5), (7,1) and (4,9) give From (2,1) and To (7,9).
        /// </summary>
        public SlopeObstacleArea(Way polygonContour, Way[] polygonHoles)
            : base(polygonContour, polygonHoles)
        {
            double minX = polygonContour.Points[0].X;
            double minY = polygonContour.Points[0].Y;
            double maxX = polygonContour.Points[0].X;
            double maxY = polygonContour.Points[0].Y;

            for (int i = 1; i < polygonContour.Points.Length; i++)
            {
                // An else if is enough here: the bounds start at the first point, so no later
                // coordinate can be both above max and below min.
                if (polygonContour.Points[i].X>maxX)
                {
                    maxX = polygonContour.Points[i].X;
                }
                else if (polygonContour.Points[i].X<minX)
                {
                    minX = polygonContour.Points[i].X;
                }

                if (polygonContour.Points[i].Y>maxY)
                {
                    maxY = polygonContour.Points[i].Y;
                }
                else if (polygonContour.Points[i].Y < minY)
                {
                    minY = polygonContour.Points[i].Y;
                }
            }
            ExpansionFrom = new Point(minX, minY);
            ExpansionTo = new Point(maxX, maxY);
        }

        public SlopeObstacleArea()
        {
        }
    }
}
