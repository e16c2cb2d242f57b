/*
 * Defines the Kind enum used to classify points, and WayPoint, a Point with a Kind and an optional
 * transport distance. Every constructor sets all four fields. Where no values are given, the
 * defaults are IsJustBoundary and a null distance, and the copy constructor copies all four
 * values.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public enum Kind {IsJustBoundary, IsForestRoad, IsForwarderWay, IsHarvesterWay, IsObstacle, IsObstacleHole, IsConnectingPointWithForestRoad, IsConnectingPointWithoutForestRoad,
        Unknown, Line, CrossingObject, Path, neighborAlleyToFindNeighborPoints, neighborAlleyToFindNeighborPointsClose, offline, cardinalpoint, BufferStat, wall, slope_obstacle,
        /// <summary>
        /// These aliases reuse existing values, so Kind.Alley == Kind.IsHarvesterWay and
        /// Kind.Contour == Kind.IsJustBoundary. Comparisons cannot tell an alias from its original,
        /// and ToString may return either name.
        /// </summary>
        Rueckweg = IsForestRoad, ForestRoad = IsForestRoad, Abfuhrweg = IsForwarderWay, ForwarderWay = IsForwarderWay,
        Hinterniss = IsObstacle, Obstacle = IsObstacle, ObstacleArea = IsObstacle, absolute_obstacle = IsObstacle, ObstacleAreaHole = IsObstacleHole, Landfill = IsObstacleHole,
        Contour = IsJustBoundary, Area = IsJustBoundary, _notSet = IsJustBoundary, Alley = IsHarvesterWay };

    [Serializable]
    public class WayPoint : Point
    {
        public Kind Type { get; set; }
        /// <summary>
        /// Null means no distance is known. Area's refresh compares two neighbouring points only
        /// when both have a value.
        /// </summary>
        public double? Transport_Distance;

        public WayPoint()
        {
            this.X = 0;
            this.Y = 0;
            this.Type = Kind.IsJustBoundary;
            this.Transport_Distance = null;
        }

        public WayPoint(double _x, double _y)
        {
            this.X = _x;
            this.Y = _y;
            this.Transport_Distance = null;
            Type = Kind.IsJustBoundary;
        }

        public WayPoint(WayPoint oldPoint)
        {
            this.X = oldPoint.X;
            this.Y = oldPoint.Y;
            this.Transport_Distance = oldPoint.Transport_Distance;
            this.Type = oldPoint.Type;
        }

        /// <summary>
        /// Chains to the four-argument constructor with a null distance.
        /// </summary>
        public WayPoint(double _X, double _Y, Kind kind) : this(_X, _Y, kind, null)
        {
        }

        public WayPoint(double _X, double _Y, Kind kind, double? transportdistance)
        {
            this.X = _X;
            this.Y = _Y;
            this.Type = kind;
            this.Transport_Distance = transportdistance;
        }

        public WayPoint(Point point, Kind kind, double? transportdistance)
        {
            this.X = point.X;
            this.Y = point.Y;
            this.Type = kind;
            this.Transport_Distance = transportdistance;
        }
    }
}
