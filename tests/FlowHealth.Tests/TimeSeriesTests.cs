/*
 * Tests TimeSeries on monthly series built with Flows.Monthly, covering annual and percentile
 * figures, Haines classes, season starts, gap detection and filling, regularising, extraction and
 * unit conversion. Most expected values are worked out by hand from small repeating patterns, so
 * each number can be checked on paper.
 */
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

        /// <summary>
        /// Each year repeats the same twelve values, so any statistic for one month equals that
        /// month's pattern entry.
        /// </summary>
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

            // Each year holds the same twelve values, so the mean annual total is simply their
            // sum, 610.
            Assert.Equal(Pattern.Sum(), Repeating(Pattern).MeanAnnual());
            Assert.Equal(20, sample.Percentile(0));
            // For the five values 20 to 60, the 55th percentile falls at rank 0.55 × 4 = 2.2,
            // between 40 and 50, which gives 40 + 0.2 × 10 = 42, as linear interpolation between
            // neighbours would.
            Assert.Equal(42, sample.Percentile(55).Value, 9);
            Assert.Equal(60, sample.Percentile(100));
            Assert.Equal(1, Repeating(Enumerable.Repeat(10.0, 12).ToArray()).HainesClass(true));
            Assert.Equal(14, Repeating(marchOnly).HainesClass(true));
            Assert.Equal(7, Repeating(marchOnly).HainesClass(false));

            // a partial last year is left out; a daily series is classed by its monthly totals
            TimeSeries partialYear = new TimeSeries("partial year");
            // Flow jumps from 10 to 1000 for the last ten months, June 2001 to March 2002; class 1
            // shows that those months were dropped.
            for (DateTime month = new DateTime(1990, 6, 1); month <= new DateTime(2002, 3, 1); month = month.AddMonths(1))
                partialYear.Add(month, month < new DateTime(2001, 6, 1) ? 10 : 1000);
            TimeSeries daily = new TimeSeries("daily");
            for (DateTime day = new DateTime(Flows.FirstYear, 1, 1); day.Year <= Flows.LastYear; day = day.AddDays(1))
                daily.Add(day, day.Month == 2 ? 1.55 : 1);
            Assert.Equal(1, partialYear.HainesClass(true));
            Assert.Equal(1, daily.HainesClass(true));
            // The extract starts on 5 March 1990; five whole years from there end on 4 March 1995,
            // so MakeWholeYears drops the later days up to 10 July.
            Assert.Equal(new DateTime(1995, 3, 4), daily.Extract(new DateTime(1990, 3, 5), new DateTime(1995, 7, 10)).MakeWholeYears().Keys.Last());
        }

        // SetTrimmedDataSets: the six driest months start in June, the six wettest in December
        [Fact]
        public void SeasonStartsAtTheDriestAndWettestRunOfMonths()
        {
            // Six-month sums of Pattern: June to November is 50+30+10+5+5+20 = 120, the smallest,
            // and December to May is 60+80+90+100+90+70 = 490, the largest.
            Assert.Equal(6, Repeating(Pattern).DrySeasonStartMovingAvg(6));
            Assert.Equal(12, Repeating(Pattern).WetSeasonStartMovingAvg(6));
        }

        [Fact]
        public void GapsAreFoundAndFilled()
        {
            TimeSeries reference = Flows.Reference();
            DateTime gap = new DateTime(1995, 8, 1);
            // Eleven Augusts remain once the gap is left out; their sixth smallest is the median,
            // and FillGaps is expected to write that value into the gap.
            double expected = reference.Where(item => item.Key.Month == 8 && item.Key != gap).Select(item => item.Value.Value).OrderBy(v => v).ElementAt(5);
            TimeSeries withEmptyValue = reference.Clone();
            // Two kinds of gap are built: a key with a null value, and a month with no key at all;
            // IsGapFree must catch both.
            withEmptyValue[gap] = null;
            TimeSeries withMissingMonth = reference.Clone();
            withMissingMonth.Remove(gap);

            Assert.True(reference.IsGapFree());
            Assert.False(withEmptyValue.IsGapFree());
            Assert.False(withMissingMonth.IsGapFree());
            TimeSeries filled = withEmptyValue.FillGaps();
            Assert.Equal(expected, filled[gap]);
            Assert.True(filled.IsGapFree());
            // MakeRegular restores the missing key with a null value and leaves the filling to
            // FillGaps.
            TimeSeries regular = withMissingMonth.MakeRegular();
            Assert.Equal(reference.Keys, regular.Keys);
            Assert.True(regular.IsRegular());
            Assert.Null(regular[gap]);
            Assert.Equal(expected, regular.FillGaps()[gap]);
            // The August average skips the null rather than counting it as zero.
            Assert.Equal(reference.Where(item => item.Key.Month == 8 && item.Key != gap).Average(item => item.Value), withEmptyValue.MonthlyAverageList()[7]);

            // records on the 15th stand at the month ends; a weekly series gets every week
            TimeSeries midMonth = new TimeSeries(reference.Name, reference.ToDictionary(item => item.Key.AddDays(14), item => item.Value));
            // The first twelve values come through MakeRegular unchanged, so moving the dates
            // within their month neither shifts nor splits the values.
            Assert.Equal(midMonth.Values.Take(12), midMonth.MakeRegular().Values.Take(12));
            TimeSeries weekly = new TimeSeries("weekly");
            for (int week = 0; week < 6; week++)
                if (week != 2) weekly.Add(new DateTime(1990, 1, 1).AddDays(7 * week), week);
            // Week 2 is absent, so MakeRegular inserts a key seven days after week 1 with a null
            // value.
            Assert.Equal(new double?[] { 0, 1, null, 3, 4, 5 }, weekly.MakeRegular().Values);

            // two records a month apart are monthly; a month with no values has no percentile
            TimeSeries twoMonths = reference.Extract(new DateTime(1991, 6, 1), new DateTime(1991, 7, 1));
            Assert.Equal("Months", twoMonths.TimeStepAsString());
            TimeSeries noAugust = Flows.Monthly("no August", (i, month) => month == 8 ? null : (double?)month);
            // Index 7 is August, where every value is null.
            Assert.Null(noAugust.PercentilesMonthly(25)[7]);

            // June 1991 to May 1993 gives exactly 24 months with both ends included; a range wider
            // than the series returns all of it.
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

            // 2000 is a leap year: 1 m3/s over January's 31 × 86400 seconds and 2 m3/s over
            // February's 29 × 86400 seconds, and converting back gives the rates again.
            Assert.Equal(new double?[] { 31 * 86400, 2 * 29 * 86400 }, volume.Values);
            Assert.Equal(rate.Values, volume.ConvertMonthlyTotToAvg().Values);

            // a daily series in two months gives both months
            TimeSeries daily = new TimeSeries("daily");
            for (DateTime day = new DateTime(2000, 1, 1); day.Month <= 2; day = day.AddDays(1)) daily.Add(day, day.Month);
            // January's 31 days of 1 total 31 and February's 29 days of 2 total 58; the daily
            // averages are 1 and 2.
            Assert.Equal(new double?[] { 31, 2 * 29 }, daily.ConvertDailyTotToMonthlyTot().Values);
            Assert.Equal(new double?[] { 1, 2 }, daily.ConvertDailyAvgToMonthlyAvg().Values);
        }
    }
}
