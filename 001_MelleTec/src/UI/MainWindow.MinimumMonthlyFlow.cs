/*
 * Recomputes the minimum monthly flow each time one of the seven component sliders or the master
 * slider changes, and seeds the default design flows from the reference record.
 * CalculateMinMonthlyFlow combines the twelve-value results of the component metrics with an
 * optional periodic flood and stores the result in Project. It then converts the values from the
 * entry units to the reporting units and pushes them into two chart series that are bound once and
 * updated in place. Annual volumes, scores and axis limits follow from that result.
 * SetDefaultDesignFlows derives per-month slider ranges and starting values from the reference
 * monthly statistics, then refreshes the periodic flood extra, the labels and the chart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using MelleTec.Classes;
namespace MelleTec.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {        

		#region Minimum Monthly Flow

		/// <summary>
		/// Does nothing while the reference has no cleaned series, so the labels and chart keep
		/// their last values. Each component list holds twelve values, and the code treats index i
		/// as calendar month i+1.
		/// </summary>
		private void CalculateMinMonthlyFlow()
		{
			
			if (Project.Reference.CleanedTS != null)
			{
				//Calculate PVL Monthly
				List<double> compPVL = new List<double>(MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowPVL(Project.Reference.CleanedTS, Project.PVLrange, Project.SetPVL, Project.DrySeasonLength, Project.StartMonth));
				//Calculate PLF 3rd lowest Day
				List<double> compPLF = new List<double>(MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowPLF(Project.Reference.CleanedTS, Project.LowerRange, Project.SetPLF));
				//Calculate LMF lowest Month
				List<double> compLMF = new List<double>(MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowLMF(Project.Reference.CleanedTS, Project.LowerRange, Project.SetLMF, Project.StartMonth));
				//Calculate HMF Highest Month
				List<double> compHMF = new List<double>(MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowHMF(Project.Reference.CleanedTS, Project.LowerRange, Project.SetHMF));
				//Calculate LFV lowwest moving total over 7 days
				List<double> compLFV = new List<double>(MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowHFVLFV(Project.Reference.CleanedTS, Project.LowerRange, Project.SetLFV, Project.StartMonth, Project.DrySeasonLength));
				//Calculate HFV highest moving total over 3 days
				//HFV Needs to be calculated start date is adjusted to be the month following the end of the low flow season
                int HFVStartMonth = Project.StartMonth + Project.DrySeasonLength;
                // Wraps the month into 1..12: a start month of 10 with a dry season of 5 gives 15,
                // which becomes 3 (March). HFV then covers the remaining 12 - 5 = 7 months.
                if (HFVStartMonth>12)
                    HFVStartMonth -= 12;
				List<double> compHFV = new List<double>(MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowHFVLFV(Project.Reference.CleanedTS, Project.LowerRange, Project.SetHFV, HFVStartMonth, 12-Project.DrySeasonLength));
				//Calculate FFI flood over leading monthss on MLF
				int FFIMaxYears = (MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowFFIyears(Project.FFIYrs, Project.SetFFI));
				// The flood stays 0 unless MinMonthlyFlowFFIyears returns a non-zero year count.
				double FFIFlood = 0;
				if (FFIMaxYears != 0 )
					FFIFlood = MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowFFIflood(Project.Reference.CleanedTS, Project.StartMonth, Project.FFIrange);

				// This merged list is the value that is charted and reported; the component lists
				// are passed on again below to build the time series.
				List<double> minMonthlyFlow = new List<double>(MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowNoFFI(compHMF, compLMF, compLFV, compHFV, compPVL, compPLF));
				double FFIFloodExtra = 0;
                // Only the part of the flood above the largest monthly minimum is kept as extra: a
                // flood of 50 against a largest minimum of 30 gives 20. A flood below the largest
                // minimum leaves the extra at 0.
                if (FFIFlood >= minMonthlyFlow.Max())
					FFIFloodExtra = FFIFlood - minMonthlyFlow.Max();

				// Two series are built from the same components: one over the cleaned record, used
				// for scoring and volumes, and one over the chart record, which the
				// simple-estimate link copies into the catalogue.
				Project.MinMonthlyFlowTS = MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowGetTS(compHMF, compLMF, compLFV, compHFV, compPVL, compPLF, Project.FFIYrs, FFIMaxYears, FFIFlood, Project.Reference.CleanedTS);
				Project.MinMonthlyFlowTSFullRecord = MelleTec.Classes.ZENNODORMetrics.MinMonthlyFlowGetTS(compHMF, compLMF, compLFV, compHFV, compPVL, compPLF, Project.FFIYrs, FFIMaxYears, FFIFlood, Project.Reference.ChartTS);

				// Must run after MinMonthlyFlowTS is assigned, because the scoring reads that
				// series.
				Project.MinScore = CalcIFDforMinFlow(FFIMaxYears);
				labelZENNODORMinScore.Content = Project.MinScore;

				//conversion based on files being entered and reported as
				if (!Project.UnitsTot && Project.ReportFlowAsTotal)
				{ 
					//need to convert files to report as
					for (int i = 0; i < minMonthlyFlow.Count; i++)
						minMonthlyFlow[i] = ConvertMonthlyRatetoTot(minMonthlyFlow[i], i + 1);
						
					// The month is looked up again after conversion because the converted values
					// can change which month is largest. The extra flood is then converted with
					// that month's seconds. For example, 10 m3/s in January becomes 2.6784E7 m3.
					int index = minMonthlyFlow.IndexOf(minMonthlyFlow.Max()) + 1;
					FFIFloodExtra = ConvertMonthlyRatetoTot(FFIFloodExtra, index);
				}
				// At most one of these two conversions runs. When the entry units and the
				// reporting units match, the values pass through unchanged.
				if (Project.UnitsTot && !Project.ReportFlowAsTotal)
				{
					//need to convert files to report as
					for (int i = 0; i < minMonthlyFlow.Count; i++)
						minMonthlyFlow[i] = ConvertMonthlyTottoRate(minMonthlyFlow[i], i + 1);
					
					int index = minMonthlyFlow.IndexOf(minMonthlyFlow.Max()) + 1;
					FFIFloodExtra = ConvertMonthlyTottoRate(FFIFloodExtra, index);
				}
				//generate chart data if empty
				List<ObservableCollection<KeyValuePair<string, double>>> resultData = new List<ObservableCollection<KeyValuePair<string, double>>>();
				// The two collections are created and bound to the chart only on the first call.
				// Later calls replace their items by index, so the bound chart follows without
				// being re-bound.
				if (_minMonthlyFlowResult == null)
				{
					_minMonthlyFlowResult = new ObservableCollection<KeyValuePair<string, double>>();
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"), Math.Round(minMonthlyFlow[0],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"), Math.Round(minMonthlyFlow[1],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortMarch"), Math.Round(minMonthlyFlow[2],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortApril"), Math.Round(minMonthlyFlow[3],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string,double>(GetTranslation("lngShortMay"),Math.Round(minMonthlyFlow[4],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJune"), Math.Round(minMonthlyFlow[5],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortJuly"), Math.Round(minMonthlyFlow[6],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortAugust"), Math.Round(minMonthlyFlow[7],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"), Math.Round(minMonthlyFlow[8],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortOctober"), Math.Round(minMonthlyFlow[9],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortNovember"), Math.Round(minMonthlyFlow[10],4)));
					_minMonthlyFlowResult.Add(new KeyValuePair<string, double>(GetTranslation("lngShortDecember"), Math.Round(minMonthlyFlow[11],4)));

					// The flood series gets one zero entry per month, using the same month labels,
					// so both series have matching categories.
					_minMonthlyFlowFFI = new ObservableCollection<KeyValuePair<string, double>>();
					foreach (KeyValuePair<string, double> item in _minMonthlyFlowResult)
					{
						_minMonthlyFlowFFI.Add(new KeyValuePair<string, double>(item.Key, 0));
					}

					resultData.Add(_minMonthlyFlowFFI);
					resultData.Add(_minMonthlyFlowResult);

					barChartMinMonthlyFlow.DataContext = resultData;
				}
				// The stored list is in the reporting units, after conversion.
				// hyperlinkMFMimicTS_Click relies on this when it converts the values back.
				Project.MinMonthlyFlow = minMonthlyFlow;
				// Runs before the chart items are replaced, so the axis limits already fit the new
				// values and the flood extra.
				UpdateMinFlowChartYAxis(minMonthlyFlow,FFIFloodExtra);

				_minMonthlyFlowResult[0] = new KeyValuePair<string, double>(GetTranslation("lngShortJanuary"), Math.Round(minMonthlyFlow[0],4));
				_minMonthlyFlowResult[1] = new KeyValuePair<string, double>(GetTranslation("lngShortFebruary"), Math.Round(minMonthlyFlow[1],4));
				_minMonthlyFlowResult[2] = new KeyValuePair<string, double>(GetTranslation("lngShortMarch"), Math.Round(minMonthlyFlow[2],4));
				_minMonthlyFlowResult[3] = new KeyValuePair<string, double>(GetTranslation("lngShortApril"), Math.Round(minMonthlyFlow[3],4));
				_minMonthlyFlowResult[4] = new KeyValuePair<string, double>(GetTranslation("lngShortMay"), Math.Round(minMonthlyFlow[4],4));
				_minMonthlyFlowResult[5] = new KeyValuePair<string, double>(GetTranslation("lngShortJune"), Math.Round(minMonthlyFlow[5],4));
				_minMonthlyFlowResult[6] = new KeyValuePair<string, double>(GetTranslation("lngShortJuly"), Math.Round(minMonthlyFlow[6],4));
				_minMonthlyFlowResult[7] = new KeyValuePair<string, double>(GetTranslation("lngShortAugust"), Math.Round(minMonthlyFlow[7],4));
				_minMonthlyFlowResult[8] = new KeyValuePair<string, double>(GetTranslation("lngShortSeptember"), Math.Round(minMonthlyFlow[8],4));
				_minMonthlyFlowResult[9] = new KeyValuePair<string, double>(GetTranslation("lngShortOctober"), Math.Round(minMonthlyFlow[9],4));
				_minMonthlyFlowResult[10] = new KeyValuePair<string, double>(GetTranslation("lngShortNovember"), Math.Round(minMonthlyFlow[10],4));
				_minMonthlyFlowResult[11] = new KeyValuePair<string, double>(GetTranslation("lngShortDecember"), Math.Round(minMonthlyFlow[11],4));

				double max = minMonthlyFlow.Max();
				// IndexOf returns the first match, so when several months share the largest value,
				// only the earliest of them carries the flood extra.
				int maxIndex = minMonthlyFlow.IndexOf(max);

				for (int i = 0; i < 12; i++)
				{
					_minMonthlyFlowFFI[i] = new KeyValuePair<string, double>(_minMonthlyFlowResult[i].Key, (i == maxIndex ? FFIFloodExtra : 0));
				}
				// Reads Project.MinMonthlyFlowTS, so it has to follow the assignment above.
				UpdateMinVolumes();

				labelFFIMaxYears.Content = FFIMaxYears;
				labelFFIFlood.Content = FFIFloodExtra;
			}
		}

		/// <summary>
		/// Month is 1-based; a value outside 1..12 throws on the list index. The table holds
		/// seconds per month: 31 days are 2,678,400 s, 30 days are 2,592,000 s, and February uses
		/// 28.25 days (2,440,800 s). A rate is multiplied by its month's seconds to give a monthly
		/// total.
		/// </summary>
		private double ConvertMonthlyRatetoTot(double Flowm3s, int Month)
		{
			List<double> SecondsPerMonth = new List<double>() { 2.6784E6, 2.4408E6, 2.6784E6, 2.592E6, 2.6784E6, 2.592E6, 2.6784E6, 2.6784E6, 2.592E6, 2.6784E6, 2.592E6, 2.6784E6 };
			return SecondsPerMonth[Month - 1] * Flowm3s;
		}

		/// <summary>
		/// Inverse of ConvertMonthlyRatetoTot, using the same seconds table. A monthly total is
		/// divided by the month's seconds, so 2.592E6 m3 in April becomes 1 m3/s.
		/// </summary>
		private double ConvertMonthlyTottoRate(double Flowm3, int Month)
		{
			List<double> SecondsPerMonth = new List<double>();
			SecondsPerMonth.Add(2.6784E6);
			SecondsPerMonth.Add(2.4408E6);
			SecondsPerMonth.Add(2.6784E6);
			SecondsPerMonth.Add(2.592E6);
			SecondsPerMonth.Add(2.6784E6);
			SecondsPerMonth.Add(2.592E6);
			SecondsPerMonth.Add(2.6784E6);
			SecondsPerMonth.Add(2.6784E6);
			SecondsPerMonth.Add(2.592E6);
			SecondsPerMonth.Add(2.6784E6);
			SecondsPerMonth.Add(2.592E6);
			SecondsPerMonth.Add(2.6784E6);
			return Flowm3 / SecondsPerMonth[Month - 1];
		}

		/// <summary>
		/// Scores the cleaned reference against the minimum-flow series. Each label shows the
		/// lowest value of its metric. The lowest overall score is returned, and .Value requires at
		/// least one non-null score.
		/// </summary>
		private double CalcIFDforMinFlow(int FFIMaxYears)
		{
			ZENNODORMetrics metrics = Project.CalculateZENNODORScores(Project.Reference.CleanedTS, Project.MinMonthlyFlowTS);
			if (FFIMaxYears == 0) FFIMaxYears = Project.FFIYrs * 2;
			labelScorePHF.Content = metrics.PHF.Values.Min();
			labelScorePLF.Content = metrics.PLF.Values.Min();
			labelScoreSFS.Content = metrics.SFS.Values.Min();
			labelScoreFFI.Content = metrics.FFI.Values.Min();
			labelScorePVL.Content = metrics.PVL.Values.Min();
			labelScoreHFV.Content = metrics.HFV.Values.Min();
			labelScoreLFV.Content = metrics.LFV.Values.Min();
			labelScoreHMF.Content = metrics.HMF.Values.Min();
			labelScoreLMF.Content = metrics.LMF.Values.Min();
			return metrics.ZENNODOR.Values.Min().Value;

		}

		/// <summary>
		/// Gives the average annual volume of the minimum flow and its percentage of the
		/// reference's average annual volume. Both series are first brought to monthly totals, so
		/// the annual sums are volumes. MinAvgFlow always ends up as an average rate, whichever
		/// branch runs.
		/// </summary>
		private void UpdateMinVolumes()
		{
			//ensure everything is in m3 and seconds not days for calcluation
			TimeSeries locTSmin = new TimeSeries();
			TimeSeries locTSannuall = new TimeSeries();
			TimeSeries locTSTot = new TimeSeries();
			
			locTSmin = Project.MinMonthlyFlowTS.Clone();
			
			if (!Project.UnitsTot) //units entered as avg flow rate (m3/s)
			{ 
				//covert to total since annual totals normally reported as such
				locTSTot = Project.Reference.CleanedTS.ConvertMonthlyAvgToTot();
				locTSannuall = locTSmin.ConvertMonthlyAvgToTot();

				//calc average
				Project.MinAvgFlow = locTSmin.Average();
			}
			else //units entered as total monthly volume (m3)
			{ 
				//need to convert annual total to m3 to calc minimum annual volume
				locTSTot = Project.Reference.CleanedTS.Clone();
				locTSannuall = locTSmin.Clone();

				//calc average
				Project.MinAvgFlow = locTSmin.ConvertMonthlyTotToAvg().Average();
				
			}
			//calc annual volume full period
            locTSTot = locTSTot.SeasonTotalsTS(Project.Reference.CleanedTS.GetKey(0).Month, 12);
            locTSannuall = locTSannuall.SeasonTotalsTS(Project.Reference.CleanedTS.GetKey(0).Month, 12);
			double AvgAnnTot = locTSTot.Average();
			double MinFlowvol = locTSannuall.Average();
            Project.MinAnnPercent = (MinFlowvol / AvgAnnTot) * 100;
            Project.MinAnnVol = MinFlowvol;

			labelMinVolume.Content = Project.MinAnnVol;
			labelMinPercent.Content = Project.MinAnnPercent;
			labelMFAvgFlow.Content = Project.MinAvgFlow;
		}

		/// <summary>
		/// The axis top starts at the median of the maximum monthly flows. It is raised to the
		/// largest minimum if that is higher, and the flood extra is added on top so the stacked
		/// bar fits. For example, a median of 40 and a largest minimum of 55 with an extra of 20
		/// give a maximum of 75.
		/// </summary>
		private void UpdateMinFlowChartYAxis(List<double> minMonthlyFlow, double FFIFloodExtra)
		{
			TimeSeries locTSTot = new TimeSeries(Project.Reference.CleanedTS.MaxMonthlyflows(Project.StartMonth));
			double maxvalue = locTSTot.Percentile(50).Value;
			if (!Project.ReportFlowAsTotal && Project.UnitsTot)
			{//convert m3 to m3s
				// Unlike the per-month tables, this conversion uses a flat 30-day month (2,592,000
				// s).
				maxvalue = maxvalue / (86400 * 30);
			}
			if (Project.ReportFlowAsTotal && !Project.UnitsTot)
			{//convert m3s to m3
				maxvalue = maxvalue * (86400 * 30);
			}
			if (maxvalue < minMonthlyFlow.Max()) //check if max passes min enterd
				maxvalue = minMonthlyFlow.Max();

			YAxisMinFlow.Maximum = maxvalue + FFIFloodExtra;

			//ensure minimum monthly flow passes negative values or set to zero if not
			if (minMonthlyFlow.Min() < 0)
				YAxisMinFlow.Minimum = minMonthlyFlow.Min();
			else
				YAxisMinFlow.Minimum = 0;
			//Get correct Y axis title
			if (Project.LevelData)
				YAxisMinFlow.Title = GetTranslation("lngLevel");
			else
			{
				if (!Project.ReportFlowAsTotal)
					YAxisMinFlow.Title = GetTranslation("lngAverageFlowRate");
				else
					YAxisMinFlow.Title = GetTranslation("lngTotalMonthlyFlowM3");
			}
				
		}

		/// <summary>
		/// Fits the time-series chart's X axis to the widest span across the reference and test
		/// chart series. If only one of them exists, both lists come from it. The first and last
		/// keys are taken as the earliest and latest dates, so the keys must be in date order, and
		/// at least one series must exist and be non-empty.
		/// </summary>
		private void UpdateChartXAxis()
		{
			DateTime minKey = new DateTime();
			DateTime maxKey = new DateTime();
			List<DateTime> ChartTSdate = new List<DateTime>();
			if (Project.Reference.ChartTS != null)
				ChartTSdate = Project.Reference.ChartTS.Keys.ToList<DateTime>();
			else
				if (Project.Test.ChartTS != null)
					ChartTSdate = Project.Test.ChartTS.Keys.ToList<DateTime>();
			List<DateTime> CleanTSdate = new List<DateTime>();
			if (Project.Test.ChartTS == null)
				CleanTSdate = Project.Reference.ChartTS.Keys.ToList<DateTime>();
			else
				CleanTSdate = Project.Test.ChartTS.Keys.ToList<DateTime>();
			minKey = ChartTSdate[0];
			if (CleanTSdate[0] < minKey)
				minKey = CleanTSdate[0];
			maxKey = ChartTSdate[ChartTSdate.Count - 1];
			if (CleanTSdate[CleanTSdate.Count - 1] > maxKey)
				maxKey = CleanTSdate[CleanTSdate.Count - 1];
			timeSeriesChart1.AxisX.Minimum = minKey;
			timeSeriesChart1.AxisX.Maximum = maxKey;
		}

        /// <summary>
        /// The slider handlers share one pattern: ignore changes until the window is loaded, store
        /// the value in Project, show it, and recalculate unless the master slider is driving the
        /// change.
        /// </summary>
        private void sliderHFV_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                Project.SetHFV = sliderHFV.Value;
                labelHFV.Content = Project.SetHFV.ToString();
                if (!MinSliderMasterControlchange)
                CalculateMinMonthlyFlow();
            }
        }

        private void sliderLFV_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                Project.SetLFV = sliderLFV.Value;
                labelLFV.Content = Project.SetLFV.ToString();
                if (!MinSliderMasterControlchange)
                CalculateMinMonthlyFlow();
            }
        }

        private void sliderPLF_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                Project.SetPLF = sliderPLF.Value;
                labelPLF.Content = Project.SetPLF.ToString();
                if (!MinSliderMasterControlchange)
                CalculateMinMonthlyFlow();
            }
        }

        private void sliderPVL_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                Project.SetPVL = sliderPVL.Value;
                labelPVL.Content = Project.SetPVL.ToString();
                if (!MinSliderMasterControlchange)
                CalculateMinMonthlyFlow();
            }
        }

        private void sliderHMF_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                Project.SetHMF = sliderHMF.Value;
                labelHMF.Content = Project.SetHMF.ToString();
                if (!MinSliderMasterControlchange)
                 CalculateMinMonthlyFlow();
            }
        }
        private void sliderLMF_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                Project.SetLMF = sliderLMF.Value;
                labelLMF.Content = Project.SetLMF.ToString();
                if (!MinSliderMasterControlchange)
                 CalculateMinMonthlyFlow();
            }
        }
        private void sliderFFI_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                Project.SetFFI = sliderFFI.Value;
                labelFFI.Content = Project.SetFFI.ToString();
             if (!MinSliderMasterControlchange)
                CalculateMinMonthlyFlow();
            }
        }

        /// <summary>
        /// The flag suppresses the seven recalculations that the assignments below would trigger.
        /// It is cleared before a single recalculation runs, and without it each slider change
        /// would redo the whole pipeline.
        /// </summary>
        private void sliderMaster_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isloaded)
            {
                MinSliderMasterControlchange = true;
                sliderHFV.Value = sliderMaster.Value;
                sliderLFV.Value = sliderMaster.Value;
                sliderPLF.Value = sliderMaster.Value;
                sliderPVL.Value = sliderMaster.Value;
                sliderHMF.Value = sliderMaster.Value;
                sliderLMF.Value = sliderMaster.Value;
                sliderFFI.Value = sliderMaster.Value;
                labelAdjustAll.Content = sliderMaster.Value;
                MinSliderMasterControlchange = false;
                CalculateMinMonthlyFlow();
            }
        }

		/// <summary>
		/// The counter makes each added series name unique within the session.
		/// </summary>
		private void hyperlinkMFSimpleTS_Click(object sender, RoutedEventArgs e)
		{
			//add computed simple estimate to data catalogue
			MinMonthlySimpleCounter++;
			TimeSeries locTS = Project.MinMonthlyFlowTSFullRecord.Clone();
			locTS.Name = GetTranslation("lngMinMonthlySimple") + MinMonthlySimpleCounter;
			NewDataLoaded(locTS, false, false);

		}

		/// <summary>
		/// Project.MinMonthlyFlow is stored in the reporting units, so this converts it back to the
		/// units the data were entered in before building the synthetic series. Exactly one of the
		/// three branches runs, because together they cover all four unit combinations.
		/// </summary>
		private void hyperlinkMFMimicTS_Click(object sender, RoutedEventArgs e) 
		{
			//add synthetic period to data catalogue
			MinMonthlySyntheticCounter++;
			List<double> monthRate = new List<double>();
			if (!Project.ReportFlowAsTotal && Project.UnitsTot)
			{//render values as m3
				for (int i = 0; i < Project.MinMonthlyFlow.Count; i++)
					monthRate.Add(ConvertMonthlyRatetoTot(Project.MinMonthlyFlow[i], i+1));
			}
			if (Project.ReportFlowAsTotal && !Project.UnitsTot)
			{//render as m3s 
				for (int i = 0; i < Project.MinMonthlyFlow.Count; i++)
					monthRate.Add(ConvertMonthlyTottoRate(Project.MinMonthlyFlow[i], i+1));
			}
			if (Project.ReportFlowAsTotal == Project.UnitsTot)
			{//render as is without conversion
				monthRate.Add(Project.MinMonthlyFlow[0]);
				monthRate.Add(Project.MinMonthlyFlow[1]);
				monthRate.Add(Project.MinMonthlyFlow[2]);
				monthRate.Add(Project.MinMonthlyFlow[3]);
				monthRate.Add(Project.MinMonthlyFlow[4]);
				monthRate.Add(Project.MinMonthlyFlow[5]);
				monthRate.Add(Project.MinMonthlyFlow[6]);
				monthRate.Add(Project.MinMonthlyFlow[7]);
				monthRate.Add(Project.MinMonthlyFlow[8]);
				monthRate.Add(Project.MinMonthlyFlow[9]);
				monthRate.Add(Project.MinMonthlyFlow[10]);
				monthRate.Add(Project.MinMonthlyFlow[11]);
			}

			//calc flow to generate synthetic
			TimeSeries locTS = ZENNODORMetrics.CreateDesignFlowTS(Project.Reference.CleanedTS, monthRate, Project.StartMonth, Project.DrySeasonLength, Project.UpperRange, Project.LowerRange, Project.PHFrange, Project.PVLrange, Project.FFIrange, Project.FFIYrs, Project.FFIZeroYrs);
			locTS.Name = GetTranslation("lngMinMonthlySynthetic") + MinMonthlySyntheticCounter;
			NewDataLoaded(locTS, false, false);
		}
		#endregion

		#region Design Flow

		/// <summary>
		/// Reads the reference's monthly values in the reporting units and derives each month's
		/// mean, minimum and slider range from them. The mean becomes the starting design value.
		/// The minimum is 0, or the lowest value when that is negative, and for level data it is
		/// 0.9 times the lowest value.
		/// </summary>
		public void SetDefaultDesignFlows()
		{
			List<List<double?>> monthlyLists = new List<List<double?>>();
			//Update the maximum monthly flows to reflect units
			if (!Project.ReportFlowAsTotal && Project.UnitsTot)
			{
				monthlyLists = Project.Reference.CleanedTS.ConvertMonthlyTotToAvg().GetMonthlyLists();
			}
			else if (Project.ReportFlowAsTotal && !Project.UnitsTot)
			{
				monthlyLists = Project.Reference.CleanedTS.ConvertMonthlyAvgToTot().GetMonthlyLists();
			}
			else
				monthlyLists = Project.Reference.CleanedTS.GetMonthlyLists();

			//Get default values
			for (int i = 0; i < monthlyLists.Count; i++)
			{
				_defaultMonthlyMax[i] = monthlyLists[i].Max().Value;
				_meanMonthly[i] = monthlyLists[i].Average().Value;
				Project.DesignMonthValues[i] = _meanMonthly[i];
				_defaultMonthlyMin[i] = 0;
				Project.DFPropMin = 0;
				if (monthlyLists[i].Min().Value < 0)
					_defaultMonthlyMin[i] = monthlyLists[i].Min().Value;
				if (Project.LevelData)
				{
					_defaultMonthlyMin[i] = 0.9 * monthlyLists[i].Min().Value;
					Project.DFPropMin = 0.9;
				}
			}
			//update peroidic Flood extra
			upDateDesignFlowPeriodicFlood();
			//Get max monthly
			double locmax = _meanMonthly.Max();
			_monthlyProportion.Clear();
			for (int i = 0; i < monthlyLists.Count; i++)
			{
                // Every month shares one upper limit of 1.25 times the largest monthly mean: a
                // largest mean of 80 gives each slider a maximum of 100.
                _defaultMonthlyMax[i] = locmax * 1.25;
				Project.DesignMonthMax[i] = _defaultMonthlyMax[i];
				// Each month's proportion is its mean over the sum of all means, so the twelve
				// proportions add up to 1.
				_monthlyProportion.Add(_meanMonthly[i] / _meanMonthly.Sum());
				Project.DesignMonthMin[i] = _defaultMonthlyMin[i];
			}
			// The flag stays set while the ranges, proportion value, labels and chart are
			// rewritten, and is cleared afterwards.
			_summaryDFSliderSource = true;
			updateSliderRanges();
			Project.DFPropValue = 1;
			UpdateMinLabels();
			UpdateMaxLabels();
			UpdateMonthFlowLabels();
			UpdateDesignFlowChart();
			_summaryDFSliderSource = false;
		}

        /// <summary>
        /// Copies the stored per-month limits onto the twelve month sliders, the sum slider and the
        /// return-period slider (fixed at 0 to 7). The labels are then refreshed to show the new
        /// limits.
        /// </summary>
        private void updateSliderRanges()
        {
            January.Minimum = Project.DesignMonthMin[0];
            February.Minimum = Project.DesignMonthMin[1];
            March.Minimum = Project.DesignMonthMin[2];
            April.Minimum = Project.DesignMonthMin[3];
            May.Minimum = Project.DesignMonthMin[4];
            June.Minimum = Project.DesignMonthMin[5];
            July.Minimum = Project.DesignMonthMin[6];
            August.Minimum = Project.DesignMonthMin[7];
            September.Minimum = Project.DesignMonthMin[8];
            October.Minimum = Project.DesignMonthMin[9];
            November.Minimum = Project.DesignMonthMin[10];
            December.Minimum = Project.DesignMonthMin[11];
            sliderSum.Minimum = Project.DFPropMin;
            sliderReturnPeriod.Minimum = 0;

			January.Maximum = Project.DesignMonthMax[0];
            February.Maximum = Project.DesignMonthMax[1];
            March.Maximum = Project.DesignMonthMax[2];
            April.Maximum = Project.DesignMonthMax[3];
            May.Maximum = Project.DesignMonthMax[4];
            June.Maximum = Project.DesignMonthMax[5];
            July.Maximum = Project.DesignMonthMax[6];
            August.Maximum = Project.DesignMonthMax[7];
            September.Maximum = Project.DesignMonthMax[8];
            October.Maximum = Project.DesignMonthMax[9];
            November.Maximum = Project.DesignMonthMax[10];
            December.Maximum = Project.DesignMonthMax[11];
            sliderSum.Maximum = Project.DFPropMax;
            sliderReturnPeriod.Maximum = 7;
			//update slider labels with new max and min
			UpdateMinLabels();
			UpdateMaxLabels();
			UpdateMonthFlowLabels();
        }

		/// <summary>
		/// Works out how far the periodic flood rises above the largest design month value and
		/// stores that in DesignExtraFlow. The flood is computed only when a return period is set,
		/// and it is converted with the seconds of the month holding the largest design value.
		/// </summary>
		private void upDateDesignFlowPeriodicFlood()
		{
			double FFIFlood = 0;
			TimeSeries locTS = new TimeSeries();
			locTS = Project.Reference.CleanedTS.Clone();
			double locmax = Project.DesignMonthValues.Max();
			int index = Project.DesignMonthValues.IndexOf(locmax);
			if (Project.DesignReturnPeriod != 0)
				FFIFlood = ZENNODORMetrics.MinMonthlyFlowFFIflood(locTS, Project.StartMonth, Project.FFIrange);
			//convert FF flood to units as entered of reported
			if (!Project.ReportFlowAsTotal && Project.UnitsTot)
			{
				FFIFlood = ConvertMonthlyTottoRate(FFIFlood, index+1);
			}
			else if(Project.ReportFlowAsTotal && !Project.UnitsTot)
			{ 
				FFIFlood = ConvertMonthlyRatetoTot(FFIFlood, index+1);
			}

			double FFIFloodExtra = 0;
			// A flood of 120 against a largest design value of 100 gives an extra of 20. A zero or
			// smaller flood leaves the extra at 0.
			if (FFIFlood >= Project.DesignMonthValues.Max() && FFIFlood!=0)
				FFIFloodExtra = FFIFlood - Project.DesignMonthValues.Max();
			Project.DesignExtraFlow = FFIFloodExtra;
		}

		#endregion

	}
}
