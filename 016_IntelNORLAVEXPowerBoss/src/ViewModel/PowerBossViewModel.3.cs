using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Helpers;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.UserControls;
using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Event;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.PTherm.Model;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.ViewModels;
using Intel.Validation.SchemaValidation;
using Intel.Validation.ValidationRule;
using Microsoft.Practices.Prism.Composition;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using MWB = Intel.NORLAVEX.Common.Windows;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Mvvm;
using Intel.NORLAVEX.Common.Windows;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public partial class PowerBossViewModel : ViewModelBase
    {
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
                // A null current value always accepts the assignment and notifies. Otherwise the
                // change is raised only when Equals reports a difference.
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
                // The change check uses Equals, so a new MainGrid that compares equal to the
                // current one is not stored.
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
                // On every read, IsAddEnable is recomputed from the rows. It is false as soon as
                // any row has an empty heading or an empty Col1 to Col7, and true only when every
                // row is filled. A null cell is not counted as empty here; only "" is. With no
                // rows the flag keeps its previous value, because the loop never runs.
                if (_Row.Count > 0)
                {
                    // The loop stops at the first incomplete row, so a later complete row cannot
                    // set the flag back to true. Example: with rows [complete, empty Col3,
                    // complete], the flag ends false.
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
                // Bindings that read Row therefore also refresh the Add button state as a side
                // effect of the read.
                return this._Row;
            }

            set
            {
                // Assigning a different collection instance notifies, but IsAddEnable is
                // recomputed only on the next read.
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
                // This mirrors the Row getter for the charging input list. Reading the collection
                // sets IsInputListChargeAddEnable to false if any row has an empty InputListCol1,
                // InputListCol2 or InputListCol3. With an empty list the flag is left unchanged.
                if (inputListChargingRow.Count > 0)
                {
                    // The loop variable shares its name with this property, so inside the loop the
                    // name refers to the current item, not to the collection.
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
                _isAP01Enable = value;
                // The selected ACPI object text is read once, before the loop. Every row is then
                // checked against the same value.
                string ACPIObjectValue = objModel.ACPIObjectSelected;
                // The AP01 header is shown only while AP01 is off; the rows below switch to the
                // opposite state.
                AP01HeaderVisibility = value ? Visibility.Collapsed : Visibility.Visible;
                // With no AC source rows, the rows are left alone, but the notification and the
                // preview rebuild below still run.
                if (ACSourceRow.Count() > 0)
                {
                    List<ACSubItems> ACSource = new List<ACSubItems>();
                    this.ACSourceRow.ToList().ForEach(ac =>
                    {
                        // When AP01 is on, the peak-power and derate-factor cells become
                        // read-only. Their TempText is copied from the nominal rating and from
                        // VoltageDerateFactor, so the visible value follows those fields.
                        ac.ACsourcePeakPower.IsEnabled = ac.VoltageDerateFactorPeakPower.IsEnabled = !_isAP01Enable;
                        ac.ACsourcePeakPower.TempText = ac.ACsourceNominalRating.Text;
                        // TempVisibility and the real-cell visibility are always set opposite to
                        // each other, so exactly one of the two values is shown per cell.
                        ac.ACsourcePeakPower.TempVisibility = ac.VoltageDerateFactorPeakPower.TempVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                        ac.ACsourcePeakPower.ACsourcePeakPowerVisibility = value ? Visibility.Collapsed : Visibility.Visible;
                        ac.VoltageDerateFactorPeakPower.TempText = ac.VoltageDerateFactor.Text;
                        ac.VoltageDerateFactorPeakPower.IsVisible = value ? Visibility.Collapsed : Visibility.Visible;
                        // The smallest ARTG, ACUR and AVOL columns are recomputed only for VER02.
                        // An object's column is shown only when the ACPI panel is visible and the
                        // selected text contains that object's name. Contains is a substring test,
                        // so a selection string listing several objects shows each of them.
                        if (SelectedPowerBossVersion == PowerBossVersion.VER02)
                        {
                            ac.SmallestARTG.IsVisible = (ACPIObjectVisibility == Visibility.Visible && ACPIObjectValue.Contains(ACPIObject.ARTG.ToString())) ? Visibility.Visible : Visibility.Collapsed;
                            ac.SmallestACUR.IsVisible = (ACPIObjectVisibility == Visibility.Visible && ACPIObjectValue.Contains(ACPIObject.ACUR.ToString())) ? Visibility.Visible : Visibility.Collapsed;
                            ac.SmallestAVOL.IsVisible = (ACPIObjectVisibility == Visibility.Visible && ACPIObjectValue.Contains(ACPIObject.AVOL.ToString())) ? Visibility.Visible : Visibility.Collapsed;
                        }
                        ACSource.Add(ac);
                    });
                    // The same row objects are placed in a new collection and assigned back. The
                    // setter then sees a different instance, so bound grids are given a fresh
                    // collection to pick up the per-cell changes.
                    this.ACSourceRow = new ObservableCollection<ACSubItems>(ACSource);
                }
                // The notification and the preview rebuild run on every assignment, even when the
                // value is unchanged. The preview is rebuilt only after all rows are updated, so
                // it reads the new cell states.
                base.NotifyPropertyChanged("IsAP01Enable");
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
                // Reading the selection calls Test on the AC rows, but only for VER01, and only
                // when both the PL setting list and the AC rows are non-empty. A binding read can
                // therefore change the rows.
                if (PLSetting.Count > 0 && ACSourceRow.Count > 0 && SelectedPowerBossVersion == PowerBossVersion.VER01)
                {
                    Test(ACSourceRow, _plSettingSelection);
                }
                return this._plSettingSelection;

            }
            set
            {
                // Assigning the same string again returns early, so the dropdown handler runs only
                // once per real change.
                if (_plSettingSelection == value) return;
                this._plSettingSelection = value;
                // The dropdown handler runs before the property change is raised. Anything
                // reacting to the notification sees state the handler has already updated.
                TriggerDropDownSelectionChanged(null);

                base.NotifyPropertyChanged("PLSettingSelection");


            }
        }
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
                // Reading IsRop also writes the two dependent flags, keeping IsRRop equal to IsRop
                // and IsRRRop its opposite. They are refreshed only when IsRop is read, not when
                // it is set.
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
                    // Rebinding runs only when the value actually changes, and after the
                    // notification has been raised.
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
                // Unlike most setters here, this one notifies on every assignment, even for the
                // same value.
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

                if (_isACPIVisible != value)
                {
                    _isACPIVisible = value;
                    // Whenever this visibility changes, the ACPI selection handler is run again
                    // before listeners are notified. The smallest-value columns depend on this
                    // visibility.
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
            set
            {
                // This assignment always notifies; no equality check is made.
                this._originalBatteryMainGrid = value;
                base.NotifyPropertyChanged("OriginalBatteryMainGrid");

            }
        }

        [IgnoreChanges]
        public string Col1total
        {
            get { return this._col1total; }
            set
            {
                // The column totals are strings and notify on every assignment, even when the
                // value is unchanged.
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
            set
            {

                // HPB, PL and Psys visibility always notify, with no equality check.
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
                // This tooltip always notifies, unlike the other tooltips below, which skip equal
                // values.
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
                // The change check uses Equals, which for a List compares references, so assigning
                // a new list with the same items still notifies.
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
                if (!_gridACSource.Equals(value))
                {
                    _gridACSource = value;
                    base.NotifyPropertyChanged("ControlGridACSource");
                    // Each new preview grid source triggers a "PREVIEW" header resize. Replacing
                    // the collection resizes, but editing its items does not.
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
                if (!_gridOutTable.Equals(value))
                {
                    _gridOutTable = value;
                    base.NotifyPropertyChanged("ControlGridOutTableSource");
                    // Same rule for the output grid, with the "OUTPUT" key.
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
                if (!_upperMathFunctions.Equals(value))
                {
                    _upperMathFunctions = value;
                    base.NotifyPropertyChanged("UpperPreviewMathTable");
                    // This resize is called with an empty key, unlike the two grid sources above.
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
                if (!this._eOLDerating.Equals(value))
                {
                    this._eOLDerating = value;
                    base.NotifyPropertyChanged("EOLDerating");
                    // A changed derating value is also routed through the shared text-changed
                    // handler under the name "EOLDerating", after the notification. Setting an
                    // equal value triggers neither.
                    TriggerOnTextChanged("EOLDerating", null);
                }
            }
        }

        #endregion

        public string SOCPLDropDownSelected
        {
            get
            {
                // Reading the selection copies the TDP, the PL1 to PL4 targets, the efficiencies
                // and the main grid from the first SubItems entry whose Name matches. If no name
                // matches, the current values are kept. Each copy goes through a setter that
                // raises change only when the value differs.
                if (SubItems.Count > 0)
                {
                    foreach (var value in SubItems)
                    {
                        // Names are compared with ==, so the match is ordinal and case-sensitive.
                        // With duplicate names, only the first entry is used.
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
                // On a real change, the selection is stored and notified first, then the same copy
                // as in the getter runs. Listeners to SOCPLDropDownSelected can therefore see the
                // old TDP and PL values.
                if (!this._SOCPLDropDownSelected.Equals(value))
                {
                    this._SOCPLDropDownSelected = value;
                    base.NotifyPropertyChanged("SOCPLDropDownSelected");
                    // Example: selecting "B" from entries [A, B, B] copies only the first B's
                    // values.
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
    }
}
