/*
 * Holds one analysis session: the loaded series with their reference and test roles, period and
 * season settings, flow adjustment multipliers, design-flow inputs and results, and three-slot
 * summary string lists. The parameterless constructor creates every collection and series member,
 * so a new project has no null lists. The copy constructor shares most reference-type members with
 * its source rather than cloning them. AddData, SetAsReference and SetAsTest keep the IsReference
 * and IsTest flags on SeriesList items in step with the Reference and Test properties, then raise
 * ListItemChanged. CalculateZENNODORScores hands part of the settings to ZENNODORMetrics, and
 * RescaleInput and GetScaleFactor turn the UnitsOld and UnitsNew strings into a multiplier.
 */
using Pelvira;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelleTec.Classes
{
    public class Project
    {
        /// <summary>
        /// Raised with no arguments by OnListItemChanged after AddData, SetVisibility,
        /// SetAsReference and SetAsTest; the copy constructor does not carry subscribers over, so a
        /// copy starts with none.
        /// </summary>
        public event ListItemChangedEventHandler ListItemChanged;

        private ObservableCollection<TimeSeriesData> _seriesList;
        /// <summary>
        /// Items carry their own IsReference and IsTest flags; when roles are assigned through
        /// AddData, SetAsReference or SetAsTest, the flag is cleared on other items so at most one
        /// item holds each role.
        /// </summary>
        public ObservableCollection<TimeSeriesData> SeriesList
        {
            get { return _seriesList; }
            set { _seriesList = value; }
        }

        private TimeSeriesData _reference;
        /// <summary>
        /// Set by AddData and SetAsReference; it starts as a new empty TimeSeriesData rather than
        /// null and RemoveData does not clear it, so it can still hold a series that GetReference
        /// no longer finds.
        /// </summary>
        public TimeSeriesData Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }

        private TimeSeriesData _test;
        /// <summary>
        /// Follows the same rules as Reference, set by AddData and SetAsTest.
        /// </summary>
        public TimeSeriesData Test
        {
            get { return _test; }
            set { _test = value; }
        }

        private double _acceptableGapPercent;
        public double AcceptableGapPercent
        {
            get { return _acceptableGapPercent; }
            set { _acceptableGapPercent = value; }
        }

        /// <summary>
        /// Period bounds default to 1900 through 2010 and months to 1 through 12; the setters
        /// accept any value, and of these only StartMonth is passed on by CalculateZENNODORScores.
        /// </summary>
        private int _refStartYear;
        private int _refEndYear;
        private int _testStartYear;
        private int _testEndYear;
        private int _startYear;
        private int _endYear;
        private int _startMonth;
        private int _endMonth;

        public int StartYear
        {
            get { return _startYear; }
            set { _startYear = value; }
        }

        public int EndYear
        {
            get { return _endYear; }
            set { _endYear = value; }
        }

        public int StartMonth
        {
            get { return _startMonth; }
            set { _startMonth = value; }
        }

        public int EndMonth
        {
            get { return _endMonth; }
            set { _endMonth = value; }
        }

        public int RefStartYear
        {
            get { return _refStartYear; }
            set 
            { 
                _refStartYear = value;
            }
        }

        public int RefEndYear
        {
            get { return _refEndYear; }
            set 
            { 
                _refEndYear = value;
            }
        }

        public int TestStartYear
        {
            get { return _testStartYear; }
            set 
            { 
                _testStartYear = value;
            }
        }

        public int TestEndYear
        {
            get { return _testEndYear; }
            set 
            { 
                _testEndYear = value;
            }
        }

        private string _unitsOld;
        private string _unitsNew;
        private bool _unitsTot;

        private bool _levelData;
        private bool _newData;
        /// <summary>
        /// Controls if the reference range begins with the true wet, or the reference range run backwards from 
        /// the driest year. Should have two options: "dry" or "wet"
        /// </summary>
        private string _reportYearStartOption;
        /// <summary>
        /// Nothing here checks the value against the two options; the constructor sets "dry".
        /// </summary>
        public string ReportYearStartOption
        {
            get { return _reportYearStartOption; }
            set { _reportYearStartOption = value; }
        }

        /// <summary>
        /// Detemines which month the "report year" starts from (e.g., October for California).  Alows overideing the ReportYearStartOption setting/
        /// </summary>
        private int _reportYearStartMonth;
        /// <summary>
        /// The setter does not check the month range; the default is 1.
        /// </summary>
        public int ReportYearStartMonth
        {
            get { return _reportYearStartMonth; }
            set { _reportYearStartMonth = value; }
        }

        private int _drySeasonLength;
        /// <summary>
        /// Defaults to 6 and is passed to the score calculation right after StartMonth.
        /// </summary>
        public int DrySeasonLength
        {
            get { return _drySeasonLength; }
            set { _drySeasonLength = value; }
        }

        /// <summary>
        /// For Monthly Percentile, User Defined range. 
        /// Upper must also be greater than Lower.
        /// </summary>
        private int _upperRange;
        /// <summary>
        /// The setters do not enforce Upper greater than Lower; the defaults 75 and 25 satisfy it,
        /// and both values go straight to the score calculation.
        /// </summary>
        public int UpperRange
        {
            get { return _upperRange; }
            set { _upperRange = value; }
        }

        /// <summary>
        /// For Monthly Percentile, User Defined range. 
        /// Must also be less than Upper.
        /// </summary>
        private int _lowerRange;
        public int LowerRange
        {
            get { return _lowerRange; }
            set { _lowerRange = value; }
        }

        /// <summary>
        /// Determines if the frequency histogram refer to total flow in a given year, or average daily flow; safer to do total flow.
        /// </summary>
        private bool _reportFlowAsTotal;
        public bool ReportFlowAsTotal
        {
            get { return _reportFlowAsTotal; }
            set { _reportFlowAsTotal = value; }
        }

        /// <summary>
        /// If True, then the region being analyzed is in the Northern Hemisphere. Determines which end of
        /// the year is the beginning of the Dry Season.
        /// </summary>
        private bool _northernHemisphere;
        /// <summary>
        /// Defaults to true; it is copied with the project but not passed to the score calculation
        /// here.
        /// </summary>
        public bool NorthernHemisphere
        {
            get { return _northernHemisphere; }
            set { _northernHemisphere = value; }
        }

        //The user defined adjustments are used to project the impacts of a management
        //alternative on the flow regiem. For example, if the user defined a low flow volume
        //adjustment of 1.25, this would simulated a 25% increase in flows during the low flow period; 
        //likewise a value of 0.5 would decrease low flows by 50%.

        private double _setHFV;
        /// <summary>
        /// Each multiplier defaults to 1 and is copied by value to project copies.
        /// </summary>
        public double SetHFV
        {
            get { return _setHFV; }
            set { _setHFV = value; }
        }
        private double _setHMF;
        public double SetHMF
        {
            get { return _setHMF; }
            set { _setHMF = value; }
        }
        private double _setLFV;
        public double SetLFV
        {
            get { return _setLFV; }
            set { _setLFV = value; }
        }
        private double _setLMF;
        public double SetLMF
        {
            get { return _setLMF; }
            set { _setLMF = value; }
        }
        private double _setPHF;
        public double SetPHF
        {
            get { return _setPHF; }
            set { _setPHF = value; }
        }
        private double _setPLF;
        public double SetPLF
        {
            get { return _setPLF; }
            set { _setPLF = value; }
        }
        private double _setPVL;
        public double SetPVL
        {
            get { return _setPVL; }
            set { _setPVL = value; }
        }
        private double _setSFS;
        public double SetSFS
        {
            get { return _setSFS; }
            set { _setSFS = value; }
        }
        private double _setFFI;
        public double SetFFI
        {
            get { return _setFFI; }
            set { _setFFI = value; }
        }

        /// <summary>
        /// These minimum thresholds all start at 0 and are copied by value.
        /// </summary>
        private double _minAnnVol;
        public double MinAnnVol
        {
            get { return _minAnnVol; }
            set { _minAnnVol = value; }
        }
        private double _minAnnPercent;
        public double MinAnnPercent
        {
            get { return _minAnnPercent; }
            set { _minAnnPercent = value; }
        }
        private double _minScore;
        public double MinScore
        {
            get { return _minScore; }
            set { _minScore = value; }
        }

        private double _minAvgFlow;
        public double MinAvgFlow
        {
            get { return _minAvgFlow; }
            set { _minAvgFlow = value; }
        }
        /// <summary>
        /// Starts empty; a copied Project shares this same list object with its source, so changes
        /// through either project show in both.
        /// </summary>
        private List<double> _minMonthlyFlow;
        public List<double> MinMonthlyFlow
        {
            get { return _minMonthlyFlow; }
            set { _minMonthlyFlow = value; }
        }

        private TimeSeries _minMonthlyFlowTS;
        /// <summary>
        /// Starts as an empty TimeSeries and, like the full-record series below, is shared with
        /// copies.
        /// </summary>
        public TimeSeries MinMonthlyFlowTS
        {
            get { return _minMonthlyFlowTS; }
            set { _minMonthlyFlowTS = value; }
        }

        private TimeSeries _minMonthlyFlowTSFullRecord;
        public TimeSeries MinMonthlyFlowTSFullRecord
        {
            get { return _minMonthlyFlowTSFullRecord; }
            set { _minMonthlyFlowTSFullRecord = value; }
        }

        /// <summary>
        /// Only "1", "10^3", "10^6" and "10^9" map to a factor in RescaleInput and GetScaleFactor;
        /// any other text counts as 1. Both methods rewrite this value when NewData is set.
        /// </summary>
        public string UnitsOld
        {
            get { return _unitsOld; }
            set
            {
                _unitsOld = value;
            }
        }

        public string UnitsNew
        {
            get { return _unitsNew; }
            set
            {
                _unitsNew = value;
            }
        }

        public bool UnitsTot
        {
            get { return _unitsTot; }
            set { _unitsTot = value; }
        }

        public bool LevelData
        {
            get { return _levelData; }
            set { _levelData = value; }
        }

        /// <summary>
        /// When true, the unit methods first treat UnitsOld as "1" and afterwards store UnitsNew
        /// into it, so incoming data is assumed to be in base units; while it stays true, each call
        /// starts again from "1" and gives the same factor.
        /// </summary>
        public bool NewData
        {
            get { return _newData; }
            set { _newData = value; }
        }


        /// <summary>
        /// The constructor gives each design month list 12 zero entries, so indexes 0 to 11 are
        /// valid on a new project; copies share these lists with their source.
        /// </summary>
        private List<double> _designMonthValues;
        public List<double> DesignMonthValues
        {
            get { return _designMonthValues; }
            set { _designMonthValues = value; }
        }

        private List<double> _designMonthMin;
        public List<double> DesignMonthMin
        {
            get { return _designMonthMin; }
            set { _designMonthMin = value; }
        }

        private List<double> _designMonthMax;
        public List<double> DesignMonthMax
        {
            get { return _designMonthMax; }
            set { _designMonthMax = value; }
        }

        /// <summary>
        /// Defaults are a minimum of 0, a maximum and value of 1, an annual percent of 100, and 0
        /// for the annual volume and average flow.
        /// </summary>
        private double _DFPropMin;
        private double _DFPropMax;
        private double _DFPropValue;
        private double _DFAnnVol;
        private double _DFAnnPercent;
        private double _DFAvgFlow;
        public double DFPropValue { get { return _DFPropValue; } set { _DFPropValue = value; } }
        public double DFPropMin { get { return _DFPropMin; } set { _DFPropMin = value; } }
        public double DFPropMax { get { return _DFPropMax; } set { _DFPropMax = value; } }
        public double DFAnnVol { get { return _DFAnnVol; } set { _DFAnnVol = value; } }
        public double DFAnnPercent { get { return _DFAnnPercent; } set { _DFAnnPercent = value; } }
        public double DFAvgFlow { get { return _DFAvgFlow; } set { _DFAvgFlow = value; } }
        /// <summary>
        /// Passed to the score calculation after the percentile range in the order PHFrange,
        /// PVLrange, FFIrange, FFIYrs, FFIZeroYrs; defaults are PVL 1, PHF 75, FFI 75, 4 and 8
        /// years.
        /// </summary>
        private int _PVLrange;
        private int _PHFrange;
        private int _FFIrange;
        private int _FFIYrs;
        private int _FFIZeroYrs;
        public int PVLrange { get { return _PVLrange; } set { _PVLrange = value; } }
        public int PHFrange { get { return _PHFrange; } set { _PHFrange = value; } }
        public int FFIrange { get { return _FFIrange; } set { _FFIrange = value; } }
        public int FFIYrs { get { return _FFIYrs; } set { _FFIYrs = value; } }
        public int FFIZeroYrs { get { return _FFIZeroYrs; } set { _FFIZeroYrs = value; } }

        /// <summary>
        /// Each result starts at 0 and is copied by value; no method in this class computes them.
        /// </summary>
        private double _DFHFVResult;
        private double _DFLFVResult;
        private double _DFHMFResult;
        private double _DFLMFResult;
        private double _DFPHFResult;
        private double _DFPLFResult;
        private double _DFPVLResult;
        private double _DFSFSResult;
        private double _DFFFIResult;
        private double _DFIFDResult;
        public double DFHFVResult { get { return _DFHFVResult; } set { _DFHFVResult = value; } }
        public double DFLFVResult { get { return _DFLFVResult; } set { _DFLFVResult = value; } }
        public double DFHMFResult { get { return _DFHMFResult; } set { _DFHMFResult = value; } }
        public double DFLMFResult { get { return _DFLMFResult; } set { _DFLMFResult = value; } }
        public double DFPHFResult { get { return _DFPHFResult; } set { _DFPHFResult = value; } }
        public double DFPLFResult { get { return _DFPLFResult; } set { _DFPLFResult = value; } }
        public double DFPVLResult { get { return _DFPVLResult; } set { _DFPVLResult = value; } }
        public double DFSFSResult { get { return _DFSFSResult; } set { _DFSFSResult = value; } }
        public double DFFFIResult { get { return _DFFFIResult; } set { _DFFFIResult = value; } }
        public double DFIFDResult { get { return _DFIFDResult; } set { _DFIFDResult = value; } }



        // Data desiging design flows
        private double _designExtraFlow;
        /// <summary>
        /// Defaults to 0.0, as does the return period below.
        /// </summary>
        public double DesignExtraFlow
        {
            get { return _designExtraFlow; }
            set { _designExtraFlow = value; }
        }

        private int _designReturnPeriod;
        public int DesignReturnPeriod
        {
            get { return _designReturnPeriod; }
            set { _designReturnPeriod = value; }
        }

        /// <summary>
        /// Starts as an empty TimeSeries; copies share the same object.
        /// </summary>
        private TimeSeries _shortfallTS;
        public TimeSeries ShortfallTS
        {
            get { return _shortfallTS; }
            set { _shortfallTS=value; }
        }

        /// <summary>
        /// Copies share these string lists and the summary lists below with their source.
        /// </summary>
        private List<string> _tSNames;
        public List<string> TSNames
        {
            get { return _tSNames; }
            set { _tSNames = value; }
        }

        private List<string> _tSStart;
        public List<string> TSStart
        {
            get { return _tSStart; }
            set { _tSStart = value; }
        }

        private List<string> _tSEnd;
        public List<string> TSEnd
        {
            get { return _tSEnd; }
            set { _tSEnd = value; }
        }

        public List<string> MAFs
        {
            get { return _MAFs; }
            set { _MAFs = value; }
        }

        public List<string> MinofMonthlys
        {
            get { return _minofMonthlys; }
            set { _minofMonthlys = value; }
        }

        public List<string> MaxofMonthlys
        {
            get { return _maxofMonthlys; }
            set { _maxofMonthlys = value; }
        }

        public List<string> AvgofMonthlys
        {
            get { return _avgofMonthlys; }
            set { _avgofMonthlys = value; }
        }

        public List<string> P10s
        {
            get { return _P10s; }
            set { _P10s = value; }
        }

        public List<string> P25s
        {
            get { return _P25s; }
            set { _P25s = value; }
        }

        public List<string> P50s
        {
            get { return _P50s; }
            set { _P50s = value; }
        }

        public List<string> P75s
        {
            get { return _P75s; }
            set { _P75s = value; }
        }

        public List<string> P90s
        {
            get { return _P90s; }
            set { _P90s = value; }
        }

        public List<string> Haines
        {
            get { return _Haines; }
            set { _Haines = value; }
        }
 
        private List<string> _MAFs;
 
        private List<string> _minofMonthlys;
 
        private List<string> _maxofMonthlys;
 
        private List<string> _avgofMonthlys;
 
        private List<string> _P10s;
 
        private List<string> _P25s;
 
        private List<string> _P50s;
 
        private List<string> _P75s;
 
        private List<string> _P90s;
 
        private List<string> _Haines;
 


        /// <summary>
        /// Create an empty project
        /// </summary>
        public Project()
        {
            // The three-argument-free defaults below are what every new project starts with; the
            // copy constructor bypasses them entirely.
            SeriesList = new ObservableCollection<TimeSeriesData>();
            Reference = new TimeSeriesData();
            Test = new TimeSeriesData();
            AcceptableGapPercent = 20;
            RefStartYear = 1900;
            RefEndYear = 2010;
            TestStartYear = 1900;
            TestEndYear = 2010;
            StartYear = 1900;
            EndYear = 2010;
            StartMonth = 1;
            EndMonth = 12;
            ReportYearStartOption = "dry";
            ReportYearStartMonth = 1;
            DrySeasonLength = 6;
            UpperRange = 75;
            LowerRange = 25;
            ReportFlowAsTotal = false;
            NorthernHemisphere = true;

            SetHFV = 1;
            SetHMF = 1;
            SetLFV = 1;
            SetLMF = 1;
            SetPHF = 1;
            SetPLF = 1;
            SetPVL = 1;
            SetSFS = 1;
            SetFFI = 1;

            MinAnnVol = 0;
            MinAnnPercent = 0;
            MinScore = 0;
            MinAvgFlow = 0;
            MinMonthlyFlow = new List<double>();
            MinMonthlyFlowTS = new TimeSeries();
            MinMonthlyFlowTSFullRecord = new TimeSeries();

            // Data starts in base units and display in thousands, so with NewData false the first
            // RescaleInput uses factor 1000 / 1 = 1000.
            UnitsOld = "1";
            UnitsNew = "10^3";
            UnitsTot = false;

            LevelData = false;
            NewData = false;

            DesignMonthValues = new List<double>();
            DesignMonthMin = new List<double>();
            DesignMonthMax = new List<double>();

            DFPropMin = 0.0;
            DFPropMax = 1.0;
            DFPropValue = 1.0;
            DFAnnPercent = 100.0;
            DFAnnVol = 0.0;
            DFAvgFlow = 0.0;

            PVLrange = 1;
            PHFrange = 75;
            FFIrange = 75;
            FFIYrs = 4;
            FFIZeroYrs = 8;

            DFHFVResult = 0;
            DFHMFResult = 0;
            DFIFDResult = 0;
            DFLFVResult = 0;
            DFLMFResult = 0;
            DFPHFResult = 0;
            DFPLFResult = 0;
            DFPVLResult = 0;
            DFSFSResult = 0;
            DFFFIResult = 0;

            DesignExtraFlow = 0.0;
            DesignReturnPeriod = 0;

            // Twelve zero entries per design month list.
            for (int i = 0; i < 12; i++)
            {
                this.DesignMonthMin.Add(0.0);
                this.DesignMonthMax.Add(0.0);
                this.DesignMonthValues.Add(0.0);
            }

            ShortfallTS = new TimeSeries();

            TSNames = new List<string>();
            TSStart = new List<string>();
            TSEnd = new List<string>();
            MAFs = new List<string>();
            MinofMonthlys = new List<string>();
            MaxofMonthlys = new List<string>();
            AvgofMonthlys = new List<string>();
            P10s = new List<string>();
            P25s = new List<string>();
            P50s = new List<string>();
            P75s = new List<string>();
            P90s = new List<string>();
            Haines = new List<string>();

            // Three entries per list: start and end get the placeholder "N/A", the names and
            // statistics empty strings.
            for (int i = 0; i < 3; i++)
            {
                this.TSNames.Add("");
                this.TSStart.Add("N/A");
                this.TSEnd.Add("N/A");
                this.MAFs.Add("");
                this.MinofMonthlys.Add("");
                this.MaxofMonthlys.Add("");
                this.AvgofMonthlys.Add("");
                this.P10s.Add("");
                this.P25s.Add("");
                this.P50s.Add("");
                this.P75s.Add("");
                this.P90s.Add("");
                this.Haines.Add("");
            }
        }

        /// <summary>
        /// Return an exact memberwise copy of the Project
        /// </summary>
        /// <param name="project"></param>
        private void Copy(Project project)
        {
            // A new collection holding the same items: adding or removing series in one project
            // leaves the other's list alone, but flag or colour changes on an item show in both.
            SeriesList = new ObservableCollection<TimeSeriesData>(project.SeriesList);
            // Reference and Test stay the very objects the source holds.
            Reference = project.Reference;
            Test = project.Test;
            AcceptableGapPercent = project._acceptableGapPercent;
            RefStartYear = project._refStartYear;
            RefEndYear = project._refEndYear;
            TestStartYear = project._testStartYear;
            TestEndYear = project._testEndYear;
            StartYear = project._startYear;
            EndYear = project._endYear;
            StartMonth = project._startMonth;
            EndMonth = project._endMonth;
            ReportYearStartOption = project._reportYearStartOption;
            ReportYearStartMonth = project._reportYearStartMonth;
            DrySeasonLength = project._drySeasonLength;
            UpperRange = project._upperRange;
            LowerRange = project._lowerRange;
            ReportFlowAsTotal = project._reportFlowAsTotal;
            NorthernHemisphere = project._northernHemisphere;

            SetHFV = project._setHFV;
            SetHMF = project._setHMF;
            SetLFV = project._setLFV;
            SetLMF = project._setLMF;
            SetPHF = project._setPHF;
            SetPLF = project._setPLF;
            SetPVL = project._setPVL;
            SetSFS = project._setSFS;
            SetFFI = project._setFFI;

            MinAnnVol = project._minAnnVol;
            MinAnnPercent = project._minAnnPercent;
            MinAvgFlow = project._minAvgFlow;
            // List and series members from here on are assigned by reference, so both projects
            // share them; only value-type and string settings become independent.
            MinMonthlyFlow = project._minMonthlyFlow;
            MinMonthlyFlowTS = project._minMonthlyFlowTS;
            MinMonthlyFlowTSFullRecord = project._minMonthlyFlowTSFullRecord;
            MinScore = project._minScore;

            UnitsOld = project._unitsOld;
            UnitsNew = project._unitsNew;
            UnitsTot = project._unitsTot;
            LevelData = project._levelData;
            NewData = project._newData;

            DesignMonthValues = project._designMonthValues;
            DesignMonthMax = project._designMonthMax;
            DesignMonthMin = project._designMonthMin;

            DFPropMax = project._DFPropMax;
            DFPropMin = project._DFPropMin;
            DFPropValue = project._DFPropValue;
            DFAnnVol = project._DFAnnVol;
            DFAnnPercent = project._DFAnnPercent;
            DFAvgFlow = project._DFAvgFlow;

            PVLrange = project._PVLrange;
            PHFrange = project._PHFrange;
            FFIrange = project._FFIrange;
            FFIYrs = project._FFIYrs;
            FFIZeroYrs = project._FFIZeroYrs;

            DFHFVResult =project._DFHFVResult;
            DFHMFResult =project._DFHMFResult;
            DFIFDResult =project._DFIFDResult;
            DFLFVResult =project._DFLFVResult;
            DFLMFResult =project._DFLMFResult;
            DFPHFResult =project._DFPHFResult;
            DFPLFResult =project._DFPLFResult;
            DFPVLResult =project._DFPVLResult;
            DFSFSResult =project._DFSFSResult;
            DFFFIResult = project._DFFFIResult;

            DesignExtraFlow = project._designExtraFlow;
            DesignReturnPeriod = project._designReturnPeriod;

            ShortfallTS = project._shortfallTS;

            TSNames = project._tSNames;
            TSStart = project._tSStart;
            TSEnd = project._tSEnd;
            MAFs = project._MAFs;
            MinofMonthlys = project._minofMonthlys;
            MaxofMonthlys = project._maxofMonthlys;
            AvgofMonthlys = project._avgofMonthlys;
            P10s = project._P10s;
            P25s = project._P25s;
            P50s = project._P50s;
            P75s = project._P75s;
            P90s = project._P90s;
            Haines = project._Haines;
        }

        /// <summary>
        /// Returns an exact memberwise copy of given Project
        /// </summary>
        /// <param name="project"></param>
        public Project(Project project)
        {
            // Does not run the parameterless constructor, so every member comes from the source; a
            // null argument throws NullReferenceException inside Copy.
            Copy(project);
        }

        /// <summary>
        /// Makde a copy of the current project
        /// </summary>
        public Project Copy()
        {
            return new Project(this);
        }

        public void OnListItemChanged()
        {
            // The null check makes raising the event a no-op when nothing is subscribed.
            if (ListItemChanged != null)
                ListItemChanged();
        }

        public ZENNODORMetrics CalculateZENNODORScores(TimeSeries reference, TimeSeries test)
        {
            // Only StartMonth, DrySeasonLength, the percentile range and the five range and year
            // settings reach the calculation; the multipliers, period years and units are not
            // passed.
            ZENNODORMetrics result = ZENNODORMetrics.CalculateZENNODORScores(reference, test, StartMonth, DrySeasonLength,
                                                     UpperRange, LowerRange, PHFrange, PVLrange, FFIrange,
                                                     FFIYrs, FFIZeroYrs);

            // The annual list is filled with argument 2 before returning, so callers receive it
            // already set.
            result.AnnualResultsList = result.GetAnnualResultList(2);
            return result;
        }
        /// <summary>
        /// Scale the input to the selected units
        /// </summary>
        /// <param name="inputTS"></param>
        /// <returns></returns>
        public TimeSeries RescaleInput(TimeSeries inputTS)
        {
            // For new data the old unit is forced to base units before the comparison.
            if (NewData)
                UnitsOld = "1";

            // Equal unit strings skip scaling and return the same TimeSeries object that was
            // passed in.
            if (UnitsNew != UnitsOld)
            {
                double oldFactor = 1;
                double newFactor = 1;
                double factor = 1;

                // Unrecognised strings leave the factor at 1.
                if (UnitsOld == "1")
                    oldFactor = 1;
                if (UnitsOld == "10^3")
                    oldFactor = 1000;
                if (UnitsOld == "10^6")
                    oldFactor = 1000000;
                if (UnitsOld == "10^9")
                    oldFactor = 1000000000;

                if (UnitsNew == "1")
                    newFactor = 1;
                if (UnitsNew == "10^3")
                    newFactor = 1000;
                if (UnitsNew == "10^6")
                    newFactor = 1000000;
                if (UnitsNew == "10^9")
                    newFactor = 1000000000;

                // Worked example: UnitsOld "10^3" and UnitsNew "10^6" give 1000000 / 1000 = 1000;
                // going from "10^6" back to "1" gives 1 / 1000000 = 0.000001.
                factor = newFactor / oldFactor;

                // The series returned by ScaleChange replaces inputTS and is what the caller gets.
                inputTS = inputTS.ScaleChange(factor);
            }
            // Storing the new unit as the old one makes later calls see no change, unless NewData
            // is still set, in which case the next call resets UnitsOld to "1" again.
            if (NewData)
            {
                UnitsOld = UnitsNew;
            }
            return inputTS;
        }

        /// <summary>
        /// Computes the same factor as RescaleInput without touching a series, with the same side
        /// effect on UnitsOld when NewData is set; returns 1 when the unit strings match.
        /// </summary>
        public double GetScaleFactor()
        {
            double factor = 1;
            if (NewData)
                UnitsOld = "1";

            if (UnitsNew != UnitsOld)
            {
                double oldFactor = 1;
                double newFactor = 1;

                if (UnitsOld == "1")
                    oldFactor = 1;
                if (UnitsOld == "10^3")
                    oldFactor = 1000;
                if (UnitsOld == "10^6")
                    oldFactor = 1000000;
                if (UnitsOld == "10^9")
                    oldFactor = 1000000000;

                if (UnitsNew == "1")
                    newFactor = 1;
                if (UnitsNew == "10^3")
                    newFactor = 1000;
                if (UnitsNew == "10^6")
                    newFactor = 1000000;
                if (UnitsNew == "10^9")
                    newFactor = 1000000000;

                factor = newFactor / oldFactor;
            }
            if (NewData)
            {
                UnitsOld = UnitsNew;
            }
            return factor;
        }

        /// <summary>
        /// Checks the flags in SeriesList, not the Reference property, so it can return false while
        /// Reference still holds a series.
        /// </summary>
        public bool HasReference()
        {
            foreach (TimeSeriesData series in SeriesList)
                if (series.IsReference) return true;
            return false;
        }

        public bool HasTest()
        {
            foreach (TimeSeriesData series in SeriesList)
                if (series.IsTest) return true;
            return false;
        }
        public Color GetAvailableColor()
        {
            // Eight palette colours; the series count against this count chooses the branch below.
            List<Color> colors = new List<Color>() { Colors.CornflowerBlue, Colors.Crimson, Colors.LimeGreen, Colors.Peru, Colors.Yellow, Colors.Orchid, Colors.MediumAquamarine, Colors.SkyBlue};

            // With fewer series than colours at least one palette colour is unused, so the search
            // never runs past the end of the palette.
            if (SeriesList.Count < colors.Count)
            {
                // Use colors until they start to run out
                int colorIndex = 0;
                Color color = colors[colorIndex];
                bool goodColor = true;

                // Each time a series already has the candidate colour, the candidate moves to the
                // next palette entry and the scan restarts; the loop ends at the first colour no
                // series has. For example, if series use CornflowerBlue and LimeGreen, the result
                // is Crimson.
                while (goodColor)
                {
                    goodColor = false;
                    foreach (TimeSeriesData series in SeriesList)
                    {
                        if (series.Color.Color == color)
                        {
                            goodColor = true;
                            colorIndex++;
                            color = colors[colorIndex];
                            break;
                        }
                    }
                }
                return color;
            }
            else
            {
                // Run out of good colors!, reuse them
                int colorIndex = SeriesList.Count % colors.Count;
                // Eight or more series cycle through the palette by count: 10 series give 10 % 8 =
                // 2, LimeGreen, whether or not it is already in use.
                return colors[colorIndex];
            }
        }

        /// <summary>
        /// Add the given TimeSeriesData
        /// </summary>
        /// <param name="data"></param>
        public void AddData(TimeSeriesData data)
        {
            // A new reference or test series takes the role from any existing holder first,
            // keeping each role on one item.
            if (data.IsReference || data.IsTest) // do one or the other
            {
                foreach (TimeSeriesData series in SeriesList)
                {
                    if (data.IsReference && series.IsReference)
                        series.IsReference = false;
                    if (data.IsTest && series.IsTest)
                        series.IsTest = false;
                }
            }
            // Reference and Test change only when the new series claims that role; otherwise they
            // keep their previous values.
            SeriesList.Add(data);
            if (data.IsReference) Reference = data;
            if (data.IsTest) Test = data;
            OnListItemChanged();
        }

        /// <summary>
        /// Returns the first flagged series or null, unlike the Reference property, which starts
        /// non-null.
        /// </summary>
        public TimeSeriesData GetReference()
        {
            foreach (TimeSeriesData series in SeriesList)
                if (series.IsReference) return series;
            return null;
        }

        public TimeSeriesData GetTest()
        {
            foreach (TimeSeriesData series in SeriesList)
                if (series.IsTest) return series;
            return null;
        }
       
        /// <summary>
        /// Set the visibility of the given TimeSeriesData
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isVisible"></param>
        public void SetVisibility(TimeSeriesData data, bool isVisible)
        {
            // The series need not belong to SeriesList; the flag is set and the event raised
            // either way.
            data.IsVisible = isVisible;
            OnListItemChanged();
        }

        /// <summary>
        /// Set the given TimeSeriesData to the reference TimeSeriesData
        /// </summary>
        /// <param name="data"></param>
        public void SetAsReference(TimeSeriesData data)
        {
            // Flags are cleared on every listed series before data is flagged, so if data is
            // already in the list its own flag is cleared and then set again; reversing the order
            // would leave no series flagged. Data need not be in the list.
            Reference = data;
            foreach (TimeSeriesData series in SeriesList)
                if (series.IsReference) series.IsReference = false;
            data.IsReference = true;
            OnListItemChanged();
        }

        /// <summary>
        /// Set the given TimeSeriesData to the test TimeSeriesData
        /// </summary>
        /// <param name="data"></param>
        public void SetAsTest(TimeSeriesData data)
        {
            // Same order as SetAsReference, applied to the IsTest flag.
            Test = data;
            foreach (TimeSeriesData series in SeriesList)
                if (series.IsTest) series.IsTest = false;
            data.IsTest = true;
            OnListItemChanged();
        }

        /// <summary>
        /// Removes the given TimeSeriesData from the list of TimeSeriesData
        /// </summary>
        /// <param name="data"></param>
        public void RemoveData(TimeSeriesData data)
        {
            // Raises no ListItemChanged and leaves Reference, Test and the item's flags as they
            // were; removing an item not in the list does nothing.
            SeriesList.Remove(data);
        }
    }

}
