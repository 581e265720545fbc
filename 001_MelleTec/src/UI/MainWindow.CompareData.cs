/*
 * Handles the comparison tab and design sliders of the main window. Each month slider clamps its
 * value into the project's per-month bounds, stores it in Project.DesignMonthValues and refreshes
 * the month flow labels. The return period slider stores a truncated integer in the same way. When
 * a results tab gains focus, the trimmed data sets are rebuilt and the selected tab index picks
 * the calculation to run; index 6 runs Comparedata. Comparedata aligns the test series with the
 * reference, builds a non-negative shortfall series in Project.ShortfallTS, converts units for
 * display, fills the Project summary arrays and labels, and redraws the line and bar charts.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using MelleTec.Classes;
using System.Windows.Controls.DataVisualization.Charting;

namespace MelleTec.UI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Month sliders map to zero-based month indices, so July uses index 6 and December uses
        /// index 11 in the DesignMonth arrays.
        /// </summary>
        private void July_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Nothing is stored until a cleaned reference series exists, and nothing is stored
            // while _summaryDFSliderSource is set.
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                // Clamping writes back to the slider, which raises ValueChanged again. The second
                // call finds the value already in range and stores the same number. For example,
                // with bounds 2.0 to 8.0, a drag to 9.5 is reset to 8.0.
                if (July.Value < Project.DesignMonthMin[6]) July.Value = Project.DesignMonthMin[6];
                if (July.Value > Project.DesignMonthMax[6]) July.Value = Project.DesignMonthMax[6];
                // The value is stored only after clamping, so DesignMonthValues always stays
                // inside DesignMonthMin and DesignMonthMax for this month.
                Project.DesignMonthValues[6] = July.Value;
                UpdateMonthFlowLabels();
            }
        }

        private void August_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (August.Value < Project.DesignMonthMin[7]) August.Value = Project.DesignMonthMin[7];
                if (August.Value > Project.DesignMonthMax[7]) August.Value = Project.DesignMonthMax[7];
                Project.DesignMonthValues[7] = August.Value;
                UpdateMonthFlowLabels();
            }
        }

        private void September_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (September.Value < Project.DesignMonthMin[8]) September.Value = Project.DesignMonthMin[8];
                if (September.Value > Project.DesignMonthMax[8]) September.Value = Project.DesignMonthMax[8];
                Project.DesignMonthValues[8] = September.Value;
                UpdateMonthFlowLabels();
            }
        }

        private void October_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (October.Value < Project.DesignMonthMin[9]) October.Value = Project.DesignMonthMin[9];
                if (October.Value > Project.DesignMonthMax[9]) October.Value = Project.DesignMonthMax[9];
                Project.DesignMonthValues[9] = October.Value;
                UpdateMonthFlowLabels();
            }
        }

        private void November_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (November.Value < Project.DesignMonthMin[10]) November.Value = Project.DesignMonthMin[10];
                if (November.Value > Project.DesignMonthMax[10]) November.Value = Project.DesignMonthMax[10];
                Project.DesignMonthValues[10] = November.Value;
                UpdateMonthFlowLabels();
            }
        }

        private void December_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (December.Value < Project.DesignMonthMin[11]) December.Value = Project.DesignMonthMin[11];
                if (December.Value > Project.DesignMonthMax[11]) December.Value = Project.DesignMonthMax[11];
                Project.DesignMonthValues[11] = December.Value;
                UpdateMonthFlowLabels();
            }
        }

        /// <summary>
        /// Runs whenever a results tab gains focus. It does nothing until the reference series has
        /// been cleaned.
        /// </summary>
        private void TabItem_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Project.Reference.CleanedTS == null) { return; }
            // The trimmed data sets are rebuilt before any tab calculation, so each calculation
            // below sees current data.
            SetTrimmedDataSets();
           
            // Tab indices 0 to 3 share the score calculation. Index 4 computes the minimum monthly
            // flow, index 5 refreshes the month labels, and index 6 runs the comparison. Any
            // higher index only rebuilds the trimmed sets.
            if (tabControlResults.SelectedIndex < 4) CalculateZENNODORScores();
            if (tabControlResults.SelectedIndex == 4) CalculateMinMonthlyFlow();
            if (tabControlResults.SelectedIndex == 5) UpdateMonthFlowLabels();
            if (tabControlResults.SelectedIndex == 6) Comparedata();
        }

        private void sliderReturnPeriod_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                // The cast truncates toward zero, so a slider value of 24.9 is stored as 24.
                Project.DesignReturnPeriod = (int)sliderReturnPeriod.Value;

                UpdateMonthFlowLabels();
            }
        }


        /// <summary>
        /// Requires cleaned Reference and Test series. The reference must hold at least one key
        /// because the first and last keys are read without a check.
        /// </summary>
        public void Comparedata()
        {
            // Works on a clone, so re-keying and unit conversion never touch
            // Project.Test.CleanedTS.
            TimeSeries TestData = Project.Test.CleanedTS.Clone();
            TimeSeries matchedTestData = new TimeSeries();

            // When StartMonth is above 5, every test key moves back one year. A key on the 1st
            // keeps its date in that earlier year; any other day becomes the last day of its month
            // in that year.
            if (Project.StartMonth > 5)
            {
                foreach (var f in TestData)
                {
                    DateTime day = new DateTime(f.Key.Year, f.Key.Month, 1);

                    if (f.Key.Day == 1)
                    {
                        day = day.AddYears(-1);
                    }
                    else
                    {
                        // Going forward a month and then back a day lands on the month's last day,
                        // whatever its length. Worked example: 2001-03-15 becomes 2001-03-01, then
                        // 2001-04-01, then 2000-04-01, then 2000-03-31. A key of 2001-03-01
                        // becomes 2000-03-01.
                        day = day.AddMonths(1);
                        day = day.AddYears(-1);
                        day = day.AddDays(-1);
                    }

                    matchedTestData.Add(day, f.Value);
                }
            }
            else
            {
                // With no shift, matchedTestData and TestData are the same clone.
                matchedTestData = TestData;
            }

            // Match sets
            DateTime sharedStart = Project.Reference.CleanedTS.Keys[0];
            // The shared window starts as the reference's full span. The next two checks narrow it
            // to the later of the two first keys and the earlier of the two last keys.
            DateTime sharedEnd = Project.Reference.CleanedTS.Keys[Project.Reference.CleanedTS.Count - 1];

            if (matchedTestData.Keys[0] > sharedStart) { sharedStart = matchedTestData.Keys[0]; }
            if (matchedTestData.Keys[matchedTestData.Count-1] < sharedEnd) { sharedEnd = matchedTestData.Keys[Project.Test.CleanedTS.Count - 1]; }

            // Only this overlap drives the shortfall loop. monthlyRefData keeps the whole
            // reference series for the statistics and charts.
            TimeSeries matchedRefMonthlyData = Project.Reference.CleanedTS.Extract(sharedStart, sharedEnd);
            TimeSeries monthlyRefData = Project.Reference.CleanedTS.Clone();

            // A fresh series replaces any earlier shortfall result each time the comparison runs.
            Project.ShortfallTS = new TimeSeries();

            double diff = 0.0;

            for (int i = 0; i < matchedRefMonthlyData.Count; i++)
            {
                DateTime thisRefKey = matchedRefMonthlyData.GetKey(i);
                // Test points are matched to reference points by year and month only, so the day
                // of month plays no part. FirstOrDefault takes the first test key in that month.
                DateTime testKey = matchedTestData.Keys.Where(x => x.Year == thisRefKey.Year && x.Month == thisRefKey.Month).FirstOrDefault();

                // Shortfall is reference minus test, with negatives floored to zero. For example,
                // a reference of 12.0 against a test of 9.5 gives 2.5, while 8.0 against 10.0
                // gives 0.0.
                diff = (double)(monthlyRefData[thisRefKey] - matchedTestData[testKey]);

                if(diff >= 0.0) Project.ShortfallTS.Add(thisRefKey, diff);
                else Project.ShortfallTS.Add(thisRefKey, 0.0);
            }

            // A clone is used for display, so Project.ShortfallTS keeps the units of the source
            // data while the plotted copy may be converted.
            TimeSeries plottedShortfallTS = Project.ShortfallTS.Clone();

            // Conversion runs only when the stored units (UnitsTot) differ from the reporting
            // choice (ReportFlowAsTotal). Averages become totals or totals become averages. When
            // the two flags agree, all three series stay unchanged.
            if (!Project.UnitsTot && Project.ReportFlowAsTotal)
            {
                monthlyRefData = monthlyRefData.ConvertMonthlyAvgToTot();
                matchedTestData = matchedTestData.ConvertMonthlyAvgToTot();
                plottedShortfallTS = plottedShortfallTS.ConvertMonthlyAvgToTot();
            }

            if (Project.UnitsTot && !Project.ReportFlowAsTotal)
            {
                monthlyRefData = monthlyRefData.ConvertMonthlyTotToAvg();
                matchedTestData = matchedTestData.ConvertMonthlyTotToAvg();
                plottedShortfallTS = plottedShortfallTS.ConvertMonthlyTotToAvg();
            }

            //display summary statistics
            Project.TSNames[0] = Project.Reference.Name;
            Project.TSNames[1] = Project.Test.Name;
            Project.TSNames[2] = GetTranslation("lngShortfalls");

            Project.TSStart[0] = Convert.ToString(monthlyRefData.GetKey(0));
            Project.TSStart[1] = Convert.ToString(matchedTestData.GetKey(0));

            // An empty shortfall series means the two series share no month. Its start and end
            // then read "No overlap", and its statistics are left as empty strings.
            if(plottedShortfallTS.Count()>0) Project.TSStart[2] = Convert.ToString(plottedShortfallTS.GetKey(0));
            else Project.TSStart[2] = "No overlap";

            Project.TSEnd[0] = Convert.ToString(monthlyRefData.GetKey(monthlyRefData.Count - 1));
            Project.TSEnd[1] = Convert.ToString(matchedTestData.GetKey(matchedTestData.Count - 1));
            if(plottedShortfallTS.Count()>0) Project.TSEnd[2] = Convert.ToString(plottedShortfallTS.GetKey(plottedShortfallTS.Count - 1));
            else Project.TSEnd[2] = "No overlap";

            // G3 keeps three significant figures and switches to exponent form for larger
            // magnitudes. For example, 12.345 shows as "12.3" and 1234.5 as "1.23E+03".
            Project.MAFs[0] = string.Format("{0:G3}", monthlyRefData.MeanAnnual());
            Project.MAFs[1] = string.Format("{0:G3}", matchedTestData.MeanAnnual());
            if(plottedShortfallTS.Count()>0) Project.MAFs[2] = string.Format("{0:G3}", plottedShortfallTS.MeanAnnual());
            else Project.MAFs[2] = "";

            Project.MinofMonthlys[0] = string.Format("{0:G3}", monthlyRefData.Values.Min());
            Project.MinofMonthlys[1] = string.Format("{0:G3}", matchedTestData.Values.Min());
            if(plottedShortfallTS.Count()>0) Project.MinofMonthlys[2] = string.Format("{0:G3}", plottedShortfallTS.Values.Min());
            else Project.MinofMonthlys[2] = "";

            Project.MaxofMonthlys[0] = string.Format("{0:G3}", monthlyRefData.Values.Max());
            Project.MaxofMonthlys[1] = string.Format("{0:G3}", matchedTestData.Values.Max());
            if(plottedShortfallTS.Count()>0) Project.MaxofMonthlys[2] = string.Format("{0:G3}", plottedShortfallTS.Values.Max());
            else Project.MaxofMonthlys[2] = "";

            Project.AvgofMonthlys[0] = string.Format("{0:G3}", monthlyRefData.Values.Average());
            Project.AvgofMonthlys[1] = string.Format("{0:G3}", matchedTestData.Values.Average());
            if (plottedShortfallTS.Count() > 0) Project.AvgofMonthlys[2] = string.Format("{0:G3}", plottedShortfallTS.Values.Average());
            else Project.AvgofMonthlys[2] = "";

            // Each percentile is computed on the display-unit series, so the values match the
            // units shown on the chart axis.
            Project.P10s[0] = string.Format("{0:G3}", monthlyRefData.Percentile(10.0));
            Project.P10s[1] = string.Format("{0:G3}", matchedTestData.Percentile(10.0));
            if(plottedShortfallTS.Count()>0) Project.P10s[2] = string.Format("{0:G3}", plottedShortfallTS.Percentile(10.0));
            else Project.P10s[2] = "";

            Project.P25s[0] = string.Format("{0:G3}", monthlyRefData.Percentile(25.0));
            Project.P25s[1] = string.Format("{0:G3}", matchedTestData.Percentile(25.0));
            if(plottedShortfallTS.Count()>0) Project.P25s[2] = string.Format("{0:G3}", plottedShortfallTS.Percentile(25.0));
            else Project.P25s[2] = "";

            Project.P50s[0] = string.Format("{0:G3}", monthlyRefData.Percentile(50.0));
            Project.P50s[1] = string.Format("{0:G3}", matchedTestData.Percentile(50.0));
            if(plottedShortfallTS.Count()>0) Project.P50s[2] = string.Format("{0:G3}", plottedShortfallTS.Percentile(50.0));
            else Project.P50s[2] = "";

            Project.P75s[0] = string.Format("{0:G3}", monthlyRefData.Percentile(75.0));
            Project.P75s[1] = string.Format("{0:G3}", matchedTestData.Percentile(75.0));
            if(plottedShortfallTS.Count()>0) Project.P75s[2] = string.Format("{0:G3}", plottedShortfallTS.Percentile(75.0));
            else Project.P75s[2] = "";

            Project.P90s[0] = string.Format("{0:G3}", monthlyRefData.Percentile(90.0));
            Project.P90s[1] = string.Format("{0:G3}", matchedTestData.Percentile(90.0));
            if(plottedShortfallTS.Count()>0) Project.P90s[2] = string.Format("{0:G3}", plottedShortfallTS.Percentile(90.0));
            else Project.P90s[2] = "";

            // Level data gets the null Haines label for both series. Otherwise the class comes
            // from each series, using the NorthernHemisphere flag. The shortfall series never gets
            // a Haines class.
            if (Project.LevelData)
            {
                Project.Haines[0] = GetTranslation("lngHCnull");
                Project.Haines[1] = GetTranslation("lngHCnull");
            }
            else
            {
                Project.Haines[0] = HainesClassName(monthlyRefData, Project.NorthernHemisphere);
                Project.Haines[1] = HainesClassName(matchedTestData, Project.NorthernHemisphere);
            }

            // The labels are filled from the Project arrays rather than from the computed values,
            // so the arrays and the display always agree.
            labelRefName.Content = Project.TSNames[0];
            labelTestName.Content = Project.TSNames[1];
            labelSFName.Content = Project.TSNames[2];
            labelRefStart.Content = Project.TSStart[0];
            labelTestStart.Content = Project.TSStart[1];
            labelSFStart.Content = Project.TSStart[2];
            labelRefEnd.Content = Project.TSEnd[0];
            labelTestEnd.Content = Project.TSEnd[1];
            labelSFEnd.Content = Project.TSEnd[2];
            labelRefMAF.Content = Project.MAFs[0];
            labelTestMAF.Content = Project.MAFs[1];
            labelSFMAF.Content = Project.MAFs[2];
            labelRefMin.Content = Project.MinofMonthlys[0];
            labelTestMin.Content = Project.MinofMonthlys[1];
            labelSFMin.Content = Project.MinofMonthlys[2];
            labelRefMax.Content = Project.MaxofMonthlys[0];
            labelTestMax.Content = Project.MaxofMonthlys[1];
            labelSFMax.Content = Project.MaxofMonthlys[2];
            labelRefAvg.Content = Project.AvgofMonthlys[0];
            labelTestAvg.Content = Project.AvgofMonthlys[1];
            labelSFAvg.Content = Project.AvgofMonthlys[2];
            labelRefP10.Content = Project.P10s[0];
            labelTestP10.Content = Project.P10s[1];
            labelSFP10.Content = Project.P10s[2];
            labelRefP25.Content = Project.P25s[0];
            labelTestP25.Content = Project.P25s[1];
            labelSFP25.Content = Project.P25s[2];
            labelRefP50.Content = Project.P50s[0];
            labelTestP50.Content = Project.P50s[1];
            labelSFP50.Content = Project.P50s[2];
            labelRefP75.Content = Project.P75s[0];
            labelTestP75.Content = Project.P75s[1];
            labelSFP75.Content = Project.P75s[2];
            labelRefP90.Content = Project.P90s[0];
            labelTestP90.Content = Project.P90s[1];
            labelSFP90.Content = Project.P90s[2];
            // The Haines fields are set through Text rather than Content, and there is no
            // shortfall Haines field.
            labelRefHaines.Text = Project.Haines[0];
            labelTestHaines.Text = Project.Haines[1];

            // Plot results
            chartCDLineSeries.Series.Clear();
            _RefTSCD = new FastLineSeries();
            _TestTSCD = new FastLineSeries();
            _ShortfallTSCD = new FastLineSeries();

            InitialiseLineSeries(_RefTSCD, GetTranslation("lngReference"), monthlyRefData, Colors.Green);
            InitialiseLineSeries(_TestTSCD, GetTranslation("lngTest"), matchedTestData, Colors.Red);
            // The shortfall line is set up and added only when it has points. The reference and
            // test lines are always drawn.
            if (plottedShortfallTS.Count() > 0) InitialiseLineSeries(_ShortfallTSCD, GetTranslation("lngShortfalls"), plottedShortfallTS, Colors.Orange);

            chartCDLineSeries.Series.Add(_RefTSCD);
            chartCDLineSeries.Series.Add(_TestTSCD);
            if (plottedShortfallTS.Count() > 0) chartCDLineSeries.Series.Add(_ShortfallTSCD);

            // The Y-axis title follows the data type. Level data shows a level title; flow data
            // shows an average-rate title or a monthly-total title, matching the unit conversion
            // above.
            if (Project.LevelData)
                chartCDLineSeries.AxisY.Title = GetTranslation("lngLevel");
            else
            {
                if (!Project.ReportFlowAsTotal) chartCDLineSeries.AxisY.Title = GetTranslation("lngAverageFlowRate");
                else chartCDLineSeries.AxisY.Title = GetTranslation("lngTotalMonthlyFlowM3");
            }


            // The bar chart gets the same display-unit series as the line chart.
            UpdatebarChartMonthlyAvgChart(monthlyRefData, matchedTestData, plottedShortfallTS);
        }

        /// <summary>
        /// Maps the numeric class from TimeSeries.HainesClass to a translated name. Classes 1 to 15
        /// each have their own key, and any other value falls back to the null class text.
        /// </summary>
        private string HainesClassName(TimeSeries ts, bool NorthernHemisphere)
        {
            switch(ts.HainesClass(NorthernHemisphere))
            {
                case 1: return GetTranslation("lngHC1");
                case 2: return GetTranslation("lngHC2");
                case 3: return GetTranslation("lngHC3");
                case 4: return GetTranslation("lngHC4");
                case 5: return GetTranslation("lngHC5");
                case 6: return GetTranslation("lngHC6");
                case 7: return GetTranslation("lngHC7");
                case 8: return GetTranslation("lngHC8");
                case 9: return GetTranslation("lngHC9");
                case 10: return GetTranslation("lngHC10");
                case 11: return GetTranslation("lngHC11");
                case 12: return GetTranslation("lngHC12");
                case 13: return GetTranslation("lngHC13");
                case 14: return GetTranslation("lngHC14");
                case 15: return GetTranslation("lngHC15");
                default: return GetTranslation("lngHCnull");
            }
        }
    }
}
