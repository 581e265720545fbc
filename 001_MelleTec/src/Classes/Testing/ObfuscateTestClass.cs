/*
 * Holds fixed sample data in three public array fields that are built by field initializers; there
 * are no methods and nothing is computed. One array pairs twelve month abbreviations with
 * integers, and the other two pair first-of-month dates with doubles. Each new instance builds its
 * own arrays. The fields are public and the arrays mutable, so any holder can change the entries.
 */
using System;
using System.Collections.Generic;

namespace MelleTec.Classes.Testing
{
    /// <summary>
    /// Internal, so only code in the same assembly can create it or read its arrays.
    /// </summary>
    internal class ObfuscateTestClass
    {
        /// <summary>
        /// Twelve entries in calendar order from Jan to Dec, with values from 25 to 300. The keys
        /// are plain strings, so any month order comes from array position, not from parsing the
        /// key.
        /// </summary>
        public KeyValuePair<string, int>[] data = { new KeyValuePair<string, int>("Jan", 25), new KeyValuePair<string, int>("Feb", 50), new KeyValuePair<string, int>("Mar", 100), new KeyValuePair<string, int>("Apr", 95), 
                   new KeyValuePair<string, int>("May", 100), new KeyValuePair<string, int>("Jun", 50), new KeyValuePair<string, int>("Jul", 250), new KeyValuePair<string, int>("Aug", 300),
                   new KeyValuePair<string, int>("Sep", 200), new KeyValuePair<string, int>("Oct", 150), new KeyValuePair<string, int>("Nov", 100), new KeyValuePair<string, int>("Dec", 50)};

        /// <summary>
        /// Twenty consecutive monthly points from 1 January 1950 through 1 August 1951, one on the
        /// first day of each month, with no repeated or skipped month.
        /// </summary>
        public KeyValuePair<DateTime, double>[] timeSeries1 = { new KeyValuePair<DateTime, double>(new DateTime(1950, 1, 1), 2), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 2, 1), 3), new KeyValuePair<DateTime, double>(new DateTime(1950, 3, 1), 5), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 4, 1), 6), new KeyValuePair<DateTime, double>(new DateTime(1950, 5, 1), 10), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 6, 1), 6), new KeyValuePair<DateTime, double>(new DateTime(1950, 7, 1), 3), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 8, 1), 14), new KeyValuePair<DateTime, double>(new DateTime(1950, 9, 1), 16),
            new KeyValuePair<DateTime, double>(new DateTime(1950, 10, 1), 15), new KeyValuePair<DateTime, double>(new DateTime(1950, 11, 1), 11), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 12, 1), 10), new KeyValuePair<DateTime, double>(new DateTime(1951, 1, 1), 8),
            new KeyValuePair<DateTime, double>(new DateTime(1951, 2, 1), 12), new KeyValuePair<DateTime, double>(new DateTime(1951, 3, 1), 20), 
            new KeyValuePair<DateTime, double>(new DateTime(1951, 4, 1), 3), new KeyValuePair<DateTime, double>(new DateTime(1951, 5, 1), 5),  
            new KeyValuePair<DateTime, double>(new DateTime(1951, 6, 1), 10), new KeyValuePair<DateTime, double>(new DateTime(1951, 7, 1), 17),
            new KeyValuePair<DateTime, double>(new DateTime(1951, 8, 1), 16)};

        /// <summary>
        /// Fifteen points that are not a clean monthly run. The first two both fall on 1 January
        /// 1950 (values 100 and 9), and the date after January 1951 is February 1952, so code
        /// reading it meets a duplicate date and a gap of over a year.
        /// </summary>
        public KeyValuePair<DateTime, double>[] timeSeries2 = {new KeyValuePair<DateTime, double>(new DateTime(1950, 1, 1), 100), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 1, 1), 9), new KeyValuePair<DateTime, double>(new DateTime(1950, 2, 1), 20), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 3, 1), 5), new KeyValuePair<DateTime, double>(new DateTime(1950, 4, 1), 10), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 5, 1), 4), new KeyValuePair<DateTime, double>(new DateTime(1950, 6, 1), 3), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 7, 1), 8), new KeyValuePair<DateTime, double>(new DateTime(1950, 8, 1), 11),
            new KeyValuePair<DateTime, double>(new DateTime(1950, 9, 1), 5), new KeyValuePair<DateTime, double>(new DateTime(1950, 10, 1), 20), 
            new KeyValuePair<DateTime, double>(new DateTime(1950, 11, 1), 20), new KeyValuePair<DateTime, double>(new DateTime(1950, 12, 1), 5), 
            new KeyValuePair<DateTime, double>(new DateTime(1951, 1, 1), 14), new KeyValuePair<DateTime, double>(new DateTime(1952, 2, 1), 12)};
    }
}
