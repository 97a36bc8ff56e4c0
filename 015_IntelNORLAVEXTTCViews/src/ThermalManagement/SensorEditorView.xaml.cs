/*
 * Sensor editor view with an IsReadOnly dependency property, which defaults to false, and a
 * RenameSensor command that only this class or subclasses can set. It copies each non-null
 * DataContext onto the "DataContextBridge" resource, so bindings declared in resources see the
 * same view model.
 */
using System.Windows;
using System.Windows.Input;

using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement;

namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
    /// <summary>
    /// Interaction logic for SensorEditorView.xaml
    /// </summary>
    public partial class SensorEditorView
    {
        public ICommand RenameSensor
        {
            get;
            protected set;
        }

        /// <summary>
        /// Registering this as a dependency property lets XAML bind or style IsReadOnly, and the
        /// wrapper property below only forwards to GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(SensorEditorView),
                new FrameworkPropertyMetadata(false));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Null when DataContext is not a SensorEditorViewModel.
        /// </summary>
        protected SensorEditorViewModel ViewModel => DataContext as SensorEditorViewModel;

        public SensorEditorView()
        {
            InitializeComponent();

            DataContextChanged += delegate
            {
                if (DataContext != null)
                {
                    var dataContextBridge = this.Resources["DataContextBridge"] as System.Windows.FrameworkElement;
                    dataContextBridge.DataContext = DataContext;
                }
                };
            }
        }
}
