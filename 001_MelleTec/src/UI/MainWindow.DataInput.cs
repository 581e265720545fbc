/*
 * Loads monthly series files into the project, plots them, trims the reference and test series to
 * the chosen analysis years, and keeps the year pickers, unit options and gap warning in step with
 * the data. A file chosen by the user is parsed, wrapped with a colour, checked for gaps, added to
 * the project and chart, and can trigger an analysis run. SetTrimmedDataSets cuts each raw series
 * to the analysis window, shifts the window to a detected or user-chosen season start, fills gaps
 * in the analysis copy, and counts the gaps in an unfilled copy. The flags _isRun and
 * _modifyingDates are shared with the selection handlers. They stop programmatic picker or unit
 * changes from running the analysis or the record-length check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using MelleTec.Classes;
using System.Windows.Controls.DataVisualization.Charting;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Controls;
using System.IO;
using System.Linq;
using Pelvira.Charting;
using System.Windows.Documents;


namespace MelleTec.UI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Column headers are set by position, so the order of the eleven grid columns must match
        /// these indices. The gap warning is rebuilt so it follows the current language.
        /// </summary>
        public void UpdateUITranslation()
        {
            dataGridResults.Columns[0].Header = GetTranslation("lngYear");
            dataGridResults.Columns[1].Header = GetTranslation("lngHighFlowVolume");
            dataGridResults.Columns[2].Header = GetTranslation("lngHighestMonthlyFlow");
            dataGridResults.Columns[3].Header = GetTranslation("lngLowFlowVolume");
            dataGridResults.Columns[4].Header = GetTranslation("lngLowestMonthlyFlow");
            dataGridResults.Columns[5].Header = GetTranslation("lngPersistentlyHigherFlow");
            dataGridResults.Columns[6].Header = GetTranslation("lngPersistentlyLowerFlow");
            dataGridResults.Columns[7].Header = GetTranslation("lngPersistentlyVeryLow");
            dataGridResults.Columns[8].Header = GetTranslation("lngSeasonalityFlowShift");
            dataGridResults.Columns[9].Header = GetTranslation("lngFloodFlowInterval");
            dataGridResults.Columns[10].Header = GetTranslation("lngFlowHealthScore");
            DisplayGapWarning();
            // Index 0 of the units combo gives the average-flow title and any other index gives
            // the total title. For level data both titles are overwritten just below.
            timeSeriesChart1.AxisY.Title = (comboBoxUnitsTot.SelectedIndex == 0 ? GetTranslation("lngAverageMonthlyFlow") : GetTranslation("lngTotalMonthlyFlowM3"));
            chartCDLineSeries.AxisY.Title = (comboBoxUnitsTot.SelectedIndex == 0 ? GetTranslation("lngAverageMonthlyFlow") : GetTranslation("lngTotalMonthlyFlowM3"));
            // For level data all three axes show the level title. Otherwise the minimum-flow axis
            // follows ReportFlowAsTotal rather than the units combo box.
            if (Project.LevelData)
            {
                timeSeriesChart1.AxisY.Title = GetTranslation("lngLevel");
                chartCDLineSeries.AxisY.Title = GetTranslation("lngLevel");
                YAxisMinFlow.Title = GetTranslation("lngLevel");
            }
            else
            {
                if (!Project.ReportFlowAsTotal)
                {
                    YAxisMinFlow.Title = GetTranslation("lngAverageFlowRate");
                }
                else
                {
                    YAxisMinFlow.Title = GetTranslation("lngTotalMonthlyFlowM3");
                }
            }
        }       
      
        #region Event Handlers
        /// <summary>
        /// If the dialog is cancelled, result.Value is false and nothing changes. Only the first
        /// series parsed from the file is loaded.
        /// </summary>
        private void hyperlinkReference_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog filedialog = new OpenFileDialog();
            bool? result = filedialog.ShowDialog();

            if (result.Value)
            {
                // While _isRun is false, the unit combo handlers ignore any selection changes
                // raised during the load. It is set back to true once loading finishes.
                _isRun = false;

                //set loaded flag to false
                _isloaded = false;
                // NewData stays true only for the duration of this load and is cleared after
                // NewDataLoaded returns.
                Project.NewData = true;

                _isloaded = true;
                // ReadFile returns the raw file text, and ReadSeries parses that text into the
                // list of series.
                string RawFile = FileReader.ReadFile(filedialog.FileName);
                _list = FileReader.ReadSeries(RawFile);

                FileInfo fi = new FileInfo(filedialog.FileName);
                // The file name without its extension names the series; for example "gauge12.csv"
                // gives "gauge12".
                string seriesName = Path.GetFileNameWithoutExtension(fi.Name);
                TimeSeries CandidateSeries = _list[0];
                CandidateSeries.Name = seriesName;

                // Each role flag is true only when the project reports no series in that role yet,
                // so a loaded file only fills roles that are still empty.
                NewDataLoaded(CandidateSeries, !Project.HasReference(), !Project.HasTest());
                Project.NewData = false;

                _isRun = true;
            }
        }

        /// <summary>
        /// Read in a TimeSeries as either a reference or test.  Reset the analysis date pickers to match what was read in.  
        /// </summary>
        /// <param name="ts">The data to read in</param>
        /// <param name="isRef">Whether this is a reference or monitored (e.g., impacted) series</param>
        public void NewDataLoaded(TimeSeries ts, bool isRef, bool isTest)
        {
            // The wrapper takes the next available colour and builds its chart copy with the
            // current scale factor and units. The gap check below runs on that chart copy.
            TimeSeriesData TSD = new TimeSeriesData(ts, isRef, isTest, Project.GetAvailableColor());
            TSD.UpdateChartTimeSeries(Project.GetScaleFactor(), Project.UnitsTot);

            // A series with gaps is rejected outright: it is not added to the project or the
            // chart, and only a warning is shown.
            if (TSD.ChartTS.IsGapFree())
            {
                Project.AddData(TSD);

                // The pickers are rebuilt under _modifyingDates, so their selection events do not
                // start an analysis. The single run happens at the end of this block.
                if (TSD.IsReference) UpdateRefYearPickers();
                if (TSD.IsTest) UpdateTestYearPickers();

                FastLineSeries CandidateLineSeries = new FastLineSeries();
                InitialiseLineSeries(CandidateLineSeries, TSD.Name, TSD.ChartTS, TSD.Color.Color);
                timeSeriesChart1.Series.Add(CandidateLineSeries);

                UpdateChartXAxis();

                // A series that fills neither role is only plotted. The reference-year handlers
                // also pass true here, while the test-year handlers pass false.
                if (TSD.IsReference || TSD.IsTest){ RunAnalysis(true); }
            }
            else    //check if there are any gaps in the data
            {
                string caption = GetTranslation("lngGapsDetected");
                string message = GetTranslation("lngGapsDetectedMsg");
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Update the chart to reflect scaling of time series and display chart reference line by clearing the chart series collection and cloning from Project.SeriesList 
        /// </summary>
        public void UpdateChartTimeSeries()
        {
            // The chart is rebuilt from scratch rather than updated in place. Each project series
            // is rescaled with the current factor and units and then re-plotted, so plotted values
            // follow a unit change.
            timeSeriesChart1.Series.Clear();
            foreach (TimeSeriesData ts in Project.SeriesList)
            {
                ts.UpdateChartTimeSeries(Project.GetScaleFactor(), Project.UnitsTot);

                //also add a line series to the chart and add it to the chart's series
                FastLineSeries CandidateLineSeries = new FastLineSeries();
                InitialiseLineSeries(CandidateLineSeries, ts.Name, ts.ChartTS, ts.Color.Color);
                timeSeriesChart1.Series.Add(CandidateLineSeries);
            }
            UpdateChartXAxis();
        }

        public void SetTrimmedDataSets()
        {
            //for both series (test and ref) trim the raw data (which is gap filled) based on the analysis start and end dates
            //		-if the trim fails due to gaps this indicates the gap filled data
            //      begins and ends inside the specified start and end date - in this case simply fill the gaps from inside
            DateTime StartDate = new DateTime(Project.RefStartYear, 1, 1);
            // The first pass takes whole calendar years so the season detection sees complete
            // years. For example, RefStartYear 1990 and RefEndYear 2010 give 1990-01-01 to
            // 2010-12-01.
            DateTime EndDate = new DateTime(Project.RefEndYear, 12, 1);
            TimeSeries DisplayReferenceGaps = new TimeSeries();

            //Extract and clean Reference Data
            Project.Reference.CleanedTS = Project.Reference.RawTS.Extract(StartDate, EndDate);
            // The series is made regular and then gap-filled, so the moving-average season search
            // below works on a complete monthly record.
            if (!Project.Reference.CleanedTS.IsGapFree())
            {
                Project.Reference.CleanedTS = Project.Reference.CleanedTS.MakeRegular();
                Project.Reference.CleanedTS = Project.Reference.CleanedTS.FillGaps();
            }

            //Determine Analysis Season
            if (Project.ReportYearStartOption == "wet") Project.StartMonth = Project.Reference.CleanedTS.WetSeasonStartMovingAvg(12 - Project.DrySeasonLength);
            // Wet start uses a window of 12 minus DrySeasonLength months, so a 5-month dry season
            // gives a 7-month window. If the option matches none of the three strings, StartMonth
            // keeps its previous value.
            if (Project.ReportYearStartOption == "dry") Project.StartMonth = Project.Reference.CleanedTS.DrySeasonStartMovingAvg(Project.DrySeasonLength);
            if (Project.ReportYearStartOption == "user") Project.StartMonth = Project.ReportYearStartMonth;
            // EndMonth is the month before StartMonth, wrapping at January: StartMonth 1 gives 12
            // and StartMonth 7 gives 6.
            if (Project.StartMonth == 1) Project.EndMonth = 12;
            else Project.EndMonth = Project.StartMonth - 1;
            StartDate = new DateTime(Project.RefStartYear, Project.StartMonth, 1);
            // With RefStartYear 1990, RefEndYear 2010 and StartMonth 7, the window is 1990-07-01
            // to 2010-06-01, which is twenty seasonal years.
            EndDate = new DateTime(Project.RefEndYear, Project.EndMonth, 1);

            //re-Extract and clean Reference Data for Analysis
            Project.Reference.CleanedTS = Project.Reference.RawTS.Extract(StartDate, EndDate);
            // The clone is taken before filling, and only made regular, because the gap count
            // below counts its null values.
            DisplayReferenceGaps = Project.Reference.CleanedTS.Clone();
            if (!Project.Reference.CleanedTS.IsGapFree())
            {
                Project.Reference.CleanedTS = Project.Reference.CleanedTS.MakeRegular();
                DisplayReferenceGaps = DisplayReferenceGaps.MakeRegular();
                Project.Reference.CleanedTS = Project.Reference.CleanedTS.FillGaps();
            }

            //Extract and clean Test data
            TimeSeries DisplayTestGaps = new TimeSeries();
            // The test window uses the same start and end months as the reference, so both are cut
            // on the same seasonal year.
            DateTime TestStartDate = new DateTime(Project.TestStartYear, Project.StartMonth, 1);
            DateTime TestEndDate = new DateTime(Project.TestEndYear, Project.EndMonth, 1);
            // With no test series loaded, a clone of the raw reference is used as the test series.
            if (Project.Test.RawTS == null) Project.Test.RawTS = Project.Reference.RawTS.Clone();
            DisplayTestGaps = Project.Test.RawTS.Extract(TestStartDate, TestEndDate);
            // The names are crossed here. DisplayTestGaps becomes the filled data used for
            // analysis, while ExtractTS keeps the unfilled regular copy used for counting gaps.
            TimeSeries ExtractTS = DisplayTestGaps.Clone();
            if (!DisplayTestGaps.IsGapFree())
            {
                DisplayTestGaps = DisplayTestGaps.MakeRegular();
                ExtractTS = ExtractTS.MakeRegular();
                DisplayTestGaps = DisplayTestGaps.FillGaps();
            }

            // An existing cleaned test series is cleared in place instead of replaced; otherwise a
            // new one is created.
            if (Project.Test.CleanedTS != null) Project.Test.CleanedTS.Clear();
            else Project.Test.CleanedTS = new TimeSeries();

            //Select data for analysis
            if (Project.StartMonth > 5)
            {
                // When the season starts after May, every test date is moved one year later as it
                // is copied. For example, StartMonth 7 turns 2000-07-01 into 2001-07-01. The
                // reference series is not shifted.
                foreach (KeyValuePair<DateTime, double?> kvp in DisplayTestGaps) Project.Test.CleanedTS.Add(kvp.Key.AddYears(1), kvp.Value);
            }
            else
            {
                // This assigns the same object, not a copy, and the series cleared above is
                // discarded.
                Project.Test.CleanedTS = DisplayTestGaps;
            }

            //Count gaps on cleaned data
            Project.Reference.GapsTS = new TimeSeries();
            // Each month is marked 1 if its value is null and 0 otherwise, so the sum of the
            // series is the gap count.
            Project.Test.GapsTS = new TimeSeries();
            foreach (var kvp in DisplayReferenceGaps)
            {
                if (kvp.Value == null) Project.Reference.GapsTS.Add(kvp.Key, 1);
                else Project.Reference.GapsTS.Add(kvp.Key, 0);
            }
            Project.Reference.GapNum = Project.Reference.GapsTS.Sum().Value;
            // For example, 12 gaps in 240 months gives 5 percent. An empty window gives 0 divided
            // by 0.0, which for double is NaN.
            Project.Reference.GapPercent = Project.Reference.GapNum / (double)Project.Reference.GapsTS.Count() * 100;

            // Test gaps are counted on the unfilled ExtractTS, using its original unshifted dates.
            foreach (var kvp in ExtractTS)
            {
                if (kvp.Value == null) Project.Test.GapsTS.Add(kvp.Key, 1);
                else Project.Test.GapsTS.Add(kvp.Key, 0);
            }
            Project.Test.GapNum = Project.Test.GapsTS.Sum().Value;
            Project.Test.GapPercent = Project.Test.GapNum / (double)Project.Test.GapsTS.Count() * 100;
            // The warning label is refreshed so it shows the counts just computed.
            DisplayGapWarning();
        }

        /// <summary>
        /// The label is shown when either series has gaps, and both percentages are printed even if
        /// one is zero. The format "#0" rounds to a whole number, so 4.6 shows as "5".
        /// </summary>
        private void DisplayGapWarning()
        {
            if (Project.Reference.GapNum != 0 || Project.Test.GapNum != 0)
            {
                string gapWarning = GetTranslation("lngWarning") + " "
                        + Project.Reference.GapPercent.ToString("#0") + GetTranslation("lngGapWarning1") + " "
                        + Project.Test.GapPercent.ToString("#0") + GetTranslation("lngGapWarning2");
                labelGapWarning.Content = gapWarning;
            }
            else labelGapWarning.Content = "";
        }

        /// <summary>
        /// The candidate year is checked against the other three stored years for record length and
        /// then for order. Only then is it stored and the analysis rerun. For example, with an end
        /// year of 2010, choosing 2005 fails the ten-year check and the picker reverts to the
        /// stored start year, or to the first item.
        /// </summary>
        private void comboBoxRefStartYr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxRefStartYr.SelectedItem != null)
            {
                if (CheckRecordLength((int)comboBoxRefStartYr.SelectedItem, Project.RefEndYear, Project.TestStartYear, Project.TestEndYear))
                {
                    if ((int)comboBoxRefStartYr.SelectedItem < Project.RefEndYear)
                    {
                        Project.RefStartYear = (int)comboBoxRefStartYr.SelectedItem;
                        // _modifyingDates is true while the pickers are rebuilt in code, so those
                        // selections do not start an analysis.
                        if (!_modifyingDates){ RunAnalysis(true); }
                    }
                    else MessageBox.Show(GetTranslation("lngStartBeforeEnd"), GetTranslation("lngDateError"), MessageBoxButton.OK);
                }
                else
                {
                    if (comboBoxRefStartYr.Items.Contains(Project.RefStartYear)) comboBoxRefStartYr.SelectedItem = Project.RefStartYear;
                    else comboBoxRefStartYr.SelectedItem = comboBoxRefStartYr.Items[0];
                }
            }
        }

        /// <summary>
        /// Same checks as for the start year. The new end year must be later than the stored start
        /// year.
        /// </summary>
        private void comboBoxRefEndYr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxRefEndYr.SelectedItem != null)
            {
                if (CheckRecordLength(Project.RefStartYear, (int)comboBoxRefEndYr.SelectedItem, Project.TestStartYear, Project.TestEndYear))
                {
                    if ((int)comboBoxRefEndYr.SelectedItem > Project.RefStartYear)
                    {
                        Project.RefEndYear = (int)comboBoxRefEndYr.SelectedItem;
                        if (!_modifyingDates){ RunAnalysis(true); }
                    }
                    else MessageBox.Show(GetTranslation("lngStartBeforeEnd"), GetTranslation("lngDateError"), MessageBoxButton.OK);
                }
                else
                {
                    if (comboBoxRefEndYr.Items.Contains(Project.RefEndYear)) comboBoxRefEndYr.SelectedItem = Project.RefEndYear;
                    else comboBoxRefEndYr.SelectedItem = comboBoxRefEndYr.Items[0];
                }
            }
        }

        /// <summary>
        /// Test-year changes call RunAnalysis with false, whereas reference-year changes pass true.
        /// </summary>
        private void comboBoxTestStartYr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(comboBoxTestStartYr.SelectedItem != null)
            {
                if (CheckRecordLength(Project.RefStartYear, Project.RefEndYear, (int)comboBoxTestStartYr.SelectedItem, Project.TestEndYear))
                {
                    if ((int)comboBoxTestStartYr.SelectedItem < Project.TestEndYear)
                    {
                        Project.TestStartYear = (int)comboBoxTestStartYr.SelectedItem;
                        if (!_modifyingDates){ RunAnalysis(false); }
                    }
                    else MessageBox.Show(GetTranslation("lngStartBeforeEnd"), GetTranslation("lngDateError"), MessageBoxButton.OK);
                }
                else
                {
                    if (comboBoxTestStartYr.Items.Contains(Project.TestStartYear)) comboBoxTestStartYr.SelectedItem = Project.TestStartYear;
                    else comboBoxTestStartYr.SelectedItem = comboBoxTestStartYr.Items[0];
                }
            }
        }

        /// <summary>
        /// Mirrors the test start handler. A rejected year falls back to the stored end year, or to
        /// the first item.
        /// </summary>
        private void comboBoxTestEndYr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(comboBoxTestEndYr.SelectedItem != null)
            {
                if (CheckRecordLength(Project.RefStartYear, Project.RefEndYear, Project.TestStartYear, (int)comboBoxTestEndYr.SelectedItem))
                {
                    if ((int)comboBoxTestEndYr.SelectedItem > Project.TestStartYear)
                    {
                        Project.TestEndYear = (int)comboBoxTestEndYr.SelectedItem;
                        if (!_modifyingDates){ RunAnalysis(false); }
                    }
                    else MessageBox.Show(GetTranslation("lngStartBeforeEnd"), GetTranslation("lngDateError"), MessageBoxButton.OK);
                }
                else 
                {
                    if (comboBoxTestEndYr.Items.Contains(Project.TestEndYear)) comboBoxTestEndYr.SelectedItem = Project.TestEndYear;
                    else comboBoxTestEndYr.SelectedItem = comboBoxTestEndYr.Items[0];
                }
            }
        }


        /// <summary>
        /// Index 0 selects average flow, 1 selects total volume and 2 selects water level. Nothing
        /// happens while _isRun is false, such as during a file load. The labels are set from the
        /// current reporting mode before the user is asked whether to switch it.
        /// </summary>
        private void comboBoxUnitsTot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isRun)
            {
                if (comboBoxUnitsTot.SelectedIndex == 0)
                {
                    Project.UnitsTot = false;
                    Project.LevelData = false;
                    timeSeriesChart1.AxisY.Title = GetTranslation("lngAverageFlowRate");
                    gridMinFlowResults.Visibility = Visibility.Visible;
                    gridDesignFlowResults.Visibility = Visibility.Visible;
                    labelWaterLevelNoResultMin.Visibility = Visibility.Collapsed;
                    labelWaterLevelNoResultDesign.Visibility = Visibility.Collapsed;
                    if (Project.ReportFlowAsTotal)
                    {
                        labelDFUnits.Content = GetTranslation("lngTotalMonthlyFlowM3");
                        YAxisCDMonthlyAvg.Title = GetTranslation("lngTotalMonthlyFlowM3");
                        chartCDLineSeries.AxisY.Title = GetTranslation("lngTotalMonthlyFlowM3");
                    }
                    else
                    {
                        labelDFUnits.Content = GetTranslation("lngAverageFlowRate");
                        YAxisCDMonthlyAvg.Title = GetTranslation("lngAverageFlowRate");
                        chartCDLineSeries.AxisY.Title = GetTranslation("lngAverageFlowRate");
                    }
                    // The prompt appears only when reporting is total and the display has just
                    // been switched to average. Answering No leaves reporting as total.
                    if (Project.ReportFlowAsTotal)
                    {
                        MessageBoxResult result = MessageBox.Show(GetTranslation("lngChangeReportingToAverageFlow"), GetTranslation("lngChangeReporting"), MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            Project.ReportFlowAsTotal = false;
                            labelFFIVolUnits.Content = GetTranslation("lngAverageFlowM3S");
                            labelDFUnits.Content = GetTranslation("lngAverageFlowRate");
                        }
                    }
                }
                if (comboBoxUnitsTot.SelectedIndex == 1)
                {
                    Project.UnitsTot = true;
                    Project.LevelData = false;
                    timeSeriesChart1.AxisY.Title = GetTranslation("lngTotalMonthlyFlowM3");
                    gridMinFlowResults.Visibility = Visibility.Visible;
                    gridDesignFlowResults.Visibility = Visibility.Visible;
                    labelWaterLevelNoResultMin.Visibility = Visibility.Collapsed;
                    labelWaterLevelNoResultDesign.Visibility = Visibility.Collapsed;
                    if (Project.ReportFlowAsTotal)
                    {
                        labelDFUnits.Content = GetTranslation("lngTotalMonthlyFlowM3");
                        YAxisCDMonthlyAvg.Title = GetTranslation("lngTotalMonthlyFlowM3");
                        chartCDLineSeries.AxisY.Title = GetTranslation("lngTotalMonthlyFlowM3");
                    }
                    else
                    {
                        labelDFUnits.Content = GetTranslation("lngAverageFlowRate");
                        YAxisCDMonthlyAvg.Title = GetTranslation("lngAverageFlowRate");
                        chartCDLineSeries.AxisY.Title = GetTranslation("lngAverageFlowRate");
                    }
                    // This is the converse: it prompts only when reporting is average and the
                    // display has been switched to total.
                    if (!Project.ReportFlowAsTotal)
                    {
                        MessageBoxResult result = MessageBox.Show(GetTranslation("lngChangeReportingToTotal"), GetTranslation("lngChangeReporting"), MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            Project.ReportFlowAsTotal = true;
                            labelFFIVolUnits.Content = GetTranslation("lngTotalFlowM3");
                            labelDFUnits.Content = GetTranslation("lngTotalMonthlyFlowM3");
                        }
                    }
                }
                // Level mode forces the units selection to "1". If the selection actually changes,
                // that raises comboBoxUnits_SelectionChanged, which runs its own chart rebuild and
                // analysis because _isRun is true. The flow result grids are hidden and the
                // no-result labels are shown.
                if (comboBoxUnitsTot.SelectedIndex == 2)
                {
                    Project.UnitsTot = false;
                    Project.LevelData = true;
                    comboBoxUnits.SelectedItem = "1";
                    timeSeriesChart1.AxisY.Title = GetTranslation("lngWaterLevelM");
                    chartCDLineSeries.AxisY.Title = GetTranslation("lngWaterLevelM");
                    gridMinFlowResults.Visibility = Visibility.Collapsed;                                                            
                    gridDesignFlowResults.Visibility = Visibility.Collapsed;
                    labelWaterLevelNoResultMin.Visibility = Visibility.Visible;
                    labelWaterLevelNoResultDesign.Visibility = Visibility.Visible;
                    labelDFUnits.Content = GetTranslation("lngLevel");
                    YAxisCDMonthlyAvg.Title = GetTranslation("lngLevel");
                    chartCDLineSeries.AxisY.Title = GetTranslation("lngLevel");
                }

                // Whatever option is chosen, the chart is rebuilt and the analysis rerun, and
                // UnitsOld is then brought level with UnitsNew.
                UpdateChartTimeSeries();
                RunAnalysis(true);
                Project.UnitsOld = Project.UnitsNew;
            }
        }

        /// <summary>
        /// UnitsNew is recorded before the rebuild and the analysis, and UnitsOld only afterwards.
        /// During those calls the two hold the new and the previous selection.
        /// </summary>
        private void comboBoxUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isRun)
            {
                Project.UnitsNew = (string)comboBoxUnits.SelectedItem;
                UpdateChartTimeSeries();
                RunAnalysis(true);
                Project.UnitsOld = (string)comboBoxUnits.SelectedItem;
            }
        }

        /// <summary>
        /// The options dialog receives the project and this window and opens modally, owned by this
        /// window.
        /// </summary>
        private void optionsLink_Click(object sender, RoutedEventArgs e)
        {
            OptionsWindow OW = new OptionsWindow(Project, this);
            OW.Owner = Window.GetWindow(this);
            OW.ShowDialog();
        }

        private void aboutLink_Click(object sender, RoutedEventArgs e)
        {
            About about = new About();
            about.Owner = Window.GetWindow(this);
            about.ShowDialog();
        }

        /// <summary>
        /// The manual is opened through Process.Start from a Help folder under the application base
        /// directory. Any exception, such as a missing file, is swallowed and nothing is shown.
        /// </summary>
        private void helpLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strPath = AppDomain.CurrentDomain.BaseDirectory + @"\Help\" + @"FlowHealth Manual.pdf"; //attempt to read from subdirectory, should be release only
                System.Diagnostics.Process.Start(strPath);
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// The year list is rebuilt from the reference chart series. The first year is dropped if
        /// the record starts after StartMonth, and the last year if it ends before EndMonth. For
        /// example, a record from March 1985 to August 2015 with months 1 to 12 loses 1985 and
        /// 2015.
        /// </summary>
        private void UpdateRefYearPickers()
        {
            // While this flag is true, the selections made below skip the record-length check and
            // the analysis run. It is cleared at the end of the method.
            _modifyingDates = true;
            List<int> years = Project.Reference.ChartTS.ListOfYears();
            _refYears.Clear();
            foreach (int year in years) _refYears.Add(year);

            //if the record starts after the start month remove 1st year from dates
            if (Project.Reference.ChartTS.GetKey(0).Month > Project.StartMonth) _refYears.RemoveAt(0);

            //if the record ends before the end month remove the last year from the dates
            if (Project.Reference.ChartTS.GetKey(Project.Reference.ChartTS.Count - 1).Month < Project.EndMonth) _refYears.RemoveAt(_refYears.Count - 1);

            //Update lists of available years in the Reference Timing Parameters
            if (comboBoxRefStartYr.Items.Contains(Project.RefStartYear)) comboBoxRefStartYr.SelectedItem = Project.RefStartYear;
            else comboBoxRefStartYr.SelectedItem = comboBoxRefStartYr.Items[0];
            // The stored year is kept if it is still offered. Otherwise the start picker falls
            // back to the first item and the end picker to the last, which gives the widest span.
            if (comboBoxRefEndYr.Items.Contains(Project.RefEndYear)) comboBoxRefEndYr.SelectedItem = Project.RefEndYear;
            else comboBoxRefEndYr.SelectedItem = comboBoxRefEndYr.Items[comboBoxRefEndYr.Items.Count - 1];
            _modifyingDates = false;
        }

        /// <summary>
        /// Same trimming and selection as the reference pickers, applied to the test series and
        /// _testYears.
        /// </summary>
        private void UpdateTestYearPickers()
        {
            _modifyingDates = true;
            List<int> years = Project.Test.ChartTS.ListOfYears();
            _testYears.Clear();
            foreach (int year in years) _testYears.Add(year);

            //if the record starts after the start month remove 1st year from dates
            if (Project.Test.ChartTS.GetKey(0).Month > Project.StartMonth) _testYears.RemoveAt(0);

            //if the record ends before the end month remove the last year from the dates
            if (Project.Test.ChartTS.GetKey(Project.Test.ChartTS.Count - 1).Month < Project.EndMonth) _testYears.RemoveAt(_testYears.Count - 1);

            //Update lists of available years in the Test Timing Parameters
            if (comboBoxTestStartYr.Items.Contains(Project.TestStartYear)) comboBoxTestStartYr.SelectedItem = Project.TestStartYear;
            else comboBoxTestStartYr.SelectedItem = comboBoxTestStartYr.Items[0];
            if (comboBoxTestEndYr.Items.Contains(Project.TestEndYear)) comboBoxTestEndYr.SelectedItem = Project.TestEndYear;
            else comboBoxTestEndYr.SelectedItem = comboBoxTestEndYr.Items[comboBoxTestEndYr.Items.Count - 1];
            _modifyingDates = false;
        }


        /// <summary>
        /// Warn the user and return false if the record is too short
        /// </summary>
        private bool CheckRecordLength(int RefStartYr, int RefEndYr, int TeststartYr, int TestEndYr)
        {
            // While the pickers are being rebuilt in code, every span is accepted. Otherwise the
            // reference end minus start must be at least 10 and the test span at least 2. For
            // example, 2000 to 2009 is rejected while 2000 to 2010 passes. The reference is
            // checked first, so at most one warning appears per call.
            if (!_modifyingDates)
            {
                if (RefEndYr - RefStartYr < 10)
                {
                    string caption = GetTranslation("lngRecordRefLengthError");
                    string message = GetTranslation("lngRecordRefLengthErrorMsg");
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                if (TestEndYr - TeststartYr < 2)
                {
                    string caption = GetTranslation("lngRecordTestLengthError");
                    string message = GetTranslation("lngRecordTestLengthErrorMsg");
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }
        
    }
}
