/*
 * Reads small comma-separated texts, from a file and from strings, and checks the result: one
 * series per value column, null for a blank cell, no header required, rows without a date skipped,
 * and repeated dates rejected.
 */
using System;
using System.IO;
using MelleTec.Classes;
using Xunit;

namespace FlowHealth.Tests
{
    public class FileReaderTests
    {
        // MainWindow.hyperlinkReference_Click: read the file, then one series per column after the date
        [Fact]
        public void ReadsOneSeriesPerColumnOfAFile()
        {
            string path = Path.GetTempFileName();
            // February's Upstream cell is blank and March's row ends after Upstream, so Upstream
            // gets three records with a null in the middle, while Downstream gets only January and
            // February.
            File.WriteAllText(path, "Date,Upstream,Downstream\n1990-01-01,1.5,2\n1990-02-01,,3\n1990-03-01,2.5\n");

            var series = FileReader.ReadSeries(FileReader.ReadFile(path));
            File.Delete(path);

            Assert.Equal(2, series.Count);
            Assert.Equal(new double?[] { 1.5, null, 2.5 }, series[0].Values);
            Assert.Equal(new double?[] { 2, 3 }, series[1].Values);
            Assert.Equal(new DateTime(1990, 2, 1), series[1].Keys[1]);
        }

        [Fact]
        public void ReadsTheFirstRowAsDataWhenItHasNoHeader()
        {
            // The first row starts with a date, so it is read as a record rather than as column
            // names.
            var series = FileReader.ReadSeries("1990-01-01,4\n1990-02-01,5");

            Assert.Single(series);
            Assert.Equal(new double?[] { 4, 5 }, series[0].Values);

            // a row without a date holds no record
            Assert.Equal(new double?[] { 4, 5 }, FileReader.ReadSeries("1990-01-01,4\n,7\n1990-02-01,5")[0].Values);
        }

        [Fact]
        public void RejectsADuplicatedDate()
        {
            // Both rows carry the same date, and ReadSeries throws a plain Exception whose message
            // mentions the duplicated dates.
            Exception error = Assert.Throws<Exception>(() => FileReader.ReadSeries("Date,Flow\n1990-01-01,4\n1990-01-01,5"));

            Assert.Contains("duplicated dates", error.Message);
        }
    }
}
