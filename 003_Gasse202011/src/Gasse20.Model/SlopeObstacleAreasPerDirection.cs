/*
 * Groups slope obstacle areas under one direction angle; the Angle setter folds that angle into a
 * half-turn range.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class SlopeObstacleAreasPerDirection
    {
        private SlopeObstacleArea[] _obstacles { get; set; }
        public SlopeObstacleArea[] Obstacles
        {
            get { return this._obstacles; }
            set { this._obstacles = value; }
        }

        private float _angle { get; set; }
        public float Angle
        {
            get { return this._angle; }
            // For example, -30 gives 330 % 180 = 150, and 200 gives 20. Inputs below -360 stay
            // negative.
            set { this._angle = (value + 360) % 180; }
        }

        public SlopeObstacleAreasPerDirection(float angle, SlopeObstacleArea[] obstacles)
        {
            this.Angle = angle;
            this.Obstacles = obstacles;
        }

        public SlopeObstacleAreasPerDirection()
        {

        }
    }
}
