/*
 * Reads a comma-separated text file and turns it into one TimeSeries per value column, where the
 * first cell of each row is that row's date. ReadFile returns the whole text. SplitText breaks it
 * into a grid of cells. ReadSeries then uses IsDateTime to decide whether the first row is a
 * header, and files each remaining cell under its row's date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace MelleTec.Classes
{
    public class FileReader
    {
        /// <summary>
        /// The using blocks close the reader and the stream even when reading throws.
        /// </summary>
        public static String ReadFile(String filePath)
        {
            FileInfo f = new System.IO.FileInfo(filePath);

            string showFile = string.Empty;
            using (Stream s = f.OpenRead())
            {
                using (StreamReader r = new StreamReader(s))
                {
                    showFile = r.ReadToEnd();
                }
            }
            return showFile;
        }

        /// <summary>
        /// ReadLine accepts \n, \r\n or \r as line ends. An empty text gives an empty list, and an
        /// empty line gives a list holding one empty string.
        /// </summary>
        public static List<List<string>> SplitText(String text, char[] separator)
        {
            List<List<string>> words = new List<List<string>>();
            using (StringReader reader = new StringReader(text))
            {
                string line = reader.ReadLine();
                while (line != null)
                {
                    words.Add(new List<string>(line.Split(separator)));

                    line = reader.ReadLine();
                }
            }
            return words;
        }

        public static List<TimeSeries> ReadSeries(string text )
        {
            List<List<string>> splitText = SplitText(text, new char[] { ',' });
            List<TimeSeries> values = new List<TimeSeries>();

            // For "Date,A,B" the first cell is not a date, so row 0 is skipped and 3 cells give 2
            // series. For "2020-01-01,1,2" data starts at row 0.
            List<string> headerRow = splitText[0];
            bool hasHeaders = !FileReader.IsDateTime(headerRow[0]);
            int columnCount = headerRow.Count-1; //ignore the date column
            for (int i = 0; i < columnCount; i++) values.Add(new TimeSeries());

            int rowCount = (hasHeaders ? 1 : 0) ;//if there are headers, ignore them.
            for (int rowIndex = rowCount; rowIndex < splitText.Count; rowIndex++)
            {
                List<string> line = splitText[rowIndex];
                DateTime outputDate;
                if (!DateTime.TryParse(line[0], out outputDate)) continue; //first column is date: a row without one is not data
                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    TimeSeries series = values[columnIndex];
                    // With 2 series, the row "2020-01-02,5" fills only the first series. The
                    // second gets no entry for that date, not a null.
                    if (columnIndex+1 < line.Count ) //ignore missing columns 
                    {
                        //missing values are stored as null
                        double? dd = line[columnIndex + 1] == string.Empty ? (double?)null : Convert.ToDouble(line[columnIndex + 1]);
                        // Each column checks its own dates, so a date repeated in any row throws
                        // once a value for it is added twice.
                        if (!series.Keys.Contains(outputDate)) series.Add(outputDate, dd);
                        else
                            throw new Exception("Input data appears to have duplicated dates. Check :" + outputDate.ToString());
                    }
                }
            }
            return values;
        }

        public static bool IsDateTime(string text)
        {
            DateTime dateTime;
            return DateTime.TryParse(text, out dateTime);
        }
    }
}
