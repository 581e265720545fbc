using System;
using System.Linq;
using MelleTec.Classes;
using Xunit;

namespace FlowHealth.Tests
{
    public class TimeSeriesTests
    {
        // wettest in March, driest in September and October, the same every year
        static readonly double[] Pattern = { 80, 90, 100, 90, 70, 50, 30, 10, 5, 5, 20, 60 };

        static TimeSeries Repeating(double[] pattern)
        {
            return Flows.Monthly("pattern", (i, month) => pattern[month - 1]);
        }

        // MainWindow.Comparedata: mean annual flow, percentiles and the Haines class of each series
        [Fact]
        public void CompareDataFigures()
        {
            TimeSeries sample = new TimeSeries();
            for (int i = 0; i < 5; i++) sample.Add(new DateTime(2000, i + 1, 1), 20 + 10 * i);
            double[] marchOnly = Pattern.Select((v, i) => i == 2 ? 100.0 : 0).ToArray();

            Assert.Equal(Pattern.Sum(), Repeating(Pattern).MeanAnnual());
            Assert.Equal(20, sample.Percentile(0));
            Assert.Equal(42, sample.Percentile(55).Value, 9);
            Assert.Equal(60, sample.Percentile(100));
            Assert.Equal(1, Repeating(Enumerable.Repeat(10.0, 12).ToArray()).HainesClass(true));
            Assert.Equal(14, Repeating(marchOnly).HainesClass(true));
            Assert.Equal(7, Repeating(marchOnly).HainesClass(false));
        }

        // SetTrimmedDataSets: the six driest months start in June, the six wettest in December
        [Fact]
        public void SeasonStartsAtTheDriestAndWettestRunOfMonths()
        {
            Assert.Equal(6, Repeating(Pattern).DrySeasonStartMovingAvg(6));
            Assert.Equal(12, Repeating(Pattern).WetSeasonStartMovingAvg(6));
        }

        [Fact]
        public void GapsAreFoundAndFilled()
        {
            TimeSeries reference = Flows.Reference();
            DateTime gap = new DateTime(1995, 8, 1);
            double expected = reference.Where(item => item.Key.Month == 8 && item.Key != gap).Select(item => item.Value.Value).OrderBy(v => v).ElementAt(5);
            TimeSeries withEmptyValue = reference.Clone();
            withEmptyValue[gap] = null;
            TimeSeries withMissingMonth = reference.Clone();
            withMissingMonth.Remove(gap);

            Assert.True(reference.IsGapFree());
            Assert.False(withEmptyValue.IsGapFree());
            Assert.False(withMissingMonth.IsGapFree());
            TimeSeries filled = withEmptyValue.FillGaps();
            Assert.Equal(expected, filled[gap]);
            Assert.True(filled.IsGapFree());
            TimeSeries regular = withMissingMonth.MakeRegular();
            Assert.Equal(reference.Keys, regular.Keys);
            Assert.True(regular.IsRegular());

            TimeSeries waterYears = reference.Extract(new DateTime(1991, 6, 1), new DateTime(1993, 5, 1));
            Assert.Equal(24, waterYears.Count);
            Assert.Equal(new DateTime(1991, 6, 1), waterYears.Keys.First());
            Assert.Equal(new DateTime(1993, 5, 1), waterYears.Keys.Last());
            Assert.Equal(reference.Keys, reference.Extract(new DateTime(1980, 1, 1), new DateTime(2050, 1, 1)).Keys);
        }

        // flow rates in m3/s and monthly volumes in m3 (comboBoxUnitsTot, Options "report flow as")
        [Fact]
        public void UnitConversionsUseTheSecondsOfEachMonth()
        {
            TimeSeries rate = new TimeSeries("rate");
            rate.Add(new DateTime(2000, 1, 1), 1);
            rate.Add(new DateTime(2000, 2, 1), 2);

            TimeSeries volume = rate.ConvertMonthlyAvgToTot();

            Assert.Equal(new double?[] { 31 * 86400, 2 * 29 * 86400 }, volume.Values);
            Assert.Equal(rate.Values, volume.ConvertMonthlyTotToAvg().Values);
        }
    }
}
