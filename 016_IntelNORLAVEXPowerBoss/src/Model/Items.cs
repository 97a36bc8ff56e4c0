/*
 * Defines the data objects behind an input page. Plain classes such as Items, Page, MainGrid and
 * ROP only group lists, selections and texts. The ViewModelBase-derived cell and row classes wrap
 * each editable string in a setter that compares with Equals, stores the new text and calls
 * NotifyPropertyChanged with the property's name; many then call an inherited Trigger… method with
 * null so that other code can react to the edit. Every class here whose setters notify calls
 * EnableTracking in its constructor, except Row and InputListChargeItems, whose columns carry
 * IgnoreChanges. Reassigning the current text raises nothing, because the comparison skips the
 * whole body.
 */
using Intel.NORLAVEX.PowerBoss.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using Intel.NORLAVEX.Common.Models;
namespace Intel.NORLAVEX.PowerBoss.Model
{
    /// <summary>
    /// The class to store xml elements
    /// </summary>
    public class Items
    {
        /// <summary>
        /// Holds the list of choices; Selected is a separate string and is not checked against this
        /// list.
        /// </summary>
        public List<string> Item { get; set; }

        public string Selected { get; set; }

    }

    /// <summary>
    /// The class to store FormFactor element
    /// </summary>
    public class FormFactor
    {
        public Items Items { get; set; }
    }

    /// <summary>
    /// The class to store SOCFamily element
    /// </summary>
    public class SOCFamily
    {
        public Items Items { get; set; }
        /// <summary>
        /// SOCFamily is the only selection group here that carries its own ToolTip.
        /// </summary>
        public string ToolTip { get; set; }
    }

    /// <summary>
    /// The class to store SOCSKU element
    /// </summary>
    public class SOCSKU
    {
        public Items Items { get; set; }
    }

    /// <summary>
    /// The class to store PSysEnabled element
    /// </summary>
    public class PsysEnabled
    {
        public Items Items { get; set; }
    }

    /// <summary>
    /// The class to store MathFunction element
    /// </summary>
    public class MathFunction
    {
        public Items Items { get; set; }
    }

    /// <summary>
    /// The class to store MultipleACSources element
    /// </summary>
    public class MultipleACSources
    {
        public Items Items { get; set; }
    }

    /// <summary>
    /// The class to store ChargerType element
    /// </summary>
    public class ChargerType
    {
        public Items Items { get; set; }
    }

    /// <summary>
    /// The class to store FGType element
    /// </summary>
    public class FGType
    {
        public Items Items { get; set; }
        /// <summary>
        /// IsEnabled and Visiability are plain auto-properties that start false and raise no
        /// notification when set.
        /// </summary>
        public bool IsEnabled { get; set; }
        public bool Visiability { get; set; }
    }

    /// <summary>
    /// The class to store values of BatteryRow
    /// </summary>
    public class BatteryRow : ViewModelBase
    {
        private string _heading;

        /// <summary>
        /// Calls EnableTracking before any column is assigned, so every later Column assignment
        /// runs after it.
        /// </summary>
        public BatteryRow()
        {
            EnableTracking();
        }

        /// <summary>
        /// Stores any value with no comparison and no notification, unlike the three column
        /// properties.
        /// </summary>
        public string Heading
        {
            get
            {
                return _heading;
            }
            set
            {
                _heading = value;
            }
        }

        private string _column1 = string.Empty;

        public string Column1
        {
            get
            {
                return _column1;
            }
            set
            {
                // Equals compares string content, so setting the same text again skips both the
                // store and the notification.
                if (!_column1.Equals(value))
                {
                    _column1 = value;
                    NotifyPropertyChanged("Column1");
                }
            }
        }

        private string _column2 = string.Empty;

        public string Column2
        {
            get
            {
                return _column2;

            }
            set
            {
                if (!_column2.Equals(value))
                {
                    _column2 = value;
                    NotifyPropertyChanged("Column2");
                    // Only Column2 of BatteryRow calls this; Column1 and Column3 stop after the
                    // notification. The argument is always null, and the call comes after
                    // NotifyPropertyChanged.
                    TriggerBatteryDataGridTextColumnChanged(null);
                }
            }
        }

