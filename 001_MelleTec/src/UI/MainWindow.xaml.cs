/*
 * Hosts the main window's shared state and start-up. Window_Loaded creates the Project, binds the
 * legend and the year and unit lists to their controls, copies the Project's default settings into
 * the sliders, and fills the monthly lists with zeros. RunAnalysis is the entry point for a
 * calculation. It copies the reference and test data into the Project and, if the record lengths
 * pass, runs trimming, scoring and comparison in that order. A full run adds the minimum monthly
 * and design flow steps. Month names and other display text come from application resources
 * through GetTranslation, so they follow whichever language resources are loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using MelleTec.Classes;
using Microsoft.Win32;
using Pelvira.Charting;

namespace MelleTec.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set to true only as the last step of Window_Loaded, after every control and list below
        /// has been set up.
        /// </summary>
        private bool _isloaded = false;
        private BackgroundWorker _worker;
        #region Properties

        public Classes.Project Project 
        { 
            get 
            { 
                return _project;} 

            set 
            {
                _project = value;
            }
        }

        /// <summary>
        /// Read-only view of _isRun, which becomes true once a score calculation has finished.
        /// </summary>
        public bool IsRun { get { return _isRun; } }

        #endregion Properties

        #region Fields

        private Project _project;

        /// <summary>
        /// Twelve display names, January at index 0, rebuilt by UpdateMonthName.
        /// </summary>
        private List<string> _monthNames;

        private List<TimeSeries> _list;

        /// <summary>
        /// The same collection feeds both the start and end year boxes, so both always offer the
        /// same years. _testYears does the same for the test boxes.
        /// </summary>
        private ObservableCollection<int> _refYears;

        private ObservableCollection<int> _testYears;

        private ObservableCollection<string> _unitsList;

        private ObservableCollection<KeyValuePair<string, double>> _minMonthlyFlowResult;

        private ObservableCollection<KeyValuePair<string, double>> _minMonthlyFlowFFI;

        private ObservableCollection<KeyValuePair<string, double>> _designFlowResult;

        private ObservableCollection<KeyValuePair<string, double>> _designFlowFFI;

        /// <summary>
        /// Line series for each metric. Window_Loaded creates them, and each score run replaces
        /// them with new objects.
        /// </summary>
        private FastLineSeries _HFV;
        private FastLineSeries _LFV;
        private FastLineSeries _HMF;
        private FastLineSeries _LMF;
        private FastLineSeries _PHF;
        private FastLineSeries _PLF;
        private FastLineSeries _PVL;
        private FastLineSeries _SFS;
        private FastLineSeries _FFI;
        private FastLineSeries _IFDresult;
        private FastLineSeries _RefTSCD;
        private FastLineSeries _TestTSCD;
        private FastLineSeries _ShortfallTSCD;

        #region MinimumMonthly
        /// <summary>
        /// Monthly Minimum
        /// </summary>

        private bool _summaryDFSliderSource = false;

        private bool _isRun = false;

        private bool _modifyingDates = false;

        private int MinMonthlySimpleCounter = 0;

        private int MinMonthlySyntheticCounter = 0;

        /// <summary>
        /// Filled with twelve zeros in Window_Loaded, one per month. _defaultMonthlyMax and
        /// _meanMonthly are filled the same way.
        /// </summary>
        private List<double> _defaultMonthlyMin;

        private List<double> _defaultMonthlyMax;

        private List<double> _meanMonthly;

        private bool MinSliderMasterControlchange = false;

        #endregion MinimumMonthly

        #region DesignFlow
        private List<double> _monthlyProportion;

        private int DesignSimpleCounter = 0;

        private int DesignSyntheticCounter = 0;
        #endregion DesignFlow

        #region CompareData
        /// <summary>
        /// Set by each score run and shared by the results grid and the coloured box panels.
        /// </summary>
        private ObservableCollection<AnnualResults> _annualResultList;

        ObservableCollection<KeyValuePair<string, double>> _MonthlyAvgRef;

        ObservableCollection<KeyValuePair<string, double>> _MonthlyAvgTest;

        ObservableCollection<KeyValuePair<string, double>> _MonthlyAvgSF;

        ObservableCollection<ObservableCollection<KeyValuePair<string, double>>> _MonthlyAvgResults;

        #endregion CompareData

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Project = new Project();
            // The legend shows Project.SeriesList, and this handler refreshes it whenever the
            // Project reports a list item change.
            Project.ListItemChanged += new ListItemChangedEventHandler(Project_ListItemChanged);

            UpdateMonthName();

            listBoxLegend.ItemsSource = this.Project.SeriesList;
            _refYears = new ObservableCollection<int>();
            _testYears = new ObservableCollection<int>();

            this.comboBoxRefStartYr.ItemsSource = _refYears;
            this.comboBoxRefEndYr.ItemsSource = _refYears;
            this.comboBoxTestStartYr.ItemsSource = _testYears;
            this.comboBoxTestEndYr.ItemsSource = _testYears;

            // The sliders start from the Project's own settings. The master slider always starts
            // at 1.0.
            this.sliderHFV.Value = Project.SetHFV;
            this.sliderLFV.Value = Project.SetLFV;
            this.sliderLMF.Value = Project.SetLMF;
            this.sliderHMF.Value = Project.SetHMF;
            this.sliderPLF.Value = Project.SetPLF;
            this.sliderPVL.Value = Project.SetPVL;
            this.sliderFFI.Value = Project.SetFFI;
            this.sliderMaster.Value = 1.0;
            this.sliderReturnPeriod.Value = Project.DesignReturnPeriod;

            this._HFV = new FastLineSeries();
            this._LFV = new FastLineSeries();
            this._HMF = new FastLineSeries();
            this._LMF = new FastLineSeries();
            this._PHF = new FastLineSeries();
            this._PLF = new FastLineSeries();
            this._PVL = new FastLineSeries();
            this._SFS = new FastLineSeries();
            this._FFI = new FastLineSeries();
            this._IFDresult = new FastLineSeries();
            this._RefTSCD = new FastLineSeries();
            this._TestTSCD = new FastLineSeries();
            this._ShortfallTSCD = new FastLineSeries();

            // Items are cleared before ItemsSource is set, because a WPF items control cannot take
            // an ItemsSource while it still holds directly added items. Index 1 selects "10^3" as
            // the starting unit.
            comboBoxUnits.Items.Clear();
            _unitsList = new ObservableCollection<string>();
            _unitsList.Add("1");
            _unitsList.Add("10^3");
            _unitsList.Add("10^6");
            _unitsList.Add("10^9");
            this.comboBoxUnits.ItemsSource = _unitsList;
            comboBoxUnits.SelectedIndex = 1;
            // The total units box is chosen from a flag: 1 when UnitsTot is true, 0 when it is
            // false.
            comboBoxUnitsTot.SelectedIndex = Project.UnitsTot ? 1 : 0;

            timeSeriesChart1.AxisY.Title = GetTranslation("lngAverageMonthlyFlow");
            YAxisMinFlow.Title = GetTranslation("lngAverageMonthlyFlow");
            YAxisDesignFlow.Title = GetTranslation("lngAverageMonthlyFlow");
            chartCDLineSeries.AxisY.Title = GetTranslation("lngAverageMonthlyFlow");

            #region Monthly Minimum & Design Flow
            _defaultMonthlyMin = new List<double>();
            _defaultMonthlyMax = new List<double>();
            _monthlyProportion = new List<double>();
            _meanMonthly = new List<double>();
            // Twelve entries, one per month, all starting at zero. _monthlyProportion is left
            // empty here.
            for (int j = 0; j < 12; j++)
            {
                _defaultMonthlyMin.Add(0.0);
                _defaultMonthlyMax.Add(0.0);
                _meanMonthly.Add(0.0);
            }

            _summaryDFSliderSource = false;

            labelWaterLevelNoResultMin.Visibility = Visibility.Collapsed;
            labelWaterLevelNoResultDesign.Visibility = Visibility.Collapsed;
            #endregion Monthly Minimum & Design Flow

            #region compareData
            this.timeSeriesChart1.Series.Clear();

            _MonthlyAvgResults = new ObservableCollection<ObservableCollection<KeyValuePair<string, double>>>();
            barChartMonthlyAvg.DataContext = _MonthlyAvgResults;
            #endregion compareData
            _isloaded = true;
        }

        void Project_ListItemChanged()
        {
            listBoxLegend.Items.Refresh();
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// The reference and test data are cloned, so later steps work on copies and not on what
        /// GetReference and GetTest return. If the record length check fails, nothing else runs.
        /// Trimming comes before scoring, and the scoring step does nothing while
        /// Reference.CleanedTS is null. Passing false skips the minimum monthly and design flow
        /// steps and updates only the scores and comparison.
        /// </summary>
        public void RunAnalysis(bool full = true)
        {
            Project.Reference = Project.GetReference().Clone();
            Project.Test = Project.GetTest().Clone();

            if (CheckRecordLength(Project.RefStartYear, Project.RefEndYear, Project.TestStartYear, Project.TestEndYear))
            {
                SetTrimmedDataSets();
                CalculateZENNODORScores();
                Comparedata();
                if (full)
                {
                    CalculateMinMonthlyFlow();
                    SetDefaultDesignFlows();
                }
            }
        }

        /// <summary>
        /// Looks up a display string in the application resources. A missing key returns null, and
        /// a resource that is not a string would fail the cast.
        /// </summary>
        private string GetTranslation(string key)
        {
            return (string)Application.Current.Resources[key];
        }

        /// <summary>
        /// Takes a 1-based month number: 3 gives index 2, which is March. The list is rebuilt on
        /// every call, so it always reflects the current resources.
        /// </summary>
        private string ConvertMonthNumtoName(int i)
        {
            List<string> monthNames = new List<string>(new string[] { GetTranslation("lngJanuary"), GetTranslation("lngFebruary"), GetTranslation("lngMarch"), 
                                                                        GetTranslation("lngApril"), GetTranslation("lngMay"), GetTranslation("lngJune"), 
                                                                        GetTranslation("lngJuly"), GetTranslation("lngAugust"), 
                                                                        GetTranslation("lngSeptember"), GetTranslation("lngOctober"),GetTranslation("lngNovember"), 
                                                                        GetTranslation("lngDecember")
                                                                        });
            return monthNames[i-1];
        }

        /// <summary>
        /// Replaces the list rather than clearing it, so code still holding the old list keeps its
        /// old names.
        /// </summary>
        private void UpdateMonthName()
        {
            //Initialize Month Name List
            _monthNames = new List<string>();
            _monthNames.Add(GetTranslation("lngJanuary"));
            _monthNames.Add(GetTranslation("lngFebruary"));
            _monthNames.Add(GetTranslation("lngMarch"));
            _monthNames.Add(GetTranslation("lngApril"));
            _monthNames.Add(GetTranslation("lngMay"));
            _monthNames.Add(GetTranslation("lngJune"));
            _monthNames.Add(GetTranslation("lngJuly"));
            _monthNames.Add(GetTranslation("lngAugust"));
            _monthNames.Add(GetTranslation("lngSeptember"));
            _monthNames.Add(GetTranslation("lngOctober"));
            _monthNames.Add(GetTranslation("lngNovember"));
            _monthNames.Add(GetTranslation("lngDecember"));
        }
        #endregion Methods
    }
}
