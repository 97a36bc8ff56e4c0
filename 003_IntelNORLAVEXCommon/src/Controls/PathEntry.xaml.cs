/*
 * Holds a path string that binds two ways, and lets the browse button replace it. With no Filter a
 * WinForms folder browser opens at the current path; otherwise a WPF open-file dialog opens with
 * that filter and the current path as its file name. Path is written back only when the dialog is
 * confirmed, so cancelling leaves it unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// A path text box with a browse button. The button picks a folder, or a file when Filter is
    /// set (e.g. "XML files|*.xml").
    /// </summary>
    public partial class PathEntry : UserControl
    {
        /// <summary>
        /// Two-way by default, so a plain XAML binding receives the path picked by the browse
        /// button; the default is an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(PathEntry),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register("Filter", typeof(string), typeof(PathEntry), new PropertyMetadata(null));

        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public PathEntry()
        {
            InitializeComponent();
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            // Null and "" both select folder mode.
            if (string.IsNullOrEmpty(Filter))
            {
                using (var dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = Path })
                {
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        Path = dlg.SelectedPath;
                }
            }
            else
            {
                var dlg = new Microsoft.Win32.OpenFileDialog { Filter = Filter, FileName = Path };
                // Passing the owning window makes the dialog modal to it; ShowDialog returns a
                // nullable bool, so only true counts as confirmed.
                if (dlg.ShowDialog(Window.GetWindow(this)) == true)
                    Path = dlg.FileName;
            }
        }
    }
}
