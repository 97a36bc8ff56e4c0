using System;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Xml.Serialization;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.PowerBoss.Common;
using Intel.NORLAVEX.PowerBoss.Runner.PowerBoss;
using Intel.PowerBoss.Common;
using Intel.PowerBoss.Common.BuiltInAcpiTables;
using Intel.PowerBoss.Common.Fabric;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public partial class PowerBossViewModel: ViewModelBase
    {
        /// <summary>
        /// Appends one AC source row, seeding its values from the last existing row, or from the
        /// loaded settings when there are none yet, then refreshes the source warnings.
        /// </summary>
        private void AddACExecute(object parameter)
        {
            dynamic _acSubItems;
            bool PLSettingSelectionFlag = false;
            
            if (ACSourceRow.Count > 0)
            {
                _acSubItems = this.ACSourceRow;
            }
            else
            {
                _acSubItems = this.deserializedXML.Page.ACSource.ACSubItems;
                PLSettingSelectionFlag = true;
            }


            // The new number is the last row's final heading character plus one, so "AC Source 3"
            // gives "AC Source 4"; only that one character is read, so a two-digit heading yields
            // a wrong number.
            string index = this.ACSourceRow.Count > 0 ? this.ACSourceRow[this.ACSourceRow.Count - 1].Heading.Substring(this.ACSourceRow[this.ACSourceRow.Count - 1].Heading.Length - 1, 1) : "0";

            // The break at the end means only the first item is copied, and an empty source adds
            // no row but still refreshes the warnings.
            foreach (dynamic subItem in _acSubItems)
            {
                Model.ACSubItems acComp = new Model.ACSubItems();
                acComp.Heading = "AC Source " + (Convert.ToInt32(index) + 1);
                Model.ACsourceNominalRating nominalRating = new Model.ACsourceNominalRating() { DisplayText = subItem.ACsourceNominalRating.DisplayText, Text = subItem.ACsourceNominalRating.Text };
                Model.ACsourcePeakPower peakPower = new Model.ACsourcePeakPower() { DisplayText = subItem.ACsourcePeakPower.DisplayText, Text = subItem.ACsourcePeakPower.Text, IsEnabled = !IsAP01Enable };
                Model.VoltageDerateFactor derateFactor = new Model.VoltageDerateFactor() { DisplayText = subItem.VoltageDerateFactor.DisplayText, Text = subItem.VoltageDerateFactor.Text };
                Model.VoltageDerateFactorPeakPower derateFactorPeakPower = new Model.VoltageDerateFactorPeakPower() { DisplayText = subItem.VoltageDerateFactorPeakPower.DisplayText, Text = subItem.VoltageDerateFactorPeakPower.Text, IsEnabled = !IsAP01Enable };

                Model.ACSubItems acSubItem = acComp;
                acSubItem.ACsourceNominalRating = nominalRating;
                acSubItem.ACsourcePeakPower = peakPower;
                acSubItem.VoltageDerateFactor = derateFactor;
                acSubItem.VoltageDerateFactorPeakPower = derateFactorPeakPower;
                Model.SmallestARTG sARTG = new Model.SmallestARTG() { DisplayText = subItem.SmallestARTG.DisplayText, Text = subItem.SmallestARTG.Text, IsVisible = ACPIObjectVisibility };
                acSubItem.SmallestARTG = sARTG;
                Model.SmallestAVOL sAVOL = new Model.SmallestAVOL() { DisplayText = subItem.SmallestAVOL.DisplayText, Text = subItem.SmallestAVOL.Text, IsVisible = ACPIObjectVisibility };
                acSubItem.SmallestAVOL = sAVOL;
                Model.SmallestACUR sACUR = new Model.SmallestACUR() { DisplayText = subItem.SmallestACUR.DisplayText, Text = subItem.SmallestACUR.Text, IsVisible = ACPIObjectVisibility };
                acSubItem.SmallestACUR = sACUR;
                ACSourceRow.Add(acComp);
                this.PLSetting.Add(acComp.Heading);
                // The new heading becomes the selected setting only for the first row, built from
                // the loaded settings.
                if (PLSettingSelectionFlag)
                {
                    this.PLSettingSelection = acComp.Heading;
                }
                // Nominal rating and derate factor carry the new row as their Tag; the peak power
                // fields are watched by the same handler but get no Tag.
                nominalRating.DataGridTextColumnChanged += OnACsourceRatingChange;
                nominalRating.Tag = acComp;
                peakPower.DataGridTextColumnChanged += OnACsourceRatingChange;
                derateFactor.DataGridTextColumnChanged += OnACsourceRatingChange;
                derateFactor.Tag = acComp;
                derateFactorPeakPower.DataGridTextColumnChanged += OnACsourceRatingChange;
                break;
            }
            // Runs whether or not a row was added.
            ACSourceWarning();
        }
    }
}
