using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Utilities;
using System;
using System.IO;

namespace Intel.NORLAVEX.TTC.Matlab
{
    /// <summary>
    /// Class containing the directory info for the Curve Fit Results folder
    /// </summary>
    public class CurveFitResultsDirectory
    {
        /// <summary>
        /// Constructor to create a folder in the Results folder based on the timestamp
        /// </summary>
        public CurveFitResultsDirectory()
        {           
            string user = FileUtilities.GetUserFolder(ConfigSettings.CurveFitResultsFolderName);            
            // The format has no colons, so the stamp is a legal folder name; two runs in the same
            // second share one folder.
            string timestamp = string.Format("{0:yyyy-MM-ddTHH-mm-ss}", DateTime.Now);
            DirectoryName = Path.Combine(user, timestamp);
            // CreateDirectory does nothing if the folder already exists, so a repeated timestamp
            // is reused rather than failing.
            Directory.CreateDirectory(DirectoryName);
            DirectoryInfoHandle = new DirectoryInfo(DirectoryName);
        }

        /// <summary>
        /// Constructor to use the given test directory
        /// </summary>
        public CurveFitResultsDirectory(string testDir)
        {
            // Unlike the default constructor, this never creates the folder; the caller must
            // supply one that exists or create it.
            DirectoryName = testDir;           
            DirectoryInfoHandle = new DirectoryInfo(DirectoryName);
        }


        /// <summary>
        /// Path of the Curve Fit Results Directory
        /// </summary>
        public string DirectoryName { get; set; }

        /// <summary>
        /// Handle to the Results Directory
        /// </summary>
        public DirectoryInfo DirectoryInfoHandle { get; set; }
    }   
}
