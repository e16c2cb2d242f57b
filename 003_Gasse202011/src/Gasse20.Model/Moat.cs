/*
 * Holds a point sequence and a width, nothing more.
 */
using System.Collections.Generic;
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class Moat
    {
        public IEnumerable<Point> Points { get; set; }
        public double Width { get; set; }
    }
}
