/*
 * Holds the state behind the PowerBoss settings form: string lists of options, the value picked
 * for several of them, a group of battery-only condition fields and four Visibility flags. Most
 * selection setters compare the new value with the stored one and call NotifyPropertyChanged only
 * on a real change. The family, Psys and charger-type selections also call
 * TriggerDropDownSelectionChanged(null) after notifying. Most lists and plain strings are
 * auto-properties with no initializer, so they are null until a caller assigns them, and assigning
 * them raises no notification.
 */
using System;
using System.Collections.Generic;
using Intel.NORLAVEX.PowerBoss.ViewModel;
using Intel.NORLAVEX.Common.Models;
using System.Windows;

namespace Intel.NORLAVEX.PowerBoss.Model
{
    public class PowerBossData : ViewModelBase
    {
        /// <summary>
        /// Unlike the other option lists, the SKU list starts as an empty list rather than null.
        /// Its setter calls Equals on it, so it has to stay non-null.
        /// </summary>
        private List<string> socSKU = new List<string>();
        /// <summary>
        /// The selected-value fields start as empty strings, not null, because their setters call
        /// Equals on the current value. Any of them other than the SKU selection and power
        /// fail-safe values set to null would make the next assignment throw.
        /// </summary>
        string failSafeModeSelected = string.Empty;
        string socFamilySelected = string.Empty;
        string socSKUSelected = string.Empty;
        string psysEnabledSelected = string.Empty;
        string chargerTypeSelected = string.Empty;
        string _versionSelected = string.Empty;
        string _acpiSelected = string.Empty;
        string fgTypeSelected = string.Empty;
        string powerFailSafe = string.Empty;

        public PowerBossData()
        {
            // EnableTracking is the constructor's only step and runs before any property is
            // assigned, so at that point every field still holds its initializer value.
            EnableTracking();
        }
        /// <summary>
        /// The battery-only fields form three numbered condition, Compartor and argument sets but
        /// only two operator fields. None of their setters raises a notification; the int fields
        /// default to 0 and the strings to null.
        /// </summary>
        int batteryOnlyCaseId;
        public int BatteryOnlyCaseId
        {
            get
            {
                return batteryOnlyCaseId;
            }
            set
            {
                  batteryOnlyCaseId = value;
            }
        }
        string batteryOnlyCondition1;
        public string BatteryOnlyCondition1
        {
            get
            {
                return batteryOnlyCondition1;
            }
            set
            {
                batteryOnlyCondition1 = value;
            }
        }

        string batteryOnlyCompartor1;
        public string BatteryOnlyCompartor1
        {
            get
            {
                return batteryOnlyCompartor1;
            }
            set
            {
                batteryOnlyCompartor1 = value;
            }
        }
        int batteryOnlyArgument1;
        public int BatteryOnlyArgument1
        {
            get
            {
                return batteryOnlyArgument1;
            }
            set
            {
                  batteryOnlyArgument1 = value;
            }
        }

        string batteryOnlyOperator1;
        public string BatteryOnlyOperator1
        {
            get
            {
                return batteryOnlyOperator1;
            }
            set
            {
                batteryOnlyOperator1 = value;
            }
        }

        string batteryOnlyCondition2;
        public string BatteryOnlyCondition2
        {
            get
            {
                return batteryOnlyCondition2;
            }
            set
            {
                batteryOnlyCondition2 = value;
            }
        }

        string batteryOnlyCompartor2;
        public string BatteryOnlyCompartor2
        {
            get
            {
                return batteryOnlyCompartor2;
            }
            set
            {
                batteryOnlyCompartor2 = value;
            }
        }
        int batteryOnlyArgument2;
        public int BatteryOnlyArgument2
        {
            get
            {
                return batteryOnlyArgument2;
            }
            set
            {
                  batteryOnlyArgument2 = value;
            }
        }

        string batteryOnlyOperator2;
        public string BatteryOnlyOperator2
        {
            get
            {
                return batteryOnlyOperator2;
            }
            set
            {
                batteryOnlyOperator2 = value;
            }
        }

