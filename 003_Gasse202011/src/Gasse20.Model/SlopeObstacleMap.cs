/*
 * Internal container for slope obstacles: absolute obstacle areas, per-direction groups and two
 * corner points. The two obstacle arrays have private getters and setters and are assigned only in
 * the constructor. The corner points stay publicly writable.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    class SlopeObstacleMap
    {
        private SlopeObstacleArea[] _slopeObstaclesAbsolute { get; set; }
        private SlopeObstacleArea[] SlopeObstaclesAbsolute
        {
            get { return this._slopeObstaclesAbsolute; }
            set { this._slopeObstaclesAbsolute = value; }
        }

        private SlopeObstacleAreasPerDirection[] _slopeObstaclesDirectionally { get; set; }
        private SlopeObstacleAreasPerDirection[] SlopeObstaclesDirectionally
        {
            get { return this._slopeObstaclesDirectionally; }
            set { this._slopeObstaclesDirectionally = value; }
        }

        private Point _expansionFrom { get; set; }
        public Point ExpansionFrom
        {
            get { return this._expansionFrom; }
            set { this._expansionFrom = value; }
        }
        private Point _expansionTo { get; set; }
        public Point ExpansionTo
        {
            get { return this._expansionTo; }
            set { this._expansionTo = value; }
        }

        /// <summary>
        /// Stores all four arguments by reference, without copying or checking them, so null arrays
        /// or corners pass through unchanged.
        /// </summary>
        public SlopeObstacleMap(SlopeObstacleArea[] slopeObstaclesAbsolute, SlopeObstacleAreasPerDirection[] slopeObstaclesDirectionally, Point expansionFrom, Point expansionTo)
        {
            this.SlopeObstaclesAbsolute = slopeObstaclesAbsolute;
            this.SlopeObstaclesDirectionally = slopeObstaclesDirectionally;
            this.ExpansionFrom = expansionFrom;
            this.ExpansionTo = expansionTo;
        }
    }

}
