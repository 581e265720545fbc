namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// A line series of KeyValuePair&lt;DateTime, double&gt; items, plotting Key against Value,
    /// with no transition animation.
    /// </summary>
    public class FastLineSeries : LineSeries
    {
        public FastLineSeries()
        {
            IndependentValuePath = "Key";
            DependentValuePath = "Value";
            // With TimeSpan.Zero, new values show at once instead of animating from the old ones.
            TransitionDuration = TimeSpan.Zero;
        }
    }
}
