/*
 * Pairs a Point with a distance value and a Kind.
 */
namespace Gasse20.Model
{
    [System.Serializable]
    public class ForestRoadDistance
    {
        public Point Point { get; set; }
        public double Distance { get; set; }
        public Kind Type { get; set; }
    }
}
