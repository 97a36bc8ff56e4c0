namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    using Common;
    using ExtensionMethods;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.ViewModels;
    using Microsoft.Practices.ServiceLocation;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;


    public partial class PowerBossViewModel : ViewModelBase
    {

        #region Properties

        /// <summary>
        /// This writes the condition table as comma-separated text with ", " between fields, one
        /// line per entry in _upperMathFunctions. A column appears only while its header is
        /// visible. BATTERY is always included.
        /// </summary>
        private string PrepareDataforCondtionalTableVer02()
        {
            StringBuilder strCSV = new StringBuilder();
            List<string> strHeaderRow = new List<string>();
            // The visibility checks here must stay in the same order as the row checks below, or
            // the values will sit under the wrong headers.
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

                // BATTERY has no visibility check, which matches the header that is always
                // present.
                strRowItem.Add(outputModel.Battery);

                if (PMAXHeaderVisibility == System.Windows.Visibility.Visible)
                    strRowItem.Add(outputModel.PMax_min);

                if (PBSSHeaderVisibility == System.Windows.Visibility.Visible)
                    strRowItem.Add(outputModel.PBSS_min);

                strCSV.Append(string.Join(", ", strRowItem)).Append(Environment.NewLine);
            }

            return strCSV.ToString();
        }
        /// <summary>
        /// This writes the action table with the same row order as the condition table, so line N
        /// of both files describes the same entry.
        /// </summary>
        private string PrepareDataforActionTableVer02()
        {
            StringBuilder strCSV = new StringBuilder();
            List<string> strHeaderRow = new List<string>();

            // Only the header names change with Psys. The first three values still come from
            // PLType01 to PLType03 in both cases.
            strHeaderRow = !IsPsysEnabled ?
                new List<string>() { "PL1", "PL2", "PL3" } :
                new List<string>() { "PsysPL1", "PsysPL2", "PsysPL3" };

            // These three column names are appended after the PL names, matching the last three
            // values of each row.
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
            get
            {
                return _artgHeader;
            }
            set
            {
                // The change notification is raised only when the value actually differs, so
                // setting the same text again does not refresh bindings.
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
            set
            {
                // Visibility is an enum, so the comparison is by value, and no notification is
                // sent when the value is unchanged.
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
        /// <summary>
        /// gets or sets the status of the ACURHeaderVisibility property
        /// </summary>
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
            List<Row> list = new List<Row>();
            string heading = string.Empty;
            // Version01 previews the AC source whose background is "Yellow", or null if none is.
            // Other versions always take the first AC source row, which throws when the list is
            // empty.
            ACSubItems ACsource = (SelectedPowerBossVersion == PowerBossVersion.Version01 ? ACSourceRow.FirstOrDefault(a => (a.BackgroundColor == "Yellow")) : ACSourceRow[0]);
            // The preview uses the charge row with the largest Column1 value. It is null when
            // there are no charge rows.
            ChargeItems chargeModel = _chargingRow.OrderByDescending(obj => obj.Column1.ToInt()).FirstOrDefault();
            // If no "PMAX Range" row exists, the maximum falls back to 0. The same applies to
            // "PBSS Range" below.
            double pMaxmAX = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.max ?? 0;
            double pbssMax = BatteryMainGrid.Where(row => row.Heading.Contains("PBSS Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.max ?? 0;
            if (SelectedPowerBossVersion == PowerBossVersion.Version01)
            {
                // The order is fixed: SOC target, AC only, battery only, then AC plus battery.
                // Each NewCalculation call overwrites the shared PL fields that the following
                // CreateRow reads.
                NewCalculation(BattType.NONE);
                heading = "SOC PL Target";
                CreateRow(ref list, heading);

                NewCalculation(BattType.ACOnly, null, ACsource);
                heading = "AC only PL setting";
                CreateRow(ref list, heading);
                heading = "Batt only PL setting";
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
                MainGrid.Row = list;
                ay?.Invoke(MainGrid);
            }
            else
            {
                // Convert.ToInt32 on a double rounds to the nearest integer, with halves going to
                // the even one. So 12.5 becomes 12 and 13.5 becomes 14 before the Version02
                // preview sees them.
                GenerateTopPreviewTableForVerion2(ref list, ACsource, chargeModel, Convert.ToInt32(pMaxmAX), Convert.ToInt32(BatteryMainGrid.Where(row => row.Heading.Contains("PMAX Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.min ?? 0), Convert.ToInt32(pbssMax), Convert.ToInt32(BatteryMainGrid.Where(row => row.Heading.Contains("PBSS Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault()?.min ?? 0));
                MainGrid.Row = list;
                ay?.Invoke(MainGrid);
            }
        }


        /// <summary>
        /// This appends one preview row to the list. Col1 to Col4 hold PL1 to PL4 and Col5 to Col7
        /// hold Psys PL1 to PL3, formatted with "F", which gives two decimals in the current
        /// culture.
        /// </summary>
        private void CreateRow(ref List<Row> lstRow, string heading)
        {
            Row objRow = new Row();
            // Every heading except "SOC PL Target" copies the pl1 to pSysPl3 fields as they are
            // right now. CreateRow must therefore come directly after the NewCalculation call for
            // that case, or the row gets the previous case's values.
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
                // The PL3 target is PL2 plus 2, capped at PL4. With PL2 = 20 and PL4 = 40 this
                // gives 22; with PL2 = 25 and PL4 = 26 it gives 26.
                objRow.Col3 = Math.Min(SOCTargetPL2.Text.ToDouble() + 2, SOCTargetPL4.Text.ToDouble()).ToString("F");
                objRow.Col4 = SOCTargetPL4.Text.ToDouble().ToString("F");
                objRow.Col5 = TARGET_PSYSPL1.ToString("F");
                objRow.Col6 = TARGET_PSYSPL2.ToString("F");
                // The Psys PL3 target is Psys PL2 plus 2 with no upper cap, unlike the non-Psys
                // PL3 above.
                objRow.Col7 = (TARGET_PSYSPL2 + 2).ToString("F");
            }
            lstRow.Add(objRow);
        }

        /// <summary>
        /// This builds the AC plus battery models for every AC source and charge row. The
        /// fuel-gauge type decides whether none, one or both of the PMAX and PBSS ranges are swept.
        /// It does nothing when there are no AC source rows.
        /// </summary>
        private void GenerateTableForACBatt()
        {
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
                    // Peak power is used only for the HPB charger type, and only when the Psys
                    // selection is exactly "No" or "Yes". Otherwise it is 0.
                    double peakPower = SelectedChargerType == ChargerTypes.HPB && (objModel.PsysEnabledSelected == "No" || objModel.PsysEnabledSelected == "Yes") ? objACSource.ACsourcePeakPower.Text.ToDouble() : 0;
                    foreach (ChargeItems objCharge in _chargingRow)
                    {
                        iCharge = objCharge.Column1.ToInt();
                        if (SelectedFGType == FGTypes.NODBPT)
                        {
                            NewCalculation(Common.BattType.ACBatt, objCharge, objACSource);
                            GenerateModel(ac, iCharge, peakPower);
                        }
                        else if (SelectedFGType == FGTypes.DBPTVER1)
                        {
                            // The PMAX value is reset for every charge row so that each row gets
                            // the full sweep.
                            pMaxmax = param1.max;

                            // This sweeps PMAX downward from max to min, both included. With max
                            // 50, min 30 and step 10 it runs for 50, 40 and 30, so three models
                            // per charge row.
                            while (pMaxmax >= param1.min)
                            {
                                NewCalculation(Common.BattType.ACBatt, objCharge, objACSource, pMaxmax);
                                GenerateModel(ac, iCharge, peakPower, pMaxmax);
                                pMaxmax -= param1.stepsize;
                            }
                        }
                        else if (SelectedFGType == FGTypes.DBPTVER2)
                        {
                            // PBSS is the outer sweep and PMAX the inner one. The row count is AC
                            // sources × charge rows × PBSS steps × PMAX steps. For example, 2 × 3
                            // × 3 × 3 gives 54 rows.
                            pbssMax = param2.max;
                            while (pbssMax >= param2.min)
                            {
                                // PMAX must be reset for each PBSS step. Without this, only the
                                // first PBSS value would get any PMAX rows.
                                pMaxmax = param1.max;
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

        /// <summary>
        /// This builds one AC-only model for each AC source row and nothing when that list is
        /// empty.
        /// </summary>
        private void GenerateTableForACOnly()
        {
            if (ACSourceRow.Count > 0)
            {
                foreach (ACSubItems objACSource in ACSourceRow)
                {
                    double ac = objACSource.ACsourceNominalRating.Text.ToDouble();
                    // For AC only, peak power counts only with an HPB charger and Psys disabled.
                    // Otherwise 0 is passed.
                    double peakPower = SelectedChargerType == ChargerTypes.HPB && !IsPsysEnabled ? objACSource.ACsourcePeakPower.Text.ToDouble() : 0;
                    // A null charge item marks this as an AC-only case, and the charge level given
                    // to GenerateModel is 0.
                    NewCalculation(BattType.ACOnly, null, objACSource);
                    GenerateModel(ac, 0, peakPower);
                }
            }
        }

        /// <summary>
        /// This builds the battery-only models. NODBPT gives one model per charge row, while the
        /// DBPT types add PMAX sweeps, or PBSS and PMAX sweeps.
        /// </summary>
        private void GenerateTableForBattOnly()
        {
            switch (SelectedFGType)
            {

                case FGTypes.NODBPT:
                    if (_chargingRow.Count > 0)
                    {
                        int iCnt;
                        for (iCnt = 0; iCnt < _chargingRow.Count; iCnt++)
                        {
                            // Battery-only rows carry no AC source, so both the AC rating and the
                            // peak power are 0.
                            NewCalculation(BattType.BattOnly, _chargingRow[iCnt]);
                            GenerateModel(0, _chargingRow[iCnt].Column1.ToInt(), 0);
                        }
                    }
                    break;


                case FGTypes.DBPTVER1:
                    // This sweep runs only when at least one AC source row exists, even though it
                    // reads only charge rows and the PMAX range.
                    if (ACSourceRow.Count > 0)
                    {
                        var param1 = BatteryMainGrid.Where(row => row.Heading.Contains("PMAX Range")).Select(row => new { max = row.Column1.ToDouble(), min = row.Column2.ToDouble(), stepsize = row.Column3.ToInt() }).FirstOrDefault();
                        double pMaxmax = param1.max;
                        int iCharge = 0;
                        foreach (ChargeItems objCharge in _chargingRow)
                        {
                            // The PMAX value is reset for each charge row so every row gets the
                            // same PMAX values, from max down to min.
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
                            // The PBSS value is reset for each charge row so every row gets the
                            // full PBSS × PMAX grid.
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
            // The fail-safe case passes no charge, AC or range values and produces a single model
            // with AC, charge and peak power all 0.
            NewCalculation(BattType.FailSafe);
            GenerateModel(0, 0, 0);
        }

    }
}
