/*
 * Holds a date-keyed series of nullable numbers, kept in ascending date order by the base sorted
 * list, and derives statistics and reshaped series from it. Index-based access (GetKey, ElementAt,
 * UpdateValueAt) underlies most loops, and most analysis methods work on a Clone so the instance
 * keeps its entries. The calendar-month grouping in GetMonthlyLists, with January at index 0,
 * feeds the monthly medians, seasonal start months, ranking and HainesClass. HainesClass chains
 * the other methods in order: it checks for gaps, regularises the dates and fills nulls, converts
 * to monthly totals, trims to whole years and then reads monthly shares of the annual total.
 * Conversions between daily and monthly steps, and between monthly totals and per-second averages,
 * each return a new series.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleTec.Classes
{
    /// <summary>
    /// Because the base is SortedList, each date appears at most once and Add with an existing date
    /// throws ArgumentException; every index i used by the methods below counts entries in
    /// ascending date order.
    /// </summary>
    public class TimeSeries : SortedList<DateTime, double?>
    {
        private string _Name;
        /// <summary>
        /// Label carried by copies and conversions; series built with the parameterless
        /// constructor, such as those returned by Extract and the per-year block methods, carry an
        /// empty Name.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public TimeSeries()
        {
            // Default constructor
            // Name is assigned empty string ""
            this.Name = string.Empty;
        }
        public TimeSeries(string name)
        {
            Name = name;
        }
        /// <summary>
        /// The base constructor copies every key/value pair into a new list, so adding or removing
        /// entries in either series leaves the other unchanged; this overload is also the one
        /// chosen when a TimeSeries is passed, so Name is carried across.
        /// </summary>
        public TimeSeries(TimeSeries series)
            : base(series)
        {
            Name = series.Name;
        }

        public TimeSeries(string name, IDictionary<DateTime, double?> series)
            : base(series)
        {
            Name = name;
        }
        /// <summary>
        /// Any SortedList of the same key and value types can be wrapped; Name starts empty because
        /// a plain SortedList has none.
        /// </summary>
        public TimeSeries(SortedList<DateTime, double?> series)
            : base(series)
        {
            this.Name = string.Empty;
        }

        /// <summary>
        /// Keys and values are value types, so the copy is fully independent; callers such as
        /// MovingAverage and FillGaps rely on this to edit the copy.
        /// </summary>
        public TimeSeries Clone()
        {
            return new TimeSeries(this);
        }

        /// <summary>
        /// Copies all keys into a new list on each call, so a loop over every index repeats that
        /// copy once per step; i outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public DateTime GetKey(int i)
        {
            List<DateTime> keyList = this.Keys.ToList<DateTime>();
            return keyList[i];
        }
        /// <summary>
        /// Returns the value at position i in date order; being an instance method it is chosen
        /// over the LINQ ElementAt extension for TimeSeries receivers, and it copies all values on
        /// each call like GetKey.
        /// </summary>
        public double? ElementAt(int i)
        {
            List<double?> ValList = this.Values.ToList<double?>();
            return ValList[i];
        }

        /// <summary>
        /// Requests reaching past either end are clamped to the first and last keys, so on an empty
        /// series Keys[0] throws; the returned series has an empty Name.
        /// </summary>
        public TimeSeries Extract(DateTime start, DateTime end)
        {
            // trims series keeping all dates between start and end
            // makes TimeSeries of all dates/values between start and finish
            if (start < this.Keys[0])
                start = this.Keys[0];
            if (end > this.Keys[this.Count - 1])
                end = this.Keys[this.Count - 1];

            DateTime thisKey = new DateTime();
            TimeSeries newSeries = new TimeSeries();

            foreach (KeyValuePair<System.DateTime, double?> o in this)
            {
                // When start falls on day 1, each key is compared by the first day of its month,
                // so whole months are kept up to end's month: with start 1 Jan 2000 and end 15 Mar
                // 2000, a key of 20 Mar 2000 maps to 1 Mar 2000 and is kept. Clamping can move
                // start off day 1, which switches to exact comparison.
                if (start.Day == 1)
                    thisKey = new DateTime(o.Key.Year, o.Key.Month, 1);
                else
                {
                    thisKey = o.Key;
                }
                if ((thisKey >= start) && (thisKey <= end))
                    newSeries.Add(o.Key, o.Value);
            }
            return newSeries;
        }

        /// <summary>
        /// Removing and re-adding the same key keeps the entry at index i and leaves Count
        /// unchanged, so callers may update inside a loop over indexes.
        /// </summary>
        public void UpdateValueAt(int i, double? Val)
        {
            DateTime thisKey = new DateTime();
            thisKey = this.GetKey(i);
            this.RemoveAt(i);
            this.Add(thisKey, Val);
        }

        public TimeSeries NonNullSeries()
        {
            // An entry is dropped when its value is null or NaN; the result keeps this series'
            // Name.
            var noNulls = this.Where(item => item.Value.HasValue && !double.IsNaN(item.Value.Value));

            //Each where item (key) grab based on key
            IDictionary<DateTime, double?> data = noNulls.ToDictionary(o => o.Key, o => o.Value);

            return new TimeSeries(this.Name, data);
        }


        /// <summary>
        /// Keys are ascending, so the years come out ascending with no duplicates; the block
        /// methods below use position j in this list to label their j-th block.
        /// </summary>
        public List<int> ListOfYears()
        {
            //List containing number of years within timeseries
            List<DateTime> keyList = this.Keys.ToList<DateTime>();
            List<int> yearList = new List<int>();
            for (int i = 0; i < keyList.Count; i++)
            {
                if (!yearList.Contains(keyList[i].Year))
                yearList.Add(keyList[i].Year);
            }
            return yearList;

        }

        /// <summary>
        /// Returns the 1-based calendar month that starts the run of dryLength consecutive months
        /// with the smallest total of monthly medians, wrapping from December into January. The
        /// (double) cast of each median throws if some calendar month has no non-null values.
        /// </summary>
        public int DrySeasonStartMedians(int dryLength)
        {
            TimeSeries monthlyTS = this.Clone();

            // Time series of monthly medians
            List<double> monthlyMedians = new List<double>();
            // Store time series of dry season lengths
            List<double> sumDrySeason = new List<double>();
            // Calculation used; dry season sum
            // Added value for each month
            double sumFlows = 0;

            List<List<double?>> monthlyLists = new List<List<double?>>();
            monthlyLists = monthlyTS.GetMonthlyLists();
            for (int i = 0; i < 12; i++)
            {
                monthlyMedians.Add((double)PercentileFromList(monthlyLists[i], 50));
            }

            // ASSERTION: monthlyMedians is a time series of monthly medians

            int indexNext = 0;

            for (int i = 0; i < 12; i++)
            {
                // Sum flows of each consecutive x months
                for (int u = 0; u < dryLength; u++)
                {
                    // Wrap example: dryLength 3 and i = 11 add the medians at indexes 11, 0 and 1,
                    // that is December, January and February; the index is reduced by 12 only
                    // once.
                    if (i + u < 12)
                        indexNext = i + u;
                    else
                        indexNext = i + u - 12;
                    sumFlows = sumFlows + monthlyMedians[indexNext];
                }
                sumDrySeason.Add(sumFlows);
                sumFlows = 0;

            }

            // IndexOf of the minimum picks the earliest month on ties; adding 1 turns index 0 into
            // month 1 (January).
            return sumDrySeason.IndexOf(sumDrySeason.Min()) + 1;
        }

        /// <summary>
        /// Averages each entry with the following dryLength-1 entries, then returns the 1-based
        /// calendar month whose median of those averages is lowest, so the month found is the first
        /// month of the lowest window.
        /// </summary>
        public int DrySeasonStartMovingAvg(int dryLength)
        {
            TimeSeries monthlyTS = this.Clone();

            TimeSeries drySeasonTS = MovingAverage(monthlyTS, dryLength);

            // ASSERTION: drySeasonTS is monthly flows Moving average.
            List<List<double?>> flowTimeSeriesMonthlyLists = new List<List<double?>>();

            flowTimeSeriesMonthlyLists = drySeasonTS.GetMonthlyLists();

            // ASSERTION: flowTimeSeriesMonthlyLists is the TimeSeries
            // broken down into 12 lists of 12 climatological months with numbers.
            List<double?> flowTimeSeriesMonthlyMedians = new List<double?>();

            for (int i = 0; i < 12; i++)
            {
                // Median per calendar month of the averaged series; the cast throws when a month
                // has no values.
                flowTimeSeriesMonthlyMedians.Add((double)PercentileFromList(flowTimeSeriesMonthlyLists[i], 50));
            }

            // ASSERTION: flowTimeSeriesMonthlyMedians is a list of 12 Decimals

            return flowTimeSeriesMonthlyMedians.IndexOf(flowTimeSeriesMonthlyMedians.Min()) + 1;
        }

        /// <summary>
        /// Mirror of DrySeasonStartMovingAvg using the maximum: returns the 1-based month that
        /// begins the highest window of wetLength entries, earliest month on ties.
        /// </summary>
        public int WetSeasonStartMovingAvg(int wetLength)
        {
            TimeSeries monthlyTS = this.Clone();

            TimeSeries wetSeasonTS = MovingAverage(monthlyTS, wetLength);

            // ASSERTION: wetSeasonTS is monthly flows Moving average.
            List<List<double?>> flowTimeSeriesMonthlyLists = new List<List<double?>>();

            flowTimeSeriesMonthlyLists = wetSeasonTS.GetMonthlyLists();

            // ASSERTION: flowTimeSeriesMonthlyLists is the TimeSeries
            // broken down into 12 lists of 12 climatological months with numbers.
            List<double?> flowTimeSeriesMonthlyMedians = new List<double?>();

            for (int i = 0; i < 12; i++)
            {
                flowTimeSeriesMonthlyMedians.Add((double)PercentileFromList(flowTimeSeriesMonthlyLists[i], 50));
            }

            // ASSERTION: flowTimeSeriesMonthlyMedians is a list of 12 Decimals
            int WetOnset = 0;
            WetOnset = flowTimeSeriesMonthlyMedians.IndexOf(flowTimeSeriesMonthlyMedians.Max()) + 1;

            return WetOnset;
        }

        /// <summary>
        /// Collects one maximum per block, where a block opens at an entry in startMonth and runs
        /// until the key reaches one year past that entry; entries outside any block are skipped.
        /// </summary>
        public TimeSeries MaxMonthlyflows(int startMonth)
        {
            TimeSeries rawTS = this.Clone();

            List<int> yearsOfData = ListOfYears();
            // make sure its less than count - 1
            // if months are in sequence in an 'iffy fashion'
            // the sequence will not work
            double maxVal = 0;
            int j = 0;
            TimeSeries maxFlows = new TimeSeries();
            int i = 0;
            // The last entry alone never opens a block because the scan stops at Count-1.
            while (i < (Count - 1))
            {
                if (rawTS.GetKey(i).Month == startMonth)
                {
                    // The block's first value seeds the maximum, so the result may be negative; a
                    // null value here throws on the cast, while null values later in the block
                    // fail the comparison and are ignored.
                    maxVal = (double)rawTS.ElementAt(i );
                    DateTime nextYear = rawTS.GetKey(i).AddYears(1);

                    do
                    {
                        if (rawTS.ElementAt(i) > maxVal)
                            maxVal = (double)rawTS.ElementAt(i);
                        // increment i internal to while loop
                        // so unessesary code not executed
                        i++;
                    }
                    while ((i < rawTS.Count) && (rawTS.GetKey(i) < nextYear));
                    // Block j is stored under 1 January of the j-th distinct year of the whole
                    // series, not of the year its first entry falls in: a series starting in
                    // January 2000 with startMonth 10 stores its October 2000 to September 2001
                    // block under 1 Jan 2000.
                    maxFlows.Add(new System.DateTime(yearsOfData[j], 1, 1), maxVal);
                    j++;
                    maxVal = 0;
                }
                else
                    i++;

            }

            return maxFlows;
        }

        /// <summary>
        /// Same block scan as MaxMonthlyflows but keeps each block's minimum, with Double.MaxValue
        /// as the reset before the next block's first value replaces it.
        /// </summary>
        public TimeSeries MinMonthlyflows(int startMonth)
        {
            TimeSeries rawTS = this.Clone();
            List<int> yearsOfData = ListOfYears();

            // TimeSeries containing minimum value from each year
            double minVal = Double.MaxValue;
            int j = 0;
            TimeSeries minFlows = new TimeSeries();
            int i = 0;
            while (i < (Count - 1))
            {
                if (rawTS.GetKey(i).Month == startMonth)
                {
                    minVal = (double)rawTS.ElementAt(i);
                    DateTime nextYear = rawTS.GetKey(i).AddYears(1);

                    // Besides the one-year limit, the block also ends at the next entry in
                    // startMonth, so with one entry per month a block covers up to twelve entries,
                    // while with several entries per month each entry in startMonth opens its own
                    // block.
                    do
                    {
                        if (rawTS.ElementAt(i) < minVal)
                            minVal = (double)rawTS.ElementAt(i);
                        // increment i internal to while loop
                        // so unessesary code not executed
                        i++;
                    }
                    while ((i < rawTS.Count) && (rawTS.GetKey(i).Month != startMonth) && (rawTS.GetKey(i) < nextYear));
                    minFlows.Add(new System.DateTime(yearsOfData[j], 1, 1), minVal);
                    j++;
                    minVal = Double.MaxValue;
                }
                else
                    i++;

            }

            return minFlows;

        }

        /// <summary>
        /// Start of the year beginning in startMonth that contains today: with startMonth 10, 15
        /// Mar 2010 gives 1 Oct 2009 and 20 Oct 2010 gives 1 Oct 2010.
        /// </summary>
        public DateTime YearStart(DateTime today, int startMonth)
        {
            int year = 0;
                    // if current time in year before indicated start month
                if (today.Month < startMonth)
                    year = today.Year - 1;
                else
                    year = today.Year;
                    // if not, current year

            return new DateTime(year, startMonth, 1);
        }
        /// <summary>
        /// Last day of that same year: the year ends in the month before startMonth (December when
        /// startMonth is 1). With startMonth 10 the ending month is 9, so 15 Mar 2010 gives 30 Sep
        /// 2010 and 20 Oct 2010 gives 30 Sep 2011.
        /// </summary>
        public DateTime YearEnd(DateTime today, int startMonth)
        {
            int endingMonth = startMonth - 1;
            if (endingMonth == 0)
                endingMonth = 12;

            int Year = 0;
            if (today.Month > endingMonth)
                Year = today.Year + 1;
            else
                Year = today.Year;

            // find first day of next month and then minus a day to get end of month
            DateTime yearEnd = new DateTime(Year, endingMonth, 1);
            // Moving to the first of the following month and stepping back one day gives the
            // month's true length, including 29 February in leap years.
            yearEnd = yearEnd.AddMonths(1);
            return yearEnd.AddDays(-1);
        }


        /// <summary>
        /// Because YearStart always falls on day 1, Extract compares by month and keeps every entry
        /// of the ending month as well.
        /// </summary>
        public double? MaxvalueThisYear(DateTime today, int startMonth)
        {
            TimeSeries newTS = this.Clone();
            DateTime yearStart = newTS.YearStart(today, startMonth);


            DateTime yearEnd = newTS.YearEnd(today, startMonth);


            TimeSeries thisYear = newTS.Extract(yearStart, yearEnd);

            // The nullable Max overload skips null values and returns null when no non-null value
            // exists.
            return thisYear.Values.Max();
            
        }
        /// <summary>
        /// Same year window as MaxvalueThisYear; the nullable Min overload also skips null values.
        /// </summary>
        public double? MinvalueThisYear(DateTime today, int startMonth)
        {
            TimeSeries newTS = this.Clone();
            DateTime yearStart = newTS.YearStart(today, startMonth);
            DateTime yearEnd = newTS.YearEnd(today, startMonth);


            TimeSeries thisYear = newTS.Extract(yearStart, yearEnd);

            return thisYear.Values.Min();

        }

        /// <summary>
        /// Forward window: each entry i below Count-avgLength becomes the mean of raw entries i to
        /// i+avgLength-1, and the last avgLength entries keep their raw values. Values 1,2,3,4,5
        /// with avgLength 2 become 1.5,2.5,3.5,4,5. Sums read rawts while writes go to the copy, so
        /// earlier results never feed later windows; a null inside a window throws on the cast.
        /// </summary>
        private TimeSeries MovingAverage(TimeSeries rawts, int avgLength)
        {
            TimeSeries movingAvg = rawts.Clone();
            DateTime thisKey = new DateTime();

            double sumVals = 0;

            // The bound uses this.Count, which matches rawts because both callers pass a clone of
            // this series.
            for (int i = 0; i < (this.Count - avgLength); i++)
            {
                for (int j = 0; j < avgLength; j++)
                    sumVals = sumVals + (double)rawts.ElementAt(i + j);

                thisKey = movingAvg.GetKey(i);
                movingAvg.RemoveAt(i);
                movingAvg.Add(thisKey, sumVals / avgLength);
                sumVals = 0;

            }

            return movingAvg;
        }


        /// <summary>
        /// Returns twelve lists indexed 0 = January to 11 = December, each holding that month's
        /// values in date order, null values included, regardless of the series' time step.
        /// </summary>
        public List<List<double?>> GetMonthlyLists()
        {
            // create list of 12 months
            List<List<double?>> monthlyValues = new List<List<double?>>();
            for (int i = 0; i < 12; i++)
                monthlyValues.Add(new List<double?>());

            int monthNum = 0;
            for (int i = 0; i <= (Count - 1); i++)
            {
                monthNum = GetKey(i).Month - 1;
                monthlyValues[monthNum].Add(ElementAt(i));
            }
            return monthlyValues;
        }

        /// <summary>
        /// Same monthly grouping as GetMonthlyLists, then the requested percentile per month; a
        /// month with no non-null values yields null in its slot.
        /// </summary>
        public List<double?> PercentilesMonthly(double Percentile)
        {
            List<List<double?>> monthlyValues = new List<List<double?>>();
            List<double?> listPercentiles = new List<double?>();
            double? num = null;
            for (int i = 0; i < 12; i++)
                monthlyValues.Add(new List<double?>());

            int monthNum = 0;
            for (int i = 0; i <= (Count - 1); i++)
            {
                monthNum = GetKey(i).Month - 1;
                if (ElementAt(i).HasValue)
                    num = ElementAt(i);
                else
                    num = null;
                monthlyValues[monthNum].Add(num);
            }
            for (int i = 0; i < 12; i++)
                listPercentiles.Add(PercentileFromList(monthlyValues[i], Percentile));

            return listPercentiles;
        }

        /// <summary>
        /// Sums each season of seasLength months that opens at an entry in startMonth, ending
        /// before the key reaches the opening entry plus seasLength months. With monthly keys on
        /// day 1, startMonth 6 and seasLength 3, a season runs from 1 June to the entry before 1
        /// September, summing June, July and August. A null value throws on the cast.
        /// </summary>
        public TimeSeries SeasonTotalsTS(int startMonth, int seasLength) // seasLength must be < 12
        {
            TimeSeries rawTS = this.Clone();

            List<int> yearsOfData = ListOfYears();
            // make sure its less than count - 1
            // if months are in sequence in an 'iffy fashion'
            // the sequence will not work
            double valTot = 0;
            int j = 0;
            TimeSeries SeasonTotalflows = new TimeSeries();

            int i = 0;
            while (i < Count-1)
            {
                if (rawTS.GetKey(i).Month == startMonth)
                {
                    DateTime seasonEnd = rawTS.GetKey(i).AddMonths(seasLength);

                    do
                    {
                        valTot = valTot + (double)rawTS.ElementAt(i);
                        // increment i internal to while loop
                        // so unessesary code not executed
                        i++;
                    }
                    while ((i < Count) && (rawTS.GetKey(i) < seasonEnd));
                    // Season j is labelled with the j-th distinct year of the series, the same
                    // rule as MaxMonthlyflows.
                    SeasonTotalflows.Add(new System.DateTime(yearsOfData[j], 1, 1), valTot);
                    j++;
                    valTot = 0;
                }
                else
                    i++;

            }

            return SeasonTotalflows;
        }

        /// <summary>
        /// Same season scan as SeasonTotalsTS, keeping the largest value; the running maximum
        /// starts and is reset at 0, so a season of only negative values yields 0.
        /// </summary>
        public TimeSeries SeasonMaxTS(int startMonth, int seasLength) // seasLength must be < 12
        {
            TimeSeries rawTS = this.Clone();

            List<int> yearsOfData = ListOfYears();
            // make sure its less than count - 1
            // if months are in sequence in an 'iffy fashion'
            // the sequence will not work
            double valMax = 0;
            int j = 0;
            TimeSeries SeasonMaxflows = new TimeSeries();

            int i = 0;
            while (i < Count-1)
            {
                if (rawTS.GetKey(i).Month == startMonth)
                {
                    DateTime seasonEnd = rawTS.GetKey(i).AddMonths(seasLength);

                    do
                    {
                        if (valMax < (double)rawTS.ElementAt(i))
                            valMax = (double)rawTS.ElementAt(i);
                        // increment i internal to while loop
                        // so unessesary code not executed
                        i++;
                    }
                    while ((i < Count) && (rawTS.GetKey(i) < seasonEnd));
                    SeasonMaxflows.Add(new System.DateTime(yearsOfData[j], 1, 1), valMax);
                    j++;
                    valMax = 0;
                }
                else
                    i++;

            }

            return SeasonMaxflows;
        }

        /// <summary>
        /// Splits the series into consecutive one-year windows from the first key and ranks values
        /// inside each window with RankOrder, so ranks restart at 0 for every year. Only
        /// NumWholeYears windows are used, and entries after the last whole year are left out.
        /// </summary>
        public TimeSeries RankFlow()
        {
            DateTime yearStart = new DateTime();
            yearStart = GetKey(0);
            DateTime yearEnd = new DateTime();
            yearEnd = yearStart.AddYears(1);
            TimeSeries ranked = new TimeSeries(Name + " ranked");
            for (int i = 0; i < NumWholeYears(); i++)
            {
                // The window runs from the start date plus i years to the day before the next
                // anniversary; when the first key is on day 1, Extract widens this to whole
                // months.
                TimeSeries oneYear = new TimeSeries(Extract(yearStart.AddYears(i), yearEnd.AddYears(i).AddDays(-1)));
                TimeSeries oneRanked = new TimeSeries(oneYear.RankOrder());
                foreach (KeyValuePair<System.DateTime, double?> o in oneRanked)
                    ranked.Add(o.Key, o.Value);
            }
            return ranked;
        }

        /// <summary>
        /// Ranks the twelve calendar-month medians from 0 (lowest); tied medians share the lowest
        /// rank because IndexOf returns the first match. Medians 5, 3, 5 for the first three months
        /// sort to 3, 5, 5 and give ranks 1, 0, 1.
        /// </summary>
        public List<int> RankMonthlyMedians()
        {
            // Create a clone
            List<List<double?>> monthlyValues = new List<List<double?>>(this.GetMonthlyLists());

            List<double> Q50 = new List<double>();

            double medianVal = 0;

            for (int i = 0; i < 12; i++)
            {
                medianVal = (double)PercentileFromList(monthlyValues[i], 50);
                Q50.Add(medianVal);
            }

            List<double> rankQ50 = Q50.ToList();
            rankQ50.Sort();
            List<int> rankQ50Values = new List<int>();
            foreach (double num in Q50)
            {
                rankQ50Values.Add(rankQ50.IndexOf(num));
            }
            return rankQ50Values;
        }

        /// <summary>
        /// Percentile over non-null values, with the position counted from 1 as (p/100)*(n-1)+1 and
        /// interpolation between neighbours. Median of 1, 2, 3, 4: position 2.5, so the result lies
        /// between the 2nd and 3rd values, 2 + 0.5*(3-2) = 2.5; p = 0 gives position 1, the
        /// minimum.
        /// </summary>
        private double? PercentileFromList(List<double?> data, double p)
        {
            // This bit of code checks for null values within
            // sample necessary to avoid IComparable erros in sorting
            var noNull = new List<double?>(data);
            // Removing nulls before sorting keeps them out of the ordering and out of the count
            // used for the position.
            noNull.RemoveAll(item => !item.HasValue);


            // Returning null here is how PercentilesMonthly reports a month with no data; the
            // callers that cast to double throw instead.
            if (noNull.Count < 1) return null;      // sequence contains no elements
            noNull.Sort();
            if (p >= 100.0) return noNull[noNull.Count - 1];
            
            double position = 0;
            double leftNumber = 0, rightNumber = 0;

            // Weighted Average algorithm: Note: If the percentage falls between 2 observations then 
            // the formula will yield a WEIGHTED AVERAGE of these 2 observations.
            //  Example: 55th Percentile for these sorted values: (20,30,40,50,60)
            //  Position = 0.55 * (5-1) + 1 = 3.2
            //  Result= 40 + 0.2*( 50 - 40 ) = 42

            // Formula used:  P% = (p/100) * (count-1)+1;

            position = (p / 100) * (noNull.Count - 1)  + 1;

            //sample size of 1
            //This if statement if sample is one!~
            if (noNull.Count > 0)
            {
                //If sample size is only one, leftNumber = rightNumber
                if (position == 1)
                {
                    leftNumber = (double)noNull[0];
                    rightNumber = (double)noNull[0];
                }
                else if (position > 1 && position < noNull.Count)
                {
                    // Position 3.2 uses the sorted values at zero-based indexes 2 and 3, the two
                    // values around the fractional position.
                    leftNumber = (double)noNull[(int)(Math.Floor(position)) - 1];
                    rightNumber = (double)noNull[(int)(Math.Floor(position))];
                }
                else
                {
                    leftNumber = (double)noNull[noNull.Count - 1];
                    rightNumber = (double)noNull[noNull.Count - 1];
                }
            }
            // When both neighbours are equal, including positions that hit a value exactly or fall
            // outside the range, the interpolation step is skipped.
            if (leftNumber == rightNumber)
                return leftNumber;
            else
            {
                double n = position - Math.Floor(position);
                return (leftNumber) + (n)*(rightNumber - leftNumber);
            }

        }

        /// <summary>
        /// Classifies spacing by comparing the entry count with the span between first and last
        /// keys; checks run in order and a later match overwrites an earlier one. Monthly keys from
        /// 1 Jan 2000 to 1 Dec 2009 span 3622 days, so years = 9; the count of 120 reaches 108
        /// (Months), falls short of 3621 (Days) and exceeds 10 (Years), giving "Months". No match
        /// leaves an empty string, and an empty series throws.
        /// </summary>
        public string TimeStepCheck()
        {
            TimeSpan timeCheck = this.GetKey(this.Count - 1) - this.GetKey(0);
            // Integer division by 366 rounds the span down, so a span shorter than 366 days gives
            // 0 years and makes the Months test pass for any count.
            int years = timeCheck.Days / 366;
            string dataTimeStep = "";

            if (this.Count >= (years * 12))
                dataTimeStep = "Months";

            if (this.Count >= (timeCheck.Days - 1))
                dataTimeStep = "Days";

            if (this.Count <= (years + 1))
                dataTimeStep = "Years";

            return dataTimeStep;
        }

        /// <summary>
        /// Sums runs of consecutive entries sharing a month number into one entry keyed by the
        /// run's first date. Keys 30 Jan, 31 Jan and 1 Feb give an entry at 30 Jan holding the sum
        /// of the first two and one at 1 Feb. A null value makes its month's total null through
        /// nullable addition.
        /// </summary>
        public TimeSeries ConvertDailyTotToMonthlyTot()
        {
            TimeSeries Monthly = new TimeSeries(this.Name);
            int month = this.GetKey(0).Month;
            double? monthTotal = 0;

            DateTime key = new DateTime();
            key = this.GetKey(0);

            foreach (KeyValuePair<DateTime, double?> item in this)
            {
                // Only the month number is compared, not the year.
                if (item.Key.Month == month)
                    monthTotal = monthTotal + item.Value;
                else
                {
                    // A change of month closes the current run and starts the next run with the
                    // current entry's value and key.
                    Monthly.Add(key, monthTotal);
                    monthTotal = item.Value;
                    key = item.Key;
                    month = item.Key.Month;
                }

            }
            // The final run never meets a month change inside the loop, so it is added here.
            Monthly.Add(key, monthTotal);

            return Monthly;
        }

        /// <summary>
        /// Same month runs as ConvertDailyTotToMonthlyTot, but each run's total is divided by the
        /// number of entries in it; a null anywhere in the run makes its average null.
        /// </summary>
        public TimeSeries ConvertDailyAvgToMonthlyAvg()
        {
            TimeSeries Monthly = new TimeSeries(this.Name);
            int month = this.GetKey(0).Month;
            double? monthAvg = 0;
            int numVals = 0;
            DateTime Key = new DateTime();
            Key = this.GetKey(0);
            foreach (KeyValuePair<System.DateTime, double?> item in this)
            {
                if (item.Key.Month == month)
                {
                    monthAvg = monthAvg + item.Value;
                    numVals++;
                }
                else
                {
                    // numVals counts every entry in the run, null entries included.
                    Monthly.Add(Key, monthAvg / numVals);
                    monthAvg = item.Value;
                    numVals = 1;
                    Key = item.Key;
                    month = item.Key.Month;
                }

            }
            Monthly.Add(Key, monthAvg / numVals);
            return Monthly;
        }

        /// <summary>
        /// Divides each value by the number of seconds in the calendar month of its key: January
        /// has 31 days, 2,678,400 seconds, so a total of 2,678,400 becomes 1.0 per second, and
        /// February 2000 divides by 29 days, 2,505,600 seconds. Keys keep their original day.
        /// </summary>
        public TimeSeries ConvertMonthlyTotToAvg()
        {
            double? flow = 0;
            double numSeconds = 0;
            int month = 0;
            TimeSpan diff = new TimeSpan();
            DateTime thisDate = new DateTime();
            DateTime nextDate = new DateTime();
            TimeSeries avg = new TimeSeries(this.Name);

            foreach (KeyValuePair<DateTime, double?> item in this)
            {
                month = item.Key.Month;
                thisDate = new DateTime(item.Key.Year, month, 1);
                if (month < 12)
                    nextDate = new DateTime(item.Key.Year, month + 1, 1);
                else
                    nextDate = new DateTime(item.Key.Year + 1, 1, 1);

                // Subtracting the first of this month from the first of the next gives the exact
                // month length, with December rolling into January of the next year.
                diff = nextDate - thisDate;
                numSeconds = diff.TotalSeconds;
                flow = item.Value / numSeconds;
                avg.Add(item.Key, flow);
            }

            return avg;

        }

        /// <summary>
        /// Inverse of ConvertMonthlyTotToAvg: multiplies each value by the seconds in its key's
        /// calendar month; null values stay null.
        /// </summary>
        public TimeSeries ConvertMonthlyAvgToTot()
        {
            double? volume = 0;
            double numSeconds = 0;
            int month = 0;
            TimeSpan diff = new TimeSpan();
            DateTime thisDate = new DateTime();
            DateTime nextDate = new DateTime();
            TimeSeries tot = new TimeSeries(this.Name);

            foreach (KeyValuePair<DateTime, double?> item in this)
            {
                month = item.Key.Month;
                thisDate = new DateTime(item.Key.Year, month, 1);
                if (month < 12)
                    nextDate = new DateTime(item.Key.Year, month + 1, 1);
                else
                    nextDate = new DateTime(item.Key.Year + 1, 1, 1);

                diff = nextDate - thisDate;
                numSeconds = diff.TotalSeconds;
                volume = item.Value * numSeconds;
                tot.Add(item.Key, volume);
            }

            return tot;
        }

        /// <summary>
        /// Scales values in place and returns this same instance, not a copy; null values stay
        /// null.
        /// </summary>
        public TimeSeries ScaleChange(double multiplier)
        {
            for (int i = 0; i < this.Count; i++)
                this.UpdateValueAt(i, this.ElementAt(i) * multiplier);

            return this;

        }

        /// <summary>
        /// True when consecutive keys are either always the same number of days apart or always
        /// step the month number by the same amount. Needs at least two entries because of
        /// GetKey(1).
        /// </summary>
        public bool IsRegular()
        {
            // checks whether the steps between records are constant in days or in months
            DateTime previousDt = new DateTime();
            previousDt = this.GetKey(0);
            int daysDiff = 0;
            int prevDaysDiff = 0;
            bool daysRegular = true;
            int monthDiff = 1;
            int prevMonthDiff = 1;
            bool monthsRegular = true;

            // Seeds the first comparison with the day-of-year difference of the first two keys,
            // which equals their day gap only when both fall in the same year.
            prevDaysDiff = this.GetKey(1).DayOfYear - previousDt.DayOfYear;
            for (int i = 1; i < this.Count; i++)
            {
                daysDiff = (this.GetKey(i) - previousDt).Days;
                if ((daysDiff != prevDaysDiff) && daysRegular)
                    daysRegular = false;
                prevDaysDiff = daysDiff;

                monthDiff = this.GetKey(i).Month - previousDt.Month;
                // A step of -11 (December to January) is tolerated on either side, so monthly keys
                // 1 Nov, 1 Dec, 1 Jan, 1 Feb give steps 1, -11, 1 and still count as regular in
                // months even though their day gaps vary.
                if ((monthDiff != prevMonthDiff) && (monthDiff != -11) && (prevMonthDiff != -11) && monthsRegular)
                    monthsRegular = false;
                prevMonthDiff = monthDiff;

                previousDt = this.GetKey(i);
            }

            if (monthsRegular || daysRegular)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Uses the median gap between consecutive keys: "Days" when the median day gap truncates
        /// to 1, otherwise "Months" when the median month-number step truncates to 1, otherwise
        /// "other". Monthly data has day gaps of 28 to 31 but month steps of 1, so it yields
        /// "Months"; a single entry gives empty lists, medians of 0 and "other".
        /// </summary>
        public string TimeStepAsString()
        {
            // median step between records decides the time step
            DateTime previousDt = new DateTime();
            previousDt = this.GetKey(0);
            List<double> daysDiffs = new List<double>();
            List<double> monthDiffs = new List<double>();
            double medianDays = 0;
            double medianMonths = 0;

            for (int i = 1; i < this.Count; i++)
            {
                daysDiffs.Add((this.GetKey(i) - previousDt).Days);
                monthDiffs.Add(this.GetKey(i).Month - previousDt.Month);
                previousDt = this.GetKey(i);
            }

            // This overload places the position at (p/100)*(n+1) and returns 0 for an empty list.
            medianDays = PercentileFromList(daysDiffs, 50);
            medianMonths = PercentileFromList(monthDiffs, 50);

            if ((int)medianDays == 1)
                return "Days";
            else if ((int)medianMonths == 1)
                return "Months";
            else
                return "other";
        }

        /// <summary>
        /// Builds a new series on an even grid from the first key to the last key, taking each grid
        /// date's value from the matching entry or a nearby one, or null when none is found.
        /// </summary>
        public TimeSeries MakeRegular()
        {
            TimeSeries Regular = new TimeSeries(this.Name);
            int daysGap = 0;
            int monthGap = 0;

            DateTime thisDt = this.GetKey(0);
            DateTime rawDt = this.GetKey(0);
            DateTime previousDt = this.GetKey(0);
            DateTime nextDt = this.GetKey(0);
            DateTime lastRaw = this.GetKey(this.Count - 1);

            double? prevVal = null;
            bool monthsOk = true;

            string time = TimeStepAsString();
            if (time == "Days")
                daysGap = 1;
            if (time == "Months")
                monthGap = 1;
            if (time == "other")
                daysGap = (int)PercentileFromList(this.Keys.Zip(this.Keys.Skip(1), (earlier, later) => (double)(later - earlier).Days).ToList(), 50);

            // Monthly steps from a start that is not day 1 switch to month-end dates, because
            // adding a month to a late day cannot keep the day fixed across short months.
            if (monthGap == 1)
                if (rawDt.Day != 1)
                    monthsOk = false;

            do
            {
                if (monthsOk)
                    nextDt = previousDt.AddMonths(monthGap);
                else
                {
                    // Jumping two months, moving to day 1 and stepping back one day lands on the
                    // last day of the next month: from 31 Jan this gives 28 or 29 Feb, and every
                    // later step stays on a month end.
                    nextDt = previousDt.AddMonths(monthGap + 1);
                    nextDt = new DateTime(nextDt.Year, nextDt.Month, 1);
                    nextDt = nextDt.AddDays(-1);
                }
                nextDt = nextDt.AddDays(daysGap);

                // An exact key match copies its value, keeping null values as null.
                if (this.ContainsKey(previousDt))
                    if (this[previousDt].HasValue)
                        prevVal = (this[previousDt]).Value;
                    else
                        prevVal = null;
                else
                {
                    // Without an exact match, a raw entry after the previous grid date whose
                    // following entry is no later than the next grid date supplies the value; the
                    // last such entry in the scanned range wins.
                    for (int i = 1; i < (this.Count - 2); i++)
                        if ((this.GetKey(i) > thisDt) && (this.GetKey(i + 1) <= nextDt))
                            prevVal = this.ElementAt(i);
                }

                Regular.Add(previousDt, prevVal);
                thisDt = previousDt;

                if (monthsOk)
                    previousDt = previousDt.AddMonths(monthGap);
                else
                {
                    previousDt = previousDt.AddMonths(monthGap + 1);
                    previousDt = new DateTime(previousDt.Year, previousDt.Month, 1);
                    previousDt = previousDt.AddDays(-1);
                }

                previousDt = previousDt.AddDays(daysGap);

                // Clearing the value stops a value found for one grid date from carrying into the
                // next.
                prevVal = null;

            }
            while (previousDt <= lastRaw);

            return Regular;
        }
        /// <summary>
        /// Returns a copy in which each null value is replaced by the median of its calendar month
        /// across the whole series, or by 0 when that month has no values. When IsGapFree returns
        /// true the copy is returned unchanged; a false result caused only by irregular dates
        /// changes nothing, since only null values are replaced.
        /// </summary>
        public TimeSeries FillGaps()
        {
            TimeSeries noGaps = new TimeSeries(this.Name);
            double? monthData = 0;
            noGaps = this.Clone();
            if (!IsGapFree())
            {
                List<double?> aggregates = new List<double?>();
                aggregates = this.PercentilesMonthly(50);
                for (int i = 0; i < this.Count; i++)
                {
                    if (this.ElementAt(i) == null)
                    {
                        // Medians are indexed 0 = January, so a key's month minus one picks its
                        // slot.
                        monthData = aggregates[this.GetKey(i).Month - 1];
                        if (monthData == null)
                            monthData = 0;

                        noGaps.UpdateValueAt(i, monthData);
                    }
                }
            }
            return noGaps;
        }

        /// <summary>
        /// True only when the keys pass IsRegular and no value is null; a NaN value does not count
        /// as a gap here.
        /// </summary>
        public bool IsGapFree()
        {
            // checks whether series has any missing days or months
            bool isFilled = true;
            if (this.IsRegular())
            {
                foreach (KeyValuePair<DateTime, double?> item in this)
                {
                    // Watch out for ts.Value? == NA, NaN or null ...
                    if (item.Value == null)
                        isFilled = false;
                }
            }
            else
                isFilled = false;

            return isFilled;
        }

        /// <summary>
        /// Casts every value, so a null throws; an empty series gives 0/0, which is NaN.
        /// </summary>
        public double Average()
        {
            double average = 0;
            foreach (KeyValuePair<DateTime, double?> item in this)
            {
                average += (double)item.Value;
            }
            return average / this.Count;
        }
        /// <summary>
        /// Same cast rule as Average; an empty series totals 0.
        /// </summary>
        public double? Sum()
        {
            double? total = 0;
            foreach (KeyValuePair<DateTime, double?> item in this)
            {
                total = total + (double)item.Value;
            }
            return total;
        }

        /// <summary>
        /// Gives each entry the zero-based index of the first equal value in the ascending sorted
        /// values, so ties share the lowest rank: values 7, 3, 7 give ranks 1, 0, 1. Null values
        /// sort first and match each other. A value equal to nothing in the list, such as NaN, ends
        /// with rank Count.
        /// </summary>
        public TimeSeries RankOrder()
        {
            TimeSeries ranked = new TimeSeries(Name);
            List<double?> sortedValues = new List<double?>(this.Values.ToList<double?>());
            sortedValues.Sort();
            int rank = 0;
            bool equality;
            foreach (KeyValuePair<DateTime, double?> item in this)
            {
                // Starting at -1 lets the first increment test index 0.
                rank = -1; // so that 1st element assigned 0
                do
                {
                    rank++;
                    if (rank < sortedValues.Count)
                        equality = item.Value != sortedValues[rank] || !(item.Value == sortedValues[rank]);
                    else
                        equality = false;
                } while (equality == true);
                ranked.Add(item.Key, rank);
            }
            return ranked;
        }
        /// <summary>
        /// Counts the whole years from the first key to the last, measured from one month before
        /// the first key so the last monthly entry can close a year. Keys 1 Jan 2000 to 1 Dec 2009
        /// start from 1 Dec 1999, and adding 10 years still reaches 1 Dec 2009, so the result is
        /// 10; ending at 1 Nov 2009 gives 9.
        /// </summary>
        public int NumWholeYears()
        {
            DateTime start = new DateTime();
            start = this.GetKey(0).AddMonths(-1);

            DateTime end = new DateTime();
            end = this.GetKey(this.Count - 1);

            int years = 0;

            DateTime test = new DateTime();

            do
            {
                years++;
                test = start.AddYears(years);
            } while (test <= end);

            return years - 1;
        }

        /// <summary>
        /// Averages twelve-month totals whose blocks open in the calendar month before the first
        /// key's month: a series starting in March uses February blocks, and one starting in
        /// January uses December blocks, with 0 mapped to 12.
        /// </summary>
        public double? MeanAnnual()
        {
            int startMonth = this.GetKey(0).Month - 1;

            if (startMonth == 0)
                startMonth = 12;

            TimeSeries aTS = this.SeasonTotalsTS(startMonth, 12);
            return aTS.Average();
        }

        /// <summary>
        /// Any value outside 1 to 15 falls to the default text.
        /// </summary>
        public string HainesClassName(bool NorthernHemisphere)
        {
            switch(this.HainesClass(NorthernHemisphere))
            {
                case 1:
                    return "1) Uniform";
                case 2:
                    return "2) Mid-late spring";
                case 3:
                    return "3) Late spring-early Summer";
                case 4:
                    return "4) Extreme early summer";
                case 5:
                    return "5) Moderate early summer";
                case 6:
                    return "6) Mid-summer";
                case 7:
                    return "7) Extreme late summer";
                case 8:
                    return "8) Moderate late summer";
                case 9:
                    return "9) Early autumn";
                case 10:
                    return "10) Mid-autumn";
                case 11:
                    return "11) Moderate autumn";
                case 12:
                    return "12) Moderate winter";
                case 13:
                    return "13) Extreme winter";
                case 14:
                    return "14) Early spring";
                case 15:
                    return "15) Moderate spring";
                default:
                    return "Cannot determine Haines Class";
            }
        }
        // Using Haines
        public int HainesClass(bool NorthernHemisphere)
        {
            // Classifies the seasonal pattern of the series into classes 1 to 15 by a fixed
            // decision tree over each month's share of the mean annual total. The working copy is
            // regularised, gap-filled, converted to monthly totals and trimmed to whole years
            // before shares are taken, so the instance itself is not altered.
            TimeSeries MonthlyTS = this.Clone();
            int hainesClass = 0;
            bool winterPeak = false; // Group 3
            bool mid_lateSpring = false; // Group 4
            bool midlateSummer = false; //  Group 6
            bool lateSummer = false; //  Group 7
            bool earlyAutumn = false; //  Group 8
            bool _midAutumn_ = false; //  Group 9
            bool midAutumn = false; //  Group 10
            bool lateAutumn = false; //  Group 11
            bool winter = false; //  Group 12

            // Dates are regularised first so that FillGaps has one entry per step to fill;
            // FillGaps replaces only null values.
            if (!MonthlyTS.IsGapFree())
            {
                if (!MonthlyTS.IsRegular())
                    MonthlyTS = MonthlyTS.MakeRegular();
                MonthlyTS = MonthlyTS.FillGaps();
            }

            // Anything not detected as monthly, including "Years" or an empty result, is summed
            // into monthly totals.
            if (MonthlyTS.TimeStepCheck() != "Months")
                MonthlyTS = MonthlyTS.ConvertDailyTotToMonthlyTot();

            // Trimming to whole years gives each calendar month the same number of entries, so no
            // month is over-represented in the averages.
            MonthlyTS = MonthlyTS.MakeWholeYears();

            List<List<double?>> monthlyGroups = new List<List<double?>>(MonthlyTS.GetMonthlyLists());
            List<double> monthlyAvgs = new List<double>();
            List<double> monthPortions = new List<double>();
            List<double> sumHighMonths = new List<double>();
            for (int i = 0; i < 12; i++)
            {
                // The nullable Average skips null values; the cast throws if a month has no values
                // at all.
                monthlyAvgs.Add((double)monthlyGroups[i].Average());
            }

            double sumAnnFlow = monthlyAvgs.Sum();

            // Shares are rotated so index 0 is June in the northern case and December in the
            // southern one, so the same index means the same season in both; the twelve shares sum
            // to 100 because the total is the sum of the twelve monthly means.
            if (NorthernHemisphere)
            {
                for (int i = 5; i < 12; i++)
                {
                    monthPortions.Add((double)(monthlyAvgs[i] / sumAnnFlow * 100));
                }
                for (int i = 0; i < 5; i++)
                {
                    monthPortions.Add((double)(monthlyAvgs[i] / sumAnnFlow * 100));
                }
            }
            else
            {
                monthPortions.Add((monthlyAvgs[11] / sumAnnFlow) * 100);
                for (int i = 0; i < 11; i++)
                {
                    monthPortions.Add((double)(monthlyAvgs[i] / sumAnnFlow * 100));
                }
            }



            int monthNum = 0;
            // Index of the largest single share in the rotated order, earliest on ties.
            monthNum = monthPortions.IndexOf(monthPortions.Max());

            // Entry k is the three-month share centred on index k, wrapping at the ends: entry 0
            // adds indexes 11, 0 and 1.
            sumHighMonths.Add(monthPortions[11] + monthPortions[0] + monthPortions[1]);
            sumHighMonths.Add(monthPortions[0] + monthPortions[1] + monthPortions[2]);
            sumHighMonths.Add(monthPortions[1] + monthPortions[2] + monthPortions[3]);
            sumHighMonths.Add(monthPortions[2] + monthPortions[3] + monthPortions[4]);
            sumHighMonths.Add(monthPortions[3] + monthPortions[4] + monthPortions[5]);
            sumHighMonths.Add(monthPortions[4] + monthPortions[5] + monthPortions[6]);
            sumHighMonths.Add(monthPortions[5] + monthPortions[6] + monthPortions[7]);
            sumHighMonths.Add(monthPortions[6] + monthPortions[7] + monthPortions[8]);
            sumHighMonths.Add(monthPortions[7] + monthPortions[8] + monthPortions[9]);
            sumHighMonths.Add(monthPortions[8] + monthPortions[9] + monthPortions[10]);
            sumHighMonths.Add(monthPortions[9] + monthPortions[10] + monthPortions[11]);
            sumHighMonths.Add(monthPortions[10] + monthPortions[11] + monthPortions[0]);

            int LowMonthNum = 0;
            // Centre index of the three-month window with the largest share, earliest on ties.
            LowMonthNum = sumHighMonths.IndexOf(sumHighMonths.Max());

            // Class 1 when every month holds between 5.5% and 12% of the annual total; otherwise
            // the tree first chooses between the winterPeak and mid_lateSpring branches.
            if (monthPortions.Max() <= 12 && monthPortions.Min() >= 5.5)
                hainesClass = 1;
            else
            {
                // The && binds tighter than ||, so either peak index lying in 5 to 10 suffices,
                // and the window centred on index 5 must hold at most 40%.
                if ((LowMonthNum >= 5 && LowMonthNum <= 10 || monthNum >= 5 && monthNum <= 10) && sumHighMonths[5] <= 40)
                    winterPeak = true;
                else
                {
                    if (LowMonthNum == 2 || LowMonthNum == 3 || monthPortions[7] + monthPortions[8] + monthPortions[9] <= 15)
                        mid_lateSpring = true;
                    else
                    {
                        if (monthPortions.Max() > 20)
                            mid_lateSpring = true;
                        else
                            winterPeak = true;
                    }
                }
            }
            // This branch assigns classes 2 to 10 through either earlyAutumn or midAutumn, which
            // are set exclusively.
            if (mid_lateSpring)
            {
                if ((monthNum == 0 || monthNum == 1 || monthNum == 10 || monthNum == 11) && (LowMonthNum == 0 || LowMonthNum == 1 || LowMonthNum == 10 || LowMonthNum == 11))
                    earlyAutumn = true;
                else
                {
                    if ((monthNum >= 3 && monthNum <= 6) && (LowMonthNum == 3 || LowMonthNum == 4 || LowMonthNum == 5 || LowMonthNum == 5))
                        midAutumn = true;
                    else
                    {
                        if (monthPortions[0] + monthPortions[10] + monthPortions[11] > 20)
                            earlyAutumn = true;
                        else
                            midAutumn = true;
                    }
                }
                if (earlyAutumn)
                {
                    if ((monthNum == 10 || monthNum == 11) && (LowMonthNum == 10 || LowMonthNum == 11))
                        _midAutumn_ = true;
                    else
                    {
                        if ((monthNum == 1 || monthNum == 2 || monthNum == 3) && (LowMonthNum == 1 || LowMonthNum == 2 || LowMonthNum == 3))
                            lateAutumn = true;
                        else
                        {
                            if (monthPortions[1] <= 15 && monthPortions[11] > 20)
                                _midAutumn_ = true;
                            else
                                lateAutumn = true;
                        }
                    }
                    if (_midAutumn_)
                        if (monthPortions[0] <= 5 || monthPortions[10] > 15)
                            hainesClass = 2;
                        else
                            hainesClass = 3;
                    if (lateAutumn)
                        if ((monthNum == 0 && monthPortions[2] <= 15 && sumHighMonths.Max() > 50))
                            hainesClass = 4;
                        else

                        if (LowMonthNum == 2 || LowMonthNum == 3 || monthPortions[3] + monthPortions[5] > 20)
                            hainesClass = 6;
                        else
                            hainesClass = 5;
                }
                // earlyAutumn may be set again inside this block after the earlier earlyAutumn
                // block has already run, and then leads to classes 9 or 10.
                if (midAutumn)
                {
                    if (LowMonthNum == 1 || LowMonthNum == 2)
                        lateSummer = true;
                    else
                        if (LowMonthNum == 4 || LowMonthNum == 5)
                            earlyAutumn = true;
                        else
                        {
                            // Two or more of the three tests must hold to choose lateSummer.
                            int stageCheck = 0;
                            if (monthPortions[2] > monthPortions[4])
                                stageCheck++;
                            if (monthPortions[2] > 25)
                                stageCheck++;
                            if (sumHighMonths.Max() > 50)
                                stageCheck++;
                            if (stageCheck >= 2)
                                lateSummer = true;
                            else
                                earlyAutumn = true;
                        }



                    if (lateSummer)
                        if (sumHighMonths.Max() > 50 && monthPortions[6] <= 10)
                            hainesClass = 7;
                        else
                            hainesClass = 8;
                    if (earlyAutumn)
                        if ((monthNum == 3 || LowMonthNum == 3) && sumHighMonths.Max() > 50)
                            hainesClass = 9;
                        else
                            hainesClass = 10;
                }
            }

            // This branch runs only when mid_lateSpring was not chosen, so earlyAutumn starts
            // false here and leads to classes 11 to 15.
            if (winterPeak)
            {
                // Counts months holding more than a quarter of the annual total.
                int months25 = 0;
                for (int i = 0; i < 12; i++)
                    if (monthPortions[i] > 25)
                        months25++;
                if (months25 >= 2 || monthNum > 5 || (monthPortions[8] + monthPortions[9] > 20))
                {
                    if (LowMonthNum == 4 || LowMonthNum == 5 || LowMonthNum == 6 || (monthPortions[0] + monthPortions[1] > 20))
                        midlateSummer = true;
                    else
                        if (monthPortions[4] + monthPortions[5] + monthPortions[6] > 20 && monthPortions[0] + monthPortions[10] + monthPortions[11] > 20 && (monthPortions[4] + monthPortions[5] + monthPortions[6] + monthPortions[0] + monthPortions[10] + monthPortions[11]) > 50)
                        midlateSummer = true;
                    else
                        earlyAutumn = true;
                }
                else
                    earlyAutumn = true;
                if (midlateSummer)
                {
                    if ((LowMonthNum >= 3) && (LowMonthNum <= 8))
                        hainesClass = 11;
                    else
                        hainesClass = 15;
                }
                if (earlyAutumn)
                    if ((monthNum >= 1 && monthNum <= 7) && (LowMonthNum >= 1 && LowMonthNum <= 7) || (monthPortions[6] + monthPortions[7] + monthPortions[8] > 40))
                        winter = true;
                    else
                        if (monthNum == 10 || monthNum == 11 || LowMonthNum == 10 || LowMonthNum == 11 || monthPortions[11] > 10)
                            hainesClass = 14;
                        else
                            if ((monthPortions[7] + monthPortions[8]) > (monthPortions[9] + monthPortions[10]))
                                winter = true;
                            else
                                hainesClass = 14;
                if (winter)
                    if ((LowMonthNum == 7 || LowMonthNum == 8 || LowMonthNum == 9) && sumHighMonths.Max() > 45 && (monthPortions[0] + monthPortions[1] + monthPortions[2] + monthPortions[3] + monthPortions[4]) <= 15)
                        hainesClass = 13;
                    else
                        hainesClass = 12;
            }
            // Every branch of the tree assigns a class, so a value outside 1 to 15 would only
            // arise from changes to the tree.
            return hainesClass;
        }

        /// <summary>
        /// Cuts the series back to the longest span of whole years starting at the first record.
        /// Monthly keys from 1 Oct 2000 to 1 Mar 2010 move the first key ahead 10 years to 1 Oct
        /// 2010, back one month to 1 Sep 2010, and, since that passes the last record, back one
        /// year to 1 Sep 2009, keeping October 2000 to September 2009.
        /// </summary>
        public TimeSeries MakeWholeYears()
        {
            DateTime firstRecord = this.Keys[0];
            DateTime lastRecord = this.Keys[this.Count() - 1];

            DateTime lastDate = new DateTime();

            string stepCheck = this.TimeStepCheck();

            int StartFirstYr = firstRecord.Year;
            int startFirstMo = firstRecord.Month;

            int LastYear = lastRecord.Year;
            int lastRecMo = lastRecord.Month;
            int lastDay = lastRecord.Day;

            int Diff = LastYear - StartFirstYr;
            lastDate = firstRecord.AddYears(Diff);

            if (this.TimeStepCheck() == "Months")
            {
                lastDate = lastDate.AddMonths(-1);
            }
            if (this.TimeStepCheck() == "Days")
            {
                lastDate = lastDate.AddDays(-1);
            }

            // Stepping back a year keeps the end at or before the last record when the final year
            // is incomplete.
            if (lastDate > lastRecord)
                lastDate = lastDate.AddYears(-1);
            TimeSeries wholeYears = this.Extract(firstRecord, lastDate);
            return wholeYears;
        }

        /// <summary>
        /// Percentile over all values with the same positioning as PercentileFromList, but null
        /// values are kept, so any null the position touches throws on .Value; an empty series
        /// returns 0 for p below 100 and throws for p of 100 or more.
        /// </summary>
        public double? Percentile(double p)
        {
            List<double?> data = this.Values.ToList(); ;
            // Null values sort before every number, so they occupy the lowest positions.
            data.Sort();
            if (p >= 100.0) return data[data.Count - 1];
            double position = 0;
            double leftNumber = 0;
            double rightNumber = 0;

            // Weighted Average algorithm: Note: If the percentage falls between 2 observations then 
            // the formula will yield a WEIGHTED AVERAGE of these 2 observations.
            //  Example: 55th Percentile for these sorted values: (20,30,40,50,60)
            //  Position = 0.55 * (5-1) + 1 = 3.2
            //  Result= 40 + 0.2*( 50 - 40 ) = 42

            // Formula used:  P% = (p/100) * (count-1)+1;
            position = (p / 100) * (data.Count - 1) + 1;

            if (data.Count > 0)
            {
                if (position <= 1)
                {
                    leftNumber = data[0].Value;
                    rightNumber = data[0].Value;
                }
                else if (position > 1 && position < data.Count)

                {
                    leftNumber = data[(int)Math.Floor(position) - 1].Value;
                    rightNumber = data[(int)Math.Floor(position)].Value;
                }
                else
                {
                    leftNumber = data[data.Count - 1].Value;
                    rightNumber = data[data.Count - 1].Value;
                }
            }

            if (leftNumber == rightNumber)
                return leftNumber;
            else
            {
                double n = position - Math.Floor(position);
                return leftNumber + (n) * (rightNumber - leftNumber);
            }

        }

        /// <summary>
        /// Mean of each calendar month, 0 = January; null values are skipped and a month with no
        /// values gives null.
        /// </summary>
        public List<double?> MonthlyAverageList()
        {
            List<List<double?>> monthlyGroup = new List<List<double?>>(GetMonthlyLists());
            List<double?> averages = new List<double?>();
            for (int i = 0; i < 12; i++)
            {
                averages.Add(monthlyGroup[i].Average());
            }
            return averages;
        }

        /// <summary>
        /// Percentile of a plain double list with the position at (p/100)*(n+1). For 1, 2, 3, 4 the
        /// median position is 2.5, giving 2 + 0.5*(3-2) = 2.5; for five values it is 3, the middle
        /// value. A position below 1 falls to the last branch and returns the largest value, and an
        /// empty list returns 0 unless p is 100 or more.
        /// </summary>
        private double PercentileFromList(List<double> data, double p)
        {
            //a definition out of all of the percentile code        
            List<double> sortedData = new List<double>(data);
            sortedData.Sort();

            if (p >= 100.0) return sortedData[data.Count - 1];

            // Unlike the nullable overload, this uses n+1, so the same p can land at a different
            // position.
            double position = p / 100 * (data.Count + 1);
            double leftNumber = 0.0, rightNumber = 0.0;

            if (data.Count > 0)
            {
                if (position == 1)
                {
                    leftNumber = sortedData[0];
                    rightNumber = sortedData[0];
                }
                else if (position > 1 && position < data.Count)
                {
                    leftNumber = sortedData[(int)(Math.Floor(position)) - 1];
                    rightNumber = sortedData[(int)(Math.Floor(position))];
                }
                else
                {
                    leftNumber = sortedData[data.Count - 1];
                    rightNumber = sortedData[data.Count - 1];
                }
            }

            if (leftNumber == rightNumber)
                return leftNumber;
            else
            {
                double n = position - Math.Floor(position);
                return leftNumber + (n) * (rightNumber - leftNumber);
            }
        }
    }
}
