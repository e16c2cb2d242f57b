/*
 * Packages a calculation result: the input CalcData, a jagged array of AlleyGrid results, and an
 * AreaSizes record of four area values. State sits in private auto-properties and is exposed
 * through public read-write properties whose names begin with get. Callers can therefore replace
 * any part after construction.
 */
using System;

namespace Gasse20.Model
{
    [Serializable]
    public class OutputData
    {
        private CalcData calcData { get; set; }
        private AlleyGrid[][] alleyGrids { get; set; }

        private AreaSizes areaSizes { get; set; }

        /// <summary>
        /// Stores four area values as given; nothing here checks that the parts add up to the
        /// total.
        /// </summary>
        [Serializable]
        public class AreaSizes
        {
            private double totalAreaSize { get; set; }

            private double potentialDevelopAreaSize { get; set; }

            private double obstacleAreaSize { get; set; }

            private double forwarderwayAndForestRoadAreaSize { get; set; }

            public AreaSizes(double _totalAreaSize, double _potentialDevelopAreaSize, double _obstacleAreaSize, double _forwarderwayAndForestRoadAreaSize)
            {
                this.totalAreaSize = _totalAreaSize;
                this.potentialDevelopAreaSize = _potentialDevelopAreaSize;
                this.obstacleAreaSize = _obstacleAreaSize;
                this.forwarderwayAndForestRoadAreaSize = _forwarderwayAndForestRoadAreaSize;
            }
            public double getTotalAreaSize
            {
                get { return totalAreaSize; }
                set { totalAreaSize = value; }
            }

            public double getPotentialDevelopAreaSize
            {
                get { return potentialDevelopAreaSize; }
                set { potentialDevelopAreaSize = value; }
            }

            public double getObstacleAreaSize
            {
                get { return obstacleAreaSize; }
                set { obstacleAreaSize = value; }
            }

            public double getForwarderwayAndForestRoadAreaSize
            {
                get { return forwarderwayAndForestRoadAreaSize; }
                set { forwarderwayAndForestRoadAreaSize = value; }
            }
        }

        /// <summary>
        /// Full constructor. The two-argument form below leaves calcData null, and the
        /// parameterless form leaves all three null, so readers of getCalcData must allow for null.
        /// </summary>
        public OutputData(CalcData _calcData, AlleyGrid[][] _alleyGrids, AreaSizes _areaSizes)
        {
            calcData = _calcData;
            alleyGrids = _alleyGrids;
            areaSizes = _areaSizes;
        }

        public OutputData(AlleyGrid[][] _alleyGrids, AreaSizes _areaSizes)
        {
            alleyGrids = _alleyGrids;
            areaSizes = _areaSizes;
        }

        public OutputData()
        {
        }

        public CalcData getCalcData
        {
            get { return calcData; }
            set { calcData = value; }
        }
        /// <summary>
        /// Jagged array: each inner array may have its own length. Both the outer and the inner
        /// arrays are stored by reference, not copied.
        /// </summary>
        public AlleyGrid[][] getAlleyGrids
        {
            get { return alleyGrids; }
            set { alleyGrids = value; }
        }
        public AreaSizes getAreaSizes
        {
            get { return areaSizes; }
            set { areaSizes = value; }
        }
    }
}
