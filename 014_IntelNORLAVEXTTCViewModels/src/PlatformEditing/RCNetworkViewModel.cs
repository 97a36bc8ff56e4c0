/*
 * Exposes an RC network model's resistors and capacitors as lists of named, editable rows. Setting
 * Model to a different instance rebuilds both lists in OnModelChanged, pairing each value index
 * with the name at the same index, then raises PropertyChanged with a null name, the standard
 * signal that every property changed. Each row is a ValueViewModel that passes the model's own
 * array and its index to the ListItemViewModel base.
 */
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.RCNetwork;
using System.Collections.Generic;
using System.ComponentModel;

namespace Intel.NORLAVEX.TTC.ViewModels.PlatformEditing
{
    public class RCNetworkViewModel : INotifyPropertyChanged
    {

        #region Model

        IRCNetworkModel _Model;
        public IRCNetworkModel Model
        {
            get
            {
                return this._Model;
            }
            set
            {
                // Interface references are compared by reference, so reassigning the same instance
                // rebuilds nothing, even if its arrays were altered.
                if (value != this._Model)
                {
                    this._Model = value;
                    OnModelChanged();
                }
            }
        }
        protected void OnModelChanged()
        {
            var resistors = new List<ValueViewModel>();
            var capacitors = new List<ValueViewModel>();
            // A null Model leaves both lists empty rather than null, so bindings still get
            // something to enumerate.
            if (this._Model != null)
            {
                // The loops run over the value arrays and index into the name arrays, so a names
                // array shorter than its values throws IndexOutOfRangeException.
                for (int loop = 0; loop < this.Model.Resistors.Length; ++loop)
                    resistors.Add(new ValueViewModel(this.Model.ResistorNames[loop], this.Model.Resistors, loop));
                for (int loop = 0; loop < this.Model.Capacitors.Length; ++loop)
                    capacitors.Add(new ValueViewModel(this.Model.CapacitorNames[loop], this.Model.Capacitors, loop));
            }
            this.Resistors = resistors;
            this.Capacitors = capacitors;

            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(null));
        }

        #region Resistors

        public IEnumerable<ValueViewModel> Resistors
        {
            get;
            protected set;
        }


        #endregion

        #region Capacitors

        public IEnumerable<ValueViewModel> Capacitors
        {
            get;
            protected set;
        }
        #endregion

        #endregion

        public RCNetworkViewModel()
        {
            // This goes through the setter, so both lists are filled before any caller sees the
            // object; ImportRCNetworkViewModel then assigns its own fanless instance, which
            // rebuilds them again.
            this.Model = new FanlessRCNetworkModel();
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// The row's name is fixed at construction; its value is handled by the ListItemViewModel
        /// base, which receives the model's array and the index.
        /// </summary>
        public class ValueViewModel : ListItemViewModel<double>
        {
            public string Name
            {
                get;
                protected set;
            }
            public ValueViewModel(string name, IList<double> arr, int index)
                : base(arr, index)
            {
                Name = name;
            }
        }
    }
}
