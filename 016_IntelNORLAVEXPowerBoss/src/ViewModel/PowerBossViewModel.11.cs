using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.PowerBoss.XMLClass;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public partial class PowerBossViewModel : ViewModelBase
    {
        #region public delegate
        /// <summary>
        /// Raised through the field bc when the selected power objects change, so listeners can
        /// refresh what depends on them.
        /// </summary>
        public delegate void ACPIObjectChangedHandler();

        public delegate void ChartToDrawHandler(string type, Dictionary<Curves, List<KeyValuePair<int, double>>> valuelist);

        public delegate void PsysEnableChangeEventHandler(MainGrid mainGrid);

        public delegate void ResizeConditionActionTableLabelHandler(string TableName, PowerBossVersion PTDSVersion);
        #endregion delegate

        #region Add Remove Section Handling
        private bool AddACCanExecute(object parameter)
        {
            return true;
        }

        private void AddExecute(object parameter)
        {
            // Cells start as empty strings, so ModelItem_DataGridTextColumnChanged keeps the add
            // button disabled until the row is filled.
            Model.Row newRow = new Model.Row();
            newRow.Col1 = "";
            newRow.Col2 = "";
            newRow.Col3 = "";
            newRow.Col4 = "";
            newRow.DataGridTextColumnChanged += ModelItem_DataGridTextColumnChanged;
            Row.Add(newRow);
            // _rop keeps its own list copy, so it is refreshed after every add or remove together
            // with the peak power values.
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

        /// <summary>
        /// Removes the row passed as parameter; an unknown row gives index -1 and changes nothing,
        /// but the totals are still recomputed.
        /// </summary>
        private void Execute(object parameter)
        {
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
            UpdateBatteryGridBasedOnFGType();
            UpdatePowerOnFGTypeChanged();
            BatteryStateOfChargeWarning();
        }

        /// <summary>
        /// VER02 allows a single AC source, so the first row is renamed and un-highlighted and the
        /// second row is removed; VER01 rebinds the full AC source list.
        /// </summary>
        private void PBVersionSelectionChangedExecute(object parameter)
        {
            UpdatePowerOnFGTypeChanged();
            UpdatePropertiesOnLoad();
            if (SelectedPowerBossVersion == PowerBossVersion.VER02)
            {
                ACSourceRow[0].Heading = "AC Source";
                ACSourceRow[0].BackgroundColor = "White";
                if (ACSourceRow.Count > 1)
                {
                    RemoveACExecute(ACSourceRow[1]);
                }
            }
            else if (SelectedPowerBossVersion == PowerBossVersion.VER01)
            {
                RebindACSource();
            }
        }
        #endregion

        #region Commands For DropDown Selection Changed
        private void ACPISelectionChangedExecute(object parameter)
        {
            // Matching is by substring on the selected-objects string, so any name containing an
            // object's name also counts as that object.
            string selectedObjects = objModel.ACPIObjectSelected;
            // AP01 stays editable only while it is not already among the selected objects.
            IsAP01Enable = !selectedObjects.Contains(ACPIObject.AP01.ToString());
            ARTGHeaderVisibility = selectedObjects.Contains(ACPIObject.ARTG.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            ACURHeaderVisibility = selectedObjects.Contains(ACPIObject.ACUR.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            AVOLHeaderVisibility = selectedObjects.Contains(ACPIObject.AVOL.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            if (bc != null)
            {
                bc();
            }
        }

        private void FailSafeModeSelectionChangedExecute(object parameter)
        {
            // "Default" turns fail-safe mode off and shows "NA"; any other choice restores the
            // value read from the XML page.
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
        /// Column rules per fuel-gauge type: NONDBPT hides PMAX and PBSS, DBPTVER1 shows PMAX only,
        /// DBPTVER2 shows both.
        /// </summary>
        private void UpdateBatteryGridBasedOnFGType()
        {
            if (SelectedFGType == FGTypes.NONDBPT)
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
        /// never reach the originals; NONDBPT leaves the grid as it is but hides it.
        /// </summary>
        private void UpdatePowerOnFGTypeChanged()
        {
            List<Model.BatteryRow> batteryRows = new List<Model.BatteryRow>();
            BatteryDataGridVisibilty = SelectedFGType == FGTypes.NONDBPT ? Visibility.Collapsed : Visibility.Visible;
            if (SelectedFGType == FGTypes.DBPTVER1)
            {
                // DBPTVER1 keeps only the "PMAX Range" rows; under VER02 their heading is replaced
                // by "Smallest value in PMAX".
                foreach (Model.BatteryRow item in OriginalBatteryMainGrid.Where(r => r.Heading.Contains("PMAX Range")).ToList())
                {
                    Model.BatteryRow batteryRow = new Model.BatteryRow();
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
            // Runs for every fuel-gauge type, so the preview table is rebuilt even when the grid
            // is unchanged.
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
            // KBL offers every SKU; APL keeps only the last item, e.g. five items shrink to the
            // fifth. A current selection is kept and is not checked against the new list.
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
                // Fails on an empty list, because Count - 1 is -1.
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
            // Exact type check, so a subclass of InputListChargeItems is ignored.
            if (sender.GetType() == typeof(Model.InputListChargeItems))
            {
                Model.InputListChargeItems item = sender as Model.InputListChargeItems;
                if (item != null)
                {
                    // Add stays enabled only while all three input cells are non-empty; null is
                    // not treated as empty.
                    IsInputListChargeAddEnable = !(item.InputListCol1 == "" || item.InputListCol2 == "" || item.InputListCol3 == "");
                    ColumnTotal();
                }
            }
        }

        private void ImageBasedOnBatteryAndPsys_DropDownSelectionChanged(object sender, EventArgs e)
        {
            if (TabIndex == 1)
            {
                ImageVisibility();
                // The SKU and tooltip updates are queued at Input priority, so they run after the
                // current selection change has been handled.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    UpdateSOCSKUBasedOnSOCFamilySelected();
                    ToolTipUpdationBasedOnCharger();
                }));
            }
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

        /// <summary>
        /// HPB and NVDC each have an image with and without Psys; the HPB panel shows only for HPB.
        /// Any other charger type changes nothing.
        /// </summary>
        private void ImageVisibility()
        {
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
            if (sender.GetType() == typeof(Model.Row))
            {
                Model.Row row = sender as Model.Row;
                if (row != null)
                {
                    // A row counts as complete only when the heading and Col1 to Col7 are all
                    // non-empty.
                    IsAddEnable = !(row.Heading == "" || row.Col1 == "" || row.Col2 == "" || row.Col3 == "" || row.Col4 == "" || row.Col5 == "" || row.Col6 == "" || row.Col7 == "");
                    ColumnTotal();
                }
            }
        }

        private void ModelItem1_DataGridTextColumnChanged(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(Model.ChargeItems))
            {
                Model.ChargeItems item = sender as Model.ChargeItems;
                if (item != null)
                {
                    EnableButtonForCharge(item);
                }
                // Totals are recomputed even if the cast gives null.
                ColumnTotal();
            }
        }

        /// <summary>
        /// The number of required charge columns drops with the fuel-gauge type: four for NONDBPT,
        /// three for DBPTVER1, two for DBPTVER2.
        /// </summary>
        private void EnableButtonForCharge(Model.ChargeItems r)
        {
            if (SelectedFGType == FGTypes.NONDBPT)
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
            // Cells that do not parse count as zero, e.g. "2.5", "abc" and "" total "2.50".
            // Parsing and "n2" formatting use the current culture.
            Col1total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col1, out value); return value; }).ToString("n2");
            Col2total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col2, out value); return value; }).ToString("n2");
            Col3total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col3, out value); return value; }).ToString("n2");
            Col4total = Row.Sum(t => { decimal value; decimal.TryParse(t.Col4, out value); return value; }).ToString("n2");
        }

        /// <summary>
        /// Highlights in yellow the AC row whose heading matches plSelection and resets the others
        /// to white, then replaces the collection so the grid rebinds.
        /// </summary>
        private void Test(ObservableCollection<Model.ACSubItems> objCollection, string plSelection)
        {
            List<Model.ACSubItems> items = new List<Model.ACSubItems>();
            foreach (Model.ACSubItems item in objCollection)
            {
                item.BackgroundColor = item.Heading == plSelection ? "Yellow" : "White";
                items.Add(item);
            }
            ACSourceRow = new ObservableCollection<Model.ACSubItems>(items);
        }

        /// <summary>
        /// The matching row gets a red account background, but its BackgroundColor is left
        /// unchanged.
        /// </summary>
        private void ACSourceChecking(ObservableCollection<Model.ACSubItems> objCollection, string Heading)
        {
            List<Model.ACSubItems> items = new List<Model.ACSubItems>();
            foreach (Model.ACSubItems item in objCollection)
            {
                if (item.Heading == Heading)
                {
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

        /// <summary>
        /// With IsRop, the rows are reloaded from the XML defaults with fresh handlers and totals;
        /// otherwise only Col1 to Col4 are cleared and the headings kept.
        /// </summary>
        private void TriggerForReBindingRestOfPlatForm()
        {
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
                // Each assignment can raise the row's change event, which recomputes the totals
                // once per cleared cell.
                row.Col1 = row.Col2 = row.Col3 = row.Col4 = string.Empty;
            }
        }

        #endregion
    }
}
