/*
 * Adds drag-and-drop reordering, and moving of items between ItemsControls, through attached
 * properties. IsDragSource hooks mouse handlers that start a DoDragDrop carrying the pressed
 * item's DataContext. IsDropTarget hooks drag handlers that compute an insertion index, show
 * adorners and move the item on drop. Every control shares one lazily created instance, so its
 * fields hold the state of the single drag in progress. Handlers can veto a drop through
 * CanDropData and learn of a finished move through ReportDragDrop. GetObjectTemplate is raised as
 * a drag starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Intel.NORLAVEX.Common.Utilities;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Collections;

namespace Intel.NORLAVEX.Common.Views.DragDrop
{
    // Main class that controls Drag-/Drop logic
    public class DragDropHelper
    {
        // Singleton instance of DragDropHelper
        static DragDropHelper instance;
        /// <summary>
        /// Created on first access. The attached-property callbacks wire every control to this one
        /// object, so its fields always describe the drag currently running.
        /// </summary>
        static DragDropHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new DragDropHelper();

                return instance;
            }
        }

        // DependencyProperty as the backing store for IsDragSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropHelper), 
            new UIPropertyMetadata(false, IsDragSourceChanged));
        public static bool GetIsDragSource(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragSourceProperty);
        }
        public static void SetIsDragSource(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragSourceProperty, value);
        }

        // DependencyProperty as the backing store for IsDropTarget.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDropHelper), 
            new UIPropertyMetadata(false, IsDropTargetChanged));
        public static bool GetIsDropTarget(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDropTargetProperty);
        }
        public static void SetIsDropTarget(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropTargetProperty, value);
        }

        // DependencyProperty as the backing store for DragDropTemplate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DragDropTemplateProperty =
            DependencyProperty.RegisterAttached("DragDropTemplate", typeof(DataTemplate), typeof(DragDropHelper), 
            new UIPropertyMetadata(null));
        /// <summary>
        /// Read from the source ItemsControl when the drag feedback adorner is first built. A null
        /// value selects a bitmap snapshot of the dragged container instead.
        /// </summary>
        public static DataTemplate GetDragDropTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(DragDropTemplateProperty);
        }
        public static void SetDragDropTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DragDropTemplateProperty, value);
        }

        /// <summary>
        /// This RoutedEvent is raised while dragging over a drop target, to ask whether the data may be dropped.
        /// </summary>
        public static readonly RoutedEvent CanDropDataEvent = EventManager.RegisterRoutedEvent(
            "CanDropData", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragDropHelper));
        /// <summary>
        /// Objects that are not a UIElement are skipped, so the handler is not attached to them.
        /// </summary>
        public static void AddCanDropDataHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uie = d as UIElement;
            if (uie != null)
                uie.AddHandler(DragDropHelper.CanDropDataEvent, handler);
        }
        public static void RemoveCanDropDataHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uie = d as UIElement;
            if (uie != null)
                uie.RemoveHandler(DragDropHelper.CanDropDataEvent, handler);
        }
        /// <summary>
        /// This RoutedEvent is raised when a drag-drop operation ends.
        /// </summary>
        public static readonly RoutedEvent ReportDragDropEvent = EventManager.RegisterRoutedEvent(
            "ReportDragDrop", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragDropHelper));
        /// <summary>
        /// ReportDragDrop is raised after an item has been inserted: first on the source control,
        /// then on the target. A handler on either control therefore learns of the move.
        /// </summary>
        public static void AddReportDragDropHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uie = d as UIElement;
            if (uie != null)
                uie.AddHandler(DragDropHelper.ReportDragDropEvent, handler);
        }
        public static void RemoveReportDragDropHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement uie = d as UIElement;
            if (uie != null)
                uie.RemoveHandler(DragDropHelper.ReportDragDropEvent, handler);
        }

        // Source object data format
        static DataFormat format = DataFormats.GetDataFormat("DragDropItemsControl");

        // Mouse position and offset relative to the top window
        Point initialMousePosition;
        /// <summary>
        /// The press point minus the dragged container's top-left corner, both in window
        /// coordinates. It is set when the drag begins.
        /// </summary>
        Vector initialMouseOffset;

        /// <summary>
        /// DataContext of the pressed item container. A non-null value means a press is pending and
        /// a mouse move may start a drag. It is cleared on button up and after each drag.
        /// </summary>
        object draggedData;
        DraggedAdorner draggedAdorner;
        InsertionAdorner insertionAdorner;

        /// <summary>
        /// Window that contains the source control. Press points, pointer positions and adorner
        /// placement are all measured against it.
        /// </summary>
        Window topWindow;

        ItemsControl sourceItemsControl;
        FrameworkElement sourceItemContainer;

        /// <summary>
        /// Set on drag enter to the control under the pointer. The over, leave and drop handlers
        /// read it.
        /// </summary>
        ItemsControl targetItemsControl;
        FrameworkElement targetItemContainer;

        bool hasVerticalOrientation;
        /// <summary>
        /// Computed by DecideDropTarget. It is the index where a drop inserts, or -1 when the
        /// dragged type is rejected.
        /// </summary>
        int insertionIndex;
        /// <summary>
        /// True when the pointer is in the leading half of targetItemContainer, so the insertion
        /// mark goes before it.
        /// </summary>
        bool isInFirstHalf;
        /// <summary>
        /// Result of the last CanDropData round in DragOver. The drop handler inserts only when it
        /// is true.
        /// </summary>
        bool canDrop;
        /// <summary>
        /// This RoutedEvent is raised when a drag-drop operation starts.
        /// </summary>
        public static RoutedEvent GetObjectTemplateEvent = EventManager.RegisterRoutedEvent(
            "GetObjectTemplate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragDropHelper));
        /// <summary>
        /// The event is raised on the source ItemsControl, with the dragged container as its
        /// source, just before DoDragDrop. The adorner is not built until the first drag event, so
        /// a handler can still change DragDropTemplate for this drag.
        /// </summary>
        public static void AddGetObjectTemplateHandler(DependencyObject o, RoutedEventHandler handler)
        {
            (o as UIElement).AddHandler(DragDropHelper.GetObjectTemplateEvent, handler);    
        }
        public static void RemoveGetObjectTemplateHandler(DependencyObject o, RoutedEventHandler handler)
        {
            (o as UIElement).RemoveHandler(DragDropHelper.GetObjectTemplateEvent, handler);
        }

        // Support for drag sources
        static void IsDragSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl itemsControl = obj as ItemsControl;
            if (itemsControl != null)
            {
                // True attaches the three mouse handlers and false detaches them. Instance is the
                // same object on every call, so the -= lines remove the very delegates added here.
                if (Object.Equals(e.NewValue, true))
                {
                    itemsControl.PreviewMouseLeftButtonDown += Instance.DragSource_PreviewMouseLeftButtonDown;
                    itemsControl.PreviewMouseLeftButtonUp += Instance.DragSource_PreviewMouseLeftButtonUp;
                    itemsControl.PreviewMouseMove += Instance.DragSource_PreviewMouseMove;
                }
                else
                {
                    itemsControl.PreviewMouseLeftButtonDown -= Instance.DragSource_PreviewMouseLeftButtonDown;
                    itemsControl.PreviewMouseLeftButtonUp -= Instance.DragSource_PreviewMouseLeftButtonUp;
                    itemsControl.PreviewMouseMove -= Instance.DragSource_PreviewMouseMove;
                }
            }
        }

        void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Get relative position of click inside element
            Visual originalSource = e.OriginalSource as Visual;
            // A press inside any TextBoxBase returns before recording anything, so editing text in
            // an item does not arm a drag.
            TextBoxBase originalSourceTextBox = WPFUtils.FindAncestor<TextBoxBase>(originalSource);
            if (originalSourceTextBox != null)
            {
                return;
            }
            sourceItemsControl = (ItemsControl)sender;
            topWindow = Window.GetWindow(sourceItemsControl);
            // The press point is stored in window coordinates so later moves can be compared with
            // it.
            initialMousePosition = e.GetPosition(topWindow);
            // ContainerFromElement yields null when the press is not on an item. In that case
            // draggedData is not set, and no drag is armed.
            sourceItemContainer = sourceItemsControl.ContainerFromElement((DependencyObject)originalSource) as FrameworkElement;

            if (sourceItemContainer != null)
            {
                draggedData = sourceItemContainer.DataContext;
            }
        }

        /// <summary>
        /// Releasing the button before the pointer has moved far enough disarms the pending drag.
        /// </summary>
        void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            draggedData = null;
        }

        void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only after a press has armed draggedData and
            // Utilities.IsMovementBigEnough reports enough movement from the press point. A plain
            // click therefore does not begin a drag.
            if ((draggedData != null) && (Utilities.IsMovementBigEnough(initialMousePosition, e.GetPosition(topWindow))))
            {
                // Get offset of MousePosition from top-left corner of the dragged element
                initialMouseOffset = initialMousePosition - 
                    sourceItemContainer.TranslatePoint(new Point(0, 0), topWindow);


                // *** START DRAG OPERATION ***
                DataObject data = new DataObject(DragDropHelper.format.Name, draggedData);

                // Adding events to the window to ensure drag feedback adorner
                // can be moved even outside the bounds of the itemscontrol
                bool previousDrop = topWindow.AllowDrop;
                // The window must accept drops so that its drag events fire while the pointer is
                // outside any drop target. Its previous AllowDrop value is restored afterwards.
                topWindow.AllowDrop = true;
                topWindow.DragEnter += TopWindow_DragEnter;
                topWindow.DragOver += TopWindow_DragOver;
                topWindow.DragLeave += TopWindow_DragLeave;

                // Raise GetObjectTemplate event for the dragged container
                sourceItemsControl.RaiseEvent(new RoutedEventArgs(DragDropHelper.GetObjectTemplateEvent, sourceItemContainer));

                // DoDragDrop blocks until the drop completes or is cancelled, so the cleanup below
                // runs once per drag. Only Move is offered as an effect.
                System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Move);

                // *** END DRAG OPERATION ***

                RemoveDraggedAdorner();

                topWindow.AllowDrop = previousDrop;
                topWindow.DragEnter -= TopWindow_DragEnter;
                topWindow.DragOver -= TopWindow_DragOver;
                topWindow.DragLeave -= TopWindow_DragLeave;

                // Clearing this disarms the helper until the next press.
                draggedData = null;
            }
        }

        /// <summary>
        /// These window handlers keep the feedback adorner following the pointer across the window.
        /// Where the window itself handles the event, they report no drop effect.
        /// </summary>
        void TopWindow_DragEnter(object sender, DragEventArgs e)
        {
            ShowDraggedAdorner(e.GetPosition(this.topWindow));
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        void TopWindow_DragOver(object sender, DragEventArgs e)
        {
            ShowDraggedAdorner(e.GetPosition(this.topWindow));
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        void TopWindow_DragLeave(object sender, DragEventArgs e)
        {
            // DragLeave also bubbles up from child elements. Only a leave whose original source is
            // the window means the pointer left the window, and only then is the adorner removed.
            if (e.OriginalSource == sender)
            {
                RemoveDraggedAdorner();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds the adorner on its first call in a drag, then moves it on every call. Building it
        /// also dims the source container to opacity 0.2 over 0.1 seconds. RemoveDraggedAdorner
        /// clears that animation.
        /// </summary>
        void ShowDraggedAdorner(Point currentPosition)
        {
            // Create and initialize DraggedAdorner in case it is not alerady
            if (this.draggedAdorner == null)
            {
                // The adorner goes into the source control's adorner layer, whichever control the
                // pointer is over.
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(sourceItemsControl);

                // Without a DragDropTemplate, the feedback is an Image template showing a bitmap
                // of the container at its own size, snapped to device pixels.
                if (GetDragDropTemplate(this.sourceItemsControl) == null)
                {
                    // Create drag feedback adorner using only the dragged container
                    RenderTargetBitmap bitmap = WPFUtils.GetBitmap(sourceItemContainer);

                    // Set Image as DataTemplate
                    FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
                    image.SetValue(Image.SourceProperty, bitmap);
                    image.SetValue(Image.StretchProperty, Stretch.None);
                    image.SetValue(FrameworkElement.UseLayoutRoundingProperty, true);
                    image.SetValue(UIElement.SnapsToDevicePixelsProperty, true);

                    DataTemplate dataTemplate = new DataTemplate();
                    dataTemplate.VisualTree = image;

                    draggedAdorner = new DraggedAdorner(draggedData, dataTemplate, sourceItemContainer, adornerLayer);
                }
                else
                {
                    // Create drag feedback adorner using the complete drag-drop template
                    draggedAdorner = new DraggedAdorner(draggedData, GetDragDropTemplate(sourceItemsControl), 
                        sourceItemContainer, adornerLayer);
                }

                // Hide original container
                if (this.sourceItemContainer != null)
                    this.sourceItemContainer.BeginAnimation(FrameworkElement.OpacityProperty, 
                        new DoubleAnimation(0.2, TimeSpan.FromSeconds(0.1)));
            }
            // Passes the pointer's movement since the press plus the press offset into the
            // container. For example: press at (100,50) and container corner at (80,40) give an
            // offset of (20,10); with the pointer now at (150,70), the result is (70,30).
            this.draggedAdorner.SetPosition(currentPosition.X - this.initialMousePosition.X + this.initialMouseOffset.X,
                currentPosition.Y - this.initialMousePosition.Y + this.initialMouseOffset.Y);
        }

        /// <summary>
        /// Does nothing when no adorner exists, so a second call after a drop has no effect.
        /// Setting a null animation returns the source container to its base opacity.
        /// </summary>
        void RemoveDraggedAdorner()
        {
            if (draggedAdorner != null)
            {
                this.draggedAdorner.Detach();
                this.draggedAdorner = null;

                // Restore original container
                if (this.sourceItemContainer != null)
                    this.sourceItemContainer.BeginAnimation(FrameworkElement.OpacityProperty, null);
            }
        }

        /// <summary>
        /// Turning the property on also sets AllowDrop, so the control receives drag events and the
        /// four preview handlers run.
        /// </summary>
        static void IsDropTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl itemsControl = obj as ItemsControl;
            if (itemsControl != null)
            {
                if (Object.Equals(e.NewValue, true))
                {
                    itemsControl.AllowDrop = true;
                    itemsControl.PreviewDrop += Instance.DropTarget_PreviewDrop;
                    itemsControl.PreviewDragEnter += Instance.DropTarget_PreviewDragEnter;
                    itemsControl.PreviewDragOver += Instance.DropTarget_PreviewDragOver;
                    itemsControl.PreviewDragLeave += Instance.DropTarget_PreviewDragLeave;
                }
                else
                {
                    itemsControl.AllowDrop = false;
                    itemsControl.PreviewDrop -= Instance.DropTarget_PreviewDrop;
                    itemsControl.PreviewDragEnter -= Instance.DropTarget_PreviewDragEnter;
                    itemsControl.PreviewDragOver -= Instance.DropTarget_PreviewDragOver;
                    itemsControl.PreviewDragLeave -= Instance.DropTarget_PreviewDragLeave;
                }
            }
        }

        void DropTarget_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // The control under the pointer becomes the target for all later over, leave and drop
            // handling.
            targetItemsControl = (ItemsControl)sender;
            // Data is looked up under the helper's own format name, so drags from other sources
            // yield null. They get no adorners, and DecideDropTarget rejects them with
            // DragDropEffects.None.
            object s = e.Data.GetData(format.Name);
                        
            // This must run before CreateInsertionAdorner, which is built from the container,
            // orientation and half computed here.
            DecideDropTarget(e);

            if (s != null)
            {
                // Show drag adorner
                ShowDraggedAdorner(e.GetPosition(this.topWindow));

                // Create insertion adorner
                CreateInsertionAdorner();
            }

            e.Handled = true;
        }

        void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            object s = e.Data.GetData(format.Name);
            // Recomputes the insertion index and half on every move, so the mark follows the
            // pointer between items.
            DecideDropTarget(e);

            if (s != null)
            {
                ShowDraggedAdorner(e.GetPosition(this.topWindow));

                // Update position of insertion adorner
                UpdateInsertionAdornerPosition();
            }
            // CanDropData carries the source and target controls and containers.
            // TargetItemContainer is null when the pointer is not over an item. The data key
            // string equals format.Name.
            DragDropEventArgs CanDropDataEvent = new DragDropEventArgs(DragDropHelper.CanDropDataEvent)
            {
                DroppedData = e.Data.GetData("DragDropItemsControl"),
                SourceItemsControl = this.sourceItemsControl,
                TargetItemsControl = this.targetItemsControl,
                SourceItemContainer = this.sourceItemContainer,
                TargetItemContainer = this.targetItemsControl.ContainerFromElement((DependencyObject)e.OriginalSource) as FrameworkElement
            };
            targetItemsControl.RaiseEvent(CanDropDataEvent);
            // Any handler that sets Cancel refuses the drop. The answer is kept in canDrop for the
            // drop handler.
            if (CanDropDataEvent.Cancel == true)
            {
                this.canDrop = false;
                e.Effects = DragDropEffects.None;
            }
            else
            {
                this.canDrop = true;
            }

            e.Handled = true;
        }

        void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            object s = e.Data.GetData(format.Name);
            int oldIndex = -1;
            if (s != null)
            {
                if (this.canDrop)
                {
                    // The source item is removed only when the drop's Effects include Move. Its
                    // former index feeds the adjustment below.
                    if ((e.Effects & DragDropEffects.Move) != 0)
                    {
                        oldIndex = Utilities.RemoveItemFromItemsControl(sourceItemsControl, s);
                    }

                    // Within one control, removing an earlier item shifts later ones down. For
                    // example, in A B C D E, moving B (index 1) to insertion index 4 removes B
                    // first, so B is inserted at 3 and lands between D and E.
                    if ((oldIndex != -1) && (this.sourceItemsControl == this.targetItemsControl) && (oldIndex < this.insertionIndex))
                        this.insertionIndex--;

                    // Insert item in target list
                    Utilities.InsertItemInItemsControl(this.targetItemsControl, s, this.insertionIndex);

                    // This is only reached after an insertion, so ReportDragDrop signals a move
                    // that has happened.
                    DragDropEventArgs ReportDragDropEvent = new DragDropEventArgs(DragDropHelper.ReportDragDropEvent)
                    {
                        DroppedData = e.Data.GetData("DragDropItemsControl"),
                        SourceItemsControl = this.sourceItemsControl,
                        TargetItemsControl = this.targetItemsControl
                    };
                    sourceItemsControl.RaiseEvent(ReportDragDropEvent);
                    targetItemsControl.RaiseEvent(ReportDragDropEvent);
                }

                // Adorners are removed whether or not the drop was allowed. When canDrop is false,
                // nothing moves.
                RemoveDraggedAdorner();
                RemoveInsertionAdorner();
            }
        }

        /// <summary>
        /// Only the insertion mark is removed here. The dragged adorner stays, and the window
        /// handlers keep moving it.
        /// </summary>
        void DropTarget_PreviewDragLeave(object sender, DragEventArgs e)
        {
            object s = e.Data.GetData(format.Name);
            if (s != null)
            {
                // Remove insertion adorner
                RemoveInsertionAdorner();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Sets targetItemContainer, hasVerticalOrientation, isInFirstHalf and insertionIndex from
        /// the pointer position and the dragged data.
        /// </summary>
        void DecideDropTarget(DragEventArgs e)
        {
            int itemsCount = this.targetItemsControl.Items.Count;
            object draggedItem = e.Data.GetData(format.Name);

            if (IsDropDataTypeAllowed(draggedItem))
            {

                // Orientation is read from the first item's container. It decides whether each
                // container is split into top and bottom halves or left and right halves.
                if (itemsCount > 0)
                {
                    // Find orientation of Panel
                    this.hasVerticalOrientation = Utilities.HasVerticalOrientation(
                        this.targetItemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement);

                    // Get position inside of ItemContainer
                    this.targetItemContainer = this.targetItemsControl.ContainerFromElement((DependencyObject)e.OriginalSource)
                        as FrameworkElement;

                    // Find Drop position
                    if (this.targetItemContainer != null)
                    {
                        // For example, with 5 items and the pointer in the second half of the
                        // container at index 2, insertionIndex becomes 3. In the first half it
                        // stays 2.
                        Point positionRelativeToItemContainer = e.GetPosition(this.targetItemContainer);
                        this.isInFirstHalf = Utilities.IsInFirstHalf(targetItemContainer, positionRelativeToItemContainer, this.hasVerticalOrientation);
                        this.insertionIndex = this.targetItemsControl.ItemContainerGenerator.IndexFromContainer(this.targetItemContainer);

                        if (!this.isInFirstHalf)
                            this.insertionIndex++;
                    }
                    else
                    {
                        // We are not over an item container -> add at the end
                        this.targetItemContainer = this.targetItemsControl.ItemContainerGenerator.ContainerFromIndex(itemsCount - 1)
                            as FrameworkElement;
                        // Over the control but outside any container, the drop appends. With 5
                        // items, insertionIndex is 5 and the mark is drawn after the last
                        // container.
                        this.isInFirstHalf = false;
                        this.insertionIndex = itemsCount;
                    }
                }
                else
                {
                    // An empty list takes the drop at index 0. With no container, no insertion
                    // mark is shown.
                    this.targetItemContainer = null;
                    this.insertionIndex = 0;
                }
            }
            else
            {
                // A rejected type gets index -1 and no drop effect.
                this.targetItemContainer = null;
                this.insertionIndex = -1;
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Compares the dragged object with the element type of the target's items source.
        /// </summary>
        private bool IsDropDataTypeAllowed(object draggedItem)
        {
            bool result;

            IEnumerable collection = Utilities.GetItemsSource((ItemsControl)this.targetItemsControl);
            if (draggedItem != null)
            {
                // If the target list has a defined item source, 
                // compare the data types of the dragged item and the item source.
                if (collection != null)
                {
                    Type draggedType = draggedItem.GetType();
                    Type collectionType = collection.GetType();
                    // GetInterface finds the generic IList<T> by its metadata name. For example,
                    // ObservableCollection<string> gives string, so a dragged string passes and an
                    // int fails. A non-generic IList accepts any object, and any other source
                    // accepts none.
                    Type interfaceIListOfT = collectionType.GetInterface("IList`1");

                    if (interfaceIListOfT != null)
                    {
                        Type[] types = interfaceIListOfT.GetGenericArguments();
                        result = types[0].IsAssignableFrom(draggedType);
                    }
                    else if (typeof(IList).IsAssignableFrom(collectionType))
                        result = true;
                    else
                        result = false;
                }
                else
                {
                    // If we don't have an itemssource defined on the target list
                    // than we accept the dragged item.
                    result = true;
                }
            }
            else
            {
                // Null data, which is what drags without the helper's format yield, is rejected.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Needs targetItemContainer from DecideDropTarget. With an empty list or a rejected type
        /// no mark is created, and later updates skip it.
        /// </summary>
        void CreateInsertionAdorner()
        {
            if (this.targetItemContainer != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.targetItemContainer);
                this.insertionAdorner = new InsertionAdorner(this.hasVerticalOrientation, this.isInFirstHalf, 
                    this.targetItemContainer, adornerLayer);
            }
        }

        /// <summary>
        /// Pushes the latest half flag into the existing mark and forces it to redraw.
        /// </summary>
        void UpdateInsertionAdornerPosition()
        {
            if (this.insertionAdorner != null)
            {
                this.insertionAdorner.IsInFirstHalf = this.isInFirstHalf;
                this.insertionAdorner.InvalidateVisual();
            }
        }

        void RemoveInsertionAdorner()
        {
            if (this.insertionAdorner != null)
            {
                this.insertionAdorner.Detach();
                this.insertionAdorner = null;
            }
        }
    }

    /// <summary>
    /// Arguments for CanDropData and ReportDragDrop. The helper reads Cancel back after raising
    /// CanDropData to decide whether a drop is allowed.
    /// </summary>
    public class DragDropEventArgs : RoutedEventArgs
    {
        public DragDropEventArgs()
            : base() { }

        public DragDropEventArgs(RoutedEvent routedEvent)
            : base(routedEvent) { }

        public DragDropEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source) { }


        public bool Cancel { get; set; }

        public object DroppedData { get; set; }

        public ItemsControl SourceItemsControl { get; set; }

        public ItemsControl TargetItemsControl { get; set; }

        public FrameworkElement SourceItemContainer { get; set; }

        public FrameworkElement TargetItemContainer { get; set; }
    }
}
