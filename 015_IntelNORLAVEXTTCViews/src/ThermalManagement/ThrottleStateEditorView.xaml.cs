/*
 * Code-behind for editing a single throttle state. It keeps a DataContextBridge resource in step
 * with its DataContext, so resource-declared elements can bind to the model. It forwards adding a
 * source from a combo box and removing one from a context menu to the ThrottleStateViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement;

namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
    public partial class ThrottleStateEditorView : UserControl
    {
        /// <summary>
        /// Null when DataContext is not a ThrottleStateViewModel.
        /// </summary>
        public ThrottleStateViewModel ViewModel { get { return (DataContext as ThrottleStateViewModel); } }

        public ThrottleStateEditorView()
        {
            InitializeComponent();
            DataContextChanged +=
                (sender, e) =>
                {
                    if (sender != null)
                    {
                        var resource = Resources["DataContextBridge"] as FrameworkElement;
                        resource.DataContext = DataContext;
                    }
                };
        }


        private void NewSourceAddedFromComboBox(object sender, SelectionChangedEventArgs args)
        {
            var source = sender as ComboBox;
            if (source == null)
            {
                return;
            }
            // The handler is detached while AddSource runs, so any SelectionChanged raised in the
            // meantime does not re-enter it. The chosen selection is left in place.
            source.SelectionChanged -= NewSourceAddedFromComboBox;
            ViewModel.AddSource(source.SelectedItem as string);
            source.SelectionChanged += NewSourceAddedFromComboBox;
        }


        private void SourceContextMenuRemove(object sender, RoutedEventArgs args)
        {
            var source = sender as FrameworkElement;
            if (source == null)
            {
                return;
            }

            // The source to remove comes from the DataContext of the clicked menu element.
            // Anything that is not an EffectedSourceViewModel is ignored.
            var effectedSource = source.DataContext as EffectedSourceViewModel;
            if (effectedSource == null)
            {
                return;
            }

            ViewModel.RemoveSource(effectedSource);
        }
    }
}
