// Stand-in for the WPF Toolkit's charting (System.Windows.Controls.DataVisualization.Toolkit): series
// keep their items, bindings and styles; none of them is drawn.
using System.Collections;
using System.Windows.Data;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public abstract class Series : Control
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Series));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    /// <summary>A series of items, each read through the independent and dependent value bindings.</summary>
    public abstract class DataPointSeries : Series
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataPointSeries));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Binding IndependentValueBinding { get; set; }

        public Binding DependentValueBinding { get; set; }

        public string IndependentValuePath
        {
            get { return IndependentValueBinding == null ? null : IndependentValueBinding.Path.Path; }
            // A null path still makes a new Binding here, unlike the toolkit, which sets the
            // binding to null.
            set { IndependentValueBinding = new Binding(value); }
        }

        public string DependentValuePath
        {
            get { return DependentValueBinding == null ? null : DependentValueBinding.Path.Path; }
            set { DependentValueBinding = new Binding(value); }
        }

        /// <summary>
        /// These three are plain properties here, whereas the toolkit makes them dependency
        /// properties, so bindings and style setters cannot target them.
        /// </summary>
        public TimeSpan TransitionDuration { get; set; }

        public Style DataPointStyle { get; set; }

        public Style LegendItemStyle { get; set; }
    }

    public class LineSeries : DataPointSeries
    {
    }

    public class AreaSeries : DataPointSeries
    {
    }

    public class ColumnSeries : DataPointSeries
    {
    }

    /// <summary>A series' entry in the legend.</summary>
    public class LegendItem : ContentControl
    {
    }

    public class LineDataPoint : Control
    {
    }

    public class AreaDataPoint : Control
    {
    }
}
