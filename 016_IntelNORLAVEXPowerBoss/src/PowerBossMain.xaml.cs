/*
 * Hosts the editor view for a power characterization. The constructor builds a PowerBossViewModel
 * from the given ConfigFile, makes it the DataContext, and subscribes to view-model events that
 * push grid rows, chart series and control sizes back into named controls. Tab headers are
 * collapsed, so pages change through the Next and Previous buttons. Text-input handlers filter
 * keystrokes with a shared regex and punctuation check, and grid width changes schedule a delayed
 * recalculation of the label widths above the condition tables. Saving runs through routed command
 * handlers that are enabled only while the view model reports changes; they write through the view
 * model and then raise DocumentSaved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Markup;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.PowerBoss.ViewModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.Models;
using System.Windows.Media;
using System.Windows.Input;
using Intel.NORLAVEX.Common;
using System.Security;
using System.Windows.Controls.DataVisualization;
using System.Text.RegularExpressions;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.PowerBoss.Common;
using System.Threading.Tasks;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;
namespace Intel.NORLAVEX.PowerBoss
{
    /// <summary>
    /// Interaction logic for PowerBossMain.xaml
    /// </summary>
    public partial class PowerBossMain : UserControl
    {
        public ITaskManager TaskMgr { get; set; }
        /// <summary>
        /// Raised by NotifyDocumentSaved only after SaveCharacterization returns without throwing,
        /// with this control as the argument.
        /// </summary>
        public event DocumentSavedHandler DocumentSaved;
        public ICommand SaveCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }
        public ViewModel.PowerBossViewModel PowerBossEditorViewModel { get; set; }

        public PowerBossMain(ConfigFile selectedCharacterization, bool isNewProject)
        {
            // InitializeComponent must run first because every statement below touches controls
            // defined in the XAML.
            InitializeComponent();
            PowerBossEditorViewModel = new PowerBossViewModel(selectedCharacterization, isNewProject);
            DataContext = PowerBossEditorViewModel;

            //Disable tabs (click on tabs still allowed)
            var invisibleTabStyle = new Style();
            // Collapsing each TabItem container hides only the header strip; the selected tab's
            // content still shows, so setting SelectedIndex from the buttons changes pages.
            invisibleTabStyle.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed));
            tabCtrl.ItemContainerStyle = invisibleTabStyle;

            //Event triggered to fill MainGrid and SlowGrid
            PowerBossEditorViewModel.PsysEnableChanged += PsysEnableChanged;

            PowerBossEditorViewModel.OnResizeTableLabels += ResizeTableLabels;

            // DrawGraphs receives a level name and the three curve series to plot for that level.
            PowerBossEditorViewModel.DrawChart += DrawGraphs;

            PowerBossEditorViewModel.TriggerOnACPIObjectChanged += OnACPIObjectChanged;

            // The view model built the first preview before these handlers were attached.
            PsysEnableChanged(PowerBossEditorViewModel.MainGrid);
           
            
            //Setting selected index to none to alleviate binding error
            acSourceItemControl.SelectedIndex = acSourceItemControl.Items.Count - 1;
            acSourceItemControl.SelectedIndex = -1;

            //To scroll to the end(latest item)
            ((INotifyCollectionChanged)gvMainView3.Items).CollectionChanged += PowerBossMain_CollectionChanged;
            ((INotifyCollectionChanged)chargingStateGrid.Items).CollectionChanged += PowerBossMain_CollectionChanged;
            ((INotifyCollectionChanged)acSourceItemControl.Items).CollectionChanged += PowerBossMain_CollectionChanged;

            // Changing the PL setting scrolls the AC source list to its end; see
            // cmbPLSetting_SelectionChanged.
            cmbPLSetting.SelectionChanged += cmbPLSetting_SelectionChanged;
        }

        private void OnACPIObjectChanged()
        {
            // A throwaway Label holding the selected item is measured with unbounded size, so its
            // DesiredSize is the natural width of that content; the combo box then gets that width
            // plus a fixed 100.
            var lbl = new System.Windows.Controls.Label();
            lbl.Content = this.cmbACPIObjects.SelectedItem;
            lbl.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            cmbACPIObjects.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            cmbACPIObjects.Width = lbl.DesiredSize.Width + 100;
        }

        private void DrawGraphs(string type, Dictionary<Curves, List<KeyValuePair<int, double>>> source)
        {
            // The type argument picks one of four chart sets, "L1" to "L4", and any other string
            // changes nothing. Each branch reads all three Curves keys, so the dictionary must
            // hold NominalAC, SmallestAC and BatteryOnly, or the indexer throws
            // KeyNotFoundException.
            if (type == "L1")
            {
                NominalAC_L1.DataContext = source[Curves.NominalAC];
                SmallestAC_L1.DataContext = source[Curves.SmallestAC];
                Battery_L1.DataContext = source[Curves.BatteryOnly];
            }
            else if (type == "L2")
            {
                NominalAC_L2.DataContext = source[Curves.NominalAC];
                SmallestAC_L2.DataContext = source[Curves.SmallestAC];
                Battery_L2.DataContext = source[Curves.BatteryOnly];
            }
            else if (type == "L3")
            {
                NominalAC_L3.DataContext = source[Curves.NominalAC];
                SmallestAC_L3.DataContext = source[Curves.SmallestAC];
                Battery_L3.DataContext = source[Curves.BatteryOnly];
            }
            else if (type == "L4")
            {
                NominalAC_L4.DataContext = source[Curves.NominalAC];
                SmallestAC_L4.DataContext = source[Curves.SmallestAC];
                Battery_L4.DataContext = source[Curves.BatteryOnly];
            }
        }

        public void ResizeTableLabels(string TableName, PowerBossVersion PTDSVersion)
        {
            // Visible column widths are split into two groups. Columns whose header text is in
            // PBATTEXT add to PBATWidth, and the others add to PBCTWidth. PBCTWidth starts at 4,
            // and PBATWidth starts at 10 when scrollBar shows its vertical bar. Example: visible
            // columns of 120 and 80 outside the list and 60 and 60 inside it, with the bar
            // showing, give PBCTWidth = 4+120+80 = 204 and PBATWidth = 10+60+60 = 130.
            double PBCTWidth = 4;
            double PBATWidth = scrollBar.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible ? 10 : 0;
            var cols = new List<DataGridColumn>();
            // The PL header names apply to PREVIEW and to any VER02 table other than MATHOUTPUT;
            // MATHOUTPUT and the VER01 output table use the Action/Value header names.
            var PBATTEXT = ((TableName == "PREVIEW" || PTDSVersion == PowerBossVersion.VER02) && TableName != "MATHOUTPUT")
                ? new string[] { "PL1", "PL2", "PL3", "PL4", "PsysPL1", "PsysPL2", "PsysPL3", "PL3 Time Window", "PL3 Duty Cycle" }
                : new string[] { "Action1", "Value1", "Action2", "Value2", "Action3", "Value3", "Action4", "Value4", "Action5", "Value5", "Action6", "Value6" };


            // VER01 measures ConditionPreviewTable or ConditionOutTable, and any other version
            // measures MathConditionOutTable for MATHOUTPUT and UpperPreviewMathTbl otherwise.
            if (PTDSVersion == PowerBossVersion.VER01)
                cols = TableName == "PREVIEW" ? ConditionPreviewTable.Columns.ToList() : ConditionOutTable.Columns.ToList();
            else
                cols = TableName == "MATHOUTPUT" ? MathConditionOutTable.Columns.ToList() : UpperPreviewMathTbl.Columns.ToList();

            cols.ToList().ForEach(col =>
            {
                if (col.Visibility == Visibility.Visible)
                {
                    // A header may be an editable TextBox, whose Text is compared; a plain text
                    // column compares the header's string form, and an empty header always counts
                    // toward PBCTWidth. Visible columns that are neither of these add nothing.
                    if (col.Header is TextBox)
                    {
                        TextBox txtBox = col.Header as TextBox;
                        string text = txtBox.Text;
                        if (PBATTEXT.Contains(text))
                            PBATWidth += col.ActualWidth;
                        else
                            PBCTWidth += col.ActualWidth;
                    }
                    else if (col is DataGridTextColumn)
                    {
                        if (col.Header.ToString().Length > 0 && PBATTEXT.Contains(col.Header.ToString()))
                            PBATWidth += col.ActualWidth;
                        else
                            PBCTWidth += col.ActualWidth;
                    }
                }

            });
            // The empty table name passed for UpperPreviewMathTbl and the "OUTPUT" name both reach
            // the last branch and set lblOUTPBCT and lblOUTPBAT.
            if (TableName == "PREVIEW")
            {
                this.lblPBCT.Width = PBCTWidth;
                this.lblPBAT.Width = PBATWidth;
            }
            else if (TableName == "MATHOUTPUT")
            {
                this.lblOUTPBCTV02.Width = PBCTWidth;
                this.lblOUTPBATV02.Width = PBATWidth;
            }
            else
            {
                this.lblOUTPBCT.Width = PBCTWidth;
                this.lblOUTPBAT.Width = PBATWidth;
            }
        }

        private async void ResizingHeader(PowerBossVersion version, string tableName = "")
        {
            // Because the method is async void, OnGridSizeChanged returns at once. Each width
            // change starts its own delayed call, so several quick resizes each recompute after
            // their own 1000 ms.
            await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(1000)/* we need to add a delay because fitting to container takes around 400-1000 ms */);
            ResizeTableLabels(tableName, version);
        }
        void PsysEnableChanged(MainGrid mainGrid)
        {
            // The four grids share one Row collection, so an edit made through any of them appears
            // in the others.
            gvMainView.ItemsSource = mainGrid.Row;
            gvMainView2.ItemsSource = mainGrid.Row;
            gvMainView4.ItemsSource = mainGrid.Row;
            gvMainView41.ItemsSource = mainGrid.Row;
        }

        /// <summary>
        /// Runs the view model command held in the combo box's Tag when the user picks another
        /// item; the first selection made by the binding runs nothing.
        /// </summary>
        private void OnSelectionCommand(object sender, SelectionChangedEventArgs e)
        {
            ICommand command = (sender as FrameworkElement)?.Tag as ICommand;
            // RemovedItems is empty on the initial selection, which is how the binding's first
            // selection is told apart from a user change.
            if (e.RemovedItems.Count > 0 && command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        private void cmbPLSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (acSourceItemControl.Items.Count > 0)
            {
                // This relies on the control's template having a Decorator as its first visual
                // child that wraps the ScrollViewer. If the template is not yet applied, GetChild
                // throws ArgumentOutOfRangeException.
                if ((VisualTreeHelper.GetChild(acSourceItemControl, 0) as Decorator) is Decorator Collection1)
                {
                    if (Collection1.Child is ScrollViewer scroller)
                    {
                        {
                            scroller.ScrollToEnd();
                        }
                    }
                }
            }
        }
        private void PowerBossMain_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // One handler serves all three collections, so a change in any of them scrolls both
            // gvMainView3 and chargingStateGrid to their ends.
            try
            {
                if (gvMainView3.Items.Count > 0)
                {
                    if (VisualTreeHelper.GetChild(gvMainView3, 0) as Decorator is Decorator Collection)
                    {
                        if (Collection.Child is ScrollViewer scroller)
                        {
                            {
                                scroller.ScrollToEnd();
                            }
                        }
                    }
                }
                if (chargingStateGrid.Items.Count > 0)
                {
                    if (VisualTreeHelper.GetChild(chargingStateGrid, 0) as Decorator is Decorator Collection)
                    {
                        if (Collection.Child is ScrollViewer scroller)
                        {
                            {
                                scroller.ScrollToEnd();
                            }
                        }
                    }
                }
                // On an Add, the first item in the event's NewItems is scrolled into view in
                // acSourceItemControl.
                if (acSourceItemControl.Items.Count > 0 && e.Action == NotifyCollectionChangedAction.Add)
                {
                    acSourceItemControl.ScrollIntoView(e.NewItems[0]);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a template that is not yet applied, is written
                // to the console and the collection change proceeds.
                Console.WriteLine(ex.Message);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Example with four tabs: tabLimit is 3, and clicking at index 2 moves to 3; since 3
            // equals 2+1, Next is hidden. Previous always becomes visible after a forward step.
            int tabLimit = tabCtrl.Items.Count - 1;
            int currentSelectedIndex = tabCtrl.SelectedIndex;
            tabCtrl.SelectedIndex += 1;
            if (tabLimit == currentSelectedIndex + 1)
            {
                btnNext.Visibility = System.Windows.Visibility.Hidden;
            }
            btnPrevious.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            int currentSelectedIndex = tabCtrl.SelectedIndex;
            // Stepping back from index 1 lands on the first tab, so Previous is hidden there, and
            // Next is shown again after every backward step. Neither handler checks bounds; only
            // the hidden buttons keep the index in range.
            tabCtrl.SelectedIndex -= 1;
            if (currentSelectedIndex == 1)
            {
                btnPrevious.Visibility = System.Windows.Visibility.Hidden;
            }
            btnNext.Visibility = System.Windows.Visibility.Visible;
        }

        static void RecurseXmlDocument(XmlNode root)
        {
            if (root is XmlElement)
            {
                Console.WriteLine(root.Name);

                if (root.HasChildNodes)
                {
                    if (root.FirstChild.Name != "#text")
                    {
                        MessageBox.Show(root.FirstChild.Name);
                    }
                    else
                    {
                        MessageBox.Show(root.FirstChild.InnerText);
                    }

                    RecurseXmlDocument(root.FirstChild);
                }
                if (root.NextSibling != null)
                {
                    MessageBox.Show(root.NextSibling.Name);
                    RecurseXmlDocument(root.NextSibling);
                }
            }
            else if (root is XmlText)
            {
                string text = ((XmlText)root).Value;
            }
            else if (root is XmlComment)
            {
                string comment = root.Value;
                if (root.HasChildNodes)
                {
                    RecurseXmlDocument(root.FirstChild);
                }

                if (root.NextSibling != null)
                {
                    RecurseXmlDocument(root.NextSibling);
                }
            }
        }

        private void NumericOnly(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Handled is true for text that fails the pattern, which stops that text from being
            // entered.
            e.Handled = IsTextNumeric(e.Text);
        }
        private static bool IsTextNumeric(string str)
        {
            // The pattern accepts digits with at most one dot, such as "12", "1.5", "." or an
            // empty string, or a dot followed by digits. The method returns true when the text
            // does not match, so callers treat true as reject.
            Regex regex = new Regex("^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$");
            return !regex.IsMatch(str);
        }

        bool IsPunctuationExist(string str, string text)
        {
            // Returns true only when the box already holds punctuation and the typed text starts
            // with punctuation, which blocks a second dot after "1.5".
            if (text.Any(char.IsPunctuation))
            {
                if (char.IsPunctuation(str, 0))
                {
                    return true;
                }
            }
            return false;
        }

        private void ValidatePercentage(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // The keystroke is allowed only when the box text plus the typed text parses to at
            // most 100 and is at most 5 characters long. Example: "99" plus "9" gives 999 and is
            // rejected, while "10.5" plus "5" gives 10.55 at length 5 and is accepted.
            double percentageLimit = 100;
            int textBoxLength = 5;
            if (!(sender is TextBox textBox))
            {
                return;
            }
            if (!IsTextNumeric(e.Text) && !IsPunctuationExist(e.Text, textBox.Text))
            {
                string newText = textBox.Text + e.Text;
                // When parsing fails, as for a lone ".", newValue stays 0, which passes the limit.
                double.TryParse(newText, out double newValue);
                e.Handled = (percentageLimit >= newValue && (textBoxLength >= newText.Length)) ? false : true;
            }
            else
            {
                e.Handled = true;
            }
        }
        private void ValidateNumberOnly(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Only the length is checked here. Box text plus typed text may reach 6 characters, so
            // "123456" is accepted and a seventh character is rejected.
            int textBoxLength = 6;
            TextBox txtbox = sender as TextBox;
            if (txtbox == null)
            {
                return;
            }
            if (!IsTextNumeric(e.Text) && !IsPunctuationExist(e.Text, txtbox.Text))
            {
                string newText = txtbox.Text + e.Text;
                e.Handled = (textBoxLength >= newText.Length) ? false : true;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void LimitBatteryStateOfCharge(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Same rule as ValidatePercentage with a ceiling of 99. "9" then "9" gives 99 and is
            // accepted, and "99" plus "." gives "99.", which parses to 99 and is also accepted at
            // length 3.
            double batteryPercentageLimit = 99;
            int textBoxLength = 5;
            if (!(sender is TextBox textBox))
            {
                return;
            }
            if (!IsTextNumeric(e.Text) && !IsPunctuationExist(e.Text, textBox.Text))
            {
                string newText = textBox.Text + e.Text;
                double.TryParse(newText, out double newValue);
                e.Handled = (batteryPercentageLimit >= newValue && (textBoxLength >= newText.Length)) ? false : true;
            }
            else
            {
                e.Handled = true;
            }
        }
        #region save
        /// <summary>
        /// These are routed command handlers; setting Handled stops the command from routing
        /// further.
        /// </summary>
        void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            DoSavePowerBoss(sender);
            e.Handled = true;
        }


        void OnSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            DoSavePowerBossAs(sender);
            e.Handled = true;
        }

        private void DoSavePowerBoss(object obj)
        {
            SavePowerBoss("Save Power Boss Characterization");
        }
        private void DoSavePowerBossAs(object obj)
        {
            SavePowerBoss("Save Power Boss Characterization As", true);
        }

        bool CanSavePowerBoss(object arg)
        {
            // Save is enabled only while the view model reports HasChanges; OnCanExecuteSave
            // passes this result to the command system.
            return PowerBossEditorViewModel.HasChanges;
        }
        void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSavePowerBoss(sender);
            e.Handled = true;
        }
        private bool SavePowerBoss(string caption, bool saveAs = false)
        {
            string file = PowerBossEditorViewModel.Filepath;

            // Without a known path, or for Save As, the user picks the file; a cancelled dialog writes nothing.
            if (file == null || saveAs)
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Title = caption,
                    Filter = "Power Boss Characterizations|*." + ConfigSettings.PowerBossCharacterizationFileExtension,
                    InitialDirectory = FileUtilities.GetUserFolder(ConfigSettings.PowerBossCharacterizationFolderName),
                    FileName = System.IO.Path.GetFileName(file)
                };
                // A cancelled or closed dialog gives null, so the method returns false and nothing
                // is written.
                file = dialog.ShowDialog() == true ? dialog.FileName : null;
                if (file == null)
                {
                    return false;
                }
            }
            // Errors from SaveCharacterization are shown in a message box, and the method returns
            // false without raising DocumentSaved.
            try
            {
                PowerBossEditorViewModel.SaveCharacterization(file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }

            NotifyDocumentSaved();

            return true;
        }

        void NotifyDocumentSaved()
        {
            if (DocumentSaved != null)
            {
                DocumentSaved(this);
            }
        }

        #endregion
        private void OnGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width changes matter here because the labels track column widths; height
            // changes are ignored.
            if (e.WidthChanged)
            {
                // The sender is expected to be one of the four named DataGrids; any other name
                // reaches the default case and does nothing.
                var gridName = sender as DataGrid;
                switch (gridName.Name)
                {

                    case "ConditionPreviewTable":
                        ResizingHeader(PowerBossVersion.VER01, "PREVIEW");
                        break;
                    case "ConditionOutTable":
                        ResizingHeader(PowerBossVersion.VER01, "OUTPUT");
                        break;
                    case "UpperPreviewMathTbl":
                        ResizingHeader(PowerBossVersion.VER02);
                        break;
                    case "MathConditionOutTable":
                        ResizingHeader(PowerBossVersion.VER02, "MATHOUTPUT");
                        break;
                    default:
                        break;
                }
            }
        }
    }

}
