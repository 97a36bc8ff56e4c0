/*
 * Turns CSV header and row fields into numeric rows in a CSVFileData, as the callback target of
 * CSVUtils.ReadFile. ProcessHeader must run first: it trims the names, picks the columns to keep
 * (all, or those named in Filter), sets the target Header and records the time column's position.
 * ProcessRow then trims each field, reads each kept column as a double, also accepting HH:MM:SS
 * text in the time column, and appends the row. Any unreadable value throws and stops the read.
 */
using System;
using System.Collections.Generic;

namespace Intel.NORLAVEX.Common.Utilities
{
    public class CSVFileHandler : CSVUtils.ICSVFileHandler
    {
        private string mTimeColumn;
        private int mTimeColumnIndex;
        private CSVFileData mData;
        /// <summary>
        /// Source field positions of kept columns in header order; entry i feeds output column i.
        /// </summary>
        private List<int> mIndexList;
        /// <summary>
        /// Column names to keep, matched exactly against trimmed header names; null or empty keeps
        /// every column.
        /// </summary>
        public List<string> Filter { get; set; }

        public CSVFileHandler(string time_col, CSVFileData data)
        {
            mTimeColumn = time_col;
            mData = data;
        }

        public void ProcessHeader(string[] header)
        {
            Trim(header);
            mIndexList = new List<int>();
            if ((Filter == null || (Filter.Count == 0)))
            {
                // No filtering - full content
                for (var i = 0; (i < header.Length); i++)
                {
                    mIndexList.Add(i);
                }
                mData.Header = header;
                // Without a filter the time column must exist; with a filter its absence is
                // allowed, the index stays -1 and no field gets the timestamp fallback.
                mTimeColumnIndex = Array.IndexOf(header, mTimeColumn);
                if ((mTimeColumnIndex < 0))
                {
                    throw new Exception("Couldn't find time column in the header definition");
                }
            }
            else
            {
                // Filtering out
                var temp = new List<string>();
                for (var i = 0; (i < header.Length); i++)
                {
                    // Output follows the file's column order, not Filter's: header "t,b,a" with
                    // Filter {"a","t"} keeps positions 0 and 2 as "t","a".
                    if ((Filter.IndexOf(header[i]) >= 0))
                    {
                        temp.Add(header[i]);
                        mIndexList.Add(i);
                    }
                }
                if ((temp.Count == 0))
                {
                    throw new Exception("None of the field names matched required set of fields");
                }
                mTimeColumnIndex = Array.IndexOf(header, mTimeColumn);
                mData.Header = temp.ToArray();
            }
        }

        public void ProcessRow(string[] fields)
        {
            Trim(fields);
            var retval = new double[mIndexList.Count];
            for (var i = 0; (i < mIndexList.Count); i++)
            {
                var idx = mIndexList[i];
                // A row with too few fields throws; extra trailing fields are ignored.
                if (idx >= fields.Length)
                {
                    throw new Exception("CSV header doesn't match following data lines");
                }
                double value = 0;
                var ret = double.TryParse(fields[idx], out value);
                if (ret == false && idx == mTimeColumnIndex)
                {
                    // Can be timestamp in the format  HH:MM:SS.LLL
                    uint hours = 0, minutes = 0;
                    double seconds = 0;
                    var temp = fields[idx].Split(':');
                    if (temp.Length == 3)
                    {
                        ret = uint.TryParse(temp[0], out hours);
                        ret &= uint.TryParse(temp[1], out minutes);
                        ret &= double.TryParse(temp[2], out seconds);
                        // "01:02:03.5" gives 3.5 + 60 * (2 + 60 * 1) = 3723.5.
                        value = seconds + 60 * (minutes + 60 * hours); // Seconds from the beginning of the day
                    }
                }
                if (ret == false)
                {
                    throw new Exception("Failed to convert " + fields[idx] + " to floating point value");
                }
                retval[i] = value;
            }

            mData.AddRow(retval);
        }

        /// <summary>
        /// Trims in place, changing the caller's array.
        /// </summary>
        private void Trim(string[] row)
        {
            for (var i = 0; i < row.Length; i++)
            {
                row[i] = row[i].Trim();
            }
        }
    }
}
