// Stand-in for the WPF Toolkit's charting (System.Windows.Controls.DataVisualization.Toolkit): it holds
// the chart's series and axes and draws nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization
{
    /// <summary>The list of a chart's series beside its plot area.</summary>
    public class Legend : ItemsControl
    {
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>A chart of series against axes; the series are its content.</summary>
    [ContentProperty("Series")]
    public class Chart : Control
    {
        private readonly Collection<Series> _series = new Collection<Series>();
        private readonly Collection<IAxis> _axes = new Collection<IAxis>();

        public Collection<Series> Series { get { return _series; } }

        /// <summary>
        /// In this stub Axes and ActualAxes are one collection, so an axis added to Axes is at once
        /// in ActualAxes. The toolkit's ActualAxes also lists axes that its series create.
        /// </summary>
        public Collection<IAxis> Axes { get { return _axes; } }

        /// <summary>The axes in use: here the ones that were declared.</summary>
        public ICollection<IAxis> ActualAxes { get { return _axes; } }
    }
}
