/*
 * Loads a spreadsheet or delimited text file into a DataSet whose cells are all strings. Read
 * sends .csv and .txt files to a hand-written parser that fills one table. Anything else is opened
 * through OLE DB with a connection string chosen by extension, and each worksheet returned by the
 * schema is copied into a table named after it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Xml;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    public class ExcelReader
    {
        /// <summary>
        /// Picks the OLE DB provider by extension: .csv uses the Jet text driver with the file's
        /// folder as data source, and .xlsx the ACE 12.0 provider. Any other extension, or a .csv
        /// path whose file-name check fails, gets the Jet Excel 8.0 provider. HDR states whether
        /// the first row is a header, and IMEX=1 is appended only when allText is true.
        /// </summary>
        private static string GetExcelConnectionString(string filePath, bool hasHeaderRow, bool allText)
        {
            string connectionString = null;
            string ext = Path.GetExtension(filePath);
            if (ext != null && ext.Equals(".csv", StringComparison.OrdinalIgnoreCase))
            {
                if (Path.GetFileName(filePath) is string filename &&
                    filePath.Length > filePath.IndexOf(filename, StringComparison.CurrentCultureIgnoreCase))
                {
                    connectionString =
                        $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={Path.GetDirectoryName(filePath)}; Extended Properties=\"text;FMT=Delimited;{(hasHeaderRow ? "HDR=Yes;" : "HDR=No;")}{(allText ? "IMEX=1" : string.Empty)}\"";
                }
            }
            else if (ext != null && ext.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                connectionString =
                    $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={filePath}; Extended Properties=\"Excel 12.0 Xml;{(hasHeaderRow ? "HDR=Yes;" : "HDR=No;")}{(allText ? "IMEX=1" : string.Empty)}\"";
            }
            if (connectionString == null)
            {
                connectionString =
                    $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={filePath}; Extended Properties=\"Excel 8.0;{(hasHeaderRow ? "HDR=Yes;" : "HDR=No;")}{(allText ? "IMEX=1" : string.Empty)}\"";
            }
            return connectionString;
        }

        public static DataSet Read(string serverPath)
        {
            var ext = Path.GetExtension(serverPath);
            var dsExcel = new DataSet();
            //Determine connection and adapter, based on the extension.
            if (ext != null && (ext.Equals(".csv", StringComparison.CurrentCultureIgnoreCase) || ext.Equals(".txt", StringComparison.CurrentCultureIgnoreCase)))
            {
                ReadTextTableIntoDataSet(serverPath, dsExcel);
            }
            else
            {
                // No header row and IMEX=1 are requested, so the first row comes back as data and
                // columns are read as text.
                var connectionString = GetExcelConnectionString(serverPath, false, true);
                using (var connection = new OleDbConnection(connectionString))
                {
                    connection.Open();
                    //Get the data dictionary for the worksheets and fill the Grid's data source
                    var dtWorksheets = connection.GetSchema("Tables");
                    //Get each worksheet's data and load it into a DataTable which 
                    //is set as a Table in the existing DataSet (dsExcel)
                    foreach (DataRow row in dtWorksheets.Rows)
                    {
                        var wsName = row["TABLE_NAME"] as string;
                        // Worksheet names from the schema are bracketed so names with spaces or a
                        // trailing $ still form valid SQL.
                        var strSql = $"select * from [{wsName}];";

                        var adapter = new OleDbDataAdapter(strSql, connection);
                        adapter.Fill(dsExcel, wsName);
                    }
                }
            }
            return dsExcel;
        }

        /// <summary>
        /// Normalises a header: an empty header becomes "Time" and anything from the first space on
        /// is dropped, e.g. "Temp C" becomes "Temp". Two headers that end up equal make Columns.Add
        /// throw a DuplicateNameException.
        /// </summary>
        static string FixColumnHeader(string input) {
            if (input == "")
            {
                input = "Time";
            }
            else if (input.Contains(" "))
            {
                input = input.Substring(0, input.IndexOf(" ", StringComparison.CurrentCultureIgnoreCase));
            }
            return input;
        }
        private static void ReadTextTableIntoDataSet(string serverPath, DataSet dsExcel)
        {
            string[] lines = File.ReadAllLines(serverPath);
            // Create a table with all string column type
            DataTable textDataTable = new DataTable();
            if (lines.Length > 0)
            {
                // The delimiter is chosen from the first line only: tab if it contains one,
                // otherwise comma.
                char delimiter = ',';
                if (lines[0].Contains("\t"))
                {
                    delimiter = '\t';
                }
            
                int headerIndex = -1;
                string[] headerParts;
                // Pick the first line as the header.
                for (int i = 0; i < lines.Length; i++)
                {
                    headerParts = lines[i].Split(delimiter);
                    if (headerParts.Length > 0 && headerIndex < 0)
                    {
                        headerIndex = i;
                        break;
                    }
                }
                string[] columns = lines[headerIndex].Split(delimiter);
                foreach (string column in columns)
                {
                    textDataTable.Columns.Add(FixColumnHeader(column), typeof(string));
                }

                // Go through each line in the text file
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i != headerIndex)
                    {
                        DataRow dr = textDataTable.NewRow();
                        string[] cells = lines[i].Split(delimiter);

                        // Go through each cell of the line
                        for (int j = 0; j < dr.ItemArray.Length; j++)
                        {
                            // Short lines are padded with empty strings and cells beyond the
                            // header's column count are ignored; e.g. with headers Time,T1,T2 the
                            // line "5,30" gives 5, 30 and an empty T2.
                            if (cells.Length <= j)
                            {
                                // If there are more columns in the table than there are comma-delimited values in the line, just set the remaining cells to blank.
                                dr[j] = "";
                            }
                            else
                            {
                                dr[j] = cells[j];
                            }
                        }

                        textDataTable.Rows.Add(dr);
                    }
                }
            }

            // An empty file still adds one table, with no columns or rows.
            dsExcel.Tables.Add(textDataTable);
        }
    }
}
