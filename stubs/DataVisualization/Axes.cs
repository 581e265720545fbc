// Stand-in for the WPF Toolkit's charting (System.Windows.Controls.DataVisualization.Toolkit): axes keep
// their orientation, title and bounds; a position maps to a value across the length the axis was laid
// out over, which is none while nothing is drawn.
namespace System.Windows.Controls.DataVisualization
{
    public enum Unit
    {
        Pixels
    }

    /// <summary>A length in a unit.</summary>
    public struct UnitValue
    {
        public UnitValue(double value, Unit unit)
            : this()
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; private set; }

        public Unit Unit { get; private set; }
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        X,
        Y
    }

    public interface IAxis
    {
        AxisOrientation Orientation { get; }
    }

    public interface IRangeAxis : IAxis
    {
        /// <summary>The value at a position from the axis' start, or null where the axis has no range or length.</summary>
        IComparable GetValueAtPosition(UnitValue position);
    }

    public abstract class DisplayAxis : Control, IAxis
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(DisplayAxis));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public AxisOrientation Orientation { get; set; }

        /// <summary>The share of the axis' length that a position in pixels lies at, or null where it has no length.</summary>
        protected double? ShareOfLength(UnitValue position)
        {
            double length = Orientation == AxisOrientation.X ? ActualWidth : ActualHeight;
            return length > 0 ? position.Value / length : (double?)null;
        }
    }

    public abstract class NumericAxis : DisplayAxis, IRangeAxis
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public double? ActualMinimum { get { return Minimum; } }

        public double? ActualMaximum { get { return Maximum; } }

        public IComparable GetValueAtPosition(UnitValue position)
        {
            return ActualMinimum + ShareOfLength(position) * (ActualMaximum - ActualMinimum);
        }
    }

    public class LinearAxis : NumericAxis
    {
    }

    public class DateTimeAxis : DisplayAxis, IRangeAxis
    {
        public DateTime? Minimum { get; set; }

        public DateTime? Maximum { get; set; }

        public DateTime? ActualMinimum { get { return Minimum; } }

        public DateTime? ActualMaximum { get { return Maximum; } }

        public IComparable GetValueAtPosition(UnitValue position)
        {
            double? share = ShareOfLength(position);
            if (ActualMinimum == null || ActualMaximum == null || share == null)
                return null;
            return ActualMinimum.Value.AddTicks((long)(share.Value * (ActualMaximum.Value - ActualMinimum.Value).Ticks));
        }
    }
}
