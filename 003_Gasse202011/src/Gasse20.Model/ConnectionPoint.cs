/*
 * Main point with an angle, an optional transport distance and alley length, and its own enum
 * stating what the point is connected to.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class ConnectionPoint : MainPoint
    {
        public double Angle { get; set; }

        public double? Transport_Distance;
        public double? Alley_Length;
        
        public enum IsConnectedTo {IsJustBoundary, IsForestRoad, IsForwarderWay, IsHarvesterWay, IsObstacle};
        public IsConnectedTo ConnectedTo { get; set; }
    }
}
