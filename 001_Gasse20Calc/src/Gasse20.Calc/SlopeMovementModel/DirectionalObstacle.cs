/*
 * Turns one direction's obstacle map into Clipper integer polygons. Coordinates are multiplied by
 * a shared scale factor. OwnDirObstacleArea keeps the direction's angle and builds one
 * OwnDirObstacle per source obstacle. Each OwnDirObstacle orients its outer contour and its holes
 * in opposite directions. UnconnectedWays only holds two lists of way-point arrays.
 */
using Gasse20.Model;
using System.Collections.Generic;

namespace Gasse20.Calc
{
    public class OwnDirObstacleArea
    {
        private OwnDirObstacle[] _obstacles { get; set; }
        private float _angle { get; set; }
        public OwnDirObstacle[] Obstacles { get => _obstacles; set => _obstacles = value; }
        public float Angle { get => _angle; set => _angle = value; }

        public OwnDirObstacleArea(Gasse20.Model.SlopeObstacleAreasPerDirection obstacleMapForOneDir, double scaleFactor)
        {
            Angle = obstacleMapForOneDir.Angle;
            // Keeps the same index order as the source obstacles, so index i here matches obstacle
            // i in the map.
            Obstacles = new OwnDirObstacle[obstacleMapForOneDir.Obstacles.Length];            
            for (int i = 0; i < Obstacles.Length; i++)
            {                
                // Every obstacle gets the same scaleFactor, so all polygons of one direction share
                // one integer grid.
                Obstacles[i] = new OwnDirObstacle(obstacleMapForOneDir.Obstacles[i].PolygonContour, obstacleMapForOneDir.Obstacles[i].PolygonHoles, scaleFactor);
            }           
            
        }

    }
    
    public class OwnDirObstacle
    {
        private List<ClipperLib.IntPoint> _obstacleContour { get; set; }
        private List<List<ClipperLib.IntPoint>> _holes { get; set; }
        private double _scaleFaktor { get; set; }
        public List<ClipperLib.IntPoint> ObstacleOwnLine2D { get => _obstacleContour; set => _obstacleContour = value; }
        public List<List<ClipperLib.IntPoint>> HolesAsOwnLine2D { get => _holes; set => _holes = value; }
        public double ScaleFaktor { get => _scaleFaktor; set => _scaleFaktor = value; }

        public OwnDirObstacle(Way obstacleWay, Way[] holesWay, double scaleFactor)
        {
            ScaleFaktor = scaleFactor;
            ObstacleOwnLine2D = new List<ClipperLib.IntPoint>();
            HolesAsOwnLine2D = new List<List<ClipperLib.IntPoint>>();
            foreach (var item in obstacleWay.Points)
            {
                // The IntPoint double constructor truncates to an integer, so the scale factor
                // sets the precision; for example, X = 1.2345 with factor 1000 becomes 1234.
                ObstacleOwnLine2D.Add(new ClipperLib.IntPoint(item.X * ScaleFaktor, item.Y * ScaleFaktor));
            }
            // Outer contours are made to have positive Clipper orientation.
            if (!(ClipperLib.Clipper.Orientation(ObstacleOwnLine2D)))
            {
                ObstacleOwnLine2D.Reverse();
            }
            foreach (var item in holesWay)
            {
                List<ClipperLib.IntPoint> holePoint = new List<ClipperLib.IntPoint>();
                foreach (var item2 in item.Points)
                {
                    holePoint.Add(new ClipperLib.IntPoint(item2.X * ScaleFaktor, item2.Y * ScaleFaktor));
                }
                // Holes are made to have negative orientation, the opposite of the contour, so
                // Clipper tells holes apart from outer boundaries.
                if (ClipperLib.Clipper.Orientation(holePoint))
                {
                    holePoint.Reverse();
                }
                HolesAsOwnLine2D.Add(holePoint);
            }
        }


    }
    public class UnconnectedWays
    {
        public List<Gasse20.Model.WayPoint[]> waysInsideArea { get; set; } = new List<Gasse20.Model.WayPoint[]>();
        public List<Gasse20.Model.WayPoint[]> waysAtContour { get; set; } = new List<Gasse20.Model.WayPoint[]>();
    }

}
