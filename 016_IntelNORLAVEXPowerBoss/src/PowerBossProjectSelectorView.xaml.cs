using System.Windows;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using Microsoft.Win32;

namespace Intel.NORLAVEX.PowerBoss
{
    /// <summary>
    /// Interaction logic for PowerBossProjectSelectorView.xaml
    /// </summary>
    public partial class PowerBossProjectSelectorView : Window
    {
        public PowerBossProjectSelectorView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs after the first layout pass, so the window can never be resized smaller than
            // the size it first opened at.
            MinHeight = ActualHeight;
            MinWidth = ActualWidth;
        }

        void OnOk(object sender, RoutedEventArgs args)
        {
            // The selector carries out the chosen new or existing project once the dialog returns true.
            DialogResult = true;
        }

        void OnBrowse(object sender, RoutedEventArgs args)
        {
            var diagram = new OpenFileDialog{Title = "Select Platform Characterization File", Filter = "Characterization Files|*.xml"};

            // ShowDialog returns a nullable bool; a null result is treated as a cancel, and
            // nothing changes.
            if (!(diagram.ShowDialog() ?? false))
                return;

            // If the DataContext is not a PowerBossProjectSelector, the cast gives null and the
            // call throws.
            if (DataContext != null)
            {
                (DataContext as PowerBossProjectSelector).SetSelectedFile(diagram.FileName);
            }
        }
    }

    /// <summary>
    /// Dummy project selector for PowerBoss
    /// </summary>
    public class DummyPowerBossProjectSelector : IPowerBossProjectSelector
    {
        /// <summary>
        /// Build a new project
        /// </summary>
        public IPowerBossProject CreateProject(bool EnableNew=true)
        {
            // Always returns a blank project; EnableNew is ignored.
            return new Intel.NORLAVEX.PowerBoss.DocumentModel.PowerBossProject();
        }
    }
}
