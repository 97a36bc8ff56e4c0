using ExtensionMethods;
using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public partial class PowerBossViewModel : ViewModelBase
    {
        private void GenerateOutTable()
        {
            // The previous output is dropped before each rebuild. For versions other than V6 it
            // stays empty.
            _gridOutTable.Clear();
            if (SelectedPowerBossVersion == PowerBossVersion.V6)
            {

                // Runs the condition column command first when no source rows exist yet.
                if (_gridACSource.Count == 0)
                    ConditionColumnExecute(null);

                if (!IsPsysEnabled)
                {
                    // GroupBy then LastOrDefault keeps only the last row added for each key, so
                    // duplicate limit sets collapse to the most recent one. The key uses the PL
                    // columns here and the Psys columns in the other branch.
                    var t = _gridACSource.GroupBy(s => new { s.PLCol1, s.PLCol2, s.PLCol3, s.PLCol4, s.BatteryOnlyCondition1 }).Select(obj => obj.LastOrDefault())
                        .Where(r => ((r.PLCol1 > 0 && r.PLCol2 > 0 && r.PLCol3 > 0) || (r.PsysPLCol1 > 0 && r.PsysPLCol2 > 0 && r.PsysPLCol3 > 0)) && r.PLCol4 > 0).OrderByDescending(arg => arg.BatteryOnlyCondition1);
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
                    var t = _gridACSource.GroupBy(s => new { s.PsysPLCol1, s.PsysPLCol2, s.PsysPLCol3, s.PLCol4, s.BatteryOnlyCondition1 }).Select(obj => obj.LastOrDefault())
                        .Where(r => ((r.PLCol1 > 0 && r.PLCol2 > 0 && r.PLCol3 > 0) || (r.PsysPLCol1 > 0 && r.PsysPLCol2 > 0 && r.PsysPLCol3 > 0)) && r.PLCol4 > 0).OrderByDescending(arg => arg.BatteryOnlyCondition1);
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

                // All four panels share one visibility: they show only when the table has rows.
                OutTableVisiability = LabelVisibility = BtnRemoveVisability = DownLoadVisibility = _gridOutTable.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds the condition table as comma-separated text: a header row, then one row per
        /// output entry. Every row must keep 41 fields (ID plus ten groups of Condition,
        /// Comparator, Argument, Operator) to line up with the header. Groups that are switched off
        /// are removed and refilled with "Null" at the end.
        /// </summary>
        private string PrepareDataForConditionTable()
        {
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
                if (IsAP01Enable)
                {
                    // Drops the second group (AP01Header, index 5 to 8) and pads four "Null"
                    // fields at the end, so the row stays 41 wide. Later groups move four places
                    // left, which is why the indexes below depend on IsAP01Enable.
                    modelRow.RemoveRange(5, 4);
                    modelRow.AddRange(new List<string>() { nullString, nullString, nullString, nullString });
                }

                if (SelectedFGType == FGTypes.DBWVER1)
                {
                    // Removes eight fields, the PBSSHeader and PMAXHeader groups. With AP01
                    // removed they start at 9; otherwise they start at 13.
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
                    // Removes only the PBSSHeader group, at 9 or 13 as above. PMAXHeader moves
                    // into its place.
                    if (IsAP01Enable)
                        modelRow.RemoveRange(9, 4);
                    else
                        modelRow.RemoveRange(13, 4);

                    // Pads back to 41 fields after removing four.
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

        /// <summary>
        /// Builds the action table with 21 fields per row (ID plus ten Action/Value pairs). Pairs 7
        /// to 10 are always "Null".
        /// </summary>
        private string PrepareDataForActionTable()
        {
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
            // V6 exports the generated out table. Other versions export _upperOutputMathFunctions.
            var rows = SelectedPowerBossVersion == PowerBossVersion.V6 ? _gridOutTable : _upperOutputMathFunctions;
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

        /// <summary>
        /// Writes the text into a .txt file in the folder of Filepath. The extension is always txt,
        /// whatever the method name says.
        /// </summary>
        private void WriteToXls(string dataToWrite, string fileName)
        {
            string mFilePath;
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                // Each character that is not allowed in a file name becomes '_', so "a/b" is
                // written as "a_b.txt".
                fileName = fileName.Replace(invalidFileNameChar, '_');
            }
            var dirn = Path.GetDirectoryName(Filepath);
            mFilePath = string.Format("{0}.{1}", Path.Combine(dirn, fileName), "txt");
            // FileMode.Create replaces an existing file of the same name.
            using (var file = new FileStream(mFilePath, FileMode.Create, FileAccess.Write))
            {
                // Reads the owner section of the new file and applies it to the open stream.
                var FileSecurity = File.GetAccessControl(mFilePath, System.Security.AccessControl.AccessControlSections.Owner);
                file.SetAccessControl(FileSecurity);

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(dataToWrite);
                    streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Adds one source row. It reads pl1 to pl4, pSysPl1 to pSysPl3 and AP01, so NewCalculation
        /// must run first for the same inputs.
        /// </summary>
        private void GenerateModel(double acSourceNominalRating, int batteryValue, double ap01 = 0.0, double pMAX = 0.0, double pBSS = 0.0)
        {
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

        /// <summary>
        /// Works out the PL1 to PL4 or Psys limits for one adapter and battery charge level.
        /// Results go into fields, not return values. Percent inputs are divided by 100, so 90
        /// means 0.9.
        /// </summary>
        private void NewCalculation(BattType type, ChargeItems chargeItem = null, ACSubItems acSubItem = null, double pMAX = 0.0, double pBSS = 0.0)
        {
            double temp1 = 0.0, temp2 = 0.0, temp3 = 0.0;

            double column2 = chargeItem != null ? chargeItem.Column2.ToDouble() : 0.0;
            // Without a charge item, or for DBPTVER2, the battery term falls back to pBSS. Column4
            // is used only for DBWVER1; otherwise pMAX is used.
            double column3 = chargeItem != null && (SelectedFGType != FGTypes.DBPTVER2) ? chargeItem.Column3.ToDouble() : pBSS;
            double column4 = chargeItem != null && (SelectedFGType == FGTypes.DBWVER1) ? chargeItem.Column4.ToDouble() : pMAX;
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

            // AP01 is peak power as a percent of nominal. For example, 90 / 65 * 100 = 138.46. A
            // nominal rating of 0 makes AP01 infinite or NaN.
            AP01 = (ACsourcePeakPower / ACsourceNominalRating) * 100;
            ACsourcePeakPower = AP01 * ACsourceNominalRating / 100;

            // Converts the processor PL1 target into a system power target. It divides by the VR
            // efficiency, adds subsystem peak power over its efficiency, then divides by charger
            // efficiency. Example: (28 / 0.9 + 10 / 0.8) / 0.9 = 48.46.
            TARGET_PSYSPL1 = (GetTargetPL1() / EffTDC + SubPeakPower / SubPeakPowerEff) / ChargerEff;
            TARGET_PSYSPL2 = (SOCTargetPL2.Text.ToDouble() / EffTDC + SubPeakPower / SubPeakPowerEff) / ChargerEff;

            if (type == BattType.FailSafe)
            {
                if (!IsPsysEnabled)
                {
                    // In fail-safe mode all limits are the same. "Default" uses the PL1 target,
                    // "Custom" uses PowerFailSafe, and any other selection gives 0.
                    pl1 = pl2 = pl3 = pl4 = objModel.FailSafeModeSelected == "Default" ? GetTargetPL1() : objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0.0;
                }
                else
                {
                    pSysPl1 = pSysPl2 = pSysPl3 = objModel.FailSafeModeSelected == "Default" ? TARGET_PSYSPL1 : objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0.0;
                    // PL4 stays a processor limit even with Psys on, so it uses the PL1 target,
                    // not the system target.
                    pl4 = objModel.FailSafeModeSelected == "Default" ? GetTargetPL1() : objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0.0;
                }
            }
            else
            {
                if (SelectedChargerType == ChargerTypes.Conventional && !IsPsysEnabled)
                {
                    // Available power is adapter power times derate times charger efficiency, plus
                    // battery power times EOL derating, minus the peak rail load over its
                    // efficiency. This is then scaled by Iccmax efficiency and capped by the PL4
                    // target. Example: (65 * 0.9 * 0.9 + 0 - 20 / 0.8) * 0.85 = 23.5.
                    pl4 = Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column4 * EOLDerating - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, SOCTargetPL4.Text.ToDouble());
                    // Each lower limit is also capped by the one above it, so pl1 <= pl2 <= pl4
                    // always holds in this branch.
                    pl2 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column3 * EOLDerating - SubPeakPower / SubPeakPowerEff) * EffTDC, SOCTargetPL2.Text.ToDouble()), pl4);
                    // PL3 sits 2 above PL2, but never above PL4.
                    pl3 = Math.Min(pl2 + 2, pl4);
                    pl1 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column2 * EOLDerating - SubPeakPower / SubPeakPowerEff) * EffTDC, GetTargetPL1()), pl2);
                }
                else if (SelectedChargerType == ChargerTypes.Conventional && IsPsysEnabled)
                {
                    pl4 = Math.Min((ACsourceNominalRating * VoltageDerateFactor * ChargerEff + column4 * EOLDerating - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, SOCTargetPL4.Text.ToDouble());
                    // Psys limits use raw adapter power without charger efficiency or rail losses,
                    // capped by the system targets.
                    pSysPl2 = Math.Min(ACsourceNominalRating * VoltageDerateFactor + column3 * EOLDerating, TARGET_PSYSPL2);
                    // Unlike the non-Psys branch, PL3 here is not capped.
                    pSysPl3 = pSysPl2 + 2;
                    pSysPl1 = Math.Min(ACsourceNominalRating * VoltageDerateFactor + column2 * EOLDerating, TARGET_PSYSPL1);
                }
                else if (SelectedChargerType == ChargerTypes.HPB && !IsPsysEnabled)
                {
                    // With no adapter, charger efficiency is set to 1 so the battery-only term is
                    // not reduced.
                    ChargerEff = ACsourceNominalRating <= 0 ? 1 : ChargerEff;
                    // These peak-power caps apply only when an adapter is present. Otherwise they
                    // equal the targets, so the Min calls ignore them.
                    temp1 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - MaxPeakPower / MaxPeakPowerEff) * EffIccmax : this.SOCTargetPL4.Text.ToDouble();
                    temp2 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - SubPeakPower / SubPeakPowerEff) * EffTDC : SOCTargetPL2.Text.ToDouble();
                    temp3 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - SubPeakPower / SubPeakPowerEff) * EffTDC : GetTargetPL1();

                    // In HPB mode the charger efficiency applies to the battery term, not the
                    // adapter term.
                    pl4 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column4 * EOLDerating * ChargerEff - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, temp1), this.SOCTargetPL4.Text.ToDouble());
                    pl2 = Math.Min(Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column3 * EOLDerating * ChargerEff - SubPeakPower / SubPeakPowerEff) * EffTDC, temp2), SOCTargetPL2.Text.ToDouble()), pl4);
                    pl3 = Math.Min(pl2 + 2, pl4);
                    pl1 = Math.Min(Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column2 * EOLDerating * ChargerEff - SubPeakPower / SubPeakPowerEff) * EffTDC, temp3), GetTargetPL1()), pl2);
                }
                else if (SelectedChargerType == ChargerTypes.HPB && IsPsysEnabled)
                {
                    ChargerEff = ACsourceNominalRating <= 0 ? 1 : ChargerEff;
                    temp1 = ACsourceNominalRating > 0 ? (ACsourcePeakPower * VoltageDerateFactorPeakPower - MaxPeakPower / MaxPeakPowerEff) * EffIccmax : this.SOCTargetPL4.Text.ToDouble();
                    // Without an adapter, temp2 falls back to the PL1 system target and temp3 to
                    // the PL2 system target, matching their use below.
                    temp2 = ACsourceNominalRating > 0 ? ACsourcePeakPower * VoltageDerateFactorPeakPower : TARGET_PSYSPL1;
                    temp3 = ACsourceNominalRating > 0 ? ACsourcePeakPower * VoltageDerateFactorPeakPower : TARGET_PSYSPL2;

                    pl4 = Math.Min(Math.Min((ACsourceNominalRating * VoltageDerateFactor + column4 * EOLDerating * ChargerEff - MaxPeakPower / MaxPeakPowerEff) * EffIccmax, temp1), this.SOCTargetPL4.Text.ToDouble());
                    pSysPl2 = Math.Min(Math.Min(ACsourceNominalRating * VoltageDerateFactor + column3 * EOLDerating, temp3), TARGET_PSYSPL2);
                    pSysPl3 = pSysPl2 + 2;
                    pSysPl1 = Math.Min(Math.Min(ACsourceNominalRating * VoltageDerateFactor + column2 * EOLDerating, temp2), TARGET_PSYSPL1);
                }
            }
        }

        /// <summary>
        /// The two "Recommended" modes take the TDP value. Every other selection uses the typed PL1
        /// target.
        /// </summary>
        private double GetTargetPL1()
        {
            if (_SOCPLDropDownSelected == "Recommended Default" || _SOCPLDropDownSelected == "Recommended Extreme")
                return SOCTDP.Text.ToDouble();
            else
                return SOCTargetPL1.Text.ToDouble();
        }

        /// <summary>
        /// With AP01 on, the peak power and peak derate fields follow the nominal rating and derate
        /// fields as they are typed.
        /// </summary>
        private void OnACsourceRatingChange(object sender, EventArgs e)
        {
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

            GenerateTopPreviewTable();
            ACSourceWarning();
        }

        /// <summary>
        /// Flags adapters that cannot run the system alone. The battery term is left out and TDP is
        /// compared with adapter capacity.
        /// </summary>
        private void ACSourceWarning()
        {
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
                if (SelectedChargerType == ChargerTypes.Conventional)
                {
                    // Example: (65 * 0.9 * 0.9 - 20 / 0.8) * 0.85 = 23.5. A TDP of 28 would raise
                    // the warning.
                    calAcsourceCap = (ac_dc_v * atten * chrg_eff - mpp / mpp_eff) * icc_eff;
                    if (syspl1 > calAcsourceCap)
                        warn = string.Join(",", new[] { item.Heading, warn });
                }
                else if (SelectedChargerType == ChargerTypes.HPB)
                {
                    // HPB capacity leaves out charger efficiency, matching the adapter term in
                    // NewCalculation.
                    calAcsourceCap = (ac_dc_v * atten - mpp / mpp_eff) * icc_eff;
                    if (syspl1 > calAcsourceCap)
                        warn = string.Join(",", new[] { item.Heading, warn });
                }
            }

            if (warn.Length > 0)
            {
                HasACSourceWarning = Visibility.Visible;
                // Removes the last comma: "B,A," becomes "B,A".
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
            if (sender is ChargeItems)
            {
                ChargeItems item = sender as ChargeItems;
                // Recalculates only when a charge column holds text. Empty edits are ignored.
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

            GenerateTopPreviewTable();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            GenerateTopPreviewTable();
            // Callers pass the field name as sender. Only "EOLDerating" also refreshes the battery
            // warning.
            if (sender is string)
            {
                if (((string)sender) == "EOLDerating")
                    BatteryStateOfChargeWarning();
            }
        }
    }
}
