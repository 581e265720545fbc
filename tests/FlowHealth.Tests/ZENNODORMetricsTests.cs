/*
 * Runs the ZENNODOR scoring, the minimum-flow helpers and the design-flow builder on the synthetic
 * reference from Flows. Series are first trimmed to water years that start at the dry-season month
 * and are then scored. The checks compare an altered test against the reference scored against
 * itself, so a lower average shows that the scores react to the change. The minimum-flow checks
 * rebuild each monthly component, combine them, and confirm that the combined series scores 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelleTec.Classes;
using Xunit;

namespace FlowHealth.Tests
{
    public class ZENNODORMetricsTests
    {
        // MainWindow.RunAnalysis: SetTrimmedDataSets, then CalculateZENNODORScores
        [Fact]
        public void ScoresEachWaterYearOfTheTestAgainstTheReference()
        {
            TimeSeries reference = Flows.Reference();
            // The reference also goes through Trim as its own test, so both scoring runs see test
            // keys shifted in the same way.
            TimeSeries trimmedReference = Flows.Trim(reference, Flows.LoweredDrySeason(reference), out TimeSeries trimmedTest, out int startMonth);
            Flows.Trim(reference, reference, out TimeSeries referenceAsTest, out _);

            ZENNODORMetrics altered = Flows.Scores(trimmedReference, trimmedTest, startMonth);
            ZENNODORMetrics unaltered = Flows.Scores(trimmedReference, referenceAsTest, startMonth);

            // June to May: eleven whole water years, each named by the year it ends in
            Assert.Equal(6, startMonth);
            Assert.Equal(Enumerable.Range(1991, 11), altered.AnnualResultsList.Select(r => r.Year));
            // Every component score and the combined ZENNODOR must lie between 0 and 1, in both
            // runs.
            foreach (AnnualResults year in altered.AnnualResultsList.Concat(unaltered.AnnualResultsList))
                foreach (double? score in new[] { year.HFV, year.LFV, year.HMF, year.LMF, year.PHF, year.PLF, year.PVL, year.SFS, year.FFI, year.ZENNODOR })
                    Assert.InRange(score.Value, 0, 1);
            // Cutting flows below 50 to 30 % lowers both the overall score and the low-flow volume
            // score.
            Assert.True(altered.ZENNODOR.Average() < unaltered.ZENNODOR.Average());
            Assert.True(altered.LFV.Average() < unaltered.LFV.Average());

            // a user start in March with a four-month dry season: the high-flow season is July to February
            TimeSeries fromMarch = reference.Extract(new DateTime(Flows.FirstYear, 3, 1), new DateTime(Flows.LastYear, 2, 1));
            TimeSeries dryMonthsLowered = new TimeSeries("test", fromMarch.ToDictionary(item => item.Key, item => item.Key.Month >= 3 && item.Key.Month <= 6 ? 0 : item.Value));
            // Zeroing March to June leaves each year's HFV unchanged while LFV drops, so each
            // volume score reads only its own season.
            Assert.Equal(ScoresFromMarch(fromMarch, fromMarch).HFV.Values, ScoresFromMarch(fromMarch, dryMonthsLowered).HFV.Values);
            Assert.True(ScoresFromMarch(fromMarch, dryMonthsLowered).LFV.Average() < ScoresFromMarch(fromMarch, fromMarch).LFV.Average());
        }

        /// <summary>
        /// Fixes start month 3 and dry-season length 4, and takes every percentile and flood
        /// setting from Flows.
        /// </summary>
        static ZENNODORMetrics ScoresFromMarch(TimeSeries reference, TimeSeries test)
        {
            return ZENNODORMetrics.CalculateZENNODORScores(reference, test, 3, 4,
                Flows.UpperRange, Flows.LowerRange, Flows.PHFrange, Flows.PVLrange, Flows.FFIrange, Flows.FFIYrs, Flows.FFIZeroYrs);
        }

        // the persistence scores (PHF, PLF) count the months that fall above or below the reference band
        [Fact]
        public void PercentileScoresPlaceEveryTestMonthInTheReferenceBand()
        {
            TimeSeries reference = Flows.Trim(Flows.Reference(), Flows.Reference(), out TimeSeries referenceAsTest, out _);
            TimeSeries fiveFlows = new TimeSeries("five flows");
            for (int i = 0; i < 5; i++) fiveFlows.Add(new DateTime(2000, i + 1, 1), 10 * (i + 1));
            TimeSeries atLowerBound = new TimeSeries("at the 25th percentile");
            atLowerBound.Add(new DateTime(2000, 1, 1), 20);

            // Month-by-month scoring gives one value per test month, keyed the same way as the
            // test.
            Assert.Equal(referenceAsTest.Keys, ZENNODORMetrics.PercentileScoreMonthbyMonth(reference, referenceAsTest, Flows.UpperRange, Flows.LowerRange).Keys);
            // For the flows 10 to 50, the 25th percentile is 20; a test value exactly on that
            // bound is not counted as below it and scores 0.
            Assert.Equal(new double?[] { 0 }, ZENNODORMetrics.PercentileScore(fiveFlows, atLowerBound, Flows.UpperRange, Flows.LowerRange).Values);
        }

        // MainWindow.CalculateMinMonthlyFlow with the target scores at their default of 1
        [Fact]
        public void MinimumMonthlyFlowKeepsEveryScoreAtItsTarget()
        {
            TimeSeries reference = Flows.Trim(Flows.Reference(), Flows.Reference(), out _, out int startMonth);
            // Each component is the monthly minimum that keeps one score at its target of 1; the
            // HFV call uses the wet season, which starts at (6 + 6 − 1) % 12 + 1 = 12, December,
            // and lasts the remaining six months.
            List<double> compPVL = ZENNODORMetrics.MinMonthlyFlowPVL(reference, Flows.PVLrange, 1, Flows.DrySeasonLength, startMonth);
            List<double> compPLF = ZENNODORMetrics.MinMonthlyFlowPLF(reference, Flows.LowerRange, 1);
            List<double> compLMF = ZENNODORMetrics.MinMonthlyFlowLMF(reference, Flows.LowerRange, 1, startMonth);
            List<double> compHMF = ZENNODORMetrics.MinMonthlyFlowHMF(reference, Flows.LowerRange, 1);
            List<double> compLFV = ZENNODORMetrics.MinMonthlyFlowHFVLFV(reference, Flows.LowerRange, 1, startMonth, Flows.DrySeasonLength);
            List<double> compHFV = ZENNODORMetrics.MinMonthlyFlowHFVLFV(reference, Flows.LowerRange, 1, (startMonth + Flows.DrySeasonLength - 1) % 12 + 1, 12 - Flows.DrySeasonLength);
            // The FFI interval and flood size are computed separately from the monthly lists and
            // enter the series only through MinMonthlyFlowGetTS.
            int ffiMaxYears = ZENNODORMetrics.MinMonthlyFlowFFIyears(Flows.FFIYrs, 1);
            double ffiFlood = ZENNODORMetrics.MinMonthlyFlowFFIflood(reference, startMonth, Flows.FFIrange);
            List<double> monthly = ZENNODORMetrics.MinMonthlyFlowNoFFI(compHMF, compLMF, compLFV, compHFV, compPVL, compPLF);

            TimeSeries minimumFlow = ZENNODORMetrics.MinMonthlyFlowGetTS(compHMF, compLMF, compLFV, compHFV, compPVL, compPLF, Flows.FFIYrs, ffiMaxYears, ffiFlood, reference);

            // Each month's combined minimum is the largest of the six component minima.
            for (int month = 0; month < 12; month++)
                Assert.Equal(new[] { compPVL, compPLF, compLMF, compHMF, compLFV, compHFV }.Max(list => list[month]), monthly[month]);
            Assert.Equal(reference.Keys, minimumFlow.Keys);
            int floodMonth = monthly.IndexOf(monthly.Max());
            var floods = minimumFlow.Where(item => item.Key.Month - 1 == floodMonth && item.Value == ffiFlood).ToList();
            // The flood value falls in the month with the highest minimum every fourth year, 1991,
            // 1995 and 1999, which matches FFIYrs of 4; every other month carries the plain
            // monthly minimum.
            Assert.Equal(new[] { 1991, 1995, 1999 }, floods.Select(item => item.Key.Year));
            Assert.All(minimumFlow.Except(floods), item => Assert.Equal(monthly[item.Key.Month - 1], item.Value));
            ZENNODORMetrics scores = Flows.Scores(reference, minimumFlow, startMonth);
            // Scored against the reference, the minimum-flow series keeps every water year's
            // ZENNODOR at 1 to nine decimals.
            Assert.Equal(1, scores.ZENNODOR.Values.Min().Value, 9);
        }

        [Fact]
        public void MinimumMonthlyFlowRulesFollowTheTargetScore()
        {
            TimeSeries reference = Flows.Reference();
            // The 1st percentile of the whole reference is the very-low flow that PVL keeps in
            // dry-season months.
            double veryLow = reference.Percentile(Flows.PVLrange).Value;

            // a dry season from October wraps into the next year; a score of 0.5 lets half of it dry up
            Assert.Equal(new double[] { veryLow, veryLow, veryLow, 0, 0, 0, 0, 0, 0, veryLow, veryLow, veryLow }, ZENNODORMetrics.MinMonthlyFlowPVL(reference, Flows.PVLrange, 1, 6, 10));
            Assert.Equal(new double[] { 0, 0, 0, 0, 0, 0, 0, 0, veryLow, veryLow, veryLow, 0 }, ZENNODORMetrics.MinMonthlyFlowPVL(reference, Flows.PVLrange, 0.5, 6, 6));
            // Target 1 keeps the interval at FFIYrs of 4, 0.5 stretches it to 6, and 0 gives 0.
            Assert.Equal(new[] { 4, 6, 0 }, new[] { 1, 0.5, 0 }.Select(score => ZENNODORMetrics.MinMonthlyFlowFFIyears(4, score)));
            // A target of 0 demands no flow, so each of these components returns twelve zeros.
            Assert.All(new[]
            {
                ZENNODORMetrics.MinMonthlyFlowPLF(reference, Flows.LowerRange, 0),
                ZENNODORMetrics.MinMonthlyFlowLMF(reference, Flows.LowerRange, 0, 6),
                ZENNODORMetrics.MinMonthlyFlowHMF(reference, Flows.LowerRange, 0),
                ZENNODORMetrics.MinMonthlyFlowHFVLFV(reference, Flows.LowerRange, 0, 6, 6),
            }, list => Assert.Equal(Enumerable.Repeat(0.0, 12), list));
        }

        // MainWindow.hyperlinkDFMimicTS_Click with the design flows at half the monthly means (sliderSum at 0.5)
        [Fact]
        public void SyntheticDesignFlowLowersTheReferenceTowardsTheMonthlyFlows()
        {
            TimeSeries reference = Flows.Trim(Flows.Reference(), Flows.Reference(), out TimeSeries referenceAsTest, out int startMonth);
            List<double> halfMeans = reference.MonthlyAverageList().Select(mean => mean.Value * 0.5).ToList();

            // The design series must keep the reference's months, never exceed the reference,
            // carry less than 90 % of its total, and score below the unaltered reference.
            TimeSeries design = ZENNODORMetrics.CreateDesignFlowTS(reference, halfMeans, startMonth, Flows.DrySeasonLength,
                Flows.UpperRange, Flows.LowerRange, Flows.PHFrange, Flows.PVLrange, Flows.FFIrange, Flows.FFIYrs, Flows.FFIZeroYrs);

            Assert.Equal(reference.Keys, design.Keys);
            Assert.All(design, item => Assert.True(item.Value <= reference[item.Key]));
            Assert.True(design.Sum() < 0.9 * reference.Sum());
            Assert.True(Flows.Scores(reference, design, startMonth).ZENNODOR.Average() < Flows.Scores(reference, referenceAsTest, startMonth).ZENNODOR.Average());

            // at 0.8 the design flow is refined pass after pass: its monthly 25th percentiles settle at the design flows
            List<double> designFlows = reference.MonthlyAverageList().Select(mean => mean.Value * 0.8).ToList();
            TimeSeries refined = ZENNODORMetrics.CreateDesignFlowTS(reference, designFlows, startMonth, Flows.DrySeasonLength,
                Flows.UpperRange, Flows.LowerRange, Flows.PHFrange, Flows.PVLrange, Flows.FFIrange, Flows.FFIYrs, Flows.FFIZeroYrs);
            // Each month's 25th percentile must land between 0.9 and 1.1 times its design flow.
            List<double?> quartiles = refined.PercentilesMonthly(25);
            for (int month = 0; month < 12; month++)
                Assert.InRange(quartiles[month].Value / designFlows[month], 0.9, 1.1);
        }
    }
}
