/*
 * Bundles the inputs of one calculation: the area, forwarder areas, obstacles, per-direction slope
 * obstacles, roads, ways, connection and main points, wood storage locations and settings. The
 * array properties start empty, except WoodStorageLocations; Area and SettingParameter start null.
 */
using System;
using System.IO;

namespace Gasse20.Model
{
    [Serializable]
    public class CalcData
    {
        public Area Area { get; set; }

        public ForwarderArea[] ForwarderAreas { get; set; } = new ForwarderArea[0];

        public ObstacleArea[] ObstacleArea { get; set; } = new ObstacleArea[0];

        public SlopeObstacleAreasPerDirection[] DirObstacleArea { get; set; } = new SlopeObstacleAreasPerDirection[0];

        public ForestRoad[] ForestRoads { get; set; } = new ForestRoad[0];

        public ForwarderWay[] ForwarderWays { get; set; } = new ForwarderWay[0];

        public HarvesterWay[] HarvesterWays { get; set; } = new HarvesterWay[0];

        public ConnectionPoint[][] ConnPoints { get; set; } = new ConnectionPoint[0][];

        public MainPoint[] MainPoints { get; set; } = new MainPoint[0];

        public WoodStorageLoacation[] WoodStorageLocations { get; set; }

        public Restriction SettingParameter { get; set; }

        /// <summary>
        /// Deep copy made by a binary serialization round trip in memory. Every type reachable from
        /// this object must carry [Serializable], or Serialize throws. The copy shares no
        /// references with the original.
        /// </summary>
        public CalcData Clone()
        {
            CalcData copyOfCalcData;

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, this);
                stream.Position = 0;
                copyOfCalcData = (CalcData)formatter.Deserialize(stream);
            }
            return copyOfCalcData;
        }
    }   
}
