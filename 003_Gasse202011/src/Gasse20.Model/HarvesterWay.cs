/*
 * Way subtype holding an angle, an index, a length, an optional mean transport distance, and left
 * and right neighbour tuples.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class HarvesterWay : Way
    {
        public Tuple<int[], double> neighbor_left { get; set; }
        public Tuple<int[], double> neighbor_right { get; set; }
        public int line_index { get; set; }
        public double angel { get; set; }
        public double length { get; set; }
        public double? mean_transport_distance { get; set; }
    }
}
