/*
 * Drives the telemetry object through declined and accepted consent. It compares the files in the
 * Telemetry user folder before and after. Declined consent must add no file. Accepted consent must
 * add exactly one file, written by the first upload only.
 */
using System;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Utilities;
using Xunit;
using Telemetry = Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass;

namespace NORLAVEX.Tests.Common
{
    public class TelemetryTests
    {
        /// <summary>
        /// Each test takes this snapshot first, so files left by earlier runs don't affect its
        /// comparisons.
        /// </summary>
        private static string[] UploadedFiles()
        {
            return Directory.GetFiles(FileUtilities.GetUserFolder("Telemetry"));
        }

        [Fact]
        public void DeclinedConsentRecordsNothing()
        {
            // Each test sets both consent fields and calls InitTelemetry itself, so it does not
            // depend on what the other test left in this object.
            var telemetry = Telemetry.SingleTelemetryObject;
            var before = UploadedFiles();

            // What the consent dialog does on Decline.
            telemetry.IS_AGREEMENT_DISPLAY = Telemetry.AGREEMENT_DISPALY.REJECTED;
            telemetry.IS_TELEMETRY_ENABLE = false;
            telemetry.InitTelemetry();
            telemetry.RecordTelemetryEvent("Power Boss", 1);
            telemetry.UploadData();

            Assert.Equal(before, UploadedFiles());
        }

        [Fact]
        public void AcceptedConsentUploadsRecordedEventsOnce()
        {
            var telemetry = Telemetry.SingleTelemetryObject;
            var before = UploadedFiles();
            telemetry.IS_AGREEMENT_DISPLAY = Telemetry.AGREEMENT_DISPALY.ACCEPTED;
            telemetry.IS_TELEMETRY_ENABLE = true;
            telemetry.InitTelemetry();

            telemetry.RecordTelemetryEvent("Virtual Sensor Estimation", 1, 0);
            telemetry.UploadData();
            var written = UploadedFiles().Except(before).ToList();
            // A second upload with no new events must not add a file, which the count check below
            // verifies.
            telemetry.UploadData();
            try
            {
                Assert.Single(written);
                Assert.Contains(",Virtual Sensor Estimation,1,0", File.ReadAllText(written[0]));
                Assert.Equal(before.Length + 1, UploadedFiles().Length);
            }
            finally
            {
                // Only the file this test added is deleted; files that were there before are kept.
                written.ForEach(File.Delete);
            }
        }
    }
}
