/*
 * Holds one storage position as a Point, which is null until set.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class WoodStorageLoacation
    {
        public Point position { get; set; }
    }
}
