/*
 * Formats the window's current analysis settings and results for export, saves the selected
 * results view as a JPEG, and shows or hides result series on the flow-health chart.
 * ResultsForExport reads Project together with the window fields _annualResultList,
 * _minMonthlyFlowResult and _MonthlyAvgResults. It writes one report string whose rows end in
 * '\n', whose fields are joined by a separator the caller chooses, and whose labels come from
 * GetTranslation. saveChartLink_Click maps the selected results tab to a grid, renders it and
 * encodes it as JPEG. Each checkbox handler adds or removes one series on
 * timeSeriesCharttestZENNODOR. The save and checkbox handlers do nothing while _isRun is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Controls.DataVisualization.Charting;
using MelleTec.Classes;
using Pelvira.Charting;


namespace MelleTec.UI
{
    public partial class MainWindow : Window
    {
        #region exportRelated
        /// <summary>
        /// Returns the whole report as one string: sep separates fields within a row and '\n' ends
        /// each row on any platform. A fixed header and settings block is followed by sections that
        /// each appear only under their own condition, so the row count varies with what Project
        /// and the window fields hold. The method does not check _isRun, and
        /// Project.Reference.ChartTS must be non-null because its Name is read without a check.
        /// </summary>
        public string ResultsForExport(string sep)
        {
            StringBuilder sb = new StringBuilder();
            // The first row joins the application name and release date with a space, not with
            // sep.
            sb.Append(GetTranslation("lngAppName") + " " + GetTranslation("lngAppReleaseDate"));
            sb.Append('\n');
            sb.Append(GetTranslation("lngSaveDate"));
            sb.Append(sep);
            // DateTime.Now is appended through its ToString, so the timestamp is local time in the
            // current culture's format; every number appended later is formatted with the current
            // culture in the same way.
            sb.Append(DateTime.Now);
            sb.Append('\n');
            sb.Append(GetTranslation("lngRefTimeSeries"));
            sb.Append(sep);
            sb.Append(Project.Reference.ChartTS.Name);
            sb.Append('\n');
            sb.Append(GetTranslation("lngRefAnalysisStart"));
            sb.Append(sep);
            sb.Append(Project.RefStartYear);
            sb.Append('\n');
            sb.Append(GetTranslation("lngRefAnalysisEnd"));
            sb.Append(sep);
            sb.Append(Project.RefEndYear);
            sb.Append('\n');
            sb.Append(GetTranslation("lngGapsInRef"));
            sb.Append(sep);
            sb.Append(Project.Reference.GapNum);
            sb.Append('\n');

            // gapfill receives, for each reference month flagged as a gap, the value that the
            // cleaned series holds at the same position; k is the position counter shared by both
            // gap loops.
            TimeSeries gapfill = new TimeSeries();
            var k = 0;
            // The gap detail rows appear only when a gap series exists and the sum of its flag
            // values is positive. Otherwise only the gap count row above is written.
            if ((Project.Reference.GapsTS != null) && (Project.Reference.GapsTS.Sum() > 0))
            {
                sb.Append(GetTranslation("lngPercentRefMissing"));
                sb.Append(sep);
                sb.Append(Project.Reference.GapPercent);
                sb.Append('\n');
                sb.Append(GetTranslation("lngGaps"));
                sb.Append('\n');
                
                foreach (var item in Project.Reference.GapsTS)
                {
                    // Pairing is by enumeration position, not by key, so GapsTS and CleanedTS must
                    // list the same months in the same order. Example: flags Jan=0, Feb=1, Mar=0
                    // give k=1 at Feb, and gapfill gets Feb with the second cleaned value. Only a
                    // flag of exactly 1 counts. A CleanedTS shorter than GapsTS makes ElementAt
                    // throw ArgumentOutOfRangeException.
                    if (item.Value == 1) gapfill.Add(item.Key, Project.Reference.CleanedTS.ElementAt(k));
                    k++;
                }
                // Resetting k lets the test loop below start at its first element. Without the
                // reset, test gaps would pair with cleaned values offset by the length of the
                // reference series. When this block is skipped, k is still 0 from its declaration.
                k = 0;
                sb.Append(GetTranslation("lngMonth"));
                sb.Append(sep);
                sb.Append(GetTranslation("lngGapFillValue"));
                sb.Append('\n');
                // Each filled gap becomes a month-key and value row, in gapfill's enumeration
                // order.
                foreach (var item in gapfill)
                {
                    sb.Append(item.Key);
                    sb.Append(sep);
                    sb.Append(item.Value);
                    sb.Append('\n');
                }
            }

            sb.Append(GetTranslation("lngTestTimeSeries"));
            sb.Append(sep);
            // When there is no separate test chart series, the reference series name is written
            // instead.
            if (Project.Test.ChartTS != null) sb.Append(Project.Test.ChartTS.Name);
            else sb.Append(Project.Reference.ChartTS.Name);
            sb.Append('\n');                                 
            sb.Append(GetTranslation("lngTestAnalysisStart"));
            sb.Append(sep);
            sb.Append(Project.TestStartYear);
            sb.Append('\n');
            sb.Append(GetTranslation("lngTestAnalysisEnd"));
            sb.Append(sep);
            sb.Append(Project.TestEndYear);
            sb.Append('\n');
            sb.Append(GetTranslation("lngGapsInTest"));
            sb.Append(sep);
            sb.Append(Project.Test.GapNum);
            sb.Append('\n');
            // gapfill2 holds the test series' filled gaps and follows the same rules as gapfill.
            TimeSeries gapfill2 = new TimeSeries();
            if ((Project.Test.GapsTS != null) && (Project.Test.GapsTS.Sum() > 0))
            {
                sb.Append(GetTranslation("lngPercentTestMissing"));
                sb.Append(sep);
                sb.Append(Project.Test.GapPercent);
                sb.Append('\n');
                sb.Append(GetTranslation("lngGaps"));
                sb.Append('\n');

                foreach (var item in Project.Test.GapsTS)
                {
                    // Same positional pairing as the reference loop, against Test.CleanedTS; k is
                    // not read after this loop.
                    if (item.Value == 1) gapfill2.Add(item.Key, Project.Test.CleanedTS.ElementAt(k));
                    k++;
                }
                sb.Append(GetTranslation("lngMonth"));
                sb.Append(sep);
                sb.Append(GetTranslation("lngGapFillValue"));
                sb.Append('\n');
                foreach (var item in gapfill2)
                {
                    sb.Append(item.Key);
                    sb.Append(sep);
                    sb.Append(item.Value);
                    sb.Append('\n');
                }
            }
            // The settings block is written unconditionally, and each row is a Project value
            // appended as it stands except the flood flow interval row.
            sb.Append(GetTranslation("lngReportingYearStart"));
            sb.Append(sep);
            sb.Append(Project.StartMonth);
            sb.Append('\n');
            sb.Append(GetTranslation("lngLengthDrySeason"));
            sb.Append(sep);
            sb.Append(Project.DrySeasonLength);
            sb.Append('\n');
            sb.Append(GetTranslation("lngUpperRangeThreshold"));
            sb.Append(sep);
            sb.Append(Project.UpperRange);
            sb.Append('\n');
            sb.Append(GetTranslation("lngLowerRangeThreshold"));
            sb.Append(sep);
            sb.Append(Project.LowerRange);
            sb.Append('\n');
            sb.Append(GetTranslation("lngPersistentlyVeryLowThreshold"));
            sb.Append(sep);
            sb.Append(Project.PVLrange);
            sb.Append('\n');
            sb.Append(GetTranslation("lngPersistentlyHigherThreshold"));
            sb.Append(sep);
            sb.Append(Project.PHFrange);
            sb.Append('\n');
            sb.Append(GetTranslation("lngFloodFlowIntervalPercentile"));
            sb.Append(sep);
            // Turns FFIrange, read as a percentage p, into 1 / (1 - p/100). Example: 90 gives 1 /
            // 0.1 = 10, and 95 gives 20. Dividing by 100.0 forces floating-point arithmetic, so an
            // integer FFIrange is not truncated to 0. At 100 the denominator is 0.0 and the row
            // shows positive infinity; no exception is thrown.
            sb.Append(1 / (1 - Project.FFIrange / 100.0));
            sb.Append('\n');
            sb.Append(GetTranslation("lngMaximumFloodFlowIntervalYears"));
            sb.Append(sep);
            sb.Append(Project.FFIYrs);
            sb.Append('\n');
            sb.Append(GetTranslation("lngFloodFlowIntervalFailYears"));
            sb.Append(sep);
            sb.Append(Project.FFIZeroYrs);
            sb.Append('\n');
            sb.Append(GetTranslation("lngHemisphereDescription"));
            sb.Append(sep);
            // The boolean hemisphere flag is written as a translated word, not as True or False.
            if (Project.NorthernHemisphere) sb.Append(GetTranslation("lngNorthern"));
            else sb.Append(GetTranslation("lngSouthern"));
            sb.Append('\n');
            // The second newline leaves a blank row between the settings and the score table.
            sb.Append('\n');

            // The column order in this header must match the order in which the loop below appends
            // values. The final lngFlowHealthScore column holds each year's ZENNODOR value.
            sb.Append(GetTranslation("lngFlowHealthScores"));
            sb.Append('\n');
            sb.Append(GetTranslation("lngYear"));
            sb.Append(sep);
            sb.Append(GetTranslation("lngHighFlowVolume"));
            sb.Append(sep);
            sb.Append(GetTranslation("lngHighestMonthlyFlow"));
            sb.Append(sep);
            sb.Append(GetTranslation("lngLowFlowVolume"));
            sb.Append(sep);
            sb.Append(GetTranslation("lngLowestMonthlyFlow"));
            sb.Append(sep);
            sb.Append(GetTranslation("lngPersistentlyHigherFlow"));
            sb.Append(sep);            
            sb.Append(GetTranslation("lngPersistentlyLowerFlow"));
            sb.Append(sep);            
            sb.Append(GetTranslation("lngPersistentlyVeryLow"));
            sb.Append(sep);
            sb.Append(GetTranslation("lngSeasonalityFlowShift"));
            sb.Append(sep);            
            sb.Append(GetTranslation("lngFloodFlowInterval"));
            sb.Append(sep);            
            sb.Append(GetTranslation("lngFlowHealthScore"));
            sb.Append(sep);
            sb.Append('\n');
            // Writes one row per AnnualResults, in list order; an empty list leaves only the
            // header. _annualResultList must not be null, because foreach over null throws.
            foreach (Classes.AnnualResults item in _annualResultList)
            {
                sb.Append(item.Year);
                sb.Append(sep);
                sb.Append(item.HFV);
                sb.Append(sep);
                sb.Append(item.HMF);
                sb.Append(sep);
                sb.Append(item.LFV);
                sb.Append(sep);
                sb.Append(item.LMF);
                sb.Append(sep);
                sb.Append(item.PHF);
                sb.Append(sep);
                sb.Append(item.PLF);
                sb.Append(sep);
                sb.Append(item.PVL);
                sb.Append(sep);
                sb.Append(item.SFS);
                sb.Append(sep);
                sb.Append(item.FFI);
                sb.Append(sep);
                // The overall score closes the row with '\n' and no trailing separator.
                sb.Append(item.ZENNODOR);
                sb.Append('\n');
            }
            
            // The minimum monthly flow section is written only when _minMonthlyFlowResult has been
            // set, and two blank rows separate it from the score table.
            if (_minMonthlyFlowResult != null)
            {
                sb.Append('\n');
                sb.Append('\n');
                sb.Append(GetTranslation("lngMinMonthlyFlowResults"));
                sb.Append('\n');
                // Each target row pairs a translated label with one Project target setting, and
                // the rows appear in the order written here.
                sb.Append(GetTranslation("lngTargetScorePLFSFSPVL"));
                sb.Append(sep);
                sb.Append(Project.SetLMF);
                sb.Append('\n');
                sb.Append(GetTranslation("lngTargetScoreHFV"));
                sb.Append(sep);
                sb.Append(Project.SetHFV);
                sb.Append('\n');
                sb.Append(GetTranslation("lngTargetScoreLFV"));
                sb.Append(sep);
                sb.Append(Project.SetLFV);
                sb.Append('\n');
                sb.Append(GetTranslation("lngTargetScoreHMV"));
                sb.Append(sep);
                sb.Append(Project.SetHMF);
                sb.Append('\n');
                sb.Append(GetTranslation("lngTargetScoreFFI"));
                sb.Append(sep);
                sb.Append(Project.SetFFI);
                sb.Append('\n');
                sb.Append(GetTranslation("lngFlowHealthScore"));
                sb.Append(sep);
                // MinScore is printed under the same lngFlowHealthScore label used as the last
                // column of the annual table.
                sb.Append(Project.MinScore);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMinAnnualVolumeM3"));
                sb.Append(sep);
                sb.Append(Project.MinAnnVol);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMinAnnualVolumePercent"));
                sb.Append(sep);
                sb.Append(Project.MinAnnPercent);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMinMonthlyFlowVolumes"));
                sb.Append('\n');
                // Writes one key and value row per entry of _minMonthlyFlowResult, in its
                // enumeration order.
                foreach (var item in _minMonthlyFlowResult)
                {
                    sb.Append(item.Key);
                    sb.Append(sep);
                    sb.Append(item.Value);
                    sb.Append('\n');
                }
            }
            
            // The design flow section is written only when DFPHFResult is non-zero. A computed
            // value of exactly 0 therefore omits the section, including every other design flow
            // value.
            if (Project.DFPHFResult != 0)
            {
                sb.Append('\n');
                sb.Append(GetTranslation("lngDesignFlowResults"));
                sb.Append('\n');
                sb.Append(GetTranslation("lngSettings"));
                sb.Append('\n');
                sb.Append(GetTranslation("lngAnnualProportion"));
                sb.Append(sep);
                // DFPropValue is the first design setting row, followed by one flow row per
                // calendar month.
                sb.Append(Project.DFPropValue);
                sb.Append('\n');
                sb.Append(GetTranslation("lngJanuaryFlow"));
                sb.Append(sep);
                // DesignMonthValues is read by position: index 0 is January through index 11,
                // December, so it must hold at least twelve entries.
                sb.Append(Project.DesignMonthValues[0]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngFebruaryFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[1]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMarchFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngAprilFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[3]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMayFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[4]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngJuneFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[5]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngJulyFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[6]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngAugustFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[7]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngSeptemberFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[8]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngOctoberFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[9]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngNovemberFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[10]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngDecemberFlow"));
                sb.Append(sep);
                sb.Append(Project.DesignMonthValues[11]);
                sb.Append('\n');

                // The results part lists annual volume in m3 and in percent, the average flow
                // rate, the overall score, and then the per-indicator scores. The indicators
                // follow the order of the annual table's columns.
                sb.Append(GetTranslation("lngDesignFlowResults"));
                sb.Append('\n');
                sb.Append(GetTranslation("lngAnnualVolume") + " (m3)");
                sb.Append(sep);
                sb.Append(Project.DFAnnVol);
                sb.Append('\n');
                sb.Append(GetTranslation("lngAnnualVolume") + " (%)");
                sb.Append(sep);
                sb.Append(Project.DFAnnPercent);
                sb.Append('\n');
                sb.Append(GetTranslation("lngAnnualFlowRate"));
                sb.Append(sep);
                sb.Append(Project.DFAvgFlow);
                sb.Append('\n');                
                sb.Append(GetTranslation("lngFlowHealthScore"));
                sb.Append(sep);
                // In this section the overall score comes first, unlike the annual table, where it
                // is the last column.
                sb.Append(Project.DFIFDResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngHighFlowVolume"));
                sb.Append(sep);
                sb.Append(Project.DFHFVResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngHighestMonthlyFlow"));
                sb.Append(sep);
                sb.Append(Project.DFHMFResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngLowFlowVolume"));
                sb.Append(sep);
                sb.Append(Project.DFLFVResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngLowestMonthlyFlow"));
                sb.Append(sep);
                sb.Append(Project.DFLMFResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngPersistentlyHigherFlow"));
                sb.Append(sep);
                sb.Append(Project.DFPHFResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngPersistentlyLowerFlow"));
                sb.Append(sep);
                sb.Append(Project.DFPLFResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngPersistentlyVeryLow"));
                sb.Append(sep);
                sb.Append(Project.DFPVLResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngSeasonalityFlowShift"));
                sb.Append(sep);
                sb.Append(Project.DFSFSResult);
                sb.Append('\n');
                sb.Append(GetTranslation("lngFloodFlowInterval"));
                sb.Append(sep);
                sb.Append(Project.DFFFIResult);
                sb.Append('\n');                
            }
            
            // The comparison section is written only when TSStart[0] is not the exact,
            // case-sensitive string "N/A". Each row has three values: indexes 0 and 1 are the two
            // named series, and index 2 falls under the shortfall column.
            if (Project.TSStart[0] != "N/A")
            {
                sb.Append(GetTranslation("lngCompareData"));
                sb.Append('\n');
                sb.Append(GetTranslation("lngName"));
                sb.Append(sep);
                // TSNames is read at two indexes, while every other array in this section
                // (TSStart, TSEnd, MAFs, the monthly min, max and average arrays, the percentiles
                // and Haines) must hold at least three entries.
                sb.Append(Project.TSNames[0]);
                sb.Append(sep);
                sb.Append(Project.TSNames[1]);
                sb.Append(sep);
                sb.Append(GetTranslation("lngShortfalls"));
                sb.Append('\n');
                sb.Append(GetTranslation("lngStart"));
                sb.Append(sep);
                sb.Append(Project.TSStart[0]);
                sb.Append(sep);
                sb.Append(Project.TSStart[1]);
                sb.Append(sep);
                sb.Append(Project.TSStart[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngEnd"));
                sb.Append(sep);
                sb.Append(Project.TSEnd[0]);
                sb.Append(sep);
                sb.Append(Project.TSEnd[1]);
                sb.Append(sep);
                sb.Append(Project.TSEnd[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMAF"));
                sb.Append(sep);
                sb.Append(Project.MAFs[0]);
                sb.Append(sep);
                sb.Append(Project.MAFs[1]);
                sb.Append(sep);
                sb.Append(Project.MAFs[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMinimumMonthly"));
                sb.Append(sep);
                sb.Append(Project.MinofMonthlys[0]);
                sb.Append(sep);
                sb.Append(Project.MinofMonthlys[1]);
                sb.Append(sep);
                sb.Append(Project.MinofMonthlys[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMaximumMonthly"));
                sb.Append(sep);
                sb.Append(Project.MaxofMonthlys[0]);
                sb.Append(sep);
                sb.Append(Project.MaxofMonthlys[1]);
                sb.Append(sep);
                sb.Append(Project.MaxofMonthlys[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngAverageMonthly"));
                sb.Append(sep);
                sb.Append(Project.AvgofMonthlys[0]);
                sb.Append(sep);
                sb.Append(Project.AvgofMonthlys[1]);
                sb.Append(sep);
                sb.Append(Project.AvgofMonthlys[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngP10"));
                sb.Append(sep);
                sb.Append(Project.P10s[0]);
                sb.Append(sep);
                sb.Append(Project.P10s[1]);
                sb.Append(sep);
                sb.Append(Project.P10s[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngP25"));
                sb.Append(sep);
                sb.Append(Project.P25s[0]);
                sb.Append(sep);
                sb.Append(Project.P25s[1]);
                sb.Append(sep);
                sb.Append(Project.P25s[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngP50"));
                sb.Append(sep);
                sb.Append(Project.P50s[0]);
                sb.Append(sep);
                sb.Append(Project.P50s[1]);
                sb.Append(sep);
                sb.Append(Project.P50s[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngP75"));
                sb.Append(sep);
                sb.Append(Project.P75s[0]);
                sb.Append(sep);
                sb.Append(Project.P75s[1]);
                sb.Append(sep);
                sb.Append(Project.P75s[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngP90"));
                sb.Append(sep);
                sb.Append(Project.P90s[0]);
                sb.Append(sep);
                sb.Append(Project.P90s[1]);
                sb.Append(sep);
                sb.Append(Project.P90s[2]);
                sb.Append('\n');
                sb.Append(GetTranslation("lngHaines"));
                sb.Append(sep);
                sb.Append(Project.Haines[0]);
                sb.Append(sep);
                sb.Append(Project.Haines[1]);
                sb.Append(sep);
                sb.Append(Project.Haines[2]);
                sb.Append('\n');
                
                // The monthly average table reads _MonthlyAvgResults[s][m]. The first index s
                // follows the header order: 0 is reference, 1 is test, 2 is shortfall. The second
                // index m runs 0 for January through 11 for December, and each element's Value is
                // written.
                sb.Append(GetTranslation("lngAverageFlow"));
                sb.Append('\n');
                sb.Append(GetTranslation("lngMonth"));
                sb.Append(sep);
                sb.Append(GetTranslation("lngReference"));
                sb.Append(sep);
                sb.Append(GetTranslation("lngTest"));
                sb.Append(sep);
                sb.Append(GetTranslation("lngShortfall"));
                sb.Append(sep);
                sb.Append('\n');
                sb.Append(GetTranslation("lngJanuary"));
                sb.Append(sep);
                // January row; every later month repeats this pattern with the second index raised
                // by one.
                sb.Append(_MonthlyAvgResults[0][0].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][0].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][0].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngFebruary"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][1].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][1].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][1].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMarch"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][2].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][2].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][2].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngApril"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][3].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][3].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][3].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngMay"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][4].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][4].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][4].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngJune"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][5].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][5].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][5].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngJuly"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][6].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][6].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][6].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngAugust"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][7].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][7].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][7].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngSeptember"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][8].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][8].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][8].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngOctober"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][9].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][9].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][9].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngNovember"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][10].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][10].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][10].Value);
                sb.Append('\n');
                sb.Append(GetTranslation("lngDecember"));
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[0][11].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[1][11].Value);
                sb.Append(sep);
                sb.Append(_MonthlyAvgResults[2][11].Value);
                sb.Append('\n');

            }
            // If no optional section applied, the result holds only the header, the settings and
            // the annual score table.
            return sb.ToString();
        }

        /// <summary>
        /// Renders the results view the user is looking at and writes it as a single-frame JPEG to
        /// a path chosen in a save dialog. It shows no dialog at all while _isRun is false.
        /// </summary>
        private void saveChartLink_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                // The filter offers only .jpg; no extension is added in code, so the path is used
                // exactly as the dialog returns it.
                SaveFileDialog saveDlg = new SaveFileDialog() { Filter = "jpg file (*.jpg) | *.jpg" };

                // In WPF, ShowDialog returns true or false, so HasValue is also true after a
                // cancel. The empty FileName check is what stops a cancelled dialog with no name
                // from writing.
                if (saveDlg.ShowDialog().HasValue)
                {
                    // FileName is captured so the error message below can name the path the user
                    // picked.
                    if (saveDlg.FileName != "")
                    {
                        string filename = saveDlg.FileName;
                        try
                        {
                            // The bare UIElement stays in place when the selected tab index
                            // matches none of the cases below. Each index from 0 to 5 maps to one
                            // grid.
                            UIElement iElem = new UIElement();
                            if (tabControlResults.SelectedIndex == 0) iElem = gridZENNODORResults;
                            if (tabControlResults.SelectedIndex == 1) iElem = gridLineChart;
                            if (tabControlResults.SelectedIndex == 2) iElem = gridStackedArea;
                            if (tabControlResults.SelectedIndex == 3) iElem = gridTable;
                            if (tabControlResults.SelectedIndex == 4) iElem = gridMinFlowChart;
                            if (tabControlResults.SelectedIndex == 5) iElem = gridDesignFlowChart;
                            // Tab 6 holds a nested tab control whose own selection picks the
                            // comparison series chart or the monthly averages grid; any other
                            // inner index keeps the placeholder.
                            if (tabControlResults.SelectedIndex == 6)
                            {
                                if (tabControl1.SelectedIndex == 0) iElem = GridCDSeriesChart;
                                if (tabControl1.SelectedIndex == 1) iElem = gridCDMonthlyAvg;
                            }

                            // FileIO.GetJpgImage renders the chosen element to a bitmap, which is
                            // wrapped in one BitmapFrame and saved with FileMode.Create, replacing
                            // any existing file at that path.
                            RenderTargetBitmap bmp = FileIO.GetJpgImage(iElem, 1, 100);
                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(bmp));
                            //Save file to disk
                            using (FileStream fS = new FileStream(saveDlg.FileName, FileMode.Create))
                                encoder.Save(fS);
                        }
                        catch
                        {
                            // A failure in rendering, encoding or writing is rethrown as
                            // ArgumentException carrying only the translated message and the file
                            // name. The original exception is not passed on, and the new one
                            // leaves the click handler unhandled here.
                            throw new ArgumentException(GetTranslation("lngWriteFileErrorMsg") + " " + filename);
                        }
                    }
                }

            }
        }

        #endregion exportRelated

        #region clickRelated
        /// <summary>
        /// Shows or hides the overall score series _IFDresult on timeSeriesCharttestZENNODOR to
        /// match the checkbox. Every handler below follows the same rule for its own series, and
        /// clicks before _isRun is set leave the chart untouched. IsChecked.Value throws
        /// InvalidOperationException if the checkbox is ever in the indeterminate null state.
        /// </summary>
        private void CheckBoxZENNODORScore_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (CheckBoxZENNODORScore.IsChecked.Value)
                {
                    // Adding only when the series is absent keeps it in the chart's collection at
                    // most once, even if the checkbox and chart are out of step.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_IFDresult))
                        timeSeriesCharttestZENNODOR.Series.Add(_IFDresult);
                }
                else
                {
                    // Removing only when the series is present makes unchecking an already hidden
                    // series a no-op.
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_IFDresult))
                        timeSeriesCharttestZENNODOR.Series.Remove(_IFDresult);
                }
            }
        }

        /// <summary>
        /// Toggles the _HFV series, using the same add-if-absent and remove-if-present rule as the
        /// overall score handler.
        /// </summary>
        private void checkBoxHFV_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxHFV.IsChecked.Value)
                {
                    // The Contains check stops a second copy of _HFV from being added.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_HFV))
                        timeSeriesCharttestZENNODOR.Series.Add(_HFV);
                }
                else
                {
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_HFV))
                        timeSeriesCharttestZENNODOR.Series.Remove(_HFV);
                }
            }
        }

        /// <summary>
        /// Toggles the _HMF series on the same chart, following the shared guard pattern.
        /// </summary>
        private void checkBoxHMF_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxHMF.IsChecked.Value)
                {
                    // The presence check keeps _HMF listed at most once.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_HMF))
                        timeSeriesCharttestZENNODOR.Series.Add(_HMF);
                }
                else
                {
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_HMF))
                        timeSeriesCharttestZENNODOR.Series.Remove(_HMF);
                }
            }
        }

        /// <summary>
        /// Toggles the _LFV series, ignoring clicks made before _isRun is set.
        /// </summary>
        private void checkBoxLFV_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxLFV.IsChecked.Value)
                {
                    // Adds _LFV only when the chart does not already contain it.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_LFV))
                        timeSeriesCharttestZENNODOR.Series.Add(_LFV);
                }
                else
                {
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_LFV))
                        timeSeriesCharttestZENNODOR.Series.Remove(_LFV);
                }
            }
        }

        /// <summary>
        /// Toggles the _LMF series using the same rule as the other indicator checkboxes.
        /// </summary>
        private void checkBoxLMF_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxLMF.IsChecked.Value)
                {
                    // The guard keeps _LMF from being added twice.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_LMF))
                        timeSeriesCharttestZENNODOR.Series.Add(_LMF);
                }
                else
                {
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_LMF))
                        timeSeriesCharttestZENNODOR.Series.Remove(_LMF);
                }
            }
        }

        /// <summary>
        /// Toggles the _PHF series; the checkbox state alone decides whether it is added or
        /// removed.
        /// </summary>
        private void checkBoxPHF_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxPHF.IsChecked.Value)
                {
                    // Adds _PHF only when it is missing from the series collection.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_PHF))
                        timeSeriesCharttestZENNODOR.Series.Add(_PHF);
                }
                else
                {
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_PHF))
                        timeSeriesCharttestZENNODOR.Series.Remove(_PHF);
                }
            }
        }

        /// <summary>
        /// Toggles the _PLF series, following the same guarded pattern.
        /// </summary>
        private void checkBoxPLF_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxPLF.IsChecked.Value)
                {
                    // The Contains check prevents a duplicate _PLF entry.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_PLF))
                        timeSeriesCharttestZENNODOR.Series.Add(_PLF);
                }
                else
                {
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_PLF))
                        timeSeriesCharttestZENNODOR.Series.Remove(_PLF);
                }
            }
        }

        /// <summary>
        /// Toggles the _PVL series on timeSeriesCharttestZENNODOR.
        /// </summary>
        private void checkBoxPVL_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxPVL.IsChecked.Value)
                {
                    // Adds _PVL only if it is absent.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_PVL))
                        timeSeriesCharttestZENNODOR.Series.Add(_PVL);
                }
                else
                {
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_PVL))
                        timeSeriesCharttestZENNODOR.Series.Remove(_PVL);
                }
            }
        }

        /// <summary>
        /// Toggles the _SFS series, the last of the indicator checkboxes handled here.
        /// </summary>
        private void checkBoxSFS_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                if (checkBoxSFS.IsChecked.Value)
                {
                    // The presence check keeps _SFS in the chart at most once.
                    if (!timeSeriesCharttestZENNODOR.Series.Contains(_SFS))
                        timeSeriesCharttestZENNODOR.Series.Add(_SFS);
                }
                else
                {
                    // Removes _SFS only when it is present, so repeated unchecks change nothing.
                    if (timeSeriesCharttestZENNODOR.Series.Contains(_SFS))
                        timeSeriesCharttestZENNODOR.Series.Remove(_SFS);
                }
            }
        }
        #endregion clickRelated
        
    }
}
