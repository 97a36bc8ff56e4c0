using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Xml.Linq;
using System.Windows;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.PowerBoss.View;
using Intel.NORLAVEX.PowerBoss.ViewModel;
using System.Linq;
using System.IO;
using Intel.NORLAVEX.PowerBoss.ExtensionMethods;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public partial class PowerBossViewModel : ViewModelBase
    {
        private int _tabpageNo = 6;

        PowerBossData objModel = new PowerBossData();
        private string _xAxisL2 = string.Empty;
        private string _xAxisL3 = string.Empty;
        private string _xAxisL4 = string.Empty;
        private string _yAxisL1 = string.Empty;
        private string _yAxisL2 = string.Empty;
        private string _yAxisL3 = string.Empty;

        string _previewTitle = "Preview Table (PBCT and PBAT)";
        MainGrid _mainGrid = new MainGrid();
        ObservableCollection<Row> _Row = new ObservableCollection<Row>();
        ObservableCollection<InputListChargeItems> inputListChargingRow = new ObservableCollection<InputListChargeItems>();
        ObservableCollection<string> _plSetting = new ObservableCollection<string>();
        Visibility _isDownLoadBtnVisible = Visibility.Collapsed;
        string _plSettingSelection = string.Empty;
        private bool _isAddEnable = true;
        private bool _isChargeAddEnable = true;
        private bool isInputListChargeAddEnable = true;
        ROP _rop = new ROP();
        private string _btnPrevious = string.Empty;
        private string _btnNext = string.Empty;

        private string _btnpreVisability = "Collapsed";
        private string btnRunVisibility = "Collapsed";
        private string _btnnextVisability = string.Empty;
        string _acSourceWarning = string.Empty;
        Visibility _hasACSourceWarning = Visibility.Collapsed;
        string _battWarning = string.Empty;
        Visibility _hasBattWarning = Visibility.Collapsed;

        Visibility _btnRemoveVisability = Visibility.Collapsed;

        Visibility _outTableVisiability = Visibility.Collapsed;
        Visibility _lblVisible = Visibility.Collapsed;

        Visibility dbptVer1 = Visibility.Collapsed;

        Visibility dbptVer2 = Visibility.Collapsed;

        Visibility _isACPIVisible = Visibility.Collapsed;

        Visibility _isChartVisible = Visibility.Collapsed;

        private string col5total = string.Empty;

        private string imageBasedOnBatteryAndPsys = string.Empty;

        string toolTipPsysEnabled = string.Empty;
        string toolTipChargeEff = string.Empty;
        string toolTipEffTDC = string.Empty;
        string toolTipEffIcc = string.Empty;

        SOCTDP _SOCTDP = new SOCTDP();
        SOCTargetPL1 _SOCTargetPL1 = new SOCTargetPL1();
        SOCTargetPL2 _SOCTargetPL2 = new SOCTargetPL2();
        SOCTargetPL3 _SOCTargetPL3 = new SOCTargetPL3();
        SOCTargetPL4 _SOCTargetPL4 = new SOCTargetPL4();
        ChargerEff _ChargerEff = new ChargerEff();
        EffTDC _EffTDC = new EffTDC();
        EffIccmax _EffIccmax = new EffIccmax();
        private List<string> _SOCPLDropDown = new List<string>();
        private bool powerFailModeEnabled = true;
        ObservableCollection<GenerateConditionModel> _gridACSource = new ObservableCollection<GenerateConditionModel>();
        ObservableCollection<GenerateConditionModel> _gridOutTable = new ObservableCollection<GenerateConditionModel>();
        ObservableCollection<GenerateConditionModel> _previewGraph = new ObservableCollection<GenerateConditionModel>();
        private ObservableCollection<MathFunctionAssignment> _mathFunctions = new ObservableCollection<MathFunctionAssignment>();

        private ObservableCollection<OutPutMathConditionalActionModel> _upperMathFunctions = new ObservableCollection<OutPutMathConditionalActionModel>();
        private ObservableCollection<GenerateConditionModel> _upperOutputMathFunctions = new ObservableCollection<GenerateConditionModel>();


        private string _SOCPLDropDownSelected = string.Empty;
        private string _eOLDerating = string.Empty;
        private string _subPeakPower = string.Empty;
        private string _maxPeakPower = string.Empty;
        private string _subPeakPowerEff = string.Empty;
        private string _maxPeakPowerEff = string.Empty;

        ObservableCollection<ACSubItems> _acSourceRow = new ObservableCollection<ACSubItems>();
        ObservableCollection<BatteryRow> _batteryRow = new ObservableCollection<BatteryRow>();
        ObservableCollection<ChargeItems> _chargingRow = new ObservableCollection<ChargeItems>();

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
            IsNew = isNew;

          // An existing file is read only when a non-empty path is given and IsNew is false;
          // otherwise the built-in template XMLClass\PowerBoss.xml beside the executing assembly
          // is loaded, so a new configuration always starts from the template values.
          string  filepath = SourceFilePath.Length > 0 && !IsNew ? SourceFilePath : System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\XMLClass\\PowerBoss.xml";

            XDocument xdoc = null;

            xdoc = XDocument.Load(filepath, LoadOptions.SetBaseUri);
            deserializedXML = XMLClass.XMLSerializer.Deserialize<XMLClass.PowerBossData>(xdoc.ToString());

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
            
            ImageVisibility();
            UpdateSOCSKUBasedOnSOCFamilySelected();
            ToolTipUpdationBasedOnCharger();
            List<SubItems> subItem = new List<SubItems>();
            List<BatteryRow> batteryRowList = new List<BatteryRow>();

            foreach (var batteryRow in deserializedXML.Page.BatteryMainGrid.BatteryRow)
            {
                var battery = new BatteryRow
                {
                    Heading = batteryRow.Heading.ToString(),
                    Column1 = batteryRow.Column1.ToString(),
                    Column2 = batteryRow.Column2.ToString(),
                    Column3 = batteryRow.Column3.ToString()
                };

                // Battery rows and charge rows share OnBatteryStateOfChargeChange, so an edit in
                // either table runs the same state-of-charge handling.
                battery.BatteryDataGridTextColumnChanged += OnBatteryStateOfChargeChange;

                batteryRowList.Add(battery);
            }
            // The rows loaded from the file are kept as the original grid, and the FG-type update
            // at the end of the constructor works from this copy.
            OriginalBatteryMainGrid = new ObservableCollection<BatteryRow>(batteryRowList);

            _SOCPLDropDownSelected = deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.Selected;
            List<string> subitemslist = new List<string>();
            // The first AC source is chosen before the AC source list is built, so this text has
            // to match the first heading in the file's ACSource section.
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
            foreach (var subitem in deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.SubItems)
            {
                tempsubitems = new SubItems();
                tempsubitems.Name = subitem.Name;
                subitemslist.Add(subitem.Name.ToString());

                tempSOCTDP = new SOCTDP();
                tempSOCTDP.Text = subitem.SOCTDP.Text;
                // Convert.ToBoolean accepts only "True" or "False", in any case, or null, which
                // gives false. Any other text in the file throws a FormatException and stops the
                // load.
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
                // PL3 is not read from the file: it is derived as PL2 plus 2, capped at PL4. For
                // example PL2 = 15 and PL4 = 40 give PL3 = 17, while PL2 = 39 and PL4 = 40 give
                // PL3 = 40. Any stored PL3 text is overwritten on every load.
                tempSOCTargetPL3.Text = Math.Min(subitem.SOCTargetPL2.Text.ToDouble() + 2, subitem.SOCTargetPL4.Text.ToDouble()).ToString();
                tempSOCTargetPL3.IsEnabled = Convert.ToBoolean(subitem.SOCTargetPL3.IsEnabled);
                tempSOCTargetPL3.Visiability = Convert.ToBoolean(subitem.SOCTargetPL3.Visiability);
                // PL3 gets no TextBoxValueChanged handler, unlike the other limits, so editing it
                // does not raise OnTextChanged.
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

                // This assigns the same value that was already set before the loop, so running it
                // on each pass has no further effect.
                _SOCPLDropDownSelected = deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.Selected;
                Mm = new MainGrid();
                List<Row> maingridrow = new List<Row>();

                tempsubitems.MainGrid = Mm;
                subItem.Add(tempsubitems);

                // Only the last sub-item's tooltips survive the loop, because each pass overwrites
                // them.
                ToolTipEffIcc = tempsubitems.EffIccmax.ToolTip;
                ToolTipEffTDC = tempsubitems.EffTDC.ToolTip;
            }
            _subItem = subItem;


            this._SOCPLDropDown = subitemslist.ToList();

            // This local copy hides the _rop field. The loaded rows reach the class only through
            // the ROP property assignment further down.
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

                // The handler is attached after the row is added to the list. This is fine because
                // the row object is the same either way.
                row.DataGridTextColumnChanged += ModelItem_DataGridTextColumnChanged;
            }


            _rop.Row = sublist;

            Row = new ObservableCollection<Row>(sublist);

            ROP = _rop;
            SubPeakPower = deserializedXML.Page.ROP.SubPeakPower;
            MaxPeakPower = deserializedXML.Page.ROP.MaxPeakPower;
            SubPeakPowerEff = deserializedXML.Page.ROP.SubPeakPowerEff;
            MaxPeakPowerEff = deserializedXML.Page.ROP.MaxPeakPowerEff;

            List<ACSubItems> subItemList = new List<ACSubItems>();

            List<string> subitemslist1 = new List<string>();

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
                // The Smallest* entries take ACPIObjectVisibility as it stands now. That is before
                // UpdatePropertiesOnLoad sets it, so this relies on the field's collapsed default.
                tempACArr.SmallestARTG = new SmallestARTG() { DisplayText = acSource.SmallestARTG.DisplayText, Text = acSource.SmallestARTG.Text, IsVisible = this.ACPIObjectVisibility };

                tempACArr.SmallestAVOL = new SmallestAVOL() { DisplayText = acSource.SmallestAVOL.DisplayText, Text = acSource.SmallestAVOL.Text, IsVisible = this.ACPIObjectVisibility };
                tempACArr.SmallestACUR = new SmallestACUR() { DisplayText = acSource.SmallestACUR.DisplayText, Text = acSource.SmallestACUR.Text, IsVisible = this.ACPIObjectVisibility };


                tempACArr.BackgroundColor = "White";
                tempACArr.ACAccounted = false;
                tempACArr.ACAccountBackground = "White";
                nominalRate.DataGridTextColumnChanged += OnACsourceRatingChange;
                // Only the nominal rating and the voltage derate factor carry the owning AC row in
                // Tag. The peak-power editors share the same handler but have no Tag set.
                nominalRate.Tag = tempACArr;

                voltageFactor.DataGridTextColumnChanged += OnACsourceRatingChange;

                voltageFactor.Tag = tempACArr;

                powerRating.DataGridTextColumnChanged += OnACsourceRatingChange;
                voltagePeakPower.DataGridTextColumnChanged += OnACsourceRatingChange;



                subItemList.Add(tempACArr);
            }

            ACAccounted _acAccounted = new ACAccounted();
            _acAccounted.ACAccount = subitemslist1;


            // The PL setting choices and the AC source rows come from the same headings in the
            // same order, so a choice and its row line up by position.
            PLSetting = new ObservableCollection<string>(subitemslist1);
            ACSourceRow = new ObservableCollection<ACSubItems>(subItemList);

            List<ChargeItems> chargeItemList = new List<ChargeItems>();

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

            ChargingRow = new ObservableCollection<ChargeItems>(chargeItemList);
            PowerBossData = this.objModel;

            EOLDerating = deserializedXML.Page.EOLDerating;

            List<InputListChargeItems> inputListChargingList = new List<InputListChargeItems>();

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


            // Handlers are wired after all the tables are filled, so populating the tables does
            // not fire selection or text-change logic.
            objModel.DropDownSelectionChanged += ImageBasedOnBatteryAndPsys_DropDownSelectionChanged;

            this.TextChanged += OnTextChanged;

            // Order matters here. The battery grid is reshaped for the FG type before the power
            // update runs, and the visibility defaults are applied last.
            UpdateBatteryGridBasedOnFGType();
            TabIndex = 0;
            UpdatePowerOnFGTypeChanged();
            UpdatePropertiesOnLoad();
        }

        /// <summary>
        /// This method is called at the End of Constructor
        /// </summary>
        private void UpdatePropertiesOnLoad()
        {
            // Version 0 is the pre-calculated version. The step size, the buttons and the
            // PBCT/PBAT preview title appear only for it, while ACPI objects appear only for
            // VER02.
            StepSizeVisibility = (int)SelectedPowerBossVersion == 0 ? Visibility.Visible : Visibility.Collapsed;

            ACPIObjectVisibility = this.SelectedPowerBossVersion == PowerBossVersion.VER02 ? Visibility.Visible : Visibility.Collapsed;

            ButtonVisibility = (int)SelectedPowerBossVersion == 0 ? Visibility.Visible : Visibility.Collapsed;
            PreviewHeaderTitle = (int)SelectedPowerBossVersion == 0 ? "Preview Table (PBCT and PBAT)" : "Preview Page";
            // The preview grids are empty straight after construction, so these visibilities start
            // collapsed unless earlier steps have filled the grids.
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
                // With no characterization loaded, Name reads as empty and writes are ignored
                // without raising change notification.
                if (Characterization == null)
                {
                    return string.Empty;
                }

                return Characterization.Name;
            }
            set
            {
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
                if (Characterization == null || Characterization.Description == null)
                {
                    return string.Empty;
                }

                return Characterization.Description;
            }
            set
            {
                // A Description that is null is never replaced, so setting it has an effect only
                // once the file supplied a value.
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
                // Any selected version text containing "PBv1 (Pre-Calculated)" maps to VER01;
                // every other value, including an empty one, maps to VER02.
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
                    // Only the exact texts "No DBPT" and "DBPT Ver1" are recognised; any other
                    // value, including an empty one, falls through to DBPTVER2.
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
                // Only the exact text "NVDC" selects NVDC; every other value is treated as HPB.
                return objModel.ChargerTypeSelected == "NVDC" ? ChargerTypes.NVDC : ChargerTypes.HPB;
            }
        }


        private bool IsPsysEnabled
        {
            get
            {
                // Psys counts as enabled only for the exact text "Yes".
                return objModel.PsysEnabledSelected == "Yes" ? true : false;
            }
        }

        private string MathFormatter
        {
            get
            {
                // The zero moves to the other placeholder slot depending on Psys. With arguments
                // "A", "B", "C", Psys enabled gives "MathAB0C" and disabled gives "MathA0BC".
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
                // The setter raises no change notification, so bound views do not refresh when
                // this value changes. The same applies to SelectedConditionRow.
                _tabpageNo = value;

            }
        }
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

    }
}
