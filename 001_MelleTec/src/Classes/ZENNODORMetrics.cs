using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleTec.Classes
{
    /// <summary>
    /// This class contains the time series for each of the 9 metric,
    /// the time series of the ZENNODOR, as well as all of the composite
    /// subIndicators of the ZENNODOR score
    /// </summary>
    public class ZENNODORMetrics
    {
        #region Properties

        private TimeSeries hfv;
        private TimeSeries lfv;
        private TimeSeries hmf;
        private TimeSeries lmf;
        private TimeSeries phf;
        private TimeSeries plf;
        private TimeSeries pvl;
        private TimeSeries sfs;
        private TimeSeries ffi;
        private TimeSeries zennodor;
        /// <summary>
        /// Gets or sets the HFV time series.
        /// </summary>
        /// <value>
        /// The HFV time series.
        /// </value>
        public TimeSeries HFV { get { return hfv; } set { hfv = value; } }
        /// <summary>
        /// Gets or sets the LFV time series.
        /// </summary>
        /// <value>
        /// The LFV time series.
        /// </value>
        public TimeSeries LFV { get { return lfv; } set { lfv = value; } }
        /// <summary>
        /// Gets or sets the HMF time series.
        /// </summary>
        /// <value>
        /// The HMF time series.
        /// </value>
        public TimeSeries HMF { get { return hmf; } set { hmf = value; } }
        /// <summary>
        /// Gets or sets the LMF time series.
        /// </summary>
        /// <value>
        /// The LMF time series.
        /// </value>
        public TimeSeries LMF { get { return lmf; } set { lmf = value; } }
        /// <summary>
        /// Gets or sets the PHF time series.
        /// </summary>
        /// <value>
        /// The PHF time series.
        /// </value>
        public TimeSeries PHF { get { return phf; } set { phf = value; } }
        /// <summary>
        /// Gets or sets the PLF time series.
        /// </summary>
        /// <value>
        /// The PLF time series.
        /// </value>
        public TimeSeries PLF { get { return plf; } set { plf = value; } }
        /// <summary>
        /// Gets or sets the PVL time series.
        /// </summary>
        /// <value>
        /// The PVL time series.
        /// </value>
        public TimeSeries PVL { get { return pvl; } set { pvl = value; } }
        /// <summary>
        /// Gets or sets the SFS time series.
        /// </summary>
        /// <value>
        /// The SFS time series.
        /// </value>
        public TimeSeries SFS { get { return sfs; } set { sfs = value; } }
        /// <summary>
        /// Gets or sets the FFI time series.
        /// </summary>
        /// <value>
        /// The FFI time series.
        /// </value>
        public TimeSeries FFI { get { return ffi; } set { ffi = value; } }
        /// <summary>
        /// Gets or sets the ZENNODOR time series
        /// </summary>
        /// <value>
        /// The ZENNODOR time series.
        /// </value>
        public TimeSeries ZENNODOR { get { return zennodor; } set { zennodor = value; } }

        private System.Collections.ObjectModel.ObservableCollection<AnnualResults> resultList;
        /// <summary>
        /// Gets or sets the annual results list.  This contains an 
        /// <see cref="AnnualResults"/> object for each year in the range
        /// of the input time series.
        /// </summary>
        /// <value>
        /// The annual results list.
        /// </value>
        public System.Collections.ObjectModel.ObservableCollection<AnnualResults> AnnualResultsList
        {
            get { return resultList;}
            set { resultList = value; }
        }

        #endregion

        /// <summary>
        /// Calculates the zennodor scores.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="test">The test.</param>
        /// <param name="startMonth">The start month.</param>
        /// <param name="drySeasonLength">Length of the dry season.</param>
        /// <param name="upperRange">The upper range.</param>
        /// <param name="lowerRange">The lower range.</param>
        /// <param name="phfRange">The PHF range.</param>
        /// <param name="pvlRange">The PVL range.</param>
        /// <param name="FFIRange">The FFI range.</param>
        /// <param name="FFIYrs">The FFI yrs.</param>
        /// <param name="FFIZeroYrs">The FFI zero yrs.</param>
        /// <returns></returns>
        public static ZENNODORMetrics CalculateZENNODORScores(TimeSeries reference, TimeSeries test, int startMonth, int drySeasonLength, int upperRange, int lowerRange, int phfRange, int pvlRange, int FFIRange, int FFIYrs, int FFIZeroYrs)
        {
            //if reference flow is nonzero then calculate scores
            if (reference != null)
            {
                // Only reference is checked; when it is null the method returns null. This is the
                // start of the other season, which ends the month before the dry season starts.
                // Example: startMonth 6 and drySeasonLength 5 give 6 - 7 = -1, wrapped to 11, so
                // November through May form the 7-month season.
                int lastWinterMonth = startMonth - (12 - drySeasonLength);
                if (lastWinterMonth <= 0) lastWinterMonth = lastWinterMonth + 12;
                TimeSeries refHFV = reference.SeasonTotalsTS((lastWinterMonth), (12 - drySeasonLength));
                TimeSeries testHFV = test.SeasonTotalsTS((lastWinterMonth), (12 - drySeasonLength));
                TimeSeries HFV = HighFlowSeasonVolumeScoreTS(refHFV, testHFV, upperRange, lowerRange);
                TimeSeries refLFV = reference.SeasonTotalsTS(startMonth, drySeasonLength);
                TimeSeries testLFV = test.SeasonTotalsTS(startMonth, drySeasonLength);
                TimeSeries LFV = LowFlowSeasonVolumeScoreTS(refLFV, testLFV, upperRange, lowerRange);

                TimeSeries refHFM = reference.MaxMonthlyflows(startMonth);
                TimeSeries testHFM = test.MaxMonthlyflows(startMonth);
                TimeSeries HMF = HighFlowMonthVolumeScoreTS(refHFM, testHFM, upperRange, lowerRange);
                TimeSeries refLFM = reference.MinMonthlyflows(startMonth);
                TimeSeries testLFM = test.MinMonthlyflows(startMonth);
                TimeSeries LMF = LowFlowMonthVolumeScoreTS(refLFM, testLFM, upperRange, lowerRange);

                // PHF scores the dry season and takes phfRange as its upper percentile, while PLF
                // uses upperRange.
                TimeSeries PHF = PersistentlyHigherFlow(reference, test, phfRange, lowerRange, startMonth, drySeasonLength);
                TimeSeries PLF = PersistentlyLowerFlow(reference, test, upperRange, lowerRange, startMonth);
                TimeSeries PVL = PersistentlyVeryLowFlow(reference, test, startMonth, drySeasonLength, pvlRange);
                TimeSeries SFS = SeasonalityFlowShift(reference, test, startMonth, upperRange, lowerRange);
                TimeSeries FFI = FloodFlowInterval(reference, test, startMonth, FFIRange, FFIYrs, FFIZeroYrs);
                TimeSeries ZENNODOR = ZENNODORScore(HFV, LFV, HMF, LMF, PHF, PLF, PVL, SFS, FFI);

                // Only the annual result rows are rounded; the metric series keep full precision.
                int precision = 2;

                ZENNODORMetrics metrics = new ZENNODORMetrics()
                {
                    HFV = HFV,
                    LFV = LFV,
                    HMF = HMF,
                    LMF = LMF,
                    PHF = PHF,
                    PLF = PLF,
                    PVL = PVL,
                    SFS = SFS,
                    FFI = FFI,
                    ZENNODOR = ZENNODOR                    
                };


                metrics.AnnualResultsList = metrics.GetAnnualResultList(precision);

                return metrics;

            }
            else return null;
        }
        /// <summary>
        /// Gets the annual results list for the metrics.
        /// </summary>
        /// <param name="precision">Decimal precision to use in rounding.</param>
        /// <returns></returns>
        public System.Collections.ObjectModel.ObservableCollection<AnnualResults> GetAnnualResultList(int precision)
        {
            //go through all years and set the results for each metric
            var yearsList = new List<int>(ZENNODOR.ListOfYears());
            var list = new System.Collections.ObjectModel.ObservableCollection<AnnualResults>();

            // Rows pair metrics by position, not by date: entry i of every metric is taken as the
            // year yearsList[i]. Each metric therefore needs at least yearsList.Count entries.
            for (int i = 0; i < yearsList.Count; i++)
            {
                AnnualResults current = new AnnualResults()
                {
                    Year = yearsList[i],
                    HFV = Math.Round(HFV.ElementAt(i).Value, precision),
                    HMF = Math.Round(HMF.ElementAt(i).Value, precision),
                    LFV = Math.Round(LFV.ElementAt(i).Value, precision),
                    LMF = Math.Round(LMF.ElementAt(i).Value, precision),
                    PHF = Math.Round(PHF.ElementAt(i).Value, precision),
                    PLF = Math.Round(PLF.ElementAt(i).Value, precision),
                    PVL = Math.Round(PVL.ElementAt(i).Value, precision),
                    SFS = Math.Round(SFS.ElementAt(i).Value, precision),
                    FFI = Math.Round(FFI.ElementAt(i).Value, precision),
                    ZENNODOR = Math.Round(ZENNODOR.ElementAt(i).Value, precision)
                };
                list.Add(current);
            }

            return list;
        }


        #region High/Low Volume Metrics

        /// <summary>
        /// Calculates the high flow season volume score.
        /// </summary>
        /// <param name="refHFV">The reference HFV.</param>
        /// <param name="testHFV">The test HFV.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <returns></returns>
        /// <seealso cref="PercentileRank"/>
        public static TimeSeries HighFlowSeasonVolumeScoreTS(TimeSeries refHFV, TimeSeries testHFV, int upper, int lower)
        {
            // The score is 1 once the test total reaches the lower percentile of the reference
            // totals, and falls linearly toward 0 below it. With lower 25, a percentile of 10
            // gives 4 × 0.1 = 0.4. A null test value throws at the cast.
            TimeSeries PercentileValue = new TimeSeries();
            TimeSeries HFVolume_score = new TimeSeries();
            foreach (KeyValuePair<System.DateTime, double?> kvp in testHFV)
            {
                PercentileValue.Add(kvp.Key, (PercentileRank(refHFV, (double)kvp.Value)));
            }
            double curScore = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in PercentileValue)
            {
                if (kvp.Value >= lower)
                {
                    HFVolume_score.Add(kvp.Key, 1);
                }
                else
                {
                    curScore = (100 / (double)lower) * (((double)kvp.Value) / 100);
                    HFVolume_score.Add(kvp.Key, curScore);
                }
            }
            return (HFVolume_score);
        }
        /// <summary>
        /// Calculates the low flow season volume score.
        /// </summary>
        /// <param name="refLFV">The reference LFV.</param>
        /// <param name="testLFV">The test LFV.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <returns></returns>
        /// <remarks>This uses the percentile rank to calculate where the 
        /// test flow data falls within the reference flow data.</remarks>
        /// <seealso cref="PercentileRank"/>
        public static TimeSeries LowFlowSeasonVolumeScoreTS(TimeSeries refLFV, TimeSeries testLFV, int upper, int lower)
        {
            TimeSeries PercentileValue = new TimeSeries();
            TimeSeries LFVolume_score = new TimeSeries();
            foreach (KeyValuePair<System.DateTime, double?> kvp in testLFV)
            {
                PercentileValue.Add(kvp.Key, (PercentileRank(refLFV, (double)kvp.Value)));
            }
            double curScore = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in PercentileValue)
            {
                // Three bands. Above upper, the score drops 0.01 per percentile point from 1:
                // upper 75 and percentile 90 give 1.75 - 0.9 = 0.85, and percentile 100 gives
                // 0.75. Between lower and upper it is 1. Below lower it is percentile/lower.
                if (kvp.Value > upper)
                {
                    curScore = (1 + (double)upper / 100) - ((double)kvp.Value / 100);
                    LFVolume_score.Add(kvp.Key, curScore);
                }
                else if (kvp.Value < lower)
                {
                    curScore = (100 / (double)lower) * (((double)kvp.Value) / 100);
                    LFVolume_score.Add(kvp.Key, curScore);
                }
                else LFVolume_score.Add(kvp.Key, 1);
            }
            return (LFVolume_score);
        }
        
        /// <summary>
        /// Calculates the high flow month volume score.
        /// </summary>
        /// <param name="refHFV">The reference HFV.</param>
        /// <param name="testHFV">The test HFV.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <returns></returns>
        /// <seealso cref="PercentileRank"/>
        public static TimeSeries HighFlowMonthVolumeScoreTS(TimeSeries refHFV, TimeSeries testHFV, int upper, int lower)
        {
            TimeSeries PercentileValue = new TimeSeries();
            TimeSeries HFVolume_score = new TimeSeries();
            foreach (KeyValuePair<System.DateTime, double?> kvp in testHFV)
            {
                PercentileValue.Add(kvp.Key, (PercentileRank(refHFV, (double)kvp.Value)));
            }
            double curScore = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in PercentileValue)
            {
                // This uses a strict > where the season version uses >=. At a percentile equal to
                // lower, the formula gives (100/lower)·(lower/100) = 1 anyway, so both agree.
                if (kvp.Value > lower)
                {
                    HFVolume_score.Add(kvp.Key, 1);
                }
                else
                {
                    curScore = (100 / (double)lower) * (((double)kvp.Value) / 100);
                    HFVolume_score.Add(kvp.Key, curScore);
                }
            }
            return (HFVolume_score);
        }
        /// <summary>
        /// Calculates the low flow month volume score.
        /// </summary>
        /// <param name="refLFV">The reference LFV.</param>
        /// <param name="testLFV">The test LFV.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <returns></returns>
        /// <remarks>This uses the percentile rank to calculate where the 
        /// test flow data falls within the reference flow data.</remarks>
        /// <seealso cref="PercentileRank"/>
        public static TimeSeries LowFlowMonthVolumeScoreTS(TimeSeries refLFV, TimeSeries testLFV, int upper, int lower)
        {
            TimeSeries PercentileValue = new TimeSeries();
            TimeSeries LFVolume_score = new TimeSeries();
            foreach (KeyValuePair<System.DateTime, double?> kvp in testLFV)
            {
                PercentileValue.Add(kvp.Key, (PercentileRank(refLFV, (double)kvp.Value)));
            }

            double curScore = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in PercentileValue)
            {
                // Same banding as LowFlowSeasonVolumeScoreTS, applied to the monthly minimum
                // series.
                if (kvp.Value > upper)
                {
                    curScore = (1 + (double)upper / 100) - ((double)kvp.Value / 100);
                    LFVolume_score.Add(kvp.Key, curScore);
                }
                else if (kvp.Value < lower)
                {
                    curScore = (100 / (double)lower) * (((double)kvp.Value) / 100);
                    LFVolume_score.Add(kvp.Key, curScore);
                }
                else LFVolume_score.Add(kvp.Key, 1);
            }
            return (LFVolume_score);
        }


        #endregion

        #region Persistently Higher/Lower/VeryLow Flow

        /// <summary>
        /// Persistently higher flow.
        /// </summary>
        /// <param name="RefTS">The ref TS.</param>
        /// <param name="TestTS">The test TS.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <param name="startMonth">The start month.</param>
        /// <param name="seasLength">Length of the seas.</param>
        /// <returns></returns>
        public static TimeSeries PersistentlyHigherFlow(TimeSeries RefTS, TimeSeries TestTS, double upper, double lower, int startMonth, int seasLength)
        {
            // Each month is scored -1, 0 or 1 against the same calendar month of the reference.
            TimeSeries percentileScore = new TimeSeries(PercentileScoreMonthbyMonth(RefTS, TestTS, upper, lower));
            TimeSeries percentileScorePositive = new TimeSeries();
            double count = 0; ;
            // This is the running length of consecutive months above the upper percentile; any
            // month at or below it resets the count to 0. The run is not reset where a season
            // starts, so months before the season count toward it.
            foreach (KeyValuePair<System.DateTime, double?> kvp in percentileScore)
            {
                if (kvp.Value <= 0)
                {
                    count = 0;
                }
                else
                {
                    count += 1;
                }
                percentileScorePositive.Add(kvp.Key, count);
            }

            // A maximum over the run counter is the longest run within the span it covers.
            TimeSeries PHF_FlowSeasMax = new TimeSeries(percentileScorePositive.SeasonMaxTS(startMonth, seasLength));
            TimeSeries PHF_score = new TimeSeries();
            foreach (KeyValuePair<System.DateTime, double?> kvp in PHF_FlowSeasMax)
            {
                // A run as long as the season scores 0, and a run of at most one month scores 1.
                // Otherwise the score is 0.2 less per month: a run of 3 gives 1.2 - 0.6 = 0.6.
                if (kvp.Value >= seasLength) PHF_score.Add(kvp.Key, 0);
                else if (kvp.Value <= 1) PHF_score.Add(kvp.Key, 1);
                else PHF_score.Add(kvp.Key, (1.2 - (0.2 * kvp.Value)));
            }
            return PHF_score;
        }
        /// <summary>
        /// Persistently lower flow.
        /// </summary>
        /// <param name="RefTS">The ref TS.</param>
        /// <param name="TestTS">The test TS.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <param name="startMonth">The start month.</param>
        /// <returns></returns>
        public static TimeSeries PersistentlyLowerFlow(TimeSeries RefTS, TimeSeries TestTS, double upper, double lower, int startMonth)
        {
            TimeSeries percentileScore = new TimeSeries(PercentileScoreMonthbyMonth(RefTS, TestTS, upper, lower));
            TimeSeries percentileScoreNegative = new TimeSeries();
            double count = 0; ;
            foreach (KeyValuePair<System.DateTime, double?> kvp in percentileScore)
            {
                // The counter goes down by one for each consecutive month below the lower
                // percentile; months in or above the band reset it. Runs are therefore stored as
                // negative numbers.
                if (kvp.Value >= 0)
                {
                    count = 0;
                }
                else
                {
                    count -= 1;
                }
                percentileScoreNegative.Add(kvp.Key, count);
            }

            // A minimum over this counter is the most negative value, i.e. the longest low run.
            TimeSeries PLF_FlowMax = new TimeSeries(percentileScoreNegative.MinMonthlyflows(startMonth));
            TimeSeries PLF_score = new TimeSeries();
            foreach (KeyValuePair<System.DateTime, double?> kvp in PLF_FlowMax)
            {
                // The score is linear from 1 at a one-month run to about 0 at twelve months, 1/11
                // ≈ 0.0909 per month. A run of 6 gives 1.0909 - 0.5454 = 0.5455, and runs of
                // twelve or more score 0.
                if (kvp.Value <= -12) PLF_score.Add(kvp.Key, 0);
                else if (kvp.Value >= -1) PLF_score.Add(kvp.Key, 1);
                else PLF_score.Add(kvp.Key, (1.0909 + (0.0909 * kvp.Value)));
            }
            return PLF_score;
        }
        /// <summary>
        /// Persistently very low flow.
        /// </summary>
        /// <param name="RefTS">The ref TS.</param>
        /// <param name="TestTS">The test TS.</param>
        /// <param name="startMonth">The start month.</param>
        /// <param name="dryLength">Length of the dry.</param>
        /// <param name="PVLrange">The PV lrange.</param>
        /// <returns></returns>
        public static TimeSeries PersistentlyVeryLowFlow(TimeSeries RefTS, TimeSeries TestTS, int startMonth, int dryLength, int PVLrange)
        {
            // The threshold is one percentile of the whole reference series, not one per month.
            double Value = (double)RefTS.Percentile(PVLrange);
            TimeSeries PersistenVeryLowFlow = new TimeSeries();
            double count = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in TestTS)
            {
                // This counts consecutive test values strictly below the threshold; a value equal
                // to it resets the run.
                if (kvp.Value < Value) count += 1;
                else count = 0;
                PersistenVeryLowFlow.Add(kvp.Key, count);
            }
            TimeSeries FlowMax = new TimeSeries(PersistenVeryLowFlow.MaxMonthlyflows(startMonth));
            TimeSeries PVLFlowScore = new TimeSeries();
            foreach (KeyValuePair<System.DateTime, double?> kvp in FlowMax)
            {
                // This is checked before the division, so dryLength 0 scores every entry 0 instead
                // of dividing by zero. Otherwise a run of 2 in a 5-month dry season gives 1 - 2/5
                // = 0.6.
                if (kvp.Value >= dryLength) PVLFlowScore.Add(kvp.Key, 0);
                else if (kvp.Value == 0) PVLFlowScore.Add(kvp.Key, 1);
                else PVLFlowScore.Add(kvp.Key, 1 - (kvp.Value / dryLength));
            }
            return PVLFlowScore;
        }

        #endregion

        /// <summary>
        /// Seasonalities the flow shift.
        /// </summary>
        /// <param name="RefTS">The ref TS.</param>
        /// <param name="TestTS">The test TS.</param>
        /// <param name="startMonth">The start month.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <returns></returns>
        public static TimeSeries SeasonalityFlowShift(TimeSeries RefTS, TimeSeries TestTS, int startMonth, double upper, double lower)
        {
            // Index k holds the reference-median rank of calendar month k+1. Each monthly flow
            // rank is compared with the rank its calendar month has there.
            List<int> MonthlyRanks = new List<int>(RefTS.RankMonthlyMedians());
            TimeSeries ref_FlowRanks = new TimeSeries(RefTS.RankFlow());
            TimeSeries test_FlowRanks = new TimeSeries(TestTS.RankFlow());
            TimeSeries ref_FlowScores = new TimeSeries();
            TimeSeries test_FlowScores = new TimeSeries();
            TimeSeries ref_FinalFlowScores = new TimeSeries();
            TimeSeries test_FinalFlowScores = new TimeSeries();
            TimeSeries percentileRanks = new TimeSeries();
            TimeSeries SeasonalityScore = new TimeSeries();
            double score = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in ref_FlowRanks)
            {
                score = Math.Abs((kvp.Value.Value - MonthlyRanks[kvp.Key.Month - 1]));
                ref_FlowScores.Add(kvp.Key, score);
            }
            foreach (KeyValuePair<System.DateTime, double?> kvp in test_FlowRanks)
            {
                score = Math.Abs((kvp.Value.Value - MonthlyRanks[kvp.Key.Month - 1]));
                test_FlowScores.Add(kvp.Key, score);
            }
            // The sums span twelve months from startMonth and are divided by 12 below, giving a
            // mean distance from the usual month ranks.
            ref_FinalFlowScores = ref_FlowScores.SeasonTotalsTS(startMonth, 12);    //sum of monthly flow scores
            for (int i = 0; i < ref_FinalFlowScores.Count; i++) ref_FinalFlowScores.UpdateValueAt(i, ref_FinalFlowScores.ElementAt(i).Value / 12);  //avg of monthly flow scores
            test_FinalFlowScores = test_FlowScores.SeasonTotalsTS(startMonth, 12);
            for (int i = 0; i < test_FinalFlowScores.Count; i++) test_FinalFlowScores.UpdateValueAt(i, test_FinalFlowScores.ElementAt(i).Value / 12);
            double perc = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in test_FinalFlowScores)
            {
                // A higher percentile means a larger shift than is usual within the reference.
                perc = (double)PercentileRank(ref_FinalFlowScores, (double)kvp.Value);    //find percentile ranking of that val within the ranks
                percentileRanks.Add(kvp.Key, perc);
                // Below upper the score is 1; from upper on it is (100/lower)(1 - perc/100). Lower
                // 25 and perc 90 give 4 × 0.1 = 0.4. The two branches meet at 1 only when upper
                // equals 100 - lower, e.g. 75 and 25.
                if (perc < upper) SeasonalityScore.Add(kvp.Key, 1.0);
                else
                {
                    SeasonalityScore.Add(kvp.Key, ((100 / (double)lower) - ((100 / (double)lower) * (perc / 100))));
                }
            }
            return (SeasonalityScore);
        }
        /// <summary>
        /// Floods the flow interval.
        /// </summary>
        /// <param name="RefTS">The ref TS.</param>
        /// <param name="TestTS">The test TS.</param>
        /// <param name="startMonth">The start month.</param>
        /// <param name="FFIrange">The F fI_range.</param>
        /// <param name="FFIYrs">The F fI_ yrs.</param>
        /// <param name="FFIZeroYrs">The F fI_ zero yrs.</param>
        /// <returns></returns>
        public static TimeSeries FloodFlowInterval(TimeSeries RefTS, TimeSeries TestTS, int startMonth, int FFIrange, int FFIYrs, int FFIZeroYrs)
        {
            // The flood level is the FFIrange percentile of the reference's maximum monthly flows,
            // rounded to 3 decimals.
            double MinMaxFlow = MinMonthlyFlowFFIflood(RefTS, startMonth, FFIrange);
            TimeSeries AboveFFI = new TimeSeries();
            double ZeroIndicator = 0;
            int count = 0;
            foreach (KeyValuePair<System.DateTime, double?> kvp in TestTS)
            {
                // Values within 0.1% below the rounded flood level still count as reaching it and
                // end the run.
                if (kvp.Value < MinMaxFlow * 0.999) count += 1;
                else count = 0;
                // The indicator stays 1 for runs up to FFIYrs×12 steps, then falls linearly to 0
                // at FFIZeroYrs×12. FFIYrs 2, FFIZeroYrs 4 and a run of 36 give (48 - 36)/24 =
                // 0.5. Equal FFIYrs and FFIZeroYrs divide by 0.0; the resulting -Infinity is
                // clamped to 0 below.
                if (count <= (FFIYrs * 12)) ZeroIndicator = 1;
                else ZeroIndicator = ((FFIZeroYrs * 12) - count) / ((FFIZeroYrs - FFIYrs) * 12.0);
                if (ZeroIndicator < 0) ZeroIndicator = 0;
                AboveFFI.Add(kvp.Key, ZeroIndicator);
            }
            return new TimeSeries(AboveFFI.MinMonthlyflows(startMonth));
        }

        /// <summary>
        /// Calculates the score for the ZENNODOR across the nine metrics using the individual 
        /// metric time series, yeilding an array of daily ZENNODOR scores.
        /// </summary>
        /// <param name="HFSV">The high flow season volume time series.</param>
        /// <param name="LFSV">The low flow season volume time series.</param>
        /// <param name="HFMV">The high flow month volume time series.</param>
        /// <param name="LFMV">The low flow month volume time series.</param>
        /// <param name="PHF">The persistently higher flow time series.</param>
        /// <param name="PLF">The persistently lower flow time series.</param>
        /// <param name="PVL">The persistently very low flow time series,</param>
        /// <param name="SFS">The seasonality flow shift time series.</param>
        /// <param name="FFI">The flood flow interval time series.</param>
        /// <returns></returns>
        public static TimeSeries ZENNODORScore(TimeSeries HFSV, TimeSeries LFSV, TimeSeries HFMV, TimeSeries LFMV, TimeSeries PHF, TimeSeries PLF, TimeSeries PVL, TimeSeries SFS, TimeSeries FFI)
        {
            //ASSUMES ALL INPUT TIME SERIE HAVE SAME DAILY TIMESTEPS
            TimeSeries ZENNODOR = new TimeSeries();
            DateTime day = new DateTime();
            double avgScore = 0;

            // Only the first numdays positions are scored, numdays being the shortest input's
            // count.
            int numdays = HFSV.Count();
            if (numdays > LFSV.Count) numdays = LFSV.Count;
            if (numdays > HFMV.Count) numdays = HFMV.Count;
            if (numdays > LFMV.Count) numdays = LFMV.Count;
            if (numdays > PHF.Count) numdays = PHF.Count;
            if (numdays > PLF.Count) numdays = PLF.Count;
            if (numdays > PVL.Count) numdays = PVL.Count;
            if (numdays > SFS.Count) numdays = SFS.Count;
            if (numdays > FFI.Count) numdays = FFI.Count;

            //keep in mind, all these time series should be the same DATE!
            //grab each IFDmetric's time series score and sum them with all the other's and then
            //add to ZENNODOR time series as an average (divide by 8)
            for (int i = 0; i < numdays; i++)
            {

                // Dates come from HFSV, and every other series is read by that date, so all must
                // share HFSV's keys.
                day = HFSV.GetKey(i);
                double? sum1 = HFSV[day];
                double? sum2 = HFMV[day];
                double? sum1_sum2 = sum1 + sum2;
                sum1_sum2 += LFMV[day];
                // PHF is multiplied by LFSV rather than added. Nine metrics thus give eight terms,
                // and the mean divides by 8: all ones give 8/8 = 1.
                sum1_sum2 += PHF[day] * LFSV[day];
                sum1_sum2 += PLF[day];
                sum1_sum2 += PVL[day];
                sum1_sum2 += SFS[day];
                sum1_sum2 += FFI[day];
                sum1_sum2 /= 8;
                // A null in any input makes the nullable sum null, and this cast then throws.
                avgScore = (double)sum1_sum2;
                ZENNODOR.Add(day, avgScore);
            }
            return ZENNODOR;
        }

        #region Design Flow Methods

        public static List<double> MinMonthlyFlowPLF(TimeSeries RefTS, double lower, double score)
        {
            List<double> PLF_MonthlyList = new List<double>();

            if (score != 0)
            {
                // This inverts the PLF score 1.0909 - 0.0909·months, and (int) truncates. Score
                // 0.6 gives 0.4909/0.0909 ≈ 5.4, which becomes 5.
                int numMonths = (int)(((0 - (score - 1.0909)) / 0.0909));
                //List of months sorted from smallest to largest numbers
                List<List<double?>> ref_MonthlyList = new List<List<double?>>(RefTS.GetMonthlyLists());
                // The zeroed months start at the calendar month of the reference's first entry.
                int startMonth = RefTS.GetKey(0).Month;
                bool startZeroMonths = false;
                for (int i = 0; i < 12; i++)
                {
                    if (numMonths == 0)
                    {
                        startZeroMonths = false;
                    }
                    else if (i >= (startMonth - 1) && i < (startMonth - 1 + numMonths))
                    {
                        startZeroMonths = true;
                    }
                    // This wraps past December. A first month of 10 with 5 months zeroes indices
                    // 9–11 above and 0–1 here (5 - 3 = 2), i.e. October to February.
                    if ((startMonth - 1 + numMonths) > 12)
                    {
                        int zeroMonthsToApply = numMonths - (12 - (startMonth - 1));
                        if (i < zeroMonthsToApply)
                        {
                            startZeroMonths = true;
                        }
                    }
                    // Index i is calendar month i+1. Months not zeroed get the lower percentile of
                    // that month's reference values.
                    if (!startZeroMonths) PLF_MonthlyList.Add(GetPercentileFromList(ref_MonthlyList[i], lower));
                    else PLF_MonthlyList.Add(0);
                    // Reset so the flag never carries over to the next month.
                    startZeroMonths = false;
                }
            }
                //if score = 0, add zeroes for all the months
            else
            {
                for (int i = 0; i < 12; i++)
                {
                    PLF_MonthlyList.Add(0);
                }
            }
            return PLF_MonthlyList;
        }

        public static List<double> MinMonthlyFlowLMF(TimeSeries RefTS, double lower, double score, int StartMonth)
        {
            List<double> LMF_MonthlyList = new List<double>();

            if (score != 0)
            {
                // This inverts the below-lower LMF score (percentile/lower): lower 25 and score
                // 0.5 target the 12.5th percentile. Above 0.75 the full lower percentile is used.
                // One value serves all 12 months.
                double targetPercentile = score * lower;
                if (score > 0.75) targetPercentile = lower;
                TimeSeries ref_MonthlyMin = RefTS.MinMonthlyflows(StartMonth); 
                double LMF_Flow = (double)ref_MonthlyMin.Percentile(targetPercentile);
                for (int i = 0; i < 12; i++)
                {
                    LMF_MonthlyList.Add(LMF_Flow);
                }
            }
            else
            {
                for (int i = 0; i < 12; i++)
                {
                    LMF_MonthlyList.Add(0);
                }
            }
            return LMF_MonthlyList;
        }

        public static List<double> MinMonthlyFlowPVL(TimeSeries RefTS, double percentileLimit, double score, int dryLength, int dryStart)
        {
            double Value = 0;
            List<double> ListPVL = new List<double>();

            Value = (double)RefTS.Percentile(percentileLimit);
            //Start with all 0 flow by month when beginning the process to find the PVL design flow
            for (int i = 0; i < 12; i++)
            {
                ListPVL.Add(0);
            }
            // Dry months, counted from dryStart (1-based) and wrapped once past December, get the
            // reference threshold; the other months stay 0.
            for (int i = dryStart - 1; i < (dryStart + dryLength - 1); i++)
            {
                if (i < ListPVL.Count) ListPVL[i] = Value;
                else ListPVL[i - 12] = Value;
            }
            // This inverts the PVL score 1 - run/dryLength, and (int) truncates. Score 0.5 with
            // dryLength 4 zeroes the first 2 dry months. Score 0 zeroes all of them, so no
            // separate zero branch is needed.
            int numToZero = (int)((1 - score) * dryLength);

            for (int i = dryStart - 1; i < (dryStart + numToZero - 1); i++)
                if (i < ListPVL.Count) ListPVL[i] = 0;
                else ListPVL[i - 12] = 0;
            return ListPVL;
        }

        public static List<double> MinMonthlyFlowHMF(TimeSeries RefTS, double lower, double score)
        {
            List<double> HMF_MonthlyList = new List<double>();
            List<double> refMonthlyMedians = new List<double>();
            if (score != 0)
            {
                int Start_Month = RefTS.GetKey(0).Month;
                // The factors lower/100 and 100 cancel, so the target is score × lower.
                double targetPercentile = score * (lower / 100) * 100;
                TimeSeries ref_MonthlyMax = new TimeSeries(RefTS.MaxMonthlyflows(Start_Month));
                List<List<double?>> ref_MonthlyList = new List<List<double?>>(RefTS.GetMonthlyLists());

                for (int i = 0; i < 12; i++)
                {
                    refMonthlyMedians.Add(GetPercentileFromList(ref_MonthlyList[i], 50));
                }
                // Only the month with the largest reference median carries the flow; on ties,
                // IndexOf takes the earliest month.
                int indexToUse = refMonthlyMedians.IndexOf(refMonthlyMedians.Max());
                for (int i = 0; i < 12; i++)
                {
                    if (i == indexToUse) HMF_MonthlyList.Add((double)ref_MonthlyMax.Percentile(targetPercentile));
                    else HMF_MonthlyList.Add(0);
                }
            }
            else
            {
                for (int i = 0; i < 12; i++)
                {
                    HMF_MonthlyList.Add(0);
                }
            }
            return HMF_MonthlyList;
        }
        public static List<double> MinMonthlyFlowHFVLFV(TimeSeries RefTS, double lower, double score, int SeasStart, int SeasLength)
        {
            List<double> HFV_MonthlyList = new List<double>();

            //don't want to add the zeroes now, we will add the zeroes after we find the amount to minus from the master design flow
            if (score != 0)
            {
                // The target is score × lower, taken as a percentile of the reference season
                // totals.
                double targetPercentile = score * (lower / 100) * 100;
                //Season Totals for either LFV or HFV
                TimeSeries ref_SeasonTotalTS = new TimeSeries(RefTS.SeasonTotalsTS(SeasStart, SeasLength));
                List<double?> ref_SeasonTotal = new List<double?>();
                foreach (KeyValuePair<System.DateTime, double?> day in ref_SeasonTotalTS)
                {
                    ref_SeasonTotal.Add((double)day.Value);
                }
                double HFV_Volume = GetPercentileFromList(ref_SeasonTotal, targetPercentile);
                // From here SeasStart is 0-based, and EndMonth is exclusive and wrapped into 0–11.
                // A November start (11) with length 4 gives 10 and 2, selecting indices 10, 11, 0
                // and 1.
                SeasStart -= 1;
                int EndMonth = SeasStart + SeasLength;
                if (EndMonth > 11) EndMonth -= 12;
                for (int i = 0; i < 12; i++)
                {
                    if (SeasStart < EndMonth && i >= SeasStart && i < EndMonth)
                    {
                        List<List<double?>> ref_MonthlyList = new List<List<double?>>(RefTS.GetMonthlyLists());
                        double Flow = GetPercentileFromList(ref_MonthlyList[i], 50);
                        HFV_MonthlyList.Add(Flow);
                    }
                    else if (EndMonth < SeasStart && ((i < EndMonth && i < SeasStart) || i >= SeasStart))
                    {
                        List<List<double?>> ref_MonthlyList = new List<List<double?>>(RefTS.GetMonthlyLists());
                        double Flow = GetPercentileFromList(ref_MonthlyList[i], 50);
                        HFV_MonthlyList.Add(Flow);
                    }
                    else HFV_MonthlyList.Add(0);
                }
                double Sum_HFV_MonthFlow = HFV_MonthlyList.Sum();
                // Season months take the shape of their medians, scaled so they sum to the target
                // volume: medians 2, 3, 5 with volume 40 give 8, 12, 20.
                for (int i = 0; i < HFV_MonthlyList.Count; i++)
                    HFV_MonthlyList[i] = (HFV_MonthlyList[i] / Sum_HFV_MonthFlow) * HFV_Volume;
            }
            else
            {
                for (int i = 0; i < 12; i++)
                {
                    HFV_MonthlyList.Add(0);
                }
            }
            return HFV_MonthlyList;
        }
        public static int MinMonthlyFlowFFIyears(int FFIYears, double score)
        {
            int ZENNODORFloodYears = 0;
            // Score 1 keeps FFIYears and score 0 gives 0. In between, the interval grows by (1 -
            // score)·FFIYears, truncated: 3 years at score 0.5 give 4.
            if (score == 1) ZENNODORFloodYears = FFIYears;
            else if (score == 0) ZENNODORFloodYears = 0;
            else ZENNODORFloodYears = (int)(FFIYears + (1 - score) * FFIYears);
            return ZENNODORFloodYears;

        }
        public static double MinMonthlyFlowFFIflood(TimeSeries RefTS, int startMonth, double FFIRange)
        {
            TimeSeries FFIMonths = RefTS.MaxMonthlyflows(startMonth);
            // FloodFlowInterval compares flows with 0.999 times this rounded value, so a flow set
            // to exactly this value counts as a flood.
            double Flood = Math.Round((double)FFIMonths.Percentile(FFIRange), 3);
            return Flood;
        }
        public static List<double> MinMonthlyFlowNoFFI(List<double> MinLMF, List<double> MinHMF, List<double> MinLFV, List<double> MinHFV, List<double> MinPVL, List<double> MinPLF)
        {
            List<double> MonthsNoFFI = new List<double>();
            List<List<double>> MinList = new List<List<double>>();
            MinList.Add(MinLMF);
            MinList.Add(MinHMF);
            MinList.Add(MinLFV);
            MinList.Add(MinHFV);
            MinList.Add(MinPVL);
            MinList.Add(MinPLF);
            double curMax = double.MinValue;
            // For each month this keeps the largest of the six minimums, so every metric's minimum
            // is met. Each list needs at least as many entries as MinList[0].
            for (int monthIndex = 0; monthIndex < MinList[0].Count; monthIndex++)
            {
                curMax = double.MinValue;
                for (int currentMinFlow = 0; currentMinFlow < MinList.Count; currentMinFlow++)
                {
                    if (MinList[currentMinFlow][monthIndex] > curMax) curMax = MinList[currentMinFlow][monthIndex];
                }
                MonthsNoFFI.Add(curMax);
            }

            return MonthsNoFFI;
        }
        public static TimeSeries MinMonthlyFlowGetTS(List<double> MinLMF, List<double> MinHMF, List<double> MinLFV, List<double> MinHFV, List<double> MinPVL, List<double> MinPLF, int FFIYrs, int FFIMaxYears, double FFIFlood, TimeSeries RefTS)
        {
            //Once the Min Design Flow is the same for all but one of the metrics, then just need to get the index and find max of the index
            List<double> MonthsNoFFI = new List<double>(MinMonthlyFlowNoFFI(MinHMF, MinLMF, MinLFV, MinHFV, MinPVL, MinPLF));
            double LargestValue = MonthsNoFFI.Max();
            // On ties, IndexOf gives the earliest month, and that month receives the flood flow.
            int indexMaxFlow = MonthsNoFFI.IndexOf(LargestValue);

            TimeSeries DesignFlowMin = new TimeSeries();
            int curMonth = 0;
            //since all the metric's lists are sorted by month already. the 0 index will be the min monthly flow month already sorted
            //make sure that the very first month is the one that is the maximum value if there is values with the same maximum monthly values
            int firstCheckMonth = RefTS.GetKey(0).Month - 1;
            // This is the year index. It rises on each entry in the first entry's calendar month
            // after the start, so with one entry per month it is one per year.
            int yearCount = 0;
            for (int i = 0; i < RefTS.Count; i++)
            {
                curMonth = RefTS.GetKey(i).Month - 1;
                DesignFlowMin.Add(RefTS.GetKey(i), MonthsNoFFI[curMonth]);
                //if the index wraps back around to the first month of the series update the yearCount
                if (curMonth == firstCheckMonth && i > 0) yearCount++;
                // FFIMaxYears 0 inserts no flood and avoids a modulo by zero. Otherwise years 0,
                // FFIMaxYears, 2·FFIMaxYears… get FFIFlood in the indexMaxFlow month: FFIMaxYears
                // 3 marks years 0, 3 and 6.
                if (FFIMaxYears != 0)
                {
                    if (yearCount % FFIMaxYears == 0)
                    {
                        if (curMonth == indexMaxFlow) DesignFlowMin.UpdateValueAt(i, FFIFlood);
                    }
                }
            }
            return DesignFlowMin;
        }

        #endregion

        #region Percentile Score/Ranks

        public static TimeSeries PercentileScore(TimeSeries RefTS, TimeSeries TestTS, double upper, double lower)
        {
            TimeSeries PercentileValue = new TimeSeries();
            TimeSeries Percentile_score = new TimeSeries();

            foreach (KeyValuePair<System.DateTime, double?> kvp in TestTS)
            {
                PercentileValue.Add(kvp.Key, (PercentileRank(RefTS, (double)kvp.Value)));
            }
            foreach (KeyValuePair<System.DateTime, double?> kvp in PercentileValue)
            {
                // Bands: -1 below lower, 0 in [lower, upper), and 1 at or above upper.
                // PercentileScoreMonthbyMonth instead includes upper in the 0 band.
                if (lower <= kvp.Value && kvp.Value < upper) Percentile_score.Add(kvp.Key, 0);
                else if (kvp.Value < lower) Percentile_score.Add(kvp.Key, -1);
                else Percentile_score.Add(kvp.Key, 1);
            }

            return Percentile_score;
        }
        /// <summary>
        /// Percentiles the score month by month.
        /// </summary>
        /// <param name="RefTS">The reference TS.</param>
        /// <param name="TestTS">The test TS.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="lower">The lower.</param>
        /// <returns></returns>
        /// <seealso cref="PercentileRank"/>
        public static TimeSeries PercentileScoreMonthbyMonth(TimeSeries RefTS, TimeSeries TestTS, double upper, double lower)
        {
            List<List<double?>> ref_monthlyLists = new List<List<double?>>(RefTS.GetMonthlyLists());
            List<List<double?>> test_monthlyLists = new List<List<double?>>(TestTS.GetMonthlyLists());

            TimeSeries PercentileValue = new TimeSeries();
            TimeSeries Percentile_score = new TimeSeries();

            // Both indices start at the test series' first calendar month. yearsToSkip is the year
            // offset within each month's list and rises each time the month index comes back
            // round.
            int refKeyIndex = TestTS.GetKey(0).Month - 1;
            int testKeyIndex = TestTS.GetKey(0).Month - 1;
            int yearsToSkip = 0;

            // This assumes one record per month, in order. Once a month's list runs out nothing
            // advances, so that record and all later ones are left out of the result.
            for (int record = 0; record < TestTS.Count; record++)
            {
                if (yearsToSkip < test_monthlyLists[testKeyIndex].Count)
                {
                    // Each test value is ranked only against reference values of its own calendar
                    // month.
                    PercentileValue.Add(TestTS.GetKey(record), PercentileRank(ref_monthlyLists[testKeyIndex], test_monthlyLists[testKeyIndex][yearsToSkip]));
                    testKeyIndex += 1;
                    if (testKeyIndex > 11)
                    {
                        testKeyIndex = 0;
                    }
                    if (testKeyIndex == refKeyIndex) yearsToSkip++;
                }

            }

            foreach (KeyValuePair<System.DateTime, double?> kvp in PercentileValue)
            {
                if (lower <= kvp.Value && kvp.Value <= upper) Percentile_score.Add(kvp.Key, 0);
                else if (kvp.Value < lower) Percentile_score.Add(kvp.Key, -1);
                else Percentile_score.Add(kvp.Key, 1);
            }

            return Percentile_score;
        }
        /// <summary>
        /// Percentiles the rank.
        /// </summary>
        /// <param name="inputTS">The input ts.</param>
        /// <param name="testval">The testval.</param>
        /// <returns></returns>
        public static double PercentileRank(TimeSeries inputTS, double testval)
        {
            // This is the interpolated rank of testval. With k of n values at or below it, the
            // result lies between 100(k-1)/(n-1) and 100k/(n-1), placed by its distance to the
            // nearest values below and above. Values 10, 20, 30, 40, 50 with testval 25 give k =
            // 2, a band of 25–50, and halfway 37.5. At least two values are needed.
            int lessThanOrEqualValues = 0;
            double upperLimitDifference = double.MaxValue;
            double lowerLimitDifference = double.MaxValue;
            double PercentileValue;
            double upper;
            double lower;

            foreach (KeyValuePair<System.DateTime, double?> kvp in inputTS)
            {
                // Null values fail every comparison, so they are skipped here but still counted in
                // inputTS.Count.
                if (kvp.Value <= testval)
                {
                    lessThanOrEqualValues += 1;
                    if ((testval - kvp.Value) < lowerLimitDifference)
                    {
                        lowerLimitDifference = testval - (double)kvp.Value;
                    }
                }
                if (kvp.Value > testval)
                {
                    if ((kvp.Value - testval) < upperLimitDifference)
                    {
                        upperLimitDifference = (double)kvp.Value - testval;
                    }
                }
                else if (kvp.Value == testval)
                {
                    // An exact match zeroes both distances for good, since no later distance can
                    // be below 0. The result is then the band's lower edge: testval 20 in the
                    // example above gives 25.
                    lowerLimitDifference = 0;
                    upperLimitDifference = 0;
                }
            }
            lower = 0;
            // Below all values, k is 0 and the result is 0.
            if (lessThanOrEqualValues >= 1) lower = 100 * (((double)lessThanOrEqualValues - 1) / ((double)inputTS.Count - 1));
            upper = 100 * ((double)lessThanOrEqualValues / ((double)inputTS.Count - 1));

            //sanity check
            if (lower >= 100)
            {
                // This is reached when testval is at or above the largest value (k = n), and it
                // gives 100.
                lower = 100;
                lowerLimitDifference = 0;
                upperLimitDifference = 0;
            }
            // With no value on one side the distance stays at MaxValue; resetting it to 0 keeps it
            // out of the interpolation.
            if (lowerLimitDifference == double.MaxValue) lowerLimitDifference = 0;
            if (upperLimitDifference == double.MaxValue) upperLimitDifference = 0;

            PercentileValue = 0;
            if (lowerLimitDifference != 0)
            {
                PercentileValue = (lowerLimitDifference / (upperLimitDifference + lowerLimitDifference)) * (upper - lower) + lower;
            }
            else PercentileValue = lower;
            return PercentileValue;
        }
        /// <summary>
        /// Percentiles the rank.
        /// </summary>
        /// <param name="RefList">The reference list.</param>
        /// <param name="testval">The testval.</param>
        /// <returns></returns>
        public static double PercentileRank(List<double?> RefList, double? testval)
        {
            // Same ranking as the TimeSeries overload, applied to a list; a null entry throws at
            // the cast below.
            int lessThanOrEqualValues = 0;
            double upperLimitDifference = double.MaxValue;
            double lowerLimitDifference = double.MaxValue;
            double PercentileValue;
            double upper;
            double lower;

            foreach (double? indexValue in RefList)
            {
                double tempval = (double)indexValue;
                if (tempval <= testval)
                {
                    lessThanOrEqualValues += 1;
                    if ((testval - tempval) < lowerLimitDifference) lowerLimitDifference = testval.Value - tempval;
                }
                if (tempval > testval)
                {
                    if ((tempval - testval) < upperLimitDifference) upperLimitDifference = tempval - testval.Value;
                }
                else if (tempval == testval)
                {
                    lowerLimitDifference = 0;
                    upperLimitDifference = 0;
                }
            }
            lower = 0;
            if (lessThanOrEqualValues >= 1) lower = 100 * (((double)lessThanOrEqualValues - 1) / ((double)RefList.Count - 1));
            upper = 100 * ((double)lessThanOrEqualValues / ((double)RefList.Count - 1));

            //sanity check
            if (lower >= 100)
            {
                lower = 100;
                lowerLimitDifference = 0;
                upperLimitDifference = 0;
            }
            if (lowerLimitDifference == double.MaxValue) lowerLimitDifference = 0;
            if (upperLimitDifference == double.MaxValue) upperLimitDifference = 0;

            PercentileValue = 0;
            if (lowerLimitDifference != 0) PercentileValue = (lowerLimitDifference / (upperLimitDifference + lowerLimitDifference)) * (upper - lower) + lower;
            else PercentileValue = lower;
            return PercentileValue;
        }
        /// <summary>
        /// Gets the percentile from list.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="p">The p.</param>
        /// <returns></returns>
        public static double GetPercentileFromList(List<double?> data, double p)
        {
            // This sorts a copy, so the caller's list keeps its order.
            List<double?> sortedData = new List<double?>(data);
            sortedData.Sort();
            // A p of 100 or more returns the largest value directly.
            if (p >= 100d)
                return (double)sortedData[sortedData.Count - 1];

            double leftNumber = 0;
            double rightNumber = 0;
            // The 1-based rank is n = p/100·(N-1) + 1, interpolated between the value at floor(n)
            // and the next one. Values 10, 20, 30, 40, 50 with p 30 give n = 2.2 and 20 + 0.2·10 =
            // 22.
            double n = (p / 100d) * ((double)sortedData.Count - 1) + 1d;
            if (sortedData.Count > 1)
            {
                if (n == 1)
                {
                    leftNumber = (double)sortedData[0];
                    rightNumber = (double)sortedData[0];
                }
                else if (n > 1d && n < (double)sortedData.Count)
                {
                    leftNumber = (double)sortedData[(int)(Math.Floor(n) - 1)];
                    rightNumber = (double)sortedData[(int)(Math.Floor(n))];
                }
                else
                {
                    leftNumber = (double)sortedData[sortedData.Count - 1];
                    rightNumber = (double)sortedData[sortedData.Count - 1];
                }
            }
            if (leftNumber == rightNumber)
                return leftNumber;
            double delta = n - Math.Floor(n);
            return leftNumber + delta * (rightNumber - leftNumber);
        }

        #endregion

        /// <summary>
        /// Gets the time series of a design flow from an input time series
        /// and a list of monthly minimum values that were created with the 
        /// apply score to minimum monthly flows process.
        /// </summary>
        /// <param name="refTS">The reference time series.</param>
        /// <param name="MonthlyMinValues">The monthly minimum values.</param>
        /// <param name="startMonth">The start month.</param>
        /// <param name="drySeasonLength">Length of the dry season.</param>
        /// <param name="upperRange">The upper range.</param>
        /// <param name="lowerRange">The lower range.</param>
        /// <param name="phfRange">The PHF range.</param>
        /// <param name="pvlRange">The PVL range.</param>
        /// <param name="ffiRange">The FFI range.</param>
        /// <param name="ffiYrs">The FFI yrs.</param>
        /// <param name="ffiZeroYrs">The FFI zero yrs.</param>
        /// <returns></returns>
        public static TimeSeries CreateDesignFlowTS(
            TimeSeries refTS,
            List<double> MonthlyMinValues,
            int startMonth, int drySeasonLength, 
            int upperRange, int lowerRange, 
            int phfRange, int pvlRange, 
            int ffiRange, int ffiYrs, int ffiZeroYrs)
        {
            TimeSeries tempMinTS = new TimeSeries();
            // designTS starts as the reference and is rescaled in place on each pass, so
            // reductions compound across passes.
            TimeSeries designTS = refTS.Clone();
            designTS.Name = "newflowtest";

            //In case this gets used across a number of days collapsed on the last year (not fit to a full calendar year)
            //make sure it gets the month correct for the 48 iterations
            int localMonth = 0;
            // refTS needs at least 48 entries, and MonthlyMinValues needs 12, indexed by calendar
            // month.
            for (int i = 0; i < 48; i++)
            {
                localMonth = refTS.GetKey(i).Month - 1;
                tempMinTS.Add(refTS.GetKey(i), MonthlyMinValues[localMonth]);
            }

            // Scoring the minimum-flow series against the reference gives each metric's target
            // score.
            ZENNODORMetrics results = CalculateZENNODORScores(refTS, tempMinTS, startMonth, drySeasonLength, upperRange, lowerRange, phfRange, pvlRange, ffiRange, ffiYrs, ffiZeroYrs);

            List<double> allMetricScores = new List<double>();
            //THESE SCORES MUST GO IN ORDER TO MATCH THE METRIC ARRAY VALUES
            allMetricScores.Add(results.HFV.ElementAt(2).Value);
            allMetricScores.Add(results.LFV.ElementAt(2).Value);
            allMetricScores.Add(results.HMF.ElementAt(2).Value);
            allMetricScores.Add(results.LMF.ElementAt(2).Value);
            allMetricScores.Add(results.PHF.ElementAt(2).Value);
            allMetricScores.Add(results.PLF.ElementAt(2).Value);
            allMetricScores.Add(results.PVL.ElementAt(2).Value);
            allMetricScores.Add(results.SFS.ElementAt(2).Value);
            allMetricScores.Add(results.FFI.ElementAt(2).Value);
            allMetricScores.Add(results.ZENNODOR.ElementAt(2).Value);

            //get these to determine what the linear rescale methods
            //will take in as its total scale factor
            double avgTotalMonthlyScaleFactor = 0;

            //set a list of lists of the reference flows for each month
            List<List<double?>> ref_MonthlyList = refTS.GetMonthlyLists();
            //monthly lower bounds used by the rescale (kept at zero)
            List<double> refMin = new List<double>();
            //store the maximum possible values for each month
            List<double> refMaxVal = new List<double>();
            //store the 20pct line of the reference flow timeseries
            List<double?> ref_25pct = refTS.PercentilesMonthly(20);
            //list of 20pct values from input reference time series
            List<double> ref25PctList = new List<double>();
            //25pct values of the design flow time series, appended after each pass
            List<double> design25PctList = new List<double>();
            //used to track the month by month difference from the percentile line (difference/percentile value); the scale for each month
            List<double> ref25PctDist = new List<double>();
            //updated design flow timeseries as we go
            List<TimeSeries> newDesignFlowTestLists = new List<TimeSeries>();
            //track the difference in ZENNODOR for the new adjusted designflow timeseries
            List<double> ZENNODOR_newDesignFlow_List = new List<double>();

            //initialize the lists
            for (int i = 0; i < 12; i++)
            {
                refMin.Add(0);
                refMaxVal.Add(ref_MonthlyList[i].Max().Value);
                ref25PctList.Add((double)ref_25pct[i]);
                ref25PctDist.Add((ref25PctList[i] - MonthlyMinValues[i]) / ref25PctList[i]);
            }
            // Starting at 1 forces at least one of the at most 10 passes, so the candidate list at
            // the end is never empty.
            double max_ZENNODOR_diff = 1;
            int ntimes = 0;

            //we want to get the values of all the metrics to be within a certain boundary
            //since sometimes it is hard to reach that all precisely within a few steps, we
            //allow the design flow ZENNODOR score to become 0.1 below the reference flow
            while (ntimes < 10 && max_ZENNODOR_diff > 0.1)
            {
                //apply the scale factors to every value of the design flow time series
                for (int i = 0; i < designTS.Count; i++)
                {
                    double val = designTS.ElementAt(i).Value;
                    //GET THIS MONTH NUMBER AND THE MAX FLOW THAT YEAR
                    int monthNumber = designTS.GetKey(i).Month;
                    double maxThisWYear = refTS.MaxvalueThisYear(designTS.GetKey(i), startMonth).Value;
                    double minThisWYear = 0;
                    double todayRefFlow = (double)refTS[designTS.GetKey(i)];
                    // This is the fraction of the value to remove on this pass. It is capped at 1
                    // below, so a value can fall to 0 but not below.
                    avgTotalMonthlyScaleFactor = GetLinearRescale(val, monthNumber, ref25PctList, refMaxVal, ref25PctDist, refMin, maxThisWYear, minThisWYear, todayRefFlow);

                    if (avgTotalMonthlyScaleFactor >= 1) avgTotalMonthlyScaleFactor = 1;

                    val = val * (1 - avgTotalMonthlyScaleFactor);
                    //Update the value to the designflow time series
                    designTS.UpdateValueAt(i, val);
                }
                // The whole design series is rescored, and its per-metric averages are compared
                // with the single-position targets.
                ZENNODORMetrics newMetrics = CalculateZENNODORScores(refTS, designTS, startMonth, drySeasonLength, upperRange, lowerRange, phfRange, pvlRange, ffiRange, ffiYrs, ffiZeroYrs);

                List<double> newDesignFlow_ZENNODOR_list_Pct = new List<double>();
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.HFV.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.LFV.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.HMF.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.LMF.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.PHF.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.PLF.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.PVL.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.SFS.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.FFI.Average());
                newDesignFlow_ZENNODOR_list_Pct.Add(newMetrics.ZENNODOR.Average());
                max_ZENNODOR_diff = 0;
                // The last entry (ZENNODOR) is left out. The signed difference of largest
                // magnitude is kept; the loop continues only while it exceeds 0.1, so any negative
                // value ends it.
                for (int i = 0; i < newDesignFlow_ZENNODOR_list_Pct.Count - 1; i++)
                {
                    double current_diff = newDesignFlow_ZENNODOR_list_Pct[i] - allMetricScores[i];
                    if (Math.Abs(current_diff) > Math.Abs(max_ZENNODOR_diff)) max_ZENNODOR_diff = current_diff;
                }
                //Update lists
                List<double?> newDesignFlow25Pct = designTS.PercentilesMonthly(25);

                for (int i = 0; i < 12; i++)
                {
                    design25PctList.Add((double)newDesignFlow25Pct[i]);
                    ref25PctDist[i] = ((design25PctList[12 * ntimes + i] - MonthlyMinValues[i]) / design25PctList[12 * ntimes + i]) * (1 + Math.Abs(max_ZENNODOR_diff));
                }

                // Each pass's series is kept so that the closest one can be returned, not just the
                // last.
                newDesignFlowTestLists.Add(designTS.Clone());
                ZENNODOR_newDesignFlow_List.Add(Math.Abs(newDesignFlow_ZENNODOR_list_Pct[9] - allMetricScores[9]));
                ntimes++;
            }

            // This picks the pass whose ZENNODOR average is nearest its target; on ties, the
            // earliest.
            TimeSeries mindesignFlowTS = newDesignFlowTestLists[ZENNODOR_newDesignFlow_List.IndexOf(ZENNODOR_newDesignFlow_List.Min())];

            return mindesignFlowTS;
        }

        /// <summary>
        /// Gets the linear rescale factor to set the new designflow to.
        /// </summary>
        /// <param name="newVal">The new design flow value.</param>
        /// <param name="monthNum">The month number associated with the value.</param>
        /// <param name="Monthly25Percentile">The monthly 25th percentile list.</param>
        /// <param name="MonthlyMax">The monthly maximum list.</param>
        /// <param name="MonthlyScale">The monthly scale list.</param>
        /// <param name="MonthlyMin">The monthly minimum list.</param>
        /// <param name="MaxFlowThisWtrYear">The maximum flow this water year.</param>
        /// <param name="MinFlowThisWtrYear">The minimum flow this water year.</param>
        /// <param name="todayRefFlow">The today reference flow.</param>
        /// <returns></returns>
        public static double GetLinearRescale(double newVal, int monthNum, List<double> Monthly25Percentile, List<double> MonthlyMax, List<double> MonthlyScale, List<double> MonthlyMin, double MaxFlowThisWtrYear, double MinFlowThisWtrYear, double todayRefFlow)
        {
            double distDelta = 0;
            double Delta = 0;
            double linearRescale = 0;
            double scaleFactor = 0;
            if (newVal > Monthly25Percentile[monthNum - 1])
            {
                distDelta = (MonthlyMax[monthNum - 1] - Monthly25Percentile[monthNum - 1]);
                if (newVal < MonthlyMax[monthNum - 1])
                {
                    // With a non-positive scale the factor raises the value, and then only values
                    // under this year's maximum are moved.
                    if (MonthlyScale[monthNum - 1] > 0) Delta = (MonthlyMax[monthNum - 1] - newVal);
                    else if (newVal < MaxFlowThisWtrYear) Delta = (MonthlyMax[monthNum - 1] - newVal);
                    else Delta = 0;
                }
                else Delta = 0;

                linearRescale = Delta / distDelta;
                scaleFactor = linearRescale * MonthlyScale[monthNum - 1];
            }

            else if (newVal <= Monthly25Percentile[monthNum - 1])
            {
                distDelta = (Monthly25Percentile[monthNum - 1] - (MonthlyMin[monthNum - 1]));
                // Values at or under the month's minimum or this year's minimum are left
                // unchanged.
                if (newVal > MonthlyMin[monthNum - 1] && newVal > MinFlowThisWtrYear) Delta = newVal - MonthlyMin[monthNum - 1];
                else Delta = 0;

                linearRescale = Delta / distDelta;
                scaleFactor = linearRescale * MonthlyScale[monthNum - 1];
            }

            // The result may exceed neither this year's maximum nor today's reference flow. Both
            // tests use the uncapped value, and the reference cap, applied last, wins. A value of
            // 40 with no reduction and a reference of 30 gives 1 - 30/40 = 0.25.
            double scaledVal = newVal * (1 - scaleFactor);
            if (scaledVal > MaxFlowThisWtrYear) scaleFactor = 1 - (MaxFlowThisWtrYear / newVal);
            if (scaledVal > todayRefFlow) scaleFactor = 1 - (todayRefFlow / newVal);

            return scaleFactor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZENNODORMetrics"/> class.
        /// </summary>
        public ZENNODORMetrics()
        {

        }
    }
}
