// Stand-in for DotSpatial.Topology, which no registry serves: the geometries that Gasse20
// creates, handed on to NetTopologySuite, which does the geometry.
using System.Collections.Generic;
using System.Linq;

namespace DotSpatial.Topology
{
    public enum FeatureType { Line }

    public class Coordinate : NetTopologySuite.Geometries.Coordinate
    {
        public Coordinate(double x, double y) : base(x, y)
        {
        }
    }

    public class LineString : NetTopologySuite.Geometries.LineString
    {
        public LineString(IEnumerable<Coordinate> coordinates) : base(coordinates.ToArray())
        {
        }
    }

    /// <summary>A closed line: a ring given open is closed with its first coordinate.</summary>
    public class LinearRing : NetTopologySuite.Geometries.LinearRing
    {
        public LinearRing(IEnumerable<Coordinate> coordinates) : base(Close(coordinates.ToArray()))
        {
        }

        private static NetTopologySuite.Geometries.Coordinate[] Close(Coordinate[] coordinates)
        {
            if (coordinates.Length == 0 || coordinates[0].Equals2D(coordinates[coordinates.Length - 1]))
                return coordinates;
            return coordinates.Concat(new[] { coordinates[0] }).ToArray();
        }
    }
}
