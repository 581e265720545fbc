/*
 * Builds date/value series, either randomly from the parameter text boxes or from a
 * comma-separated file, and adds each one to chart1 in a random color. Generation and file loading
 * both hand a list of date/value pairs to DisplaySeries, which draws it as a FastLineSeries or a
 * GappySeries according to the check boxes. Each run times itself into textBoxTiming. Density
 * labels show points per pixel of chart width and are refreshed when the chart resizes or the
 * value count changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Diagnostics;

namespace Pelvira.Charting
{
	/// <summary>
	/// Interaction logic for ChartSample.xaml
	/// </summary>
	public partial class ChartSample : UserControl
	{
		/// <summary>
		/// Shared across runs and used only for series colors; GenerateRandomSeries makes its own
		/// Random.
		/// </summary>
		private Random _rand = new Random();
		
		public ChartSample()
		{
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			DisplayRandomSeries();
		}

		private void DisplayRandomSeries()
		{
			StringBuilder timingText = new StringBuilder();
			System.Diagnostics.Stopwatch timer = new Stopwatch();
			timer.Start();
			timingText.AppendLine("Run started: " + DateTime.Now.ToLongTimeString());

			// Load parameters
			double percentNaN = Convert.ToDouble(textBoxNaN.Text);
			// Non-numeric or out-of-range text throws FormatException or OverflowException here,
			// which buttonRandomSeries_Click catches.
			int itemCount = Convert.ToInt32(textBoxValues.Text);
			int min = Convert.ToInt32(textBoxMin.Text);
			int max = Convert.ToInt32(textBoxMax.Text);

			// Generate a random series based on UI parameters
			var series = GenerateRandomSeries(itemCount, min, max, percentNaN);
			// The stopwatch keeps running, so this figure covers only generation, and the total
			// below also includes drawing.
			timingText.AppendLine("Point generation: ~" + timer.ElapsedMilliseconds.ToString() + "ms");

			// Generate a random color
			Color randomColor = Color.FromRgb((byte)_rand.Next(256), (byte)_rand.Next(256), (byte)_rand.Next(256));

			// Display the chosen series
			DisplaySeries("Random", series, randomColor);
			
			// Display total elapsed time and per-point time
			timer.Stop();
			// For example, 2000 ms over 1000 items gives "Total: 2s - 2ms/point".
			timingText.AppendLine("Total: " + (timer.ElapsedMilliseconds / 1000.0).ToString() + "s - " + 
				Math.Round(timer.ElapsedMilliseconds/(double)itemCount, 3) + "ms/point");
			
			textBoxTiming.Text = timingText.ToString();
		}
		
		private void buttonRandomSeries_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DisplayRandomSeries();
			}
			catch(Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentOutOfRangeException)
			{
				// a parameter is not a number, or the minimum is above the maximum
				MessageBox.Show(ex.Message);
			}
		}
		
		private void buttonLoadFile_Click(object sender, RoutedEventArgs e)
		{
			StringBuilder timingText = new StringBuilder();
			timingText.AppendLine("Run started: " + DateTime.Now.ToLongTimeString());
			
			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
			// ShowDialog returns a nullable bool, so only an explicit true counts and cancelling
			// skips loading.
			var result = dialog.ShowDialog();
			
			// Stays 0 when the dialog is cancelled, which suppresses the per-point figure and sets
			// the density to 0.
			int itemCount = 0;
			System.Diagnostics.Stopwatch timer = new Stopwatch();
			if(result == true)
			{
				timer.Start();
				string availableValuesFilename = dialog.FileName;
				var series = LoadSingleSeriesFromFile(availableValuesFilename);
				// Over one second the time is shown in seconds to one decimal, so 1530 ms becomes
				// "1.5s", while 800 ms stays "800ms".
				timingText.Append("File load: " +  (timer.ElapsedMilliseconds > 1000 ? Math.Round(timer.ElapsedMilliseconds / 1000.0, 1) + "s" : timer.ElapsedMilliseconds + "ms"));
				if(series.Count > 0)
					timingText.Append(" (" + series.Count +" points)");
				
				string name = Path.GetFileNameWithoutExtension(availableValuesFilename);
				
				// Create a random color
				Color randomColor = Color.FromRgb((byte)_rand.Next(256), (byte)_rand.Next(256), (byte)_rand.Next(256));
				
				DisplaySeries(name, series, randomColor);
				itemCount = series.Count;
			}
			timer.Stop();
			timingText.AppendLine();
			timingText.Append("Total: " + (timer.ElapsedMilliseconds / 1000.0).ToString() + "s");
			if(itemCount > 0)
				timingText.Append(" - " + Math.Round(timer.ElapsedMilliseconds/(double)itemCount, 3) + "ms/point");
			
			textBoxTiming.Text = timingText.ToString();
			
			// Update calculation of data density
			if(chart1.ActualWidth > 0)
				labelDensity.Content = Math.Round(itemCount / chart1.ActualWidth, 2);
		}
		
		/// <summary>
		/// Lines with fewer than two comma-separated fields are skipped, extra fields are ignored,
		/// and lines whose date or number fails to parse are dropped silently. An empty file gives
		/// an empty list.
		/// </summary>
		private List<KeyValuePair<DateTime, double>> LoadSingleSeriesFromFile(string filename)
		{
			var lines = System.IO.File.ReadAllLines(filename);
			List<KeyValuePair<DateTime, double>> series = new List<KeyValuePair<DateTime, double>>();			
			
			foreach(string line in lines)
			{
				var entries = line.Split(',');
				
				if(entries.Length > 1)
				{
					try
					{
						// Read first value of the line as a datetime and the second as a double
						DateTime dataDate = Convert.ToDateTime(entries[0]);
						double dataValue = Convert.ToDouble(entries[1]);
	
						// Add date with data to the collection
						series.Add(new KeyValuePair<DateTime, double>(dataDate, dataValue));
					}
					catch(Exception)
					{
					}
				}
			}

			return series;
		}
		
		/// <summary>
		/// Makes one point per day starting today, with about percentNaN percent of the values (0
		/// to 100) left as NaN gaps.
		/// </summary>
		private List<KeyValuePair<DateTime, double>> GenerateRandomSeries(double itemCount, int min, int max, double percentNaN)
		{
			// Generate some random data
			Random rand = new Random();
	
			// Create a new data collection
			List<KeyValuePair<DateTime, double>> series = new List<KeyValuePair<DateTime, double>>();
			
			// Add random data, one point per day starting today
			for(int i = 0; i < itemCount; i++)
			{
				DateTime dataDate = DateTime.Today.AddDays(i);
				double dataValue = Double.NaN;
				// NextDouble lies in [0,1), so with percentNaN 25 this passes about 75% of the
				// time; 0 never gives NaN and 100 always does.
				if(rand.NextDouble() >= (percentNaN / 100.0))
				{
					// Next(min, max) excludes max, so the value lies in [min, max) unless min
					// equals max. With min = max = 5, Next returns 5 and the fraction pushes the
					// value above 5, so it is clamped to 5. If min is greater than max, this
					// throws ArgumentOutOfRangeException.
					dataValue = rand.Next(min, max) + rand.NextDouble();
					if(dataValue > max) dataValue = max;
				}
						
				series.Add(new KeyValuePair<DateTime, double>(dataDate, dataValue));
			}
			return series;
		}
		
		private void DisplaySeries(string name, List<KeyValuePair<DateTime, double>> series, Color color)
		{
			Series seriesToAdd = null;
			// IsChecked is nullable; comparing with true treats an indeterminate box as unchecked.
			if(checkBoxUseNewTimeSeries.IsChecked == true)
			{
				seriesToAdd = new FastLineSeries();
				if(checkBoxEfficientCollection.IsChecked.Value)
				{
					// Copies the points into an AddRangeObservableCollection with a single
					// AddRange call instead of binding the plain list.
					var tempSeries = new AddRangeObservableCollection<KeyValuePair<DateTime, double>>();
					tempSeries.AddRange(series);
					(seriesToAdd as FastLineSeries).ItemsSource = tempSeries;
				}
				else	
					(seriesToAdd as FastLineSeries).ItemsSource = series;
				seriesToAdd.Title = name;
				chart1.AddSeries(seriesToAdd as FastLineSeries, color);
			}
			else
			{
				// KeyValuePair exposes Key and Value, so these paths bind the date as the X value
				// and the number as the Y value.
				seriesToAdd = new GappySeries 
				{ 
					IndependentValuePath = "Key", 
					DependentValuePath = "Value",
				};
				(seriesToAdd as GappySeries).TransitionDuration = checkBoxTransitionAnimation.IsChecked.Value ? new TimeSpan(0, 0, 0, 0, 500) : new TimeSpan(0);
				if(checkBoxEfficientCollection.IsChecked.Value)
				{
					var tempSeries = new AddRangeObservableCollection<KeyValuePair<DateTime, double>>();
					tempSeries.AddRange(series);
					(seriesToAdd as GappySeries).ItemsSource = tempSeries;
				}
				else	
					(seriesToAdd as GappySeries).ItemsSource = series;
				seriesToAdd.Title = name;
				chart1.AddSeries(seriesToAdd as GappySeries, color);
			}
			labelWidth.Content = chart1.ActualWidth;		
		}

		/// <summary>
		/// Density is values divided by width; for example, 1000 values on a 500 px chart show 2.
		/// This uses the text box count, not the last loaded file.
		/// </summary>
		private void chart1_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			labelWidth.Content = chart1.ActualWidth;
			int values;
			if(chart1.ActualWidth > 0 && int.TryParse(textBoxValues.Text, out values))
				labelDensity.Content = Math.Round(values / chart1.ActualWidth, 2);
		}

		/// <summary>
		/// Invalid text or a zero width leaves the density label unchanged.
		/// </summary>
		private void textBoxValues_TextChanged(object sender, TextChangedEventArgs e)
		{
			int values;
			if(chart1.ActualWidth > 0 && int.TryParse(textBoxValues.Text, out values))
				labelDensity.Content = Math.Round(values / chart1.ActualWidth, 2);
		}

		private void buttonClear_Click(object sender, RoutedEventArgs e)
		{
			chart1.Series.Clear();
		}
	}
}
