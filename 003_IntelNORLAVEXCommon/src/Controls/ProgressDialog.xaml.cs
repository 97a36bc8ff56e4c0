using System.ComponentModel;
using System.Windows;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// Shows the status text and progress (0..1) of running work, with a Cancel button that raises
    /// Canceled. ShowModalDialog returns at once; the owner stays disabled until
    /// CloseProgressDialog closes the dialog.
    /// </summary>
    public partial class ProgressDialog : Window
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(ProgressDialog), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ProgressDialog), new PropertyMetadata(0.0));

        public event UserActionHandler Canceled;

        private bool mClosing;

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ProgressDialog()
        {
            InitializeComponent();
        }

        public void ShowModalDialog()
        {
            if (Owner != null)
                Owner.IsEnabled = false;
            Show();
        }

        public void CloseProgressDialog()
        {
            mClosing = true;
            if (Owner != null)
                Owner.IsEnabled = true;
            Close();
        }

        /// <summary>
        /// Closing the window by hand cancels the work; the dialog closes when the work ends.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!mClosing)
            {
                e.Cancel = true;
                Cancel();
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void Cancel()
        {
            CancelButton.IsEnabled = false;
            if (Canceled != null)
                Canceled();
        }
    }
}
