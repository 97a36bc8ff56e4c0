using System.Windows;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// Asks for one line of text. ShowDialog returns true on OK; Text then holds the input.
    /// </summary>
    public partial class SingleInputDlg : Window
    {
        public string Label
        {
            get { return LabelText.Text; }
            set { LabelText.Text = value; }
        }

        public string Text
        {
            get { return InputBox.Text; }
            set
            {
                InputBox.Text = value;
                InputBox.SelectAll();
            }
        }

        public ImageSource Image
        {
            get { return ImageControl.Source; }
            set { ImageControl.Source = value; }
        }

        public SingleInputDlg()
        {
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
