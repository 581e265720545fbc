using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows;
using System.Windows.Data;
namespace MelleTec.Classes
{
    /// <summary>
    /// Static helpers that feed time series to the chart controls, plus the plane geometry used to
    /// simplify lines.
    /// </summary>
    class ChartTools
    {
        
        /** Converts a time series to a chart series*/
        public static void TimeSeriesToChart(LineSeries lineSeries, TimeSeries series, Style style)
        {
            lineSeries.ItemsSource = series;
        }

        /** Converts a time series to multiple chart series still plotting again time*/
        public static void TimeSeriesToChart(Chart chart, TimeSeries series, Style style)
        {
            // Existing series are removed first, so repeated calls redraw rather than stack. Each
            // unbroken run of non-null values becomes its own LineSeries, so no line crosses a
            // gap. For example, 1, 2, null, null, 3 gives two series, [1, 2] and [3].
            chart.Series.Clear();
            //Create a new empty time series
            TimeSeries newSeries = new TimeSeries();
            

            //Run through the entire series
            foreach (KeyValuePair<DateTime, double?> entry in series)
            {
                //If the value was missing we start a new series
                if (entry.Value == null)
                {
                    //If there are values to plot We shuld add a new series first
                    if (newSeries.Count > 0)
                    {
                        LineSeries externalLineSeries;
                        externalLineSeries = new LineSeries
                        {
                            IndependentValueBinding = new Binding("Key"),
                            DependentValueBinding = new Binding("Value"),
                            ItemsSource = new TimeSeries(newSeries),
                            TransitionDuration = TimeSpan.Zero,
                            DataPointStyle = style
                        };
                        chart.Series.Add(externalLineSeries);

                   }
                    //Create a new empty time series
                    newSeries = new TimeSeries();
               }
                else
                {
                    newSeries.Add(entry.Key,entry.Value);
                }

                
            }
            //Add the last series
            if (newSeries.Count > 0)
            {
                LineSeries externalLineSeries;
                externalLineSeries = new LineSeries
                {
                    IndependentValueBinding = new Binding("Key"),
                    DependentValueBinding = new Binding("Value"),
                    ItemsSource = new TimeSeries(newSeries),
                    TransitionDuration = TimeSpan.Zero,
                    DataPointStyle = style
                };
                chart.Series.Add(externalLineSeries);

            }
           
        }

        /** Converts a time series into a list of points, by using the index of the series for the x value */
        public static List<Point> TimeSeriesToPoint(TimeSeries ts)
        {
            List<Point> p = new List<Point>();
            // X is the position in the series (0, 1, 2, ...), not the date, so uneven date spacing
            // is not reflected.
            double counter = 0;
            foreach (KeyValuePair<DateTime, double?> entry in ts)
            {
                // Every value must be non-null, because reading .Value of a null double? throws
                // InvalidOperationException.
                p.Add(new Point(counter, entry.Value.Value));
                counter = counter + 1;
            }
            return p;
        }

        /// <summary>
        /// Keeps both ends and drops each interior point lying exactly on the line through its two
        /// original neighbours. For example, (0,0), (1,1), (2,2), (3,5) gives (0,0), (2,2), (3,5).
        /// The test is exact, so rounding error keeps a point.
        /// </summary>
        public static List<Point> RemoveLinearity(List<Point> list)
        {
            List<Point> triangulationFilter = new List<Point>();
            for (int i = 0; i < list.Count; i++)
            {
                if (i == 0 || i == list.Count - 1)
                {
                    triangulationFilter.Add(list[i]);
                }
                else
                {
                    Point p1 = list[i - 1];
                    Point p2 = list[i + 1];
                    Point p = list[i];
                    if (PerpendicularDistance(p, p1, p2) != 0)
                        triangulationFilter.Add(p);
                }
            }
            return triangulationFilter;
        }

