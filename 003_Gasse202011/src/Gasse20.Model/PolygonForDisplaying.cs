/*
 * Defines polygon holders. OwnPolygon pairs an outer Way with hole Ways, Polygone groups
 * OwnPolygon2 subjects and holes, and OwnPolygon2 keeps its point ring closed. Only OwnPolygon is
 * marked [Serializable].
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class OwnPolygon
    {
        private Way _polygonContour;
        public Way PolygonContour
        {
            get { return this._polygonContour; }
            set { this._polygonContour = value; }
        }

        private Way[] _polygonHoles;
        public Way[] PolygonHoles
        {
            get { return this._polygonHoles; }
            set { this._polygonHoles = value; }
        }
       
        public OwnPolygon(Way polygonContour, Way[] polygonHoles)
        {
            this.PolygonContour = polygonContour;
            this.PolygonHoles = polygonHoles;
        }
        public OwnPolygon()
        {
        }
    }

    public class Polygone
    {
        private OwnPolygon2[] polygonSubjects;
        public OwnPolygon2[] PolygonSubjects
        {
            get { return this.polygonSubjects; }
            set { this.polygonSubjects = value; }
        }

        private OwnPolygon2[] polygonHoles;
        public OwnPolygon2[] PolygonHoles
        {
            get { return this.polygonHoles; }
            set { this.polygonHoles = value; }
        }
    }

    public class OwnPolygon2
    {
        private Point[] points;
        public Point[] Points
        {
            get { return this.points; }
            // Closes the ring: when the first and last points differ, the first point is appended
            // again, so A, B, C becomes A, B, C, A. Input that is already closed is kept as it is.
            // Points are shared, not copied, and value needs at least one element.
            set
            {
                if (value[0].distance(value[value.Length - 1]) > 0)
                {
                    points = new Point[value.Length + 1];
                }
                else
                {
                    points = new Point[value.Length];
                }
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = value[i % value.Length];
                }
            }
        }
    }
}
