/*
 * Extends the chart with mouse zooming and panning, legend checkboxes that show or hide series,
 * styled series management and JPEG export. A left-button press starts a marching-ants rectangle
 * over the LocationContainer grid, mouse moves resize it, and release turns its corners into axis
 * values that become the fixed axis limits. A right-button drag shifts both axes by the value
 * distance between consecutive mouse positions, and a double click clears the limits. Each legend
 * item carries its series' index as Tag, so the checkbox handler can find the series, and inserts
 * and removals renumber those tags. The handlers share the last mouse point, the drag start, the
 * pending-zoom flag and one lazily created adorner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.DataVisualization;

namespace Pelvira.Charting
{
    /// <summary>
    /// Interaction logic for ZoomChart.xaml
    /// </summary>
    public partial class ZoomChart : Chart
    {
        /// <summary>
        /// _lastPoint is the previous mouse position in LocationContainer, refreshed on every move
        /// and used as the pan reference; _dragStart is where the current left-button selection
        /// began.
        /// </summary>
        Point _lastPoint, _dragStart;

        /// <summary>
        /// Created on the first left press, then reused and only shown or collapsed afterwards.
        /// </summary>
        private MarchingAntsAdorner _marchingAnts;
        private AdornerLayer _adornerlayer;
        /// <summary>
        /// Set on a left press; cleared by right-button panning, a double click, a release at the
        /// press point or a finished zoom; mouse-up zooms only while it is true.
        /// </summary>
        private bool _zoomIn;

        #region Properties

        /// <summary>
        /// Registered without metadata, so the value starts as false.
        /// </summary>
        public static readonly DependencyProperty IsSaveLinkVisibleProperty =
            DependencyProperty.Register("IsSaveLinkVisible", typeof(bool), typeof(ZoomChart));

        public bool IsSaveLinkVisible
        {
            get { return (bool)GetValue(IsSaveLinkVisibleProperty); }
            set { SetValue(IsSaveLinkVisibleProperty, value); }
        }

        /// <summary>
        /// Takes the first X-oriented axis from ActualAxes and returns null when there is none.
        /// </summary>
        public DateTimeAxis AxisX
        {
            get
            {
                ICollection<IAxis> actualAxes = this.ActualAxes;
                IAxis x = actualAxes.Where(a => a.Orientation == AxisOrientation.X).FirstOrDefault();
                return (DateTimeAxis)x;
            }
        }

        public NumericAxis AxisY
        {
            get
            {
                ICollection<IAxis> actualAxes = this.ActualAxes;
                IAxis x = actualAxes.Where(a => a.Orientation == AxisOrientation.Y).FirstOrDefault();
                return (NumericAxis)x;
            }
        }
        
        #endregion
        
        /// <summary>
        /// Clears the limits written by Zoom or panning so the axes go back to their automatic
        /// range; the Y axis is always cast to NumericAxis, and the X axis is cleared only when it
        /// is numeric or date/time.
        /// </summary>
        public void ResetZoom()
        {
            ICollection<IAxis> axes = this.ActualAxes;
            IAxis x = axes.Where(a => a.Orientation == AxisOrientation.X).FirstOrDefault();

            IAxis y = axes.Where(a => a.Orientation == AxisOrientation.Y).FirstOrDefault();

            ((NumericAxis)y).Minimum = null;
            ((NumericAxis)y).Maximum = null;

            if (x is NumericAxis)
            {
                ((NumericAxis)x).Minimum = null;
                ((NumericAxis)x).Maximum = null;
            }
            else if (x is DateTimeAxis)
            {
                ((DateTimeAxis)x).Minimum = null;
                ((DateTimeAxis)x).Maximum = null;
            }
        }

        public ZoomChart()
        {
            InitializeComponent();
        }

        #region checkboxes

        /// <summary>
        /// The checkbox sits in the legend item template: its parent StackPanel's TemplatedParent
        /// is the LegendItem, whose Tag (set by ApplyStyle or UpdateLegendTags) is the series'
        /// index in Series. Unchecking dims the checkbox to 0.25 and hides the series by zero
        /// opacity and collapsing it.
        /// </summary>
        private void checkBoxLegendItem_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            StackPanel sp = VisualTreeHelper.GetParent(cb) as StackPanel;
            LegendItem li = sp.TemplatedParent as LegendItem;
            int index = (int)li.Tag;
            Series serie = this.Series[index] as Series;
            cb.Opacity = (cb.IsChecked.Value) ? 1.0 : 0.25;
            serie.Opacity = (cb.IsChecked.Value) ? 1.0 : 0;
            serie.Visibility = (cb.IsChecked.Value) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Zoom

        /// <summary>
        /// Right-button panning: both the current and previous mouse positions are turned into axis
        /// values, and their difference is added to both limits, so the window moves without
        /// changing its width. On a linear 0..100 axis spread over 500 px, moving 50 px right gives
        /// x1 - x2 = 10, so the delta is -10 and the range becomes -10..90, keeping the data under
        /// the cursor.
        /// </summary>
        private void LocationContainer_MouseMove(object sender, MouseEventArgs e)
        {
            Grid root = VisualTreeHelper.GetChild(this, 0) as Grid;
            Grid chartArea = root.FindName("LocationContainer") as Grid;
            Point currentPoint = e.GetPosition(chartArea);

            ICollection<IAxis> axes = this.ActualAxes;
            // At least two axes must exist before X and Y are looked up.
            if (axes.Count > 1)
            {
                IAxis x = axes.Where(a => a.Orientation == AxisOrientation.X).FirstOrDefault();
                IAxis y = axes.Where(a => a.Orientation == AxisOrientation.Y).FirstOrDefault();

                if (e.RightButton == MouseButtonState.Pressed)
                {
                    Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);

                    _zoomIn = false;

                    IComparable x1Hit = GetHitValue(currentPoint.X, x);
                           IComparable x2Hit = GetHitValue(_lastPoint.X, x);

                    if (x is DateTimeAxis)
                    {
                        DateTime x1 = (DateTime)x1Hit, x2 = (DateTime)x2Hit;
                        
                        DateTime minimum = ((DateTimeAxis)x).ActualMinimum.Value;
                        DateTime maximum = ((DateTimeAxis)x).ActualMaximum.Value;
                                 
                        ((DateTimeAxis)x).Minimum = minimum.Add(x2-x1);
                        ((DateTimeAxis)x).Maximum = maximum.Add(x2-x1);
                    }
                    else if (x is NumericAxis)
                    {
                         double x1 = (double)x1Hit, x2 = (double)x2Hit;
                               
                         double minimum = ((NumericAxis)x).ActualMinimum.Value;
                         double maximum = ((NumericAxis)x).ActualMaximum.Value;

                         ((NumericAxis)x).Minimum = minimum + (x2 - x1);
                         ((NumericAxis)x).Maximum = maximum + (x2 - x1);
                    }

                    // The mouse Y is measured from the top of the grid, so it is flipped against
                    // ActualHeight to give a position counted from the bottom edge, where the Y
                    // axis values start.
                    IComparable y1Hit = GetHitValue(chartArea.ActualHeight - currentPoint.Y, y);
                    IComparable y2Hit = GetHitValue(chartArea.ActualHeight - _lastPoint.Y, y);
                    double y1, y2;
                           double minY, maxY;
                    
                    if (y is NumericAxis)
                    {
                        y1 = (double)y1Hit;
                        y2 = (double)y2Hit;
                        minY = ((NumericAxis)y).ActualMinimum.Value;
                        maxY = ((NumericAxis)y).ActualMaximum.Value;

                        ((NumericAxis)y).Minimum = minY + (y2 - y1);
                        ((NumericAxis)y).Maximum = maxY + (y2 - y1);
                    }

                }
            }
            // Updated even when no button is held, so the first pan step measures from the last
            // hover position instead of from an old point.
            _lastPoint = currentPoint;
        }

        /// <summary>
        /// Casts the axis to IRangeAxis and asks for the value at a pixel offset along it; the
        /// result is a boxed double or DateTime, depending on the axis type.
        /// </summary>
        public IComparable GetHitValue(double coordinate, IAxis axis)
        {
            return ((IRangeAxis)axis).GetValueAtPosition(new UnitValue(coordinate, Unit.Pixels));
        }

        #endregion

        #region Series

        /// <summary>
        /// The count taken before Add equals the new series' index, which becomes its legend tag.
        /// </summary>
        public void AddSeries(GappySeries series, Color color)
        {
            int count = this.Series.Count;
            ApplyStyle(series, color, count);
            this.Series.Add(series);
        }

        public void AddSeries(FastLineSeries series, Color color)
        {
            int count = this.Series.Count;
            ApplyStyle(series, color, count);
            this.Series.Add(series);
        }

        /// <summary>
        /// Builds new styles on top of the DataPointStyle and ItemLegendStyle resources: data
        /// points get the colour as background and legend items get the index as Tag. A null series
        /// is ignored.
        /// </summary>
        private void ApplyStyle(FastLineSeries series, Color color, int tag)
        {
            if (series != null)
            {
            Brush brush = new SolidColorBrush(color);

            Style styleEnabled = new Style() { BasedOn = (Style)this.Resources["DataPointStyle"] };
            styleEnabled.TargetType = typeof(LineDataPoint);
            styleEnabled.Setters.Add(new Setter(BackgroundProperty, brush));           
            series.DataPointStyle = styleEnabled;

                Style itemLegendStyle = new Style() { BasedOn = (Style)this.Resources["ItemLegendStyle"] };
                itemLegendStyle.TargetType = typeof(LegendItem);
                itemLegendStyle.Setters.Add(new Setter(TagProperty, tag));
                series.LegendItemStyle = itemLegendStyle;
            }
        }

        /// <summary>
        /// Same styling as the FastLineSeries overload, for GappySeries.
        /// </summary>
        private void ApplyStyle(GappySeries series, Color color, int tag)
        {
            if (series != null)
            {
                Brush brush = new SolidColorBrush(color);

                Style styleEnabled = new Style() { BasedOn = (Style)this.Resources["DataPointStyle"] };
                styleEnabled.TargetType = typeof(LineDataPoint);
                styleEnabled.Setters.Add(new Setter(BackgroundProperty, brush));
                series.DataPointStyle = styleEnabled;

                Style itemLegendStyle = new Style() { BasedOn = (Style)this.Resources["ItemLegendStyle"] };
                itemLegendStyle.TargetType = typeof(LegendItem);
                itemLegendStyle.Setters.Add(new Setter(TagProperty, tag));
                series.LegendItemStyle = itemLegendStyle;
            }
        }

        /// <summary>
        /// Inserting shifts every later series up by one, so all legend tags are rebuilt after the
        /// insert to keep them equal to positions.
        /// </summary>
        public void InsertAt(int index, FastLineSeries series, Color color)
        {
            ApplyStyle(series, color, index);
            this.Series.Insert(index, series);
            UpdateLegendTags();
        }

        /// <summary>
        /// The colour comes from the palette position of the slot; the count and the other indices
        /// stay the same, so no renumbering follows.
        /// </summary>
        public void ReplaceAt(int index, FastLineSeries series)
        {
            Color color = ColorTool.GetCustomPaletteColor(index);

            ApplyStyle(series, color, index);

            this.Series.RemoveAt(index);
            this.Series.Insert(index, series);
        }

        /// <summary>
        /// Walks Series in order, storing position i both in the series' Tag and in a fresh legend
        /// style's Tag; for example, after removing index 1 of three series, the former index 2
        /// becomes 1.
        /// </summary>
        private void UpdateLegendTags()
        {
            int i = 0;
            foreach (FastLineSeries s in this.Series)
            {
                s.Tag = i;

                Style itemLegendStyle = new Style() { BasedOn = (Style)this.Resources["ItemLegendStyle"] };
                itemLegendStyle.TargetType = typeof(LegendItem);
                itemLegendStyle.Setters.Add(new Setter(TagProperty, i));
                s.LegendItemStyle = itemLegendStyle;

                i++;
            }
        }

        /// <summary>
        /// Later series move down by one, so the tags are renumbered.
        /// </summary>
        public void RemoveAt(int index)
        {
            this.Series.RemoveAt(index);
            UpdateLegendTags();
        }

        /// <summary>
        /// Does nothing on an empty collection; removing the last series leaves the other indices
        /// unchanged, so no renumbering is needed.
        /// </summary>
        public void RemoveLast()
        {
            int index = this.Series.Count - 1;
            if (this.Series.Count > 0)
                this.Series.RemoveAt(index);
        }

        #endregion

        #region Save Chart

        /// <summary>
        /// The bitmap size is the RenderSize times scale, truncated to whole pixels (640.7 x 480.2
        /// at scale 1 gives 640 x 480), at 96 dpi in Pbgra32. FileMode.Create overwrites an
        /// existing file.
        /// </summary>
        public void SaveChartAsBitmap(string filepath)
        {
            double scale = 1;  //set this to whatever you want, 0.5 will render an image half the size of the control, 2.0 will be twice the size, etc.
            Chart control = this;
            double controlActualHeight = control.RenderSize.Height;
            double controlActualWidth = control.RenderSize.Width;
            double controlWidthScaled = controlActualWidth * scale;
            double controlHeightScaled = controlActualHeight * scale;

            RenderTargetBitmap bitmap = new RenderTargetBitmap(
             (int)controlWidthScaled,
             (int)controlHeightScaled,
              96,    //this value comes from the systemparameters usually
              96,    //this value comes from the systemparameters usually
              PixelFormats.Pbgra32);
            VisualBrush source = new VisualBrush(control);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            // The control is painted through a VisualBrush onto a rectangle starting at (0,0), so
            // the bitmap holds the control's own area, with the scale transform applied before
            // drawing.
            using (drawingContext)
            {
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                drawingContext.DrawRectangle(source, null, new Rect(new Point(0, 0), new Point(controlActualWidth, controlActualHeight)));
            }
            // Rendering happens after the using block has closed the drawing context, so the
            // recorded content is complete.
            bitmap.Render(drawingVisual);



            JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();
            jpegEncoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var fs = new FileStream(filepath, FileMode.Create))
            {
                jpegEncoder.Save(fs);
            }
        }

        /// <summary>
        /// The save label is collapsed while the bitmap is captured so it does not show in the
        /// image, then made visible again. ShowDialog returns a nullable bool, read here with
        /// Value.
        /// </summary>
        private void hyperlinkSaveChart_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "jpg file (*.jpg) | *.jpg";
            if (dialog.ShowDialog().Value)
            {
                Grid root = VisualTreeHelper.GetChild(this, 0) as Grid;
                Label labelSave = root.FindName("labelSave") as Label;
                labelSave.Visibility = Visibility.Collapsed;
                SaveChartAsBitmap(dialog.FileName);
                labelSave.Visibility = Visibility.Visible;
            }

        }

        #endregion

        #region Zoom via mouse events

        /// <summary>
        /// A double click resets the zoom and hides the rectangle. A right press returns at once
        /// and leaves panning to LocationContainer_MouseMove. Any other press starts a selection as
        /// a zero-size rectangle at the press point.
        /// </summary>
        private void LocationContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                _zoomIn = false;
                ResetZoom();
                if (_marchingAnts != null)
                    _marchingAnts.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    return;
                }
                _zoomIn = true;

                Grid chartRoot = VisualTreeHelper.GetChild(this, 0) as Grid;
                Grid root = chartRoot.FindName("LocationContainer") as Grid;
                Point point = e.GetPosition(root);


                // The adorner is attached to LocationContainer's adorner layer only once and stays
                // collapsed until it is first needed.
                if (_marchingAnts == null)
                {
                    _marchingAnts = new MarchingAntsAdorner(root);
                    _marchingAnts.Visibility = Visibility.Collapsed;
                    _adornerlayer = AdornerLayer.GetAdornerLayer(root);
                    _adornerlayer.Add(_marchingAnts);
                }

                _marchingAnts.Update(point, point);

                _marchingAnts.Visibility = Visibility.Visible;
                _dragStart = point;
            }
        }

        /// <summary>
        /// Converts both rectangle corners to axis values and picks the smaller value as Minimum
        /// and the larger as Maximum with CompareTo, so the drag direction does not matter. On a
        /// 0..100 axis over 500 px, dragging from x=300 to x=100 gives 60 and 20, so the range
        /// becomes 20..60. A corner whose value comes back null leaves that axis unchanged.
        /// </summary>
        private void Zoom(Point start, Point end)
        {
            Grid chartRoot = VisualTreeHelper.GetChild(this, 0) as Grid;
            Grid root = chartRoot.FindName("LocationContainer") as Grid;

            ICollection<IAxis> axes = this.ActualAxes;

            if (axes.Count > 1)
            {
                IAxis x = axes.Where(a => a.Orientation == AxisOrientation.X).FirstOrDefault();
                IAxis y = axes.Where(a => a.Orientation == AxisOrientation.Y).FirstOrDefault();

                IComparable xStart = GetHitValue(start.X, x);
                IComparable yStart = GetHitValue(root.ActualHeight - start.Y, y);
                IComparable xEnd = GetHitValue(end.X, x);
                IComparable yEnd = GetHitValue(root.ActualHeight - end.Y, y);

                if (x is NumericAxis)
                {
                    if (xStart != null && xEnd != null)
                        ((NumericAxis)x).Minimum = (double)(xStart.CompareTo(xEnd) < 0 ? xStart : xEnd);
                    if (xStart != null && xEnd != null)
                        ((NumericAxis)x).Maximum = (double)(xStart.CompareTo(xEnd) > 0 ? xStart : xEnd);
                }
                else if (x is DateTimeAxis)
                {
                    if (xStart != null && xEnd != null)
                        ((DateTimeAxis)x).Minimum = (DateTime)(xStart.CompareTo(xEnd) < 0 ? xStart : xEnd);
                    if (xStart != null && xEnd != null)
                        ((DateTimeAxis)x).Maximum = (DateTime)(xStart.CompareTo(xEnd) > 0 ? xStart : xEnd);
                }

                if (yStart != null && yEnd != null)
                    ((NumericAxis)y).Minimum = (double)(yStart.CompareTo(yEnd) < 0 ? yStart : yEnd);
                if (yStart != null && yEnd != null)
                    ((NumericAxis)y).Maximum = (double)(yStart.CompareTo(yEnd) > 0 ? yStart : yEnd);
            }
        }

        /// <summary>
        /// Grows the selection rectangle from the press point to the cursor while the left button
        /// is held.
        /// </summary>
        private void ChartRoot_MouseMove(object sender, MouseEventArgs e)
        {
            Grid chartRoot = VisualTreeHelper.GetChild(this, 0) as Grid;
            Grid root = chartRoot.FindName("LocationContainer") as Grid;
            Point point = e.GetPosition(root);

            if (e.LeftButton == MouseButtonState.Pressed && _marchingAnts != null)
            {
                Mouse.SetCursor(System.Windows.Input.Cursors.Cross);
                _marchingAnts.Update(_dragStart, point);
            }
        }

        /// <summary>
        /// Releasing at exactly the press point counts as a click, not a zoom. Otherwise the
        /// adorner's stored Start and End, not the release point, decide the new range, and the
        /// rectangle is hidden afterwards.
        /// </summary>
        private void ChartRoot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid chartRoot = VisualTreeHelper.GetChild(this, 0) as Grid;
            Grid root = chartRoot.FindName("LocationContainer") as Grid;
            Point point = e.GetPosition(root);

            if (_dragStart == point)
            {
                _zoomIn = false;
            }  

            if (_zoomIn)
            {
                Zoom(_marchingAnts.Start, _marchingAnts.End);
                _zoomIn = false;
            }

            if (_marchingAnts != null)
                _marchingAnts.Visibility = Visibility.Collapsed;

            Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
        }

        #endregion
    }
}
