/*
 * Connects the zone editor control to its ZoneEditorViewModel. It mirrors the control's
 * DataContext into a bridge resource and starts drags from thermal state items. Drops, combo-box
 * picks, context-menu removals and the remove-state command go to view-model methods and commands.
 * A cropped snapshot of the dragged element serves as the drag template.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement;
using Intel.NORLAVEX.Common.Utilities;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace Intel.NORLAVEX.TTC.Views.ThermalManagement
{
	/// <summary>
	/// Interaction logic for ZoneEditorView.xaml
	/// </summary>
	public partial class ZoneEditorView : UserControl
	{
		#region constructors
		public ZoneEditorView()
		{
			InitializeComponent();
			// Resources do not inherit the DataContext, so each new DataContext is copied onto the
			// "DataContextBridge" element so that bindings reaching the view model through that
			// resource keep working.
			this.DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				if (sender != null)
				{
					FrameworkElement bridge = (Resources["DataContextBridge"] as FrameworkElement);
					bridge.DataContext = this.DataContext;
				}
			};
		}
		#endregion
		public ICommand AddSensorToStates { get; protected set; }
		public ICommand AddDeviceToStates { get; protected set; }
		/// <summary>
		/// Evaluates to null when the DataContext is not a ZoneEditorViewModel; the handlers below
		/// call through it.
		/// </summary>
		public ZoneEditorViewModel ViewModel { get { return DataContext as ZoneEditorViewModel; } set { DataContext = value; } }

		#region Control Handlers
        protected void OnMouseMoveStatesList(object sender, MouseEventArgs e)
        {
			// The checks and the drag run later through the dispatcher, using the sender and event
			// args captured here.
			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
				{
					Border border = sender as Border;
					if (border == null)
						return;

					// Walks up from the border to the ContentPresenter that hosts the list item,
					// whose DataContext is the item's view model.
					ContentPresenter presenter = WPFUtils.FindAncestor<ContentPresenter>(border);
					if (presenter == null)
						return;

					if (!(presenter.DataContext is ZoneStateItemViewModel))
						return;

					// The move cursor appears while hovering any state item, pressed or not;
					// OnMouseLeaveStateItem restores the arrow.
					Cursor = Cursors.SizeAll;
					if (presenter != null && e.LeftButton == MouseButtonState.Pressed)
					{
						// The payload is the ZoneStateItemViewModel itself, which is what
						// OnDropStatesList hands to the view model.
						DragDrop.DoDragDrop(presenter, presenter.DataContext, DragDropEffects.Move);
					}

				}
				));
        }
		private void OnMouseLeaveStateItem(object sender, MouseEventArgs e)
		{
			Cursor = Cursors.Arrow;
		}
		public void OnDropStatesList(object sender, DragEventArgs e)
		{
			ViewModel.OnDropStatesList(sender, e);
		}
		//Adding sensor or device to states.
		private void NewSenorSelectedAtComboBox(object sender, SelectionChangedEventArgs e)
		{
			var control = sender as ComboBox;
			if (control == null)
				return;
			// The handler is detached while the view model adds the sensor, so selection changes
			// raised during the update do not re-enter it, and it is attached again afterwards.
			control.SelectionChanged -= NewSenorSelectedAtComboBox;
			// SelectedItem is passed as a string, or as null when it is not one.
			ViewModel.AddSensorToStates(control.SelectedItem as string);
			control.SelectionChanged += NewSenorSelectedAtComboBox;
		}
		private void RemoveSensorContextMenuHandler(object sender, RoutedEventArgs e)
		{
			// An index of -1 means no selection; sensors are removed by index, while devices below
			// are removed by the selected item.
			if (ZoneSensorsList.SelectedIndex == -1)
				return;
			ViewModel.RemoveSensorFromStates.Execute(ZoneSensorsList.SelectedIndex);
		}
		private void NewDeviceSelectedAtComboBox(object sender, SelectionChangedEventArgs e)
		{
			var control = sender as ComboBox;
			if (control == null)
				return;
			control.SelectionChanged -= NewDeviceSelectedAtComboBox;
			ViewModel.AddDeviceToStates(control.SelectedItem as string);
			control.SelectionChanged += NewDeviceSelectedAtComboBox;
		}
		private void RemoveDeviceContextMenuHandler(object sender, RoutedEventArgs e)
		{
			if (ZoneDevicesList.SelectedItem == null)
				return;
			ViewModel.RemoveDeviceFromStates.Execute(ZoneDevicesList.SelectedItem);
		}
		//Removing a state from list.
		private void RemoveStateCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Removing a state is always allowed, and marking the event handled stops it routing
			// further.
			e.CanExecute = true;
			e.Handled = true;
		}
		private void RemoveStateExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The sender's DataContext is the state item whose remove command fired.
			var framework = sender as FrameworkElement;
			if (framework == null)
				return;
			var viewModel = framework.DataContext as ZoneStateItemViewModel;
			if (viewModel == null)
				return;
			ViewModel.RemoveThermalState.Execute(viewModel);
		}

		//Creating the drag template
		private void ThermalStatesListGetStateTemplate(object sender, RoutedEventArgs e)
		{
			var frameElement = e.OriginalSource as FrameworkElement;

			var bitmap = WPFUtils.GetBitmap(frameElement);
			// The width trimmed off the right edge is the ArrowLength resource minus 9; for a
			// 200-pixel-wide snapshot and an ArrowLength of 30, 21 pixels are cut, leaving 179.
			var armLength = ((GridLength)Resources["ArrowLength"]).Value - 9;
			var cropped = new CroppedBitmap(bitmap, new Int32Rect(0, 0, (int)(bitmap.Width - armLength), (int)bitmap.Height));
			var imageFactory = new FrameworkElementFactory(typeof(Image));
			imageFactory.SetValue(Image.SourceProperty, cropped);
			// With no stretching and with pixel snapping, the cropped snapshot is drawn at its own
			// pixel size.
			imageFactory.SetValue(Image.StretchProperty, System.Windows.Media.Stretch.None);
			imageFactory.SetValue(UseLayoutRoundingProperty, true);
			imageFactory.SetValue(SnapsToDevicePixelsProperty, true);

			DataTemplate template = new DataTemplate();
			template.VisualTree = imageFactory;
			var dependobjThermalStatesList = sender as DependencyObject;
			// The template is attached to the list that raised the event, for use by the drag-drop
			// helper.
			Common.Views.DragDrop.DragDropHelper.SetDragDropTemplate(dependobjThermalStatesList, template);
		}
		#endregion

	}

}