        string batteryOnlyCondition3;
        public string BatteryOnlyCondition3
        {
            get
            {
                return batteryOnlyCondition3;
            }
            set
            {
                batteryOnlyCondition3 = value;
            }
        }

        string batteryOnlyCompartor3;
        public string BatteryOnlyCompartor3
        {
            get
            {
                return batteryOnlyCompartor3;
            }
            set
            {
                batteryOnlyCompartor3 = value;
            }
        }
        int batteryOnlyArgument3;
        public int BatteryOnlyArgument3
        {
            get
            {
                return batteryOnlyArgument3;
            }
            set
            {
                  batteryOnlyArgument3 = value;
            }
        }
        /// <summary>
        /// Version is not linked to PowerBossVersionSelected, whose setter stores into
        /// _versionSelected and leaves this property untouched.
        /// </summary>
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// None of the lists from here on has an initializer, so each reads as null until assigned.
        /// </summary>
        public List<string> FormFactor
        {
            get;
            set;
        }

        public List<string> SOCFamily
        {
            get;
            set;
        }
        
        /// <summary>
        /// SOCSKU and ACBatt are the only members marked IgnoreChanges. List&lt;string&gt; does not
        /// override Equals, so the check compares references. A new list with the same items still
        /// notifies, while items added to the current list in place do not. Assigning null stores
        /// null, and the next assignment then throws because Equals is called on null.
        /// </summary>
        [IgnoreChanges]
        public List<string> SOCSKU
        {
            get
            {
                return socSKU;
            }
            set
            {
                if (!socSKU.Equals(value))
                {
                    socSKU = value;
                    NotifyPropertyChanged("SOCSKU");
                }
            }
        }

        public List<string> PsysEnabled
        {
            get;
            set;
        }

        public List<string> MathFunction
        {
            get;
            set;
        }

        public List<string> MultipleACSources
        {
            get;
            set;
        }

        public List<string> ChargerType
        {
            get;
            set;
        }

        public List<string> FailSafeMode
        {
            get;
            set;
        }

        public List<string> FGType
        {
            get;
            set;
        }

        public List<string> SubItems
        {
            get;
            set;
        }

        public List<string> PowerBossVersion
        {
            get;
            set;
        }

        public List<string> ACPIObjects
        {
            get;
            set;
        }

        public List<string> PL1
        {
            get;
            set;
        }

        public List<string> PL2
        {
            get;
            set;
        }

        public List<string> PL3
        {
            get;
            set;
        }

        public List<string> PL4
        {
            get;
            set;
        }

        public List<string> strvalue
        {
            get;
            set;
        }

        /// <summary>
        /// Assigning the value already held returns quietly; for example, setting "A" twice raises
        /// one notification, not two.
        /// </summary>
        public string FailSafeModeSelected
        {
            get
            {
                return failSafeModeSelected;
            }
            set
            {
                 if (!failSafeModeSelected.Equals(value))
                    {
                        failSafeModeSelected = value;
                        NotifyPropertyChanged("FailSafeModeSelected");
                    }
            }
        }

        /// <summary>
        /// FormFactorSelected, MathFunctionSelected and MultipleACSourcesSelected are plain
        /// auto-properties. They start null and never notify, unlike the other selections.
        /// </summary>
        public string FormFactorSelected
        {
            get;
            set;
        }

        /// <summary>
        /// NotifyPropertyChanged runs before TriggerDropDownSelectionChanged(null), so whatever
        /// that call does already finds the new family stored. The Psys and charger-type setters
        /// keep the same order.
        /// </summary>
        public string SOCFamilySelected
        {
            set
            {
                if (!socFamilySelected.Equals(value))
                {
                    socFamilySelected = value;
                    NotifyPropertyChanged("SOCFamilySelected");
                    TriggerDropDownSelectionChanged(null);
                }
            }
            get
            {
                return socFamilySelected;
            }
        }

