using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ExtensionMethods;
using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.TTC.UIFramework.ViewModel;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public partial class PowerBossViewModel : ViewModelBase
    {
        #region Events

        private void RebindACSource()
        {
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
                // Only the nominal rating and derate factor fields carry the owning row as Tag.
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

            // The PL setting choices list the headings in the same order as the AC rows.
            PLSetting = new ObservableCollection<string>(lstACSetting);
            ACSourceRow = new ObservableCollection<ACSubItems>(lstTemp);
        }

        private void UpdateChartLabels()
        {
            // The Y labels switch to the Psys names whenever Psys is enabled, matching the values
            // DrawGraph plots.
            YAxisL1 = !IsPsysEnabled ? "PL1" : "PsysPL1";
            YAxisL2 = !IsPsysEnabled ? "PL2" : "PsysPL2";
            YAxisL3 = !IsPsysEnabled ? "PL3" : "PsysPL3";

            XAxisL2 = SelectedFGType == FGTypes.DBPTVER2 ? "PBSS [W]" : "Battery state-of-charge (%)";
            XAxisL3 = SelectedFGType == FGTypes.DBPTVER2 ? "PMAX [W]" : "Battery state-of-charge (%)";
            XAxisL4 = SelectedFGType == FGTypes.DBP ? "Battery state-of-charge (%)" : "PMAX [W]";
        }

        private void GenerateGraph()
        {
            // The graph is cleared first so that repeated regenerations do not accumulate points.
            _previewGraph.Clear();

            if (ACSourceRow.Count > 0)
            {
                int batteryState = 0;
                const int maxRange = 2;
                const int minRange = 1;
                int forcounter = 1;

                // For any FG type other than DBP, a row whose heading contains "PMAX" must exist,
                // because pMaxOP.min and pMaxOP.max are read whenever the value does not come from
                // the charge row.
                var pMaxOP = (from row in BatteryMainGrid.Where(row => row.Heading.Contains("PMAX"))
                              select new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();
                // Likewise, for types other than DBP and DBPTVER1 a row whose heading contains
                // "PBSS" must exist, because pBSSOP is read directly.
                var pBSSOP = (from row in BatteryMainGrid.Where(row => row.Heading.Contains("PBSS"))
                              select new { min = row.Column1.ToDouble(), max = row.Column2.ToDouble() }).FirstOrDefault();

                // Only the first AC setting feeds the graph and the version 0.2 tables.
                ACSubItems selectedAcSubItem = ACSourceRow[0];

                double pNom = selectedAcSubItem.ACsourceNominalRating.Text.ToDouble();
                int chargingpercent;
                double pBSS_SUS, pBSS100s;

                foreach (ChargeItems value in _chargingRow)
                {

                    chargingpercent = value.Column2.ToInt();

                    // Rows alternate between the operating-range minimum and maximum: the counter
                    // runs 1, 2, 1, 2, so rows 1 and 3 take pBSSOP.min and rows 2 and 4 take
                    // pBSSOP.max. DBP and DBPTVER1 read the value from the charge row instead.
                    pBSS_SUS =
                        (SelectedFGType == FGTypes.DBP || SelectedFGType == FGTypes.DBPTVER1)
                        ? value.Column3.ToInt()
                        : ((maxRange > forcounter) ? pBSSOP.min : (maxRange == forcounter ? pBSSOP.max : 0));

                    pBSS100s =
                        SelectedFGType == FGTypes.DBP
                        ? value.Column4.ToInt()
                        : ((maxRange > forcounter) ? pMaxOP.min : (maxRange == forcounter ? pMaxOP.max : 0));

                    batteryState = value.Column1.ToInt();
                    // The three curves are computed per charge row in the same order, so each row
                    // adds one point to each curve in the preview graph.
                    VersionOneCalculation(Curves.NominalAC, pBSS_SUS, pBSS100s, batteryState, chargingpercent, selectedAcSubItem, true);
                    VersionOneCalculation(Curves.SmallestAC, pBSS_SUS, pBSS100s, batteryState, chargingpercent, selectedAcSubItem, true);
                    VersionOneCalculation(Curves.BatteryOnly, pBSS_SUS, pBSS100s, batteryState, chargingpercent, selectedAcSubItem, true);

                    forcounter++;
                    if (maxRange < forcounter)
                    {
                        forcounter = minRange;
                    }
                }

                DrawGraph();
            }
        }

        private void VersionOneCalculation(Curves cur, double pBatt100s, double pBatt10ms, int battValue, double pBatt_Sus, ACSubItems acSubItem, bool ChartCreation = false)
        {
            double ACsource_X = 0;
            double pACSourcePeak_max_X = 0;
            // An empty derate factor gives 0, which removes the whole adapter contribution from
            // the sustained terms.
            double pECap_SF = acSubItem.VoltageDerateFactor.Text.Length > 0
                ? acSubItem.VoltageDerateFactor.Text.ToDouble() / 100
                : 0; // %

            double pECap_SF_AC = GetVoltageDerateFactorPeakPower(acSubItem);
            double pEtaMBChar = ChargerEff.Text.ToDouble() / 100; // %
            double eOL = EOLDerating.ToDouble() / 100; // %
            double pPOP_sub = SubPeakPower.ToDouble(); // W
            double pPOP_sub_eta = SubPeakPowerEff.ToDouble() / 100; // %
            double eta_voltage = EffTDC.Text.ToDouble() / 100; // %
            // The fail-safe floor is the PL1 target for "Default" and the entered value for
            // "Custom". Any other selection gives 0, which means no floor.
            double pDC_PL2fs = objModel.FailSafeModeSelected == "Default" ? GetTargetPL1() : (objModel.FailSafeModeSelected == "Custom" ? objModel.PowerFailSafe.ToDouble() : 0);
            double pPOP = MaxPeakPower.ToDouble(); // W
            double pPOP_eta = MaxPeakPowerEff.ToDouble() / 100; // %
            double etaCurrent = EffIccmax.Text.ToDouble() / 100; // %
            double acNom = acSubItem.ACsourceNominalRating.Text.ToDouble(); // W
            // acPeak is used only as a chart label value. It is 0 unless the charger is HPB.
            double acPeak = SelectedChargerType == ChargerTypes.HPB ? acSubItem.ACsourcePeakPower.Text.ToDouble() : 0; // W

            switch (cur)
            {
                case Curves.NominalAC:
                    ACsource_X = acSubItem.ACsourceNominalRating.Text.ToDouble();
                    pACSourcePeak_max_X = GetACsourcePeakPower(acSubItem); //W
                    break;

                case Curves.SmallestAC:
                    // ARTG is used when visible. Otherwise, if AVOL and ACUR are both visible,
                    // their product is used, e.g. 20 V × 3.25 A = 65 W. If neither applies, the
                    // smallest-adapter power is 0.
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
            // These targets convert the CPU-side target into a system-side one. With a PL1 target
            // of 15 W, eta_voltage 0.9, pPOP_sub 2 W, pPOP_sub_eta 0.8 and pEtaMBChar 0.95, the
            // result is (15/0.9 + 2/0.8)/0.95 = 20.18 W.
            TARGET_PSYSPL1 = ((GetTargetPL1() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar);
            TARGET_PSYSPL2 = ((SOCTargetPL2.Text.ToDouble() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar);
            double peakPowerTime10ms = pPOP;
            // Only DPK and HPB assign limits. For any other charger type, the pl and pSysPl fields
            // keep the values from the previous call.
            if (SelectedChargerType == ChargerTypes.DPK)
            {
                if (!IsPsysEnabled) // if pSys param is false
                {
                    // The inner Min caps the available power at the target, and the outer Max
                    // raises it to the fail-safe floor, so the floor wins whenever it exceeds
                    // both.
                    pl1 = Math.Max(Math.Min((ACsource_X * pECap_SF * pEtaMBChar + pBatt_Sus * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, GetTargetPL1()), pDC_PL2fs);
                    pl2 = Math.Max(Math.Min((ACsource_X * pECap_SF * pEtaMBChar + pBatt100s * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, SOCTargetPL2.Text.ToDouble()), pDC_PL2fs);
                    // PL3 is always PL2 plus 2 W; it is never computed on its own.
                    pl3 = pl2 + 2;
                    pl4 = Math.Max(Math.Min((ACsource_X * pECap_SF * pEtaMBChar + pBatt10ms * eOL - peakPowerTime10ms / pPOP_eta) * etaCurrent, SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);
                }
                else
                {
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
                    // The battery-only curve leaves out every adapter term, so only the battery
                    // power scaled by eOL remains.
                    if (cur == Curves.BatteryOnly)
                    {
                        pl1 = Math.Max(Math.Min((pBatt_Sus * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, GetTargetPL1()), pDC_PL2fs);
                        pl2 = Math.Max(Math.Min((pBatt100s * eOL - pPOP_sub / pPOP_sub_eta) * eta_voltage, SOCTargetPL2.Text.ToDouble()), pDC_PL2fs);
                        pl3 = pl2 + 2;
                        pl4 = Math.Max(Math.Min((pBatt10ms * eOL - peakPowerTime10ms / pPOP_eta) * etaCurrent, SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                    }
                    else
                    {
                        // With HPB, the AC case is also capped by the adapter peak rating times
                        // its peak derate factor, less the sub-system peak draw. The lower of the
                        // two paths is the one kept.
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
                    // In Psys mode, PL1 and PL2 are not multiplied by eta_voltage. They are
                    // compared against the system-side targets, which match TARGET_PSYSPL1 and
                    // TARGET_PSYSPL2.
                    if (cur == Curves.BatteryOnly)
                    {
                        pSysPl1 = Math.Max(Math.Min((pBatt_Sus * eOL), (GetTargetPL1() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl2 = Math.Max(Math.Min((pBatt100s * eOL), (SOCTargetPL2.Text.ToDouble() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl3 = pSysPl2 + 2;
                        pl4 = Math.Max(Math.Min((pBatt10ms * eOL - peakPowerTime10ms / pPOP_eta) * etaCurrent, SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                    }
                    else
                    {
                        pSysPl1 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt_Sus * eOL), pACSourcePeak_max_X * pECap_SF_AC), (GetTargetPL1() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl2 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt100s * eOL), pACSourcePeak_max_X * pECap_SF_AC), (SOCTargetPL2.Text.ToDouble() / eta_voltage + pPOP_sub / pPOP_sub_eta) / pEtaMBChar), pDC_PL2fs);
                        pSysPl3 = pSysPl2 + 2;
                        pl4 = Math.Max(Math.Min(Math.Min((ACsource_X * pECap_SF + pBatt10ms * eOL * pEtaMBChar - peakPowerTime10ms / pPOP_eta) * etaCurrent,
                        (pACSourcePeak_max_X * pECap_SF_AC - peakPowerTime10ms / pPOP_eta) * eta_voltage), SOCTargetPL4.Text.ToDouble()), pDC_PL2fs);

                    }

                }
            }

            // Only chart generation passes true. Table callers read the pl fields right after each
            // call instead.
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
                var valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();

                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }
                    // Points are grouped per curve in PreviewGraph order, which is charge-row
                    // order.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>(batteryval, !IsPsysEnabled ? obj.PLCol1 : obj.PsysPLCol1));
                });

                // With no chart handler attached, the curves are built but nothing is drawn.
                if (bb != null)
                {
                    bb("L1", valueList);
                }

                valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();
                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }

                    // The x value follows the axis labels: for DBPTVER2, L2 is plotted against
                    // PBSS watts. Every other type uses the battery value.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>(SelectedFGType != FGTypes.DBPTVER2 ? batteryval : Convert.ToInt32(obj.PBSSPoint), !IsPsysEnabled ? obj.PLCol2 : obj.PsysPLCol2));
                });

                if (bb != null)
                {
                    bb("L2", valueList);
                }

                valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();
                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }

                    // For DBPTVER2, L3 is plotted against PMAX watts. This matches XAxisL3.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>(SelectedFGType != FGTypes.DBPTVER2 ? batteryval : Convert.ToInt32(obj.PMaxPoint), !IsPsysEnabled ? obj.PLCol3 : obj.PsysPLCol3));
                });
                if (bb != null)
                {
                    bb("L3", valueList);
                }

                valueList = new Dictionary<Curves, List<KeyValuePair<int, double>>>();
                PreviewGraph.ToList().ForEach(obj =>
                {
                    batteryval = obj.BatteryOnlyCondition2;
                    if (!valueList.Keys.Contains(obj.CurveType))
                    {
                        valueList.Add(obj.CurveType, new List<KeyValuePair<int, double>>());
                    }

                    // L4 uses the battery value only for DBP and PMAX watts otherwise. This
                    // matches XAxisL4, and L4 has no Psys variant.
                    valueList[obj.CurveType].Add(new KeyValuePair<int, double>((SelectedFGType == FGTypes.DBP) ? batteryval : Convert.ToInt32(obj.PMaxPoint), obj.PLCol4));
                });

                if (bb != null)
                {
                    bb("L4", valueList);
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
            // A missing battery row makes every battery input 0.
            int callModel_BattState = maxStateOfChargeBatt?.Column2.ToInt() ?? 0;
            // PBSS comes from the charge row for DBP and DBPTVER1. Other types use the pBSSMax
            // argument.
            int callModel_PBSS = (SelectedFGType == FGTypes.DBP || SelectedFGType == FGTypes.DBPTVER1) ? maxStateOfChargeBatt?.Column3.ToInt() ?? 0 : pBSSMax;
            int callModel_PMAX = SelectedFGType == FGTypes.DBP ? maxStateOfChargeBatt?.Column4.ToInt() ?? 0 : pMax;

            int callModel_BATT_CHARGING = maxStateOfChargeBatt?.Column1.ToInt() ?? 0;

            // Curves.NONE matches no case in the switch, so the adapter terms are 0 for this row.
            VersionOneCalculation(Curves.NONE, callModel_PBSS, callModel_PMAX, callModel_BATT_CHARGING, callModel_BattState, acSubItem);
            // Each call overwrites the shared pl and pSysPl fields, so its row must be created
            // before the next call.
            string heading = "SOC PL Target";
            CreateRow(ref lstRow, heading);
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
            _mathFunctions.Clear();
            _upperMathFunctions.Clear();
            var strAcpiObject = objModel.ACPIObjectSelected;

            // "ARTG" and "ARTG and AP01" select ARTG. The two AVOL/ACUR strings select ACUR, and
            // anything else selects ALL.
            ACPIObject acpiObject = (strAcpiObject == "ARTG" || strAcpiObject == "ARTG and AP01") ? ACPIObject.ARTG :
                (strAcpiObject == "AVOL, ACUR and AP01" || strAcpiObject == "AVOL and ACUR") ? ACPIObject.ACUR :
                (strAcpiObject == "AVOL, ACUR and AP01" || strAcpiObject == "AVOL and ACUR") ? ACPIObject.AVOL : ACPIObject.ALL;

            if (acpiObject == ACPIObject.ARTG || acpiObject == ACPIObject.ACUR || acpiObject == ACPIObject.AVOL)
            {
                CalculateMathAssignment(acpiObject);
            }
            else
            {
                CalculateMathAssignment(ACPIObject.ALL);
            }

            // Fail-safe entries are added before duplicates are removed, so duplicates they
            // introduce are removed too.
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

            var plAPG = new[] { PLType.L1, PLType.L2, PLType.L3, PLType.L4 };

            if (acpiObject == ACPIObject.ARTG)
            {
                // ARTG produces a Watts table and a DC table. ACUR and AVOL produce a VoltsAmpere
                // table and a DC table.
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
                // ALL produces three tables: VoltsAmpere, Watts, then DC.
                this.GeneratePreviewTableForVersion02(ACPIObject.ACUR, plAPG, false, 2, AC_vs_DC_Modes.VoltsAmpere);
                this.GeneratePreviewTableForVersion02(ACPIObject.ARTG, plAPG, true, 1, AC_vs_DC_Modes.Watts);
                this.GeneratePreviewTableForVersion02(acpiObject, plAPG, false, 0, AC_vs_DC_Modes.DC);
            }
        }
        #endregion
    }
}