        private string _column3 = string.Empty;

        public string Column3
        {
            get
            {
                return _column3;
            }
            set
            {
                if (!_column3.Equals(value))
                {
                    _column3 = value;
                    NotifyPropertyChanged("Column3");
                }
            }
        }
    }

    /// <summary>
    /// The class to store MainGrid element
    /// </summary>
    public class MainGrid
    {
        /// <summary>
        /// A list of Row objects. It has no initializer, so it stays null until assigned.
        /// </summary>
        public List<Row> Row { get; set; }
    }

    /// <summary>
    /// The class to store ROP element
    /// </summary>
    public class ROP
    {
        /// <summary>
        /// Rows of the ROP table plus four text values stored as given, with no conversion or
        /// notification.
        /// </summary>
        public List<Row> Row { get; set; }
        public string SubPeakPower { get; set; }
        public string MaxPeakPower { get; set; }
        public string SubPeakPowerEff { get; set; }
        public string MaxPeakPowerEff { get; set; }
    }

    /// <summary>
    /// The class to store ChargeItems
    /// </summary>
    public class ChargeItems : ViewModelBase
    {

        /// <summary>
        /// Calls EnableTracking before any column is set, as BatteryRow does.
        /// </summary>
        public ChargeItems()
        {
            EnableTracking();
        }
        private string _column1 = string.Empty;

