/*
 * Turns the reference and test cleaned flow series into ZENNODOR metric results and shows them
 * three ways: a line chart with one series per metric, a stacked area chart, and a grid of
 * coloured boxes with one column per year. CalculateZENNODORScores drives everything. It builds
 * the line series through InitialiseLineSeries, the area layers through CreateAreaSeries, and the
 * box grid through DisplayStackPanelResults, which uses ColouredRect and YearText. The annual
 * results it stores in _annualResultList feed both the data grid and the box grid. The method ends
 * by setting _isRun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MelleTec.Classes;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelleTec.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public void CalculateZENNODORScores()
        {
            // Nothing is recalculated or redrawn until the reference has a cleaned series, so
            // earlier charts stay as they were.
            if (Project.Reference.CleanedTS != null)
            {
                ZENNODORMetrics zennodorMetrics = Project.CalculateZENNODORScores(Project.Reference.CleanedTS, Project.Test.CleanedTS);

                TimeSeries HFV = zennodorMetrics.HFV;
                TimeSeries LFV = zennodorMetrics.LFV;
                TimeSeries HMF = zennodorMetrics.HMF;
                TimeSeries LMF = zennodorMetrics.LMF;
                TimeSeries PHF = zennodorMetrics.PHF;
                TimeSeries PLF = zennodorMetrics.PLF;
                TimeSeries PVL = zennodorMetrics.PVL;
                TimeSeries SFS = zennodorMetrics.SFS;
                TimeSeries FFI = zennodorMetrics.FFI;
                TimeSeries ZENNODOR = zennodorMetrics.ZENNODOR;

                // Kept in a field because DisplayStackPanelResults reads it rather than taking it
                // as a parameter.
                _annualResultList = zennodorMetrics.AnnualResultsList;

                timeSeriesCharttestZENNODOR.Series.Clear();

                // Fresh series objects are made on every run, so series from a previous run are
                // never reused by the line chart.
                _HFV = new FastLineSeries();
                _LFV = new FastLineSeries();
                _HMF = new FastLineSeries();
                _LMF = new FastLineSeries();
                _PHF = new FastLineSeries();
                _PLF = new FastLineSeries();
                _PVL = new FastLineSeries();
                _SFS = new FastLineSeries();
                _FFI = new FastLineSeries();
                _IFDresult = new FastLineSeries();

                InitialiseLineSeries(_HFV, "HF", HFV, Colors.Red);
                InitialiseLineSeries(_LFV, "LF", LFV, Colors.Purple);
                InitialiseLineSeries(_HMF, "HM", HMF, Colors.Pink);
                InitialiseLineSeries(_LMF, "LM", LMF, Colors.Yellow);
                InitialiseLineSeries(_PHF, "PH", PHF, Colors.Orange);
                InitialiseLineSeries(_PLF, "PL", PLF, Colors.Green);
                InitialiseLineSeries(_PVL, "PVL", PVL, Colors.LightBlue);
                InitialiseLineSeries(_SFS, "SFS", SFS, Colors.Brown);
                InitialiseLineSeries(_FFI, "FFI", FFI, Colors.Black);
                InitialiseLineSeries(_IFDresult, "FH", ZENNODOR, Colors.Blue);

                // All ten series are built, but only those whose check box is ticked are put on
                // the chart.
                if (checkBoxHFV.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_HFV);
                if (checkBoxLFV.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_LFV);
                if (checkBoxHMF.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_HMF);
                if (checkBoxLMF.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_LMF);
                if (checkBoxPHF.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_PHF);
                if (checkBoxPLF.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_PLF);
                if (checkBoxPVL.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_PVL);
                if (checkBoxSFS.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_SFS);
                if (checkBoxFFI.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_FFI);
                if (CheckBoxZENNODORScore.IsChecked.Value) timeSeriesCharttestZENNODOR.Series.Add(_IFDresult);

                AreaSeriesZENNODOR.Series.Clear();

                TimeSeries data1 = new TimeSeries();
                TimeSeries data3 = new TimeSeries();
                TimeSeries data5 = new TimeSeries();
                TimeSeries data7 = new TimeSeries();
                TimeSeries data9 = new TimeSeries();
                TimeSeries data11 = new TimeSeries();
                TimeSeries data13 = new TimeSeries();
                TimeSeries data15 = new TimeSeries();

                // The loop length is the shortest of the nine component series, so no index runs
                // past the end of any of them. The combined ZENNODOR series is not part of the
                // area chart and is not counted.
                int count = SFS.Count();
                if (count > FFI.Count) count = FFI.Count;
                if (count > PVL.Count) count = PVL.Count;
                if (count > PLF.Count) count = PLF.Count;
                if (count > PHF.Count) count = PHF.Count;
                if (count > LMF.Count) count = LMF.Count;
                if (count > HMF.Count) count = HMF.Count;
                if (count > LFV.Count) count = LFV.Count;
                if (count > HFV.Count) count = HFV.Count;

                for (int i = 0; i < count; i++)
                {
                    // The date comes from PVL by position, then every other series is read by that
                    // same date, so they are expected to hold the same keys.
                    DateTime key = PVL.GetKey(i);
                    // Each layer adds one eighth of its metric to the running total of the layers
                    // below it. Eight layers are used, with LFV and PHF multiplied into one. For
                    // example, FFI 0.8 gives 0.1 and SFS 0.4 then gives 0.05 + 0.1 = 0.15. If
                    // every metric is 1, the top layer reaches 8/8 = 1.
                    data1.Add(key, (double)FFI[key] / 8);
                    data3.Add(key, ((double)SFS[key] / 8) + data1[key]);
                    data5.Add(key, (double)((PVL[key] / 8) + data3[key]));
                    data7.Add(key, (double)((PLF[key] / 8) + data5[key]));
                    data9.Add(key, (double)((LMF[key] / 8) + data7[key]));
                    data11.Add(key, (double)((HMF[key] / 8) + data9[key]));
                    data13.Add(key, (double)((LFV[key] * PHF[key]) / 8 + data11[key]));
                    data15.Add(key, (double)((HFV[key] / 8) + data13[key]));
                }

                // Each area is drawn from zero up to its cumulative total. The largest total
                // (data15) is the top band and data1 is the base.
                AreaSeries area1 = CreateAreaSeries("HF", data15, "AreaStyleHFV");
                AreaSeries area2 = CreateAreaSeries("LF*PH", data13, "AreaStyleLFV");
                AreaSeries area3 = CreateAreaSeries("HM", data11, "AreaStyleHMF");
                AreaSeries area4 = CreateAreaSeries("LM", data9, "AreaStyleLMF");
                AreaSeries area5 = CreateAreaSeries("PL", data7, "AreaStylePLF");
                AreaSeries area6 = CreateAreaSeries("PVL", data5, "AreaStylePVL");
                AreaSeries area7 = CreateAreaSeries("SFS", data3, "AreaStyleSFS");
                AreaSeries areaBase = CreateAreaSeries("FFI", data1, "AreaStyleFFI");

                // Areas are added from the largest total down to the base. Series added later are
                // drawn over earlier ones, so each smaller area covers the bottom of the larger
                // one, leaving one visible band per metric.
                AreaSeriesZENNODOR.Series.Add(area1);
                AreaSeriesZENNODOR.Series.Add(area2);
                AreaSeriesZENNODOR.Series.Add(area3);
                AreaSeriesZENNODOR.Series.Add(area4);
                AreaSeriesZENNODOR.Series.Add(area5);
                AreaSeriesZENNODOR.Series.Add(area6);
                AreaSeriesZENNODOR.Series.Add(area7);
                AreaSeriesZENNODOR.Series.Add(areaBase);

                // Clearing the source first makes the grid drop its old rows and bind again, even
                // if the same collection object is assigned.
                dataGridResults.ItemsSource = null;
                dataGridResults.ItemsSource = _annualResultList;

                DisplayStackPanelResults();

                // The month names are rebuilt from the current resources before use. StartMonth is
                // 1-based, so 1 picks index 0 (January), and a value outside 1 to 12 would throw.
                UpdateMonthName();
                labelDryStart.Text = _monthNames[Project.StartMonth - 1];

                _isRun = true;
            }
        }

        /// <summary>
        /// Copies the nullable time series into a new collection of plain doubles for the chart. A
        /// null value at any date would throw when cast. Point colour comes from a new style that
        /// takes the RefSeriesStyle resource and sets the background to the given colour.
        /// </summary>
        private void InitialiseLineSeries(FastLineSeries series, string title, TimeSeries ts, Color color)
        {
            series.Title = title;

            AddRangeObservableCollection<KeyValuePair<DateTime, double>> ts1 = new AddRangeObservableCollection<KeyValuePair<DateTime, double>>();
            foreach (KeyValuePair<DateTime, Nullable<double>> item in ts)
            {
                ts1.Add(new KeyValuePair<DateTime, double>(item.Key, (double)item.Value));
            }

            series.ItemsSource = ts1;
            Brush pointClr = new SolidColorBrush(color);
            Style pointStyle = new Style()
            {
                BasedOn = (Style)Resources["RefSeriesStyle"],
                TargetType = typeof(LineDataPoint)
            };
            pointStyle.Setters.Add(new Setter(Control.BackgroundProperty, pointClr));
            series.DataPointStyle = pointStyle;
        }

        /// <summary>
        /// Binds Key as the date axis and Value as the height. A zero transition duration makes
        /// redraws appear at once, without animation. The data point style is looked up by resource
        /// key, so that key must exist in the window's resources.
        /// </summary>
        private AreaSeries CreateAreaSeries(string title, TimeSeries ts, string styleResourceKey)
        {
            AreaSeries series = new AreaSeries()
            {
                Title = title,
                IndependentValueBinding = new Binding("Key"),
                DependentValueBinding = new Binding("Value"),
                ItemsSource = new TimeSeries(ts), //make copy
                TransitionDuration = new TimeSpan(0),
                DataPointStyle = (Style)Resources[styleResourceKey]
            };

            return series;
        }

        /// <summary>
        /// All eleven panels are cleared first so a rerun does not append a second set of boxes.
        /// Then each annual result adds one box to every metric panel and one year label, so all
        /// panels keep the same column count.
        /// </summary>
        private void DisplayStackPanelResults()
        {
            stackPanelFFI.Children.Clear();
            stackPanelSFS.Children.Clear();
            stackPanelPVL.Children.Clear();
            stackPanelPLF.Children.Clear();
            stackPanelPHF.Children.Clear();
            stackPanelLMF.Children.Clear();
            stackPanelLFV.Children.Clear();
            stackPanelHMF.Children.Clear();
            stackPanelHFV.Children.Clear();
            stackPanelZENNODOR.Children.Clear();
            stackPanelYear.Children.Clear();
            foreach (var item in _annualResultList)
            {
                //compare against cutoffs.
                stackPanelFFI.Children.Add(ColouredRect(item.FFI));
                stackPanelSFS.Children.Add(ColouredRect(item.SFS));
                stackPanelPVL.Children.Add(ColouredRect(item.PVL));
                stackPanelPLF.Children.Add(ColouredRect(item.PLF));
                stackPanelPHF.Children.Add(ColouredRect(item.PHF));
                stackPanelLMF.Children.Add(ColouredRect(item.LMF));
                stackPanelLFV.Children.Add(ColouredRect(item.LFV));
                stackPanelHMF.Children.Add(ColouredRect(item.HMF));
                stackPanelHFV.Children.Add(ColouredRect(item.HFV));
                stackPanelZENNODOR.Children.Add(ColouredRect(item.ZENNODOR));
                stackPanelYear.Children.Add(YearText(item.Year));
            }

            stackPanelYear.Margin = new Thickness(10, 0, 0, 2);
            // Each box is 12 wide with a margin of 1 on each side, 14 in all. One extra column is
            // allowed, so 20 years gives (20 + 1) * 14 = 294.
            stackPanelZENNODORResults.Width = (stackPanelSFS.Children.Count + 1) * 14;
        }

        private Rectangle ColouredRect(double? Score)
        {
            SolidColorBrush scrBrush = new SolidColorBrush();
            Rectangle rectBox;

            // Bands are checked from the top down, so a score exactly on a threshold takes the
            // higher colour. For example, 0.6 is green. A null score fails every comparison and
            // falls through to red. The tooltip shows the raw score.
            if (Score >= (0.8)) scrBrush.Color = (Color)ColorConverter.ConvertFromString("#FF4CC3FF");//blue;
            else if (Score >= (0.6)) scrBrush.Color = (Color)ColorConverter.ConvertFromString("#FF26C10A");//green;
            else if (Score >= (0.4)) scrBrush.Color = (Color)ColorConverter.ConvertFromString("#FFE2E200");//yellow;
            else if (Score >= (0.2)) scrBrush.Color = (Color)ColorConverter.ConvertFromString("#FFFF964C");//orange;
            else scrBrush.Color = (Color)ColorConverter.ConvertFromString("#FFC61313");//red;

            rectBox = new Rectangle() { Fill = scrBrush, ToolTip = Score, Height = 12, Width = 12, Margin = new Thickness(1) };

            return rectBox;
        }

        /// <summary>
        /// Builds a year label turned to read upwards. The rotation is a render transform, so
        /// layout still reserves the unrotated 23 by 12 box. The shift of -6 and the left margin of
        /// -9 pull the text back over its column.
        /// </summary>
        private TextBlock YearText(int Year)
        {
            TextBlock tbYear = new TextBlock();

            tbYear.FontSize = 11;
            tbYear.Height = 12;
            tbYear.Width = 23;
            tbYear.Text = Year.ToString();
            RotateTransform rf = new RotateTransform();
            rf.Angle = -90;

            TranslateTransform tr = new TranslateTransform();
            tr.X = -6;

            TransformGroup gr = new TransformGroup();
            gr.Children.Add(rf);
            gr.Children.Add(tr);

            // Rotating about the centre (0.5, 0.5) keeps the label in place instead of swinging it
            // around its top-left corner.
            tbYear.RenderTransformOrigin = new Point(0.5, 0.5);
            tbYear.Margin = new Thickness(-9, 0, 0, 0);
            tbYear.RenderTransform = gr;

            return tbYear;
        }
    }
}
