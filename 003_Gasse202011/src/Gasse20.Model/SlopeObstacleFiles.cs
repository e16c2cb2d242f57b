/*
 * Parses slope obstacle file names into descriptors holding the name, the path, a direction angle
 * and an integer extent. The static parser returns null for any name it cannot read; otherwise it
 * builds the descriptor with an object initialiser. intPoint is a small integer coordinate pair
 * used for the extent corners.
 */
using System;
using System.IO;
using System.Linq;

namespace Gasse20.Model
{
    public class SlopeObstacleFiles
    {
        private string _filePath { get; set; }
        public string FilePath
        {
            get { return this._filePath; }
            set { this._filePath = value; }
        }

        private string _fileName { get; set; }
        public string FileName
        {
            get { return this._fileName; }
            set { this._fileName = value; }
        }

        public class intPoint
        {
            private int _x { get; set; }
            public int X
            {
                get { return this._x; }
                set { this._x = value; }
            }

            private int _y { get; set; }
            public int Y
            {
                get { return this._y; }
                set { this._y = value; }
            }

            public intPoint(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        private intPoint _extentionFrom { get; set; }
        public intPoint ExtentionFrom
        {
            get { return this._extentionFrom; }
            set { this._extentionFrom = value; }
        }
        private intPoint _extentionTo { get; set; }
        public intPoint ExtentionTo
        {
            get { return this._extentionTo; }
            set { this._extentionTo = value; }
        }

        private float _direction { get; set; }
        public float Direction
        {
            get { return this._direction; }
            set { this._direction = value; }
        }

        /// <summary>
        /// The file name must split on underscores into exactly five parts. Parts 1 and 2 must be
        /// integers, and the last part's final dot segment must be slopeObstacle. The text before
        /// that part's first dot is the angle, and parts 0 and 3 are not checked.
        /// </summary>
        public static SlopeObstacleFiles getSlopeObstacleFileInfoFromPath (string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string[] fileNameSplit = fileName.Split('_');
            // Returns null rather than throwing, so callers must check the result.
            if (fileNameSplit.Length != 5)
            {
                return null;
            }
            if (fileNameSplit[4].Split('.').LastOrDefault () != "slopeObstacle")
            {
                return null;
            }
            int x;
            if (!int.TryParse(fileNameSplit[1], out x))
            {
                return null;
            }
            int y;
            if (!int.TryParse(fileNameSplit[2], out y))
            {
                return null;
            }
            float angle; 
            if (!float.TryParse(fileNameSplit[4].Split('.').FirstOrDefault(), out angle))
            {
                return null;
            }
            // The extent corners scale the parsed integers by 1000 and span 2000 units per axis.
            // For example, a_3_5_b_45.slopeObstacle gives angle 45, From (3000, 5000) and To
            // (4999, 6999).
            SlopeObstacleFiles slopeObstacleFile = new SlopeObstacleFiles
            {
                FileName = fileName,
                FilePath = filePath,
                Direction = angle,
                ExtentionFrom = new intPoint(x * 1000, y * 1000),
                ExtentionTo = new intPoint(x * 1000 + 1999, y * 1000 + 1999),
            };
            return slopeObstacleFile;
        }
    }
}
