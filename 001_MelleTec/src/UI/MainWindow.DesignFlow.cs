/*
 * Drives the design-flow panel of the main window: twelve monthly sliders, their per-month minimum
 * and maximum limits, a summary slider that scales all months at once, and a chart and score
 * labels that follow every change. Slider, text box and context-menu handlers write into
 * Project.DesignMonthValues, DesignMonthMin and DesignMonthMax, then call UpdateMonthFlowLabels,
 * which refreshes the labels, pushes the values back onto the sliders, recomputes scores through
 * CalculateDFScores and redraws through UpdateDesignFlowChart. The _summaryDFSliderSource flag is
 * raised while values are pushed onto the sliders, so the per-month ValueChanged handlers skip
 * their own update during that step. MakeDFTS lays the twelve monthly values over a reference
 * record's dates; its result is used both for scoring and for the simple series the user can load,
 * while the mimic link builds its series through ZENNODORMetrics.CreateDesignFlowTS instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MelleTec.Classes;

namespace MelleTec.UI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds the chart's two bound series on the first call and afterwards only replaces their
        /// entries, so the ObservableCollections raise change notifications and the chart redraws
        /// without a new DataContext. Project.DesignMonthValues must hold at least twelve values,
        /// indexed 0 for January to 11 for December.
        /// </summary>
        private void UpdateDesignFlowChart()
        {
            // This will force the design flow chart plotting area to display all months on the X axis
            // regardless of whether this is a TS with all 12 months or a subset of the months
            if (_designFlowResult == null)
            {
                // Holds the two series bound to the chart, the FFI series first and the monthly
                // values second; it is only used inside this first-call block.
                List<ObservableCollection<KeyValuePair<string, double>>> CombinedDesignFlowResults = new List<ObservableCollection<KeyValuePair<string, double>>>();
                _designFlowResult = new ObservableCollection<KeyValuePair<string, double>>();
                // Each bar is labelled with the translated short month name and carries its value
                // rounded to 4 decimals, so 12.345678 shows as 12.3457.
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"), Math.Round(Project.DesignMonthValues[0], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"), Math.Round(Project.DesignMonthValues[1], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMarch"), Math.Round(Project.DesignMonthValues[2], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortApril"), Math.Round(Project.DesignMonthValues[3], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMay"), Math.Round(Project.DesignMonthValues[4], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJune"), Math.Round(Project.DesignMonthValues[5], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJuly"), Math.Round(Project.DesignMonthValues[6], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortAugust"), Math.Round(Project.DesignMonthValues[7], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"), Math.Round(Project.DesignMonthValues[8], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortOctober"), Math.Round(Project.DesignMonthValues[9], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortNovember"), Math.Round(Project.DesignMonthValues[10], 4)));
                _designFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortDecember"), Math.Round(Project.DesignMonthValues[11], 4)));

                // The FFI series shares the month labels and starts at zero; its values are set
                // further down.
                _designFlowFFI = new ObservableCollection<KeyValuePair<string, double>>();
                foreach (KeyValuePair<string,double> k in _designFlowResult )
                {
                    _designFlowFFI.Add(new KeyValuePair<string, double>(k.Key, 0));
                }

                CombinedDesignFlowResults.Add(_designFlowFFI );
                CombinedDesignFlowResults.Add(_designFlowResult);

                barChartDesignFlow.DataContext = CombinedDesignFlowResults;
            }

            // Every month is rewritten on each call, the first included, so the labels follow the
            // current translation and the values follow the sliders.
            _designFlowResult[0] = new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"), Math.Round(Project.DesignMonthValues[0], 4));
            _designFlowResult[1] = new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"), Math.Round(Project.DesignMonthValues[1], 4));
            _designFlowResult[2] = new KeyValuePair<string, double>(GetTranslation("lngShortMarch"), Math.Round(Project.DesignMonthValues[2], 4));
            _designFlowResult[3] = new KeyValuePair<string, double>(GetTranslation("lngShortApril"), Math.Round(Project.DesignMonthValues[3], 4));
            _designFlowResult[4] = new KeyValuePair<string, double>(GetTranslation("lngShortMay"), Math.Round(Project.DesignMonthValues[4], 4));
            _designFlowResult[5] = new KeyValuePair<string, double>(GetTranslation("lngShortJune"), Math.Round(Project.DesignMonthValues[5], 4));
            _designFlowResult[6] = new KeyValuePair<string, double>(GetTranslation("lngShortJuly"), Math.Round(Project.DesignMonthValues[6], 4));
            _designFlowResult[7] = new KeyValuePair<string, double>(GetTranslation("lngShortAugust"), Math.Round(Project.DesignMonthValues[7], 4));
            _designFlowResult[8] = new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"), Math.Round(Project.DesignMonthValues[8], 4));
            _designFlowResult[9] = new KeyValuePair<string, double>(GetTranslation("lngShortOctober"), Math.Round(Project.DesignMonthValues[9], 4));
            _designFlowResult[10] = new KeyValuePair<string, double>(GetTranslation("lngShortNovember"), Math.Round(Project.DesignMonthValues[10], 4));
            _designFlowResult[11] = new KeyValuePair<string, double>(GetTranslation("lngShortDecember"), Math.Round(Project.DesignMonthValues[11], 4));

            // IndexOf returns the first position of the maximum, so when months tie only the
            // earlier one gets the extra flow; values 3, 7, 7, … put it on February, index 1.
            double maxVal = Project.DesignMonthValues.Max();
            int maxValPos = Project.DesignMonthValues.IndexOf(maxVal);
            // All other months are set back to zero, so the extra flow moves when a different
            // month becomes the largest.
            for (int i = 0; i < 12; i++)
            {
                if (i == maxValPos)
                    _designFlowFFI[i] = new KeyValuePair<string,double>(_designFlowResult[i].Key, Project.DesignExtraFlow);
                else
                    _designFlowFFI[i] = new KeyValuePair<string, double>(_designFlowResult[i].Key, 0);
            }

            // The top of the axis is the largest allowed month maximum plus the extra flow; maxima
            // peaking at 40 with an extra flow of 15 give 55, so the axis covers a month at its
            // upper limit plus the extra flow value.
            YAxisDesignFlow.Maximum = Project.DesignMonthMax.Max() + Project.DesignExtraFlow;
            
            // scale the axis min to include 0 and the minimum value
            if (Project.DesignMonthMin.Min() <= 0) YAxisDesignFlow.Minimum = Project.DesignMonthMin.Min();
            else YAxisDesignFlow.Minimum = 0.0;

            // Level data takes precedence; otherwise the title depends on whether flows are
            // reported as a rate or as a monthly total.
            if (Project.LevelData) YAxisDesignFlow.Title = GetTranslation("lngLevel");
            else if (!Project.ReportFlowAsTotal)
                YAxisDesignFlow.Title = GetTranslation("lngAverageFlowRate");
            else
                YAxisDesignFlow.Title = GetTranslation("lngTotalMonthlyFlowM3");
        }

        /// <summary>
        /// Fills the text box of the context menu being opened with the current value of that
        /// month's slider. The menu's Tag carries the month index 0 to 11, and any other index
        /// leaves all text boxes unchanged.
        /// </summary>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            int monthIndex = Convert.ToInt32(((ContextMenu)sender).Tag);

            if (monthIndex == 0) menuJanuaryTextBox.Text = January.Value.ToString();
            if (monthIndex == 1) menuFebruaryTextBox.Text = February.Value.ToString();
            if (monthIndex == 2) menuMarchTextBox.Text = March.Value.ToString();
            if (monthIndex == 3) menuAprilTextBox.Text = April.Value.ToString();
            if (monthIndex == 4) menuMayTextBox.Text = May.Value.ToString();
            if (monthIndex == 5) menuJuneTextBox.Text = June.Value.ToString();
            if (monthIndex == 6) menuJulyTextBox.Text = July.Value.ToString();
            if (monthIndex == 7) menuAugustTextBox.Text = August.Value.ToString();
            if (monthIndex == 8) menuSeptemberTextBox.Text = September.Value.ToString();
            if (monthIndex == 9) menuOctoberTextBox.Text = October.Value.ToString();
            if (monthIndex == 10) menuNovemberTextBox.Text = November.Value.ToString();
            if (monthIndex == 11) menuDecemberTextBox.Text = December.Value.ToString();
        }

        /// <summary>
        /// Accepts a typed value for the month given by the text box Tag. It widens that month's
        /// minimum or maximum so the value lies inside the range, then moves the slider to the
        /// value.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tbx = (TextBox)sender;
            int monthIndex = Convert.ToInt32(tbx.Tag);

            double value = 0.0;
            
            try { value = Convert.ToDouble(tbx.Text); }
            catch (Exception) { return; } // leave the month as it is until the text is a number

            // update the min and max maintained by the Project
            if (value < Project.DesignMonthMin[monthIndex]) Project.DesignMonthMin[monthIndex] = value;
            // Together with the line above, this only ever widens the range: with a range of 2 to
            // 6, a value of 8 raises the maximum to 8, while a value of 4 leaves both limits as
            // they are.
            if (value > Project.DesignMonthMax[monthIndex]) Project.DesignMonthMax[monthIndex] = value;
            
            // update the ranges on the screen display
            updateSliderRanges();

            // manually update the flow display
            if (monthIndex == 0) January.Value = value;
            // Each of these assignments, January's included, raises the slider's ValueChanged
            // event when the value differs from the current one. The month handlers below then
            // clamp the value into the range widened above and store it.
            if (monthIndex == 1) February.Value = value;
            if (monthIndex == 2) March.Value = value;
            if (monthIndex == 3) April.Value = value;
            if (monthIndex == 4) May.Value = value;
            if (monthIndex == 5) June.Value = value;
            if (monthIndex == 6) July.Value = value;
            if (monthIndex == 7) August.Value = value;
            if (monthIndex == 8) September.Value = value;
            if (monthIndex == 9) October.Value = value;
            if (monthIndex == 10) November.Value = value;
            if (monthIndex == 11) December.Value = value;
        }

        /// <summary>
        /// Sets the month's minimum to the slider's current position. It acts only while _isRun is
        /// true and only when the context menu was opened on a Slider; the MenuItem's
        /// CommandParameter must hold the ContextMenu, whose Tag gives the month index.
        /// </summary>
        private void SliderMenuItemMin_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                System.Windows.Controls.MenuItem clickedItem = (System.Windows.Controls.MenuItem)e.OriginalSource;
                System.Windows.Controls.ContextMenu cm = clickedItem.CommandParameter as ContextMenu;
                System.Windows.Controls.Slider s = cm.PlacementTarget as Slider;

                if (s != null)
                {
                    int monthIndex = Convert.ToInt32(cm.Tag);
                    Project.DesignMonthMin[monthIndex] = s.Value;
                    // The design value is raised to the new minimum first, and then the minimum is
                    // capped at the month's maximum, so the minimum never ends above the maximum.
                    if (Project.DesignMonthMin[monthIndex] > Project.DesignMonthValues[monthIndex]) Project.DesignMonthValues[monthIndex] = Project.DesignMonthMin[monthIndex];
                    if (Project.DesignMonthMin[monthIndex] > Project.DesignMonthMax[monthIndex]) Project.DesignMonthMin[monthIndex] = Project.DesignMonthMax[monthIndex];

                    // Refreshes the minimum, maximum and value labels. UpdateMonthFlowLabels also
                    // recomputes the scores and the chart before the slider ranges are updated.
                    UpdateMinLabels();
                    UpdateMaxLabels();
                    UpdateMonthFlowLabels();
                    updateSliderRanges();
                }
            }
        }

        /// <summary>
        /// Mirrors the minimum handler: it sets the month's maximum to the slider position, lowers
        /// the design value to that maximum if needed, and caps the minimum at the new maximum.
        /// </summary>
        private void SliderMenuItemMax_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                System.Windows.Controls.MenuItem clickedItem = (System.Windows.Controls.MenuItem)e.OriginalSource;
                System.Windows.Controls.ContextMenu cm = clickedItem.CommandParameter as ContextMenu;
                System.Windows.Controls.Slider s = cm.PlacementTarget as Slider;

                if (s != null)
                {
                    int monthIndex = Convert.ToInt32(cm.Tag);
                    Project.DesignMonthMax[monthIndex] = s.Value;
                    // With a minimum of 2 and a value of 9, a maximum set at 6 lowers the value to
                    // 6. A maximum set at 1 lowers the value to 1 and then the minimum to 1.
                    if (Project.DesignMonthMax[monthIndex] < Project.DesignMonthValues[monthIndex]) Project.DesignMonthValues[monthIndex] = Project.DesignMonthMax[monthIndex];
                    if (Project.DesignMonthMin[monthIndex] > Project.DesignMonthMax[monthIndex]) Project.DesignMonthMin[monthIndex] = Project.DesignMonthMax[monthIndex];

                    UpdateMinLabels();
                    UpdateMaxLabels();
                    UpdateMonthFlowLabels();
                    updateSliderRanges();
                }
            }
        }

        /// <summary>
        /// Freezes a month at the slider's current value. The slider is disabled and the minimum
        /// and maximum collapse onto the value, so the range clamps in sliderSum_ValueChanged and
        /// in the month handlers keep the value fixed.
        /// </summary>
        private void SliderMenuItemLock_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                System.Windows.Controls.MenuItem clickedItem = (System.Windows.Controls.MenuItem)e.OriginalSource;
                System.Windows.Controls.ContextMenu cm = clickedItem.CommandParameter as ContextMenu;
                System.Windows.Controls.Slider s = cm.PlacementTarget as Slider;

                if (s != null)
                {
                    int monthIndex = Convert.ToInt32(cm.Tag);
                    Project.DesignMonthValues[monthIndex] = s.Value;
                    s.IsEnabled = false;

                    Project.DesignMonthMin[monthIndex] = Project.DesignMonthValues[monthIndex];
                    Project.DesignMonthMax[monthIndex] = Project.DesignMonthValues[monthIndex];

                    UpdateMinLabels();
                    UpdateMaxLabels();
                    UpdateMonthFlowLabels();
                    updateSliderRanges();
                }
            }
        }

        /// <summary>
        /// Removes a lock or custom limits: the minimum and maximum return to _defaultMonthlyMin
        /// and _defaultMonthlyMax for that month, and the slider is enabled again.
        /// </summary>
        private void SliderMenuItemReset_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                System.Windows.Controls.MenuItem clickedItem = (System.Windows.Controls.MenuItem)e.OriginalSource;
                System.Windows.Controls.ContextMenu cm = clickedItem.CommandParameter as ContextMenu;
                System.Windows.Controls.Slider s = cm.PlacementTarget as Slider;

                if (s != null)
                {
                    int monthIndex = Convert.ToInt32(cm.Tag);
                    Project.DesignMonthMin[monthIndex] = _defaultMonthlyMin[monthIndex];
                    Project.DesignMonthMax[monthIndex] = _defaultMonthlyMax[monthIndex];
                    s.IsEnabled = true;
                    // The design value itself is kept as it is and written back onto the slider
                    // thumb.
                    s.Value = Project.DesignMonthValues[monthIndex];

                    UpdateMinLabels();
                    UpdateMaxLabels();
                    UpdateMonthFlowLabels();
                    updateSliderRanges();
                }
            }
        }

        /// <summary>
        /// Shows the twelve monthly minima and Project.DFPropMin on the sum label; it only displays
        /// values and recomputes nothing.
        /// </summary>
        private void UpdateMinLabels()
        {
            labelJanMin.Content = Project.DesignMonthMin[0];
            labelFebMin.Content = Project.DesignMonthMin[1];
            labelMarMin.Content = Project.DesignMonthMin[2];
            labelAprMin.Content = Project.DesignMonthMin[3];
            labelMayMin.Content = Project.DesignMonthMin[4];
            labelJunMin.Content = Project.DesignMonthMin[5];
            labelJulMin.Content = Project.DesignMonthMin[6];
            labelAugMin.Content = Project.DesignMonthMin[7];
            labelSepMin.Content = Project.DesignMonthMin[8];
            labelOctMin.Content = Project.DesignMonthMin[9];
            labelNovMin.Content = Project.DesignMonthMin[10];
            labelDecMin.Content = Project.DesignMonthMin[11];
            labelSumMin.Content = Project.DFPropMin;
        }

        /// <summary>
        /// Does the same as UpdateMinLabels for the monthly maxima and Project.DFPropMax.
        /// </summary>
        private void UpdateMaxLabels()
        {
            labelJanMax.Content = Project.DesignMonthMax[0];
            labelFebMax.Content = Project.DesignMonthMax[1];
            labelMarMax.Content = Project.DesignMonthMax[2];
            labelAprMax.Content = Project.DesignMonthMax[3];
            labelMayMax.Content = Project.DesignMonthMax[4];
            labelJunMax.Content = Project.DesignMonthMax[5];
            labelJulMax.Content = Project.DesignMonthMax[6];
            labelAugMax.Content = Project.DesignMonthMax[7];
            labelSepMax.Content = Project.DesignMonthMax[8];
            labelOctMax.Content = Project.DesignMonthMax[9];
            labelNovMax.Content = Project.DesignMonthMax[10];
            labelDecMax.Content = Project.DesignMonthMax[11];
            labelSumMax.Content = Project.DFPropMax;
        }

        /// <summary>
        /// Acts as the central refresh after any change to the design values, updating labels,
        /// sliders, scores and chart in that order.
        /// </summary>
        private void UpdateMonthFlowLabels()
        {
            labelJan.Content = Project.DesignMonthValues[0];
            labelFeb.Content = Project.DesignMonthValues[1];
            labelMar.Content = Project.DesignMonthValues[2];
            labelApr.Content = Project.DesignMonthValues[3];
            labelMay.Content = Project.DesignMonthValues[4];
            labelJun.Content = Project.DesignMonthValues[5];
            labelJul.Content = Project.DesignMonthValues[6];
            labelAug.Content = Project.DesignMonthValues[7];
            labelSep.Content = Project.DesignMonthValues[8];
            labelOct.Content = Project.DesignMonthValues[9];
            labelNov.Content = Project.DesignMonthValues[10];
            labelDec.Content = Project.DesignMonthValues[11];
            labelSum.Content = Project.DFPropValue;
            // This is called before the extra-flow and return-period labels are filled, so those
            // labels show the project values as they stand after the call.
            upDateDesignFlowPeriodicFlood();
            labelExtraFlow.Content = Project.DesignExtraFlow;
            labelReturnPeriod.Content = Project.DesignReturnPeriod;
            
            // Raising the flag makes the month ValueChanged handlers ignore the values pushed
            // here; without it, each assignment would call back into this method.
            _summaryDFSliderSource = true;
            January.Value = Project.DesignMonthValues[0];
            February.Value = Project.DesignMonthValues[1];
            March.Value = Project.DesignMonthValues[2];
            April.Value = Project.DesignMonthValues[3];
            May.Value = Project.DesignMonthValues[4];
            June.Value = Project.DesignMonthValues[5];
            July.Value = Project.DesignMonthValues[6];
            August.Value = Project.DesignMonthValues[7];
            September.Value = Project.DesignMonthValues[8];
            October.Value = Project.DesignMonthValues[9];
            November.Value = Project.DesignMonthValues[10];
            December.Value = Project.DesignMonthValues[11];
            sliderSum.Value = Project.DFPropValue; 
            sliderReturnPeriod.Value = Project.DesignReturnPeriod; 
            _summaryDFSliderSource = false;

            // The scores are recalculated before the chart is redrawn, and both read
            // Project.DesignMonthValues as it was just pushed onto the sliders.
            CalculateDFScores();
            UpdateDesignFlowChart();
        }

        /// <summary>
        /// Spreads one proportion across all months: each month gets its share of the summed mean
        /// monthly flows times the slider value, clamped into that month's minimum and maximum.
        /// Nothing happens until a cleaned reference series exists.
        /// </summary>
        private void sliderSum_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null)
            {
                _summaryDFSliderSource = true;
                Project.DFPropValue = sliderSum.Value;

                double dfCalc = 0;
                for (int i = 0; i < 12; i++)
                {
                    // A month proportion of 0.1, mean monthly flows summing to 120 and a slider at
                    // 0.5 give 6. With a month range of 0 to 5 the month is stored as 5, and a
                    // locked month, whose minimum equals its maximum, keeps its value.
                    dfCalc = _monthlyProportion[i] * _meanMonthly.Sum() * sliderSum.Value;
                    if (dfCalc >= Project.DesignMonthMin[i] && dfCalc <= Project.DesignMonthMax[i]) Project.DesignMonthValues[i] = dfCalc;
                    if (dfCalc < Project.DesignMonthMin[i]) Project.DesignMonthValues[i] = Project.DesignMonthMin[i];
                    if (dfCalc > Project.DesignMonthMax[i]) Project.DesignMonthValues[i] = Project.DesignMonthMax[i];
                }
                UpdateMonthFlowLabels();
                _summaryDFSliderSource = false;
            }
        }

        /// <summary>
        /// Builds a synthetic series from the design values through
        /// ZENNODORMetrics.CreateDesignFlowTS and loads it as new data, named with a running
        /// counter.
        /// </summary>
        private void hyperlinkDFMimicTS_Click(object sender, RoutedEventArgs e)
        {
            DesignSyntheticCounter += 1;

            List<double> flowList = new List<double>();
            
            // convert the entered monthly design flows to the units of the input record
            if (!Project.ReportFlowAsTotal && Project.UnitsTot)
            {
                // The month number passed is 1-based (i + 1), so index 1 is passed as month 2.
                for (int i = 0; i < Project.DesignMonthValues.Count; i++) flowList.Add(ConvertMonthlyRatetoTot(Project.DesignMonthValues[i], i + 1));
            }

            // The three conditions cover the four combinations of the two flags, and exactly one
            // of them runs, so flowList is filled only once.
            if (Project.ReportFlowAsTotal && !Project.UnitsTot)
            {
                for (int i = 0; i < Project.DesignMonthValues.Count; i++) flowList.Add(ConvertMonthlyTottoRate(Project.DesignMonthValues[i], i + 1));
            }

            // if the units already match, use the values as entered
            if (Project.ReportFlowAsTotal == Project.UnitsTot)
            {
                flowList.Add(Project.DesignMonthValues[0]);
                flowList.Add(Project.DesignMonthValues[1]);
                flowList.Add(Project.DesignMonthValues[2]);
                flowList.Add(Project.DesignMonthValues[3]);
                flowList.Add(Project.DesignMonthValues[4]);
                flowList.Add(Project.DesignMonthValues[5]);
                flowList.Add(Project.DesignMonthValues[6]);
                flowList.Add(Project.DesignMonthValues[7]);
                flowList.Add(Project.DesignMonthValues[8]);
                flowList.Add(Project.DesignMonthValues[9]);
                flowList.Add(Project.DesignMonthValues[10]);
                flowList.Add(Project.DesignMonthValues[11]);
            }

            // The twelve flows are passed along with the cleaned reference series and the
            // project's range settings. The returned series is named with the translated prefix
            // plus the counter, so a third click appends 3.
            TimeSeries resultTimeSeries = ZENNODORMetrics.CreateDesignFlowTS(Project.Reference.CleanedTS, flowList, Project.StartMonth, Project.DrySeasonLength, Project.UpperRange, Project.LowerRange, Project.PHFrange, Project.PVLrange, Project.FFIrange, Project.FFIYrs, Project.FFIZeroYrs);
            resultTimeSeries.Name = GetTranslation("lngDesignSynthetic") + DesignSyntheticCounter;
            
            NewDataLoaded(resultTimeSeries, false, false);
        }

        /// <summary>
        /// Loads the simpler series from MakeDFTS. It repeats the monthly values over the dates of
        /// the reference ChartTS rather than CleanedTS and adds the extra flow every return period.
        /// </summary>
        private void hyperlinkDFSimpleTS_Click(object sender, RoutedEventArgs e)
        {
            DesignSimpleCounter += 1;
            TimeSeries resultTimeSeries = MakeDFTS(Project.Reference.ChartTS, Project.DesignMonthValues, Project.DesignExtraFlow, Project.DesignReturnPeriod);

            resultTimeSeries.Name = GetTranslation("lngDesignSimple") + DesignSimpleCounter;

            NewDataLoaded(resultTimeSeries, false, false);
        }

        /// <summary>
        /// Scores the current design values against the cleaned reference record and fills the
        /// result labels. It does nothing while no cleaned reference exists.
        /// </summary>
        private void CalculateDFScores()
        {
            if (Project.Reference.CleanedTS != null)
            {
                // The design series covers the same dates as the cleaned reference it is scored
                // against.
                TimeSeries TS = new TimeSeries(MakeDFTS(Project.Reference.CleanedTS, Project.DesignMonthValues, Project.DesignExtraFlow, Project.DesignReturnPeriod));

                // The reference and design series are scored together, and each score series below
                // is reduced to its lowest value; scores of 0.8, 0.6 and 0.9 store 0.6.
                ZENNODORMetrics DF = Project.CalculateZENNODORScores(Project.Reference.CleanedTS, TS);
                TimeSeries DFhighVol = DF.HFV;
                TimeSeries DFlowVol = DF.LFV;
                TimeSeries DFhighMF = DF.HMF;
                TimeSeries DFlowMF = DF.LMF;
                TimeSeries DFhighPF = DF.PHF;
                TimeSeries DFlowPF = DF.PLF;
                TimeSeries DFPVL = DF.PVL;
                TimeSeries DFSFS = DF.SFS;
                TimeSeries DFFFI = DF.FFI;
                TimeSeries DFIFD = DF.ZENNODOR;

                // convert the high flow series to zeroes if the design flow is all zero
                if (TS.Values.Sum() == 0)
                {
                    for (int i = 0; i < DFhighPF.Count; i++)
                    {
                        DFhighPF.UpdateValueAt(i, 0);
                    }
                }

                // set the results to the lowest score of the range
                Project.DFHFVResult = DFhighVol.Values.Min().Value;
                Project.DFLFVResult = DFlowVol.Values.Min().Value;
                Project.DFHMFResult = DFhighMF.Values.Min().Value;
                Project.DFLMFResult = DFlowMF.Values.Min().Value;
                Project.DFPHFResult = DFhighPF.Values.Min().Value;
                Project.DFPLFResult = DFlowPF.Values.Min().Value;
                Project.DFPVLResult = DFPVL.Values.Min().Value;
                Project.DFSFSResult = DFSFS.Values.Min().Value;
                Project.DFFFIResult = DFFFI.Values.Min().Value;
                Project.DFIFDResult = DFIFD.Values.Min().Value;

                labelHFVDF.Content = Project.DFHFVResult;
                labelLFVDF.Content = Project.DFLFVResult;
                labelHMFDF.Content = Project.DFHMFResult;
                labelLMFDF.Content = Project.DFLMFResult;
                labelPHFDF.Content = Project.DFPHFResult;
                labelPLFDF.Content = Project.DFPLFResult;
                labelPVLDF.Content = Project.DFPVLResult;
                labelSFSDF.Content = Project.DFSFSResult;
                labelFFIDF.Content = Project.DFFFIResult;
                labelIFDDF.Content = Project.DFIFDResult;

                // These two hold the inputs for the annual volumes; the branch below decides
                // whether a rate-to-total conversion is needed.
                TimeSeries ts_DFmimicTS_Volume = new TimeSeries();
                TimeSeries ts_Baseline_Volume = new TimeSeries();

                // set the units of the chart
                // This box is a report summary point which always reports in volume with percentage of mean baseline annual volume
                if (!Project.UnitsTot)
                {
                    // The record holds rates here, so both series are converted to totals for the
                    // volumes, while the average flow is read directly from the design series.
                    ts_Baseline_Volume = Project.Reference.CleanedTS.ConvertMonthlyAvgToTot();
                    ts_DFmimicTS_Volume = TS.ConvertMonthlyAvgToTot();
                    Project.DFAvgFlow = TS.Average();
                }

                else
                {
                    // The record already holds totals, so both series are cloned before totalling,
                    // and the design series is converted to rates only to read its average flow.
                    ts_Baseline_Volume = Project.Reference.CleanedTS.Clone();
                    ts_DFmimicTS_Volume = TS.Clone();
                    Project.DFAvgFlow = TS.ConvertMonthlyTotToAvg().Average();
                }

                // Calculate the annual volume in each case
                ts_Baseline_Volume = ts_Baseline_Volume.SeasonTotalsTS(Project.Reference.CleanedTS.GetKey(0).Month, 12);
                // Totals run over 12-month seasons that start at the month of the reference's
                // first date, so a record beginning in October yields October-to-September annual
                // volumes for both series.
                ts_DFmimicTS_Volume = ts_DFmimicTS_Volume.SeasonTotalsTS(Project.Reference.CleanedTS.GetKey(0).Month, 12);

                // Means of the annual volume at each site
                double basemean = ts_Baseline_Volume.Average();
                double mimicmean = ts_DFmimicTS_Volume.Average();

                // Percentage annual activity reported by DF from simple descriptors
                Project.DFAnnPercent = (mimicmean / basemean) * 100;
                // A design mean of 80 against a baseline mean of 200 gives 40 percent. A baseline
                // mean of 0 gives infinity or NaN from the double division rather than an
                // exception.
                Project.DFAnnVol = mimicmean;

                labelAnnPercentVol.Content = Project.DFAnnPercent;
                labelAnnVolume.Content = Project.DFAnnVol;

                labelDFAvgFlow.Content = Project.DFAvgFlow;
            }
        }

        /// <summary>
        /// Lays the twelve monthly values over every date in BaseTS, taking the value for each
        /// date's calendar month, and adds ExtraFlow to the largest month once every ReturnPeriod
        /// years. BaseTS needs at least one entry, and flowList needs an entry for each month index
        /// 0 to 11.
        /// </summary>
        private TimeSeries MakeDFTS(TimeSeries BaseTS, List<double> flowList, double ExtraFlow, int ReturnPeriod)
        {
            TimeSeries ts = new TimeSeries();
            int thisMonth = 0;
            // Month indices are 0-based; lastMonth is the record's starting month and marks where
            // each counted year begins.
            int lastMonth = BaseTS.GetKey(0).Month - 1;
            int yearCount = 0;
            double maxVal = flowList.Max();
            int maxValPos = flowList.IndexOf(maxVal);
            double maxValFFI = flowList[maxValPos] + ExtraFlow;

            for (int i = 0; i < BaseTS.Count(); i++)
            {
                thisMonth = BaseTS.GetKey(i).Month - 1;
                ts.Add(BaseTS.GetKey(i), flowList[thisMonth]);

                // Check to see if a new year of the record has started
                if (thisMonth == lastMonth && i > 0) yearCount += 1;

                // If a return Period is specified, add it at the max month in the return period
                if (ReturnPeriod != 0)
                {
                    // A return period of 0 turns the extra flow off and avoids a modulo by zero.
                    // With a return period of 3, years 0, 3, 6 and so on get the first maximum
                    // plus ExtraFlow in that month, so 20 + 15 gives 35.
                    if (yearCount % ReturnPeriod == 0 && thisMonth == maxValPos)
                    {
                        ts.UpdateValueAt(i, maxValFFI);
                    }
                }
            }

            // convert the resulting data to make it consistent with the units of the input record
            if (!Project.ReportFlowAsTotal && Project.UnitsTot)
                ts = ts.ConvertMonthlyAvgToTot();
            // When the reported units and the record's units already match, the series is returned
            // as built.
            if (Project.ReportFlowAsTotal && !Project.UnitsTot)
                ts = ts.ConvertMonthlyTotToAvg();

            return ts;
        }

        /// <summary>
        /// Keeps January inside its minimum and maximum, stores it as design value 0 and refreshes
        /// everything through UpdateMonthFlowLabels. The handler is ignored while no cleaned
        /// reference exists or while UpdateMonthFlowLabels itself is setting the sliders.
        /// </summary>
        private void January_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                // Assigning the clamped value raises ValueChanged again, so a nested call finds
                // the value in range and stores it before this call stores the same value; a drag
                // to 12 with a maximum of 10 stores 10.
                if (January.Value < Project.DesignMonthMin[0]) January.Value = Project.DesignMonthMin[0];
                if (January.Value > Project.DesignMonthMax[0]) January.Value = Project.DesignMonthMax[0];
                Project.DesignMonthValues[0] = January.Value;
                UpdateMonthFlowLabels();
            }
        }

        /// <summary>
        /// Follows the same rules as the January handler for February, at index 1.
        /// </summary>
        private void February_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (February.Value < Project.DesignMonthMin[1]) February.Value = Project.DesignMonthMin[1];
                if (February.Value > Project.DesignMonthMax[1]) February.Value = Project.DesignMonthMax[1];
                Project.DesignMonthValues[1] = February.Value;
                UpdateMonthFlowLabels();
            }
        }

        /// <summary>
        /// Follows the same rules as the January handler for March, at index 2.
        /// </summary>
        private void March_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (March.Value < Project.DesignMonthMin[2]) March.Value = Project.DesignMonthMin[2];
                if (March.Value > Project.DesignMonthMax[2]) March.Value = Project.DesignMonthMax[2];
                Project.DesignMonthValues[2] = March.Value;
                UpdateMonthFlowLabels();
            }
        }

        /// <summary>
        /// Follows the same rules as the January handler for April, at index 3.
        /// </summary>
        private void April_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (April.Value < Project.DesignMonthMin[3]) April.Value = Project.DesignMonthMin[3];
                if (April.Value > Project.DesignMonthMax[3]) April.Value = Project.DesignMonthMax[3];
                Project.DesignMonthValues[3] = April.Value;
                UpdateMonthFlowLabels();
            }
        }

        /// <summary>
        /// Follows the same rules as the January handler for May, at index 4.
        /// </summary>
        private void May_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (May.Value < Project.DesignMonthMin[4]) May.Value = Project.DesignMonthMin[4];
                if (May.Value > Project.DesignMonthMax[4]) May.Value = Project.DesignMonthMax[4];
                Project.DesignMonthValues[4] = May.Value;
                UpdateMonthFlowLabels();
            }
        }

        /// <summary>
        /// Follows the same rules as the January handler for June, at index 5, clamping first and
        /// then refreshing through UpdateMonthFlowLabels.
        /// </summary>
        private void June_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Project.Reference.CleanedTS != null && !_summaryDFSliderSource)
            {
                if (June.Value < Project.DesignMonthMin[5]) June.Value = Project.DesignMonthMin[5];
                if (June.Value > Project.DesignMonthMax[5]) June.Value = Project.DesignMonthMax[5];
                Project.DesignMonthValues[5] = June.Value;
                UpdateMonthFlowLabels();
            }
        }
    }
}
