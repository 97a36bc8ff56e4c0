/*
 * Lets the user switch between a fanless and a fanned RC network model without losing entered
 * values. It starts with a fanless model inside an RCNetworkViewModel; toggling IsFanned builds a
 * fresh model of the other kind, copies each resistor and capacitor whose name exists in both, and
 * hands the new model to RCNetworkViewModel, which rebuilds its value rows.
 */
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;
using Intel.NORLAVEX.TTC.Models.RCNetwork;
using System;
using System.ComponentModel;

namespace Intel.NORLAVEX.TTC.ViewModels.PlatformEditing
{
    public class ImportRCNetworkViewModel : INotifyPropertyChanged
    {
        bool _IsFanned;

        #region Model

        public bool IsFanned
        {
            get
            {
                return this._IsFanned;
            }
            set
            {
                if (value != this._IsFanned)
                {
                    this._IsFanned = value;
                    // The new model comes from its parameterless constructor, so any entry whose
                    // name the old model lacks keeps whatever value the new model starts with.
                    var model = this._IsFanned ? (IRCNetworkModel)new FannedRCNetworkModel() : (IRCNetworkModel)new FanlessRCNetworkModel();
                    // Copying must come before the swap, because after the assignment the old
                    // model is no longer reachable through RCNetworkViewModel.
                    CopyValues(this.RCNetworkViewModel.Model, model);
                    this.RCNetworkViewModel.Model = model;
                    NotifyPropertyChanged("IsFanned");
                }
            }
        }

        /// <summary>
        /// Matches by name, not position: if the source has a resistor at index 0 and the target
        /// has the same name at index 2, the value goes to target index 2. Names the target lacks
        /// make IndexOf return -1 and are skipped.
        /// </summary>
        void CopyValues(IRCNetworkModel source, IRCNetworkModel target)
        {
            for (int loop = 0; loop < source.ResistorNames.Length; ++loop)
            {
                var newIndex = Array.IndexOf(target.ResistorNames, source.ResistorNames[loop]);
                if (newIndex >= 0)
                    target.Resistors[newIndex] = source.Resistors[loop];
            }
            for (int loop = 0; loop < source.CapacitorNames.Length; ++loop)
            {
                var newIndex = Array.IndexOf(target.CapacitorNames, source.CapacitorNames[loop]);
                if (newIndex >= 0)
                    target.Capacitors[newIndex] = source.Capacitors[loop];
            }
        }
        public RCNetworkViewModel RCNetworkViewModel { get; protected set; }

        #endregion

        public ImportRCNetworkViewModel()
        {
            this.RCNetworkViewModel = new RCNetworkViewModel() { Model = new FanlessRCNetworkModel() };
        }

        protected void NotifyPropertyChanged(string prop)
        {
            // Raising only when handlers are attached avoids a NullReferenceException when nothing
            // is subscribed.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));   
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
