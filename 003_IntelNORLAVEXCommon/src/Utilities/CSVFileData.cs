/*
 * Holds numeric CSV content column by column: Header names the columns and mData keeps one list of
 * doubles per column, filled a row at a time through AddRow. The column lists are created on the
 * first AddRow from Header's length at that moment, so Header must be set before any row is added.
 */
using System;
using System.Collections.Generic;

namespace Intel.NORLAVEX.Common.Utilities
{
    public class CSVFileData
    {
        /// <summary>
        /// Column-major store, null until the first row: mData[c][r] is the value of column c in
        /// row r.
        /// </summary>
        private List<List<double>> mData;

        public string[] Header { get; set; }

        public CSVFileData()
        {
            Header = new string[] { };
        }

        public List<double> GetColumn(string name)
        {
            var index = IndexOf(name);
            // Unknown names give null instead of throwing; with duplicate header names the first
            // column wins.
            if (index < 0)
            {
                return null;
            }
            return GetColumn(index);
        }

        public List<double> GetColumn(int index)
        {
            if ((mData == null) || (mData.Count <= index))
            {
                return null;
            }
            // The stored list itself is returned, so changes made by the caller alter the data.
            return mData[index];
        }

        public int IndexOf(string name)
        {
            return Array.FindIndex(Header, (x) => x == name);
        }

        public void AddRow(double[] row)
        {
            if ((row.Length != Header.Length))
            {
                throw new Exception("Number of values in the row must match the header");
            }
            if ((mData == null))
            {
                mData = new List<List<double>>();
                for (var i = 0; (i < Header.Length); i++)
                {
                    mData.Add(new List<double>());
                }
            }
            for (var i = 0; (i < row.Length); i++)
            {
                mData[i].Add(row[i]);
            }
        }

        public int RowsCount()
        {
            if (mData == null || mData.Count == 0)
            {
                return 0;
            }
            // AddRow grows every column together, so the first column's count is the row count.
            return mData[0].Count;
        }
    }
}
