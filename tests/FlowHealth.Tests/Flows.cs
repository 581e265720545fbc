using System;
using MelleTec.Classes;

namespace FlowHealth.Tests
{
    /// <summary>
    /// Monthly flow series that the tests build, the Project defaults, and the trimming that
    /// MainWindow.SetTrimmedDataSets does before the scores are calculated.
    /// </summary>
    static class Flows
    {
        /// <summary>
        /// FirstYear..LastYear spans 12 years, so Monthly yields 144 records.
        /// </summary>
        public const int DrySeasonLength = 6, UpperRange = 75, LowerRange = 25, PHFrange = 75, PVLrange = 1,
            FFIrange = 75, FFIYrs = 4, FFIZeroYrs = 8, FirstYear = 1990, LastYear = 2001;

        /// <summary>Months of FirstYear..LastYear, each given its value by its index from 0 and its month.</summary>
        public static TimeSeries Monthly(string name, Func<int, int, double?> value)
        {
            TimeSeries series = new TimeSeries(name);
            int index = 0;
            for (int year = FirstYear; year <= LastYear; year++)
                for (int month = 1; month <= 12; month++)
                    series.Add(new DateTime(year, month, 1), value(index++, month));
            return series;
        }

        /// <summary>Wettest around March, driest around September, with some variation from year to year.</summary>
        public static TimeSeries Reference()
        {
            // The cosine peaks at 90 in March and falls to 10 in September. The sine of i² adds up
            // to ±8, differing from year to year.
            return Monthly("reference", (i, month) =>
                Math.Round(50 + 40 * Math.Cos(2 * Math.PI * (month - 3) / 12.0) + 8 * Math.Sin(i * i * 0.7), 1));
        }

        /// <summary>The reference with every flow below 50 cut to 30 %, as a dam would take the dry season.</summary>
        public static TimeSeries LoweredDrySeason(TimeSeries reference)
        {
            TimeSeries test = new TimeSeries("test");
            foreach (var item in reference)
                test.Add(item.Key, item.Value < 50 ? item.Value * 0.3 : item.Value);
            return test;
        }

        /// <summary>SetTrimmedDataSets for gap-free series that cover the whole years FirstYear..LastYear.</summary>
        public static TimeSeries Trim(TimeSeries reference, TimeSeries test, out TimeSeries trimmedTest, out int startMonth)
        {
            TimeSeries cleaned = reference.Extract(new DateTime(FirstYear, 1, 1), new DateTime(LastYear, 12, 1));
            startMonth = cleaned.DrySeasonStartMovingAvg(DrySeasonLength);
            // This is the month before the start: start 6 gives end 5, and start 1 gives 12.
            int endMonth = startMonth == 1 ? 12 : startMonth - 1;
            TimeSeries trimmedReference = reference.Extract(new DateTime(FirstYear, startMonth, 1), new DateTime(LastYear, endMonth, 1));
            TimeSeries testPeriod = test.Extract(new DateTime(FirstYear, startMonth, 1), new DateTime(LastYear, endMonth, 1));
            trimmedTest = new TimeSeries();
            // For a start after May, the test dates move a year on, so June 1990 becomes June
            // 1991.
            if (startMonth > 5)
                foreach (var item in testPeriod) trimmedTest.Add(item.Key.AddYears(1), item.Value);
            else
                trimmedTest = testPeriod;
            return trimmedReference;
        }

        public static ZENNODORMetrics Scores(TimeSeries reference, TimeSeries test, int startMonth)
        {
            return ZENNODORMetrics.CalculateZENNODORScores(reference, test, startMonth, DrySeasonLength,
                UpperRange, LowerRange, PHFrange, PVLrange, FFIrange, FFIYrs, FFIZeroYrs);
        }
    }
}