        /** Implementation of the Douglas Peucker algoritm*/ 
        public static List<Point> DouglasPeuckerReduction(List<Point> list, double epsilon)
        {
            // Fewer than three points leave nothing to drop, so the same list instance (or null)
            // comes back.
            if (list == null || list.Count < 3)
                return list;

            Point begin = list[0];
            Point end = list[list.Count - 1];

            //Find the largest perpendicular distance
            double dMax = 0;
            int index = 0;
            for (int i = 1; i < list.Count - 1; i++)
            {
                Point p = list[i];
                double d = PerpendicularDistance(p, begin, end);
                if (d > dMax)
                {
                    index = i;
                    dMax = d;
                }
            }

            // The dMax != 0 test stops endless recursion when epsilon is zero or negative and all
            // points are collinear. In that case index stays 0, and the second range would be the
            // whole list again.
            if (dMax >= epsilon && dMax != 0)
            {
                // Both halves include the farthest point, list[index].
                List<Point> recResults1 = DouglasPeuckerReduction(list.GetRange(0, index + 1), epsilon);
                List<Point> recResults2 = DouglasPeuckerReduction(list.GetRange(index, list.Count - index), epsilon);

                List<Point> filteredList = new List<Point>();
                filteredList.AddRange(recResults1.Take(recResults1.Count - 1)); //the farthest point starts recResults2
                filteredList.AddRange(recResults2);
                return filteredList;
            }
            else
            {
                return new List<Point> { begin, end };
            }
        }

        /** Returns the slope of the line going though the two given points */
        public static double Slope(Point p1, Point p2)
        {
            if (p2.X == p1.X)
                return Double.NaN;
            return (p2.Y - p1.Y) / (p2.X - p1.X);
        }
        /** Returns the intersection of the line through p1 and p2 with the y-axis */
        public static double LineOrigin(Point p1, Point p2)
        {
            double slope = Slope(p1, p2);
            if (Double.IsNaN(slope))
                return Double.NaN;
            return p1.Y - slope * p1.X;
        }
        /** Return the equation of the line going though the two given points in text form*/
        public static String LineEquation(Point p1, Point p2)
        {
            double slope = Slope(p1, p2);
            double I = LineOrigin(p1, p2);
            return "y = " + slope + " x + " + I;
        }


        /** Return the perpendicular distance between the point p and the line p1p2 */
        public static double PerpendicularDistance(Point p, Point p1, Point p2)
        { 
            double T = Area(p, p1, p2);
            double b = Length(p1, p2);
            // Twice the triangle area over the base is the height over p1p2. Coincident p1 and p2
            // give NaN or infinity.
            return 2 * T / b;
        }

        /** Returns the determinant of the three points */
        public static double Determinant(Point a, Point b, Point c)
        {
            return a.X * (b.Y - c.Y) - b.X * (a.Y - c.Y) + c.X * (a.Y - b.Y);
        }

        public static bool IsColinear(Point a, Point b, Point c)
        {
            return Determinant(a, b, c) == 0;
        }

        /** Returns the area of the triangle given by the three points */
        public static double Area(Point a, Point b, Point c)
        {
            // Shoelace formula. For (0,0), (2,0), (0,2) the sum is -4, so the area is 2.
            return Math.Abs(b.X * a.Y - a.X * b.Y + (c.X * b.Y - b.X * c.Y) + (a.X * c.Y - c.X * a.Y)) / 2;
        }
        public static double SquareLength(Point a, Point b)
        {
            return Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2);
        }
        /** Returns the length of the segment given by the two input points*/
        public static double Length(Point a, Point b)
        {
            return Math.Pow(SquareLength(a, b), 0.5);
        }

        /** Returns the julian day for a given date and time */
        public static double GetJulianDay(DateTime date)
        {
            //Using formulars from http://en.wikipedia.org/wiki/Julian_day

            int a = (14 - date.Month) / 12;
            // a is 1 for January and February and 0 otherwise, so years count from March and the
            // leap day falls last. This relies on integer division.
            int y = date.Year + 4800 - a;
            int m = date.Month + 12 * a - 3;
            int jdn = date.Day + (153 * m + 2) / 5 + 365 * y + y / 4 - y / 100 - 32045;
            // Subtracting 2440587.5 gives days since 1970-01-01 00:00, so 1970-01-02 12:00 gives
            // 1.5. Milliseconds and date.Kind are ignored.
            return jdn - 2440587.5 + (date.Hour - 12) / 24.0 + date.Minute / 1440.0 + date.Second / 86400.0;
        }
    }
}
