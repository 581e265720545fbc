namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// A line series for items whose values may be NaN (the sample's "% NaN"): where a value is NaN the
    /// line leaves a gap rather than joining across it. The callers set the value paths and the
    /// transition; drawing the line is the charting assembly's work (the stand-in in stubs/ draws nothing).
    /// </summary>
    public class GappySeries : LineSeries
    {
    }
}
