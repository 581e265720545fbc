/*
 * Handles the FFI checkbox and the right-click menu of the legend list. Each menu action reads the
 * selected TimeSeriesData from listBoxLegend, changes its role or state in Project, then refreshes
 * the year pickers and reruns the analysis. Show/hide and delete find the chart line by index in
 * timeSeriesChart1.Series, so they rely on the chart series being in the same order as the legend
 * and Project.SeriesList. Deleting the last series replaces the window with a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;

using System.Windows.Controls.DataVisualization.Charting;
using Pelvira.Charting;

using MelleTec.Classes;

using System.Runtime.CompilerServices;

namespace MelleTec.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /*     FUNCTIONS     */
        #region main window function
        private void checkBoxFFI_Click(object sender, RoutedEventArgs e)
        {
            // The FFI series is only toggled while _isRun is set; before that, clicking the
            // checkbox leaves the chart unchanged.
            if (this._isRun)
            {
                if (this.checkBoxFFI.IsChecked.Value)
                {
                    // The Contains checks keep the series from being added twice or removed when
                    // absent, so repeated clicks leave the chart consistent.
                    if (!this.timeSeriesCharttestZENNODOR.Series.Contains(this._FFI))
                    {
                        this.timeSeriesCharttestZENNODOR.Series.Add(_FFI);
                    }
                }
                else
                {
                    if (this.timeSeriesCharttestZENNODOR.Series.Contains(this._FFI))
                    {
                        this.timeSeriesCharttestZENNODOR.Series.Remove(this._FFI);
                    }
                }
            }
        }

        //Right click menu for listBoxLegend

        private void menuItemUseAsReference_Click(object sender, RoutedEventArgs e)
        {
            TimeSeriesData timeSeriesData = (TimeSeriesData)this.listBoxLegend.SelectedItem;
            this.Project.SetAsReference(timeSeriesData);
            // The reference year pickers are refreshed for the new reference series before the
            // analysis is rerun.
            UpdateRefYearPickers();
            RunAnalysis( true );

        }
        private void menuItemUseAsTest_Click(object sender, RoutedEventArgs e)
        {
            TimeSeriesData timeSeriesData = (TimeSeriesData)this.listBoxLegend.SelectedItem;
            this.Project.SetAsTest(timeSeriesData);
            // The test year pickers are refreshed the same way for the new test series.
            UpdateTestYearPickers();
            RunAnalysis( true );

        }
        private void menuItemShowHide_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's checked state gives the new visibility, which is stored in Project
            // and applied to the chart line.
            bool isVisible = ((MenuItem)sender).IsChecked;
            // Get the SelectItem from the listBoxLegend
            TimeSeriesData timeSeriesData = (TimeSeriesData)this.listBoxLegend.SelectedItem;
            // Apply the method set visibility property in Project
            this.Project.SetVisibility(timeSeriesData, isVisible);
            // Get the SelectItem index from the listBoxLegend
            int numIndex = this.listBoxLegend.SelectedIndex;
            // Get the line series from the SelectIndex            
            FastLineSeries lineSerie = (FastLineSeries)this.timeSeriesChart1.Series[numIndex];
            // Collapsed hides the line but keeps it in the Series collection, so index-based
            // lookups stay aligned.
            lineSerie.Visibility = (isVisible ? Visibility.Visible : Visibility.Collapsed);
        }

        private void menuItemDeleteTimeSeries_Click(object sender, RoutedEventArgs e)
        {

            TimeSeriesData timeSeriesData = (TimeSeriesData)this.listBoxLegend.SelectedItem;
            // Get the index of the selected item in the project's series list
            int numIndex = this.Project.SeriesList.IndexOf(timeSeriesData);
            // Remove the timeSeriesData from the Project
            Project.RemoveData(timeSeriesData);
            // Remove the Item from the Lengend
            this.timeSeriesChart1.Series.RemoveAt(numIndex);
            // If the deleted series held the test or reference role, no remaining series has it,
            // so the first remaining series takes over the missing role.
            bool FindTest = false;
            bool FindRef = false;
            if (this.Project.SeriesList.Count() > 0)
            {
                foreach (TimeSeriesData TS_data in this.Project.SeriesList)
                {
                    if (TS_data.IsTest)
                    {
                        FindTest = true;
                    }
                    if (TS_data.IsReference)
                    {
                        FindRef = true;
                    }
                }
                if (!FindTest)
                {
                    this.Project.SetAsTest(this.Project.SeriesList[0]);
                }
                if (!FindRef)
                {
                    this.Project.SetAsReference(this.Project.SeriesList[0]);
                }
                UpdateTestYearPickers();
                UpdateRefYearPickers();
                RunAnalysis( true );
                UpdateChartTimeSeries();
            }
            else //last time series removed from chart: start again in a new window
            {
                // The new window is shown before this one closes, so the application still has an
                // open window.
                new MainWindow().Show();
                this.Close();

            }
        }

        private void menuItemSaveTimeSeries_Click(object sender, RoutedEventArgs e)
        {
            TimeSeriesData timeSeriesData = (TimeSeriesData)this.listBoxLegend.SelectedItem;
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "csv file (*.csv) | *.csv";
            string fileName;
            // A cancelled dialog or an empty file name skips saving.
            if (saveFileDialog.ShowDialog() == true && saveFileDialog.FileName != "")
            {
                fileName = saveFileDialog.FileName;
                try
                {
                    FileIO.Save(timeSeriesData.RawTS, fileName);
                }
                catch
                {
                    // Any failure while saving is rethrown as an ArgumentException with a
                    // translated message and the file path.
                    throw new ArgumentException(GetTranslation("lngWriteFileErrorMsg") + " " + fileName);
                }
            }
        }
        #endregion
    }
}
