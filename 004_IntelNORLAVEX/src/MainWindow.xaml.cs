/*
 * Defines the MEF-exported shell window. The container passes in the page container and workspace
 * view through imported property setters, which place them in the main grid, and the window
 * exports its menu and toolbar for other parts. When the top-level tab changes, the menus of the
 * outgoing page are removed and those of the incoming page added. Closing is cancelled if any open
 * page refuses to close; otherwise telemetry data is uploaded. Telemetry setup runs one second
 * after construction and first shows the license dialog if the agreement has not been displayed.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.View;
using Intel.NORLAVEX.Common.TelemetryClass;
using System.Threading.Tasks;

namespace Intel.NORLAVEX
{
    using System.ComponentModel.Composition;
    using Microsoft.Practices.Prism.Commands;
    using CommonServiceLocator;
    using Common;

    [Export(typeof(Intel.NORLAVEX.Framework.IShell))]
    public partial class MainWindow : System.Windows.Window, Framework.IShell
    {
        private IServiceLocator ServiceLocator;
        private PageContainer TabArea;
        private WorkspaceView _WorkspaceView;

        [Import]
        public Framework.IPageContainer PageContainer
        {
            get { return TabArea; }
            set
            {
                // The guard stops the same control from being added to the grid twice or
                // subscribed twice.
                if (value != TabArea)
                {
                    // The imported value must be a PageContainer, since the following lines use
                    // the cast result directly.
                    TabArea = value as PageContainer;
                    TabArea.Name = "PageContainer";
                    TabArea.SelectionChanged += OnPageSelectionChanged;

                    // SaveAllCommand already exists here, because MEF sets imported properties
                    // only after the importing constructor has run.
                    SaveAllCommand.RegisterCommand(TabArea.SaveAllCommand);

                    Grid.SetRow(TabArea, 0);
                    // The page area sits in column 2 and the workspace view in column 0, both in
                    // row 0.
                    Grid.SetColumn(TabArea, 2);

                    // MainGrid is created by InitializeComponent in the constructor, before either
                    // import setter runs.
                    MainGrid.Children.Add(TabArea);
                }
            }
        }

        public CompositeCommand SaveAllCommand { get; protected set; }

        [Import]
        public WorkspaceView WorkspaceView
        {
            get { return _WorkspaceView; }
            set
            {
                if (value != _WorkspaceView)
                {
                    _WorkspaceView = value;
                    Grid.SetRow(_WorkspaceView, 0);
                    Grid.SetColumn(_WorkspaceView, 0);

                    MainGrid.Children.Add(_WorkspaceView);
                }
            }
        }

        // This IMenuComposer actually populates the main menu directly.

        [Export]
        public Intel.NORLAVEX.Framework.IMenuComposer MenuComposer
        {
            // MainMenu comes from the XAML and is exported so that other parts can add menus to
            // it.
            get { return MainMenu; }
        }

        [Export]
        public Framework.IToolBarContainer ToolBarContainer
        {
            get { return (Framework.IToolBarContainer)MainToolBar; }
        }

        [ImportingConstructor]
        public MainWindow(IServiceLocator service_locator)
        {
            // With an App version of "3.2", the title ends in "(v3.2)".
            this.Title = String.Format("Intel® Power and Thermal Design Studio (v{0})", (Application.Current as App).Version);

            ServiceLocator = service_locator;
            SaveAllCommand = new CompositeCommand();

            this.InitializeComponent();

            // LoadTelemetry is async void and is not awaited, so the constructor returns at once
            // and the telemetry work runs later on the UI thread.
            LoadTelemetry();
        }
        async private void LoadTelemetry()
        {
            await System.Threading.Tasks.Task.Delay(1000);
            if (Application.Current != null && Application.Current is Intel.NORLAVEX.App)
            {
                Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.APP_VERSION = (Application.Current as Intel.NORLAVEX.App).FullVersion.ToString();
            }

            // The license dialog is modal and appears only when the agreement has not been
            // displayed; InitTelemetry runs in either case once the dialog closes.
            if (Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.IS_AGREEMENT_DISPLAY == TelemetryClass.AGREEMENT_DISPALY.NOT_DISPLAYED)
            {
                TelemetryLicenseDlg licenseDlg = new TelemetryLicenseDlg(Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.GetLiceneseText());
                licenseDlg.ShowDialog();
            }

            Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.InitTelemetry();


        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // base.OnClosing raises Closing, which subscribers added through IShell.Closing can
            // cancel. If they do, the pages are not asked.
            base.OnClosing(e);

            if (e.Cancel)
                return;

            // Stops at the first page whose CanClose returns false, so pages after it are not
            // asked and no telemetry is uploaded.
            foreach (object item in TabArea.Items)
            {
                if (item is TabItem)
                {
                    IClosableElement element = (item as TabItem).Content as IClosableElement;

                    if (element != null)
                    {
                        if (element.CanClose() == false)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
            Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.UploadData();
        }

        //
        // Command Handlers
        //
        private void OnExit(object sender, RoutedEventArgs args)
        {
            // Shutdown ends the application, and App.OnExit then saves the user settings.
            Application.Current.Shutdown();
        }

        private void OnReportAnIssue(object sender, RoutedEventArgs e)
        {
            // Opens the issue report page with the system's default handler.
            Process.Start("https://bugs.example/enter_bug.cgi?product=TTC");
        }

        private void OnPageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // only process events of the top level page container (dont care about children which separately process their events)
            if (e.OriginalSource != this.TabArea)
                return;

            // Menus of the deselected page are removed before those of the newly selected page are
            // added. Pages with no IMenuProvider content or no MenuContainer add nothing.
            foreach (object item in e.RemovedItems)
            {
                TabItem tab_item = item as TabItem;

                Framework.IMenuProvider menu_container = tab_item.Content as Framework.IMenuProvider;
                if (menu_container != null && menu_container.MenuContainer != null)
                    MenuComposer.RemoveMenu(menu_container.MenuContainer);
            }

            foreach (object item in e.AddedItems)
            {
                TabItem tab_item = item as TabItem;

                Framework.IMenuProvider menu_container = tab_item.Content as Framework.IMenuProvider;
                if (menu_container != null && menu_container.MenuContainer != null)
                    MenuComposer.AddMenu(menu_container.MenuContainer);
            }
        }

        /// <summary>
        /// Forwards to Window.Closing, so handlers added through IShell can cancel a close before
        /// OnClosing checks the pages.
        /// </summary>
        event System.ComponentModel.CancelEventHandler Framework.IShell.Closing
        {
            add { this.Closing += value; }
            remove { this.Closing -= value; }
        }
    }
}
