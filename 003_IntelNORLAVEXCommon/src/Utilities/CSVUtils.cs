/*
 * Reads comma-separated files line by line, splitting on every comma with no quote handling.
 * ReadHeader returns only the trimmed first-line names, and reports any failure on the console
 * with an empty list. ReadFile passes the header and each non-empty later line to an
 * ICSVFileHandler and lets its exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Intel.NORLAVEX.Common.Utilities
{
    public static class CSVUtils
    {
        /// <summary>
        /// ProcessHeader is called once with the first line's fields, then ProcessRow once per
        /// non-empty line; the fields arrive untrimmed.
        /// </summary>
        public interface ICSVFileHandler
        {
            void ProcessHeader(string[] header);

            void ProcessRow(string[] row);
        }

        public static List<string> ReadHeader(string filename)
        {
            var fields = new string[] { };
            var retval = new List<string>();
            try
            {
                using (var strm = new StreamReader(filename))
                {
                    // An empty file makes ReadLine return null and Trim throw; the catch reports
                    // that as an open failure.
                    var line = strm.ReadLine().Trim();
                    if (line.Length == 0)
                    {
                        Console.WriteLine("Failed to read header line from" + filename);
                        return retval;
                    }
                    fields = line.Split(',');
                    for (var i = 0; (i < fields.Length); i++)
                    {
                        fields[i] = fields[i].Trim();
                    }
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Cannot open " + filename + " for reading. Exception raised - " + error.Message);
                return retval;
            }

            return fields.ToList();
        }

        public static CSVFileData ReadFile(string filename, ICSVFileHandler handler)
        {
            var retval = new CSVFileData();
            using (var strm = new StreamReader(filename))
            {
                // Here an empty file's null line throws out to the caller.
                var line = strm.ReadLine().Trim();
                if ((line.Length == 0))
                {
                    throw new Exception("Failed to read data header");
                }
                handler.ProcessHeader(line.Split(','));
                while ((strm.EndOfStream == false))
                {
                    line = strm.ReadLine().Trim();
                    // Blank or whitespace-only lines never reach ProcessRow.
                    if ((line.Length == 0))
                    {
                        // Skipping empty lines
                        continue;
                    }
                    handler.ProcessRow(line.Split(','));
                }
            }
            return retval;
        }
    }
}
