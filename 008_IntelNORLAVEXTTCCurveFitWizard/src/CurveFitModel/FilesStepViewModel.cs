/*
 * Files step of the wizard: each added path becomes a SourceDataSet named after the file. The step
 * is valid only once at least one source exists and every source has a non-empty Name. An
 * alternate settings file replaces the configuration's Settings text, which the curve fit step
 * later writes out as knobs.txt.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    public class FilesStepViewModel : WizardStepViewModelBase<CurveFitConfiguration>
    {
        public TransientCharacterization Characterization;

        public FilesStepViewModel(CurveFitConfiguration c)
            : base(c)
        {
            Characterization = c.Platform;
        }

        public List<SourceDataSet> Sources
        {
            get { return BusinessObject.Sources; }
        }

        public override string DisplayName
        {
            get { return "Files and Sources"; }
        }

        public void AddSourceFile(string path)
        {
            // The name is the file name without folder or extension, e.g. "C:\data\run1.csv" gives
            // "run1".
            string filename = Path.GetFileNameWithoutExtension(path);
            SourceDataSet ds = new SourceDataSet
            {
                UserFilePath = path,
                Name = filename
            };
            BusinessObject.Sources.Add(ds);
        }

        public override bool IsValid()
        {
            // valid conditions: 
            // -- Sources must have at least one file and display name.
            bool sourcesOk = BusinessObject.Sources.Count > 0;
            return BusinessObject.Sources.Aggregate(sourcesOk,
                (current, s) => current &&
                                !s.Name.Equals(""));
        }

        public void UseAlternateSettingsFile(string fileName)
        {
            BusinessObject.Settings = File.ReadAllText(fileName);
        }
    }
}
