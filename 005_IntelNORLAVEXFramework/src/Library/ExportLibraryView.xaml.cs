using System.Windows;

namespace Intel.NORLAVEX.Framework.Library
{
    /// <summary>
    /// Modal dialog over an ExportLibraryViewModel; OK hands the chosen destination to it.
    /// </summary>
    public partial class ExportLibraryView : Window
    {
        public ExportLibraryView()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            (DataContext as ExportLibraryViewModel).Path = DestinationPart.Path;
            DialogResult = true;
        }
    }
}
