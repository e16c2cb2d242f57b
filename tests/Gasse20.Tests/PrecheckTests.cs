using Gasse20.Model;
using Gasse20.Preprocessing;
using Xunit;

namespace Gasse20.Tests
{
    public class PrecheckTests
    {
        [Fact]
        public void CheckFaultyCalcDataAcceptsTheExampleStand()
        {
            CheckFaultyCalcData check = new CheckFaultyCalcData(Stand.Example());

            Assert.True(check.isCalcDataCorrect());
            Assert.Equal("", check.getDetails());
        }

        [Fact]
        public void CheckFaultyCalcDataRejectsAMistakeAndNamesIt()
        {
            CalcData distances = Stand.Example();
            distances.SettingParameter.alley_Distance = new Range(25, 20);
            CheckFaultyCalcData distanceCheck = new CheckFaultyCalcData(distances);
            Assert.False(distanceCheck.isCalcDataCorrect());
            Assert.Contains("(input.Restrictions.Alley_Distance.min > input.Restrictions.Alley_Distance.max)", distanceCheck.getDetails());

            CalcData roadPoint = Stand.Example();
            roadPoint.ForestRoads[0].Points[1].Type = Kind.IsForwarderWay;
            CheckFaultyCalcData roadCheck = new CheckFaultyCalcData(roadPoint);
            Assert.False(roadCheck.isCalcDataCorrect());
            Assert.Contains("Punktes mit dem Index (1) des Rückeweges mit dem Index (0)", roadCheck.getDetails());
        }
    }
}
