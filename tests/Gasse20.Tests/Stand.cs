using System.IO;
using Gasse20.Model;
using Gasse20.Preprocessing;
using Newtonsoft.Json;

namespace Gasse20.Tests
{
    /// <summary>The example stand, read as the program reads a CalcData.</summary>
    static class Stand
    {
        public static CalcData Example()
        {
            // Read relative to the working directory, so the file must be copied to the test
            // output.
            return JsonConvert.DeserializeObject<CalcData>(File.ReadAllText("Beispielbestand.json"));
        }

        /// <summary>The preprocessing as the program runs it; returns the data of the contour alone.</summary>
        public static CalcData Prepare(CalcData input, out CalcData withSurroundings)
        {
            // A faulty example fails here, before any preprocessing.
            Xunit.Assert.True(new CheckFaultyCalcData(input).isCalcDataCorrect());
            // The steps run in the program's order, each on the ways the previous one leaves.
            RehashCalcData.ClipWays.Execute(input);
            RehashCalcData.WaysThroughObstacles.Execute(input);
            RehashCalcData.AddTransportDistancesToWaysAndRoads.Execute(input);
            RehashCalcData.RehashContour.Execute(input);
            // Two copies: cutting out around the contour changes only justContour and leaves
            // withSurroundings whole.
            withSurroundings = input.Clone();
            CalcData justContour = withSurroundings.Clone();
            RehashCalcData.CutOutAroundContour.Execute(justContour);
            return justContour;
        }

        public static WayPoint P(double x, double y, Kind kind)
        {
            return new WayPoint(x, y, kind);
        }
    }
}
