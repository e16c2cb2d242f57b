/*
 * Min and max pair. The parameterless constructor sets both to zero, and nothing enforces that min
 * does not exceed max.
 */
namespace Gasse20.Model
{
    [System.Serializable]
    public class Range
    {
        public double min { get; set; }
        public double max { get; set; }
        public Range(double _min, double _max)
        {
            this.min = _min;
            this.max = _max;
        }
        public Range()
        {
            this.min = 0;
            this.max = 0;
        }
    }
}
