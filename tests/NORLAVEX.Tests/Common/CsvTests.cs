/*
 * Tests CSVUtils reading into CSVFileData through a CSVFileHandler. One case is a well-formed file
 * read with a column filter. Three malformed files must each throw with a given message. xUnit
 * builds a new instance for each test, so each test gets its own temporary file, which Dispose
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Intel.NORLAVEX.Common.Utilities;
using Xunit;

namespace NORLAVEX.Tests.Common
{
    public class CsvTests : IDisposable
    {
        private readonly string _file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void ReadsTheFilteredColumnsWithClockTimesInSeconds()
        {
            // The header has spaces around its names, and there is a blank line and clock times in
            // the time column. The assertions below expect the blank line to be skipped,
            // 00:00:01.5 to read as 1.5 seconds and 00:01:00 as 60.
            File.WriteAllText(_file, "Time, CPU , Skin, Unused\n00:00:01.5, 40, 30, 9\n\n00:01:00, 41.5, 31, 9\n");
            var data = new CSVFileData();
            var handler = new CSVFileHandler("Time", data) { Filter = new List<string> { "Time", "Skin", "CPU" } };

            CSVUtils.ReadFile(_file, handler);

            // ReadHeader gives all four trimmed names. Header keeps file order (Time, CPU, Skin),
            // not the filter's order, and leaves out Unused.
            Assert.Equal(new List<string> { "Time", "CPU", "Skin", "Unused" }, CSVUtils.ReadHeader(_file));
            Assert.Equal(new[] { "Time", "CPU", "Skin" }, data.Header);
            Assert.Equal(2, data.RowsCount());
            Assert.Equal(new List<double> { 1.5, 60 }, data.GetColumn("Time"));
            Assert.Equal(new List<double> { 40, 41.5 }, data.GetColumn("CPU"));
            Assert.Null(data.GetColumn("Unused"));
        }

        /// <summary>
        /// The cases are a data row shorter than the header, a cell that is not a number, and a
        /// header with no column named Time.
        /// </summary>
        [Theory]
        [InlineData("Time,CPU\n0,40\n1\n", "CSV header doesn't match following data lines")]
        [InlineData("Time,CPU\n0,hot\n", "Failed to convert hot to floating point value")]
        [InlineData("Seconds,CPU\n0,40\n", "Couldn't find time column in the header definition")]
        public void RejectsMalformedFiles(string contents, string message)
        {
            File.WriteAllText(_file, contents);

            var error = Assert.Throws<Exception>(() => CSVUtils.ReadFile(_file, new CSVFileHandler("Time", new CSVFileData())));

            Assert.Equal(message, error.Message);
        }

    }
}
