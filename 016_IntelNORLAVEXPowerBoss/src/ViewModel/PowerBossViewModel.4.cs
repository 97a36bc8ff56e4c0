using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.Common.Models;
using System.Xml.Serialization;
using Intel.NORLAVEX.PowerBoss.ExtensionMethods;
using System.IO;
using Intel.NORLAVEX.PowerBoss.Common;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Practices.ServiceLocation;
using Intel.NORLAVEX.TTC.Views;
using Microsoft.Practices.Prism.Mvvm;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    #region PowerBoss View Model

    /// <summary>
    /// The View Module of PowerBoss Solution
    /// </summary>
    public partial class PowerBossViewModel : ViewModelBase
    {
        #region Properties, Fields

        public string SubPeakPower
        {
            get { return _subPeakPower; }
            set
            {
                // Setting the same text again does nothing, so no change notification and no
                // recalculation are raised.
                if (!_subPeakPower.Equals(value))
                {
                    _subPeakPower = value;
                    this.NotifyPropertyChanged("SubPeakPower");
                    // Every change of a peak-power value triggers the same text-changed handling
                    // as grid edits, so derived tables follow the new value.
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
                // String.Equals accepts a null current value, so this field can be assigned while
                // it is still null.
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
                // Reading this property also refreshes IsChargeAddEnable: adding is disabled while
                // any row has an empty column and enabled when all rows are complete. With no rows
                // the flag is left as it was.
                if (_chargingRow.Count > 0)
                {
                    foreach (ChargeItems objcharge in _chargingRow)
                    {
                        if (objcharge.Column1 == "" || objcharge.Column2 == "" || objcharge.Column3 == "" || objcharge.Column4 == "")
                        {
                            IsChargeAddEnable = false;
                            // One incomplete row is enough to disable adding, so the scan stops at
                            // the first one found.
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
            // The peak-power derate is entered as a percentage and returned as a fraction, so 95
            // becomes 0.95; an empty field or a null item gives 0.
            double temp = acSubItem != null && acSubItem.VoltageDerateFactorPeakPower.Text.Length > 0 ? acSubItem.VoltageDerateFactorPeakPower.Text.ToDouble() / 100 : 0;
            // When IsAP01Enable is set, the nominal derate factor replaces the peak-power one,
            // even if the peak-power field was filled in.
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
            // An empty peak-power field or a null item gives 0, so later arithmetic gets a number
            // rather than a parse of empty text.
            double temp = acSubItem != null && acSubItem.ACsourcePeakPower.Text.Length > 0 ? acSubItem.ACsourcePeakPower.Text.ToDouble() : 0;
            // When IsAP01Enable is set, the nominal rating is used as the peak power, so the
            // peak-power field has no effect.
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
            if (filepath == null)
            {
                return;
            }

            // For an existing file the loaded XML tree is updated in place and passed as the
            // original; a new configuration passes null and is saved without a loaded tree.
            XMLClass.PowerBossData sOriginal = deserializedXML;
            if (!IsNew)
            {
                // Mapping must run before the save so that the XML tree holds the current grid and
                // field values.
                this.DataMapping();
            }
            else
            {
                sOriginal = null;
            }


            Intel.NORLAVEX.Common.Models.ConfigFile configFile = new Intel.NORLAVEX.Common.Models.ConfigFile();
            configFile.Location = filepath;
            Characterization.SaveModelInstance(configFile, sOriginal, false);
            // The path is stored after saving so that later exports write their text files into
            // the same folder.
            this.Filepath = filepath;
            // Clearing HasChanges after a successful save removes the " *" marker from the editor
            // title.
            HasChanges = false;
        }

        private void DataMapping()
        {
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

            // The charge rows are copied into new XML objects, so later edits to the grid do not
            // change the mapped tree until the next save.
            deserializedXML.Page.ChargingState.ChargeItems = ChargingRow.Select(obj => new XMLClass.ChargeItems() { Column1 = obj.Column1, Column2 = obj.Column2, Column3 = obj.Column3, Column4 = obj.Column4 }).ToList();
            deserializedXML.Page.ACSource.ACSubItems = ACSourceRow.Select(obj => new XMLClass.ACSubItems() { Heading = obj.Heading, ACsourceNominalRating = new XMLClass.ACsourceNominalRating() { Text = obj.ACsourceNominalRating.Text, DisplayText = obj.ACsourceNominalRating.DisplayText }, ACsourcePeakPower = new XMLClass.ACsourcePeakPower() { Text = obj.ACsourcePeakPower.Text, DisplayText = obj.ACsourcePeakPower.DisplayText }, VoltageDerateFactor = new XMLClass.VoltageDerateFactor() { Text = obj.VoltageDerateFactor.Text, DisplayText = obj.VoltageDerateFactor.DisplayText } , VoltageDerateFactorPeakPower = new XMLClass.VoltageDerateFactorPeakPower() {Text = obj.VoltageDerateFactorPeakPower.Text,DisplayText = obj.VoltageDerateFactorPeakPower.DisplayText} ,SmallestARTG = new XMLClass.SmallestARTG() {DisplayText = obj.SmallestARTG.DisplayText,Text = obj.SmallestARTG.Text},SmallestACUR = new XMLClass.SmallestACUR() {DisplayText = obj.SmallestACUR.DisplayText,Text = obj.SmallestACUR.Text},SmallestAVOL = new XMLClass.SmallestAVOL() {DisplayText = obj.SmallestAVOL.DisplayText,Text = obj.SmallestAVOL.Text}}).ToList();
            deserializedXML.Page.SOCPLSettingRecommendCustom.MainItems.Selected = _SOCPLDropDownSelected;
            // The selected custom PL entry is looked up by name. Only the XML sub-item with the
            // same name is overwritten, so the stored values of the other entries are kept.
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
            // The name is always set to "Test", whatever the loaded data holds; only the
            // description is read, and a missing description becomes an empty string.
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
            // An empty property name tells WPF bindings that every property changed, so the whole
            // view refreshes at once.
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
            // A null property name, like an empty one, means all properties changed, so the title
            // is rebuilt then too.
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
            // The title falls back to a default when no name is set, and " *" is appended while
            // there are unsaved changes.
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

        public ICommand RemoveCommand
        {
            get
            {
                if (_command == null)
                {
                    // Each command is created on first read and then reused, so bindings always
                    // get the same instance.
                    _command = new DelegateCommandPre(CanExecute, Execute);
                }
                return _command;
            }
        }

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
            // IndexOf returns -1 for a null parameter or an item that is not a row, so such clicks
            // are ignored.
            int index = ACSourceRow.IndexOf(parameter as ACSubItems);
            if (index > -1 && index < ACSourceRow.Count)
            {

                ACSubItems acSourceSubItem = parameter as ACSubItems;
                if (acSourceSubItem != null)
                {
                    this.PLSettingSelection = acSourceSubItem.Heading;
                    // Marking the clicked source as the PL selection before the check pass keeps
                    // the two in step by heading.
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
            ChargeItems objcharge = new ChargeItems();
            // A new charge row starts with empty strings, not null, because the completeness
            // checks compare each column with "".
            objcharge.Column1 = objcharge.Column2 = objcharge.Column3 = objcharge.Column4 = "";
            // Both handlers are attached before the row is added, so edits to the new row update
            // the dependent tables.
            objcharge.DataGridTextColumnChanged += ModelItem1_DataGridTextColumnChanged;
            objcharge.BatteryDataGridTextColumnChanged += OnBatteryStateOfChargeChange;
            ChargingRow.Add(objcharge);
            // Adding stays disabled until the new empty row is filled in, which prevents several
            // blank rows from being added.
            IsChargeAddEnable = false;
        }

        void AddInputListChargeExecute(object parameter)
        {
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
            // A parameter that is not a row in the grid gives -1 and nothing is removed.
            int index = ChargingRow.IndexOf(parameter as ChargeItems);
            if (index > -1)
            {
                ChargingRow.RemoveAt(index);
                ChargeItems chargeItem = parameter as ChargeItems;
                if (chargeItem != null)
                {
                    // Removing an incomplete row removes the only reason adding was disabled, so
                    // adding is enabled again.
                    if (chargeItem.Column1 == "" || chargeItem.Column2 == "" || chargeItem.Column3 == "" || chargeItem.Column4 == "")
                        this.IsChargeAddEnable = true;
                    // The removed row raises its battery change event once more so that its
                    // listeners recompute without it.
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
                    // The output-table command shares the can-execute check of the condition
                    // command but runs output-table generation.
                    _outtblConditionColumn = new DelegateCommandPre(ConditionColumnCanExecute, OutConditionColumnExecute);
                }
                return _outtblConditionColumn;
            }
        }

        void ConditionColumnExecute(object parameter)
        {
            // The grid is cleared before regeneration so repeated clicks replace the rows instead
            // of appending duplicates; for versions other than Recompute it is left empty.
            _gridACSource.Clear();
            if (SelectedPowerBossVersion == PowerBossVersion.Recompute)
            {
                // The four generators append to _gridACSource in this order, AC plus battery, AC
                // only, battery only, then the fail-safe row, which sets the pre-sort row order.
                this.GenerateTableForACBatt();
                this.GenerateTableForACOnly();
                this.GenerateTableForBattOnly();
                this.GenerateFailSafeRow();

                this._gridACSource.ToList().ForEach((preview) =>
                {
                    // A row is zeroed only when every PL column, or every Psys PL column, is
                    // negative and PL column 4 is also negative; a row with any non-negative value
                    // in both groups, or a non-negative column 4, keeps its computed values. For
                    // example, PL values -1, -1, -1 with column 4 at -5 become all zeros, while
                    // the same row with column 4 at 10 is left alone.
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
                // The table area is shown only when generation produced at least one row, so an
                // empty result collapses it instead of showing an empty grid.
                objModel.ACBatt = _gridACSource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void OutConditionColumnExecute(object parameter)
        {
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

        async void ResizingHeader(string TableName)
        {
            if (TableName.Equals("GeneratedCondTable"))
            {
                // The short delay lets the DataGrid create its column headers before they are
                // looked up by name; without it the lookups can find nothing.
                await Task.Delay(100);
                DataGridColumnHeader Col1 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col1");
                DataGridColumnHeader Col2 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col2");
                DataGridColumnHeader Col3 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col3");
                DataGridColumnHeader Col4 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col4");
                DataGridColumnHeader Col5 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col5");
                DataGridColumnHeader Col6 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col6");
                DataGridColumnHeader Col7 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col7");
                DataGridColumnHeader Col8 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col8");
                DataGridColumnHeader Col9 = this._mshellWindow.ConditionTable.FindChild<DataGridColumnHeader>("Col9");

                // Headers are made 50 units tall so that the two lines created by replacing
                // underscores with line breaks fit.
                Col1.Height = Col2.Height = Col3.Height = Col4.Height = Col5.Height = Col6.Height = Col7.Height = Col8.Height = Col9.Height = 50;
                Col1.Content = Col1.Content.ToString().Replace('_', '\n');
                Col2.Content = Col2.Content.ToString().Replace('_', '\n');
                Col3.Content = Col3.Content.ToString().Replace('_', '\n');
                Col4.Content = Col4.Content.ToString().Replace('_', '\n');
                Col5.Content = Col5.Content.ToString().Replace('_', '\n');
                Col6.Content = Col6.Content.ToString().Replace('_', '\n');
                Col7.Content = Col7.Content.ToString().Replace('_', '\n');
                Col8.Content = Col8.Content.ToString().Replace('_', '\n');
                Col9.Content = Col9.Content.ToString().Replace('_', '\n');
            }
            else
            {
                await Task.Delay(100);
                DataGridColumnHeader Col1 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col1");
                DataGridColumnHeader Col2 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col2");
                DataGridColumnHeader Col3 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col3");
                DataGridColumnHeader Col4 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col4");
                DataGridColumnHeader Col5 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col5");
                DataGridColumnHeader Col6 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col6");
                DataGridColumnHeader Col7 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col7");
                DataGridColumnHeader Col8 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col8");
                DataGridColumnHeader Col9 = this._mshellWindow.GeneratedCondTable.FindChild<DataGridColumnHeader>("Col9");

                Col1.Height = Col2.Height = Col3.Height = Col4.Height = Col5.Height = Col6.Height = Col7.Height = Col8.Height = Col9.Height = 50;
                Col1.Content = Col1.Content.ToString().Replace('_', '\n');
                Col2.Content = Col2.Content.ToString().Replace('_', '\n');
                Col3.Content = Col3.Content.ToString().Replace('_', '\n');
                Col4.Content = Col4.Content.ToString().Replace('_', '\n');
                Col5.Content = Col5.Content.ToString().Replace('_', '\n');
                Col6.Content = Col6.Content.ToString().Replace('_', '\n');
                Col7.Content = Col7.Content.ToString().Replace('_', '\n');
                Col8.Content = Col8.Content.ToString().Replace('_', '\n');
                Col9.Content = Col9.Content.ToString().Replace('_', '\n');
            }
        }

        void RemoveConditionRowExecute(object parameter)
        {
            // Only a selected GenerateConditionModel row can be removed from the output table;
            // otherwise the user is asked to select a row.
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
            // Text files are written beside the saved configuration, so the folder comes from the
            // configuration path.
            string filePath = System.IO.Path.GetDirectoryName(this.Filepath);
            try
            {
                if (SelectedPowerBossVersion == PowerBossVersion.Recompute)
                {
                    // File names combine SOC family, SKU, table kind and the time of day to the
                    // second, so two exports within the same second get the same name.
                    string conditionName = String.Format("{0}_{1}_{2}_{3}", objModel.SOCFamilySelected, objModel.SOCSKUSelected, "Conditions", DateTime.Now.ToString("HH_mm_ss"));
                    WriteToXls(PrepareDataForConditionTable(), conditionName);

                    string actionName = String.Format("{0}_{1}_{2}_{3}", objModel.SOCFamilySelected, objModel.SOCSKUSelected, "Actions", DateTime.Now.ToString("HH_mm_ss"));
                    WriteToXls(PrepareDataForActionTable(), actionName);
                    MessageBox.Show(String.Format("1. {0}\n 2. {1}\n text files are downloaded at location {2}", conditionName, actionName, filePath), "Download location", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Math exports add an AM/PM marker to the time stamp, which the Recompute
                    // exports do not.
                    string mathFunctionFileName = String.Format("MathTable_{0}", DateTime.Now.ToString("HH_mm_ss_tt"));
                    WriteToXls(PrepareDataforMathFunction(), mathFunctionFileName);

                    string mathConditionFileName = String.Format("MathConditionTable_{0}", DateTime.Now.ToString("HH_mm_ss_tt"));
                    WriteToXls(PrepareDataForMathConditionOutPutTable(), mathConditionFileName);

                    string mathActionFileName = String.Format("MathActionTable_{0}", DateTime.Now.ToString("HH_mm_ss_tt"));
                    // The math export reuses the action table built for Recompute, so both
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
                    _commandCheckACSource = new DelegateCommandPre(RemoveChargeCanExecute, RemoveChargeExecute);

                }
                return _commandRemoveCharge;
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
            int index = this.InputListChargingRow.IndexOf(parameter as InputListChargeItems);
            if (index > -1 && index < InputListChargingRow.Count)
            {
                InputListChargingRow.RemoveAt(index);
                InputListChargeItems chargeItem = parameter as InputListChargeItems;
                if (chargeItem != null)
                {
                    // Removing an incomplete input-list row enables adding again, as for the
                    // charge grid.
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
    }
    #endregion
}
