using System.Windows.Media;

namespace MelleTec.Classes
{
    /// <summary>
    /// A loaded series with what the program derives from it: the series as loaded (RawTS), as
    /// charted (ChartTS), as trimmed and gap-filled for the analysis (CleanedTS) and its gaps.
    /// </summary>
    public class TimeSeriesData
    {
        public string Name { get; set; }
        public TimeSeries RawTS { get; set; }
        public TimeSeries CleanedTS { get; set; }
        public TimeSeries ChartTS { get; set; }
        public TimeSeries GapsTS { get; set; }
        public double GapNum { get; set; }
        public double GapPercent { get; set; }
        public bool IsReference { get; set; }
        public bool IsTest { get; set; }
        public bool IsVisible { get; set; }
        public SolidColorBrush Color { get; set; }

        /// <summary>An empty placeholder, with no series.</summary>
        public TimeSeriesData()
        {
        }

        public TimeSeriesData(TimeSeries ts, bool isReference, bool isTest, Color color)
        {
            Name = ts.Name;
            RawTS = ts;
            IsReference = isReference;
            IsTest = isTest;
            IsVisible = true;
            Color = new SolidColorBrush(color);
        }

        /// <summary>
        /// Shallow copy: the clone shares this instance's TimeSeries objects and brush.
        /// </summary>
        public TimeSeriesData Clone()
        {
            return (TimeSeriesData)MemberwiseClone();
        }

        /// <summary>
        /// Rescale the series by the change of units (new units over old) and chart it as entered:
        /// totals (unitsTot) or rates alike, the chart's axis title tells which.
        /// </summary>
        public void UpdateChartTimeSeries(double scaleFactor, bool unitsTot)
        {
            // The scaled copy replaces RawTS, so successive calls compound: factors 2 then 3 leave
            // the series at six times its loaded values. ChartTS always ends as the same object as
            // RawTS.
            if (scaleFactor != 1)
                RawTS = RawTS.Clone().ScaleChange(scaleFactor);
            ChartTS = RawTS;
        }
    }
}
