/*
 * Represents one user-chosen spreadsheet of temperature traces, read through ExcelReader on first
 * use and cached until Name or UserFilePath changes. Column names lose the '(degC)' marker on
 * read, and ColumnNames offers the non-time columns for selection. ExcludeUnusedTraces must run
 * before WriteFilteredTraceData. It stores a copy of the first table, limited to the time column
 * and the chosen traces, in LastFilteredDataSet. The writer then emits that copy as a
 * tab-separated text file named SourceN.txt. The setters raise PropertyChanged so bound views
 * update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
	public class SourceDataSet : INotifyPropertyChanged
    {
        private const string EXCLUDE_FROM_EACH_TRACE_NAME = "(degC)";
        private const double SCALE_COEFFICIENT_DEFAULT_VALUE = 0.5;

        public event PropertyChangedEventHandler PropertyChanged;

        public SourceDataSet()
        {
            // ScaleCoefficient starts at 0.5; nothing else in this class reads or changes it.
            ScaleCoefficient = SCALE_COEFFICIENT_DEFAULT_VALUE;
            _conflictsWithPlatform = false;
            // Each constructed instance takes the next value of the shared counter, so the first
            // source gets Source1.txt and the second Source2.txt, and the name stays fixed for the
            // object's life.
            GenerateMatlabFileName();
        }

        private void GenerateMatlabFileName()
        {
            // Post-increment hands out the current index and advances the static counter, which
            // starts at 1 and is never reset in this class, so names stay distinct across every
            // instance created in the process.
            int thisIndex = _nextFileIndex++;
            _matlabFileName = String.Format("Source{0}.txt", thisIndex);
        }

        public string Name
        {
            get { return _name; }
            set 
            { 
                if (_name != value) 
                {
                    _name = value; 
                    // Dropping the cache makes the next SpreadsheetData access reload the file
                    // from UserFilePath; the event fires only on a real change.
                    _spreadsheetData = null; 
                    NotifyPropertyChanged("Name"); 
                }
            }
        }

        public string UserFilePath
        {
            get { return _userFilePath; }
            set 
            { 
                if (_userFilePath != value) 
                {
                    _userFilePath = value; 
                    // A new path invalidates the cached data, so the next SpreadsheetData access
                    // reads the new file instead of returning the old tables.
                    _spreadsheetData = null;
                    NotifyPropertyChanged("UserFilePath");
                }
            }
        }

        /// <summary>
        /// Both file-name properties are derived from the path on every read, so they follow
        /// UserFilePath without change notifications of their own.
        /// </summary>
        public string UserFileName { get { return Path.GetFileName(_userFilePath); } }

        public string MatlabFileName
        {
            get { return _matlabFileName; }
        }

        public bool ConflictsWithPlatform
        {
            get { return _conflictsWithPlatform; }
            set
            {
                if (_conflictsWithPlatform != value)
                {
                    _conflictsWithPlatform = value;
                    NotifyPropertyChanged("ConflictsWithPlatform");
                }
            }
        }

        public string FileNameWithoutExtension 
        {
            get { return Path.GetFileNameWithoutExtension(_userFilePath); }
        }

        public double ScaleCoefficient 
        { 
            get; 
            set; 
        }

        public System.Data.DataSet SpreadsheetData
        {
            get 
            {
                // On first access, and again after Name or UserFilePath changes, ReadDataSet loads
                // the file; later reads return the same DataSet object.
                return _spreadsheetData ?? (_spreadsheetData = ReadDataSet()); 
            }
        }

        public System.Data.DataSet LastFilteredDataSet
        {
            get;
            set;
        }

        public List<string> ColumnNames
        {
            get
            {
                // Collects column names from every table, with the dictionary dropping duplicates,
                // and leaves out names beginning with "time" in any letter case. For example,
                // tables with columns Time, CPU, GPU and Time, CPU give CPU and GPU. Reading this
                // property loads the file if it is not yet cached.
                Dictionary<string, bool> dict = new Dictionary<string, bool>();
                foreach (System.Data.DataTable dataTable in SpreadsheetData.Tables)
                {
                    foreach (var column in dataTable.Columns)
                    {
                        System.Data.DataColumn dataColumn = column as System.Data.DataColumn;
                        if (dataColumn != null &&
                            dataColumn.ColumnName != null &&
                            !dataColumn.ColumnName.StartsWith("time", true, null))
                            dict[dataColumn.ColumnName] = true;
                    }
                }
                return dict.Keys.ToList();
            }
        }

        private System.Data.DataSet ReadDataSet()
        {
            // Renaming happens here, before the DataSet is cached, so ColumnNames and
            // ExcludeUnusedTraces already see cleaned names; for example "CPU (degC)" becomes
            // "CPU".
            System.Data.DataSet dataSet = ExcelReader.Read(UserFilePath);
            foreach (var dataTable in dataSet.Tables)
            {
                System.Data.DataTable dnDataTable = dataTable as System.Data.DataTable;
                if (dnDataTable != null)
                {
                    foreach (var col in dnDataTable.Columns)
                    {
                        System.Data.DataColumn dnDataCol = col as System.Data.DataColumn;
                        if (dnDataCol != null)
                        {
                            dnDataCol.ColumnName =
                                dnDataCol.ColumnName.Replace(EXCLUDE_FROM_EACH_TRACE_NAME, "").Trim();       // Strip the '(degC)' unit marker from each trace name.
                        }
                    }
                }
            }
            return dataSet;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This routine initalizes the LastFilteredDataSet with the contents of the spreadsheet
        /// data, but removing any trace columns that are not in the incoming includedTraces list.
        /// This is used prior to serialization into Matlab format.
        /// </summary>
        public System.Data.DataSet ExcludeUnusedTraces(List<string> includedTraces)
        {
            // Only the first table of the spreadsheet is filtered; other tables are not carried
            // over.
            System.Data.DataSet newDataSet = new System.Data.DataSet();
            System.Data.DataTable table = SpreadsheetData.Tables[0];
            System.Data.DataTable newTable = new System.Data.DataTable();
            // A column is kept when its name is in includedTraces, compared case-sensitively, or
            // when it starts with "time" ignoring case. Kept columns are recreated as string
            // columns in their original order.
            foreach (var colO in table.Columns)
            {
                System.Data.DataColumn col = colO as System.Data.DataColumn;
                if (col != null)
                {
                    if (includedTraces.Contains(col.ColumnName) ||
                        col.ColumnName.StartsWith("time", true, null))        // Ignore case
                    {
                        newTable.Columns.Add(col.ColumnName, typeof(string));
                    }
                }
            }
            foreach (var rowO in table.Rows)
            {
                System.Data.DataRow row = rowO as System.Data.DataRow;
                if (row != null)
                {
                    System.Data.DataRow newRow = newTable.NewRow();
                    // Cell 0 fills the first new column. Each later source column whose name is in
                    // includedTraces fills the next free slot. With columns Time, A, B, C and
                    // includedTraces [A, C], the row (0.1, 40, 41, 42) becomes (0.1, 40, 42).
                    newRow[0] = row[0];             // Time
                    int newColIndex = 1;
                    for (int i = 1; i < table.Columns.Count; i++)
                    {
                        if (includedTraces.Contains(table.Columns[i].ColumnName))
                        {
                            newRow[newColIndex] = row[i];
                            newColIndex++;
                        }
                    }
                    newTable.Rows.Add(newRow);
                }
            }
            newDataSet.Tables.Add(newTable);
            // The result is kept so WriteFilteredTraceData can write it later without being given
            // the trace list again.
            this.LastFilteredDataSet = newDataSet;
            return LastFilteredDataSet;
        }

        public void WriteFilteredTraceData(DirectoryInfo targetDirectory)
        {
            // Writing requires a prior ExcludeUnusedTraces call; without one, an
            // InvalidDataException naming this source is thrown.
            if (this.LastFilteredDataSet != null)
            {
                System.Data.DataTable table = LastFilteredDataSet.Tables[0];
                // The file is MatlabFileName inside the target directory, and an existing file of
                // that name is overwritten.
                using (var file = new StreamWriter(Path.Combine(targetDirectory.FullName, MatlabFileName)))
                {
                    StringBuilder sb = new StringBuilder();
                    // The header is the column names joined by tabs and ended with CRLF; one
                    // tab-separated, CRLF-ended line per row follows it.
                    foreach (System.Data.DataColumn col in table.Columns.OfType<System.Data.DataColumn>())
                    {
                        if (sb.Length > 0)
                            sb.Append('\t');
                        sb.Append(col.ColumnName);
                    }
                    sb.Append("\r\n");
                    file.Write(sb.ToString());

                    foreach (System.Data.DataRow row in table.Rows.OfType<System.Data.DataRow>())
                    {
                        sb.Clear();
                        // Every cell keeps its field, so a DBNull cell is written as an empty
                        // field.
                        object[] cells = row.ItemArray;
                        for (int i = 0; i < cells.Length; i++)
                        {
                            if (i > 0)
                                sb.Append('\t');
                            // "as string" yields null for a cell that is not a string, and
                            // appending null adds nothing.
                            sb.Append(cells[i] as string);
                        }
                        sb.Append("\r\n");
                        file.Write(sb.ToString());
                    }
                }
            }
            else
                throw new InvalidDataException(String.Format("No filtered trace data is available for writing for source '{0}'", Name));
        }

        private static int _nextFileIndex = 1;  // Next source file to write out in Matlab format;

        private string _name;
        private string _userFilePath;
        private string _matlabFileName;
        private bool _conflictsWithPlatform;
        private System.Data.DataSet _spreadsheetData;
    }
}
