/*
 * Backs an options dialog whose controls edit the settings of a shared Project, and the
 * application language, in place. RefreshContent fills the combo boxes and sets the radio buttons
 * from the Project. Every change handler then writes the chosen value back into that same Project
 * and asks the main window to redraw and rerun its analysis. A single _loaded flag ties these
 * together: it stays false while controls are filled by code, so selection events raised by that
 * setup neither write back nor trigger reruns, and it is switched off again while the zero-flow
 * duration list is rebuilt. Changes apply as soon as they are made, so closing the window does not
 * undo them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelleTec.Classes;

namespace MelleTec.UI
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : Window
    {
        #region Properties
        /// <summary>
        /// Edited in place by every handler. The window keeps no copy of it, so there is no cancel
        /// path.
        /// </summary>
        private Project _project;
        public Project Project
        {
            get { return _project; }
            set { _project = value; }
        }

        /// <summary>
        /// Read for IsRun and for its chart controls; also called to rerun the analysis and to
        /// refresh the translated text.
        /// </summary>
        private MainWindow _mainWindow;
        public MainWindow MainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }

        /// <summary>
        /// False until RefreshContent finishes. Every handler and both helper methods check it
        /// first, so events raised while controls are filled or cleared by code do nothing.
        /// </summary>
        private bool _loaded = false;
        #endregion

        #region Constructors
        /// <summary>
        /// InitializeComponent runs before Project is assigned. Any Checked or SelectionChanged
        /// event raised while the XAML loads finds _loaded false and returns before touching the
        /// still-null Project.
        /// </summary>
        public OptionsWindow(Project project, MainWindow mainWindow)
        {
            InitializeComponent();

            this.Project = project;
            this.MainWindow = mainWindow;
        }
        #endregion


        /// <summary>
        /// Fills the controls once the window is shown. RefreshContent already sets _loaded, so the
        /// assignment here only repeats it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshContent();

            _loaded = true;
        }

        /// <summary>
        /// Copies the current Project values and the language setting into the controls. Fixed
        /// option lists are appended as boxed ints, and each selection is found with IndexOf on the
        /// Project value, so a value missing from a list gives -1 and leaves that box with nothing
        /// selected. A language or start-option string not matched below leaves its control as the
        /// XAML set it.
        /// </summary>
        public void RefreshContent()
        {
            //See if language correct
            if (Properties.Settings.Default.Language == "english")
                comboBoxLanguage.SelectedIndex = 0;
            else if (Properties.Settings.Default.Language == "chinese")
                comboBoxLanguage.SelectedIndex = 1;

            //See which level method, dry or wet year to start on
            if (this.Project.ReportYearStartOption == "dry")
                radioButtonLowFlowStart.IsChecked = true;
            if (this.Project.ReportYearStartOption == "wet")
                radioButtonHighFlowStart.IsChecked = true;
            if (this.Project.ReportYearStartOption == "user")
                radioButtonUserStart.IsChecked = true;

            //See how many months in dry year, 4 to 8
            comboBoxDryMonths.Items.Add(4);
            comboBoxDryMonths.Items.Add(5);
            comboBoxDryMonths.Items.Add(6);
            comboBoxDryMonths.Items.Add(7);
            comboBoxDryMonths.Items.Add(8);
            comboBoxDryMonths.SelectedIndex = comboBoxDryMonths.Items.IndexOf(this.Project.DrySeasonLength);

            //See which is the start month
            comboBoxUserMonth.SelectedIndex = this.Project.ReportYearStartMonth - 1;

            //See what the high range is for global and low flow assessment
            comboBoxUpperRange.Items.Add(60);
            comboBoxUpperRange.Items.Add(75);
            comboBoxUpperRange.Items.Add(84);
            comboBoxUpperRange.Items.Add(90);
            comboBoxUpperRange.Items.Add(95);
            comboBoxUpperRange.SelectedIndex = comboBoxUpperRange.Items.IndexOf(this.Project.UpperRange);


            //See what the low range is for global and low flow assessment
            comboBoxLowerRange.Items.Add(5);
            comboBoxLowerRange.Items.Add(10);
            comboBoxLowerRange.Items.Add(16);
            comboBoxLowerRange.Items.Add(25);
            comboBoxLowerRange.Items.Add(40);
            comboBoxLowerRange.SelectedIndex = comboBoxLowerRange.Items.IndexOf(this.Project.LowerRange);

            //Set up the PHF condition values 75, 90, 95
            comboBoxPHF.Items.Add(75);
            comboBoxPHF.Items.Add(90);
            comboBoxPHF.Items.Add(95);
            comboBoxPHF.SelectedIndex = comboBoxPHF.Items.IndexOf(this.Project.PHFrange);

            //Set up the PVL conditions, 1, 2, 5, 10
            comboBoxPVL.Items.Add(1);
            comboBoxPVL.Items.Add(2);
            comboBoxPVL.Items.Add(5);
            comboBoxPVL.Items.Add(10);
            comboBoxPVL.SelectedIndex = comboBoxPVL.Items.IndexOf(this.Project.PVLrange);

            //Set up the FFI conditions, 1 - 1/n, n from 2 to 7
            comboBoxFFI.Items.Add(2);
            comboBoxFFI.Items.Add(3);
            comboBoxFFI.Items.Add(4);
            comboBoxFFI.Items.Add(5);
            comboBoxFFI.Items.Add(6);
            comboBoxFFI.Items.Add(7);
            // Turns the FFIrange percentage back into n, where FFIrange = 100(1 - 1/n). FFIrange
            // is stored truncated, so x is not a whole number, and Convert.ToInt32 rounds it to
            // the nearest integer. For example, n = 3 is stored as 66, giving 100/34 = 2.94, which
            // rounds to 3; a cast would truncate it to 2.
            double x =  (100 / (100.0 - this.Project.FFIrange));
            comboBoxFFI.SelectedIndex = comboBoxFFI.Items.IndexOf(Convert.ToInt32(x));


            //Set up the FFI conditions for number of years, options 2 to 6
            comboBoxFFIYrs.Items.Add(2);
            comboBoxFFIYrs.Items.Add(3);
            comboBoxFFIYrs.Items.Add(4);
            comboBoxFFIYrs.Items.Add(5);
            comboBoxFFIYrs.Items.Add(6);
            comboBoxFFIYrs.SelectedIndex = comboBoxFFIYrs.Items.IndexOf(this.Project.FFIYrs);

            // Cleared before refilling because this list depends on FFIYrs. The offered zero-flow
            // durations run from FFIYrs + 1 to FFIYrs + 12, always strictly above the threshold;
            // with FFIYrs = 3 they are 4 to 15.
            comboBoxFFIZeroYrs.Items.Clear();
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 1);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 2);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 3);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 4);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 5);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 6);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 7);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 8);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 9);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 10);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 11);
            comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 12);
            comboBoxFFIZeroYrs.SelectedIndex = comboBoxFFIZeroYrs.Items.IndexOf(this.Project.FFIZeroYrs);

            //See how flow rate is reported in chart, total flow units, or average timeseries units
            if (Project.ReportFlowAsTotal)
                radioButtonReportFlowAsTotal.IsChecked = true;
            else
                radioButtonFlowAsRate.IsChecked = true;

            //See if this is a water levle analysis, if so then some options don't apply
            if (Project.LevelData)
            {
                // With level data the flow-as-total and flow-as-rate choice does not apply, so
                // both radios are disabled and this label is enabled instead.
                labelWaterLevelNoResultOptions.IsEnabled = true;
                radioButtonReportFlowAsTotal.IsEnabled = false;
                radioButtonFlowAsRate.IsEnabled = false;
            }
            else
            {
                labelWaterLevelNoResultOptions.IsEnabled = false;
                radioButtonReportFlowAsTotal.IsEnabled = true;
                radioButtonFlowAsRate.IsEnabled = true;
            }

            //See which hemisphere the use r is located, to identify the snow melt period for IHA anlaysis
            if (Project.NorthernHemisphere)
                radioButtonNorthern.IsChecked = true;
            else
                radioButtonSouthern.IsChecked = true;

            _loaded = true;
        }

        #region Report year
        /// <summary>
        /// Each report-year radio stores its own code string. Only the radio that becomes checked
        /// raises Checked, so one of these three handlers runs per switch.
        /// </summary>
        private void radioButtonLowFlowStart_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.ReportYearStartOption = "dry";
                rerunAnalysis();
            }
        }

        private void radioButtonHighFlowStart_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.ReportYearStartOption = "wet";
                rerunAnalysis();
            }
        }

        private void radioButtonUserStart_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.ReportYearStartOption = "user";
                rerunAnalysis();
            }
        }

        private void comboBoxUserMonth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                // Maps index 0 to 11 onto months 1 to 12, the inverse of the RefreshContent
                // setting; choosing the third entry stores 3.
                this.Project.ReportYearStartMonth = comboBoxUserMonth.SelectedIndex + 1;
                rerunAnalysis();
            }
        }

        private void comboBoxDryMonths_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                // The unboxing cast relies on the items being the ints added in RefreshContent.
                this.Project.DrySeasonLength = (int)comboBoxDryMonths.SelectedItem;
                rerunAnalysis();
            }
        }
        #endregion

        #region Global and Low Flow Assessment
        private void comboBoxUpperRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.UpperRange = (int)comboBoxUpperRange.SelectedItem;
                rerunAnalysis();
            }
        }

        private void comboBoxLowerRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.LowerRange = (int)comboBoxLowerRange.SelectedItem;
                rerunAnalysis();
            }
        }
        /// <summary>
        /// Looks up a string resource by key in the application resources. These include the
        /// language dictionary merged in by comboBoxLanguage_SelectionChanged, so the text follows
        /// the current language.
        /// </summary>
        string GetTranslation(string key)
        {
            return (string)Application.Current.Resources[key];
        }
        #endregion

        #region Indicator of Hydrological Alteration (IHA)
        private void comboBoxPVL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.PVLrange = (int)comboBoxPVL.SelectedItem;
                rerunAnalysis();
            }
        }

        private void comboBoxPHF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.PHFrange = (int)comboBoxPHF.SelectedItem;
                rerunAnalysis();
            }
        }

        private void comboBoxFFI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                // Converts the chosen n into the percentage 100(1 - 1/n), truncated by the int
                // cast: n = 2 gives 50, n = 3 gives 66 and n = 7 gives 85.
                double x = 100 * (1-(double)1 / (int)comboBoxFFI.SelectedItem);
                this.Project.FFIrange = (int)x;
                rerunAnalysis();
            }
        }

        private void comboBoxFFIYrs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.FFIYrs = (int)comboBoxFFIYrs.SelectedItem;

                //If the zero flow duration is no longer above the threshold duration, move it to the first valid value
                if (this.Project.FFIZeroYrs <= this.Project.FFIYrs)
                {
                    // Moves the zero-flow duration to the smallest value the rebuilt list offers,
                    // then tells the user. For example, if FFIYrs changes to 5 while FFIZeroYrs is
                    // 4, FFIZeroYrs becomes 6.
                    this.Project.FFIZeroYrs = this.Project.FFIYrs + 1;

                    MessageBox.Show(GetTranslation("lngUpdatingDurationToZeroFFI"), GetTranslation("lngDateError"), MessageBoxButton.OK);
                }

                // Clearing the list changes its selection and raises SelectionChanged with a null
                // SelectedItem. With _loaded false, the zero-years handler skips its cast and its
                // write-back while the list is rebuilt.
                _loaded = false;
                //Rebuild the zero flow duration options above the threshold duration
                comboBoxFFIZeroYrs.Items.Clear();
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 1);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 2);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 3);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 4);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 5);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 6);

                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 7);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 8);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 9);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 10);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 11);
                comboBoxFFIZeroYrs.Items.Add(this.Project.FFIYrs + 12);
                // Re-enabled before the selection is restored, so setting SelectedIndex raises the
                // zero-years handler, which stores the same value and reruns the analysis ahead of
                // the rerun below. If FFIZeroYrs is above FFIYrs + 12, IndexOf gives -1, the box
                // stays empty and the Project keeps its old value.
                _loaded = true;

                comboBoxFFIZeroYrs.SelectedIndex = comboBoxFFIZeroYrs.Items.IndexOf(this.Project.FFIZeroYrs);
                rerunAnalysis();
            }
        }

        private void comboBoxFFIZeroYrs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.FFIZeroYrs = (int)comboBoxFFIZeroYrs.SelectedItem;
                rerunAnalysis();
            }
        }
        #endregion

        private void radioButtonReportFlowAsTotal_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                // Both flow-report handlers derive the flag from the rate radio alone, so they
                // agree whichever one fired. Labels are updated before the rerun.
                this.Project.ReportFlowAsTotal = !(bool)radioButtonFlowAsRate.IsChecked;
                updateLabels();

                rerunAnalysis();
            }
        }

        private void radioButtonFlowAsRate_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.ReportFlowAsTotal = !(bool)radioButtonFlowAsRate.IsChecked;
                updateLabels();
                
                rerunAnalysis();
            }
        }

        private void radioButtonSouthern_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                // Both hemisphere handlers read the value from the northern radio only, so either
                // one stores the same result.
                this.Project.NorthernHemisphere = (bool)radioButtonNorthern.IsChecked;
                rerunAnalysis();
            }
        }

        private void radioButtonNorthern_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                this.Project.NorthernHemisphere = (bool)radioButtonNorthern.IsChecked;
                rerunAnalysis();
            }
        }

        private void comboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loaded)
            {
                //Save the selected language
                if (comboBoxLanguage.SelectedIndex == 0)
                    Properties.Settings.Default.Language = "english";
                else if (comboBoxLanguage.SelectedIndex == 1)
                    Properties.Settings.Default.Language = "chinese";
                // Persists the chosen language so later sessions, and the next RefreshContent,
                // read it back. Index 0 maps to english and index 1 to chinese.
                Properties.Settings.Default.Save();

                string localizationDictSource = "Language.xaml";
                // Any index other than 0, including -1, loads the Chinese dictionary.
                if (comboBoxLanguage.SelectedIndex == 0)
                    localizationDictSource = "Language.xaml";
                else
                    localizationDictSource = "LanguageChinese.xaml";
                ResourceDictionary r = new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/Flow Health;component/Dictionaries/" + localizationDictSource)
                };

                //Clear any source dictionaries, then add the new one
                Application.Current.Resources.MergedDictionaries.Clear();
                // The clear removes every merged dictionary, not only an earlier language file, so
                // this one is the only merged dictionary afterwards. The main window then re-reads
                // its translated text.
                Application.Current.Resources.MergedDictionaries.Add(r);
                this._mainWindow.UpdateUITranslation();
            }
        }

        /// <summary>
        /// Updates the labels and reruns before closing. updateLabels itself reruns when its guards
        /// pass, so the analysis can run twice here.
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            updateLabels();
            rerunAnalysis();
            this.Close();
        }

        /// <summary>
        /// Sets the main window's axis titles and unit labels to rate or total wording, then reruns
        /// the analysis. This happens only when the window is loaded, the reference has a raw
        /// series and the main window has already run.
        /// </summary>
        private void updateLabels()
        {
            if (_loaded)
            {
                if (this.Project.Reference.RawTS != null)
                {
                    if (this.MainWindow.IsRun)
                    {
                        //Check as rate, if so do this
                        if (!this.Project.ReportFlowAsTotal)
                        {
                            this.MainWindow.YAxisMinFlow.Title = GetTranslation("lngAverageFlowRate");
                            this.MainWindow.YAxisDesignFlow.Title = GetTranslation("lngAverageFlowRate");
                            this.MainWindow.labelDFUnits.Content = GetTranslation("lngAverageFlowRate");
                            this.MainWindow.chartCDLineSeries.AxisY.Title = GetTranslation("lngAverageFlowRate");
                            this.MainWindow.YAxisCDMonthlyAvg.Title = GetTranslation("lngAverageFlowRate");
                            // The FFI volume label uses its own key in each branch, unlike the
                            // wording shared by the other labels.
                            this.MainWindow.labelFFIVolUnits.Content = GetTranslation("lngAverageFlowM3S");
                            this.MainWindow.labelDFUnits.Content = GetTranslation("lngAverageFlowRate");
                        }
                        else
                        {
                            this.MainWindow.YAxisMinFlow.Title = GetTranslation("lngTotalMonthlyFlowM3");
                            this.MainWindow.YAxisDesignFlow.Title = GetTranslation("lngTotalMonthlyFlowM3");
                            this.MainWindow.labelDFUnits.Content = GetTranslation("lngTotalMonthlyFlowM3");
                            this.MainWindow.chartCDLineSeries.AxisY.Title = GetTranslation("lngTotalMonthlyFlowM3");
                            this.MainWindow.YAxisCDMonthlyAvg.Title = GetTranslation("lngTotalMonthlyFlowM3");
                            this.MainWindow.labelFFIVolUnits.Content = GetTranslation("lngTotalFlowM3");
                            this.MainWindow.labelDFUnits.Content = GetTranslation("lngTotalMonthlyFlowM3");
                        }

                        rerunAnalysis();
                    }
                }
            }
        }

        /// <summary>
        /// Guarded like updateLabels: nothing happens before loading, without a reference raw
        /// series, or before the main window's first run. Otherwise the chart time series is
        /// refreshed first, and then RunAnalysis is called with true.
        /// </summary>
        private void rerunAnalysis()
        {
            if (_loaded)
            {
                if (this.Project.Reference.RawTS != null)
                {
                    if (this.MainWindow.IsRun)
                    {
                        this.MainWindow.UpdateChartTimeSeries();

                        this.MainWindow.RunAnalysis(true);
                    }
                }
            }
        }
    }
}
