namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using Common;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Win32;
    using Model;
    using System.Xml.Linq;
    using ExtensionMethods;
    using System.Timers;
	
    /// <summary>
    /// PowerBoss View Model
    /// </summary>
    public partial class PowerBossViewModel : ViewModelBase
    {
        /// <summary>
        /// Batteries the state of charge warning.
        /// </summary>
        private void BatteryStateOfChargeWarning()
        {
            double targetPpl1 = this.GetTargetPL1();
            double maxPeakPower = MaxPeakPower.ToDouble();
            double pmaxEfficiency = MaxPeakPowerEff.ToDouble() / 100;
            double powerConverter = EffIccmax.Text.ToDouble() / 100;
            double eol = EOLDerating.ToDouble() / 100;
            double subPeakPower = SubPeakPower.ToDouble();
            double psuEfficiency = SubPeakPowerEff.ToDouble() / 100;
            double powerdeliveryEfficiency = EffTDC.Text.ToDouble() / 100;
            string warningMessage = "The system is not capable to boot without AC source when battery {0} is less than or equal to {1}\n";
            string row1Battery = string.Empty;
            string row2Battery = string.Empty;
            string title = string.Empty;
            BatteryStateOfChargeWarningText = string.Empty;
            // VER01 grids label the row as a range, while other versions label it as the smallest
            // value.
            string headerText = SelectedPowerBossVersion == PowerBossVersion.VER01 ? "PMAX Range" : "Smallest value in PMAX";
            // The heading to look for depends on the version; only the first matching row is used,
            // and its upper PMAX bound becomes the pack limit.
            var smallestPmax = BatteryMainGrid.Where(row => row.Heading.Contains(headerText))
                                 .Select(row =>
                                     new
                                     {
                                         PmaxFrom = row.Column1.ToDouble(),
                                         PmaxTo = row.Column2.ToDouble(),
                                         PackWatts = row.Column3.ToInt()
                                     }).FirstOrDefault();
            double maxWatts = smallestPmax != null ? smallestPmax.PmaxTo : 0;

            foreach (ChargeItems item in _chargingRow)
            {
                double batteryState = item.Column2.ToDouble();
                // Only the DBPTVER1 fuel gauge type reports pack watts per charge row; every other
                // type reuses the single PMAX value from the battery grid, which is 0 when no
                // matching row exists.
                double row = SelectedFGType == FGTypes.DBPTVER1 ? item.Column4.ToDouble() : maxWatts;
                // Usable peak power at this charge level: pack watts derated for end of life,
                // minus the peak load drawn through its converter efficiency, then scaled by the
                // ICCmax path efficiency. Example: 60 W pack, 90% derating, 30 W peak at 75%, 90%
                // converter gives ((54 - 40) * 0.9) = 12.6 W.
                double maximumPower = ((row * eol) - (maxPeakPower / pmaxEfficiency)) * powerConverter;
                // Sub-peak headroom uses the charge value itself as the energy figure, derated and
                // reduced by the sub-peak load at PSU efficiency; a negative result means the pack
                // cannot carry the sub-peak load at that charge.
                double subpeakPower = ((batteryState * eol) - (subPeakPower / psuEfficiency)) * powerdeliveryEfficiency;

                if (SelectedFGType == FGTypes.DBPTVER1)
                {
                    title = "state-of-charge";
                    // For DBPTVER1 a row is flagged when either the peak headroom falls below the
                    // PL1 target or the sub-peak headroom goes negative.
                    if (maximumPower < targetPpl1 || subpeakPower < 0)
                    {
                        string messageToAdd = string.Format("{0}%", item.Column1);
                        // Each new entry is prepended with a trailing comma, so the list reads
                        // newest first and always ends with one extra comma, e.g. "10%,5%,".
                        row1Battery = string.Join(",", messageToAdd, row1Battery);
                    }
                }
                else if ((SelectedFGType == FGTypes.DBPTVER1 || SelectedFGType == FGTypes.DBPTVER2) && subpeakPower < 0)
                {
                    title = "state-of-charge";
                    string messageToAdd1 = string.Format("{0}%", item.Column1);
                    row1Battery = string.Join(",", messageToAdd1, row1Battery);
                }
            }

            if (SelectedFGType == FGTypes.DBPTVER1 || SelectedFGType == FGTypes.DBPTVER2)
            {
                // The PMAX check runs once with the grid value rather than per row, so it raises
                // at most one PMAX entry regardless of how many charge rows exist.
                double maximumPower = ((maxWatts * eol) - (maxPeakPower / pmaxEfficiency)) * powerConverter;
                if (maximumPower < targetPpl1)
                {
                    row2Battery = string.Format("{0}", maxWatts);
                }
            }

            // The warning panel shows if either list has an entry; the text was reset at the
            // start, so stale warnings never remain.
            HasBatteryWarning = row1Battery.Length > 0 || row2Battery.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

            if (row1Battery.Length > 0)
            {
                // Removes the trailing comma left by the prepend in the loop; row1Battery is
                // non-empty here, so a comma is always present.
                BatteryStateOfChargeWarningText = string.Format(warningMessage, title, row1Battery.Remove(row1Battery.LastIndexOf(","), 1));
            }
            if (row2Battery.Length > 0)
            {
                // Appended after the state-of-charge line so both warnings can appear together,
                // each ending with a newline from the format string.
                BatteryStateOfChargeWarningText += string.Format(warningMessage, "PMAX", row2Battery);
            }
        }

        /// <summary>
        /// Triggers the on text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void TriggerOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.az != null)
            {
                this.az(sender, e);
            }
        }

        /// <summary>
        /// Clears the collection of.
        /// </summary>
        private void ClearCollection()
        {
            this._gridOutTable.Clear();
            this._gridACSource.Clear();
            this._previewGraph.Clear();
            this._mathFunctions.Clear();
            this._upperMathFunctions.Clear();
            this._upperOutputMathFunctions.Clear();
        }

        /// <summary>
        /// Previous the execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void PreviousExecute(object parameter)
        {
            // Going forward from tab 4 jumps straight to 6, so going back from 6 must also skip
            // tab 5 unless the user reached 6 through the input list, which moves to tab 5 first.
            if (!this.inputList && this.TabIndex == 6)
            {
                this.TabIndex -= 2;
            }
            else
            {
                this.TabIndex -= 1;
            }

            // Moving back can only land on 8 from 9, where VER02 may have shown the download
            // button; it is hidden again here.
            if (this.TabIndex == 8 && this.SelectedPowerBossVersion == PowerBossVersion.VER02)
            {
                this.DownLoadVisibility = Visibility.Collapsed;
            }

            // The input list flag only affects one backward step; it is cleared so later back
            // presses move one tab at a time.
            this.inputList = false;

            if (this.TabIndex == 0)
            {
                this.BtnpreVisability = "Collapsed";
            }

            // Any backward move leaves the last page, so Next comes back and Run and Remove are
            // hidden.
            this.BtnNextVisability = "Visible";
            this.BtnRunVisibility = "Collapsed";
            this.BtnRemoveVisability = Visibility.Collapsed;
        }

        /// <summary>
        /// Determines whether this instance [can execute previous] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute previous] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool PreviousCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can execute condition column] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute condition column] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool ConditionColumnCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Inpus the list command handler execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void InpuListCommandHandlerExecute(object parameter)
        {
            this.inputList = true;

            // The input list only advances from tab 4, moving to tab 5 instead of the usual jump
            // to 6.
            if (TabIndex == 4)
            {
                this.TabIndex += 1;
                this.BtnpreVisability = "Visible";
                this.BtnNextVisability = "Visible";
            }
        }

        /// <summary>
        /// Inpus the list command handler can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Bool type.</returns>
        private bool InpuListCommandHandlerCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command handler can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute run] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool RunCommandHandlerCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command handler execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void RunCommandHandlerExecute(object parameter)
        {
            try
            {
                this.BtnNextVisability = "Collapsed";
                this.BtnpreVisability = "Visible";
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

          
        }
        /// <summary>
        /// Nexts the execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void NextExecute(object parameter)
        {
            // Tab-specific work happens before the index moves, so it acts on the page being left.
            if (TabIndex == 1)
            {
                // Leaving tab 1 presets the power limits for the chosen chip and drops AC source
                // rows so they are rebuilt from the new limits.
                UpdatePLValuesBasedOnSKU();

                this._gridACSource.Clear();
            }
            else if (TabIndex == 3)
            {
                // The battery warning is computed when leaving tab 3, so it reflects the battery
                // inputs just entered.
                BatteryStateOfChargeWarning();
            }

            // Tab 5 is skipped on the normal path; the AC source warning is refreshed for the page
            // reached.
            if (this.TabIndex == 4)
            {
                this.TabIndex += 2;
                this.ACSourceWarning();
            }
            else
            {
                this.TabIndex += 1;
            }

            if (this.TabIndex == 7)
            {
                this.BtnNextVisability = "Visible";
                this.BtnRunVisibility = "Collapsed";
                this.BtnpreVisability = "Visible";
                this.ChartVisibility = this.SelectedPowerBossVersion == PowerBossVersion.VER02 ? Visibility.Visible : Visibility.Collapsed;

                // The chart and its data are built only for VER02; VER01 keeps it hidden.
                if (this.SelectedPowerBossVersion == PowerBossVersion.VER02)
                {
                    GenerateGraph();
                    UpdateChartLabels();
                }
            }

            if (this.TabIndex == 8)
            {
                // On tab 8 only VER02 has a further page, so Next stays visible just for it.
                this.BtnNextVisability = this.SelectedPowerBossVersion == PowerBossVersion.VER02 ? "Visible" : "Collapsed";
                this.BtnRunVisibility = "Visible";
                // Remove is offered only when the output table has rows to remove.
                this.BtnRemoveVisability = this.ControlGridOutTableSource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

                if (this.SelectedPowerBossVersion == PowerBossVersion.VER02)
                {
                    GeneratePreviewTableForVersion02();
                    this.LabelVisibility = Visibility.Visible;
                }
                
                this.DownLoadVisibility = Visibility.Collapsed;
            }

            if (this.TabIndex == 9)
            {
                this.BtnNextVisability = "Collapsed";

                if (this.SelectedPowerBossVersion == PowerBossVersion.VER02)
                {
                    GenerateUpperOutPutTable();
                    // Download appears only when the upper output table produced rows.
                    this.DownLoadVisibility = this._upperOutputMathFunctions.Count() > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            this.BtnpreVisability = "Visible";

            if (this.IsPsysEnabled)
            {
                this.PlVisibility = Visibility.Collapsed;
                this.PsysVisibility = Visibility.Visible;
            }
            else if (!this.IsPsysEnabled)
            {
                this.PlVisibility = Visibility.Visible;
                this.PsysVisibility = Visibility.Collapsed;
            }
        }

        private void UpdatePLValuesBasedOnSKU()
        {           
            // Exact string match against the chip model; an unknown model changes none of the
            // limit fields and does not rebuild the preview table.
            if (this.objModel.SOCSKUSelected == "Y22 4W")
            {
                // Arguments in order: TDP, PL1, default PL2, default PL4, extreme PL2, extreme
                // PL4.
                this.PLValuesBasedOnSku("4.5", "4.5", "15.0", "30.0", "15.0", "30.0");
            }
            else if (this.objModel.SOCSKUSelected == "U22 15W")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "25.0", "43.0", "29.0", "51.0");
            }
            else if (this.objModel.SOCSKUSelected == "U22 15W SR17")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "29.0", "43.0", "29.0", "51.0");
            }
            else if (this.objModel.SOCSKUSelected == "U42 15W")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "44.0", "71.0", "51.0", "71.0");
            }
            else if (this.objModel.SOCSKUSelected == "U23e_15W")
            {
                this.PLValuesBasedOnSku("15.0", "15.0", "33.0", "40.0", "43.0", "66.0");
            }
            else if (this.objModel.SOCSKUSelected == "U23e_28W")
            {
                this.PLValuesBasedOnSku("28.0", "28.0", "38.0", "46.0", "56.0", "86.0");
            }
            else if (this.objModel.SOCSKUSelected == "H42_45W")
            {
                this.PLValuesBasedOnSku("45.0", "45.0", "60.0", "86.0", "63.0", "90.0");
            }
            else if (this.objModel.SOCSKUSelected == "H44e_45W")
            {
                this.PLValuesBasedOnSku("45.0", "45.0", "60.0", "87.0", "115.0", "183.0");
            }
            else if (this.objModel.SOCSKUSelected == "H44e_65W")
            {
                this.PLValuesBasedOnSku("65.0", "65.0", "82.0", "118.0", "115.0", "183.0");
            }
            else if (this.objModel.SOCSKUSelected == "H22_35W")
            {
                this.PLValuesBasedOnSku("35.0", "35.0", "60.0", "76.0", "63.0", "80.0");
            }
            else if (this.objModel.SOCSKUSelected == "H44e_35W")
            {
                // This model has no extreme-free PL4 default, so the default PL4 field is set to
                // an empty string.
                this.PLValuesBasedOnSku("35.0", "35.0", "44.0", "", "96.0", "135.0");
            }
            else if (this.objModel.SOCSKUSelected == "S22/21_35W")
            {
                this.PLValuesBasedOnSku("35.0", "35.0", "55.0", "72.0", "51.0", "0.0");
            }
            else if (this.objModel.SOCSKUSelected == "S42_65W")
            {
                this.PLValuesBasedOnSku("47.0", "47.0", "59.0", "74.0", "54.0", "0.0");
            }
            else if (this.objModel.SOCSKUSelected == "S42_35W")
            {
                this.PLValuesBasedOnSku("35.0", "35.0", "55.0", "76.0", "65.0", "90.0");
            }
            else if (this.objModel.SOCSKUSelected == "S42_91W")
            {
                this.PLValuesBasedOnSku("91.0", "91.0", "113.0", "140.0", "113.0", "151.0");
            }
        }

        private void PLValuesBasedOnSku(string socTDP, string socTargetPL1, string defaultSocTargetPL2, string defaultSocTargetPL4, string extremeSocTargetPL2, string extremeSocTargetPL4)
        {
            SOCTDP.Text = socTDP;
            SOCTargetPL1.Text = socTargetPL1;

            // PL2 and PL4 are set only for the two recommended choices; any other selection keeps
            // the values the user typed, while TDP and PL1 are always overwritten.
            if (this._SOCPLDropDownSelected == "Recommended Default")
            {
                SOCTargetPL2.Text = defaultSocTargetPL2;
                SOCTargetPL4.Text = defaultSocTargetPL4;
            }
            else if (this._SOCPLDropDownSelected == "Recommended Extreme")
            {
                SOCTargetPL2.Text = extremeSocTargetPL2;
                SOCTargetPL4.Text = extremeSocTargetPL4;
            }

            this.GenerateTopPreviewTable();
        }

        /// <summary>
        /// Determines whether this instance [can execute next] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute next] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool NextCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Selects the execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void SelectExecute(object parameter)
        {
            int index = this.ACSourceRow.IndexOf(parameter as ACSubItems);

            // IndexOf returns -1 when the parameter is not an AC row, so only rows in the list
            // change the selection; the preview table is rebuilt either way.
            if (index > -1 && index < this.ACSourceRow.Count)
            {
                ACSubItems item = parameter as ACSubItems;

                if (item != null)
                {
                    this.PLSettingSelection = item.Heading;

                    // The extra row handling runs only for VER01.
                    if (this.SelectedPowerBossVersion == PowerBossVersion.VER01)
                    {
                        this.Test(this.ACSourceRow, item.Heading);
                    }
                }
            }

            this.GenerateTopPreviewTable();
        }

        /// <summary>
        /// Selects the can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute select] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool SelectCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Removes the AC execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void RemoveACExecute(object parameter)
        {
            int index = this.ACSourceRow.IndexOf(parameter as ACSubItems);

            if (index > -1 && index < this.ACSourceRow.Count)
            {
                ACSubItems item = parameter as ACSubItems;

                if (item != null)
                {
                    // The row's setting is dropped before the row itself, and the warning is
                    // refreshed even when nothing was removed.
                    this.PLSetting.Remove(item.Heading);
                }

                this.ACSourceRow.RemoveAt(index);
            }

            this.ACSourceWarning();
        }

        /// <summary>
        /// Determines whether this instance [can execute remove ac] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns> True if conditions satisfied otherwise False</returns> 
        private bool RemoveACCanExecute(object parameter)
        {
            return true;
        }      
    }
}
