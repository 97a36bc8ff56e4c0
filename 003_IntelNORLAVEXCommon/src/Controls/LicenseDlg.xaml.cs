/*
 * Fills the dialog's rich text box from an RTF file.
 */
using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// Shows a license text read from an RTF file.
    /// </summary>
    public partial class LicenseDlg : Window
    {
        public LicenseDlg()
        {
            InitializeComponent();
        }

        public void Load(string rtfPath)
        {
            // The range covers the whole document, so loading replaces what is there rather than
            // appending to it.
            var range = new TextRange(LicenseText.Document.ContentStart, LicenseText.Document.ContentEnd);
            using (var stream = File.OpenRead(rtfPath))
            {
                range.Load(stream, DataFormats.Rtf);
            }
        }
    }
}
