/*
 * Fills the window's charts and exports its results. UpdatebarChartMonthlyAvgChart turns the
 * monthly averages of a reference series, a test series and an optional third series into
 * label/value collections and scales the bar chart's y-axis. The first call creates each
 * collection and adds it to _MonthlyAvgResults; later calls overwrite its items by index, so the
 * same instances stay registered. RenderChart restarts a BackgroundWorker whose DoWork posts the
 * time-series drawing back to this window's Dispatcher. saveLink_Click writes the comma-separated
 * export to a CSV file the user picks.
 */
using MelleTec.Classes;
using MelleTec.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;

namespace MelleTec.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Each list from MonthlyAverageList is read at indexes 0 to 11 and each entry's Value is
        /// taken. Every list therefore needs at least twelve non-null entries. A shorter list
        /// throws ArgumentOutOfRangeException, and a null month throws InvalidOperationException.
        /// The third series is optional: it is only read and charted when SFTS.Count() is above
        /// zero.
        /// </summary>
        private void UpdatebarChartMonthlyAvgChart(TimeSeries RefTS, TimeSeries TestTS, TimeSeries SFTS)
        {
            // l0 and l1 are new lists built from the results. l2 starts empty and is only replaced
            // when SFTS has data, so it is never indexed for an empty SFTS.
            List<double?> l0 = new List<double?>(RefTS.MonthlyAverageList());
            List<double?> l1 = new List<double?>(TestTS.MonthlyAverageList());
            List<double?> l2 = new List<double?>();
            if (SFTS.Count() > 0) l2 = SFTS.MonthlyAverageList();

            // On first use the collection is built and added to _MonthlyAvgResults. The order of
            // that list follows the order of first creation: reference, then test, then the third
            // series once it first has data, which may be on a later call. Values are rounded to
            // two decimals, for example 12.3456 becomes 12.35.
            if (_MonthlyAvgRef == null)
            {
                _MonthlyAvgRef = new ObservableCollection<KeyValuePair<string, double>>();
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"),       Math.Round(l0[0].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"),      Math.Round(l0[1].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMarch"),         Math.Round(l0[2].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortApril"),         Math.Round(l0[3].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMay"),           Math.Round(l0[4].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJune"),          Math.Round(l0[5].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJuly"),          Math.Round(l0[6].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortAugust"),        Math.Round(l0[7].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"),     Math.Round(l0[8].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortOctober"),       Math.Round(l0[9].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortNovember"),      Math.Round(l0[10].Value, 2)));
                _MonthlyAvgRef.Add(new KeyValuePair<string, double>(GetTranslation("lngShortDecember"),       Math.Round(l0[11].Value, 2)));
                _MonthlyAvgResults.Add(_MonthlyAvgRef);
            }
            else
            {
                // Assigning by index keeps the instance already held in _MonthlyAvgResults and
                // changes only its twelve items. This relies on the first call having added
                // exactly twelve entries. Labels are fetched through GetTranslation again on every
                // call, so they follow the current translation.
                _MonthlyAvgRef[0] =  new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"),      Math.Round(l0[0].Value, 2));
                _MonthlyAvgRef[1] =  new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"),     Math.Round(l0[1].Value, 2));
                _MonthlyAvgRef[2] =  new KeyValuePair<string, double>(GetTranslation("lngShortMarch"),        Math.Round(l0[2].Value, 2));
                _MonthlyAvgRef[3] =  new KeyValuePair<string, double>(GetTranslation("lngShortApril"),        Math.Round(l0[3].Value, 2));
                _MonthlyAvgRef[4] =  new KeyValuePair<string, double>(GetTranslation("lngShortMay"),          Math.Round(l0[4].Value, 2));
                _MonthlyAvgRef[5] =  new KeyValuePair<string, double>(GetTranslation("lngShortJune"),         Math.Round(l0[5].Value, 2));
                _MonthlyAvgRef[6] =  new KeyValuePair<string, double>(GetTranslation("lngShortJuly"),         Math.Round(l0[6].Value, 2));
                _MonthlyAvgRef[7] =  new KeyValuePair<string, double>(GetTranslation("lngShortAugust"),       Math.Round(l0[7].Value, 2));
                _MonthlyAvgRef[8] =  new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"),    Math.Round(l0[8].Value, 2));
                _MonthlyAvgRef[9] =  new KeyValuePair<string, double>(GetTranslation("lngShortOctober"),      Math.Round(l0[9].Value, 2));
                _MonthlyAvgRef[10] = new KeyValuePair<string, double>(GetTranslation("lngShortNovember"),     Math.Round(l0[10].Value, 2));
                _MonthlyAvgRef[11] = new KeyValuePair<string, double>(GetTranslation("lngShortDecember"),      Math.Round(l0[11].Value, 2));
            }

            // Same create-or-overwrite pattern as the reference collection, fed from the test
            // series averages in l1.
            if (_MonthlyAvgTest == null)
            {
                _MonthlyAvgTest = new ObservableCollection<KeyValuePair<string, double>>();
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"),       Math.Round(l1[0].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"),      Math.Round(l1[1].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMarch"),         Math.Round(l1[2].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortApril"),         Math.Round(l1[3].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMay"),           Math.Round(l1[4].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJune"),          Math.Round(l1[5].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJuly"),          Math.Round(l1[6].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortAugust"),        Math.Round(l1[7].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"),     Math.Round(l1[8].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortOctober"),       Math.Round(l1[9].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortNovember"),      Math.Round(l1[10].Value, 2)));
                _MonthlyAvgTest.Add(new KeyValuePair<string, double>(GetTranslation("lngShortDecember"),       Math.Round(l1[11].Value, 2)));
                _MonthlyAvgResults.Add(_MonthlyAvgTest);
            }
            else
            {
                _MonthlyAvgTest[0] = new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"),       Math.Round(l1[0].Value, 2));
                _MonthlyAvgTest[1] = new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"),      Math.Round(l1[1].Value, 2));
                _MonthlyAvgTest[2] = new KeyValuePair<string, double>(GetTranslation("lngShortMarch"),         Math.Round(l1[2].Value, 2));
                _MonthlyAvgTest[3] = new KeyValuePair<string, double>(GetTranslation("lngShortApril"),         Math.Round(l1[3].Value, 2));
                _MonthlyAvgTest[4] = new KeyValuePair<string, double>(GetTranslation("lngShortMay"),           Math.Round(l1[4].Value, 2));
                _MonthlyAvgTest[5] = new KeyValuePair<string, double>(GetTranslation("lngShortJune"),          Math.Round(l1[5].Value, 2));
                _MonthlyAvgTest[6] = new KeyValuePair<string, double>(GetTranslation("lngShortJuly"),          Math.Round(l1[6].Value, 2));
                _MonthlyAvgTest[7] = new KeyValuePair<string, double>(GetTranslation("lngShortAugust"),        Math.Round(l1[7].Value, 2));
                _MonthlyAvgTest[8] = new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"),     Math.Round(l1[8].Value, 2));
                _MonthlyAvgTest[9] = new KeyValuePair<string, double>(GetTranslation("lngShortOctober"),       Math.Round(l1[9].Value, 2));
                _MonthlyAvgTest[10] = new KeyValuePair<string, double>(GetTranslation("lngShortNovember"),     Math.Round(l1[10].Value, 2));
                _MonthlyAvgTest[11] = new KeyValuePair<string, double>(GetTranslation("lngShortDecember"),      Math.Round(l1[11].Value, 2));
            }
            // When SFTS is empty on a later call, this block is skipped. _MonthlyAvgSF then keeps
            // its previous values and stays in _MonthlyAvgResults.
            if (SFTS.Count() > 0)
            {
                if (_MonthlyAvgSF == null)
                {
                    _MonthlyAvgSF = new ObservableCollection<KeyValuePair<string, double>>();
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"),       Math.Round(l2[0].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"),      Math.Round(l2[1].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMarch"),         Math.Round(l2[2].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortApril"),         Math.Round(l2[3].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMay"),           Math.Round(l2[4].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJune"),          Math.Round(l2[5].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJuly"),          Math.Round(l2[6].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortAugust"),        Math.Round(l2[7].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"),     Math.Round(l2[8].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortOctober"),       Math.Round(l2[9].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortNovember"),      Math.Round(l2[10].Value, 2)));
                    _MonthlyAvgSF.Add(new KeyValuePair<string, double>(GetTranslation("lngShortDecember"),       Math.Round(l2[11].Value, 2)));
                    _MonthlyAvgResults.Add(_MonthlyAvgSF);
                }
                else
                {
                    _MonthlyAvgSF[0] = new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"),      Math.Round(l2[0].Value, 2));
                    _MonthlyAvgSF[1] = new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"),     Math.Round(l2[1].Value, 2));
                    _MonthlyAvgSF[2] = new KeyValuePair<string, double>(GetTranslation("lngShortMarch"),        Math.Round(l2[2].Value, 2));
                    _MonthlyAvgSF[3] = new KeyValuePair<string, double>(GetTranslation("lngShortApril"),        Math.Round(l2[3].Value, 2));
                    _MonthlyAvgSF[4] = new KeyValuePair<string, double>(GetTranslation("lngShortMay"),          Math.Round(l2[4].Value, 2));
                    _MonthlyAvgSF[5] = new KeyValuePair<string, double>(GetTranslation("lngShortJune"),         Math.Round(l2[5].Value, 2));
                    _MonthlyAvgSF[6] = new KeyValuePair<string, double>(GetTranslation("lngShortJuly"),         Math.Round(l2[6].Value, 2));
                    _MonthlyAvgSF[7] = new KeyValuePair<string, double>(GetTranslation("lngShortAugust"),       Math.Round(l2[7].Value, 2));
                    _MonthlyAvgSF[8] = new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"),    Math.Round(l2[8].Value, 2));
                    _MonthlyAvgSF[9] = new KeyValuePair<string, double>(GetTranslation("lngShortOctober"),      Math.Round(l2[9].Value, 2));
                    _MonthlyAvgSF[10] = new KeyValuePair<string, double>(GetTranslation("lngShortNovember"),    Math.Round(l2[10].Value, 2));
                    _MonthlyAvgSF[11] = new KeyValuePair<string, double>(GetTranslation("lngShortDecember"),    Math.Round(l2[11].Value, 2));
                }
            }
            // Only the reference and test averages set the axis range; the third series is not
            // considered. The top gets 10% headroom: maxima of 40 and 50 give a Maximum of 55.
            YAxisCDMonthlyAvg.Maximum = 1.1 * Math.Max((double)l1.Max(), (double)l0.Max());
            // If the smallest reference or test average is zero or negative, the axis starts
            // there; for example, a minimum of -3 gives a Minimum of -3. Otherwise the axis starts
            // at 0, so the bars rise from the baseline.
            if (Math.Min((double)l1.Min(), (double)l0.Min()) <= 0) YAxisCDMonthlyAvg.Minimum = Math.Min((double)l1.Min(), (double)l0.Min());
            else YAxisCDMonthlyAvg.Minimum = 0;
            // Level data takes precedence for the axis title. Only for flow data does
            // ReportFlowAsTotal choose between the average-rate title and the monthly-total title.
            if (Project.LevelData) YAxisCDMonthlyAvg.Title = GetTranslation("lngLevel");
            else
                if (!Project.ReportFlowAsTotal) YAxisCDMonthlyAvg.Title = GetTranslation("lngAverageFlowRate");
                else YAxisCDMonthlyAvg.Title = GetTranslation("lngTotalMonthlyFlowM3");
        }

        /// <summary>
        /// Does anything only while the left mouse button is held during a move over
        /// timeSeriesChart1.
        /// </summary>
        private void timeSeriesChart1_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point position = Mouse.GetPosition(timeSeriesChart1);
                object o = e.OriginalSource;
            }
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending on the running worker, and worker_DoWork
        /// checks that flag once, on entry. An older worker that has already passed the check may
        /// still post its render. The field is then pointed at a fresh worker, so later cancels
        /// reach only the newest one.
        /// </summary>
        private void RenderChart()
        {
            if (_worker != null && _worker.IsBusy)
                _worker.CancelAsync();

            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread. It returns after queueing the draw, so the worker itself
        /// finishes almost at once.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This is the only cancellation check. Once past it, the render is always queued.
            if (((BackgroundWorker)sender).CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            // The chart and the window resources belong to the UI thread, so the drawing is posted
            // through BeginInvoke instead of being run here. Only the first entry of _list is
            // drawn, using the SeriesStyle resource of this window.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ChartTools.TimeSeriesToChart(this.timeSeriesChart1, _list[0], (Style)this.Resources["SeriesStyle"]);
            }));
        }

        /// <summary>
        /// The click does nothing unless _isRun is set. Otherwise the user picks a .csv path, and
        /// the export text from ResultsForExport(",") is written there.
        /// </summary>
        private void saveLink_Click(object sender, RoutedEventArgs e)
        {
            if (_isRun)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "csv file (*.csv) | *.csv";
                // ShowDialog returns a nullable bool, so comparing with true treats both false and
                // null as a cancelled dialog. The empty-name check then skips writing when no file
                // name was returned.
                if (saveFileDialog.ShowDialog() == true)
                    if (saveFileDialog.FileName != "")
                    {
                        string path = saveFileDialog.FileName;

                        try
                        {
                            // The export string is built inside the try block, so a failure while
                            // building it is reported the same way as a write failure.
                            string s = ResultsForExport(",");
                            // With append set to false, an existing file is overwritten.
                            // Encoding.UTF8 makes StreamWriter write a byte-order mark at the
                            // start of the file.
                            using (StreamWriter outfile = new StreamWriter(path, false, System.Text.Encoding.UTF8))
                            {
                                outfile.Write(s);
                            }
                        }

                        catch
                        {
                            // Any exception from building or writing is replaced by an
                            // ArgumentException. It carries the translated message and the chosen
                            // path, and it propagates out of the click handler.
                            throw new System.ArgumentException(GetTranslation("lngWriteFileErrorMsg") + " " + path);
                        }
                    }
            }
        }
    }
}
