using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using ExtensionMethods;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Model;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    /// <summary>
    /// The View Module of PowerBoss Solution
    /// </summary>
    public class PowerBossViewModel : ViewModelBase
    {

        /// <summary>
        /// Handle for PSys enable changed event.
        /// </summary>
        private PsysEnableChangeEventHandler psysEnableChanged;

        /// <summary>
        /// Occurs when a PSys enable setting has changed.
        /// </summary>
        public event PsysEnableChangeEventHandler PsysEnableChanged
        {
            // Subscribes without a lock. The loop reads the current delegate, builds the combined
            // invocation list and swaps it in with CompareExchange, retrying when another thread
            // replaced the field in between, so concurrent subscriptions are never lost.
            add
            {
                PsysEnableChangeEventHandler changeEvent = psysEnableChanged;
                PsysEnableChangeEventHandler comparand;
                do
                {
                    comparand = changeEvent;
                    PsysEnableChangeEventHandler value2 = (PsysEnableChangeEventHandler) Delegate.Combine(comparand, value);
                    // CompareExchange returns the value the field held before the attempt. If that
                    // value differs from comparand the swap did not happen, and the loop retries
                    // against the newer list it just read.
                    changeEvent = System.Threading.Interlocked.CompareExchange<PsysEnableChangeEventHandler>(ref psysEnableChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
            // Same retry loop as add, but with Delegate.Remove; removing a handler that was never
            // added returns the list unchanged, so the swap still succeeds.
            remove
            {
                PsysEnableChangeEventHandler changeEvent = psysEnableChanged;
                PsysEnableChangeEventHandler comparand;
                do
                {
                    comparand = changeEvent;
                    PsysEnableChangeEventHandler value2 = (PsysEnableChangeEventHandler) Delegate.Remove(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<PsysEnableChangeEventHandler>(ref psysEnableChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
        }

        /// <summary>
        /// Handle for Text Changed event.
        /// </summary>
        private TextChangedEventHandler textChanged;

        /// <summary>
        /// Occurs when text box text has changed.
        /// </summary>
        public event TextChangedEventHandler TextChanged
        {
            // Same compare-and-swap subscription as above. TriggerOnTextChanged raises this event
            // with a property name or null as sender, and the constructor subscribes OnTextChanged
            // to it, so later peak-power and EOL edits regenerate the preview.
            add
            {
                TextChangedEventHandler changeEvent = textChanged;
                TextChangedEventHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (TextChangedEventHandler) Delegate.Combine(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<TextChangedEventHandler>(ref textChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
            // Unsubscribes with the same retry loop, using Delegate.Remove instead of Combine.
            remove
            {
                TextChangedEventHandler changeEvent = textChanged;
                TextChangedEventHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (TextChangedEventHandler) Delegate.Remove(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<TextChangedEventHandler>(ref textChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
        }

        
        /// <summary>
        /// Handle for condition-action table label resizing.
        /// </summary>
        private ResizeConditionActionTableLabelHandler resizeConditionActionTableLabel;

        /// <summary>
        /// Occurs when the condition-action table labels need resizing.
        /// </summary>
        public event ResizeConditionActionTableLabelHandler OnResizeTableLabels
        {
            // Raised by ResizingHeader with "PREVIEW", "OUTPUT" or an empty table name plus the
            // selected version, each time one of the condition or math grids is replaced with a
            // new collection.
            add
            {
                ResizeConditionActionTableLabelHandler changeEvent = resizeConditionActionTableLabel;
                ResizeConditionActionTableLabelHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ResizeConditionActionTableLabelHandler value2 = (ResizeConditionActionTableLabelHandler) Delegate.Combine(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<ResizeConditionActionTableLabelHandler>(ref resizeConditionActionTableLabel, value2, comparand);
                } while (changeEvent != comparand);
            }
            // Unsubscribes with the same compare-and-swap loop as the other events.
            remove
            {
                ResizeConditionActionTableLabelHandler changeEvent = resizeConditionActionTableLabel;
                ResizeConditionActionTableLabelHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ResizeConditionActionTableLabelHandler value2 = (ResizeConditionActionTableLabelHandler) Delegate.Remove(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<ResizeConditionActionTableLabelHandler>(ref resizeConditionActionTableLabel, value2, comparand);
                } while (changeEvent != comparand);
            }
        }


        /// <summary>
        /// Handle for chart drawing.
        /// </summary>
        private ChartToDrawHandler drawChart;

        /// <summary>
        /// Occurs when a chart needs to be drawn.
        /// </summary>
        public event ChartToDrawHandler DrawChart
        {
            add
            {
                // Lock-free subscribe for chart drawing. Handlers receive the chart name ("L1" to
                // "L4") and the points of each curve.
                ChartToDrawHandler changeEvent = drawChart;
                ChartToDrawHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ChartToDrawHandler value2 = (ChartToDrawHandler) Delegate.Combine(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<ChartToDrawHandler>(ref drawChart, value2, comparand);
                } while (changeEvent != comparand);
            }
            // Removes a chart handler with the same retry loop; DrawGraph checks the field for
            // null before each of its four raises.
            remove
            {
                ChartToDrawHandler changeEvent = drawChart;
                ChartToDrawHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ChartToDrawHandler value2 = (ChartToDrawHandler) Delegate.Remove(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<ChartToDrawHandler>(ref drawChart, value2, comparand);
                } while (changeEvent != comparand);
            }
        }


        /// <summary>
        /// Handle for ACPI Value changed event.
        /// </summary>
        private ACPIObjectChangedHandler acpiPropertyChanged;

        /// <summary>
        /// Occurs when TriggerOnACPIObjectChanged is called.
        /// </summary>
        public event ACPIObjectChangedHandler TriggerOnACPIObjectChanged
        {
            add
            {
                // Lock-free subscribe for ACPI value changes.
                ACPIObjectChangedHandler changeEvent = acpiPropertyChanged;
                ACPIObjectChangedHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (ACPIObjectChangedHandler) Delegate.Combine(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<ACPIObjectChangedHandler>(ref acpiPropertyChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
            // Removes a handler with the same loop; ACPISelectionChangedExecute invokes the field
            // only when it is not null.
            remove
            {
                ACPIObjectChangedHandler changeEvent = acpiPropertyChanged;
                ACPIObjectChangedHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (ACPIObjectChangedHandler) Delegate.Remove(comparand, value);
                    changeEvent = System.Threading.Interlocked.CompareExchange<ACPIObjectChangedHandler>(ref acpiPropertyChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
        }




        #region ViewModel

        /// <summary>Initializes a new instance of the PowerBossViewModel Class</summary>
        public PowerBossViewModel(ConfigFile selectedCharacterization, bool isNew) : this(selectedCharacterization != null ? selectedCharacterization.Source.FullPath : "", isNew)
        {
            // The chained constructor receives an empty path when no characterization is given,
            // so this block only guards the assignments below.
            if (selectedCharacterization != null)
            {
                // The private constructor has already built every grid from this file's path;
                // these assignments keep the file object and its loaded model, which
                // SaveCharacterization later writes through SaveModelInstance.
                SelectedCharacterization = selectedCharacterization;
                Characterization = XMLClass.PowerBossData.LoadModelInstance(selectedCharacterization);
                Filepath = selectedCharacterization.Source.FullPath;
                // Runs only after Characterization is set, because the Name and Description
                // setters do nothing while Characterization is null.
                UnpackCharacterization(Characterization);
            }

            // Tracking starts after all loading is done; the change handlers in this class set
            // HasChanges only while TrackingEnabled is true.
            EnableTracking();
            // OnUpdateTitle rebuilds EditorTitle whenever Name or HasChanges is announced.
            PropertyChanged += OnUpdateTitle;
            // A selection changed in the option model marks the characterization as changed.
            objModel.PropertyChanged += ItemPropertyChanged;
            // Sets the initial title once, because no Name or HasChanges notification has fired
            // yet at this point.
            SetEditorTitle();
        }

        #endregion

        #region Fields

        /// <summary>
        /// The power boss data model.
        /// </summary>
        private Intel.NORLAVEX.PowerBoss.Model.PowerBossData _powerBossData;

        /// <summary>
        /// Value to check whether the user inputs that are entered in the input list are valid user inputs
        /// </summary>
        private bool inputList;

        /// <summary>
        /// SKU list for the selected family; UpdateSOCSKUBasedOnSOCFamilySelected replaces it from
        /// the XML and assigns it to objModel.SOCSKU.
        /// </summary>
        public List<string> tempSocSKU = new List<string>();

        /// <summary>
        /// Object of 'Input list' class.
        /// </summary>
        private Intel.NORLAVEX.PowerBoss.XMLClass.PowerBossData deserializedXML;

        /// <summary>
        /// The file path of the characterization.
        /// </summary>
        private string _filepath;
        /// <summary>
        /// Backing value for EditorTitle, which SetEditorTitle composes from Name and a trailing "
        /// *" while there are unsaved changes.
        /// </summary>
        private string _EditorTitle;

        /// <summary>
        /// Selected condition row.
        /// </summary>
        private object _selectedConditionRow;

        /// <summary>
        /// A collection used to collect AC sources payload.
        /// </summary>
        private IList<SubItems> _subItem;

        /// <summary>
        /// A instance of SubItems object.
        /// </summary>
        private SubItems _oneSubItem;

        /// <summary>
        /// The flag indicates whether AP01 Setting control is visible or not.
        /// </summary>
        private bool _isAP01Enable;

        /// <summary>
        /// The flag indicates whether to allow Ratio of PMAX control is visible or not.
        /// </summary>
        private bool _isRop;

        /// <summary>
        /// The flag indicates whether to allow Reverse Ratio of PMAX control is visible or not.
        /// </summary>
        private bool _isRRop;

        /// <summary>
        /// The flag indicates whether to allow Reverse Ratio of PMAX control is visible or not.
        /// </summary>
        private bool _isRRRop;
        /// <summary>
        /// Wizard page index. NextExecute and PreviousExecute move it, and the values 1, 3, 4 and 6
        /// to 9 select page-specific work there.
        /// </summary>
        private int _tabIndex;

        /// <summary>
        /// Visibility setting for 'Delta of Each Step' grid.
        /// </summary>
        private Visibility _isStepSizeVisible;

        /// <summary>
        /// Visibility setting for battery data grid.
        /// </summary>
        private Visibility _batteryDataGridVisibilty;

        /// <summary>
        /// To store the original copy of Battery Data in "Setting Up Power Blocks" subframe
        /// </summary>
        private ObservableCollection<BatteryRow> _originalBatteryMainGrid;

        /// <summary>
        /// Total for column 1 in "Setting Up Power Blocks" subframe.
        /// </summary>
        private string _col1total;

        /// <summary>
        /// Total for column 2 in "Setting Up Power Blocks" subframe.
        /// </summary>
        private string _col2total;

        /// <summary>
        /// Total for column 3 in "Setting Up Power Blocks" subframe.
        /// </summary>
        private string _col3total;

        /// <summary>
        /// Total for column 4 in "Setting Up Power Blocks" subframe.
        /// </summary>
        private string _col4total;

        /// <summary>
        /// The visibility for HPB box.
        /// </summary>
        private Visibility hPBVisibility;

        /// <summary>
        /// The visibility for PL box.
        /// </summary>
        private Visibility plVisibility;

        /// <summary>
        /// The visibility for PSYS box.
        /// </summary>
        private Visibility psysVisibility;

        /// <summary>
        /// To provide the speed dial tooltip to highlight the current power limit.
        /// </summary>
        private string toolTipSOCFamily;

        #endregion

        #region Commands

        /// <summary>
        /// A handler for search charge command.
        /// </summary>
        private ICommand _command;

        /// <summary>
        /// A handler for ChangedSelection command.
        /// </summary>
        private ICommand socPLSelectionChanged;

        /// <summary>
        /// A handler for ChangedSelection command.
        /// </summary>
        private ICommand fgTypeSelectionChanged;

        /// <summary>
        /// A handler for PB Version selection change command.
        /// </summary>
        private ICommand _pbVersionSelectionChanged;

        /// <summary>
        /// A handler for ACPI Version selection change command.
        /// </summary>
        private ICommand _acpiSelectionChanged;

        /// <summary>
        /// Lazily created command for the fail-safe mode drop-down; its execute method switches
        /// between the default and the custom fail-safe value.
        /// </summary>
        private ICommand failSafeModeSelectionChanged;

        /// <summary>
        /// A handler for AddComand command.
        /// </summary>
        private ICommand _addcommand;

        /// <summary>
        /// A handler for AddACSource command.
        /// </summary>
        private ICommand _addACSourcecommand;

        /// <summary>
        /// A handler for RemoveACSource command.
        /// </summary>
        private ICommand _removeACSourcecommand;

        /// <summary>
        /// A handler for clickSelected command.
        /// </summary>
        private ICommand _clickSelect;

        /// <summary>
        /// A handler for previous command.
        /// </summary>
        private ICommand _commandPrevious;

        /// <summary>
        /// A handler for conditionColumn command handler.
        /// </summary>
        private ICommand conditionColumn;

        /// <summary>
        /// A handler for outconditionColumn command handler.
        /// </summary>
        private ICommand _outtblConditionColumn;

        /// <summary>
        /// A handler for removeConditonRow command.
        /// </summary>
        private ICommand _commandRemoveConditionRow;

        /// <summary>
        /// A handler for download file command.
        /// </summary>
        private ICommand _downloadFileCommand;

        /// <summary>
        /// A handler for add charge command.
        /// </summary>
        private ICommand _commandAddCharge;
        /// <summary>
        /// A handler for InputListAdd charge command handler.
        /// </summary>
        private ICommand commandInputListAddCharge = null;

        /// <summary>
        /// A handler for remove charge command.
        /// </summary>
        private ICommand _commandRemoveCharge;

        /// <summary>
        /// A handler for InputListRemoveChargeCommand.
        /// </summary>
        private ICommand removeInputListCharge = null;

        /// <summary>
        /// A handler for CheckACSource command in EditACSource.cs.
        /// </summary>
        private ICommand _commandCheckACSource;

        /// <summary>
        /// A handler for input (user inputs) list command handler
        /// </summary>
        private ICommand inpuListCommandHandler;

        /// <summary>
        /// A handler for run command.
        /// </summary>
        private ICommand runCommandHandler;

        /// <summary>
        /// A handler for next command.
        /// </summary>
        private ICommand _commandNext;

        #endregion

        /// <summary>
        /// Visibility setting for AP01 columns.
        /// </summary>
        private Visibility _isAP01HeaderVisible;

        /// <summary>
        /// Visibility setting for PBSS columns.
        /// </summary>
        private Visibility _isPBSSHeaderVisible;

        /// <summary>
        /// Visibility setting for PMAX columns.
        /// </summary>
        private Visibility _isPMAXHeaderVisible;

        /// <summary>
        /// Visibility setting for ARTG columns.
        /// </summary>
        private Visibility _isARTGHeaderVisible;

        /// <summary>
        /// Visibility setting for AVOL columns.
        /// </summary>
        private Visibility _isAVOLHeaderVisible;

        /// <summary>
        /// Visibility setting for ACUR columns.
        /// </summary>
        private Visibility _isACURHeaderVisible;

        /// <summary>
        /// Visibility setting for plus sign buttons.
        /// </summary>
        private Visibility _isButtonvisible;

        /// <summary>
        /// The Power Limit 1.
        /// </summary>
        private double pl1;

        /// <summary>
        /// The Power Limit 2.
        /// </summary>
        private double pl2;

        /// <summary>
        /// The Power Limit 3.
        /// </summary>
        private double pl3;

        /// <summary>
        /// The Power Limit 4.
        /// </summary>
        private double pl4;

        /// <summary>
        /// The PSys Power Limit 1.
        /// </summary>
        private double pSysPl1;

        /// <summary>
        /// The PSys Power Limit 2.
        /// </summary>
        private double pSysPl2;

        /// <summary>
        /// The PSys Power Limit 3.
        /// </summary>
        private double pSysPl3;

        /// <summary>
        /// The Target Psys Power Limit 1.
        /// </summary>
        private double TARGET_PSYSPL1;

        /// <summary>
        /// The Target Psys Power Limit 2.
        /// </summary>
        private double TARGET_PSYSPL2;

        /// <summary>
        /// The AP01 = AC1 * Vac/Vbatt.
        /// </summary>
        private double AP01;

        private int _tabpageNo = 6;

        /// <summary>
        /// Option model holding every drop-down list and its selection. The Selected... properties
        /// below derive the version, fuel-gauge type, charger type and Psys state from its
        /// selection strings, and DataMapping writes those selections back into the XML.
        /// </summary>
        PowerBossData objModel = new PowerBossData();
        /// <summary>
        /// Axis titles for the L2 to L4 x axes and the L1 to L3 y axes; UpdateChartLabels sets them
        /// from the Psys and fuel-gauge selections.
        /// </summary>
        private string _xAxisL2 = string.Empty;
        private string _xAxisL3 = string.Empty;
        private string _xAxisL4 = string.Empty;
        private string _yAxisL1 = string.Empty;
        private string _yAxisL2 = string.Empty;
        private string _yAxisL3 = string.Empty;

        /// <summary>
        /// Starts with the VER01 title; UpdatePropertiesOnLoad switches it according to the
        /// selected version.
        /// </summary>
        string _previewTitle = "Preview Table (PBCT and PBAT)";
        /// <summary>
        /// Holds the rows of the top preview table. GenerateTopPreviewTable replaces its Row list
        /// and passes this same instance to PsysEnableChanged subscribers.
        /// </summary>
        MainGrid _mainGrid = new MainGrid();
        /// <summary>
        /// Editable ROP rows; reading the Row property also recomputes IsAddEnable from these rows.
        /// </summary>
        ObservableCollection<Row> _Row = new ObservableCollection<Row>();
        /// <summary>
        /// Rows of the input-list charging grid; reading InputListChargingRow recomputes
        /// IsInputListChargeAddEnable from them.
        /// </summary>
        ObservableCollection<InputListChargeItems> inputListChargingRow = new ObservableCollection<InputListChargeItems>();
        /// <summary>
        /// Headings of the AC sources, kept in step with ACSourceRow by the constructor,
        /// RebindACSource, AddACExecute and RemoveACExecute.
        /// </summary>
        ObservableCollection<string> _plSetting = new ObservableCollection<string>();
        Visibility _isDownLoadBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// Heading of the selected AC source; the constructor sets it to "AC Source 1" before any
        /// AC rows exist.
        /// </summary>
        string _plSettingSelection = string.Empty;
        /// <summary>
        /// Enable flags for the add buttons of the ROP, charge and input-list grids; each becomes
        /// false while the grid holds a row with an empty cell.
        /// </summary>
        private bool _isAddEnable = true;
        private bool _isChargeAddEnable = true;
        private bool isInputListChargeAddEnable = true;
        /// <summary>
        /// ROP model kept in sync with the Row grid: AddExecute and Execute copy the rows and the
        /// four peak-power values into it after each change.
        /// </summary>
        ROP _rop = new ROP();
        private string _btnPrevious = string.Empty;
        private string _btnNext = string.Empty;

        /// <summary>
        /// Button visibilities held as the strings "Visible" and "Collapsed" rather than Visibility
        /// values; the navigation commands set them.
        /// </summary>
        private string _btnpreVisability = "Collapsed";
        private string btnRunVisibility = "Collapsed";
        private string _btnnextVisability = string.Empty;
        /// <summary>
        /// Warning texts and their visibilities; ACSourceWarning and BatteryStateOfChargeWarning
        /// fill them and collapse them again when nothing is flagged.
        /// </summary>
        string _acSourceWarning = string.Empty;
        Visibility _hasACSourceWarning = Visibility.Collapsed;
        string _battWarning = string.Empty;
        Visibility _hasBattWarning = Visibility.Collapsed;

        Visibility _btnRemoveVisability = Visibility.Collapsed;

        Visibility _outTableVisiability = Visibility.Collapsed;
        Visibility _lblVisible = Visibility.Collapsed;

        /// <summary>
        /// Visibility of the charge-grid columns tied to the fuel-gauge type;
        /// UpdateBatteryGridBasedOnFGType sets both.
        /// </summary>
        Visibility dbptVer1 = Visibility.Collapsed;

        Visibility dbptVer2 = Visibility.Collapsed;

        /// <summary>
        /// Visibility of the smallest-value AC fields; a change re-runs ACPISelectionChangedExecute
        /// through the ACPIObjectVisibility setter.
        /// </summary>
        Visibility _isACPIVisible = Visibility.Collapsed;

        Visibility _isChartVisible = Visibility.Collapsed;

        private string col5total = string.Empty;

        private string imageBasedOnBatteryAndPsys = string.Empty;

        string toolTipPsysEnabled = string.Empty;
        string toolTipChargeEff = string.Empty;
        string toolTipEffTDC = string.Empty;
        string toolTipEffIcc = string.Empty;

        /// <summary>
        /// Controls of the selected power-limit setting. SOCPLDropDownSelected points these at the
        /// objects of the matching SubItems entry, so edits land in that entry.
        /// </summary>
        SOCTDP _SOCTDP = new SOCTDP();
        SOCTargetPL1 _SOCTargetPL1 = new SOCTargetPL1();
        SOCTargetPL2 _SOCTargetPL2 = new SOCTargetPL2();
        SOCTargetPL3 _SOCTargetPL3 = new SOCTargetPL3();
        SOCTargetPL4 _SOCTargetPL4 = new SOCTargetPL4();
        ChargerEff _ChargerEff = new ChargerEff();
        EffTDC _EffTDC = new EffTDC();
        EffIccmax _EffIccmax = new EffIccmax();
        /// <summary>
        /// Names of the power-limit settings in XML order, shown in the setting drop-down.
        /// </summary>
        private List<string> _SOCPLDropDown = new List<string>();
        /// <summary>
        /// Whether the custom fail-safe value can be edited; FailSafeModeSelectionChangedExecute
        /// turns it off for "Default".
        /// </summary>
        private bool powerFailModeEnabled = true;
        /// <summary>
        /// _gridACSource holds the VER01 condition rows from GenerateModel, _gridOutTable the
        /// de-duplicated output rows built from them, and _previewGraph the chart points from
        /// GenerateModelForChart.
        /// </summary>
        ObservableCollection<GenerateConditionModel> _gridACSource = new ObservableCollection<GenerateConditionModel>();
        ObservableCollection<GenerateConditionModel> _gridOutTable = new ObservableCollection<GenerateConditionModel>();
        ObservableCollection<GenerateConditionModel> _previewGraph = new ObservableCollection<GenerateConditionModel>();
        /// <summary>
        /// Collects every VER02 math assignment; RemoveDuplicateMathAssignments groups them into
        /// PreviewMathTable.
        /// </summary>
        private ObservableCollection<MathFunctionAssignment> _mathFunctions = new ObservableCollection<MathFunctionAssignment>();

        /// <summary>
        /// _upperMathFunctions holds one VER02 condition row per charge row and mode plus a final
        /// fail-safe row; _upperOutputMathFunctions is the numbered output built from it.
        /// </summary>
        private ObservableCollection<OutPutMathConditionalActionModel> _upperMathFunctions = new ObservableCollection<OutPutMathConditionalActionModel>();
        private ObservableCollection<GenerateConditionModel> _upperOutputMathFunctions = new ObservableCollection<GenerateConditionModel>();


        /// <summary>
        /// Name of the selected power-limit setting; GetTargetPL1 and PLValuesBasedOnSku compare it
        /// with the two recommended setting names.
        /// </summary>
        private string _SOCPLDropDownSelected = string.Empty;
        private string _eOLDerating = string.Empty;
        private string _subPeakPower = string.Empty;
        private string _maxPeakPower = string.Empty;
        private string _subPeakPowerEff = string.Empty;
        private string _maxPeakPowerEff = string.Empty;

        /// <summary>
        /// Backing collections of the AC-source, battery-range and charge grids; BatteryMainGrid is
        /// rebuilt from OriginalBatteryMainGrid whenever the fuel-gauge type changes.
        /// </summary>
        ObservableCollection<ACSubItems> _acSourceRow = new ObservableCollection<ACSubItems>();
        ObservableCollection<BatteryRow> _batteryRow = new ObservableCollection<BatteryRow>();
        ObservableCollection<ChargeItems> _chargingRow = new ObservableCollection<ChargeItems>();

        /// <summary>
        /// Condition names written into the exported condition files; the VER02 export also finds
        /// each four-cell group to blank by looking up these strings in the row.
        /// </summary>
        string _artgHeader = "ARTG";
        string _ap01Header = "AP01";
        string _psocHeader = "BATTERY";
        string _pbssHeader = "PBSS";
        string _pmaxHeader = "PMAX";
        string _avolHeader = "AVOL";
        string _acurHeader = "ACUR";


        /// <summary>
        /// Creates a new instance of the <see cref="PowerBossViewModel" /> class.
        /// </summary>
        /// <param name="SourceFilePath">Path to the file.</param>
        /// <param name="isNew">Indicates whether this is a new file.</param>
        private PowerBossViewModel(string SourceFilePath, bool isNew)
        {
            // IsNew decides below whether the given path is read or the bundled template is loaded
            // instead.
            IsNew = isNew;

          // A saved file is read only when a path is given and the document is not new; otherwise
          // the template under the XMLClass folder beside the executing assembly is loaded. For
          // example, isNew true with any path still loads the template.
          string  filepath = SourceFilePath.Length > 0 && !IsNew ? SourceFilePath : System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\XMLClass\\PowerBoss.xml";

            XDocument xdoc = null;

            // The document is loaded and turned back into text so the XML serializer can build the
            // typed tree; a missing or malformed file makes the constructor throw.
            xdoc = XDocument.Load(filepath, LoadOptions.SetBaseUri);
            deserializedXML = XMLClass.XMLSerializer.Deserialize<XMLClass.PowerBossData>(xdoc.ToString());

            // Each drop-down receives its item list and stored selection from the matching Page
            // element; those selection strings later drive SelectedPowerBossVersion,
            // SelectedFGType, SelectedChargerType and IsPsysEnabled.
            objModel.FormFactor = deserializedXML.Page.FormFactor.Items.Item.ToList();
            objModel.SOCFamily = deserializedXML.Page.SOCFamily.Items.Item.ToList();
            ToolTipSOCFamily = deserializedXML.Page.SOCFamily.ToolTip;
            objModel.PsysEnabled = deserializedXML.Page.PsysEnabled.Items.Item.ToList();
            objModel.MathFunction = deserializedXML.Page.MathFunction.Items.Item.ToList();
            objModel.MultipleACSources = deserializedXML.Page.MultipleACSources.Items.Item.ToList();
            objModel.FormFactorSelected = deserializedXML.Page.FormFactor.Items.Selected;
            objModel.SOCFamilySelected = deserializedXML.Page.SOCFamily.Items.Selected;
            objModel.SOCSKUSelected = deserializedXML.Page.SOCSKU.Items.Selected;
            objModel.MathFunctionSelected = deserializedXML.Page.MathFunction.Items.Selected;

            objModel.MultipleACSourcesSelected = deserializedXML.Page.MultipleACSources.Items.Selected;

            objModel.ChargerType = deserializedXML.Page.ChargerType.Items.Item.ToList();
            objModel.ChargerTypeSelected = deserializedXML.Page.ChargerType.Items.Selected;

            objModel.FailSafeMode = deserializedXML.Page.FailSafeMode.Items.Item.ToList();
            objModel.FailSafeModeSelected = deserializedXML.Page.FailSafeMode.Items.Selected;

            objModel.PowerBossVersion = deserializedXML.Page.PowerBossVersion.Items.Item.ToList();
            objModel.PowerBossVersionSelected = deserializedXML.Page.PowerBossVersion.Items.Selected;

            objModel.ACPIObjects = deserializedXML.Page.ACPIObjects.Items.Item.ToList();
            objModel.ACPIObjectSelected = deserializedXML.Page.ACPIObjects.Items.Selected;
            objModel.PowerFailSafe = deserializedXML.Page.PowerFailSafe;

            objModel.PsysEnabledSelected = deserializedXML.Page.PsysEnabled.Items.Selected;
            ToolTipPsysEnabled = deserializedXML.Page.PsysEnabled.ToolTip;

            objModel.FGType = deserializedXML.Page.FGType.Items.Item.ToList();
            objModel.FGTypeSelected = deserializedXML.Page.FGType.Items.Selected;
            
            // These read the selections copied above and must run after them: the diagram image
            // depends on Psys and charger type, the SKU list on the family, and the
            // charger-efficiency tooltip on the charger type.
            ImageVisibility();
            UpdateSOCSKUBasedOnSOCFamilySelected();
            ToolTipUpdationBasedOnCharger();
            List<SubItems> subItem = new List<SubItems>();
            List<BatteryRow> batteryRowList = new List<BatteryRow>();

            // The complete battery grid is kept in OriginalBatteryMainGrid;
            // UpdatePowerOnFGTypeChanged later copies the rows the fuel-gauge type needs into
            // BatteryMainGrid.
            foreach (var batteryRow in deserializedXML.Page.BatteryMainGrid.BatteryRow)
            {
                var battery = new BatteryRow
                {
                    Heading = batteryRow.Heading.ToString(),
                    Column1 = batteryRow.Column1.ToString(),
                    Column2 = batteryRow.Column2.ToString(),
                    Column3 = batteryRow.Column3.ToString()
                };

                // Edits to a battery range re-run the battery warning and the preview through
                // OnBatteryStateOfChargeChange.
                battery.BatteryDataGridTextColumnChanged += OnBatteryStateOfChargeChange;

                batteryRowList.Add(battery);
            }
            OriginalBatteryMainGrid = new ObservableCollection<BatteryRow>(batteryRowList);

            _SOCPLDropDownSelected = deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.Selected;
            List<string> subitemslist = new List<string>();
            // Selects the first AC source by heading before the rows exist; the setter raises the
            // drop-down notification and a change notification for this property.
            PLSettingSelection = "AC Source 1";

            SubItems tempsubitems;
            SOCTDP tempSOCTDP;
            SOCTargetPL1 tempSOCTargetPL1;
            SOCTargetPL2 tempSOCTargetPL2;
            SOCTargetPL3 tempSOCTargetPL3;
            SOCTargetPL4 tempSOKTargetPL4;
            ChargerEff tempChargerEff;
            EffTDC tempEffTDC;
            EffIccmax tempEffIccmax;
            MainGrid Mm;
            // Builds one SubItems entry per named power-limit setting, copying text, enabled and
            // visibility flags from the XML. The editable controls report typing to OnTextChanged,
            // so each edit regenerates the preview.
            foreach (var subitem in deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.SubItems)
            {
                tempsubitems = new SubItems();
                tempsubitems.Name = subitem.Name;
                subitemslist.Add(subitem.Name.ToString());

                tempSOCTDP = new SOCTDP();
                tempSOCTDP.Text = subitem.SOCTDP.Text;
                tempSOCTDP.IsEnabled = Convert.ToBoolean(subitem.SOCTDP.IsEnabled);
                tempSOCTDP.Visiability = Convert.ToBoolean(subitem.SOCTDP.Visiability);
                tempSOCTDP.TextBoxValueChanged += OnTextChanged;

                tempsubitems.SOCTDP = tempSOCTDP;

                tempSOCTargetPL1 = new SOCTargetPL1();
                tempSOCTargetPL1.Text = subitem.SOCTargetPL1.Text;
                tempSOCTargetPL1.IsEnabled = Convert.ToBoolean(subitem.SOCTargetPL1.IsEnabled);
                tempSOCTargetPL1.Visiability = Convert.ToBoolean(subitem.SOCTargetPL1.Visiability);
                tempsubitems.SOCTargetPL1 = tempSOCTargetPL1;
                tempSOCTargetPL1.TextBoxValueChanged += OnTextChanged;

                tempSOCTargetPL2 = new SOCTargetPL2();
                tempSOCTargetPL2.Text = subitem.SOCTargetPL2.Text;
                tempSOCTargetPL2.IsEnabled = Convert.ToBoolean(subitem.SOCTargetPL2.IsEnabled);
                tempSOCTargetPL2.Visiability = Convert.ToBoolean(subitem.SOCTargetPL2.Visiability);
                tempSOCTargetPL2.TextBoxValueChanged += OnTextChanged;
                tempsubitems.SOCTargetPL2 = tempSOCTargetPL2;



                tempSOCTargetPL3 = new SOCTargetPL3();
                // PL3 is derived rather than read: PL2 + 2 capped by PL4. For example PL2 15 and
                // PL4 30 give 17, while PL2 29 and PL4 30 give 30.
                tempSOCTargetPL3.Text = Math.Min(subitem.SOCTargetPL2.Text.ToDouble() + 2, subitem.SOCTargetPL4.Text.ToDouble()).ToString();
                tempSOCTargetPL3.IsEnabled = Convert.ToBoolean(subitem.SOCTargetPL3.IsEnabled);
                tempSOCTargetPL3.Visiability = Convert.ToBoolean(subitem.SOCTargetPL3.Visiability);
                tempsubitems.SOCTargetPL3 = tempSOCTargetPL3;

                tempSOKTargetPL4 = new SOCTargetPL4();
                tempSOKTargetPL4.Text = subitem.SOCTargetPL4.Text;
                tempSOKTargetPL4.IsEnabled = Convert.ToBoolean(subitem.SOCTargetPL4.IsEnabled);
                tempSOKTargetPL4.Visiability = Convert.ToBoolean(subitem.SOCTargetPL4.Visiability);
                tempsubitems.SOCTargetPL4 = tempSOKTargetPL4;
                tempSOKTargetPL4.TextBoxValueChanged += OnTextChanged;

                tempChargerEff = new ChargerEff();
                tempChargerEff.Text = subitem.ChargerEff.Text;
                tempChargerEff.Visiability = Convert.ToBoolean(subitem.ChargerEff.Visiability);
                tempChargerEff.IsEnabled = Convert.ToBoolean(subitem.ChargerEff.IsEnabled);
                // Both charger tooltips are stored; ToolTipUpdationBasedOnCharger picks one
                // according to the charger type.
                tempChargerEff.ToolTipHPB = subitem.ChargerEff.ToolTipHPB;
                tempChargerEff.ToolTipNVDC = subitem.ChargerEff.ToolTipNVDC;
                tempsubitems.ChargerEff = tempChargerEff;
                tempChargerEff.TextBoxValueChanged += OnTextChanged;

                tempEffTDC = new EffTDC();
                tempEffTDC.Text = subitem.EffTDC.Text;
                tempEffTDC.Visiability = Convert.ToBoolean(subitem.EffTDC.Visiability);
                tempEffTDC.IsEnabled = Convert.ToBoolean(subitem.EffTDC.IsEnabled);
                tempEffTDC.ToolTip = subitem.EffTDC.ToolTip;
                tempsubitems.EffTDC = tempEffTDC;
                tempEffTDC.TextBoxValueChanged += OnTextChanged;

                tempEffIccmax = new EffIccmax();
                tempEffIccmax.Text = subitem.EffIccmax.Text;
                tempEffIccmax.Visiability = Convert.ToBoolean(subitem.EffIccmax.Visiability);
                tempEffIccmax.IsEnabled = Convert.ToBoolean(subitem.EffIccmax.IsEnabled);
                tempEffIccmax.ToolTip = subitem.EffIccmax.ToolTip;
                tempsubitems.EffIccmax = tempEffIccmax;
                tempEffIccmax.TextBoxValueChanged += OnTextChanged;

                _SOCPLDropDownSelected = deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.Selected;
                // Each setting gets its own empty MainGrid; selecting the setting makes that grid
                // the view model's MainGrid.
                Mm = new MainGrid();
                List<Row> maingridrow = new List<Row>();

                tempsubitems.MainGrid = Mm;
                subItem.Add(tempsubitems);

                // Each pass overwrites these tooltips, so they end up holding the values of the
                // last setting in the list.
                ToolTipEffIcc = tempsubitems.EffIccmax.ToolTip;
                ToolTipEffTDC = tempsubitems.EffTDC.ToolTip;
            }
            _subItem = subItem;


            // Setting names in XML order feed the setting drop-down.
            this._SOCPLDropDown = subitemslist.ToList();

            // This local shadows the _rop field; the ROP setter below stores it into the field.
            ROP _rop = new ROP();
            List<Row> sublist = new List<Row>();

            foreach (var rop in deserializedXML.Page.ROP.Row)
            {
                var row = new Row();

                row.Heading = rop.Heading.ToString();
                row.Col1 = rop.Col1.ToString();
                row.Col2 = rop.Col2.ToString();
                row.Col3 = rop.Col3.ToString();
                row.Col4 = rop.Col4.ToString();

                sublist.Add(row);

                // Each ROP row recomputes the add flag and the column totals when one of its cells
                // is edited.
                row.DataGridTextColumnChanged += ModelItem_DataGridTextColumnChanged;
            }


            _rop.Row = sublist;

            // Row gets a new collection over the same row objects that _rop.Row lists.
            Row = new ObservableCollection<Row>(sublist);

            ROP = _rop;
            // No TextChanged handler is subscribed yet (that happens further down), so the
            // TextChanged raise in these setters does nothing during construction.
            SubPeakPower = deserializedXML.Page.ROP.SubPeakPower;
            MaxPeakPower = deserializedXML.Page.ROP.MaxPeakPower;
            SubPeakPowerEff = deserializedXML.Page.ROP.SubPeakPowerEff;
            MaxPeakPowerEff = deserializedXML.Page.ROP.MaxPeakPowerEff;

            List<ACSubItems> subItemList = new List<ACSubItems>();

            List<string> subitemslist1 = new List<string>();

            // Builds one ACSubItems per AC source element. The nominal rating and voltage derate
            // factor carry their row in Tag so OnACsourceRatingChange can refresh that row's peak
            // placeholders, and all four value fields report edits to that handler.
            foreach (var acSource in deserializedXML.Page.ACSource.ACSubItems)
            {

                var tempACArr = new ACSubItems();

                tempACArr.Heading = acSource.Heading;
                subitemslist1.Add(acSource.Heading);

                var nominalRate = new ACsourceNominalRating();
                nominalRate.DisplayText = acSource.ACsourceNominalRating.DisplayText;
                nominalRate.Text = acSource.ACsourceNominalRating.Text;

                var powerRating = new ACsourcePeakPower();
                powerRating.DisplayText = acSource.ACsourcePeakPower.DisplayText;
                powerRating.Text = acSource.ACsourcePeakPower.Text;

                var voltageFactor = new VoltageDerateFactor();
                voltageFactor.DisplayText = acSource.VoltageDerateFactor.DisplayText;
                voltageFactor.Text = acSource.VoltageDerateFactor.Text;

                var voltagePeakPower = new VoltageDerateFactorPeakPower();

                voltagePeakPower.DisplayText = acSource.VoltageDerateFactorPeakPower.DisplayText;
                voltagePeakPower.Text = acSource.VoltageDerateFactorPeakPower.Text;




                tempACArr.ACsourceNominalRating = nominalRate;
                tempACArr.ACsourcePeakPower = powerRating;
                tempACArr.VoltageDerateFactor = voltageFactor;
                tempACArr.VoltageDerateFactorPeakPower = voltagePeakPower;
                // The smallest-value fields take the current ACPIObjectVisibility, which at this
                // point of construction still holds its initial Collapsed value.
                tempACArr.SmallestARTG = new SmallestARTG() { DisplayText = acSource.SmallestARTG.DisplayText, Text = acSource.SmallestARTG.Text, IsVisible = this.ACPIObjectVisibility };

                tempACArr.SmallestAVOL = new SmallestAVOL() { DisplayText = acSource.SmallestAVOL.DisplayText, Text = acSource.SmallestAVOL.Text, IsVisible = this.ACPIObjectVisibility };
                tempACArr.SmallestACUR = new SmallestACUR() { DisplayText = acSource.SmallestACUR.DisplayText, Text = acSource.SmallestACUR.Text, IsVisible = this.ACPIObjectVisibility };


                // White marks an unselected source; Test and RebindACSource paint the selected one
                // Yellow, which is what GenerateTopPreviewTable looks for in VER01.
                tempACArr.BackgroundColor = "White";
                tempACArr.ACAccounted = false;
                tempACArr.ACAccountBackground = "White";
                nominalRate.DataGridTextColumnChanged += OnACsourceRatingChange;
                nominalRate.Tag = tempACArr;

                voltageFactor.DataGridTextColumnChanged += OnACsourceRatingChange;

                voltageFactor.Tag = tempACArr;

                powerRating.DataGridTextColumnChanged += OnACsourceRatingChange;
                voltagePeakPower.DataGridTextColumnChanged += OnACsourceRatingChange;



                subItemList.Add(tempACArr);
            }

            ACAccounted _acAccounted = new ACAccounted();
            _acAccounted.ACAccount = subitemslist1;


            // PLSetting and ACSourceRow are built from the same headings in the same order.
            PLSetting = new ObservableCollection<string>(subitemslist1);
            ACSourceRow = new ObservableCollection<ACSubItems>(subItemList);

            List<ChargeItems> chargeItemList = new List<ChargeItems>();

            // Each charge row reports edits to two handlers: one for the add button and totals,
            // one for the battery warning and the preview.
            foreach (var charge in deserializedXML.Page.ChargingState.ChargeItems)
            {
                var chargeItem = new ChargeItems();


                chargeItem.Column1 = charge.Column1;
                chargeItem.Column2 = charge.Column2;
                chargeItem.Column3 = charge.Column3;
                chargeItem.Column4 = charge.Column4;

                chargeItem.DataGridTextColumnChanged += ModelItem1_DataGridTextColumnChanged;
                chargeItem.BatteryDataGridTextColumnChanged += OnBatteryStateOfChargeChange;
                chargeItemList.Add(chargeItem);

            }

            // Replaces the charging collection; the notification fires only because this is a
            // different instance from the initial empty one.
            ChargingRow = new ObservableCollection<ChargeItems>(chargeItemList);
            // Publishes the option model to bindings; the setter notifies only when the assigned
            // instance differs from the current one.
            PowerBossData = this.objModel;

            // Like the peak-power setters, this raises TextChanged before any handler is attached,
            // so nothing is regenerated yet.
            EOLDerating = deserializedXML.Page.EOLDerating;

            List<InputListChargeItems> inputListChargingList = new List<InputListChargeItems>();

            // Input-list rows report edits to objinputlistchrg_DataGridTextColumnChanged, which
            // updates their add flag and the column totals.
            foreach (var chargeInputList in deserializedXML.Page.InputListChargingState.InputListChargeItems)
            {
                var chargeInputListItem = new InputListChargeItems();

                chargeInputListItem.InputListCol1 = chargeInputList.InputListCol1;
                chargeInputListItem.InputListCol2 = chargeInputList.InputListCol2;
                chargeInputListItem.InputListCol3 = chargeInputList.InputListCol3;

                chargeInputListItem.DataGridTextColumnChanged += objinputlistchrg_DataGridTextColumnChanged;

                inputListChargingList.Add(chargeInputListItem);

            }

            InputListChargingRow = new ObservableCollection<InputListChargeItems>(inputListChargingList);


            // Drop-down changes in the option model update the diagram image, SKU list and limit
            // visibilities according to the current page.
            objModel.DropDownSelectionChanged += ImageBasedOnBatteryAndPsys_DropDownSelectionChanged;

            // Only edits made after this subscription reach OnTextChanged; the setters called
            // above found no subscriber.
            this.TextChanged += OnTextChanged;

            // Shows the columns for the loaded fuel-gauge type first, because the grid rebuild and
            // the preview below read the same selection.
            UpdateBatteryGridBasedOnFGType();
            TabIndex = 0;
            // Rebuilds BatteryMainGrid for the fuel-gauge type, clears generated tables and fills
            // the preview; it runs after TabIndex is reset to page 0.
            UpdatePowerOnFGTypeChanged();
            // Sets the version-dependent visibilities last, once all grids exist.
            UpdatePropertiesOnLoad();
        }

        /// <summary>
        /// This method is called at the End of Constructor
        /// </summary>
        private void UpdatePropertiesOnLoad()
        {
            // Step size, plus buttons and the preview title depend on whether the version's enum
            // value is 0, while the ACPI fields are Visible only for VER02.
            StepSizeVisibility = (int)SelectedPowerBossVersion == 0 ? Visibility.Visible : Visibility.Collapsed;

            // A changed value here also runs ACPISelectionChangedExecute through the setter, which
            // sets IsAP01Enable and so rebuilds the AC rows and the preview.
            ACPIObjectVisibility = this.SelectedPowerBossVersion == PowerBossVersion.VER02 ? Visibility.Visible : Visibility.Collapsed;

            ButtonVisibility = (int)SelectedPowerBossVersion == 0 ? Visibility.Visible : Visibility.Collapsed;
            PreviewHeaderTitle = (int)SelectedPowerBossVersion == 0 ? "Preview Table (PBCT and PBAT)" : "Preview Page";
            // Condition and output areas follow whether their grids hold rows; both callers run
            // UpdatePowerOnFGTypeChanged first, which clears those grids, so these come out
            // Collapsed there.
            objModel.ACBatt = _gridACSource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            OutTableVisiability = LabelVisibility = BtnRemoveVisability = _gridOutTable.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Get or sets the File path
        /// </summary>
        [IgnoreChanges]
        public string Filepath
        {
            get
            {
                return this._filepath;
            }
            set
            {
                if (this._filepath != value)
                {
                    this._filepath = value;
                    this.NotifyPropertyChanged("Filepath");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Characterization name.
        /// </summary>
        [IgnoreChanges]
        public string Name
        {
            get
            {
                // Without a loaded characterization the name is empty, and the setter below drops
                // any value.
                if (Characterization == null)
                {
                    return string.Empty;
                }

                return Characterization.Name;
            }
            set
            {
                // Changes are stored in the characterization itself; with no characterization the
                // value is ignored and no notification fires.
                if (Characterization != null && Characterization.Name != value)
                {
                    this.Characterization.Name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Characterization description.
        /// </summary>
        [IgnoreChanges]
        public string Description
        {
            get
            {
                // A missing characterization or a null description both read as an empty string.
                if (Characterization == null || Characterization.Description == null)
                {
                    return string.Empty;
                }

                return Characterization.Description;
            }
            set
            {
                // Only a non-null stored description can be replaced; with a null one the setter
                // does nothing.
                if (Characterization != null && Characterization.Description != null && Characterization.Description != value)
                {
                    this.Characterization.Description = value;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets the editor title.
        /// </summary>
        [IgnoreChanges]
        public string EditorTitle
        {
            get
            {
                return this._EditorTitle;
            }
            set
            {
                // Notifies only on an actual change, so repeated SetEditorTitle calls with the
                // same text cause no binding update.
                if (value != this._EditorTitle)
                {
                    this._EditorTitle = value;
                    this.NotifyPropertyChanged("EditorTitle");
                }
            }
        }


        /// <summary>
        /// Gets or sets current file Characterization (null if no file is opened).
        /// </summary>
        public XMLClass.PowerBossData Characterization { get; set; }

        /// <summary>
        /// Gets or sets the selected configuration.
        /// </summary>
        /// <value>
        /// The selected configuration.
        /// </value>
        internal Intel.NORLAVEX.Common.Models.ConfigFile SelectedCharacterization { get; set; }

        /// <summary>
        /// Selected Power Boss Version
        /// </summary>
        public PowerBossVersion SelectedPowerBossVersion
        {
            get
            {
                // Any selection that does not contain the pre-calculated label text counts as
                // VER02, including an empty selection.
                return objModel.PowerBossVersionSelected.Contains("PBv1 (Pre-Calculated)") ? PowerBossVersion.VER01 : PowerBossVersion.VER02;
            }
        }

        /// <summary>
        /// Selected FG Type
        /// </summary>
        public FGTypes SelectedFGType
        {
            get
            {
                {
                    // Exact string matches; any other selection, including unknown text, maps to
                    // DBPTVER2.
                    if (objModel.FGTypeSelected == "No DBPT")
                        return FGTypes.NODBPT;
                    else if (objModel.FGTypeSelected == "DBPT Ver1")
                        return FGTypes.DBPTVER1;
                    else
                        return FGTypes.DBPTVER2;
                }
            }
        }

        public ChargerTypes SelectedChargerType
        {
            get
            {
                // Only the exact text "NVDC" selects NVDC; every other selection counts as HPB.
                return objModel.ChargerTypeSelected == "NVDC" ? ChargerTypes.NVDC : ChargerTypes.HPB;
            }
        }


        private bool IsPsysEnabled
        {
            get
            {
                // Psys is on only for the exact text "Yes".
                return objModel.PsysEnabledSelected == "Yes" ? true : false;
            }
        }

        private string MathFormatter
        {
            get
            {
                // Builds math variable names from three values: first digit, PL number and row
                // count. With Psys the zero follows the PL number, otherwise it precedes it; first
                // digit 1, PL 2 and count 3 give "Math1203" with Psys and "Math1023" without.
                return IsPsysEnabled ? "Math{0}{1}0{2}" : "Math{0}0{1}{2}";
            }
        }

        public int TabpageNo
        {
            get
            {
                return _tabpageNo;
            }
            set
            {
                _tabpageNo = value;

            }
        }
        /// <summary>
        /// Row selected in the output grid; RemoveConditionRowExecute removes it when it is a
        /// GenerateConditionModel. Setting it raises no notification.
        /// </summary>
        public object SelectedConditionRow
        {
            get
            {
                return _selectedConditionRow;
            }
            set
            {
                _selectedConditionRow = value;

            }
        }

        /// <summary>
        /// Per-setting controls built by the constructor; SOCPLDropDownSelected and DataMapping
        /// look entries up by Name.
        /// </summary>
        public IList<SubItems> SubItems
        {
            get
            {
                return this._subItem;
            }
            set
            {
                this._subItem = value;
            }
        }

        public SubItems OneSubItem
        {
            get
            {
                return _oneSubItem;
            }
            set { _oneSubItem = value; }
        }

        /// <summary>
        /// Axis titles for the charts; UpdateChartLabels sets them from the Psys and fuel-gauge
        /// selections, and each setter notifies only on change.
        /// </summary>
        [IgnoreChanges]
        public string XAxisL2
        {
            get { return this._xAxisL2; }
            set
            {
                if (!_xAxisL2.Equals(value))
                {
                    this._xAxisL2 = value;
                    base.NotifyPropertyChanged("XAxisL2");
                }
            }
        }

        [IgnoreChanges]
        public string XAxisL3
        {
            get { return this._xAxisL3; }
            set
            {
                if (!_xAxisL3.Equals(value))
                {
                    this._xAxisL3 = value;
                    base.NotifyPropertyChanged("XAxisL3");
                }
            }
        }

        [IgnoreChanges]
        public string XAxisL4
        {
            get { return this._xAxisL4; }
            set
            {
                if (!_xAxisL4.Equals(value))
                {
                    this._xAxisL4 = value;
                    base.NotifyPropertyChanged("XAxisL4");
                }
            }
        }
        [IgnoreChanges]
        public string YAxisL1
        {
            get { return this._yAxisL1; }
            set
            {
                if (!_yAxisL1.Equals(value))
                {
                    this._yAxisL1 = value;
                    base.NotifyPropertyChanged("YAxisL1");
                }
            }
        }
        [IgnoreChanges]
        public string YAxisL2
        {
            get { return this._yAxisL2; }
            set
            {
                if (!_yAxisL2.Equals(value))
                {
                    this._yAxisL2 = value;
                    base.NotifyPropertyChanged("YAxisL2");
                }
            }
        }

        [IgnoreChanges]
        public string YAxisL3
        {
            get { return this._yAxisL3; }
            set
            {
                if (!_yAxisL3.Equals(value))
                {
                    this._yAxisL3 = value;
                    base.NotifyPropertyChanged("YAxisL3");
                }
            }
        }

        /// <summary>
        /// Title of the preview page, switched per version by UpdatePropertiesOnLoad.
        /// </summary>
        [IgnoreChanges]
        public string PreviewHeaderTitle
        {
            get { return this._previewTitle; }
            set
            {
                if (!_previewTitle.Equals(value))
                {
                    this._previewTitle = value;
                    base.NotifyPropertyChanged("PreviewHeaderTitle");
                }
            }
        }

        [IgnoreChanges]
        public PowerBossData PowerBossData
        {
            get { return _powerBossData; }
            set
            {
                // Notifies when first set or when a different instance is assigned.
                if (_powerBossData == null || !_powerBossData.Equals(value))
                {
                    _powerBossData = value;
                    base.NotifyPropertyChanged("PowerBossData");
                }
            }
        }

        [IgnoreChanges]
        public MainGrid MainGrid
        {
            get { return this._mainGrid; }
            set
            {
                // Notifies only for a different MainGrid instance; SOCPLDropDownSelected swaps in
                // the selected setting's grid through here.
                if (!_mainGrid.Equals(value))
                {
                    this._mainGrid = value;
                    base.NotifyPropertyChanged("MainGrid");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<Row> Row
        {
            get
            {
                // Reading Row also recomputes IsAddEnable: false as soon as a row has an empty
                // heading or an empty Col1 to Col7, true when none does; an empty grid leaves the
                // flag as it was.
                if (_Row.Count > 0)
                {
                    foreach (Row row in _Row)
                    {
                        if (row.Heading == "" || row.Col1 == "" || row.Col2 == "" || row.Col3 == "" || row.Col4 == "" || row.Col5 == "" || row.Col6 == "" || row.Col7 == "")
                        {
                            this.IsAddEnable = false;
                            break;
                        }
                        else
                        {
                            this.IsAddEnable = true;
                        }

                    }
                }
                return this._Row;
            }

            set
            {
                // Replacing the collection notifies only for a different instance; rows added to
                // the current collection rely on its own change events.
                if (!_Row.Equals(value))
                {
                    this._Row = value;
                    base.NotifyPropertyChanged("Row");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<InputListChargeItems> InputListChargingRow
        {
            get
            {
                // Reading the input list recomputes its add flag the same way: false when any row
                // has an empty cell among its three columns.
                if (inputListChargingRow.Count > 0)
                {
                    foreach (InputListChargeItems InputListChargingRow in inputListChargingRow)
                    {
                        if (InputListChargingRow.InputListCol1 == "" || InputListChargingRow.InputListCol2 == "" || InputListChargingRow.InputListCol3 == "")
                        {
                            this.IsInputListChargeAddEnable = false;
                            break;
                        }
                        else
                        {
                            this.IsInputListChargeAddEnable = true;
                        }

                    }
                }
                return this.inputListChargingRow;
            }

            set
            {
                if (!inputListChargingRow.Equals(value))
                {
                    this.inputListChargingRow = value;
                    base.NotifyPropertyChanged("InputListChargingRow");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<string> PLSetting
        {
            get { return this._plSetting; }
            set
            {
                // Notifies only when a different collection is assigned.
                if (!this._plSetting.Equals(value))
                {
                    this._plSetting = value;
                    base.NotifyPropertyChanged("PLSetting");
                }
            }
        }

        [IgnoreChanges]
        public bool IsAP01Enable
        {
            get
            {
                return _isAP01Enable;
            }

            set
            {
                // No equality check: every set runs the whole rebuild below, even with an
                // unchanged value.
                _isAP01Enable = value;
                // ACPI selection text such as "ARTG and AP01"; a smallest-value field appears only
                // when this text contains its name and ACPIObjectVisibility is Visible.
                string ACPIObjectValue = objModel.ACPIObjectSelected;
                // The AP01 header shows only while IsAP01Enable is false, that is when the ACPI
                // selection names AP01.
                AP01HeaderVisibility = value ? Visibility.Collapsed : Visibility.Visible;
                if (ACSourceRow.Count() > 0)
                {
                    List<ACSubItems> ACSource = new List<ACSubItems>();
                    this.ACSourceRow.ToList().ForEach(ac =>
                    {
                        // When true the peak fields are disabled and show the nominal rating and
                        // derate factor as placeholders; when false the editable peak fields are
                        // shown instead.
                        ac.ACsourcePeakPower.IsEnabled = ac.VoltageDerateFactorPeakPower.IsEnabled = !_isAP01Enable;
                        ac.ACsourcePeakPower.TempText = ac.ACsourceNominalRating.Text;
                        ac.ACsourcePeakPower.TempVisibility = ac.VoltageDerateFactorPeakPower.TempVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                        ac.ACsourcePeakPower.ACsourcePeakPowerVisibility = value ? Visibility.Collapsed : Visibility.Visible;
                        ac.VoltageDerateFactorPeakPower.TempText = ac.VoltageDerateFactor.Text;
                        ac.VoltageDerateFactorPeakPower.IsVisible = value ? Visibility.Collapsed : Visibility.Visible;
                        // Only VER02 has smallest-value fields to show or hide.
                        if (SelectedPowerBossVersion == PowerBossVersion.VER02)
                        {
                            ac.SmallestARTG.IsVisible = (ACPIObjectVisibility == Visibility.Visible && ACPIObjectValue.Contains(ACPIObject.ARTG.ToString())) ? Visibility.Visible : Visibility.Collapsed;
                            ac.SmallestACUR.IsVisible = (ACPIObjectVisibility == Visibility.Visible && ACPIObjectValue.Contains(ACPIObject.ACUR.ToString())) ? Visibility.Visible : Visibility.Collapsed;
                            ac.SmallestAVOL.IsVisible = (ACPIObjectVisibility == Visibility.Visible && ACPIObjectValue.Contains(ACPIObject.AVOL.ToString())) ? Visibility.Visible : Visibility.Collapsed;
                        }
                        ACSource.Add(ac);
                    });
                    // A new collection over the same rows makes the grid rebind.
                    this.ACSourceRow = new ObservableCollection<ACSubItems>(ACSource);
                }
                base.NotifyPropertyChanged("IsAP01Enable");
                // The preview reads the new flag through GetACsourcePeakPower and
                // GetVoltageDerateFactorPeakPower, so it has to run after the field is set.
                GenerateTopPreviewTable();
            }
        }

        [IgnoreChanges]
        public Visibility DownLoadVisibility
        {
            get
            {
                return _isDownLoadBtnVisible;
            }
            set
            {
                if (_isDownLoadBtnVisible != value)
                {
                    _isDownLoadBtnVisible = value;
                    base.NotifyPropertyChanged("DownLoadVisibility");
                }
            }
        }



        [IgnoreChanges]
        public string PLSettingSelection
        {
            get
            {
                // For VER01 with AC sources present, every read repaints the rows (selected
                // Yellow, others White) and replaces ACSourceRow, so each read by a binding
                // rebuilds that collection.
                if (PLSetting.Count > 0 && ACSourceRow.Count > 0 && SelectedPowerBossVersion == PowerBossVersion.VER01)
                {
                    Test(ACSourceRow, _plSettingSelection);
                }
                return this._plSettingSelection;

            }
            set
            {
                // Re-selecting the current heading does nothing; a new heading first raises the
                // base drop-down notification and then this property's own notification.
                if (_plSettingSelection == value) return;
                this._plSettingSelection = value;
                TriggerDropDownSelectionChanged(null);

                base.NotifyPropertyChanged("PLSettingSelection");


            }
        }
        /// <summary>
        /// Bound to the ROP add button; the Row getter and ModelItem_DataGridTextColumnChanged
        /// recompute it.
        /// </summary>
        [IgnoreChanges]
        public bool IsAddEnable
        {
            get
            {

                return _isAddEnable;
            }
            set
            {

                if (!_isAddEnable.Equals(value))
                {


                    _isAddEnable = value;
                    base.NotifyPropertyChanged("IsAddEnable");

                }
            }
        }

        /// <summary>
        /// Bound to the charge add button; EnableButtonForCharge and the ChargingRow getter
        /// recompute it.
        /// </summary>
        [IgnoreChanges]
        public bool IsChargeAddEnable
        {
            get
            {

                return _isChargeAddEnable;
            }
            set
            {
                if (!_isChargeAddEnable.Equals(value))
                {

                    _isChargeAddEnable = value;
                    base.NotifyPropertyChanged("IsChargeAddEnable");

                }
            }
        }

        [IgnoreChanges]
        public bool IsInputListChargeAddEnable
        {
            get
            {

                return isInputListChargeAddEnable;
            }
            set
            {
                if (!isInputListChargeAddEnable.Equals(value))
                {

                    isInputListChargeAddEnable = value;
                    base.NotifyPropertyChanged("IsInputListChargeAddEnable");

                }
            }
        }

        [IgnoreChanges]
        public bool IsRop
        {
            get
            {
                // Reading IsRop keeps the two dependent flags opposite: true sets IsRRop and
                // clears IsRRRop, false does the reverse.
                if (_isRop == true)
                {
                    IsRRop = true;
                    IsRRRop = false;
                }
                else
                {
                    IsRRop = false;
                    IsRRRop = true;
                }


                return this._isRop;
            }
            set
            {
                if (!this._isRop.Equals(value))
                {


                    this._isRop = value;
                    base.NotifyPropertyChanged("IsRop");
                    // A change reloads the ROP rows from the XML when true, or blanks Col1 to Col4
                    // of every current row when false.
                    TriggerForReBindingRestOfPlatForm();

                }
            }
        }

        [IgnoreChanges]
        public bool IsRRop
        {
            get
            {
                return this._isRRop;
            }
            set
            {
                if (!this._isRRop.Equals(value))
                {


                    this._isRRop = value;
                    base.NotifyPropertyChanged("IsRRop");

                }
            }
        }




        [IgnoreChanges]
        public bool IsRRRop
        {
            get
            {
                return this._isRRRop;
            }
            set
            {
                if (!this._isRRRop.Equals(value))
                {


                    this._isRRRop = value;
                    base.NotifyPropertyChanged("IsRRRop");

                }
            }
        }

        [IgnoreChanges]
        public ROP ROP
        {
            get
            {
                return this._rop;
            }
            set
            {
                // Notifies only for a different ROP instance; AddExecute and Execute update the
                // current one in place without notification.
                if (!this._rop.Equals(value))
                {


                    this._rop = value;
                    base.NotifyPropertyChanged("ROP");

                }
            }
        }

        [IgnoreChanges]
        public string BtnPrevious
        {
            get { return this._btnPrevious; }
            set
            {
                if (!this._btnPrevious.Equals(value))
                {
                    this._btnPrevious = value;
                    base.NotifyPropertyChanged("BtnPrevious");
                }
            }
        }

        [IgnoreChanges]
        public string BtnNext
        {
            get { return this._btnNext; }
            set
            {
                if (!this._btnNext.Equals(value))
                {
                    this._btnNext = value;
                    base.NotifyPropertyChanged("BtnNext");
                }
            }
        }

        /// <summary>
        /// Page index bound to the wizard tabs; it notifies only on change.
        /// </summary>
        [IgnoreChanges]
        public int TabIndex
        {
            get { return this._tabIndex; }
            set
            {
                if (!this._tabIndex.Equals(value))
                {
                    this._tabIndex = value;
                    base.NotifyPropertyChanged("TabIndex");
                }
            }
        }

        [IgnoreChanges]
        public string BtnpreVisability
        {
            get { return this._btnpreVisability; }
            set
            {
                if (!this._btnpreVisability.Equals(value))
                {
                    this._btnpreVisability = value;
                    base.NotifyPropertyChanged("BtnpreVisability");
                }
            }
        }

        [IgnoreChanges]
        public string BtnRunVisibility
        {
            get { return this.btnRunVisibility; }
            set
            {
                if (!this.btnRunVisibility.Equals(value))
                {
                    this.btnRunVisibility = value;
                    base.NotifyPropertyChanged("BtnRunVisibility");
                }
            }
        }

        [IgnoreChanges]
        public string BtnNextVisability
        {
            get { return this._btnnextVisability; }
            set
            {
                if (!this._btnnextVisability.Equals(value))
                {
                    this._btnnextVisability = value;
                    base.NotifyPropertyChanged("BtnNextVisability");
                }
            }
        }

        [IgnoreChanges]
        public string ACSourceWarningText
        {
            get { return this._acSourceWarning; }
            set
            {
                if (!this._acSourceWarning.Equals(value))
                {
                    this._acSourceWarning = value;
                    base.NotifyPropertyChanged("ACSourceWarningText");
                }
            }
        }

        [IgnoreChanges]
        public Visibility HasACSourceWarning
        {
            get { return this._hasACSourceWarning; }
            set
            {
                if (this._hasACSourceWarning != value)
                {
                    this._hasACSourceWarning = value;
                    base.NotifyPropertyChanged("HasACSourceWarning");
                }
            }
        }

        [IgnoreChanges]
        public string BatteryStateOfChargeWarningText
        {
            get { return this._battWarning; }
            set
            {
                if (!this._battWarning.Equals(value))
                {
                    this._battWarning = value;
                    base.NotifyPropertyChanged("BatteryStateOfChargeWarningText");
                }
            }
        }

        [IgnoreChanges]
        public Visibility HasBatteryWarning
        {
            get { return this._hasBattWarning; }
            set
            {
                if (this._hasBattWarning != value)
                {
                    this._hasBattWarning = value;
                    base.NotifyPropertyChanged("HasBatteryWarning");
                }
            }
        }

        [IgnoreChanges]
        public Visibility BtnRemoveVisability
        {
            get { return this._btnRemoveVisability; }
            set
            {
                if (this._btnRemoveVisability != value)
                {
                    this._btnRemoveVisability = value;
                    base.NotifyPropertyChanged("BtnRemoveVisability");
                }
            }
        }

        [IgnoreChanges]
        public Visibility OutTableVisiability
        {
            get { return this._outTableVisiability; }
            set
            {
                if (this._outTableVisiability != value)
                {
                    this._outTableVisiability = value;
                    base.NotifyPropertyChanged("OutTableVisiability");
                }
            }
        }

        [IgnoreChanges]
        public Visibility LabelVisibility
        {
            get
            {
                return this._lblVisible;
            }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                this._lblVisible = value;
                base.NotifyPropertyChanged("LabelVisibility");
            }
        }

        [IgnoreChanges]
        public Visibility DBPTVer1
        {
            get
            {
                return this.dbptVer1;
            }
            set
            {
                if (dbptVer1 != value)
                {
                    this.dbptVer1 = value;
                    base.NotifyPropertyChanged("DBPTVer1");
                }
            }
        }

        [IgnoreChanges]
        public Visibility DBPTVer2
        {
            get
            {
                return this.dbptVer2;
            }
            set
            {
                if (dbptVer2 != value)
                {
                    this.dbptVer2 = value;
                    base.NotifyPropertyChanged("DBPTVer2");
                }
            }
        }

        [IgnoreChanges]
        public Visibility StepSizeVisibility
        {
            get
            {
                return this._isStepSizeVisible;
            }
            set
            {
                if (_isStepSizeVisible != value)
                {
                    _isStepSizeVisible = value;
                    base.NotifyPropertyChanged("StepSizeVisibility");
                }
            }
        }

        [IgnoreChanges]
        public Visibility ACPIObjectVisibility
        {
            get { return this._isACPIVisible; }
            set
            {

                // A change re-evaluates the ACPI selection before notifying, which can rebuild the
                // AC rows and the preview through IsAP01Enable.
                if (_isACPIVisible != value)
                {
                    _isACPIVisible = value;
                    ACPISelectionChangedExecute(null);
                    base.NotifyPropertyChanged("ACPIObjectVisibility");

                }
            }
        }

        [IgnoreChanges]
        public Visibility ChartVisibility
        {
            get { return this._isChartVisible; }
            set
            {

                if (_isChartVisible != value)
                {
                    _isChartVisible = value;
                    base.NotifyPropertyChanged("ChartVisibility");

                }
            }
        }

        [IgnoreChanges]
        public Visibility BatteryDataGridVisibilty
        {
            get { return this._batteryDataGridVisibilty; }
            set
            {

                // Set by UpdatePowerOnFGTypeChanged: the battery grid is hidden for NODBPT and
                // shown otherwise.
                if (_batteryDataGridVisibilty != value)
                {
                    _batteryDataGridVisibilty = value;
                    base.NotifyPropertyChanged("BatteryDataGridVisibilty");

                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<BatteryRow> OriginalBatteryMainGrid
        {
            get { return this._originalBatteryMainGrid; }
            // Template battery rows from the loaded XML; UpdatePowerOnFGTypeChanged copies from
            // them, so edits made in the visible grid never reach these rows.
            set
            {
                this._originalBatteryMainGrid = value;
                base.NotifyPropertyChanged("OriginalBatteryMainGrid");

            }
        }

        [IgnoreChanges]
        public string Col1total
        {
            get { return this._col1total; }
            // Totals of the ROP columns as formatted by ColumnTotal; the setters notify on every
            // set.
            set
            {
                this._col1total = value;
                base.NotifyPropertyChanged("Col1total");
            }
        }

        [IgnoreChanges]
        public string Col2total
        {
            get { return this._col2total; }
            set
            {
                this._col2total = value;
                base.NotifyPropertyChanged("Col2total");
            }
        }

        [IgnoreChanges]
        public string Col3total
        {
            get { return this._col3total; }
            set
            {
                this._col3total = value;
                base.NotifyPropertyChanged("Col3total");
            }
        }

        [IgnoreChanges]
        public string Col4total
        {
            get { return this._col4total; }
            set
            {
                this._col4total = value;
                base.NotifyPropertyChanged("Col4total");
            }
        }

        [IgnoreChanges]
        public string Col5total
        {
            get { return this.col5total; }
            set
            {
                this.col5total = value;
                base.NotifyPropertyChanged("Col5total");
            }
        }

        [IgnoreChanges]
        public string ImageBasedOnBatteryAndPsys
        {
            get { return this.imageBasedOnBatteryAndPsys; }
            set
            {
                // Holds a pack URI chosen by ImageVisibility for the Psys and charger combination.
                if (!this.imageBasedOnBatteryAndPsys.Equals(value))
                {
                    this.imageBasedOnBatteryAndPsys = value;
                    base.NotifyPropertyChanged("ImageBasedOnBatteryAndPsys");
                }
            }
        }

        [IgnoreChanges]
        public Visibility HPBVisibility
        {
            get
            {
                return this.hPBVisibility;
            }
            // Set by ImageVisibility: Visible only for HPB.
            set
            {

                this.hPBVisibility = value;
                base.NotifyPropertyChanged("HPBVisibility");
            }
        }

        [IgnoreChanges]
        public Visibility PlVisibility
        {
            get
            {
                return this.plVisibility;
            }
            // PL and Psys boxes are mutually exclusive; NextExecute and the page-2 drop-down
            // handler set them from IsPsysEnabled.
            set
            {

                this.plVisibility = value;
                base.NotifyPropertyChanged("PlVisibility");
            }
        }

        [IgnoreChanges]
        public Visibility PsysVisibility
        {
            get
            {
                return this.psysVisibility;
            }
            set
            {

                this.psysVisibility = value;
                base.NotifyPropertyChanged("PsysVisibility");
            }
        }

        [IgnoreChanges]
        public string ToolTipSOCFamily
        {
            get { return this.toolTipSOCFamily; }
            set
            {
                this.toolTipSOCFamily = value;
                base.NotifyPropertyChanged("ToolTipSOCFamily");
            }
        }

        [IgnoreChanges]
        public string ToolTipPsysEnabled
        {
            get { return this.toolTipPsysEnabled; }
            set
            {
                if (!this.toolTipPsysEnabled.Equals(value))
                {
                    this.toolTipPsysEnabled = value;
                    base.NotifyPropertyChanged("ToolTipPsysEnabled");
                }
            }
        }

        [IgnoreChanges]
        public string ToolTipChargeEff
        {
            get { return this.toolTipChargeEff; }
            set
            {
                if (!this.toolTipChargeEff.Equals(value))
                {
                    this.toolTipChargeEff = value;
                    base.NotifyPropertyChanged("ToolTipChargeEff");
                }
            }
        }

        [IgnoreChanges]
        public string ToolTipEffTDC
        {
            get { return this.toolTipEffTDC; }
            set
            {
                if (!this.toolTipEffTDC.Equals(value))
                {
                    this.toolTipEffTDC = value;
                    base.NotifyPropertyChanged("ToolTipEffTDC");
                }
            }
        }

        [IgnoreChanges]
        public string ToolTipEffIcc
        {
            get { return this.toolTipEffIcc; }
            set
            {
                if (!this.toolTipEffIcc.Equals(value))
                {
                    this.toolTipEffIcc = value;
                    base.NotifyPropertyChanged("ToolTipEffIcc");
                }
            }
        }

        [IgnoreChanges]
        public SOCTDP SOCTDP
        {
            get { return this._SOCTDP; }
            set
            {
                // Points the bound control at the SubItems entry's object, so edits go to that
                // setting; notification only fires when a different object is assigned.
                if (!this._SOCTDP.Equals(value))
                {
                    this._SOCTDP = value;
                    base.NotifyPropertyChanged("SOCTDP");
                }
            }
        }

        [IgnoreChanges]
        public SOCTargetPL1 SOCTargetPL1
        {
            get { return this._SOCTargetPL1; }
            set
            {
                if (!this._SOCTargetPL1.Equals(value))
                {
                    this._SOCTargetPL1 = value;
                    base.NotifyPropertyChanged("SOCTargetPL1");
                }
            }
        }

        [IgnoreChanges]
        public SOCTargetPL2 SOCTargetPL2
        {
            get { return this._SOCTargetPL2; }
            set
            {
                if (!this._SOCTargetPL2.Equals(value))
                {
                    this._SOCTargetPL2 = value;
                    base.NotifyPropertyChanged("SOCTargetPL2");
                }
            }
        }

        [IgnoreChanges]
        public SOCTargetPL3 SOCTargetPL3
        {
            get { return this._SOCTargetPL3; }
            set
            {
                if (!this._SOCTargetPL3.Equals(value))
                {
                    this._SOCTargetPL3 = value;
                    base.NotifyPropertyChanged("SOCTargetPL3");
                }
            }
        }

        [IgnoreChanges]
        public SOCTargetPL4 SOCTargetPL4
        {
            get { return this._SOCTargetPL4; }
            set
            {
                if (!this._SOCTargetPL4.Equals(value))
                {
                    this._SOCTargetPL4 = value;
                    base.NotifyPropertyChanged("SOCTargetPL4");
                }
            }
        }

        [IgnoreChanges]
        public ChargerEff ChargerEff
        {
            get { return this._ChargerEff; }
            set
            {
                if (!this._ChargerEff.Equals(value))
                {
                    this._ChargerEff = value;
                    base.NotifyPropertyChanged("ChargerEff");
                }
            }
        }

        [IgnoreChanges]
        public EffTDC EffTDC
        {
            get { return this._EffTDC; }
            set
            {
                if (!this._EffTDC.Equals(value))
                {
                    this._EffTDC = value;
                    base.NotifyPropertyChanged("EffTDC");
                }
            }
        }

        [IgnoreChanges]
        public EffIccmax EffIccmax
        {
            get { return this._EffIccmax; }
            set
            {
                if (!this._EffIccmax.Equals(value))
                {
                    this._EffIccmax = value;
                    base.NotifyPropertyChanged("EffIccmax");
                }
            }
        }



        [IgnoreChanges]
        public List<string> SOCPLDropDown
        {
            get { return _SOCPLDropDown; }

            set
            {
                // Notifies only for a different list instance.
                if (!this._SOCPLDropDown.Equals(value))
                {
                    this._SOCPLDropDown = value;
                    base.NotifyPropertyChanged("SOCPLDropDown");
                }
            }
        }

        [IgnoreChanges]
        public bool PowerFailModeEnabled
        {
            get
            {
                return this.powerFailModeEnabled;
            }
            set
            {
                if (!this.powerFailModeEnabled.Equals(value))
                {
                    this.powerFailModeEnabled = value;
                    base.NotifyPropertyChanged("PowerFailModeEnabled");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<GenerateConditionModel> ControlGridACSource
        {
            get
            { return _gridACSource; }
            set
            {
                // Replacing the condition grid also asks the view to resize the "PREVIEW" labels.
                if (!_gridACSource.Equals(value))
                {
                    _gridACSource = value;
                    base.NotifyPropertyChanged("ControlGridACSource");
                    ResizingHeader("PREVIEW");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<GenerateConditionModel> ControlGridOutTableSource
        {
            get
            { return _gridOutTable; }
            set
            {
                // Replacing the output grid also asks the view to resize the "OUTPUT" labels.
                if (!_gridOutTable.Equals(value))
                {
                    _gridOutTable = value;
                    base.NotifyPropertyChanged("ControlGridOutTableSource");
                    ResizingHeader("OUTPUT");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<GenerateConditionModel> PreviewGraph
        {
            get
            { return _previewGraph; }
            set
            {
                if (!_previewGraph.Equals(value))
                {
                    _previewGraph = value;
                    base.NotifyPropertyChanged("PreviewGraph");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<MathFunctionAssignment> PreviewMathTable
        {
            get
            {
                return _mathFunctions;
            }
            set
            {
                // Replaced by RemoveDuplicateMathAssignments with the de-duplicated assignments,
                // while _mathFunctions keeps the full list.
                if (!_mathFunctions.Equals(value))
                {
                    _mathFunctions = value;
                    base.NotifyPropertyChanged("PreviewMathTable");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<OutPutMathConditionalActionModel> UpperPreviewMathTable
        {
            get
            {
                return _upperMathFunctions;
            }
            set
            {
                // Replacing the upper math table asks the view to resize labels with an empty
                // table name.
                if (!_upperMathFunctions.Equals(value))
                {
                    _upperMathFunctions = value;
                    base.NotifyPropertyChanged("UpperPreviewMathTable");
                    ResizingHeader("");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<GenerateConditionModel> UpperOutPutMathTable
        {
            get
            {
                return _upperOutputMathFunctions;
            }
            set
            {
                if (!_upperOutputMathFunctions.Equals(value))
                {
                    _upperOutputMathFunctions = value;
                    base.NotifyPropertyChanged("UpperOutPutMathTable");
                }
            }
        }

        #region EOL Txftb

        public string EOLDerating
        {
            get
            {
                return this._eOLDerating;
            }
            set
            {
                // A change raises TextChanged with the sender "EOLDerating"; OnTextChanged
                // recognises that sender and re-runs the battery warning as well as the preview.
                if (!this._eOLDerating.Equals(value))
                {
                    this._eOLDerating = value;
                    base.NotifyPropertyChanged("EOLDerating");
                    TriggerOnTextChanged("EOLDerating", null);
                }
            }
        }

        #endregion

        public string SOCPLDropDownSelected
        {
            get
            {
                // Reading the selection also points SOCTDP, the targets, the efficiencies and
                // MainGrid at the entry with the same name; with no match they keep their previous
                // objects.
                if (SubItems.Count > 0)
                {
                    foreach (var value in SubItems)
                    {
                        if (value.Name == this._SOCPLDropDownSelected)
                        {
                            this.SOCTDP = value.SOCTDP;
                            this.SOCTargetPL1 = value.SOCTargetPL1;
                            this.SOCTargetPL2 = value.SOCTargetPL2;
                            this.SOCTargetPL3 = value.SOCTargetPL3;
                            this.SOCTargetPL4 = value.SOCTargetPL4;
                            this.ChargerEff = value.ChargerEff;
                            this.EffTDC = value.EffTDC;
                            this.EffIccmax = value.EffIccmax;
                            this.MainGrid = value.MainGrid;
                            break;

                        }


                    }

                }
                return this._SOCPLDropDownSelected;
            }

            set
            {
                // The setter does the same lookup right after notifying, so the controls switch
                // even before the getter is read again.
                if (!this._SOCPLDropDownSelected.Equals(value))
                {
                    this._SOCPLDropDownSelected = value;
                    base.NotifyPropertyChanged("SOCPLDropDownSelected");
                    foreach (var value1 in SubItems)
                    {
                        if (value1.Name == this._SOCPLDropDownSelected)
                        {
                            this.SOCTDP = value1.SOCTDP;
                            this.SOCTargetPL1 = value1.SOCTargetPL1;
                            this.SOCTargetPL2 = value1.SOCTargetPL2;
                            this.SOCTargetPL3 = value1.SOCTargetPL3;
                            this.SOCTargetPL4 = value1.SOCTargetPL4;
                            this.ChargerEff = value1.ChargerEff;
                            this.EffTDC = value1.EffTDC;
                            this.EffIccmax = value1.EffIccmax;
                            this.MainGrid = value1.MainGrid;
                            break;
                        }


                    }

                }
            }
        }

        #region Properties, Fields

        public string SubPeakPower
        {
            get { return _subPeakPower; }
            set
            {
                // A change raises TextChanged with a null sender, so OnTextChanged regenerates the
                // preview without re-running the battery warning.
                if (!_subPeakPower.Equals(value))
                {
                    _subPeakPower = value;
                    this.NotifyPropertyChanged("SubPeakPower");
                    TriggerOnTextChanged(null, null);
                }
            }
        }

        public string MaxPeakPower
        {
            get { return _maxPeakPower; }
            set
            {
                if (!_maxPeakPower.Equals(value))
                {
                    _maxPeakPower = value;
                    this.NotifyPropertyChanged("MaxPeakPower");
                    TriggerOnTextChanged(null, null);
                }
            }

        }

        public string SubPeakPowerEff
        {
            get { return _subPeakPowerEff; }
            set
            {
                if (!String.Equals(_subPeakPowerEff, value))
                {
                    _subPeakPowerEff = value;
                    this.NotifyPropertyChanged("SubPeakPowerEff");
                    TriggerOnTextChanged(null, null);
                }
            }
        }

        public string MaxPeakPowerEff
        {
            get { return _maxPeakPowerEff; }
            set
            {
                if (!_maxPeakPowerEff.Equals(value))
                {
                    _maxPeakPowerEff = value;
                    this.NotifyPropertyChanged("MaxPeakPowerEff");
                    TriggerOnTextChanged(null, null);
                }
            }
        }

        public ObservableCollection<ACSubItems> ACSourceRow
        {
            get { return _acSourceRow; }
            set
            {
                // Notifies only for a different collection; Test, ACSourceChecking and
                // IsAP01Enable replace it with a new collection over the same rows for that
                // reason.
                if (_acSourceRow.Equals(value) == false)
                {
                    _acSourceRow = value;
                    this.NotifyPropertyChanged("ACSourceRow");
                }
            }
        }

        [IgnoreChanges]
        public ObservableCollection<BatteryRow> BatteryMainGrid
        {
            get { return _batteryRow; }
            set
            {
                // BatteryMainGrid is rebuilt by UpdatePowerOnFGTypeChanged; its rows are new
                // objects, not the OriginalBatteryMainGrid rows.
                if (_batteryRow.Equals(value) == false)
                {
                    _batteryRow = value;
                    this.NotifyPropertyChanged("BatteryMainGrid");
                }
            }
        }

        public ObservableCollection<ChargeItems> ChargingRow
        {
            get
            {
                // Reading the charging rows recomputes IsChargeAddEnable: false when any row has
                // an empty cell among its four columns, true otherwise, and unchanged for an empty
                // grid.
                if (_chargingRow.Count > 0)
                {
                    foreach (ChargeItems objcharge in _chargingRow)
                    {
                        if (objcharge.Column1 == "" || objcharge.Column2 == "" || objcharge.Column3 == "" || objcharge.Column4 == "")
                        {
                            IsChargeAddEnable = false;
                            break;
                        }
                        else
                        {
                            IsChargeAddEnable = true;
                        }
                    }
                }

                return _chargingRow;
            }
            set
            {
                if (_chargingRow.Equals(value) == false)
                {
                    _chargingRow = value;
                    this.NotifyPropertyChanged("ChargingRow");
                }
            }
        }

        private double GetVoltageDerateFactorPeakPower(ACSubItems acSubItem = null)
        {
            // Returns the peak-power derate factor as a fraction, e.g. text "90" gives 0.9; with a
            // null item or empty text it is 0. With IsAP01Enable the ordinary VoltageDerateFactor
            // is used instead, so the peak path uses the nominal derate.
            double temp = acSubItem != null && acSubItem.VoltageDerateFactorPeakPower.Text.Length > 0 ? acSubItem.VoltageDerateFactorPeakPower.Text.ToDouble() / 100 : 0;
            if (IsAP01Enable && acSubItem != null)
            {
                return acSubItem.VoltageDerateFactor.Text.ToDouble() / 100;
            }
            else
            {
                return temp;
            }
        }

        private double GetACsourcePeakPower(ACSubItems acSubItem)
        {
            // With IsAP01Enable the nominal rating stands in for peak power; otherwise the peak
            // text is used, or 0 when it is empty or the item is null. For nominal 65 and peak 90
            // this returns 65 with IsAP01Enable and 90 without.
            double temp = acSubItem != null && acSubItem.ACsourcePeakPower.Text.Length > 0 ? acSubItem.ACsourcePeakPower.Text.ToDouble() : 0;
            if (IsAP01Enable && acSubItem != null)
            {
                return acSubItem.ACsourceNominalRating.Text.ToDouble();
            }
            else
            {
                return temp;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Save the characterization into the xml
        /// </summary>
        /// <param name="filepath"></param>
        public void SaveCharacterization(string filepath)
        {
            // A null path saves nothing and leaves HasChanges as it is.
            if (filepath == null)
            {
                return;
            }

            // The loaded XML tree (the template for a new configuration) is updated in place and
            // passed as the original, so the file holds what the user edited.
            XMLClass.PowerBossData sOriginal = deserializedXML;
            this.DataMapping();


            // A fresh ConfigFile carries only the target location for the write.
            Intel.NORLAVEX.Common.Models.ConfigFile configFile = new Intel.NORLAVEX.Common.Models.ConfigFile();
            configFile.Location = filepath;
            Characterization.SaveModelInstance(configFile, sOriginal, false);
            this.Filepath = filepath;
            // Cleared only after the write returns; an exception from saving leaves the unsaved
            // mark set.
            HasChanges = false;
        }

        private void DataMapping()
        {
            // Writes every selection back into deserializedXML. List elements (ROP rows, input
            // list, charge rows, AC sources) are replaced wholesale, while the battery ranges and
            // the selected setting's values are updated inside the existing elements.
            deserializedXML.Page.FormFactor.Items.Selected = objModel.FormFactorSelected;
            deserializedXML.Page.SOCFamily.Items.Selected = objModel.SOCFamilySelected;
            deserializedXML.Page.SOCSKU.Items.Selected = objModel.SOCSKUSelected;
            deserializedXML.Page.MathFunction.Items.Selected = objModel.MathFunctionSelected;
            deserializedXML.Page.MultipleACSources.Items.Selected = objModel.MultipleACSourcesSelected;
            deserializedXML.Page.ChargerType.Items.Selected = objModel.ChargerTypeSelected;
            deserializedXML.Page.FailSafeMode.Items.Selected = objModel.FailSafeModeSelected;
            deserializedXML.Page.PowerBossVersion.Items.Selected = objModel.PowerBossVersionSelected;
            deserializedXML.Page.ACPIObjects.Items.Selected = objModel.ACPIObjectSelected;
            deserializedXML.Page.PowerFailSafe = objModel.PowerFailSafe;
            deserializedXML.Page.PsysEnabled.Items.Selected = objModel.PsysEnabledSelected;
            deserializedXML.Page.FGType.Items.Selected = objModel.FGTypeSelected;

            deserializedXML.Page.ROP.SubPeakPower = this.SubPeakPower;
            deserializedXML.Page.ROP.MaxPeakPower = this.MaxPeakPower;
            deserializedXML.Page.ROP.SubPeakPowerEff = this.SubPeakPowerEff;
            deserializedXML.Page.ROP.MaxPeakPowerEff = this.MaxPeakPowerEff;

            deserializedXML.Page.EOLDerating = this.EOLDerating;
            // ROP rows keep only Heading and Col1 to Col4; other columns of the view rows are not
            // stored.
            deserializedXML.Page.ROP.Row = Row.Select(obj => new XMLClass.Row() { Heading = obj.Heading, Col1 = obj.Col1, Col2 = obj.Col2, Col3 = obj.Col3, Col4 = obj.Col4 }).ToList();
            deserializedXML.Page.InputListChargingState.InputListChargeItems = InputListChargingRow.Select(obj => new XMLClass.InputListChargeItems() { InputListCol1 = obj.InputListCol1, InputListCol2 = obj.InputListCol2, InputListCol3 = obj.InputListCol3 }).ToList();
            // The battery grid shows the PMAX/PBSS ranges under other headings for VER02, so each
            // stored range takes the values of the shown row for the same quantity.
            deserializedXML.Page.BatteryMainGrid.BatteryRow.ForEach(obj =>
            {
                string quantity = obj.Heading.Contains("PMAX") ? "PMAX" : obj.Heading.Contains("PBSS") ? "PBSS" : obj.Heading;
                BatteryRow shown = BatteryMainGrid.FirstOrDefault(row => row.Heading.Contains(quantity));
                if (shown != null)
                {
                    obj.Column1 = shown.Column1;
                    obj.Column2 = shown.Column2;
                    obj.Column3 = shown.Column3;
                }
            });

            deserializedXML.Page.ChargingState.ChargeItems = ChargingRow.Select(obj => new XMLClass.ChargeItems() { Column1 = obj.Column1, Column2 = obj.Column2, Column3 = obj.Column3, Column4 = obj.Column4 }).ToList();
            // Each AC source is copied with its four values and the three smallest-value fields;
            // colours and selection state are not stored.
            deserializedXML.Page.ACSource.ACSubItems = ACSourceRow.Select(obj => new XMLClass.ACSubItems() { Heading = obj.Heading, ACsourceNominalRating = new XMLClass.ACsourceNominalRating() { Text = obj.ACsourceNominalRating.Text, DisplayText = obj.ACsourceNominalRating.DisplayText }, ACsourcePeakPower = new XMLClass.ACsourcePeakPower() { Text = obj.ACsourcePeakPower.Text, DisplayText = obj.ACsourcePeakPower.DisplayText }, VoltageDerateFactor = new XMLClass.VoltageDerateFactor() { Text = obj.VoltageDerateFactor.Text, DisplayText = obj.VoltageDerateFactor.DisplayText } , VoltageDerateFactorPeakPower = new XMLClass.VoltageDerateFactorPeakPower() {Text = obj.VoltageDerateFactorPeakPower.Text,DisplayText = obj.VoltageDerateFactorPeakPower.DisplayText} ,SmallestARTG = new XMLClass.SmallestARTG() {DisplayText = obj.SmallestARTG.DisplayText,Text = obj.SmallestARTG.Text},SmallestACUR = new XMLClass.SmallestACUR() {DisplayText = obj.SmallestACUR.DisplayText,Text = obj.SmallestACUR.Text},SmallestAVOL = new XMLClass.SmallestAVOL() {DisplayText = obj.SmallestAVOL.DisplayText,Text = obj.SmallestAVOL.Text}}).ToList();
            // Only the XML setting with the selected name receives the edited texts from the
            // matching SubItems entry; the other settings keep their loaded values.
            deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.Selected = _SOCPLDropDownSelected;
            SubItems selectedSubItems = SubItems.Where(obj => obj.Name.Equals(_SOCPLDropDownSelected)).FirstOrDefault();
            deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.SubItems.ForEach(obj =>
            {
                if (obj.Name.Equals(_SOCPLDropDownSelected))
                {
                    obj.SOCTDP.Text = selectedSubItems.SOCTDP.Text;
                    obj.SOCTargetPL1.Text = selectedSubItems.SOCTargetPL1.Text;
                    obj.SOCTargetPL2.Text = selectedSubItems.SOCTargetPL2.Text;
                    obj.SOCTargetPL3.Text = selectedSubItems.SOCTargetPL3.Text;
                    obj.SOCTargetPL4.Text = selectedSubItems.SOCTargetPL4.Text;
                    obj.ChargerEff.Text = selectedSubItems.ChargerEff.Text;
                    obj.EffIccmax.Text = selectedSubItems.EffIccmax.Text;
                    obj.EffTDC.Text = selectedSubItems.EffTDC.Text;
                }
            });

        }

        /// <summary>
        /// Unpack <see cref="Characterization"/> to the view model.
        /// </summary>
        private void UnpackCharacterization(XMLClass.PowerBossData characterization)
        {
            XMLClass.PowerBossData sModel = characterization;
            Name = "Test";
            Description = sModel.Description ?? "";            
        }

        /// <summary>
        /// Updates all properties related to the view and the view model.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The View class calls this method at the end of initialization to
        /// force the view model to update all bindings to the view. 
        /// </para>
        /// <para>
        /// The implementation calls <see cref="ViewModelBase.NotifyPropertyChanged"/> 
        /// with a parameter of "" (empty string) passed in the property argument.
        /// This causes all properties to be updated. 
        /// </para>
        /// </remarks>
        public void UpdateAllProperties()
        {
            this.NotifyPropertyChanged("");
        }

        ///<summary>
        ///Event handler for updating the editor title any time the name or description changes
        /// or the "edited" status changes. 
        ///This event handler updates the set of properties to ensure the Name and Title elements of the 
        ///view stay consistent with the view model.  It also sets the window title.
        ///</summary>
        /// 
        private void OnUpdateTitle(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to Name, HasChanges or a null property name, so other notifications do
            // not rebuild the title.
            if (e.PropertyName == null || e.PropertyName == "Name" || e.PropertyName == "HasChanges")
            {
                SetEditorTitle();
            }
        }

        /// <summary>
        /// Updates the title for the views window
        /// </summary>
        private void SetEditorTitle()
        {
            // Appends " *" while there are unsaved changes, e.g. name "Laptop" with changes gives
            // "Laptop *". The fallback text applies only when the name is null, since Name returns
            // an empty string without a characterization.
            EditorTitle = (Name ?? "PowerBoss Editor") + (HasChanges ? " *" : "");
        }

        /// <summary>
        /// Route notifications up the change tree
        /// </summary>
        /// <param name="propertyName">The name of the changed property, or empty string if all properties are changed</param>
        /// <returns>true if the property is handled, false otherwise</returns>
        public override bool IsTrackingProperty(string propertyName)
        {

            return base.IsTrackingProperty(propertyName);
        }

        #endregion

        #region ICommands

        /// <summary>
        /// Each command is created on first access and cached, so every binding receives the same
        /// instance; this one removes an ROP row through Execute.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (_command == null)
                {
                    _command = new DelegateCommandPre(CanExecute, Execute);
                }
                return _command;
            }
        }

        /// <summary>
        /// Re-applies the SKU's default targets when the power-limit setting changes.
        /// </summary>
        public ICommand SOCPLSelectionChanged
        {
            get
            {
                if (socPLSelectionChanged == null)
                {
                    socPLSelectionChanged = new DelegateCommandPre(SOCPLSelectionChangedCanExecute, SOCPLSelectionChangedExecute);
                }
                return socPLSelectionChanged;
            }
        }

        /// <summary>
        /// Fuel-gauge changes rebuild the battery grid, the tables and the warning through
        /// FGTypeSelectionChangedExecute.
        /// </summary>
        public ICommand FGTypeSelectionChanged
        {
            get
            {
                if (fgTypeSelectionChanged == null)
                {
                    fgTypeSelectionChanged = new DelegateCommandPre(FGTypeSelectionChangedCanExecute, FGTypeSelectionChangedExecute);
                }
                return fgTypeSelectionChanged;
            }
        }

        /// <summary>
        /// Version changes rebuild visibilities and the AC sources through
        /// PBVersionSelectionChangedExecute.
        /// </summary>
        public ICommand PowerBossVersionSelectionChanged
        {
            get
            {
                if (_pbVersionSelectionChanged == null)
                {
                    _pbVersionSelectionChanged = new DelegateCommandPre(PBVersionSelectionChangedCanExecute, PBVersionSelectionChangedExecute);
                }
                return _pbVersionSelectionChanged;
            }
        }

        public ICommand ACPISelectionChanged
        {
            get
            {
                if (_acpiSelectionChanged == null)
                {
                    _acpiSelectionChanged = new DelegateCommandPre(ACPISelectionChangedCanExecute, ACPISelectionChangedExecute);
                }
                return _acpiSelectionChanged;
            }
        }

        public ICommand FailSafeModeSelectionChanged
        {
            get
            {
                if (failSafeModeSelectionChanged == null)
                {
                    failSafeModeSelectionChanged = new DelegateCommandPre(FailSafeModeSelectionChangedCanExecute, FailSafeModeSelectionChangedExecute);
                }
                return failSafeModeSelectionChanged;
            }
        }

        void CheckExecute(object parameter)
        {
            // Items not in ACSourceRow are ignored.
            int index = ACSourceRow.IndexOf(parameter as ACSubItems);
            if (index > -1 && index < ACSourceRow.Count)
            {

                ACSubItems acSourceSubItem = parameter as ACSubItems;
                if (acSourceSubItem != null)
                {
                    // Selecting by heading first repaints the selection; ACSourceChecking then
                    // marks the clicked row's account background Red and resets the other rows'
                    // background to White.
                    this.PLSettingSelection = acSourceSubItem.Heading;
                    this.ACSourceChecking(this.ACSourceRow, acSourceSubItem.Heading);
                }
            }
        }

        bool CheckCanExecute(object parameter)
        {
            return true;
        }

        void AddChargeExecute(object parameter)
        {
            // New rows start empty and wired to both charge handlers; the add button stays
            // disabled until EnableButtonForCharge sees the required cells filled.
            ChargeItems objcharge = new ChargeItems();
            objcharge.Column1 = objcharge.Column2 = objcharge.Column3 = objcharge.Column4 = "";
            objcharge.DataGridTextColumnChanged += ModelItem1_DataGridTextColumnChanged;
            objcharge.BatteryDataGridTextColumnChanged += OnBatteryStateOfChargeChange;
            ChargingRow.Add(objcharge);
            IsChargeAddEnable = false;
        }

        void AddInputListChargeExecute(object parameter)
        {
            // Same pattern for the input list: an empty row disables its add button until all
            // three cells are filled.
            InputListChargeItems objinputlistchrg = new InputListChargeItems();
            objinputlistchrg.InputListCol1 = objinputlistchrg.InputListCol2 = objinputlistchrg.InputListCol3 = "";
            objinputlistchrg.DataGridTextColumnChanged += objinputlistchrg_DataGridTextColumnChanged;
            InputListChargingRow.Add(objinputlistchrg);
            IsInputListChargeAddEnable = false;
        }

        bool AddChargeCanExecute(object parameter)
        {
            return true;
        }

        bool RemoveConditionRowCanExecute(object parameter)
        {
            return true;
        }

        bool DownloadConditionRowsCanExecute(object parameter)
        {
            return true;
        }

        void RemoveChargeExecute(object parameter)
        {
            // After removing, an incomplete removed row re-enables Add, and the removed row's
            // battery change notification is raised so subscribers such as
            // OnBatteryStateOfChargeChange can recompute from the remaining rows.
            int index = ChargingRow.IndexOf(parameter as ChargeItems);
            if (index > -1)
            {
                ChargingRow.RemoveAt(index);
                ChargeItems chargeItem = parameter as ChargeItems;
                if (chargeItem != null)
                {
                    if (chargeItem.Column1 == "" || chargeItem.Column2 == "" || chargeItem.Column3 == "" || chargeItem.Column4 == "")
                        this.IsChargeAddEnable = true;
                    chargeItem.TriggerBatteryDataGridTextColumnChanged(null);
                }

            }
        }

        bool RemoveChargeCanExecute(object parameter)
        {
            return true;
        }
        #endregion


        public ICommand AddCommand
        {
            get
            {
                if (_addcommand == null)
                {
                    _addcommand = new DelegateCommandPre(AddCanExecute, AddExecute);
                }
                return _addcommand;
            }
        }

        public ICommand AddACSourcecommand
        {
            get
            {
                if (_addACSourcecommand == null)
                {
                    _addACSourcecommand = new DelegateCommandPre(AddACCanExecute, AddACExecute);
                }
                return _addACSourcecommand;
            }
        }

        public ICommand RemoveACSourcecommand
        {
            get
            {
                if (_removeACSourcecommand == null)
                {
                    _removeACSourcecommand = new DelegateCommandPre(RemoveACCanExecute, RemoveACExecute);
                }
                return _removeACSourcecommand;
            }
        }

        public ICommand ClickSelect
        {
            get
            {
                if (_clickSelect == null)
                {
                    _clickSelect = new DelegateCommandPre(SelectCanExecute, SelectExecute);
                }
                return _clickSelect;
            }

        }

        public ICommand CommandPrevious
        {
            get
            {
                if (_commandPrevious == null)
                {
                    _commandPrevious = new DelegateCommandPre(PreviousCanExecute, PreviousExecute);
                }
                return _commandPrevious;
            }
        }

        public ICommand ConditionColumn
        {
            get
            {
                if (conditionColumn == null)
                {
                    conditionColumn = new DelegateCommandPre(ConditionColumnCanExecute, ConditionColumnExecute);
                }
                return conditionColumn;
            }
        }

        public ICommand OutTableConditionColumn
        {
            get
            {
                if (_outtblConditionColumn == null)
                {
                    _outtblConditionColumn = new DelegateCommandPre(ConditionColumnCanExecute, OutConditionColumnExecute);
                }
                return _outtblConditionColumn;
            }
        }

        void ConditionColumnExecute(object parameter)
        {
            // The grid is cleared before regeneration so repeated clicks replace the rows instead
            // of appending duplicates; for versions other than VER01 it is left empty.
            _gridACSource.Clear();
            if (SelectedPowerBossVersion == PowerBossVersion.VER01)
            {
                this.GenerateTableForACBatt();
                this.GenerateTableForACOnly();
                this.GenerateTableForBattOnly();
                this.GenerateFailSafeRow();

                // A row whose PL1–PL3 or Psys PL1–PL3 are all negative, and whose PL4 is also
                // negative, has every limit zeroed; GenerateOutTable keeps only rows with positive
                // limits, so such rows drop out.
                this._gridACSource.ToList().ForEach((preview) =>
                {
                    if ((preview.PLCol1 < 0 && preview.PLCol2 < 0 && preview.PLCol3 < 0) || (preview.PsysPLCol1 < 0 && preview.PsysPLCol2 < 0 && preview.PsysPLCol3 < 0))
                    {
                        if (preview.PLCol4 < 0)
                        {
                            preview.PLCol1 = preview.PLCol2 = preview.PLCol3 = preview.PLCol4 = preview.PsysPLCol1 = preview.PsysPLCol2 = preview.PsysPLCol3 = 0;
                        }
                    }
                });
                //source is sorted in descending order based on BatteryOnlyCondition1
                this.ControlGridACSource = new ObservableCollection<GenerateConditionModel>(_gridACSource.OrderByDescending(item => item.BatteryOnlyCondition1.ToInt()));
                // The AC+battery area is shown only when rows were generated.
                objModel.ACBatt = _gridACSource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void OutConditionColumnExecute(object parameter)
        {
            // Builds the output table, generating the condition rows first when none exist.
            this.GenerateOutTable();

        }

        public ICommand CommandRemoveConditionRow
        {
            get
            {
                if (_commandRemoveConditionRow == null)
                {
                    _commandRemoveConditionRow = new DelegateCommandPre(RemoveConditionRowCanExecute, RemoveConditionRowExecute);
                }
                return _commandRemoveConditionRow;
            }
        }

        public ICommand DownloadFileCommand
        {
            get
            {
                if (_downloadFileCommand == null)
                {
                    _downloadFileCommand = new DelegateCommandPre(DownloadConditionRowsCanExecute, DownloadFileExecution);
                }
                return _downloadFileCommand;
            }
        }

        void ResizingHeader(string TableName)
        {
            // The view sizes the PBCT/PBAT labels over the named table once its columns are laid out.
            resizeConditionActionTableLabel?.Invoke(TableName, SelectedPowerBossVersion);
        }

        void RemoveConditionRowExecute(object parameter)
        {
            // Removes the selected row from the output grid; without a selected
            // GenerateConditionModel it only shows a message.
            if (this.SelectedConditionRow != null && SelectedConditionRow is GenerateConditionModel)
            {
                GenerateConditionModel itemToRemove = this.SelectedConditionRow as GenerateConditionModel;
                this.ControlGridOutTableSource.Remove(itemToRemove);
            }
            else
            {
                MessageBox.Show("Select atleast on row which you want to remove from output table.", "Message", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        void DownloadFileExecution(object parameter)
        {
            // Files are written into the folder of Filepath, so the characterization must have a
            // saved location.
            string filePath = System.IO.Path.GetDirectoryName(this.Filepath);
            try
            {
                // VER01 exports a condition file and an action file; VER02 exports the math table,
                // the math condition table and the action table.
                if (SelectedPowerBossVersion == PowerBossVersion.VER01)
                {
                    // For example family "A" and SKU "B" at 14:05:09 give
                    // "A_B_Conditions_14_05_09"; WriteToXls replaces characters not allowed in
                    // file names with underscores, and a download within the same second replaces
                    // the earlier files.
                    string conditionName = String.Format("{0}_{1}_{2}_{3}", objModel.SOCFamilySelected, objModel.SOCSKUSelected, "Conditions", DateTime.Now.ToString("HH_mm_ss"));
                    WriteToXls(PrepareDataForConditionTable(), conditionName);

                    string actionName = String.Format("{0}_{1}_{2}_{3}", objModel.SOCFamilySelected, objModel.SOCSKUSelected, "Actions", DateTime.Now.ToString("HH_mm_ss"));
                    WriteToXls(PrepareDataForActionTable(), actionName);
                    MessageBox.Show(String.Format("1. {0}\n 2. {1}\n text files are downloaded at location {2}", conditionName, actionName, filePath), "Download location", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Math exports add an AM/PM marker to the time stamp, which the VER01
                    // exports do not.
                    string mathFunctionFileName = String.Format("MathTable_{0}", DateTime.Now.ToString("HH_mm_ss_tt"));
                    WriteToXls(PrepareDataforMathFunction(), mathFunctionFileName);

                    string mathConditionFileName = String.Format("MathConditionTable_{0}", DateTime.Now.ToString("HH_mm_ss_tt"));
                    WriteToXls(PrepareDataForMathConditionOutPutTable(), mathConditionFileName);

                    string mathActionFileName = String.Format("MathActionTable_{0}", DateTime.Now.ToString("HH_mm_ss_tt"));
                    // The math export reuses the action table built for VER01, so both
                    // versions write the same action data.
                    WriteToXls(PrepareDataForActionTable(), mathActionFileName);

                    MessageBox.Show(String.Format("1. {0}\n 2. {1}\n 3. {2}\n text files are downloaded at location {3}", mathFunctionFileName, mathConditionFileName, mathActionFileName, filePath), "Download location", MessageBoxButton.OK, MessageBoxImage.Information);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public ICommand CommandAddCharge
        {
            get
            {
                if (_commandAddCharge == null)
                {
                    _commandAddCharge = new DelegateCommandPre(AddChargeCanExecute, AddChargeExecute);
                }
                return _commandAddCharge;
            }
        }

        public ICommand CommandInputListAddCharge
        {
            get
            {
                if (commandInputListAddCharge == null)
                {
                    // Shares the charge add's can-execute check, which always allows the command.
                    commandInputListAddCharge = new DelegateCommandPre(AddChargeCanExecute, AddInputListChargeExecute);
                }
                return commandInputListAddCharge;
            }
        }

        public ICommand CommandRemoveCharge
        {
            get
            {
                if (_commandRemoveCharge == null)
                {
                    _commandRemoveCharge = new DelegateCommandPre(RemoveChargeCanExecute, RemoveChargeExecute);

                }
                return _commandRemoveCharge;
            }
        }

        public ICommand RemoveInputListCharge
        {
            get
            {
                if (removeInputListCharge == null)
                {
                    // Shares the charge remove's can-execute check but removes from the input
                    // list.
                    removeInputListCharge = new DelegateCommandPre(RemoveChargeCanExecute, RemoveInputListChargeCommand);
                }
                return removeInputListCharge;
            }
        }

        public ICommand CommandCheckACSource
        {
            get
            {
                if (_commandCheckACSource == null)
                {
                    _commandCheckACSource = new DelegateCommandPre(CheckCanExecute, CheckExecute);

                }
                return _commandCheckACSource;
            }
        }

        public ICommand InpuListCommandHandler
        {
            get
            {
                if (inpuListCommandHandler == null)
                {
                    inpuListCommandHandler = new DelegateCommandPre(InpuListCommandHandlerCanExecute, InpuListCommandHandlerExecute);
                }
                return inpuListCommandHandler;
            }
        }

        public ICommand RunCommandHandler
        {
            get
            {
                if (runCommandHandler == null)
                {
                    runCommandHandler = new DelegateCommandPre(RunCommandHandlerCanExecute, RunCommandHandlerExecute);
                }
                return runCommandHandler;
            }
        }

        void RemoveInputListChargeCommand(object parameter)
        {
            // Items not in the input list are ignored; removing an incomplete row re-enables its
            // add button.
            int index = this.InputListChargingRow.IndexOf(parameter as InputListChargeItems);
            if (index > -1 && index < InputListChargingRow.Count)
            {
                InputListChargingRow.RemoveAt(index);
                InputListChargeItems chargeItem = parameter as InputListChargeItems;
                if (chargeItem != null)
                {
                    if (chargeItem.InputListCol1 == "" || chargeItem.InputListCol2 == "" || chargeItem.InputListCol3 == "")
                        this.IsInputListChargeAddEnable = true;
                }

            }
        }

        public ICommand CommandNext
        {
            get
            {
                if (_commandNext == null)
                {
                    _commandNext = new DelegateCommandPre(NextCanExecute, NextExecute);
                }
                return _commandNext;
            }
        }

        #region Events

        private void RebindACSource()
        {
            // Rebuilds the AC source rows from the XML, discarding rows added or removed since
            // loading and any edits. Peak fields follow IsAP01Enable, the smallest-value fields
            // follow ACPIObjectVisibility, and all value fields are wired to
            // OnACsourceRatingChange as in the constructor.
            List<ACSubItems> lstTemp = new List<ACSubItems>();
            List<string> lstACSetting = new List<string>();

            foreach (var acSubItem in deserializedXML.Page.ACSource.ACSubItems)
            {
                ACSubItems item = new ACSubItems
                {
                    Heading = acSubItem.Heading
                };
                lstACSetting.Add(acSubItem.Heading);

                ACsourceNominalRating aCsourceNominalRating = new ACsourceNominalRating
                {
                    DisplayText = acSubItem.ACsourceNominalRating.DisplayText,
                    Text = acSubItem.ACsourceNominalRating.Text
                };

                ACsourcePeakPower aCsourcePeakPower = new ACsourcePeakPower
                {
                    DisplayText = acSubItem.ACsourcePeakPower.DisplayText,
                    Text = acSubItem.ACsourcePeakPower.Text,
                    IsEnabled = !IsAP01Enable
                };

                VoltageDerateFactor voltageDerateFactor = new VoltageDerateFactor()
                {
                    DisplayText = acSubItem.VoltageDerateFactor.DisplayText,
                    Text = acSubItem.VoltageDerateFactor.Text
                };

                VoltageDerateFactorPeakPower voltageDerateFactorPeakPower = new VoltageDerateFactorPeakPower()
                {
                    DisplayText = acSubItem.VoltageDerateFactorPeakPower.DisplayText,
                    Text = acSubItem.VoltageDerateFactorPeakPower.Text,
                    IsEnabled = !IsAP01Enable
                };

                item.ACsourceNominalRating = aCsourceNominalRating;
                item.ACsourcePeakPower = aCsourcePeakPower;
                item.VoltageDerateFactor = voltageDerateFactor;
                item.VoltageDerateFactorPeakPower = voltageDerateFactorPeakPower;
                item.SmallestARTG = new SmallestARTG()
                {
                    DisplayText = acSubItem.SmallestARTG.DisplayText,
                    Text = acSubItem.SmallestARTG.Text,
                    IsVisible = ACPIObjectVisibility
                };
                item.SmallestAVOL = new SmallestAVOL()
                {
                    DisplayText = acSubItem.SmallestAVOL.DisplayText,
                    Text = acSubItem.SmallestAVOL.Text,
                    IsVisible = ACPIObjectVisibility
                };
                item.SmallestACUR = new SmallestACUR()
                {
                    DisplayText = acSubItem.SmallestACUR.DisplayText,
                    Text = acSubItem.SmallestACUR.Text,
                    IsVisible = ACPIObjectVisibility
                };
                item.BackgroundColor = "White";
                item.ACAccounted = false;
                item.ACAccountBackground = "White";

                // Refresh Table in GUI upon every input in TextBox field
                aCsourceNominalRating.DataGridTextColumnChanged +=
                    new EventHandler<EventArgs>(OnACsourceRatingChange);
                aCsourceNominalRating.Tag = item;
                voltageDerateFactor.DataGridTextColumnChanged +=
                    new EventHandler<EventArgs>(OnACsourceRatingChange);
                voltageDerateFactor.Tag = item;
                aCsourcePeakPower.DataGridTextColumnChanged +=
                    new EventHandler<EventArgs>(OnACsourceRatingChange);
                voltageDerateFactorPeakPower.DataGridTextColumnChanged +=
                    new EventHandler<EventArgs>(OnACsourceRatingChange);

                lstTemp.Add(item);

                // Highlight the currently selected setting
                if (item.Heading == PLSettingSelection)
                {
                    item.BackgroundColor = "Yellow";
                }
            }
            ACAccounted accountSection = new ACAccounted();
            accountSection.ACAccount = lstACSetting;

            PLSetting = new ObservableCollection<string>(lstACSetting);
            ACSourceRow = new ObservableCollection<ACSubItems>(lstTemp);
        }

        private void UpdateChartLabels()
        {
            // Y titles follow Psys; x titles follow the fuel gauge: DBPTVER2 plots L2 against PBSS
            // and L3 against PMAX watts, and L4 uses PMAX watts for every type except NODBPT.
            YAxisL1 = !IsPsysEnabled ? "PL1" : "PsysPL1";
            YAxisL2 = !IsPsysEnabled ? "PL2" : "PsysPL2";
            YAxisL3 = !IsPsysEnabled ? "PL3" : "PsysPL3";

            XAxisL2 = SelectedFGType == FGTypes.DBPTVER2 ? "PBSS [W]" : "Battery state-of-charge (%)";
            XAxisL3 = SelectedFGType == FGTypes.DBPTVER2 ? "PMAX [W]" : "Battery state-of-charge (%)";
            XAxisL4 = SelectedFGType == FGTypes.NODBPT ? "Battery state-of-charge (%)" : "PMAX [W]";
        }

        private void GenerateGraph()
        {
            // Chart points from earlier passes are cleared so each call draws only this pass.
            _previewGraph.Clear();

            if (ACSourceRow.Count > 0)
            {
                int batteryState = 0;
                const int maxRange = 2;
                const int minRange = 1;
                int forcounter = 1;

                // For any FG type other than NODBPT, a row whose heading contains "PMAX" must exist,
                // because pMaxOP.min and pMaxOP.max are read whenever the value does not come from
                // the charge row.
                var pMaxOP = (from row in BatteryMainGrid.Where(row => row.Heading.Contains("PMAX"))
                              select new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();
                // Likewise, for types other than NODBPT and DBPTVER1 a row whose heading contains
                // "PBSS" must exist, because pBSSOP is read directly.
                var pBSSOP = (from row in BatteryMainGrid.Where(row => row.Heading.Contains("PBSS"))
                              select new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();

                // Only the first AC source is charted, whichever one is selected.
                ACSubItems selectedAcSubItem = ACSourceRow[0];

                double pNom = selectedAcSubItem.ACsourceNominalRating.Text.ToDouble();
                int chargingpercent;
                double pBSS_SUS, pBSS100s;

                foreach (ChargeItems value in _chargingRow)
                {

                    // Column2 of the charge row becomes the sustained battery power and Column1
                    // the chart's x value.
                    chargingpercent = value.Column2.ToInt();

                    // Rows alternate between the operating-range minimum and maximum: the counter
                    // runs 1, 2, 1, 2, so rows 1 and 3 take pBSSOP.min and rows 2 and 4 take
                    // pBSSOP.max. NODBPT and DBPTVER1 read the value from the charge row instead.
                    pBSS_SUS =
                        (SelectedFGType == FGTypes.NODBPT || SelectedFGType == FGTypes.DBPTVER1)
                        ? value.Column3.ToInt()
                        : ((maxRange > forcounter) ? pBSSOP.min : (maxRange == forcounter ? pBSSOP.max : 0));

                    pBSS100s =
                        SelectedFGType == FGTypes.NODBPT
                        ? value.Column4.ToInt()
                        : ((maxRange > forcounter) ? pMaxOP.min : (maxRange == forcounter ? pMaxOP.max : 0));

                    batteryState = value.Column1.ToInt();
                    // Arguments map by position: pBSS_SUS becomes pBatt100s, pBSS100s becomes
                    // pBatt10ms, Column1 becomes battValue and Column2 becomes pBatt_Sus; each
                    // curve call records one chart point.
                    VersionOneCalculation(Curves.NominalAC, pBSS_SUS, pBSS100s, batteryState, chargingpercent, selectedAcSubItem, true);
                    VersionOneCalculation(Curves.SmallestAC, pBSS_SUS, pBSS100s, batteryState, chargingpercent, selectedAcSubItem, true);
                    VersionOneCalculation(Curves.BatteryOnly, pBSS_SUS, pBSS100s, batteryState, chargingpercent, selectedAcSubItem, true);

                    forcounter++;
                    if (maxRange < forcounter)
                    {
                        forcounter = minRange;
                    }
                }

                // DrawGraph turns the accumulated points into the four chart series.
                DrawGraph();
            }
        }

        private void VersionOneCalculation(Curves cur, double pBatt100s, double pBatt10ms, int battValue, double pBatt_Sus, ACSubItems acSubItem, bool ChartCreation = false)
        {
            // Computes one set of limits into the shared pl or pSysPl fields for one curve.
            // Percent inputs are divided by 100, each limit is capped by its SOC target and raised
            // to at least the fail-safe floor pDC_PL2fs, and with ChartCreation the result is also
            // recorded as a chart point.
            double ACsource_X = 0;
            double pACSourcePeak_max_X = 0;
            double pECap_SF = acSubItem.VoltageDerateFactor.Text.Length > 0
                ? acSubItem.VoltageDerateFactor.Text.ToDouble() / 100
                : 0; // %

            double pECap_SF_AC = GetVoltageDerateFactorPeakPower(acSubItem);
            double pEtaMBChar = ChargerEff.Text.ToDouble() / 100; // %
            double eOL = EOLDerating.ToDouble() / 100; // %
            double pPOP_sub = SubPeakPower.ToDouble(); // W
            double pPOP_sub_eta = SubPeakPowerEff.ToDouble() / 100; // %
            double eta_voltage = EffTDC.Text.ToDouble() / 100; // %
            // Fail-safe floor: "Default" uses the PL1 target, "Custom" the entered value, any
            // other mode 0, which then has no effect on positive limits.
            double pDC_PL2fs = objModel.FailSafeModeSelected == "Default" ? GetTargetPL1() : (objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0);
            double pPOP = MaxPeakPower.ToDouble(); // W
            double pPOP_eta = MaxPeakPowerEff.ToDouble() / 100; // %
            double etaCurrent = EffIccmax.Text.ToDouble() / 100; // %
            double acNom = acSubItem.ACsourceNominalRating.Text.ToDouble(); // W
            // Peak power is recorded in the chart point only for HPB; NVDC points carry 0.
            double acPeak = SelectedChargerType == ChargerTypes.HPB ? acSubItem.ACsourcePeakPower.Text.ToDouble() : 0; // W

            // The curve picks the AC power. Nominal AC uses the rating and GetACsourcePeakPower;
            // smallest AC uses ARTG when shown, else AVOL × ACUR when both are shown (20 × 3.25 =
            // 65), else 0; battery only and NONE leave both AC terms at 0.
            switch (cur)
            {
                case Curves.NominalAC:
                    ACsource_X = acSubItem.ACsourceNominalRating.Text.ToDouble();
                    pACSourcePeak_max_X = GetACsourcePeakPower(acSubItem); //W
                    break;

                case Curves.SmallestAC:
                    var TempCalculation = acSubItem.SmallestARTG.IsVisible == Visibility.Visible
                        ? acSubItem.SmallestARTG.Text.ToDouble() : (acSubItem.SmallestAVOL.IsVisible == Visibility.Visible && acSubItem.SmallestACUR.IsVisible == Visibility.Visible) ?
                        acSubItem.SmallestAVOL.Text.ToDouble() * acSubItem.SmallestACUR.Text.ToDouble() : 0;
                    pACSourcePeak_max_X = TempCalculation;
                    ACsource_X = TempCalculation; //W

                    break;


                case Curves.BatteryOnly:
                    ACsource_X = 0;
                    break;
            }
            // Converts SoC targets to system power: add sub-peak power over its efficiency, then
            // divide by charger efficiency. Target 15 W, TDC efficiency 0.9, sub-peak 5 W at 0.8
            // and charger 0.9 give (16.67 + 6.25) / 0.9 ≈ 25.46 W; CreateRow shows these on the
            // SOC PL Target row.
            TARGET_PSYSPL1 = ((GetTargetPL1() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar);
            TARGET_PSYSPL2 = ((SOCTargetPL2.Text.ToDouble() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar);
            double peakPowerTime10ms = pPOP;
            // Only NVDC and HPB assign limits. For any other charger type, the pl and pSysPl fields
            // keep the values from the previous call.
            if (SelectedChargerType == ChargerTypes.NVDC)
            {
                // NVDC without Psys, worked for pl1: AC 65 W, derate 0.9, charger 0.9, battery 20
                // W, EOL 0.8, sub-peak 5 W at 0.8, TDC 0.9 give (52.65 + 16 − 6.25) × 0.9 = 56.16,
                // then the PL1 target caps it and pDC_PL2fs floors it.
                if (!IsPsysEnabled) // if pSys param is false
                {
                    pl1 = Math.Max(Math.Min((ACsource_X * pECap_SF * pEtaMBChar + pBatt_Sus * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, GetTargetPL1()), pDC_PL2fs);
                    pl2 = Math.Max(Math.Min((ACsource_X * pECap_SF * pEtaMBChar + pBatt100s * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, SOCTargetPL2.Text.ToDouble()), pDC_PL2fs);
                    // PL3 is PL2 + 2 W with no further cap.
                    pl3 = pl2 + 2;
                    pl4 = Math.Max(Math.Min((ACsource_X * pECap_SF * pEtaMBChar + pBatt10ms * eOL - peakPowerTime10ms / pPOP_eta) * etaCurrent, SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);
                }
                else
                {
                    // With Psys the AC term drops the charger efficiency and no sub-peak power is
                    // subtracted, because the Psys targets already include both.
                    pSysPl1 = Math.Max(Math.Min((ACsource_X * pECap_SF + pBatt_Sus * eOL), TARGET_PSYSPL1), pDC_PL2fs);
                    pSysPl2 = Math.Max(Math.Min((ACsource_X * pECap_SF + pBatt100s * eOL), TARGET_PSYSPL2), pDC_PL2fs);
                    pSysPl3 = pSysPl2 + 2;
                    pl4 = Math.Max(Math.Min((ACsource_X * pECap_SF * pEtaMBChar + pBatt10ms * eOL - peakPowerTime10ms / pPOP_eta) * etaCurrent, SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                }

            }
            else if (SelectedChargerType == ChargerTypes.HPB)
            {
                if (!IsPsysEnabled) // if pSys param is false
                {
                    // Battery-only drops every AC term and also the AC peak path.
                    if (cur == Curves.BatteryOnly)
                    {
                        pl1 = Math.Max(Math.Min((pBatt_Sus * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, GetTargetPL1()), pDC_PL2fs);
                        pl2 = Math.Max(Math.Min((pBatt100s * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, SOCTargetPL2.Text.ToDouble()), pDC_PL2fs);
                        pl3 = pl2 + 2;
                        pl4 = Math.Max(Math.Min((pBatt10ms * eOL - peakPowerTime10ms / pPOP_eta) * etaCurrent, SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                    }
                    else
                    {
                        // For AC curves each limit is the lower of two paths, AC plus battery
                        // through the charger and the AC peak scaled by the peak derate factor,
                        // each reduced by sub-peak power over its efficiency; then the target caps
                        // and the floor applies.
                        pl1 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt_Sus * eOL * pEtaMBChar - pPOP_sub / pPOP_sub_eta) * eta_voltage, (((pACSourcePeak_max_X * pECap_SF_AC) - pPOP_sub / pPOP_sub_eta))*eta_voltage), GetTargetPL1()), pDC_PL2fs);
                        pl2 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt100s * eOL * pEtaMBChar - pPOP_sub / pPOP_sub_eta) * eta_voltage, (( pACSourcePeak_max_X * pECap_SF_AC) - pPOP_sub / pPOP_sub_eta)* eta_voltage ),
                            SOCTargetPL2.Text.ToDouble()), pDC_PL2fs);
                        pl3 = pl2 + 2;
                        pl4 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt10ms * eOL * pEtaMBChar - peakPowerTime10ms / pPOP_eta) * etaCurrent,
                        (pACSourcePeak_max_X * pECap_SF_AC - peakPowerTime10ms / pPOP_eta) * eta_voltage), SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                    }

                }
                else
                {
                    if (cur == Curves.BatteryOnly)
                    {
                        // Battery-only with Psys: battery power times EOL, capped by the Psys
                        // target recomputed inline from the PL targets.
                        pSysPl1 = Math.Max(Math.Min((pBatt_Sus * eOL), (GetTargetPL1() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl2 = Math.Max(Math.Min((pBatt100s * eOL), (SOCTargetPL2.Text.ToDouble() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl3 = pSysPl2 + 2;
                        pl4 = Math.Max(Math.Min((pBatt10ms * eOL - peakPowerTime10ms / pPOP_eta) * etaCurrent, SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                    }
                    else
                    {
                        // AC curves with Psys also cap by the peak path, AC peak times the peak
                        // derate factor.
                        pSysPl1 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt_Sus * eOL), pACSourcePeak_max_X * pECap_SF_AC), (GetTargetPL1() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl2 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt100s * eOL), pACSourcePeak_max_X * pECap_SF_AC), (SOCTargetPL2.Text.ToDouble() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl3 = pSysPl2 + 2;
                        pl4 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt10ms * eOL * pEtaMBChar - peakPowerTime10ms / pPOP_eta) * etaCurrent,
                        (pACSourcePeak_max_X * pECap_SF_AC - peakPowerTime10ms / pPOP_eta) * eta_voltage), SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                    }

                }
            }

            // Only chart generation records the result; table callers read the fields through
            // CreateRow right after the call.
            if (ChartCreation)
            {
                GenerateModelForChart(cur, acNom, acPeak, battValue, pBatt10ms, pBatt100s);
            }
        }

        /// <summary>
        /// Generates the list for Drawing the graph
        /// </summary>
        private void GenerateModelForChart(Curves curvetype, double acSourceNominalRating, double acSourcePeakPower, int batteryValue, double pMaxRange = 0, double pBSSRange = 0)
        {
            // The AC rating and the PMAX and PBSS values are stored multiplied by 1000 and the
            // battery value as is; limits keep two decimals in watts. PMaxPoint and PBSSPoint keep
            // the raw values, which DrawGraph uses as x positions.
            var generateModel = new GenerateConditionModel
            {
                BatteryOnlyOperator1 = ">=",
                BatteryOnlyCondition1 = (acSourceNominalRating * 1000).ToString(),
                BatteryOnlyOperator3 = ">=",
                BatteryOnlyArgument1 = Math.Round(acSourcePeakPower).ToString().ToInt(),
                BatteryOnlyCompartor2 = ">=",
                BatteryOnlyCondition2 = batteryValue,
                BatteryOnlyOperator2 = ">=",
                BatteryOnlyArgument2 = (pBSSRange * 1000).ToString().ToInt(),
                BatteryOnlyCompartor3 = ">=",
                BatteryOnlyArgument3 = (pMaxRange * 1000).ToString().ToInt(),
                PLCol1 = Math.Round(pl1, 2),
                PLCol2 = Math.Round(pl2, 2),
                PLCol3 = Math.Round(pl3, 2),
                PLCol4 = Math.Round(pl4, 2),
                PsysPLCol1 = Math.Round(pSysPl1, 2),
                PsysPLCol2 = Math.Round(pSysPl2, 2),
                PsysPLCol3 = Math.Round(pSysPl3, 2),
                CurveType = curvetype,
                PMaxPoint = pMaxRange,
                PBSSPoint = pBSSRange
            };

            _previewGraph.Add(generateModel);
        }

        private void DrawGraph()
        {
            int batteryval = 0;
            if (PreviewGraph.Count() > 0)
            {
                // Each of the four passes builds one dictionary keyed by curve type, with points
                // in generation order, and raises DrawChart with "L1" to "L4".
                var valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();

                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }
                    // Each point is (battery value, limit); a row with battery 50 and PLCol1 12.5
                    // adds (50, 12.5) to its curve, or its Psys PL1 when Psys is on.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>(batteryval, !IsPsysEnabled ? obj.PLCol1 : obj.PsysPLCol1));
                });

                // Each raise is skipped when no handler is subscribed.
                if (drawChart != null)
                {
                    drawChart("L1", valueList);
                }

                valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();
                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }

                    // For DBPTVER2, Convert.ToInt32 rounds the PBSS value to the nearest integer
                    // with ties to even, so 12.5 becomes 12.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>(SelectedFGType != FGTypes.DBPTVER2 ? batteryval : Convert.ToInt32(obj.PBSSPoint), !IsPsysEnabled ? obj.PLCol2 : obj.PsysPLCol2));
                });

                if (drawChart != null)
                {
                    drawChart("L2", valueList);
                }

                valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();
                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }

                    // L3 uses PMAX watts as x for DBPTVER2 and the battery value otherwise.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>(SelectedFGType != FGTypes.DBPTVER2 ? batteryval : Convert.ToInt32(obj.PMaxPoint), !IsPsysEnabled ? obj.PLCol3 : obj.PsysPLCol3));
                });
                if (drawChart != null)
                {
                    drawChart("L3", valueList);
                }

                valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();
                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }

                    // L4 uses the battery value only for NODBPT and PMAX watts otherwise. This
                    // matches XAxisL4, and L4 has no Psys variant.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>((SelectedFGType == FGTypes.NODBPT) ? batteryval : Convert.ToInt32(obj.PMaxPoint), obj.PLCol4));
                });

                if (drawChart != null)
                {
                    drawChart("L4", valueList);
                }
            }
        }

        /// <summary>
        /// Generates the table "Top Preview to know the PL values calculated
        /// </summary>
        private void GenerateTopPreviewTableForVerion2(ref List<Row> lstRow, ACSubItems acSubItem
            , ChargeItems maxStateOfChargeBatt, int pMax, int pMin
            , int pBSSMax, int pBSSMin)
        {
            // Battery inputs come from the row passed in, the highest battery row; with no row
            // they are all 0.
            int callModel_BattState = maxStateOfChargeBatt?.Column2.ToInt() ?? 0;
            // PBSS comes from the charge row for NODBPT and DBPTVER1. Other types use the pBSSMax
            // argument.
            int callModel_PBSS = (SelectedFGType == FGTypes.NODBPT || SelectedFGType == FGTypes.DBPTVER1) ? maxStateOfChargeBatt?.Column3.ToInt() ?? 0 : pBSSMax;
            // PMAX comes from Column4 only for NODBPT; every other type uses the pMax argument.
            int callModel_PMAX = SelectedFGType == FGTypes.NODBPT ? maxStateOfChargeBatt?.Column4.ToInt() ?? 0 : pMax;

            int callModel_BATT_CHARGING = maxStateOfChargeBatt?.Column1.ToInt() ?? 0;

            // Arguments map by position: PBSS to pBatt100s, PMAX to pBatt10ms, Column1 to
            // battValue and Column2 to pBatt_Sus. This first call refreshes TARGET_PSYSPL1 and
            // TARGET_PSYSPL2 for the SOC PL Target row.
            VersionOneCalculation(Curves.NONE, callModel_PBSS, callModel_PMAX, callModel_BATT_CHARGING, callModel_BattState, acSubItem);
            string heading = "SOC PL Target";
            CreateRow(ref lstRow, heading);
            // Each calculation is captured by CreateRow before the next call, because the next
            // call overwrites the shared limit fields.
            VersionOneCalculation(Curves.NominalAC, callModel_PBSS, callModel_PMAX, callModel_BATT_CHARGING, callModel_BattState, acSubItem);
            heading = "AC+Batt PL setting";
            CreateRow(ref lstRow, heading);
            VersionOneCalculation(Curves.SmallestAC, callModel_PBSS, callModel_PMAX, callModel_BATT_CHARGING, callModel_BattState, acSubItem);
            heading = "AC only PL setting";
            CreateRow(ref lstRow, heading);
            VersionOneCalculation(Curves.BatteryOnly, callModel_PBSS, callModel_PMAX, callModel_BATT_CHARGING, callModel_BattState, acSubItem);
            heading = "Batt only PL setting";
            CreateRow(ref lstRow, heading);
        }
        
        /// <summary>
        /// Generates the Table and Graph for Version 0.2
        /// </summary>
        private void GeneratePreviewTableForVersion02()
        {
            // Both VER02 math tables are rebuilt from scratch on each call.
            _mathFunctions.Clear();
            _upperMathFunctions.Clear();
            var strAcpiObject = objModel.ACPIObjectSelected;

            // Maps the ACPI selection text to the object that drives the tables: the ARTG texts to
            // ARTG, the AVOL/ACUR texts to ACUR, and any other text to ALL.
            ACPIObject acpiObject = (strAcpiObject == "ARTG" || strAcpiObject == "ARTG and AP01") ? ACPIObject.ARTG :
                (strAcpiObject == "AVOL, ACUR and AP01" || strAcpiObject == "AVOL and ACUR") ? ACPIObject.ACUR :
                (strAcpiObject == "AVOL, ACUR and AP01" || strAcpiObject == "AVOL and ACUR") ? ACPIObject.AVOL : ACPIObject.ALL;

            // ALL generates the ACUR, ARTG and DC sets together.
            if (acpiObject == ACPIObject.ARTG || acpiObject == ACPIObject.ACUR || acpiObject == ACPIObject.AVOL)
            {
                CalculateMathAssignment(acpiObject);
            }
            else
            {
                CalculateMathAssignment(ACPIObject.ALL);
            }

            // The fail-safe row goes last; the replacement loop in RemoveDuplicateMathAssignments
            // stops before the last row, so this row is never overwritten.
            this.AddFailSafeMode();
            this.RemoveDuplicateMathAssignments();

        }

        /// <summary>
        /// Create the Table for Version 0.2
        /// </summary>
        /// <param name="acpiObject"></param>
        private void CalculateMathAssignment(ACPIObject acpiObject)
        {
            ACSubItems acSubItem = ACSourceRow[0];
            double pNom = acSubItem.ACsourceNominalRating.Text.ToDouble();
            double pAVOL = acSubItem.SmallestAVOL.Text.ToDouble();
            double pACUR = acSubItem.SmallestACUR.Text.ToDouble();
            double pARTG = acSubItem.SmallestARTG.Text.ToDouble();

            // Every mode generates all four limits.
            var plAPG = new[] { PLType.L1, PLType.L2, PLType.L3, PLType.L4 };

            if (acpiObject == ACPIObject.ARTG)
            {
                // Each mode carries a first digit for its variable names, 1 for watts (ARTG), 2
                // for volts-amperes (ACUR/AVOL) and 0 for DC; the DC set is generated in every
                // case.
                this.GeneratePreviewTableForVersion02(acpiObject, plAPG, true, 1, AC_vs_DC_Modes.Watts);
                this.GeneratePreviewTableForVersion02(acpiObject, plAPG, false, 0, AC_vs_DC_Modes.DC);
            }
            else if (acpiObject == ACPIObject.ACUR || acpiObject == ACPIObject.AVOL)
            {
                this.GeneratePreviewTableForVersion02(acpiObject, plAPG, false, 2, AC_vs_DC_Modes.VoltsAmpere);
                this.GeneratePreviewTableForVersion02(acpiObject, plAPG, false, 0, AC_vs_DC_Modes.DC);
            }
            else
            {
                this.GeneratePreviewTableForVersion02(ACPIObject.ACUR, plAPG, false, 2, AC_vs_DC_Modes.VoltsAmpere);
                this.GeneratePreviewTableForVersion02(ACPIObject.ARTG, plAPG, true, 1, AC_vs_DC_Modes.Watts);
                this.GeneratePreviewTableForVersion02(acpiObject, plAPG, false, 0, AC_vs_DC_Modes.DC);
            }
        }
        #endregion

        #region Private Method
        private void GenerateUpperPreviewTable(PLType[] types, PowerBoss.Common.ACPIObject acpiObj, double firstDigit, bool DC_mode, double pmax_min, double pbss_min)
        {
            // Adds one condition row per charge row, highest battery first, for one mode. ARTG or
            // AVOL/ACUR thresholds are filled only outside DC mode, all thresholds ×1000, and each
            // limit cell names the math variable for this mode, PL number and row position.
            int count = 0;
            double currentBatCapacity = 0.0d;
            double pdws = 0.0d;
            foreach (ChargeItems item in _chargingRow.OrderByDescending(r => r.Column1.ToInt()))
            {
                // Gives the 1-based position of the row in the sorted order: 1, 2, … up to the
                // number of charge rows.
                count = _chargingRow.Count() > count ? count + 1 : 1;
                OutPutMathConditionalActionModel mathModel = new OutPutMathConditionalActionModel()
                {
                    ARTG = !DC_mode && acpiObj == PowerBoss.Common.ACPIObject.ARTG ? (ACSourceRow[0].SmallestARTG.Text.ToInt() * 1000).ToString() : "0",
                    Battery = item.Column1,
                    PMax_min = (pmax_min * 1000).ToString(),
                    PBSS_min = (pbss_min * 1000).ToString(),
                    AVOL = !DC_mode && acpiObj == PowerBoss.Common.ACPIObject.ACUR ? (ACSourceRow[0].SmallestAVOL.Text.ToInt() * 1000).ToString() : "0",
                    ACUR = !DC_mode && acpiObj == PowerBoss.Common.ACPIObject.ACUR ? (ACSourceRow[0].SmallestACUR.Text.ToInt() * 1000).ToString() : "0",
                    AP01 = "0",
                };
                foreach (PLType pLType in types)
                {
                    // Drops the leading letter of the enum name, so L3 gives 3.
                    var pltypeNumber = pLType.ToString().Remove(0, 1).ToInt();
                    var pCount = (pLType == PLType.L4 && pdws > pmax_min) ?
                    0 :
                    ((pLType == PLType.L2 || pLType == PLType.L3) && currentBatCapacity > pbss_min) ?
                    0 : count;
                    if (pLType == PLType.L1)
                    {
                        // Without Psys, first digit 2, L1 and the third row give "Math2013", the
                        // same name GetMathAssignment builds for that combination.
                        mathModel.PLType01 = String.Format(MathFormatter, firstDigit, pltypeNumber, pCount);
                    }
                    else if (pLType == PLType.L2)
                    {
                        mathModel.PLType02 = String.Format(MathFormatter, firstDigit, pltypeNumber, pCount);
                    }
                    else if (pLType == PLType.L3)
                    {
                        mathModel.PLType03 = String.Format(MathFormatter, firstDigit, pltypeNumber, pCount);
                    }
                    else if (pLType == PLType.L4)
                    {
                        mathModel.PLType04 = String.Format(MathFormatter, firstDigit, pltypeNumber, pCount);
                    }
                }
                _upperMathFunctions.Add(mathModel);
            }
        }

        private void GeneratePreviewTableForVersion02(PowerBoss.Common.ACPIObject acpiObject, PLType[] types, bool selectedACPower, double firstDigit, AC_vs_DC_Modes mode)
        {
            // Builds the upper table for the mode, then one math assignment per limit and charge
            // row (highest battery first), numbering rows from 1 again for each limit so names
            // line up with the upper table's positions.
            MathFunctionAssignment objMathAssignment = new MathFunctionAssignment();
            int count = 0;
            // PMAX and PBSS minimums come from Column1 of the first rows whose headings contain
            // those names, and are 0 without such rows.
            var pmax = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX")).Select(row => new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();
            var pbss = BatteryMainGrid.Where(row => row.Heading.Contains("PBSS")).Select(row => new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();
            var pmax_min = pmax != null ? pmax.min : 0;
            var pbss_min = pbss != null ? pbss.min : 0;
            bool DC_mode = mode == AC_vs_DC_Modes.DC;
            GenerateUpperPreviewTable(types, acpiObject, firstDigit, DC_mode, pmax_min, pbss_min);
            foreach (PLType pLType in types)
            {
                count = 0; //Reset count to 0 for every PLType
                foreach (ChargeItems objItems in _chargingRow.OrderByDescending(r => r.Column1.ToInt()))
                {
                    count++;
                    objMathAssignment = new MathFunctionAssignment()
                    {
                        ACPower = acpiObject == PowerBoss.Common.ACPIObject.ARTG ? PowerBoss.Common.ACPIObject.ARTG.ToString() : "0",
                        SelectedACPower = Convert.ToInt32(selectedACPower),
                        Mode = mode
                    };
                    // Both charger types fill the assignment through GetMathAssignment.
                    switch (SelectedChargerType)
                    {
                        case ChargerTypes.NVDC:
                        case ChargerTypes.HPB:
                            GetMathAssignment(ref objMathAssignment, ref count, objItems, pLType, firstDigit, pmax_min, pbss_min);
                            break;
                    }
                    _mathFunctions.Add(objMathAssignment);
                }
            }
        }

        private MathFunctionAssignment GetMathAssignment(ref MathFunctionAssignment mathAssignment, ref int BatteryIndex, ChargeItems chargeItem, PLType type, double firstDigit, double pmax_min = 0.0d, double pbss_min = 0.0d)
        {
            //by default ac source row is first one ,need to change if added 
            ACSubItems activeACRow = ACSourceRow[0];
            double currentBatCapacity = 0.0d;
            double pdws = 0.0d;
            // Nominal derate factor as a fraction, 0 when the text is empty.
            double VFReduction = ((activeACRow != null && activeACRow.VoltageDerateFactor.Text.Length > 0) ? (activeACRow.VoltageDerateFactor.Text.ToDouble() / 100) : 0);
            double VFReductionPeak = GetVoltageDerateFactorPeakPower(activeACRow);
            double ACsourceNominalRating = activeACRow != null ? activeACRow.ACsourceNominalRating.Text.ToDouble() : 0.0;
            GetACsourcePeakPower(activeACRow);
            double chargerEfficiency = ChargerEff.Text.ToDouble() / 100;
            double EOLDerate = EOLDerating.ToDouble() / 100;
            double CSPPPk = SubPeakPower.ToDouble();
            // Sub-peak and max-peak efficiencies stay in percent here, which is why M_ROP divides
            // 10000 by them: 80 gives 125.
            double CSPPEff = SubPeakPowerEff.ToDouble();
            double EffSPPT = EffTDC.Text.ToDouble() / 100;
            double EOLDefaultPF = (objModel.FailSafeModeSelected == "Default") ? GetTargetPL1() : (objModel.FailSafeModeSelected == "Custom") ? objModel.PowerFailSafe.ToDouble() : 0;
            double MPPPk = MaxPeakPower.ToDouble();
            double MPPEff = MaxPeakPowerEff.ToDouble();
            // The Iccmax efficiency also stays in percent; M_PL for L4 uses it directly.
            double EOLDIccMax = EffIccmax.Text.ToDouble();

            int BatteryMaxCapacity = chargeItem.Column2.ToInt();
            int SOC_Sustained_Power = chargeItem.Column3.ToInt();
            int PMax = chargeItem.Column4.ToInt();
            int BatteryName = chargeItem.Column1.ToInt();
            int pltypeNumber = type.ToString().Remove(0, 1).ToInt();
            var pCount = (type == PLType.L4 && pdws > pmax_min) ?
                0 :
                ((type == PLType.L2 || type == PLType.L3) && currentBatCapacity > pbss_min) ?
                0 : BatteryIndex;

            // MathVaribles holds the variable name that the matching upper-table cell refers to.
            mathAssignment.MathVaribles = String.Format(MathFormatter, firstDigit, pltypeNumber, pCount);
            mathAssignment.AC_PK_Percentage01 = 100.0;
            if (SelectedChargerType == ChargerTypes.NVDC)
            {
                // NVDC: AC modes get derate × charger efficiency as a percent, or the derate alone
                // with Psys except for L4; DC mode gets 0. Derate 0.9 and efficiency 0.9 give 81.
                mathAssignment.M_Pac01 = mathAssignment.Mode != AC_vs_DC_Modes.DC ? (!IsPsysEnabled || type == PLType.L4) ? (VFReduction * chargerEfficiency * 100) : (VFReduction * 100) : 0;
            }
            else
            {
                // HPB: watts mode uses the nominal derate, volts-amperes mode the peak derate, DC
                // mode 0.
                mathAssignment.M_Pac01 = mathAssignment.Mode == AC_vs_DC_Modes.Watts ? (VFReduction * 100) : mathAssignment.Mode == AC_vs_DC_Modes.VoltsAmpere ? VFReductionPeak * 100 : 0;
            }
            // Math.Round rounds ties to even, so 80.5 becomes 80.
            mathAssignment.M_Pac01 = Math.Round(mathAssignment.M_Pac01);
            // AP01 is named only for HPB while IsAP01Enable is false, that is when the ACPI
            // selection includes AP01; otherwise the percentage is a fixed "100".
            mathAssignment.AC_PK_Percentage02 = SelectedChargerType == ChargerTypes.HPB && !IsAP01Enable ? PowerBoss.Common.ACPIObject.AP01.ToString() : "100";
            mathAssignment.M_Pac02 = SelectedChargerType == ChargerTypes.HPB && mathAssignment.Mode != AC_vs_DC_Modes.DC ? (VFReductionPeak * 100) : 0;
            //In enumeration Yes =1 'No = 0
            mathAssignment.SelectedDCSusPower = ((SelectedFGType == FGTypes.DBPTVER2) && (type == PLType.L2 || type == PLType.L3)) ? Convert.ToInt32(true) : Convert.ToInt32(false);
            // DC max power is selected for L4 with either DBPT type.
            mathAssignment.SelectedDCMaxPower = ((SelectedFGType == FGTypes.DBPTVER2 || SelectedFGType == FGTypes.DBPTVER1) && type == PLType.L4) ? Convert.ToInt32(true) : Convert.ToInt32(false);
            mathAssignment.M_PSOC = 0;
            // Constant battery term as watts × EOL fraction × 10: L1 uses Column2; L2/L3 use
            // Column3 for NODBPT and DBPTVER1 and 0 for DBPTVER2; L4 uses Column4 only for NODBPT.
            // Column2 20 with EOL 0.8 gives 160.
            mathAssignment.C_PSOC = type == PLType.L1 ? BatteryMaxCapacity * EOLDerate * 10 : ((SelectedFGType == FGTypes.NODBPT || SelectedFGType == FGTypes.DBPTVER1) && (type == PLType.L2 || type == PLType.L3)) ? SOC_Sustained_Power * EOLDerate * 10 : (SelectedFGType == FGTypes.DBPTVER2 && (type == PLType.L2 || type == PLType.L3)) ? 0 : (SelectedFGType == FGTypes.NODBPT && type == PLType.L4) ? PMax * EOLDerate * 10 : 0;
            // Minimum selection is on only for HPB outside DC mode.
            mathAssignment.SelectedMin = (SelectedChargerType == ChargerTypes.NVDC) || (mathAssignment.Mode == AC_vs_DC_Modes.DC) ? Convert.ToInt32(false) : Convert.ToInt32(true);
            // 1 for NVDC and for HPB with Psys on L1–L3; otherwise the charger efficiency
            // fraction.
            mathAssignment.M_Bat01 = IsPsysEnabled && SelectedChargerType == ChargerTypes.HPB && type != PLType.L4 || SelectedChargerType == ChargerTypes.NVDC ? 1d : chargerEfficiency;
            mathAssignment.M_Bat02 = 0;
            // Sub-peak values for L1–L3 without Psys, max-peak values for L4, 0 for L1–L3 with
            // Psys; efficiency 80 gives 125 and a 5 W peak gives 5000.
            mathAssignment.M_ROP = (!IsPsysEnabled && type != PLType.L4) ? (10000 / CSPPEff) : type == PLType.L4 ? (10000 / MPPEff) : 0;
            mathAssignment.RopPower = (!IsPsysEnabled && type != PLType.L4) ? (CSPPPk * 1000) : type == PLType.L4 ? (MPPPk * 1000) : 0;
            // TDC efficiency as a percent for L1–L3 without Psys, the Iccmax percent for L4, and
            // 100 for L1–L3 with Psys.
            mathAssignment.M_PL = (!IsPsysEnabled && type != PLType.L4) ? (EffSPPT * 100) : type == PLType.L4 ? (EOLDIccMax) : 100;
            // Adds 2000 (2 W in milliwatts) for L3 only, matching PL3 = PL2 + 2.
            mathAssignment.C_PL = (type == PLType.L3) ? 2000 : 0;
            // L1 uses the PL1 target, L2 and L3 the PL2 target, L4 the PL4 target.
            double selectedPLtargets =
                type == PLType.L1 ? GetTargetPL1() :
                type == PLType.L2 || type == PLType.L3 ? SOCTargetPL2.Text.ToDouble() :
                SOCTargetPL4.Text.ToDouble();
            if (!IsPsysEnabled)
            {
                // Without Psys the target in milliwatts, plus 2000 for L3: a PL2 target of 25
                // gives 25000 for L2 and 27000 for L3.
                mathAssignment.PL_Max = type != PLType.L3 ? (selectedPLtargets * 1000) : (selectedPLtargets * 1000 + 2000);
            }
            else
            {
                mathAssignment.PL_Max = type != PLType.L3 ? Math.Round((((selectedPLtargets) / EffSPPT) + (((CSPPPk / CSPPEff / chargerEfficiency))) * 10000000)) : Math.Round((((selectedPLtargets) / EffSPPT) + (((CSPPPk / CSPPEff / chargerEfficiency))) * 10000000) + 2000);
            }
            // The fail-safe floor in milliwatts.
            mathAssignment.PL_Min = EOLDefaultPF * 1000;
            return mathAssignment;
        }

        private void AddFailSafeMode()
        {
            // Appends a catch-all row with every condition at 0 and each limit set to the
            // fail-safe power in milliwatts; "Custom" 10 gives "10000".
            double EOLDefaultPF = (objModel.FailSafeModeSelected == "Default") ? GetTargetPL1() : (objModel.FailSafeModeSelected == "Custom") ? objModel.PowerFailSafe.ToDouble() : 0;
            _upperMathFunctions.Add(new OutPutMathConditionalActionModel
            {
                ARTG = "0",
                Battery = "0",
                PMax_min = "0",
                PBSS_min = "0",
                AVOL = "0",
                ACUR = "0",
                AP01 = "0",
                PLType01 = (EOLDefaultPF * 1000).ToString(),
                PLType02 = (EOLDefaultPF * 1000).ToString(),
                PLType03 = (EOLDefaultPF * 1000).ToString(),
                PLType04 = (EOLDefaultPF * 1000).ToString()
            });
        }

        private void RemoveDuplicateMathAssignments()
        {
            // Groups assignments on every coefficient column but not on the variable name, keeping
            // the first of each group, so identical formulas appear once in PreviewMathTable.
            PreviewMathTable = new ObservableCollection<MathFunctionAssignment>(_mathFunctions.GroupBy(m => new
            {
                m.SelectedACPower,
                m.ACPower,
                m.AC_PK_Percentage01,
                m.M_Pac01,
                m.AC_PK_Percentage02,
                m.M_Pac02,
                m.SelectedDCSusPower,
                m.SelectedDCMaxPower,
                m.M_PSOC,
                m.C_PSOC,
                m.SelectedMin,
                m.M_Bat01,
                m.M_Bat02,
                m.M_ROP,
                m.RopPower,
                m.M_PL,
                m.C_PL,
                m.PL_Max,
                m.PL_Min
            }).Select(obj => obj.FirstOrDefault()).ToList());
            // Names are taken from _mathFunctions before grouping, so every generated name counts
            // as present.
            string[] addedMathArguments = _mathFunctions.Select(m => m.MathVaribles).ToArray();

            // A cell naming a variable that is not in that list takes the value of the row above;
            // the first row and the final fail-safe row are left as they are.
            for (int i = 0; i < _upperMathFunctions.Count - 1; i++)
            {
                if (!addedMathArguments.Contains(_upperMathFunctions[i].PLType01))
                {
                    if (i != 0 && i < _upperMathFunctions.Count)
                    {
                        _upperMathFunctions[i].PLType01 = _upperMathFunctions[i - 1].PLType01;
                    }
                }
                if (!addedMathArguments.Contains(_upperMathFunctions[i].PLType02))
                {
                    if (i != 0 && i < _upperMathFunctions.Count)
                    {
                        _upperMathFunctions[i].PLType02 = _upperMathFunctions[i - 1].PLType02;
                    }
                }
                if (!addedMathArguments.Contains(_upperMathFunctions[i].PLType03))
                {
                    if (i != 0 && i < _upperMathFunctions.Count)
                    {
                        _upperMathFunctions[i].PLType03 = _upperMathFunctions[i - 1].PLType03;
                    }
                }
                if (!addedMathArguments.Contains(_upperMathFunctions[i].PLType04))
                {
                    if (i != 0 && i < _upperMathFunctions.Count)
                    {
                        _upperMathFunctions[i].PLType04 = _upperMathFunctions[i - 1].PLType04;
                    }
                }
            }
            UpperPreviewMathTable = new ObservableCollection<OutPutMathConditionalActionModel>(_upperMathFunctions);
        }

        private void GenerateUpperOutPutTable()
        {
            // Numbers the upper rows from 1 and turns each threshold into its first run of digits;
            // the action cells carry the math variable names, with Psys names for L1–L3 when Psys
            // is on.
            UpperOutPutMathTable = new ObservableCollection<GenerateConditionModel>(_upperMathFunctions.Select((model, index) => new GenerateConditionModel
            {
                ID = index + 1,
                OutArgumentCond1 = ExtractIntOnly(model.ARTG),
                OutArgumentCond2 = ExtractIntOnly(model.AVOL),
                OutArgumentCond3 = ExtractIntOnly(model.ACUR),
                OutArgumentCond4 = ExtractIntOnly(model.AP01),
                OutArgumentCond5 = ExtractIntOnly(model.Battery),
                OutArgumentCond6 = ExtractIntOnly(model.PBSS_min),
                OutArgumentCond7 = ExtractIntOnly(model.PMax_min),
                Action1 = !IsPsysEnabled ? "PL1" : "PsysPL1",
                Value1 = model.PLType01,
                Action2 = !IsPsysEnabled ? "PL2" : "PsysPL2",
                Value2 = model.PLType02,
                Action3 = !IsPsysEnabled ? "PL3" : "PsysPL3",
                Value3 = model.PLType03,
                Action4 = "PL4",
                Value4 = model.PLType04,
                Action5 = "PL3TimeWindow",
                Value5 = model.ConditionModel.PL3TimeWindow,
                Action6 = "PL3DutyCycle",
                Value6 = model.ConditionModel.PL3DutyCycle
            }));
        }

        private int ExtractIntOnly(string input)
        {
            // Returns the first run of digits in the text, so "12.5" yields 12 and "-3" yields 3;
            // text without digits passes an empty string to ToInt.
            return Regex.Match(input, @"\d+").Value.ToInt();
        }

        private string PrepareDataforMathFunction()
        {
            // One header line, then one comma-separated line per entry of _mathFunctions,
            // including entries RemoveDuplicateMathAssignments folded together for display.
            StringBuilder sb = new StringBuilder();
            List<string> headers = new List<string>() { 
            "Variable",
            "SEL_AC_POWER",
            "AC_POWER",
            "AC_PK_PERCENTAGE_1",
            "M_Pac1",
            "AC_PK_PERCENTAGE_2",
            "M_Pac2",
            "SEL_DC_SUS_POWER",
            "SEL_DC_MAX_POWER",
            "M_PSOC",
            "C_PSOC",
            "SEL_MIN",
            "M_Bat1",
            "M_Bat2",
            "M_ROP",
            "ROP_POWER",
            "M_PL",
            "C_PL",
            "PL_Max",
            "PL_Min"
        };
            sb.Append(string.Join(",", headers)).Append(Environment.NewLine);
            foreach (var outputModel in _mathFunctions)
            {
                List<string> rows = new List<string>() { 
                outputModel.MathVaribles,
                outputModel.SelectedACPower.ToString(),
                outputModel.ACPower,
                outputModel.AC_PK_Percentage01.ToString(),//it's always 100
                outputModel.M_Pac01.ToString(),
                outputModel.AC_PK_Percentage02.ToString(),
                outputModel.M_Pac02.ToString(),
                outputModel.SelectedDCSusPower.ToString(),
                outputModel.SelectedDCMaxPower.ToString(),
                outputModel.M_PSOC.ToString(),
                outputModel.C_PSOC.ToString(),
                outputModel.SelectedMin.ToString(),
                outputModel.M_Bat01.ToString(),
                outputModel.M_Bat02.ToString(),
                outputModel.M_ROP.ToString(),
                outputModel.RopPower.ToString(),
                outputModel.M_PL.ToString(),
                outputModel.C_PL.ToString(),
                outputModel.PL_Max.ToString(),
                outputModel.PL_Min.ToString(),
            };
                sb.Append(string.Join(",", rows)).Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        private string PrepareDataForMathConditionOutPutTable()
        {
            // Each row lists seven conditions (ARTG, AVOL, ACUR, AP01, battery, PBSS, PMAX) as
            // name, comparator, argument and operator, then twelve "Null" cells for the three
            // remaining slots: 1 + 28 + 12 = 41 cells, matching the header.
            StringBuilder sb = new StringBuilder();
            int count = 1;

            string TrueCondition = "Null";
            List<string> headers = new List<string>() { "ID", "Condition1", "Comparator1", "Argument1", "Operator1",
                "Condition2", "Comparator2", "Argument2", "Operator2",
                "Condition3", "Comparator3", "Argument3", "Operator3",
                "Condition4", "Comparator4", "Argument4", "Operator4",
                "Condition5", "Comparator5", "Argument5", "Operator5",
                "Condition6", "Comparator6", "Argument6", "Operator6",
                "Condition7", "Comparator7", "Argument7", "Operator7",
                "Condition8", "Comparator8", "Argument8", "Operator8",
                "Condition9", "Comparator9", "Argument9", "Operator9",
                "Condition10", "Comparator10", "Argument10", "Operator10" };
            sb.Append(string.Join(",", headers)).Append(Environment.NewLine);


            List<string> outputRow = Enumerable.Empty<string>().ToList();
            foreach (var outputModel in _upperOutputMathFunctions)
            {
                var rows = new List<string>() {
                    (count++).ToString(), 
                    ARTGHeader, 
                    outputModel.OutComparator,
                    outputModel.OutArgumentCond1.ToString(),
                    outputModel.OutOperator, 
                    AVOLHeader, 
                    outputModel.OutComparator,
                    outputModel.OutArgumentCond2.ToString(), 
                    outputModel.OutOperator, 
                    ACURHeader, 
                    outputModel.OutComparator,
                    outputModel.OutArgumentCond3.ToString(), 
                    outputModel.OutOperator, 
                    AP01Header, 
                    outputModel.OutComparator,
                    outputModel.OutArgumentCond4.ToString(), 
                    outputModel.OutOperator,
                    PSOCHeader, 
                    outputModel.OutComparator,
                    outputModel.OutArgumentCond5.ToString(), 
                    outputModel.OutOperator,
                    PBSSHeader, 
                    outputModel.OutComparator,
                    outputModel.OutArgumentCond6.ToString(), 
                    outputModel.OutOperator,
                    PMAXHeader, 
                    outputModel.OutComparator,
                    outputModel.OutArgumentCond7.ToString(), 
                    outputModel.OutOperator,
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                    TrueCondition, 
                };
                outputRow = rows;
                // A hidden condition's four cells are cut out where its name first appears and
                // four "Null" cells are appended, so later groups shift left and the row stays 41
                // cells long; this depends on the header names differing from the comparator,
                // argument and operator texts.
                if (ARTGHeaderVisibility != System.Windows.Visibility.Visible)
                {
                    outputRow.RemoveRange(outputRow.IndexOf(ARTGHeader), 4);
                    outputRow.AddRange(new List<string> { TrueCondition, TrueCondition, TrueCondition, TrueCondition });
                }
                if (AVOLHeaderVisibility != System.Windows.Visibility.Visible)
                {
                    outputRow.RemoveRange(outputRow.IndexOf(AVOLHeader), 4);
                    outputRow.AddRange(new List<string> { TrueCondition, TrueCondition, TrueCondition, TrueCondition });
                }
                if (ACURHeaderVisibility != System.Windows.Visibility.Visible)
                {
                    outputRow.RemoveRange(outputRow.IndexOf(ACURHeader), 4);
                    outputRow.AddRange(new List<string> { TrueCondition, TrueCondition, TrueCondition, TrueCondition });
                }
                if (AP01HeaderVisibility != System.Windows.Visibility.Visible)
                {
                    outputRow.RemoveRange(outputRow.IndexOf(AP01Header), 4);
                    outputRow.AddRange(new List<string> { TrueCondition, TrueCondition, TrueCondition, TrueCondition });
                }
                if (PBSSHeaderVisibility != System.Windows.Visibility.Visible)
                {
                    outputRow.RemoveRange(outputRow.IndexOf(PBSSHeader), 4);
                    outputRow.AddRange(new List<string> { TrueCondition, TrueCondition, TrueCondition, TrueCondition });
                }
                if (PMAXHeaderVisibility != System.Windows.Visibility.Visible)
                {
                    outputRow.RemoveRange(outputRow.IndexOf(PMAXHeader), 4);
                    outputRow.AddRange(new List<string> { TrueCondition, TrueCondition, TrueCondition, TrueCondition });
                }
                sb.Append(string.Join(",", outputRow)).Append(Environment.NewLine);
            }
            return sb.ToString();
        }
        #endregion

        #region Properties

        private string PrepareDataforCondtionalTableVer02()
        {
            // Builds a comma-and-space table of the visible condition columns, always including
            // the battery column, with one line per upper math row.
            StringBuilder strCSV = new StringBuilder();
            List<string> strHeaderRow = new List<string>();
            if (ARTGHeaderVisibility == System.Windows.Visibility.Visible)
                strHeaderRow.Add("ARTG");

            if (AVOLHeaderVisibility == System.Windows.Visibility.Visible)
                strHeaderRow.Add("AVOL");

            if (ACURHeaderVisibility == System.Windows.Visibility.Visible)
                strHeaderRow.Add("ACUR");

            strHeaderRow.Add("BATTERY");

            if (PMAXHeaderVisibility == System.Windows.Visibility.Visible)
                strHeaderRow.Add("PMAX");

            if (PBSSHeaderVisibility == System.Windows.Visibility.Visible)
                strHeaderRow.Add("PBSS");

            strCSV.Append(string.Join(", ", strHeaderRow)).Append(Environment.NewLine);
            foreach (OutPutMathConditionalActionModel outputModel in _upperMathFunctions)
            {
                List<string> strRowItem = new List<string>();
                if (ARTGHeaderVisibility == System.Windows.Visibility.Visible)
                    strRowItem.Add(outputModel.ARTG);

                if (AVOLHeaderVisibility == System.Windows.Visibility.Visible)
                    strRowItem.Add(outputModel.AVOL);

                if (ACURHeaderVisibility == System.Windows.Visibility.Visible)
                    strRowItem.Add(outputModel.ACUR);

                strRowItem.Add(outputModel.Battery);

                if (PMAXHeaderVisibility == System.Windows.Visibility.Visible)
                    strRowItem.Add(outputModel.PMax_min);

                if (PBSSHeaderVisibility == System.Windows.Visibility.Visible)
                    strRowItem.Add(outputModel.PBSS_min);

                strCSV.Append(string.Join(", ", strRowItem)).Append(Environment.NewLine);
            }

            return strCSV.ToString();
        }
        private string PrepareDataforActionTableVer02()
        {
            // Action table with Psys names for the first three limits when Psys is on, then PL4
            // and the two PL3 window columns, one line per upper math row.
            StringBuilder strCSV = new StringBuilder();
            List<string> strHeaderRow = new List<string>();

            strHeaderRow = !IsPsysEnabled ?
                new List<string>() { "PL1", "PL2", "PL3" } :
                new List<string>() { "PsysPL1", "PsysPL2", "PsysPL3" };

            strHeaderRow.AddRange(new string[] { "PL4", "PL3 Time Window", "PL3 Duty Cycle" });
            strCSV.Append(string.Join(", ", strHeaderRow)).Append(Environment.NewLine);
            foreach (OutPutMathConditionalActionModel outputModel in _upperMathFunctions)
            {
                string[] strRowItems = { outputModel.PLType01, outputModel.PLType02, outputModel.PLType03, outputModel.PLType04, outputModel.ConditionModel.PL3TimeWindow.ToString(), outputModel.ConditionModel.PL3DutyCycle.ToString() };
                strCSV.Append(string.Join(", ", strRowItems)).Append(Environment.NewLine);
            }

            return strCSV.ToString();
        }
        /// <summary>
        /// gets or sets the status of the ARTGHeader property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public string ARTGHeader
        {
            // Condition names used by both exports; changing one changes the exported text and the
            // VER02 column lookup.
            get
            {
                return _artgHeader;
            }
            set
            {
                if (!_artgHeader.Equals(value))
                {
                    _artgHeader = value;
                    NotifyPropertyChanged("ARTGHeader");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the AP01Header property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public string AP01Header
        {
            get
            {
                return _ap01Header;
            }
            set
            {
                if (!_ap01Header.Equals(value))
                {
                    _ap01Header = value;
                    NotifyPropertyChanged("AP01Header");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the PSOCHeader property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public string PSOCHeader
        {
            get
            {
                return _psocHeader;
            }
            set
            {
                if (!_psocHeader.Equals(value))
                {
                    _psocHeader = value;
                    NotifyPropertyChanged("PSOCHeader");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the PBSSHeader property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public string PBSSHeader
        {
            get
            {
                return _pbssHeader;
            }
            set
            {
                if (!_pbssHeader.Equals(value))
                {
                    _pbssHeader = value;
                    NotifyPropertyChanged("PBSSHeader");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the PMAXHeader property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public string PMAXHeader
        {
            get
            {
                return _pmaxHeader;
            }
            set
            {
                if (!_pmaxHeader.Equals(value))
                {
                    _pmaxHeader = value;
                    NotifyPropertyChanged("PMAXHeader");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the AVOLHeader property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public string AVOLHeader
        {
            get
            {
                return _avolHeader;
            }
            set
            {
                if (!_avolHeader.Equals(value))
                {
                    _avolHeader = value;
                    NotifyPropertyChanged("AVOLHeader");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the ACURHeader property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public string ACURHeader
        {
            get
            {
                return _acurHeader;
            }
            set
            {
                if (!_acurHeader.Equals(value))
                {
                    _acurHeader = value;
                    NotifyPropertyChanged("ACURHeader");
                }
            }

        }





        /// <summary>
        /// gets or sets the status of the AP01HeaderVisibility property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public Visibility AP01HeaderVisibility
        {
            get
            {
                return _isAP01HeaderVisible;
            }
            // Set from IsAP01Enable; it also decides whether the VER02 export keeps the AP01
            // condition.
            set
            {
                if (_isAP01HeaderVisible != value)
                {
                    _isAP01HeaderVisible = value;
                    NotifyPropertyChanged("AP01HeaderVisibility");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the PBSSHeaderVisibility property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public Visibility PBSSHeaderVisibility
        {
            get
            {
                return _isPBSSHeaderVisible;
            }
            // Set by UpdateBatteryGridBasedOnFGType: PBSS is visible only for DBPTVER2, PMAX for
            // both DBPT types.
            set
            {
                if (_isPBSSHeaderVisible != value)
                {
                    _isPBSSHeaderVisible = value;
                    NotifyPropertyChanged("PBSSHeaderVisibility");
                }
            }

        }


        /// <summary>
        /// gets or sets the status of the PMAXHeaderVisibility property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public Visibility PMAXHeaderVisibility
        {
            get
            {
                return _isPMAXHeaderVisible;
            }
            set
            {
                if (_isPMAXHeaderVisible != value)
                {
                    _isPMAXHeaderVisible = value;
                    NotifyPropertyChanged("PMAXHeaderVisibility");
                }
            }

        }

        /// <summary>
        /// gets or sets the status of the ARTGHeaderVisibility property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public Visibility ARTGHeaderVisibility
        {
            get
            {
                return _isARTGHeaderVisible;
            }
            // Set by ACPISelectionChangedExecute from the ACPI selection text.
            set
            {
                if (_isARTGHeaderVisible != value)
                {
                    _isARTGHeaderVisible = value;
                    NotifyPropertyChanged("ARTGHeaderVisibility");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the AVOLHeaderVisibility property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public Visibility AVOLHeaderVisibility
        {
            get
            {
                return _isAVOLHeaderVisible;
            }
            set
            {
                if (_isAVOLHeaderVisible != value)
                {
                    _isAVOLHeaderVisible = value;
                    NotifyPropertyChanged("AVOLHeaderVisibility");
                }
            }

        }
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public Visibility ACURHeaderVisibility
        {
            get
            {
                return _isACURHeaderVisible;
            }
            set
            {
                if (_isACURHeaderVisible != value)
                {
                    _isACURHeaderVisible = value;
                    NotifyPropertyChanged("ACURHeaderVisibility");
                }
            }

        }
        /// <summary>
        /// gets or sets the status of the ButtonVisibility property
        /// </summary>
        [Intel.NORLAVEX.Common.Models.IgnoreChanges]
        public Visibility ButtonVisibility
        {
            get
            {
                return _isButtonvisible;
            }
            // Visible only for the version whose enum value is 0.
            set
            {
                if (_isButtonvisible != value)
                {
                    _isButtonvisible = value;
                    NotifyPropertyChanged("ButtonVisibility");
                }
            }

        }

        #endregion Properties

        private void GenerateTopPreviewTable()
        {
            // Rebuilds the four-row preview table (targets, AC only, battery only, AC+battery)
            // from the current inputs and hands it to PsysEnableChanged subscribers; almost every
            // edit handler calls this.
            List<Row> list = new List<Row>();
            string heading = string.Empty;
            // VER01 previews the AC source whose background is "Yellow", or null if none is.
            // Other versions always take the first AC source row, which throws when the list is
            // empty.
            ACSubItems ACsource = (SelectedPowerBossVersion == PowerBossVersion.VER01 ? ACSourceRow.FirstOrDefault(a => (a.BackgroundColor == "Yellow")) : ACSourceRow[0]);
            // The charge row with the highest Column1 value feeds the preview; with no charge rows
            // it is null and the calculations use the range arguments or 0.
            ChargeItems chargeModel = _chargingRow.OrderByDescending(obj => obj.Column1.ToInt()).FirstOrDefault();
            // The rows are matched on "PMAX" and "PBSS", so both the VER01 "... Range" and the VER02
            // "Smallest value in ..." headings are found; without such a row the value falls back to 0.
            double pMaxmAX = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.max ?? 0;
            double pbssMax = BatteryMainGrid.Where(row => row.Heading.Contains("PBSS")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.max ?? 0;
            if (SelectedPowerBossVersion == PowerBossVersion.VER01)
            {
                // This pass only refreshes TARGET_PSYSPL1 and TARGET_PSYSPL2, since CreateRow
                // writes targets instead of computed limits for the "SOC PL Target" heading.
                NewCalculation(BattType.NONE);
                heading = "SOC PL Target";
                CreateRow(ref list, heading);

                // AC only: without a charge row the battery terms come from the range arguments,
                // which are 0 here.
                NewCalculation(BattType.ACOnly, null, ACsource);
                heading = "AC only PL setting";
                CreateRow(ref list, heading);
                heading = "Batt only PL setting";
                // Battery-only and AC+battery pass the ranges each fuel-gauge type uses: none for
                // NODBPT, the PMAX value for DBPTVER1, PMAX and PBSS for DBPTVER2.
                switch (SelectedFGType)
                {
                    case FGTypes.NODBPT:
                        NewCalculation(BattType.BattOnly, chargeModel);
                        break;
                    case FGTypes.DBPTVER1:
                        NewCalculation(BattType.BattOnly, chargeModel, null, pMaxmAX);
                        break;
                    case FGTypes.DBPTVER2:
                        NewCalculation(BattType.BattOnly, chargeModel, null, pMaxmAX, pbssMax);
                        break;
                }

                CreateRow(ref list, heading);
                heading = "AC+Batt PL setting";
                switch (SelectedFGType)
                {
                    case FGTypes.NODBPT:
                        NewCalculation(BattType.ACBatt, chargeModel, ACsource);
                        break;
                    case FGTypes.DBPTVER1:
                        NewCalculation(BattType.ACBatt, chargeModel, ACsource, pMaxmAX);
                        break;
                    case FGTypes.DBPTVER2:
                        NewCalculation(BattType.ACBatt, chargeModel, ACsource, pMaxmAX, pbssMax);
                        break;
                }

                CreateRow(ref list, heading);
                // The same MainGrid instance gets a new Row list; subscribers receive it through
                // PsysEnableChanged rather than through a property notification.
                MainGrid.Row = list;
                psysEnableChanged?.Invoke(MainGrid);
            }
            else
            {
                // VER02 uses the first AC source and passes Column1 of the PMAX and PBSS rows as
                // the maximums and Column2 as the minimums.
                GenerateTopPreviewTableForVerion2(ref list, ACsource, chargeModel, Convert.ToInt32(pMaxmAX), Convert.ToInt32(BatteryMainGrid.Where(row => row.Heading.Contains("PMAX")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.min ?? 0), Convert.ToInt32(pbssMax), Convert.ToInt32(BatteryMainGrid.Where(row => row.Heading.Contains("PBSS")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.min ?? 0));
                MainGrid.Row = list;
                psysEnableChanged?.Invoke(MainGrid);
            }
        }


        private void CreateRow(ref List<Row> lstRow, string heading)
        {
            // Snapshots the shared limit fields with two decimals. The "SOC PL Target" heading
            // shows the targets instead: PL3 as PL2 + 2 capped by PL4, and Psys PL3 as the Psys
            // PL2 target + 2; PL2 25 with PL4 26 gives PL3 26.00.
            Row objRow = new Row();
            if (heading != "SOC PL Target")
            {
                objRow.Heading = heading;
                objRow.Col1 = pl1.ToString("F");
                objRow.Col2 = pl2.ToString("F");
                objRow.Col3 = pl3.ToString("F");
                objRow.Col4 = pl4.ToString("F");
                objRow.Col5 = pSysPl1.ToString("F");
                objRow.Col6 = pSysPl2.ToString("F");
                objRow.Col7 = pSysPl3.ToString("F");
            }
            else
            {
                objRow.Heading = heading;
                objRow.Col1 = GetTargetPL1().ToString("F");
                objRow.Col2 = SOCTargetPL2.Text.ToDouble().ToString("F");
                objRow.Col3 = Math.Min(SOCTargetPL2.Text.ToDouble() + 2, SOCTargetPL4.Text.ToDouble()).ToString("F");
                objRow.Col4 = SOCTargetPL4.Text.ToDouble().ToString("F");
                objRow.Col5 = TARGET_PSYSPL1.ToString("F");
                objRow.Col6 = TARGET_PSYSPL2.ToString("F");
                objRow.Col7 = (TARGET_PSYSPL2 + 2).ToString("F");
            }
            lstRow.Add(objRow);
        }

        private void GenerateTableForACBatt()
        {
            // Enumerates AC sources × charge rows and, for DBPT types, PMAX (and PBSS) values
            // stepped from Column1 down to Column2, recording one condition row per combination. A
            // PMAX range of 60 to 40 with step 10 gives rows at 60, 50 and 40; the step size must
            // be positive for the loops to end.
            if (ACSourceRow.Count > 0)
            {
                int iCharge = 0;

                var param1 = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault();
                var param2 = BatteryMainGrid.Where(row => row.Heading.Contains("PBSS Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault();
                double pMaxmax = param1?.max ?? 0;
                double pbssMax = param2?.max ?? 0;
                foreach (ACSubItems objACSource in ACSourceRow)
                {
                    double ac = objACSource.ACsourceNominalRating.Text.ToDouble();
                    // Peak power is recorded only for HPB, and the Psys check accepts both "Yes"
                    // and "No", so any other Psys text gives 0.
                    double peakPower = SelectedChargerType == ChargerTypes.HPB && (objModel.PsysEnabledSelected == "No" || objModel.PsysEnabledSelected == "Yes") ? objACSource.ACsourcePeakPower.Text.ToDouble() : 0;
                    foreach (ChargeItems objCharge in _chargingRow)
                    {
                        iCharge = objCharge.Column1.ToInt();
                        if (SelectedFGType == FGTypes.NODBPT)
                        {
                            NewCalculation(Common.BattType.ACBatt, objCharge, objACSource);
                            // Each GenerateModel call captures the limits NewCalculation just
                            // wrote, so the two calls must stay paired.
                            GenerateModel(ac, iCharge, peakPower);
                        }
                        else if (SelectedFGType == FGTypes.DBPTVER1)
                        {
                            pMaxmax = param1.max;

                            while (pMaxmax >= param1.min)
                            {
                                NewCalculation(Common.BattType.ACBatt, objCharge, objACSource, pMaxmax);
                                GenerateModel(ac, iCharge, peakPower, pMaxmax);
                                pMaxmax -= param1.stepsize;
                            }
                        }
                        else if (SelectedFGType == FGTypes.DBPTVER2)
                        {
                            pbssMax = param2.max;
                            while (pbssMax >= param2.min)
                            {
                                pMaxmax = param1.max;
                                // The PMAX loop restarts from its maximum for every PBSS step, so
                                // all pairs are covered.
                                while (pMaxmax >= param1.min)
                                {
                                    NewCalculation(Common.BattType.ACBatt, objCharge, objACSource, pMaxmax, pbssMax);
                                    GenerateModel(ac, iCharge, peakPower, pMaxmax, pbssMax);
                                    pMaxmax -= param1.stepsize;
                                }

                                pbssMax -= param2.stepsize;
                            }
                        }
                    }
                }
            }
        }

        private void GenerateTableForACOnly()
        {
            // One row per AC source with battery value 0; peak power is recorded only for HPB
            // without Psys.
            if (ACSourceRow.Count > 0)
            {
                foreach (ACSubItems objACSource in ACSourceRow)
                {
                    double ac = objACSource.ACsourceNominalRating.Text.ToDouble();
                    double peakPower = SelectedChargerType == ChargerTypes.HPB && !IsPsysEnabled ? objACSource.ACsourcePeakPower.Text.ToDouble() : 0;
                    NewCalculation(BattType.ACOnly, null, objACSource);
                    GenerateModel(ac, 0, peakPower);
                }
            }
        }

        private void GenerateTableForBattOnly()
        {
            // Battery-only rows carry AC rating 0. NODBPT uses each charge row directly, while the
            // DBPT types step the "PMAX Range" and "PBSS Range" rows as in GenerateTableForACBatt
            // and run only when at least one AC source exists.
            switch (SelectedFGType)
            {

                case FGTypes.NODBPT:
                    if (_chargingRow.Count > 0)
                    {
                        int iCnt;
                        for (iCnt = 0; iCnt < _chargingRow.Count; iCnt++)
                        {
                            NewCalculation(BattType.BattOnly, _chargingRow[iCnt]);
                            GenerateModel(0, _chargingRow[iCnt].Column1.ToInt(), 0);
                        }
                    }
                    break;


                case FGTypes.DBPTVER1:
                    if (ACSourceRow.Count > 0)
                    {
                        var param1 = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault();
                        double pMaxmax = param1.max;
                        int iCharge = 0;
                        foreach (ChargeItems objCharge in _chargingRow)
                        {
                            pMaxmax = param1.max;
                            iCharge = objCharge.Column1.ToInt();

                            while (pMaxmax >= param1.min)
                            {
                                NewCalculation(BattType.BattOnly, objCharge, null, pMaxmax);
                                GenerateModel(0, iCharge, 0, pMaxmax);
                                pMaxmax -= param1.stepsize;
                            }
                        }
                    }

                    break;

                case FGTypes.DBPTVER2:

                    if (ACSourceRow.Count > 0)
                    {
                        var param1 = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault();
                        var param2 = BatteryMainGrid.Where(row => row.Heading.Contains("PBSS Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault();
                        double pMaxmax = param1.max;
                        double pbssMax = param2.max;
                        int iCharge = 0;
                        foreach (ChargeItems objCharge in _chargingRow)
                        {
                            iCharge = objCharge.Column1.ToInt();
                            pbssMax = param2.max;
                            while (pbssMax >= param2.min)
                            {
                                pMaxmax = param1.max;
                                while (pMaxmax >= param1.min)
                                {
                                    NewCalculation(Common.BattType.BattOnly, objCharge, null, pMaxmax, pbssMax);
                                    GenerateModel(0, iCharge, 0, pMaxmax, pbssMax);
                                    pMaxmax -= param1.stepsize;
                                }
                                pbssMax -= param2.stepsize;
                            }
                        }
                    }
                    break;

            }

        }

        private void GenerateFailSafeRow()
        {
            // Adds the row with all conditions at 0 that carries the fail-safe limits set by
            // NewCalculation's FailSafe branch.
            NewCalculation(BattType.FailSafe);
            GenerateModel(0, 0, 0);
        }

        private void GenerateOutTable()
        {
            // The previous output is dropped before each rebuild. For versions other than VER01 it
            // stays empty.
            _gridOutTable.Clear();
            if (SelectedPowerBossVersion == PowerBossVersion.VER01)
            {

                // Generates the condition rows first when the condition step was not run.
                if (_gridACSource.Count == 0)
                    ConditionColumnExecute(null);

                if (!IsPsysEnabled)
                {
                    // Rows with equal limits and AC rating collapse to the last one generated;
                    // only rows with positive PL4 and either all PL1–PL3 or all Psys PL1–PL3
                    // positive are kept, sorted by AC rating descending and numbered from 1.
                    var t = _gridACSource.GroupBy(s => new { s.PLCol1, s.PLCol2, s.PLCol3, s.PLCol4, s.BatteryOnlyCondition1 }).Select(obj => obj.LastOrDefault())
                        .Where(r => ((r.PLCol1 > 0 && r.PLCol2 > 0 && r.PLCol3 > 0) || (r.PsysPLCol1 > 0 && r.PsysPLCol2 > 0 && r.PsysPLCol3 > 0)) && r.PLCol4 > 0).OrderByDescending(arg => arg.BatteryOnlyCondition1.ToInt());
                    ControlGridOutTableSource = new ObservableCollection<GenerateConditionModel>(t.Select(
                        (model, index) => new GenerateConditionModel
                        {
                            ID = index + 1,
                            OutArgumentCond1 = model.BatteryOnlyCondition1.ToInt(),
                            OutArgumentCond2 = model.BatteryOnlyArgument1,
                            OutArgumentCond3 = model.BatteryOnlyCondition2,
                            OutArgumentCond4 = model.BatteryOnlyArgument2,
                            OutArgumentCond5 = model.BatteryOnlyArgument3,
                            Action1 = !IsPsysEnabled ? "PL1" : "PsysPL1",
                            Value1 = !IsPsysEnabled ? model.PLCol1.ToString() : model.PsysPLCol1.ToString(),
                            Action2 = !IsPsysEnabled ? "PL2" : "PsysPL2",
                            Value2 = !IsPsysEnabled ? model.PLCol2.ToString() : model.PsysPLCol2.ToString(),
                            Action3 = !IsPsysEnabled ? "PL3" : "PsysPL3",
                            Value3 = !IsPsysEnabled ? model.PLCol3.ToString() : model.PsysPLCol3.ToString(),
                            Action4 = "PL4",
                            Value4 = model.PLCol4.ToString(),
                            Action5 = "PL3TimeWindow",
                            Value5 = model.PL3TimeWindow,
                            Action6 = "PL3DutyCycle",
                            Value6 = model.PL3DutyCycle
                        }).ToList());
                }
                else
                {
                    // The Psys branch groups on the Psys limits instead of PL1–PL3.
                    var t = _gridACSource.GroupBy(s => new { s.PsysPLCol1, s.PsysPLCol2, s.PsysPLCol3, s.PLCol4, s.BatteryOnlyCondition1 }).Select(obj => obj.LastOrDefault())
                        .Where(r => ((r.PLCol1 > 0 && r.PLCol2 > 0 && r.PLCol3 > 0) || (r.PsysPLCol1 > 0 && r.PsysPLCol2 > 0 && r.PsysPLCol3 > 0)) && r.PLCol4 > 0).OrderByDescending(arg => arg.BatteryOnlyCondition1.ToInt());
                    ControlGridOutTableSource = new ObservableCollection<GenerateConditionModel>(t.Select(
                        (model, index) => new GenerateConditionModel
                        {
                            ID = index + 1,
                            OutArgumentCond1 = model.BatteryOnlyCondition1.ToInt(),
                            OutArgumentCond2 = model.BatteryOnlyArgument1,
                            OutArgumentCond3 = model.BatteryOnlyCondition2,
                            OutArgumentCond4 = model.BatteryOnlyArgument2,
                            OutArgumentCond5 = model.BatteryOnlyArgument3,
                            Action1 = !IsPsysEnabled ? "PL1" : "PsysPL1",
                            Value1 = !IsPsysEnabled ? model.PLCol1.ToString() : model.PsysPLCol1.ToString(),
                            Action2 = !IsPsysEnabled ? "PL2" : "PsysPL2",
                            Value2 = !IsPsysEnabled ? model.PLCol2.ToString() : model.PsysPLCol2.ToString(),
                            Action3 = !IsPsysEnabled ? "PL3" : "PsysPL3",
                            Value3 = !IsPsysEnabled ? model.PLCol3.ToString() : model.PsysPLCol3.ToString(),
                            Action4 = "PL4",
                            Value4 = model.PLCol4.ToString(),
                            Action5 = "PL3TimeWindow",
                            Value5 = model.PL3TimeWindow,
                            Action6 = "PL3DutyCycle",
                            Value6 = model.PL3DutyCycle
                        }).ToList());
                }

                // The chained assignment sets all four visibilities from the output row count.
                OutTableVisiability = LabelVisibility = BtnRemoveVisability = DownLoadVisibility = _gridOutTable.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private string PrepareDataForConditionTable()
        {
            // Each output row becomes five conditions (ARTG with the AC rating, AP01, battery,
            // PBSS, PMAX) plus twenty "Null" cells: 1 + 20 + 20 = 41 cells, matching the header.
            StringBuilder stb = new StringBuilder();
            int srNo = 1;
            string nullString = "Null";
            List<string> headerRow = new List<string> { "ID","Condition1",
            "Comparator1",
            "Argument1",
            "Operator1",
            "Condition2",
            "Comparator2",
            "Argument2",
            "Operator2",
            "Condition3",
            "Comparator3",
            "Argument3",
            "Operator3",
            "Condition4",
            "Comparator4",
            "Argument4",
            "Operator4",
            "Condition5",
            "Comparator5",
            "Argument5",
            "Operator5",
            "Condition6",
            "Comparator6",
            "Argument6",
            "Operator6",
            "Condition7",
            "Comparator7",
            "Argument7",
            "Operator7",
            "Condition8",
            "Comparator8",
            "Argument8",
            "Operator8",
            "Condition9",
            "Comparator9",
            "Argument9",
            "Operator9",
            "Condition10",
            "Comparator10",
            "Argument10",
            "Operator10"
        };
            stb.Append(string.Join(",", headerRow)).Append(Environment.NewLine);
            List<string> modelRow = new List<string>();
            foreach (var model in _gridOutTable)
            {
                modelRow = new List<string>()
                {
                    (srNo++).ToString(),
                    ARTGHeader,
                    model.OutComparator,
                    model.OutArgumentCond1.ToString(),
                    model.OutOperator,
                    AP01Header,
                    model.OutComparator,
                    model.OutArgumentCond2.ToString(),
                    model.OutOperator,
                    PSOCHeader,
                    model.OutComparator,
                    model.OutArgumentCond3.ToString(),
                    model.OutOperator,
                    PBSSHeader,
                    model.OutComparator,
                    model.OutArgumentCond4.ToString(),
                    model.OutOperator,
                    PMAXHeader,
                    model.OutComparator,
                    model.OutArgumentCond5.ToString(),
                    model.OutOperator,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString
                };
                // Without AP01 its group at index 5 is removed and four "Null" cells are appended,
                // shifting later groups left by four.
                if (IsAP01Enable)
                {
                    modelRow.RemoveRange(5, 4);
                    modelRow.AddRange(new List<string>() { nullString, nullString, nullString, nullString });
                }

                // NODBPT drops both the PBSS and PMAX groups (eight cells) starting at index 13,
                // or at 9 when AP01 was already removed; DBPTVER1 drops only PBSS. The appended
                // "Null" cells keep the row at 41 cells.
                if (SelectedFGType == FGTypes.NODBPT)
                {
                    if (IsAP01Enable)
                        modelRow.RemoveRange(9, 8);
                    else
                        modelRow.RemoveRange(13, 8);
                    modelRow.AddRange(new List<string>()
                        {
                            nullString,
                            nullString,
                            nullString,
                            nullString,
                            nullString,
                            nullString,
                            nullString,
                            nullString
                        });

                }
                else if (SelectedFGType == FGTypes.DBPTVER1)
                {
                    if (IsAP01Enable)
                        modelRow.RemoveRange(9, 4);
                    else
                        modelRow.RemoveRange(13, 4);

                    modelRow.AddRange(new List<string>()
                        {
                            nullString,
                            nullString,
                            nullString,
                            nullString
                        });
                }
                stb.Append(string.Join(",", modelRow)).Append(Environment.NewLine);
            }
            return stb.ToString();
        }

        private string PrepareDataForActionTable()
        {
            // Six action and value pairs plus eight "Null" cells per row: 1 + 12 + 8 = 21 cells,
            // matching the header.
            StringBuilder stb = new StringBuilder();
            int srNo = 1;
            string nullString = "Null";
            List<string> headerRow = new List<string> { "ID",
            "Action1",
            "Value1",
            "Action2",
            "Value2",
            "Action3",
            "Value3",
            "Action4",
            "Value4",
            "Action5",
            "Value5",
            "Action6",
            "Value6",
            "Action7",
            "Value7",
            "Action8",
            "Value8",
            "Action9",
            "Value9",
            "Action10",
            "Value10"
        };
            stb.Append(string.Join(",", headerRow)).Append(Environment.NewLine);
            List<string> modelRow;
            // VER01 exports the generated out table. Other versions export _upperOutputMathFunctions.
            var rows = SelectedPowerBossVersion == PowerBossVersion.VER01 ? _gridOutTable : _upperOutputMathFunctions;
            foreach (var model in rows)
            {
                modelRow = new List<string>()
                {
                    (srNo++).ToString(),
                    model.Action1,
                    model.Value1.ToString(),
                    model.Action2,
                    model.Value2.ToString(),
                    model.Action3,
                    model.Value3.ToString(),
                    model.Action4,
                    model.Value4.ToString(),
                    model.Action5,
                    model.Value5.ToString(),
                    model.Action6,
                    model.Value6.ToString(),
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString,
                    nullString
                };
                stb.Append(string.Join(",", modelRow)).Append(Environment.NewLine);
            }
            return stb.ToString();

        }

        private void WriteToXls(string dataToWrite, string fileName)
        {
            // Writes the text to the folder of Filepath as name plus ".txt", creating or
            // overwriting the file; characters not allowed in file names become underscores, so
            // "A/B" becomes "A_B".
            string mFilePath;
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalidFileNameChar, '_');
            }
            var dirn = Path.GetDirectoryName(Filepath);
            mFilePath = string.Format("{0}.{1}", Path.Combine(dirn, fileName), "txt");
            using (var file = new FileStream(mFilePath, FileMode.Create, FileAccess.Write))
            {
                var FileSecurity = File.GetAccessControl(mFilePath, System.Security.AccessControl.AccessControlSections.Owner);
                file.SetAccessControl(FileSecurity);

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(dataToWrite);
                    streamWriter.Close();
                }
            }
        }

        private void GenerateModel(double acSourceNominalRating, int batteryValue, double ap01 = 0.0, double pMAX = 0.0, double pBSS = 0.0)
        {
            // Records the current limit fields as one condition row: AC rating and the PBSS and
            // PMAX values ×1000, the battery value as is, AP01 from the field NewCalculation
            // computed, and each limit rounded to milliwatts, so pl1 = 12.3456 gives PLCol1 12346.
            var row = new GenerateConditionModel
            {
                BatteryOnlyOperator1 = ">=",
                BatteryOnlyCondition1 = (acSourceNominalRating * 1000).ToString(),
                BatteryOnlyOperator3 = ">=",
                BatteryOnlyArgument1 = Math.Round(AP01).ToString().ToInt(),
                BatteryOnlyCompartor2 = ">=",
                BatteryOnlyCondition2 = batteryValue,
                BatteryOnlyOperator2 = ">=",
                BatteryOnlyArgument2 = (pBSS * 1000).ToString().ToInt(),
                BatteryOnlyCompartor3 = ">=",
                BatteryOnlyArgument3 = (pMAX * 1000).ToString().ToInt(),
                PLCol1 = Math.Round(pl1 * 1000),
                PLCol2 = Math.Round(pl2 * 1000),
                PLCol3 = Math.Round(pl3 * 1000),
                PLCol4 = Math.Round(pl4 * 1000),
                PsysPLCol1 = Math.Round(pSysPl1 * 1000),
                PsysPLCol2 = Math.Round(pSysPl2 * 1000),
                PsysPLCol3 = Math.Round(pSysPl3 * 1000)
            };

            _gridACSource.Add(row);
        }

        private void NewCalculation(BattType type, ChargeItems chargeItem = null, ACSubItems acSubItem = null, double pMAX = 0.0, double pBSS = 0.0)
        {
            // Computes VER01 limits into the shared fields for one battery type. Column2 feeds
            // PL1, Column3 (or pBSS) feeds PL2 and PL3, Column4 (or pMAX) feeds PL4, and AC terms
            // use the given source or 0. Without Psys each limit is also capped by the next higher
            // one, so pl1 ≤ pl2 ≤ pl3 ≤ pl4.
            double temp1 = 0.0, temp2 = 0.0, temp3 = 0.0;

            double column2 = chargeItem != null ? chargeItem.Column2.ToDouble() : 0.0;
            // Without a charge item, or for DBPTVER2, the battery term falls back to pBSS. Column4
            // is used only for NODBPT; otherwise pMAX is used.
            double column3 = chargeItem != null && (SelectedFGType != FGTypes.DBPTVER2) ? chargeItem.Column3.ToDouble() : pBSS;
            double column4 = chargeItem != null && (SelectedFGType == FGTypes.NODBPT) ? chargeItem.Column4.ToDouble() : pMAX;
            double ACsourceNominalRating = acSubItem != null ? acSubItem.ACsourceNominalRating.Text.ToDouble() : 0;
            double ACsourcePeakPower = GetACsourcePeakPower(acSubItem);
            double VoltageDerateFactor = acSubItem != null && acSubItem.VoltageDerateFactor.Text.Length > 0 ? acSubItem.VoltageDerateFactor.Text.ToDouble() / 100.0 : 0.0;
            double VoltageDerateFactorPeakPower = GetVoltageDerateFactorPeakPower(acSubItem);
            double ChargerEff = this.ChargerEff.Text.ToDouble() / 100.0;
            double EOLDerating = this.EOLDerating.ToDouble() / 100.0;
            double SubPeakPower = this.SubPeakPower.ToDouble();
            double MaxPeakPower = this.MaxPeakPower.ToDouble();
            double MaxPeakPowerEff = this.MaxPeakPowerEff.ToDouble() / 100.0;
            double SubPeakPowerEff = this.SubPeakPowerEff.ToDouble() / 100.0;
            double EffTDC = this.EffTDC.Text.ToDouble() / 100.0;
            double EffIccmax = this.EffIccmax.Text.ToDouble() / 100.0;

            // AP01 is the peak rating as a percent of the nominal one: peak 90 over nominal 65
            // gives about 138.46, and the next line recomputes the same peak from it. With nominal
            // 0 the double division gives NaN or infinity instead of throwing.
            AP01 = (ACsourcePeakPower / ACsourceNominalRating) * 100;
            ACsourcePeakPower = AP01 * ACsourceNominalRating / 100;

            // The Psys targets are refreshed on every call, including the FailSafe and NONE
            // passes.
            TARGET_PSYSPL1 = (GetTargetPL1() / EffTDC + SubPeakPower / SubPeakPowerEff) / ChargerEff;
            TARGET_PSYSPL2 = (SOCTargetPL2.Text.ToDouble() / EffTDC + SubPeakPower / SubPeakPowerEff) / ChargerEff;

            if (type == BattType.FailSafe)
            {
                if (!IsPsysEnabled)
                {
                    // Fail-safe without Psys: all four limits equal the fail-safe power, the PL1
                    // target for "Default", the entered value for "Custom", 0 otherwise.
                    pl1 = pl2 = pl3 = pl4 = objModel.FailSafeModeSelected == "Default" ? GetTargetPL1() : objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0.0;
                }
                else
                {
                    // With Psys the Psys limits take the Psys PL1 target for "Default", while PL4
                    // still uses the PL1 target.
                    pSysPl1 = pSysPl2 = pSysPl3 = objModel.FailSafeModeSelected == "Default" ? TARGET_PSYSPL1 : objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0.0;
                    pl4 = objModel.FailSafeModeSelected == "Default" ? GetTargetPL1() : objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0.0;
                }
            }
            else
            {
                if (SelectedChargerType == ChargerTypes.NVDC && !IsPsysEnabled)
                {
                    // NVDC without Psys, worked: AC 65, derate 0.9, charger 0.9, Column4 50, EOL
                    // 0.8, max peak 10 W at 0.8, Iccmax 0.9 give (52.65 + 40 − 12.5) × 0.9 =
                    // 72.135, then the PL4 target caps it.
                    pl4 = Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column4 * EOLDerating - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, SOCTargetPL4.Text.ToDouble());
                    pl2 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column3 * EOLDerating - SubPeakPower / SubPeakPowerEff) * EffTDC, SOCTargetPL2.Text.ToDouble()), pl4);
                    pl3 = Math.Min(pl2 + 2, pl4);
                    pl1 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column2 * EOLDerating - SubPeakPower / SubPeakPowerEff) * EffTDC, GetTargetPL1()), pl2);
                }
                else if (SelectedChargerType == ChargerTypes.NVDC && IsPsysEnabled)
                {
                    pl4 = Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column4 * EOLDerating - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, SOCTargetPL4.Text.ToDouble());
                    // NVDC with Psys: AC times derate plus battery times EOL, capped by the Psys
                    // target; Psys PL3 is Psys PL2 + 2.
                    pSysPl2 = Math.Min(ACsourceNominalRating * VoltageDerateFactor + column3 * EOLDerating, TARGET_PSYSPL2);
                    pSysPl3 = pSysPl2 + 2;
                    pSysPl1 = Math.Min(ACsourceNominalRating * VoltageDerateFactor + column2 * EOLDerating, TARGET_PSYSPL1);
                }
                else if (SelectedChargerType == ChargerTypes.HPB && !IsPsysEnabled)
                {
                    // For HPB the charger efficiency applies to the battery term, and without AC
                    // (nominal 0 or less) it is set to 1 so battery power counts in full.
                    ChargerEff = ACsourceNominalRating <= 0 ? 1 : ChargerEff;
                    // temp1 to temp3 cap the limits by the AC peak path; without AC they fall back
                    // to the targets, which cap the result anyway.
                    temp1 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - MaxPeakPower / MaxPeakPowerEff) * EffIccmax : this.SOCTargetPL4.Text.ToDouble();
                    temp2 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - SubPeakPower / SubPeakPowerEff) * EffTDC : SOCTargetPL2.Text.ToDouble();
                    temp3 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - SubPeakPower / SubPeakPowerEff) * EffTDC : GetTargetPL1();

                    pl4 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column4 * EOLDerating * ChargerEff - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, temp1), this.SOCTargetPL4.Text.ToDouble());
                    pl2 = Math.Min(Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column3 * EOLDerating * ChargerEff - SubPeakPower / SubPeakPowerEff) * EffTDC, temp2), SOCTargetPL2.Text.ToDouble()), pl4);
                    pl3 = Math.Min(pl2 + 2, pl4);
                    pl1 = Math.Min(Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column2 * EOLDerating * ChargerEff - SubPeakPower / SubPeakPowerEff) * EffTDC, temp3), GetTargetPL1()), pl2);
                }
                else if (SelectedChargerType == ChargerTypes.HPB && IsPsysEnabled)
                {
                    ChargerEff = ACsourceNominalRating <= 0 ? 1 : ChargerEff;
                    temp1 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - MaxPeakPower / MaxPeakPowerEff) * EffIccmax : this.SOCTargetPL4.Text.ToDouble();
                    // With Psys the peak cap is the AC peak times the peak derate, with no peak
                    // draw subtracted.
                    temp2 = ACsourceNominalRating > 0 ? ACsourcePeakPower * VoltageDerateFactorPeakPower : TARGET_PSYSPL1;
                    temp3 = ACsourceNominalRating > 0 ? ACsourcePeakPower * VoltageDerateFactorPeakPower : TARGET_PSYSPL2;

                    pl4 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column4 * EOLDerating * ChargerEff - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, temp1), this.SOCTargetPL4.Text.ToDouble());
                    pSysPl2 = Math.Min(Math.Min(ACsourceNominalRating * VoltageDerateFactor + column3 * EOLDerating, temp3), TARGET_PSYSPL2);
                    pSysPl3 = pSysPl2 + 2;
                    pSysPl1 = Math.Min(Math.Min(ACsourceNominalRating * VoltageDerateFactor + column2 * EOLDerating, temp2), TARGET_PSYSPL1);
                }
            }
        }

        private double GetTargetPL1()
        {
            // The two recommended settings use the TDP text as the PL1 target; any other setting
            // uses its own PL1 target text.
            if (_SOCPLDropDownSelected == "Recommended Default" || _SOCPLDropDownSelected == "Recommended Extreme")
                return SOCTDP.Text.ToDouble();
            else
                return SOCTargetPL1.Text.ToDouble();
        }

        private void OnACsourceRatingChange(object sender, EventArgs e)
        {
            // An edit made after loading marks the characterization as changed, so it can be saved.
            if (TrackingEnabled) HasChanges = true;
            // With IsAP01Enable the disabled peak fields show the nominal values as placeholders,
            // so they are refreshed from the edited row found through Tag.
            if (IsAP01Enable)
            {
                ViewModelBase args = new ViewModelBase();
                ACSubItems item = new ACSubItems();
                if (sender is ACsourceNominalRating)
                {
                    args = sender as ACsourceNominalRating;
                    item = args.Tag as ACSubItems;
                    if (item != null)
                        item.ACsourcePeakPower.TempText = item.ACsourceNominalRating.Text;
                }
                else if (sender is VoltageDerateFactor)
                {
                    args = sender as VoltageDerateFactor;
                    item = args.Tag as ACSubItems;
                    if (item != null)
                        item.VoltageDerateFactorPeakPower.TempText = item.VoltageDerateFactor.Text;
                }
            }

            // The preview is regenerated first, then the AC-source warning is checked against the
            // new values.
            GenerateTopPreviewTable();
            ACSourceWarning();
        }

        private void ACSourceWarning()
        {
            // Flags each AC source whose power after the max-peak draw cannot cover the TDP: NVDC
            // (AC × derate × charger efficiency − max peak / efficiency) × Iccmax efficiency, HPB
            // the same without charger efficiency. NVDC 30 W, 0.9, 0.9, 10 W at 0.8 and 0.9 give
            // 10.62, so TDP 15 flags it.
            double syspl1 = SOCTDP.Text.ToDouble();
            double ac_dc_v = 0, atten = 0;
            double chrg_eff = ChargerEff.Text.ToDouble() / 100.0;
            double mpp = MaxPeakPower.ToDouble();
            double mpp_eff = MaxPeakPowerEff.ToDouble() / 100.0;
            double icc_eff = (EffIccmax.Text.ToDouble() / 100.0);
            string warn = string.Empty;
            double calAcsourceCap = 0;

            foreach (var item in ACSourceRow)
            {
                ac_dc_v = item.ACsourceNominalRating.Text.ToDouble();
                atten = item.VoltageDerateFactor.Text.ToDouble() / 100.0;
                if (SelectedChargerType == ChargerTypes.NVDC)
                {
                    calAcsourceCap = (ac_dc_v * atten * chrg_eff - mpp / mpp_eff) * icc_eff;
                    if (syspl1 > calAcsourceCap)
                        warn = string.Join(",", new[] { item.Heading, warn });
                }
                else if (SelectedChargerType == ChargerTypes.HPB)
                {
                    calAcsourceCap = (ac_dc_v * atten - mpp / mpp_eff) * icc_eff;
                    if (syspl1 > calAcsourceCap)
                        warn = string.Join(",", new[] { item.Heading, warn });
                }
            }

            if (warn.Length > 0)
            {
                HasACSourceWarning = Visibility.Visible;
                ACSourceWarningText = $"{warn.Remove(warn.LastIndexOf(","), 1)} is not capable to boot the system without battery.";
            }
            else
            {
                HasACSourceWarning = Visibility.Collapsed;
                ACSourceWarningText = string.Empty;
            }
        }

        private void OnBatteryStateOfChargeChange(object sender, EventArgs e)
        {
            // An edit made after loading marks the characterization as changed, so it can be saved.
            if (TrackingEnabled) HasChanges = true;
            if (sender is ChargeItems)
            {
                ChargeItems item = sender as ChargeItems;
                // Charge rows refresh only when Column2 or Column3 has text; battery range rows
                // only when Column2 has text.
                if (item.Column2.Length > 0 || item.Column3.Length > 0)
                {
                    BatteryStateOfChargeWarning();
                    GenerateTopPreviewTable();
                }
            }
            else if (sender is BatteryRow)
            {
                if ((sender as BatteryRow).Column2.Length > 0)
                {
                    BatteryStateOfChargeWarning();
                    GenerateTopPreviewTable();
                }
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // An edit made after loading marks the characterization as changed, so it can be saved.
            if (TrackingEnabled) HasChanges = true;

            // Handles typing in the power-limit controls of every setting and in the AC, ROP and
            // charge grids wired to this overload.
            GenerateTopPreviewTable();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Subscribed to this class's own TextChanged event, so the sender is a property name
            // or null rather than a control.
            GenerateTopPreviewTable();
            if (sender is string)
            {
                if (((string)sender) == "EOLDerating")
                    BatteryStateOfChargeWarning();
            }
        }

        /// <summary>
        /// Batteries the state of charge warning.
        /// </summary>
        private void BatteryStateOfChargeWarning()
        {
            // Checks whether battery power alone can boot the system. Per charge row: peak
            // headroom (PMAX × EOL − max peak / efficiency) × Iccmax efficiency and sub-peak
            // headroom (Column2 × EOL − sub-peak / efficiency) × TDC efficiency; Column2 10, EOL
            // 0.8, 5 W at 0.8 and 0.9 give 1.575, so that row passes.
            double targetPpl1 = this.GetTargetPL1();
            double maxPeakPower = MaxPeakPower.ToDouble();
            double pmaxEfficiency = MaxPeakPowerEff.ToDouble() / 100;
            double powerConverter = EffIccmax.Text.ToDouble() / 100;
            double eol = EOLDerating.ToDouble() / 100;
            double subPeakPower = SubPeakPower.ToDouble();
            double psuEfficiency = SubPeakPowerEff.ToDouble() / 100;
            double powerdeliveryEfficiency = EffTDC.Text.ToDouble() / 100;
            string warningMessage = "The system is not capable to boot without AC source when battery {0} is less than or equal to {1}\n";
            string row1Battery = string.Empty;
            string row2Battery = string.Empty;
            string title = string.Empty;
            BatteryStateOfChargeWarningText = string.Empty;
            // VER01 reads the "PMAX Range" row, VER02 the relabelled "Smallest value in PMAX" row;
            // its second column is used as the PMAX value.
            string headerText = SelectedPowerBossVersion == PowerBossVersion.VER01 ? "PMAX Range" : "Smallest value in PMAX";
            var smallestPmax = BatteryMainGrid.Where(row => row.Heading.Contains(headerText))
                                 .Select(row =>
                                     new
                                     {
                                         PmaxFrom = row.Column1.ToDouble(),
                                         PmaxTo = row.Column2.ToDouble(),
                                         PackWatts = row.Column3.ToInt()
                                     }).FirstOrDefault();
            double maxWatts = smallestPmax != null ? smallestPmax.PmaxTo : 0;

            foreach (ChargeItems item in _chargingRow)
            {
                double batteryState = item.Column2.ToDouble();
                // Only the NODBPT fuel gauge type has pack watts (PMAX) per charge row; every other
                // type reuses the single PMAX value from the battery grid, which is 0 when no
                // matching row exists.
                double row = SelectedFGType == FGTypes.NODBPT ? item.Column4.ToDouble() : maxWatts;
                double maximumPower = ((row * eol) - (maxPeakPower / pmaxEfficiency)) * powerConverter;
                double subpeakPower = ((batteryState * eol) - (subPeakPower / psuEfficiency)) * powerdeliveryEfficiency;

                if (SelectedFGType == FGTypes.NODBPT)
                {
                    title = "state-of-charge";
                    // For NODBPT a row is flagged when either the peak headroom falls below the
                    // PL1 target or the sub-peak headroom goes negative.
                    if (maximumPower < targetPpl1 || subpeakPower < 0)
                    {
                        string messageToAdd = string.Format("{0}%", item.Column1);
                        // Row labels are prepended with a trailing comma, as in the AC warning,
                        // and the last comma is removed when the message is formatted.
                        row1Battery = string.Join(",", messageToAdd, row1Battery);
                    }
                }
                else if ((SelectedFGType == FGTypes.DBPTVER1 || SelectedFGType == FGTypes.DBPTVER2) && subpeakPower < 0)
                {
                    title = "state-of-charge";
                    string messageToAdd1 = string.Format("{0}%", item.Column1);
                    row1Battery = string.Join(",", messageToAdd1, row1Battery);
                }
            }

            // The DBPT types also check the single grid PMAX value once, against the PL1 target.
            if (SelectedFGType == FGTypes.DBPTVER1 || SelectedFGType == FGTypes.DBPTVER2)
            {
                double maximumPower = ((maxWatts * eol) - (maxPeakPower / pmaxEfficiency)) * powerConverter;
                if (maximumPower < targetPpl1)
                {
                    row2Battery = string.Format("{0}", maxWatts);
                }
            }

            HasBatteryWarning = row1Battery.Length > 0 || row2Battery.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

            if (row1Battery.Length > 0)
            {
                BatteryStateOfChargeWarningText = string.Format(warningMessage, title, row1Battery.Remove(row1Battery.LastIndexOf(","), 1));
            }
            if (row2Battery.Length > 0)
            {
                // The PMAX line is appended after any state-of-charge line.
                BatteryStateOfChargeWarningText += string.Format(warningMessage, "PMAX", row2Battery);
            }
        }

        /// <summary>
        /// Triggers the on text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void TriggerOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.textChanged != null)
            {
                this.textChanged(sender, e);
            }
        }

        /// <summary>
        /// Clears the collection of.
        /// </summary>
        private void ClearCollection()
        {
            // Empties every generated table in place, so bound views see the clears while each
            // collection keeps its identity.
            this._gridOutTable.Clear();
            this._gridACSource.Clear();
            this._previewGraph.Clear();
            this._mathFunctions.Clear();
            this._upperMathFunctions.Clear();
            this._upperOutputMathFunctions.Clear();
        }

        /// <summary>
        /// Previous the execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void PreviousExecute(object parameter)
        {
            // Going back from page 6 skips page 5 unless the input-list page was opened through
            // InpuListCommandHandlerExecute, mirroring NextExecute's jump from 4 to 6.
            if (!this.inputList && this.TabIndex == 6)
            {
                this.TabIndex -= 2;
            }
            else
            {
                this.TabIndex -= 1;
            }

            // Page 8 of VER02 hides the download button when stepping back to it.
            if (this.TabIndex == 8 && this.SelectedPowerBossVersion == PowerBossVersion.VER02)
            {
                this.DownLoadVisibility = Visibility.Collapsed;
            }

            // The input-list flag lasts only until the next step back.
            this.inputList = false;

            if (this.TabIndex == 0)
            {
                this.BtnpreVisability = "Collapsed";
            }

            this.BtnNextVisability = "Visible";
            this.BtnRunVisibility = "Collapsed";
            this.BtnRemoveVisability = Visibility.Collapsed;
        }

        /// <summary>
        /// Determines whether this instance [can execute previous] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute previous] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool PreviousCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can execute condition column] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute condition column] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool ConditionColumnCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Inpus the list command handler execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void InpuListCommandHandlerExecute(object parameter)
        {
            // Opens page 5 from page 4 and remembers that it was used, so PreviousExecute returns
            // through it.
            this.inputList = true;

            if (TabIndex == 4)
            {
                this.TabIndex += 1;
                this.BtnpreVisability = "Visible";
                this.BtnNextVisability = "Visible";
            }
        }

        /// <summary>
        /// Inpus the list command handler can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Bool type.</returns>
        private bool InpuListCommandHandlerCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command handler can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute run] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool RunCommandHandlerCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command handler execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void RunCommandHandlerExecute(object parameter)
        {
            try
            {
                // Only changes button states: Next is hidden and Previous shown.
                this.BtnNextVisability = "Collapsed";
                this.BtnpreVisability = "Visible";
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

          
        }
        /// <summary>
        /// Nexts the execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void NextExecute(object parameter)
        {
            // Leaving page 1 applies the SKU's default targets and drops old condition rows;
            // leaving page 3 rechecks the battery warning.
            if (TabIndex == 1)
            {
                UpdatePLValuesBasedOnSKU();

                this._gridACSource.Clear();
            }
            else if (TabIndex == 3)
            {
                BatteryStateOfChargeWarning();
            }

            // Page 4 jumps straight to 6, skipping the input-list page, and checks the AC sources.
            if (this.TabIndex == 4)
            {
                this.TabIndex += 2;
                this.ACSourceWarning();
            }
            else
            {
                this.TabIndex += 1;
            }

            // Page 7 shows the chart only for VER02 and fills it there, setting the axis titles
            // after the chart data.
            if (this.TabIndex == 7)
            {
                this.BtnNextVisability = "Visible";
                this.BtnRunVisibility = "Collapsed";
                this.BtnpreVisability = "Visible";
                this.ChartVisibility = this.SelectedPowerBossVersion == PowerBossVersion.VER02 ? Visibility.Visible : Visibility.Collapsed;

                if (this.SelectedPowerBossVersion == PowerBossVersion.VER02)
                {
                    GenerateGraph();
                    UpdateChartLabels();
                }
            }

            // Page 8: VER02 builds the math tables and keeps Next visible; VER01 offers Run and
            // hides Next.
            if (this.TabIndex == 8)
            {
                this.BtnNextVisability = this.SelectedPowerBossVersion == PowerBossVersion.VER02 ? "Visible" : "Collapsed";
                this.BtnRunVisibility = "Visible";
                this.BtnRemoveVisability = this.ControlGridOutTableSource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

                if (this.SelectedPowerBossVersion == PowerBossVersion.VER02)
                {
                    GeneratePreviewTableForVersion02();
                    this.LabelVisibility = Visibility.Visible;
                }
                
                this.DownLoadVisibility = Visibility.Collapsed;
            }

            // Page 9 is reached from page 8 only while Next is visible, which is VER02; Download
            // appears only when output rows exist.
            if (this.TabIndex == 9)
            {
                this.BtnNextVisability = "Collapsed";

                if (this.SelectedPowerBossVersion == PowerBossVersion.VER02)
                {
                    GenerateUpperOutPutTable();
                    this.DownLoadVisibility = this._upperOutputMathFunctions.Count() > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            this.BtnpreVisability = "Visible";

            // The PL and Psys boxes follow the Psys selection on every step forward.
            if (this.IsPsysEnabled)
            {
                this.PlVisibility = Visibility.Collapsed;
                this.PsysVisibility = Visibility.Visible;
            }
            else if (!this.IsPsysEnabled)
            {
                this.PlVisibility = Visibility.Visible;
                this.PsysVisibility = Visibility.Collapsed;
            }
        }

        private void UpdatePLValuesBasedOnSKU()
        {           
            // Maps each listed SKU to its TDP, PL1 target and the PL2/PL4 targets of the two
            // recommended settings; an unlisted SKU leaves the values untouched.
            if (this.objModel.SOCSKUSelected == "Y22 4W")
            {
                this.PLValuesBasedOnSku("4.5", "4.5", "15.0", "30.0", "15.0", "30.0");
            }
            else if (this.objModel.SOCSKUSelected == "U22 15W")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "25.0", "43.0", "29.0", "51.0");
            }
            else if (this.objModel.SOCSKUSelected == "U22 15W SR17")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "29.0", "43.0", "29.0", "51.0");
            }
            else if (this.objModel.SOCSKUSelected == "U42 15W")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "44.0", "71.0", "51.0", "71.0");
            }
            else if (this.objModel.SOCSKUSelected == "U23e_15W")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "33.0", "40.0", "43.0", "66.0");
            }
            else if (this.objModel.SOCSKUSelected == "U23e_28W")
            {
                this.PLValuesBasedOnSku("28.0", "28.0", "38.0", "46.0", "56.0", "86.0");
            }
            else if (this.objModel.SOCSKUSelected == "H42_45W")
            {
                this.PLValuesBasedOnSku("45.0", "45.0", "60.0", "86.0", "63.0", "90.0");
            }
            else if (this.objModel.SOCSKUSelected == "H44e_45W")
            {
                this.PLValuesBasedOnSku("45.0", "45.0", "60.0", "87.0", "115.0", "183.0");
            }
            else if (this.objModel.SOCSKUSelected == "H44e_65W")
            {
                this.PLValuesBasedOnSku("65.0", "65.0", "82.0", "118.0", "115.0", "183.0");
            }
            else if (this.objModel.SOCSKUSelected == "H22_35W")
            {
                this.PLValuesBasedOnSku("35.0", "35.0", "60.0", "76.0", "63.0", "80.0");
            }
            else if (this.objModel.SOCSKUSelected == "H44e_35W")
            {
                this.PLValuesBasedOnSku("35.0", "35.0", "44.0", "", "96.0", "135.0");
            }
            else if (this.objModel.SOCSKUSelected == "S22/21_35W")
            {
                this.PLValuesBasedOnSku("35.0", "35.0", "55.0", "72.0", "51.0", "0.0");
            }
            else if (this.objModel.SOCSKUSelected == "S42_65W")
            {
                this.PLValuesBasedOnSku("47.0", "47.0", "59.0", "74.0", "54.0", "0.0");
            }
            else if (this.objModel.SOCSKUSelected == "S42_35W")
            {
                this.PLValuesBasedOnSku("35.0", "35.0", "55.0", "76.0", "65.0", "90.0");
            }
            else if (this.objModel.SOCSKUSelected == "S42_91W")
            {
                this.PLValuesBasedOnSku("91.0", "91.0", "113.0", "140.0", "113.0", "151.0");
            }
        }

        private void PLValuesBasedOnSku(string socTDP, string socTargetPL1, string defaultSocTargetPL2, string defaultSocTargetPL4, string extremeSocTargetPL2, string extremeSocTargetPL4)
        {
            // TDP and PL1 target are always written into the current setting's controls; PL2 and
            // PL4 only for the two recommended settings, so a custom setting keeps its own.
            SOCTDP.Text = socTDP;
            SOCTargetPL1.Text = socTargetPL1;

            if (this._SOCPLDropDownSelected == "Recommended Default")
            {
                SOCTargetPL2.Text = defaultSocTargetPL2;
                SOCTargetPL4.Text = defaultSocTargetPL4;
            }
            else if (this._SOCPLDropDownSelected == "Recommended Extreme")
            {
                SOCTargetPL2.Text = extremeSocTargetPL2;
                SOCTargetPL4.Text = extremeSocTargetPL4;
            }

            // Regenerates the preview once all target texts are written.
            this.GenerateTopPreviewTable();
        }

        /// <summary>
        /// Determines whether this instance [can execute next] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute next] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool NextCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Selects the execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void SelectExecute(object parameter)
        {
            // Selects the clicked AC source; VER01 repaints it Yellow, which is how
            // GenerateTopPreviewTable finds it.
            int index = this.ACSourceRow.IndexOf(parameter as ACSubItems);

            if (index > -1 && index < this.ACSourceRow.Count)
            {
                ACSubItems item = parameter as ACSubItems;

                if (item != null)
                {
                    this.PLSettingSelection = item.Heading;

                    if (this.SelectedPowerBossVersion == PowerBossVersion.VER01)
                    {
                        this.Test(this.ACSourceRow, item.Heading);
                    }
                }
            }

            // Regenerates the preview even when the parameter is not a listed row.
            this.GenerateTopPreviewTable();
        }

        /// <summary>
        /// Selects the can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute select] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool SelectCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Removes the AC execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void RemoveACExecute(object parameter)
        {
            // Removes the source and its heading; when the selected row is removed, VER01 previews
            // have no AC source until another one is selected.
            int index = this.ACSourceRow.IndexOf(parameter as ACSubItems);

            if (index > -1 && index < this.ACSourceRow.Count)
            {
                ACSubItems item = parameter as ACSubItems;

                if (item != null)
                {
                    this.PLSetting.Remove(item.Heading);
                }

                this.ACSourceRow.RemoveAt(index);
            }

            // The AC warning is rechecked without the removed source.
            this.ACSourceWarning();
        }

        /// <summary>
        /// Determines whether this instance [can execute remove ac] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns> True if conditions satisfied otherwise False</returns> 
        private bool RemoveACCanExecute(object parameter)
        {
            return true;
        }      

        private void AddACExecute(object parameter)
        {
            dynamic _acSubItems;
            bool PLSettingSelectionFlag = false;
            
            // Copies from the first existing row, or from the first XML source when the grid is
            // empty, which also selects the new row.
            if (ACSourceRow.Count > 0)
            {
                _acSubItems = this.ACSourceRow;
            }
            else
            {
                _acSubItems = this.deserializedXML.Page.ACSource.ACSubItems;
                PLSettingSelectionFlag = true;
            }


            // The number is the last row heading's final character plus one, so "AC Source 3"
            // gives "AC Source 4"; that character must be a digit for Convert.ToInt32.
            string index = this.ACSourceRow.Count > 0 ? this.ACSourceRow[this.ACSourceRow.Count - 1].Heading.Substring(this.ACSourceRow[this.ACSourceRow.Count - 1].Heading.Length - 1, 1) : "0";

            foreach (dynamic subItem in _acSubItems)
            {
                Model.ACSubItems acComp = new Model.ACSubItems();
                acComp.Heading = "AC Source " + (Convert.ToInt32(index) + 1);
                Model.ACsourceNominalRating nominalRating = new Model.ACsourceNominalRating() { DisplayText = subItem.ACsourceNominalRating.DisplayText, Text = subItem.ACsourceNominalRating.Text };
                Model.ACsourcePeakPower peakPower = new Model.ACsourcePeakPower() { DisplayText = subItem.ACsourcePeakPower.DisplayText, Text = subItem.ACsourcePeakPower.Text, IsEnabled = !IsAP01Enable };
                Model.VoltageDerateFactor derateFactor = new Model.VoltageDerateFactor() { DisplayText = subItem.VoltageDerateFactor.DisplayText, Text = subItem.VoltageDerateFactor.Text };
                Model.VoltageDerateFactorPeakPower derateFactorPeakPower = new Model.VoltageDerateFactorPeakPower() { DisplayText = subItem.VoltageDerateFactorPeakPower.DisplayText, Text = subItem.VoltageDerateFactorPeakPower.Text, IsEnabled = !IsAP01Enable };

                Model.ACSubItems acSubItem = acComp;
                acSubItem.ACsourceNominalRating = nominalRating;
                acSubItem.ACsourcePeakPower = peakPower;
                acSubItem.VoltageDerateFactor = derateFactor;
                acSubItem.VoltageDerateFactorPeakPower = derateFactorPeakPower;
                Model.SmallestARTG sARTG = new Model.SmallestARTG() { DisplayText = subItem.SmallestARTG.DisplayText, Text = subItem.SmallestARTG.Text, IsVisible = ACPIObjectVisibility };
                acSubItem.SmallestARTG = sARTG;
                Model.SmallestAVOL sAVOL = new Model.SmallestAVOL() { DisplayText = subItem.SmallestAVOL.DisplayText, Text = subItem.SmallestAVOL.Text, IsVisible = ACPIObjectVisibility };
                acSubItem.SmallestAVOL = sAVOL;
                Model.SmallestACUR sACUR = new Model.SmallestACUR() { DisplayText = subItem.SmallestACUR.DisplayText, Text = subItem.SmallestACUR.Text, IsVisible = ACPIObjectVisibility };
                acSubItem.SmallestACUR = sACUR;
                ACSourceRow.Add(acComp);
                this.PLSetting.Add(acComp.Heading);
                if (PLSettingSelectionFlag)
                {
                    this.PLSettingSelection = acComp.Heading;
                }
                nominalRating.DataGridTextColumnChanged += OnACsourceRatingChange;
                nominalRating.Tag = acComp;
                peakPower.DataGridTextColumnChanged += OnACsourceRatingChange;
                derateFactor.DataGridTextColumnChanged += OnACsourceRatingChange;
                derateFactor.Tag = acComp;
                derateFactorPeakPower.DataGridTextColumnChanged += OnACsourceRatingChange;
                // The break limits the loop to the first item, so exactly one source is added per
                // call.
                break;
            }
            ACSourceWarning();
        }

        #region public delegate
        /// <summary>
        /// Raised through the field acpiPropertyChanged when the selected power objects change, so listeners can
        /// refresh what depends on them.
        /// </summary>
        public delegate void ACPIObjectChangedHandler();

        /// <summary>
        /// Receives a chart name and, per curve, its (x, limit) points in generation order.
        /// </summary>
        public delegate void ChartToDrawHandler(string type, Dictionary<Curves, List<KeyValuePair<int, double>>> valuelist);

        /// <summary>
        /// Receives the preview table after its rows are replaced.
        /// </summary>
        public delegate void PsysEnableChangeEventHandler(MainGrid mainGrid);

        /// <summary>
        /// Receives the table to resize ("PREVIEW", "OUTPUT" or empty) and the selected version.
        /// </summary>
        public delegate void ResizeConditionActionTableLabelHandler(string TableName, PowerBossVersion PTDSVersion);
        #endregion delegate

        #region Add Remove Section Handling
        private bool AddACCanExecute(object parameter)
        {
            return true;
        }

        private void AddExecute(object parameter)
        {
            // Adds an empty ROP row wired to the grid handler and syncs the ROP model with the
            // grid and the current peak values.
            Model.Row newRow = new Model.Row();
            newRow.Col1 = "";
            newRow.Col2 = "";
            newRow.Col3 = "";
            newRow.Col4 = "";
            newRow.DataGridTextColumnChanged += ModelItem_DataGridTextColumnChanged;
            Row.Add(newRow);
            // Copies the rows into a list, so later grid changes reach _rop only through these
            // resyncs.
            _rop.Row = Row.ToList();
            _rop.SubPeakPower = SubPeakPower;
            _rop.MaxPeakPower = MaxPeakPower;
            _rop.SubPeakPowerEff = SubPeakPowerEff;
            _rop.MaxPeakPowerEff = MaxPeakPowerEff;
        }

        private bool AddCanExecute(object parameter)
        {
            return true;
        }

        private void Execute(object parameter)
        {
            // Removes an ROP row and resyncs the ROP model; totals are recomputed even when the
            // parameter is not a listed row.
            int index = Row.IndexOf(parameter as Model.Row);
            if (index > -1 && index < Row.Count)
            {
                Row.RemoveAt(index);
                _rop.Row = Row.ToList();
                _rop.SubPeakPower = SubPeakPower;
                _rop.MaxPeakPower = MaxPeakPower;
                _rop.SubPeakPowerEff = SubPeakPowerEff;
                _rop.MaxPeakPowerEff = MaxPeakPowerEff;
            }
            ColumnTotal();
        }

        private bool CanExecute(object parameter)
        {
            return true;
        }

        private void SOCPLSelectionChangedExecute(object parameter)
        {
            UpdatePLValuesBasedOnSKU();
        }

        private bool SOCPLSelectionChangedCanExecute(object parameter)
        {
            return true;
        }

        private void FGTypeSelectionChangedExecute(object parameter)
        {
            // Order matters: column visibilities first, then the grid rebuild (which also clears
            // tables and refreshes the preview), then the warning, which reads the rebuilt grid.
            UpdateBatteryGridBasedOnFGType();
            UpdatePowerOnFGTypeChanged();
            BatteryStateOfChargeWarning();
        }

        private void PBVersionSelectionChangedExecute(object parameter)
        {
            // Rebuilds the grids and visibilities for the new version before the AC rows are
            // adjusted; this needs at least one AC source.
            UpdatePowerOnFGTypeChanged();
            UpdatePropertiesOnLoad();
            if (SelectedPowerBossVersion == PowerBossVersion.VER02)
            {
                // VER02 uses a single source renamed "AC Source" and unselected; a second source
                // is removed.
                ACSourceRow[0].Heading = "AC Source";
                ACSourceRow[0].BackgroundColor = "White";
                if (ACSourceRow.Count > 1)
                {
                    RemoveACExecute(ACSourceRow[1]);
                }
            }
            else if (SelectedPowerBossVersion == PowerBossVersion.VER01)
            {
                // VER01 reloads the sources from the XML.
                RebindACSource();
            }
        }
        #endregion

        #region Commands For DropDown Selection Changed
        private void ACPISelectionChangedExecute(object parameter)
        {
            string selectedObjects = objModel.ACPIObjectSelected;
            // Selecting AP01 turns IsAP01Enable off, which makes the peak fields editable and
            // shows the AP01 header.
            IsAP01Enable = !selectedObjects.Contains(ACPIObject.AP01.ToString());
            ARTGHeaderVisibility = selectedObjects.Contains(ACPIObject.ARTG.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            ACURHeaderVisibility = selectedObjects.Contains(ACPIObject.ACUR.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            AVOLHeaderVisibility = selectedObjects.Contains(ACPIObject.AVOL.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            // Listeners are notified after all header visibilities are set.
            if (acpiPropertyChanged != null)
            {
                acpiPropertyChanged();
            }
        }

        private void FailSafeModeSelectionChangedExecute(object parameter)
        {
            // "Default" disables the custom value and stores "NA" in the model; any other mode
            // re-enables it with the value from the loaded XML, replacing a value typed earlier.
            if (objModel.FailSafeModeSelected == "Default")
            {
                PowerFailModeEnabled = false;
                objModel.PowerFailSafe = "NA";
                return;
            }
            PowerFailModeEnabled = true;
            objModel.PowerFailSafe = deserializedXML.Page.PowerFailSafe;
        }

        /// <summary>
        /// Column rules per fuel-gauge type: NODBPT hides PMAX and PBSS, DBPTVER1 shows PMAX only,
        /// DBPTVER2 shows both.
        /// </summary>
        private void UpdateBatteryGridBasedOnFGType()
        {
            // NODBPT shows both charge-grid column sets, DBPTVER1 only the second, DBPTVER2
            // neither.
            if (SelectedFGType == FGTypes.NODBPT)
            {
                DBPTVer1 = Visibility.Visible;
                DBPTVer2 = Visibility.Visible;
                PMAXHeaderVisibility = Visibility.Collapsed;
                PBSSHeaderVisibility = Visibility.Collapsed;
            }
            else if (SelectedFGType == FGTypes.DBPTVER1)
            {
                DBPTVer1 = Visibility.Collapsed;
                DBPTVer2 = Visibility.Visible;
                PBSSHeaderVisibility = Visibility.Collapsed;
                PMAXHeaderVisibility = Visibility.Visible;
            }
            else if (SelectedFGType == FGTypes.DBPTVER2)
            {
                DBPTVer1 = Visibility.Collapsed;
                DBPTVer2 = Visibility.Collapsed;
                PMAXHeaderVisibility = Visibility.Visible;
                PBSSHeaderVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Rebuilds the battery grid from OriginalBatteryMainGrid with new row objects, so edits
        /// never reach the originals; NODBPT leaves the grid as it is but hides it.
        /// </summary>
        private void UpdatePowerOnFGTypeChanged()
        {
            List<Model.BatteryRow> batteryRows = new List<Model.BatteryRow>();
            BatteryDataGridVisibilty = SelectedFGType == FGTypes.NODBPT ? Visibility.Collapsed : Visibility.Visible;
            if (SelectedFGType == FGTypes.DBPTVER1)
            {
                foreach (Model.BatteryRow item in OriginalBatteryMainGrid.Where(r => r.Heading.Contains("PMAX Range")).ToList())
                {
                    Model.BatteryRow batteryRow = new Model.BatteryRow();
                    // VER02 shows the PMAX range under "Smallest value in PMAX", which DataMapping
                    // maps back to the PMAX range when saving.
                    batteryRow.Heading = SelectedPowerBossVersion == PowerBossVersion.VER02 ? "Smallest value in PMAX" : item.Heading.ToString();
                    batteryRow.Column1 = item.Column1.ToString();
                    batteryRow.Column2 = item.Column2.ToString();
                    batteryRow.Column3 = item.Column3.ToString();
                    batteryRow.BatteryDataGridTextColumnChanged += OnBatteryStateOfChargeChange;
                    batteryRows.Add(batteryRow);
                }
                BatteryMainGrid = new ObservableCollection<Model.BatteryRow>(batteryRows);
            }
            else if (SelectedFGType == FGTypes.DBPTVER2)
            {
                foreach (Model.BatteryRow item in OriginalBatteryMainGrid)
                {
                    Model.BatteryRow batteryRow = new Model.BatteryRow();
                    if (SelectedPowerBossVersion == PowerBossVersion.VER02 && item.Heading.Contains("PMAX Range"))
                    {
                        batteryRow.Heading = "Smallest value in PMAX";
                    }
                    else if (SelectedPowerBossVersion == PowerBossVersion.VER02 && item.Heading.Contains("PBSS Range"))
                    {
                        batteryRow.Heading = "Smallest value in PBSS";
                    }
                    else
                    {
                        batteryRow.Heading = item.Heading.ToString();
                    }
                    batteryRow.Column1 = item.Column1.ToString();
                    batteryRow.Column2 = item.Column2.ToString();
                    batteryRow.Column3 = item.Column3.ToString();
                    batteryRow.BatteryDataGridTextColumnChanged += OnBatteryStateOfChargeChange;
                    batteryRows.Add(batteryRow);
                }
                BatteryMainGrid = new ObservableCollection<Model.BatteryRow>(batteryRows);
            }
            // Old tables are dropped because they were built from the previous grid.
            ClearCollection();
            GenerateTopPreviewTable();
        }

        private bool FGTypeSelectionChangedCanExecute(object parameter)
        {
            return true;
        }

        private bool FailSafeModeSelectionChangedCanExecute(object parameter)
        {
            return true;
        }

        private bool PBVersionSelectionChangedCanExecute(object parameter)
        {
            return true;
        }

        private bool ACPISelectionChangedCanExecute(object parameter)
        {
            return true;
        }

        #endregion


        #region Common Methods

        private void ToolTipUpdationBasedOnCharger()
        {
            // Tooltips come from the first setting's charger-efficiency element.
            if (SelectedChargerType == ChargerTypes.HPB)
            {
                ToolTipChargeEff = deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.SubItems[0].ChargerEff.ToolTipHPB;
            }
            else if (SelectedChargerType == ChargerTypes.NVDC)
            {
                ToolTipChargeEff = deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.SubItems[0].ChargerEff.ToolTipNVDC;
            }
        }

        private void UpdateSOCSKUBasedOnSOCFamilySelected()
        {
            // The first family shows the full SKU list, the second keeps only the last entry
            // (RemoveRange removes Count − 1 items from the front), and any other family leaves
            // the list unchanged; an empty selection takes the first shown SKU.
            if (objModel.SOCFamilySelected == "KBL")
            {
                tempSocSKU = deserializedXML.Page.SOCSKU.Items.Item.ToList();
                objModel.SOCSKU = tempSocSKU;
                if (string.IsNullOrEmpty(objModel.SOCSKUSelected))
                {
                    objModel.SOCSKUSelected = objModel.SOCSKU[0];
                }
            }
            else if (objModel.SOCFamilySelected == "APL")
            {
                tempSocSKU = deserializedXML.Page.SOCSKU.Items.Item.ToList();
                tempSocSKU.RemoveRange(0, tempSocSKU.Count - 1);
                objModel.SOCSKU = tempSocSKU;
                if (string.IsNullOrEmpty(objModel.SOCSKUSelected))
                {
                    objModel.SOCSKUSelected = objModel.SOCSKU[0];
                }
            }
        }

        private void objinputlistchrg_DataGridTextColumnChanged(object sender, EventArgs e)
        {
            // An edit made after loading marks the characterization as changed, so it can be saved.
            if (TrackingEnabled) HasChanges = true;
            // Exact type check; the add flag needs all three cells, and ColumnTotal refreshes the
            // ROP totals.
            if (sender.GetType() == typeof(Model.InputListChargeItems))
            {
                Model.InputListChargeItems item = sender as Model.InputListChargeItems;
                if (item != null)
                {
                    IsInputListChargeAddEnable = !(item.InputListCol1 == "" || item.InputListCol2 == "" || item.InputListCol3 == "");
                    ColumnTotal();
                }
            }
        }

        private void ImageBasedOnBatteryAndPsys_DropDownSelectionChanged(object sender, EventArgs e)
        {
            // On page 1 the image updates at once, while the SKU list and tooltip are queued on
            // the dispatcher at Input priority, so they run after the current selection change has
            // finished.
            if (TabIndex == 1)
            {
                ImageVisibility();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    UpdateSOCSKUBasedOnSOCFamilySelected();
                    ToolTipUpdationBasedOnCharger();
                }));
            }
            // On page 2 only the PL and Psys boxes switch.
            if (TabIndex == 2)
            {
                if (IsPsysEnabled)
                {
                    PlVisibility = Visibility.Collapsed;
                    PsysVisibility = Visibility.Visible;
                }
                else
                {
                    PlVisibility = Visibility.Visible;
                    PsysVisibility = Visibility.Collapsed;
                }
            }
        }

        private void ImageVisibility()
        {
            // Four pack URIs cover the Psys × charger combinations; the HPB box is shown only for
            // HPB.
            if (IsPsysEnabled && SelectedChargerType == ChargerTypes.HPB)
            {
                ImageBasedOnBatteryAndPsys = "pack://application:,,,/PowerBoss;component/Images/HPB_with_Psys.png";
                HPBVisibility = Visibility.Visible;
            }
            else if (IsPsysEnabled && SelectedChargerType == ChargerTypes.NVDC)
            {
                ImageBasedOnBatteryAndPsys = "pack://application:,,,/PowerBoss;component/Images/NVDC_with_Psys.png";
                HPBVisibility = Visibility.Collapsed;
            }
            else if (!IsPsysEnabled && SelectedChargerType == ChargerTypes.HPB)
            {
                ImageBasedOnBatteryAndPsys = "pack://application:,,,/PowerBoss;component/Images/HPB_without_Psys.png";
                HPBVisibility = Visibility.Visible;
            }
            else if (!IsPsysEnabled && SelectedChargerType == ChargerTypes.NVDC)
            {
                ImageBasedOnBatteryAndPsys = "pack://application:,,,/PowerBoss;component/Images/NVDC_without_Psys.png";
                HPBVisibility = Visibility.Collapsed;
            }
        }

        private void ModelItem_DataGridTextColumnChanged(object sender, EventArgs e)
        {
            // An edit made after loading marks the characterization as changed, so it can be saved.
            if (TrackingEnabled) HasChanges = true;
            // Exact type check; the ROP add flag needs a heading and Col1 to Col7, and the totals
            // are recomputed.
            if (sender.GetType() == typeof(Model.Row))
            {
                Model.Row row = sender as Model.Row;
                if (row != null)
                {
                    IsAddEnable = !(row.Heading == "" || row.Col1 == "" || row.Col2 == "" || row.Col3 == "" || row.Col4 == "" || row.Col5 == "" || row.Col6 == "" || row.Col7 == "");
                    ColumnTotal();
                }
            }
        }

        private void ModelItem1_DataGridTextColumnChanged(object sender, EventArgs e)
        {
            // An edit made after loading marks the characterization as changed, so it can be saved.
            if (TrackingEnabled) HasChanges = true;
            // Exact type check; the add flag follows EnableButtonForCharge, and totals are
            // recomputed for charge rows.
            if (sender.GetType() == typeof(Model.ChargeItems))
            {
                Model.ChargeItems item = sender as Model.ChargeItems;
                if (item != null)
                {
                    EnableButtonForCharge(item);
                }
                ColumnTotal();
            }
        }

        /// <summary>
        /// The number of required charge columns drops with the fuel-gauge type: four for NODBPT,
        /// three for DBPTVER1, two for DBPTVER2.
        /// </summary>
        private void EnableButtonForCharge(Model.ChargeItems r)
        {
            if (SelectedFGType == FGTypes.NODBPT)
            {
                IsChargeAddEnable = !(r.Column1 == "" || r.Column2 == "" || r.Column3 == "" || r.Column4 == "");
            }
            else if (SelectedFGType == FGTypes.DBPTVER1)
            {
                IsChargeAddEnable = !(r.Column1 == "" || r.Column2 == "" || r.Column3 == "");
            }
            else if (SelectedFGType == FGTypes.DBPTVER2)
            {
                IsChargeAddEnable = !(r.Column1 == "" || r.Column2 == "");
            }
        }

        private void ColumnTotal()
        {
            // Unparsable or empty cells count as 0, so "1.5", "x" and "2" total "3.50" in the "n2"
            // format.
            Col1total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col1, out value); return value; }).ToString("n2");
            Col2total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col2, out value); return value; }).ToString("n2");
            Col3total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col3, out value); return value; }).ToString("n2");
            Col4total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col4, out value); return value; }).ToString("n2");
        }

        private void Test(ObservableCollection<Model.ACSubItems> objCollection, string plSelection)
        {
            List<Model.ACSubItems> items = new List<Model.ACSubItems>();
            foreach (Model.ACSubItems item in objCollection)
            {
                // Paints the row with the given heading Yellow and every other row White, then
                // replaces ACSourceRow so bindings see a new collection over the same items.
                item.BackgroundColor = item.Heading == plSelection ? "Yellow" : "White";
                items.Add(item);
            }
            ACSourceRow = new ObservableCollection<Model.ACSubItems>(items);
        }

        private void ACSourceChecking(ObservableCollection<Model.ACSubItems> objCollection, string Heading)
        {
            List<Model.ACSubItems> items = new List<Model.ACSubItems>();
            foreach (Model.ACSubItems item in objCollection)
            {
                if (item.Heading == Heading)
                {
                    // The matching row gets a Red account background; the other rows lose their
                    // selection colour, while their account backgrounds stay as they were.
                    item.ACAccountBackground = "Red";
                }
                else
                {
                    item.BackgroundColor = "White";
                }
                items.Add(item);
            }
            ACSourceRow = new ObservableCollection<Model.ACSubItems>(items);
        }

        private void TriggerForReBindingRestOfPlatForm()
        {
            // True reloads the ROP rows from the XML and recomputes the totals; false blanks Col1
            // to Col4 of the current rows in place.
            if (IsRop)
            {
                List<Model.Row> rows = new List<Model.Row>();
                foreach (XMLClass.Row xmlRow in deserializedXML.Page.ROP.Row)
                {
                    Model.Row row = new Model.Row();
                    row.Heading = xmlRow.Heading.ToString();
                    row.Col1 = xmlRow.Col1.ToString();
                    row.Col2 = xmlRow.Col2.ToString();
                    row.Col3 = xmlRow.Col3.ToString();
                    row.Col4 = xmlRow.Col4.ToString();
                    row.DataGridTextColumnChanged += ModelItem_DataGridTextColumnChanged;
                    rows.Add(row);
                }
                Row = new ObservableCollection<Model.Row>(rows);
                ColumnTotal();
                return;
            }
            foreach (Model.Row row in Row)
            {
                row.Col1 = row.Col2 = row.Col3 = row.Col4 = string.Empty;
            }
        }

        #endregion
    }
}