        public string Column1
        {
            get
            {
                return _column1;
            }
            set
            {
                if (!_column1.Equals(value))
                {
                    _column1 = value;
                    NotifyPropertyChanged("Column1");
                    // Column1 and Column3 call only TriggerDataGridTextColumnChanged after
                    // notifying.
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }
        private string _column2 = string.Empty;

        public string Column2
        {
            get
            {
                return _column2;
            }
            set
            {
                if (!_column2.Equals(value))
                {
                    _column2 = value;
                    NotifyPropertyChanged("Column2");
                    TriggerDataGridTextColumnChanged(null);
                    // Column2 and Column4 call both triggers: the data grid trigger first, then
                    // the battery one. An edit to either column therefore reaches both.
                    TriggerBatteryDataGridTextColumnChanged(null);

                }
            }
        }

        private string _column3 = string.Empty;

        public string Column3
        {
            get
            {
                return _column3;
            }
            set
            {
                if (!_column3.Equals(value))
                {
                    _column3 = value;
                    NotifyPropertyChanged("Column3");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        private string _column4 = string.Empty;

        public string Column4
        {
            get
            {
                return _column4;
            }
            set
            {
                if (!_column4.Equals(value))
                {
                    _column4 = value;
                    NotifyPropertyChanged("Column4");
                    TriggerDataGridTextColumnChanged(null);
                    TriggerBatteryDataGridTextColumnChanged(null);
                }
            }
        }

    }

    /// <summary>
    /// The class to store ChargingState
    /// </summary>
    public class ChargingState
    {
        /// <summary>
        /// Has no initializer, so ChargeItems is null until a list is assigned.
        /// </summary>
        public List<ChargeItems> ChargeItems { get; set; }

    }

    /// <summary>
    /// The class to store InputListChargeItems
    /// </summary>
    public class InputListChargeItems : ViewModelBase
    {
        /// <summary>
        /// InputListChargeItems has no constructor, so EnableTracking is never called for it. Each
        /// column is marked IgnoreChanges, and the setters still notify and call
        /// TriggerDataGridTextColumnChanged.
        /// </summary>
        private string inputListCol1 = string.Empty;

        /// <summary>
        /// The IgnoreChanges attribute is applied to each of the three input-list columns.
        /// </summary>
        [IgnoreChanges]
        public string InputListCol1
        {
            get
            {
                return inputListCol1;
            }
            set
            {
                if (!inputListCol1.Equals(value))
                {
                    inputListCol1 = value;
                    NotifyPropertyChanged("InputListCol1");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }
        private string inputListCol2 = string.Empty;

        [IgnoreChanges]
        public string InputListCol2
        {
            get
            {
                return inputListCol2;
            }
            set
            {
                if (!inputListCol2.Equals(value))
                {
                    inputListCol2 = value;
                    NotifyPropertyChanged("InputListCol2");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        private string inputListCol3 = string.Empty;

        [IgnoreChanges]
        public string InputListCol3
        {
            get
            {
                return inputListCol3;
            }
            set
            {
                if (!inputListCol3.Equals(value))
                {
                    inputListCol3 = value;
                    NotifyPropertyChanged("InputListCol3");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }
    }

    /// <summary>
    /// The class to store Input ListChargingState
    /// </summary>
    public class InputListChargingState
    {
        /// <summary>
        /// Null until a list is assigned, like ChargingState.ChargeItems.
        /// </summary>
        public List<InputListChargeItems> InputListChargeItems { get; set; }

    }


    /// <summary>
    /// The class to store values of Row
    /// </summary>
    public class Row : ViewModelBase
    {
        private string _heading = string.Empty;

        public string Heading
        {
            get
            {
                return _heading;
            }
            set
            {
                // Compares with != (string equality), stores only on a difference, and raises no
                // notification, unlike Col1 to Col7.
                if (_heading != value)
                {
                    _heading = value;
                }
            }
        }
        private string _col1 = string.Empty;

        /// <summary>
        /// Col1 through Col7 share one pattern. Each carries IgnoreChanges, notifies under its own
        /// name, then calls TriggerDataGridTextColumnChanged(null). A single column edit produces
        /// one notification and one trigger call.
        /// </summary>
        [IgnoreChanges]
        public string Col1
        {
            get
            {
                return _col1;
            }
            set
            {
                if (!_col1.Equals(value))
                {
                    _col1 = value;
                    NotifyPropertyChanged("Col1");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        private string _col2 = string.Empty;

        [IgnoreChanges]
        public string Col2
        {
            get
            {
                return _col2;
            }
            set
            {
                if (!_col2.Equals(value))
                {
                    _col2 = value;
                    NotifyPropertyChanged("Col2");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }
        private string _col3 = string.Empty;

        [IgnoreChanges]
        public string Col3
        {
            get
            {
                return _col3;
            }
            set
            {
                if (!_col3.Equals(value))
                {
                    _col3 = value;
                    NotifyPropertyChanged("Col3");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }
        private string _col4 = string.Empty;

        [IgnoreChanges]
        public string Col4
        {
            get
            {
                return _col4;
            }
            set
            {
                if (!_col4.Equals(value))
                {
                    _col4 = value;
                    NotifyPropertyChanged("Col4");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        private string _col5 = string.Empty;

        [IgnoreChanges]
        public string Col5
        {
            get
            {
                return _col5;
            }
            set
            {
                if (!_col5.Equals(value))
                {
                    _col5 = value;
                    NotifyPropertyChanged("Col5");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        private string _col6 = string.Empty;

        [IgnoreChanges]
        public string Col6
        {
            get
            {
                return _col6;
            }
            set
            {
                if (!_col6.Equals(value))
                {
                    _col6 = value;
                    NotifyPropertyChanged("Col6");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        private string _col7 = string.Empty;

        [IgnoreChanges]
        public string Col7
        {
            get
            {
                return _col7;
            }
            set
            {
                if (!_col7.Equals(value))
                {
                    _col7 = value;
                    NotifyPropertyChanged("Col7");
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }
    }

    /// <summary>
    /// The class to store page elements
    /// </summary>
    public class Page
    {
        /// <summary>
        /// Groups the eight selection elements of a page; each is null until assigned.
        /// </summary>
        public FormFactor FormFactor { get; set; }
        public SOCFamily SOCFamily { get; set; }
        public SOCSKU SOCSKU { get; set; }
        public PsysEnabled PsysEnabled { get; set; }
        public MathFunction MathFunction { get; set; }
        public MultipleACSources MultipleACSources { get; set; }
        public ChargerType ChargerType { get; set; }
        public FGType FGType { get; set; }
    }

    /// <summary>
    /// The class to store SOCTDP element
    /// </summary>
    public class SOCTDP : ViewModelBase
    {
        /// <summary>
        /// Calls EnableTracking on creation; the SOC target, charger and efficiency classes below
        /// do the same.
        /// </summary>
        public SOCTDP()
        {
            EnableTracking();
        }
        /// <summary>
        /// Visiability is a plain bool defaulting to false; changing it raises no notification.
        /// </summary>
        public bool Visiability { get; set; }
        private string text = string.Empty;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                if (!text.Equals(value))
                {
                    text = value;
                    NotifyPropertyChanged("Text");
                    // The SOC, charger and efficiency text classes call TriggerTextBoxValueChanged
                    // instead of the data grid triggers, and always with null.
                    TriggerTextBoxValueChanged(null);
                }
            }
        }

    }

    /// <summary>
    /// The class to store SOCTargetPL1 element
    /// </summary>
    public class SOCTargetPL1 : ViewModelBase
    {

        public SOCTargetPL1()
        {
            EnableTracking();
        }
        public bool Visiability { get; set; }
        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    TriggerTextBoxValueChanged(null);
                }
            }
        }
    }

    /// <summary>
    /// The class to store SOCTargetPL2 element
    /// </summary>
    public class SOCTargetPL2 : ViewModelBase
    {

        public SOCTargetPL2()
        {
            EnableTracking();
        }
        public bool Visiability { get; set; }
        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    TriggerTextBoxValueChanged(null);
                }
            }
        }
    }

    /// <summary>
    /// The class to store SOCTargetPL3 element
    /// </summary>
    public class SOCTargetPL3 
    {
        /// <summary>
        /// SOCTargetPL3 does not derive from ViewModelBase and has only auto-properties. Editing
        /// its Text raises nothing, unlike PL1, PL2 and PL4, and Text starts as null rather than
        /// empty.
        /// </summary>
        public bool IsEnabled { get; set; }
        public bool Visiability { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// The class to store SOCTargetPL4 element
    /// </summary>
    public class SOCTargetPL4 : ViewModelBase
    {
        public SOCTargetPL4()
        {
            EnableTracking();
        }
        public bool Visiability { get; set; }
        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    // Same store, notify and trigger sequence as SOCTargetPL1 and SOCTargetPL2.
                    TriggerTextBoxValueChanged(null);
                }
            }
        }
    }

    /// <summary>
    /// The class to store ChargerEff element
    /// </summary>
    public class ChargerEff : ViewModelBase
    {

        public ChargerEff()
        {
            EnableTracking();
        }
        public bool Visiability { get; set; }
        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    TriggerTextBoxValueChanged(null);
                }
            }
        }

        /// <summary>
        /// Holds two separate tooltip texts, stored as given and never used by the class itself.
        /// </summary>
        public string ToolTipNVDC { get; set; }
        public string ToolTipHPB { get; set; }
    }

    /// <summary>
    /// The class to store EffTDC element
    /// </summary>
    public class EffTDC : ViewModelBase
    {
        public EffTDC()
        {
            EnableTracking();
        }
        public bool Visiability { get; set; }
        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    TriggerTextBoxValueChanged(null);
                }
            }
        }

        /// <summary>
        /// EffTDC and EffIccmax each carry a single ToolTip beside their tracked Text.
        /// </summary>
        public string ToolTip { get; set; }

    }

    /// <summary>
    /// The class to store EffIccmax element
    /// </summary>
    public class EffIccmax : ViewModelBase
    {
        public EffIccmax()
        {
            EnableTracking();
        }
        public bool Visiability { get; set; }
        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    TriggerTextBoxValueChanged(null);
                }
            }
        }
        public string ToolTip { get; set; }
    }

    /// <summary>
    /// The class to store SubItems
    /// </summary>
    public class SubItems : ViewModelBase
    {
        /// <summary>
        /// Groups one named item's elements. Nothing in this class is initialized, notifies or
        /// calls EnableTracking, so each element is null until assigned.
        /// </summary>
        public string Name { get; set; }
        public SOCTDP SOCTDP { get; set; }
        public SOCTargetPL1 SOCTargetPL1 { get; set; }
        public SOCTargetPL2 SOCTargetPL2 { get; set; }
        public SOCTargetPL3 SOCTargetPL3 { get; set; }
        public SOCTargetPL4 SOCTargetPL4 { get; set; }
        public ChargerEff ChargerEff { get; set; }
        public FGType FGType { get; set; }

        public EffTDC EffTDC { get; set; }
        public EffIccmax EffIccmax { get; set; }
        public MainGrid MainGrid { get; set; }
    }

    /// <summary>
    /// The class to store ACSource element
    /// </summary>
    public class ACSource
    {
        /// <summary>
        /// Null until a list of ACSubItems is assigned.
        /// </summary>
        public List<ACSubItems> ACSubItems { get; set; }
    }

    /// <summary>
    /// The class to store ACSubItems element
    /// </summary>
    public class ACSubItems : ViewModelBase
    {
        /// <summary>
        /// One AC source entry. Its seven element objects are auto-properties that stay null until
        /// assigned, so the tracked behaviour lives in those objects, not in this class.
        /// </summary>
        public string Heading { get; set; }
        public ACsourceNominalRating ACsourceNominalRating { get; set; }
        public ACsourcePeakPower ACsourcePeakPower { get; set; }
        public VoltageDerateFactor VoltageDerateFactor { get; set; }
        public VoltageDerateFactorPeakPower VoltageDerateFactorPeakPower { get; set; }
        public SmallestARTG SmallestARTG { get; set; }
        public SmallestACUR SmallestACUR { get; set; }

        public SmallestAVOL SmallestAVOL { get; set; }

        public string BackgroundColor { get; set; }

        /// <summary>
        /// Within ACSubItems, the name ACAccounted refers to this bool property, not to the class
        /// of the same name declared below.
        /// </summary>
        public bool ACAccounted { get; set; }
        public string ACAccountBackground { get; set; }
    }

    /// <summary>
    /// The class to store ACAccounted element
    /// </summary>
    public class ACAccounted : ViewModelBase
    {
        /// <summary>
        /// A list of strings with no initializer and no notification.
        /// </summary>
        public List<String> ACAccount { get; set; }
    }

    /// <summary>
    /// The class to store ACsourceNominalRating element
    /// </summary>
    public class ACsourceNominalRating : ViewModelBase
    {
        /// <summary>
        /// Calls EnableTracking. DisplayText, which follows, is a plain property that never
        /// notifies.
        /// </summary>
        public ACsourceNominalRating()
        {
            EnableTracking();
        }

        public string DisplayText { get; set; }

        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    // Calls only the data grid trigger, after notifying.
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }
    }

    /// <summary>
    /// The class to store ACsourcePeakPower element
    /// </summary>
    public class ACsourcePeakPower : ViewModelBase
    {
        public ACsourcePeakPower()
        {
            // Sets IsEnabled to true before EnableTracking runs, so Text edits notify until
            // something clears IsEnabled.
            IsEnabled = true;
            EnableTracking();
        }

        /// <summary>
        /// Has no initializer, so it starts as Visibility.Visible (the enum's zero value), while
        /// _tempVisibility starts Collapsed.
        /// </summary>
        private Visibility _acSourcePeakPowerVisibility;

        public string DisplayText { get; set; }

        private string _text = string.Empty;

        public System.Windows.Visibility ACsourcePeakPowerVisibility
        {
            get { return _acSourcePeakPowerVisibility; }
            set { _acSourcePeakPowerVisibility = value; }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    // When IsEnabled is false, the new text is still stored and the trigger still
                    // runs, but no "Text" notification is raised.
                    if (IsEnabled)
                    {
                        NotifyPropertyChanged("Text");
                    }
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        /// <summary>
        /// TempText carries IgnoreChanges. It returns early when the value is unchanged, notifies
        /// under "TempText", and calls no trigger.
        /// </summary>
        [IgnoreChanges]
        public string TempText
        {
            get
            {
                return _tempText;
            }
            set
            {
                // _tempText starts empty, so this Equals call works from the first assignment
                // onward.
                if (_tempText.Equals(value))
                    return;

                _tempText = value;
                NotifyPropertyChanged("TempText");
            }
        }

        public System.Windows.Visibility TempVisibility 
        {
        
            get
            {
                return _tempVisibility;
            }
            set
            {
                _tempVisibility = value;
            }
        
        }

        private string _tempText = string.Empty;
        /// <summary>
        /// Starts Collapsed. The setter stores later values without notification.
        /// </summary>
        private System.Windows.Visibility _tempVisibility = System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    /// The class to store VoltageDerateFactor element
    /// </summary>
    public class VoltageDerateFactor : ViewModelBase
    {
        public VoltageDerateFactor()
        {
            EnableTracking();
        }
        public string DisplayText { get; set; }
        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                    TriggerDataGridTextColumnChanged(null);

                }
            }
        }
    }

    /// <summary>
    /// The class to store VoltageDerateFactorPeakPower element
    /// </summary>
    public class VoltageDerateFactorPeakPower : ViewModelBase
    {

        public VoltageDerateFactorPeakPower()
        {
            // Same order as ACsourcePeakPower: IsEnabled is set true first, then EnableTracking is
            // called.
            IsEnabled = true;
            EnableTracking();
        }
        public string DisplayText { get; set; }
        /// <summary>
        /// Has no initializer, so IsVisible starts as Visibility.Visible. The Smallest… classes
        /// start Collapsed instead.
        /// </summary>
        private System.Windows.Visibility _isVisible;

        private string _text = string.Empty;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    // As in ACsourcePeakPower, a disabled instance stores the text and calls the
                    // trigger but skips the notification.
                    if (IsEnabled)
                    {
                        NotifyPropertyChanged("Text");
                    }
                    TriggerDataGridTextColumnChanged(null);
                }
            }
        }

        [IgnoreChanges]
        public string TempText
        {
            get
            {
                return _tempText;
            }
            set
            {
                // Unchanged values return before any store or notification; no trigger is called
                // for TempText.
                if (_tempText.Equals(value))
                    return;

                _tempText = value;
                NotifyPropertyChanged("TempText");
            }
        }
        private System.Windows.Visibility _tempVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility TempVisibility
        {
            get
            {
                return _tempVisibility;
            }
            set
            {
                _tempVisibility = value;
            }
        
        }

        public System.Windows.Visibility IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        private string _tempText = string.Empty;
    }

    /// <summary>
    /// The class to store SmallestARTG element
    /// </summary>
    public class SmallestARTG : ViewModelBase
    {
        /// <summary>
        /// SmallestARTG, SmallestAVOL and SmallestACUR share one shape: tracked Text, plain
        /// DisplayText, and IsVisible starting Collapsed.
        /// </summary>
        public SmallestARTG()
        {
            EnableTracking();
        }
        public string DisplayText { get; set; }
        private string _text = string.Empty;
        /// <summary>
        /// Starts Collapsed, so this element stays hidden until a caller sets IsVisible; the setter
        /// raises no notification.
        /// </summary>
        private System.Windows.Visibility _isVisible = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    // Notifies but calls no Trigger… method, unlike the other AC source elements.
                    NotifyPropertyChanged("Text");
                }
            }
        }
    }

    /// <summary>
    /// The class to store SmallestAVOL element
    /// </summary>
    public class SmallestAVOL : ViewModelBase
    {
        public SmallestAVOL()
        {
            EnableTracking();
        }
        public string DisplayText { get; set; }
        private string _text = string.Empty;
        /// <summary>
        /// Starts Collapsed, matching SmallestARTG.
        /// </summary>
        private System.Windows.Visibility _isVisible = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    // Only the notification is raised; no trigger call follows.
                    NotifyPropertyChanged("Text");
                }
            }
        }
    }

    /// <summary>
    /// The class to store SmallestACUR element
    /// </summary>
    public class SmallestACUR : ViewModelBase
    {
        public SmallestACUR()
        {
            EnableTracking();
        }
        public string DisplayText { get; set; }
        private string _text = string.Empty;
        /// <summary>
        /// Starts Collapsed, matching the other two Smallest… classes.
        /// </summary>
        private System.Windows.Visibility _isVisible = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (!_text.Equals(value))
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }
    }
}
