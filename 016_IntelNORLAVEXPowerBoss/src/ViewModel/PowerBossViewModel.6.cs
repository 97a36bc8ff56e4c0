using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml.Serialization;

using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Parser;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.PowerBoss.Paths;
using Intel.NORLAVEX.PowerBoss.Validation;
using System.Windows.Controls;

using Microsoft.Win32;
using Intel.NORLAVEX.PTherm.Reporting;

using System.Windows.Threading;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.Animation;
using System.Windows.Controls.DataVisualization.Toolkit;
using Intel.NORLAVEX.TTC;
using Intel.NORLAVEX.TTC.Interfaces;
using ExtensionMethods;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public partial class PowerBossViewModel : ViewModelBase
    {
        #region Private Method
        private void GenerateUpperPreviewTable(PLType[] types, PowerBoss.Common.ACPIObject acpiObj, double firstDigit, bool DC_mode, double pmax_min, double pbss_min)
        {
            int count = 0;
            double currentBatCapacity = 0.0d;
            double pdws = 0.0d;
            // Rows are taken from highest to lowest battery value (Column1), so the first
            // upper-table row belongs to the largest value, and the same order is used for the
            // per-type math rows.
            foreach (ChargeItems item in _chargingRow.OrderByDescending(r => r.Column1.ToInt()))
            {
                // Gives each row its 1-based position in the ordered list. With three charge rows
                // the values are 1, 2, 3; it starts over at 1 only once the count reaches the
                // number of rows.
                count = _chargingRow.Count() > count ? count + 1 : 1;
                // Limits are entered in watts and stored multiplied by 1000. A smallest ARTG of 65
                // becomes "65000". AC values are filled only in AC mode for the matching ACPI
                // object; everything else is "0". Only the first AC source row is read.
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
                    // Takes the digits after the first character of the enum name, so "L4" gives
                    // 4. This depends on every PLType name being one letter followed by a number.
                    var pltypeNumber = pLType.ToString().Remove(0, 1).ToInt();
                    var pCount = (pLType == PLType.L4 && pdws > pmax_min) ?
                    0 :
                    ((pLType == PLType.L2 || pLType == PLType.L3) && currentBatCapacity > pbss_min) ?
                    0 : count;
                    if (pLType == PLType.L1)
                    {
                        // Uses the same MathFormatter arguments as MathVaribles in
                        // GetMathAssignment. RemoveDuplicateMathAssignments compares these strings
                        // directly, so both sides have to format them identically.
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
                // One upper row is added per charge row. The fail-safe row, if added, comes after
                // all of them.
                _upperMathFunctions.Add(mathModel);
            }
        }

        private void GeneratePreviewTableForVersion02(PowerBoss.Common.ACPIObject acpiObject, PLType[] types, bool selectedACPower, double firstDigit, AC_vs_DC_Modes mode)
        {
            MathFunctionAssignment objMathAssignment = new MathFunctionAssignment();
            int count = 0;
            // FirstOrDefault returns null when no grid heading contains "PMAX" or "PBSS". The
            // lines below then fall back to 0.
            var pmax = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX")).Select(row => new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();
            var pbss = BatteryMainGrid.Where(row => row.Heading.Contains("PBSS")).Select(row => new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();
            var pmax_min = pmax != null ? pmax.min : 0;
            var pbss_min = pbss != null ? pbss.min : 0;
            bool DC_mode = mode == AC_vs_DC_Modes.DC;
            // The upper table is built once for all types. The math table below gets types.Length
            // times the number of charge rows entries before duplicates are removed.
            GenerateUpperPreviewTable(types, acpiObject, firstDigit, DC_mode, pmax_min, pbss_min);
            foreach (PLType pLType in types)
            {
                // The count starts again for each type, so that battery index N here means the
                // same row position N as in the upper table.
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
                    // Only NVDC and HPB chargers fill the formula fields. For any other charger
                    // type the row is added with just the AC power, selection and mode set.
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
            // The derate factor is entered as a percent, so 90 becomes 0.9. An empty box gives 0.
            double VFReduction = ((activeACRow != null && activeACRow.VoltageDerateFactor.Text.Length > 0) ? (activeACRow.VoltageDerateFactor.Text.ToDouble() / 100) : 0);
            double VFReductionPeak = GetVoltageDerateFactorPeakPower(activeACRow);
            double ACsourceNominalRating = activeACRow != null ? activeACRow.ACsourceNominalRating.Text.ToDouble() : 0.0;
            GetACsourcePeakPower(activeACRow);
            double chargerEfficiency = ChargerEff.Text.ToDouble() / 100;
            double EOLDerate = EOLDerating.ToDouble() / 100;
            double CSPPPk = SubPeakPower.ToDouble();
            double CSPPEff = SubPeakPowerEff.ToDouble();
            double EffSPPT = EffTDC.Text.ToDouble() / 100;
            // The fail-safe power follows the selected mode. "Default" uses the PL1 target,
            // "Custom" uses the typed value, and any other selection gives 0.
            double EOLDefaultPF = (objModel.FailSafeModeSelected == "Default") ? GetTargetPL1() : (objModel.FailSafeModeSelected == "Custom") ? objModel.PowerFailSafe.ToDouble() : 0;
            double MPPPk = MaxPeakPower.ToDouble();
            double MPPEff = MaxPeakPowerEff.ToDouble();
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

            mathAssignment.MathVaribles = String.Format(MathFormatter, firstDigit, pltypeNumber, pCount);
            mathAssignment.AC_PK_Percentage01 = 100.0;
            if (SelectedChargerType == ChargerTypes.NVDC)
            {
                // NVDC value in percent. In DC mode it is 0. With Psys off, or for L4, charger
                // efficiency is included: a derate of 0.9 and efficiency of 0.95 give 85.5, which
                // rounds to 86.
                mathAssignment.M_Pac01 = mathAssignment.Mode != AC_vs_DC_Modes.DC ? (!IsPsysEnabled || type == PLType.L4) ? (VFReduction * chargerEfficiency * 100) : (VFReduction * 100) : 0;
            }
            else
            {
                mathAssignment.M_Pac01 = mathAssignment.Mode == AC_vs_DC_Modes.Volts ? (VFReduction * 100) : mathAssignment.Mode == AC_vs_DC_Modes.VoltsAmpere ? VFReductionPeak * 100 : 0;
            }
            // Rounding here also affects duplicate removal, because M_Pac01 is part of the
            // grouping key.
            mathAssignment.M_Pac01 = Math.Round(mathAssignment.M_Pac01);
            // HPB without AP01 enabled writes the text "AP01" in place of the percentage. Every
            // other case writes "100".
            mathAssignment.AC_PK_Percentage02 = SelectedChargerType == ChargerTypes.HPB && !IsAP01Enable ? PowerBoss.Common.ACPIObject.AP01.ToString() : "100";
            mathAssignment.M_Pac02 = SelectedChargerType == ChargerTypes.HPB && mathAssignment.Mode != AC_vs_DC_Modes.DC ? (VFReductionPeak * 100) : 0;
            //In enumeration Yes =1 'No = 0
            mathAssignment.SelectedDCSusPower = ((SelectedFGType == FGTypes.DBPTVER2) && (type == PLType.L2 || type == PLType.L3)) ? Convert.ToInt32(true) : Convert.ToInt32(false);
            mathAssignment.SelectedDCMaxPower = ((SelectedFGType == FGTypes.DBPTVER2 || SelectedFGType == FGTypes.DBPTVER1) && type == PLType.L4) ? Convert.ToInt32(true) : Convert.ToInt32(false);
            mathAssignment.M_PSOC = 0;
            // The fuel-gauge type and PL type choose which battery column feeds C_PSOC, scaled by
            // the EOL derate times 10. A capacity of 50 with a derate of 80 (0.8) gives 50 × 0.8 ×
            // 10 = 400.
            mathAssignment.C_PSOC = type == PLType.L1 ? BatteryMaxCapacity * EOLDerate * 10 : ((SelectedFGType == FGTypes.SBPT || SelectedFGType == FGTypes.DBPTVER1) && (type == PLType.L2 || type == PLType.L3)) ? SOC_Sustained_Power * EOLDerate * 10 : (SelectedFGType == FGTypes.DBPTVER2 && (type == PLType.L2 || type == PLType.L3)) ? 0 : (SelectedFGType == FGTypes.SBPT && type == PLType.L4) ? PMax * EOLDerate * 10 : 0;
            mathAssignment.SelectedMin = (SelectedChargerType == ChargerTypes.NVDC) || (mathAssignment.Mode == AC_vs_DC_Modes.DC) ? Convert.ToInt32(false) : Convert.ToInt32(true);
            mathAssignment.M_Bat01 = IsPsysEnabled && SelectedChargerType == ChargerTypes.HPB && type != PLType.L4 || SelectedChargerType == ChargerTypes.NVDC ? 1d : chargerEfficiency;
            mathAssignment.M_Bat02 = 0;
            // SubPeakPowerEff and MaxPeakPowerEff are used as entered, not divided by 100. An
            // efficiency of 80 gives 10000 / 80 = 125. A value of 0 gives infinity as a double,
            // with no exception.
            mathAssignment.M_ROP = (!IsPsysEnabled && type != PLType.L4) ? (10000 / CSPPEff) : type == PLType.L4 ? (10000 / MPPEff) : 0;
            mathAssignment.RopPower = (!IsPsysEnabled && type != PLType.L4) ? (CSPPPk * 1000) : type == PLType.L4 ? (MPPPk * 1000) : 0;
            mathAssignment.M_PL = (!IsPsysEnabled && type != PLType.L4) ? (EffSPPT * 100) : type == PLType.L4 ? (EOLDIccMax) : 100;
            mathAssignment.C_PL = (type == PLType.L3) ? 2000 : 0;
            double selectedPLtargets =
                type == PLType.L1 ? GetTargetPL1() :
                type == PLType.L2 || type == PLType.L3 ? SOCTargetPL2.Text.ToDouble() :
                SOCTargetPL4.Text.ToDouble();
            if (!IsPsysEnabled)
            {
                // L3 adds the same 2000 that is put in C_PL. Without Psys, a target of 15 W gives
                // 15000 for PL1/L2/L4 and 17000 for L3.
                mathAssignment.PL_Max = type != PLType.L3 ? (selectedPLtargets * 1000) : (selectedPLtargets * 1000 + 2000);
            }
            else
            {
                mathAssignment.PL_Max = type != PLType.L3 ? Math.Round((((selectedPLtargets) / EffSPPT) + (((CSPPPk / CSPPEff / chargerEfficiency))) * 10000000)) : Math.Round((((selectedPLtargets) / EffSPPT) + (((CSPPPk / CSPPEff / chargerEfficiency))) * 10000000) + 2000);
            }
            // PL_Min uses the same fail-safe value as the row added by AddFailSafeMode, scaled to
            // milliwatts.
            mathAssignment.PL_Min = EOLDefaultPF * 1000;
            return mathAssignment;
        }

        /// <summary>
        /// This row has every condition set to 0, so it can match when no earlier row does. It has
        /// to be added after the battery rows, since the fill-in loop in
        /// RemoveDuplicateMathAssignments skips the last row.
        /// </summary>
        private void AddFailSafeMode()
        {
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
            // MathVaribles and Mode are not part of the key. Rows that differ only in variable
            // name collapse into the first one in list order, so earlier types and higher battery
            // rows are the ones kept.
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
            // The names come from the full list, before duplicates were removed. Every generated
            // variable name counts as present.
            string[] addedMathArguments = _mathFunctions.Select(m => m.MathVaribles).ToArray();

            // The last row is never examined, so the fail-safe row keeps its own values.
            for (int i = 0; i < _upperMathFunctions.Count - 1; i++)
            {
                if (!addedMathArguments.Contains(_upperMathFunctions[i].PLType01))
                {
                    if (i != 0 && i < _upperMathFunctions.Count)
                    {
                        // Copies from the row above, which may itself have been replaced earlier
                        // in this pass. A run of missing names therefore takes the nearest present
                        // value above it. Row 0 is never replaced.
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
            // IDs are 1-based positions in the upper table, including the fail-safe row when
            // present.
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
            // Keeps only the first run of digits. "65000" gives 65000 and "1500.5" gives 1500. A
            // minus sign is dropped.
            return Regex.Match(input, @"\d+").Value.ToInt();
        }

        private string PrepareDataforMathFunction()
        {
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
            // The header order must match the field order of each row below, since columns are
            // matched by position only.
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
            StringBuilder sb = new StringBuilder();
            int count = 1;

            // Filler for unused condition slots, and for the slots of hidden columns.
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
            // Ten condition blocks of four columns plus the ID make 41 columns. Each row below is
            // built with the same 41 entries: 1 + 7 × 4 + 12 fillers.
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
                // outputRow refers to the same list as rows, so the removals below change that
                // list in place.
                outputRow = rows;
                if (ARTGHeaderVisibility != System.Windows.Visibility.Visible)
                {
                    // Takes out the whole block (name, comparator, argument, operator) and appends
                    // four fillers. The row stays at 41 columns, and the remaining visible blocks
                    // shift left with no gaps. PSOC has no visibility check and is always kept.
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
                // Values are joined with plain commas and no quoting, so no field may itself
                // contain a comma.
                sb.Append(string.Join(",", outputRow)).Append(Environment.NewLine);
            }
            return sb.ToString();
        }
        #endregion
    }
}