        /// <summary>
        /// Because this setter uses != rather than Equals, null works both as the old value and as
        /// the new one. No drop-down trigger follows a change here.
        /// </summary>
        public string SOCSKUSelected
        {
            set
            {
                if (socSKUSelected != value)
                {
                    socSKUSelected = value;
                    NotifyPropertyChanged("SOCSKUSelected");
                }
            }
            get
            {
                return socSKUSelected;
            }
        }

        /// <summary>
        /// Like the family and charger-type selections, this also calls the drop-down trigger, but
        /// only when the value actually differs.
        /// </summary>
        public string PsysEnabledSelected
        {
            set
            {
                if (!psysEnabledSelected.Equals(value))
                {
                    psysEnabledSelected = value;
                    NotifyPropertyChanged("PsysEnabledSelected");
                    TriggerDropDownSelectionChanged(null);
                }
            }
            get
            {
                return psysEnabledSelected;
            }
        }

        public string MathFunctionSelected
        {
            get;
            set;
        }

        public string MultipleACSourcesSelected
        {
            get;
            set;
        }

        public string ChargerTypeSelected
        {
            get
            {
                return chargerTypeSelected;
            }
            set
            {
                if (!chargerTypeSelected.Equals(value))
                {
                    chargerTypeSelected = value;
                    NotifyPropertyChanged("ChargerTypeSelected");
                    TriggerDropDownSelectionChanged(null);
                }
            }
        }

        public string PowerBossVersionSelected
        {
            set
            {
                if (!_versionSelected.Equals(value))
                {
                    _versionSelected = value;
                    NotifyPropertyChanged("PowerBossVersionSelected");
                }
            }
            get
            {
                return _versionSelected;
            }
        }

        /// <summary>
        /// ACPIObjectSelected and FGTypeSelected only notify; neither calls
        /// TriggerDropDownSelectionChanged.
        /// </summary>
        public string ACPIObjectSelected
        {
            set
            {
                if (!_acpiSelected.Equals(value))
                {
                    _acpiSelected = value;
                    NotifyPropertyChanged("ACPIObjectSelected");
                }
            }
            get
            {
                return _acpiSelected;
            }
        }

        public string FGTypeSelected
        {
            get
            {
                return fgTypeSelected;
            }
            set
            {
                if (!fgTypeSelected.Equals(value))
                {
                    fgTypeSelected = value;
                    NotifyPropertyChanged("FGTypeSelected");
                }
            }
        }

        /// <summary>
        /// ChargerEff starts null and raises no notification when set.
        /// </summary>
        public string ChargerEff
        {
            get;
            set;
        }

        public string PowerFailSafe
        {
            get
            {
                return powerFailSafe;
            }
            set
            {
                // Uses string inequality instead of Equals, so this and the SKU selection setter
                // are the only selection setters that accept a null current value.
                if (powerFailSafe != value)
                {
                    powerFailSafe = value;
                    NotifyPropertyChanged("PowerFailSafe");
                }
            }
        }

        /// <summary>
        /// NoDBPT, DBPTVersion1 and DBPTVersion2 start Collapsed, and their setters raise no
        /// notification, so a later change is not announced through NotifyPropertyChanged.
        /// </summary>
        Visibility _noDBPT = Visibility.Collapsed;
        public Visibility NoDBPT
        {
            get { return _noDBPT; }
            set { _noDBPT = value; }
        }

        Visibility _dBPTVersion1 = Visibility.Collapsed;
        public Visibility DBPTVersion1
        {
            get { return _dBPTVersion1; }
            set { _dBPTVersion1 = value; }
        }

        Visibility _dBPTVersion2 = Visibility.Collapsed;
        public Visibility DBPTVersion2
        {
            get { return _dBPTVersion2; }
            set { _dBPTVersion2 = value; }
        }
        
        
        Visibility _aCBatt = Visibility.Collapsed;

        /// <summary>
        /// ACBatt also starts Collapsed, but it notifies on every assignment, even an unchanged
        /// one, because there is no equality check.
        /// </summary>
        [IgnoreChanges]
        public Visibility ACBatt
        {
            get { return _aCBatt; }
            set 
            { 
                _aCBatt = value;
                NotifyPropertyChanged("ACBatt");
            }
        }
    }
}
