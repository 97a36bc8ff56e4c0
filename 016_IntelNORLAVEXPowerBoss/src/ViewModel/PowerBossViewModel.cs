using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.PowerBoss.Views;
using Intel.NORLAVEX.PTherm;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    /// <summary>
    /// To allow user clear on the event need to triggered
    /// </summary>
    public enum PsysEnableProperty
    {
        /// <summary>
        /// PsysEnableChanged passes this enum as a nullable value, so a handler can also receive
        /// null instead of one of these members.
        /// </summary>
        PL4STAIR,
        PMAXAC,
        PMAXDC,
        PSYS1,
        PSYS2
    }


    public partial class PowerBossViewModel : ViewModelBase
    {
        /// <summary>
        /// Handle for PSys enable changed event.
        /// </summary>
        /// <param name="property"></param>
        public delegate void PsysEnableChangeEventHandler(PsysEnableProperty? property);

        /// <summary>
        /// Handle for PSys enable changed event.
        /// </summary>
        private PsysEnableChangeEventHandler psysEnableChanged;

        /// <summary>
        /// Occurs when a PSys enable setting has changed.
        /// </summary>
        public event PsysEnableChangeEventHandler PsysEnableChanged
        {
            add
            {
                // Take a snapshot of the current invocation list. The loop below publishes a
                // combined list without a lock, which is the same lock-free pattern the compiler
                // uses for field-like events.
                PsysEnableChangeEventHandler changeEvent = psysEnableChanged;
                PsysEnableChangeEventHandler comparand;
                do
                {
                    // Remember which list this attempt is built from, so the exchange can detect
                    // whether another thread replaced the field in the meantime.
                    comparand = changeEvent;
                    // Delegate.Combine returns a new delegate and never changes the comparand. If
                    // comparand is null the result is just value, and if value is null the result
                    // is comparand.
                    PsysEnableChangeEventHandler value2 = (PsysEnableChangeEventHandler) Delegate.Combine(comparand, value);
                    // CompareExchange stores value2 only if the field still holds comparand, and
                    // it always returns what the field held before. A different return value means
                    // another subscriber raced in, so the loop rebuilds from that newer list and
                    // does not drop their handler.
                    changeEvent = System.Threading.Interlocked.CompareExchange<PsysEnableChangeEventHandler>(ref psysEnableChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
            remove
            {
                // Same compare-and-swap loop as add, so a concurrent add or remove is never lost.
                PsysEnableChangeEventHandler changeEvent = psysEnableChanged;
                PsysEnableChangeEventHandler comparand;
                do
                {
                    comparand = changeEvent;
                    // Delegate.Remove takes out the last matching occurrence of value. If value is
                    // not subscribed the list comes back unchanged. Removing the only handler
                    // yields null, so raisers must null-check the field.
                    PsysEnableChangeEventHandler value2 = (PsysEnableChangeEventHandler) Delegate.Remove(comparand, value);
                    // The exchange succeeds only if nobody changed the field since the snapshot;
                    // otherwise the loop retries against the list that was returned.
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
            add
            {
                // Lock-free subscribe, built the same way as PsysEnableChanged. A subscriber added
                // twice is invoked twice.
                TextChangedEventHandler changeEvent = textChanged;
                TextChangedEventHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (TextChangedEventHandler) Delegate.Combine(comparand, value);
                    // The loop retries until the field still equals the snapshot at the moment of
                    // the swap.
                    changeEvent = System.Threading.Interlocked.CompareExchange<TextChangedEventHandler>(ref textChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
            remove
            {
                // Lock-free unsubscribe. Unsubscribing a handler that was never added leaves the
                // list as it is.
                TextChangedEventHandler changeEvent = textChanged;
                TextChangedEventHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (TextChangedEventHandler) Delegate.Remove(comparand, value);
                    // A null result here means no TextChanged subscribers remain.
                    changeEvent = System.Threading.Interlocked.CompareExchange<TextChangedEventHandler>(ref textChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
        }

        /// <summary>
        /// Handle for condition-action table resizing
        /// </summary>
        /// <param name="value"></param>
        public delegate void ResizeConditionActionTableLabelHandler(double value);
        
        /// <summary>
        /// Handle for condition-action table label resizing.
        /// </summary>
        private ResizeConditionActionTableLabelHandler resizeConditionActionTableLabel;

        /// <summary>
        /// Occurs when the condition-action table labels need resizing.
        /// </summary>
        public event ResizeConditionActionTableLabelHandler OnResizeTableLabels
        {
            add
            {
                // Lock-free subscribe for label resizing, with the same retry-on-race rule as the
                // other events.
                ResizeConditionActionTableLabelHandler changeEvent = resizeConditionActionTableLabel;
                ResizeConditionActionTableLabelHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ResizeConditionActionTableLabelHandler value2 = (ResizeConditionActionTableLabelHandler) Delegate.Combine(comparand, value);
                    // The field changes only when nobody else replaced it since the snapshot was
                    // taken.
                    changeEvent = System.Threading.Interlocked.CompareExchange<ResizeConditionActionTableLabelHandler>(ref resizeConditionActionTableLabel, value2, comparand);
                } while (changeEvent != comparand);
            }
            remove
            {
                // Lock-free unsubscribe; removing the last handler leaves the field null.
                ResizeConditionActionTableLabelHandler changeEvent = resizeConditionActionTableLabel;
                ResizeConditionActionTableLabelHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ResizeConditionActionTableLabelHandler value2 = (ResizeConditionActionTableLabelHandler) Delegate.Remove(comparand, value);
                    // The loop retries against the newer list returned by the exchange.
                    changeEvent = System.Threading.Interlocked.CompareExchange<ResizeConditionActionTableLabelHandler>(ref resizeConditionActionTableLabel, value2, comparand);
                } while (changeEvent != comparand);
            }
        }

        /// <summary>
        /// Defines what AC and Battery charts we are drawing
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="chargerId"></param>
        public delegate void ChartToDrawHandler(bool? ac, int? chargerId = null);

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
                // Lock-free subscribe for chart drawing. Handlers receive a nullable AC flag and
                // an optional charger id that defaults to null.
                ChartToDrawHandler changeEvent = drawChart;
                ChartToDrawHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ChartToDrawHandler value2 = (ChartToDrawHandler) Delegate.Combine(comparand, value);
                    // The exchange publishes the combined list only if the field was untouched
                    // since the snapshot.
                    changeEvent = System.Threading.Interlocked.CompareExchange<ChartToDrawHandler>(ref drawChart, value2, comparand);
                } while (changeEvent != comparand);
            }
            remove
            {
                // Lock-free unsubscribe for chart drawing.
                ChartToDrawHandler changeEvent = drawChart;
                ChartToDrawHandler comparand;
                do
                {
                    comparand = changeEvent;
                    ChartToDrawHandler value2 = (ChartToDrawHandler) Delegate.Remove(comparand, value);
                    // The loop retries whenever another thread changed the handler list during
                    // this attempt.
                    changeEvent = System.Threading.Interlocked.CompareExchange<ChartToDrawHandler>(ref drawChart, value2, comparand);
                } while (changeEvent != comparand);
            }
        }

        /// <summary>
        /// Handle for ACPI Value changed event. For Condition Action Validation.
        /// </summary>
        /// <param name="propertyName"></param>
        public delegate void ACPIObjectChangedHandler(string propertyName);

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
                // Lock-free subscribe for ACPI value changes; handlers receive the changed
                // property name as a string.
                ACPIObjectChangedHandler changeEvent = acpiPropertyChanged;
                ACPIObjectChangedHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (ACPIObjectChangedHandler) Delegate.Combine(comparand, value);
                    // The combined list is stored only if the field still equals the snapshot;
                    // otherwise the loop rebuilds it.
                    changeEvent = System.Threading.Interlocked.CompareExchange<ACPIObjectChangedHandler>(ref acpiPropertyChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
            remove
            {
                // Lock-free unsubscribe for ACPI value changes.
                ACPIObjectChangedHandler changeEvent = acpiPropertyChanged;
                ACPIObjectChangedHandler comparand;
                do
                {
                    comparand = changeEvent;
                    var value2 = (ACPIObjectChangedHandler) Delegate.Remove(comparand, value);
                    // A null result means no handler is left to validate condition-action tables
                    // on ACPI changes.
                    changeEvent = System.Threading.Interlocked.CompareExchange<ACPIObjectChangedHandler>(ref acpiPropertyChanged, value2, comparand);
                } while (changeEvent != comparand);
            }
        }




        #region ViewModel

        /// <summary>Initializes a new instance of the PowerBossViewModel Class</summary>
        public PowerBossViewModel(ConfigFile selectedCharacterization, bool isNew) : this(selectedCharacterization.Source.FullPath, isNew)
        {
            // The chained constructor has already read selectedCharacterization.Source.FullPath,
            // so this block only guards the assignments below.
            if (selectedCharacterization != null)
            {
                SelectedCharacterization = selectedCharacterization;
                // The model is loaded from the selected file before anything else reads
                // Characterization. UnpackCharacterization below depends on this assignment.
                Characterization = XMLClass.PowerBossData.LoadModelInstance(selectedCharacterization);
                Filepath = selectedCharacterization.Source.FullPath;
                // Unpacking fills the editor state from the loaded model. It runs before
                // EnableTracking, so the values set while loading come before tracking is switched
                // on.
                UnpackCharacterization(Characterization);
            }

            // Tracking is enabled here even when no characterization was given, so the editor
            // always leaves construction with tracking on.
            EnableTracking();
            // The title is set last, after Filepath has been assigned from the loaded file.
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
        /// A public mutable list, created empty for each instance.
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
    }
}
