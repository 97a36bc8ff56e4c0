using Intel.NORLAVEX.PowerBoss.XMLClass;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using System;
using Intel.NORLAVEX.Framework.Library;
using System.ComponentModel;

namespace Intel.NORLAVEX.PowerBoss.ViewModel
{
    public class ViewModelBase : ObservableObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true; nothing here resets it, so view models must clear it themselves.
        /// </summary>
        bool _isFirstLoad = true;

        #region Public
        public bool IsFirstLoad
        {
            get { return _isFirstLoad; }
            set { this._isFirstLoad = value; }
        }

        public object Tag { get; set; }
        #endregion

        #region Events

        #region Dropdown SelectionChange Event 
        /// <summary>
        /// Subscribe this TriggerDropDownSelectionChanged event on any ComboBox selection changed
        /// Just fire TriggerDropDownSelectionChanged method from any ViewModel to see the effect
        /// </summary>
        public event EventHandler<EventArgs> DropDownSelectionChanged;
        /// <summary>
        /// Raises synchronously on the caller's thread; with no subscribers nothing happens.
        /// </summary>
        public void TriggerDropDownSelectionChanged(EventArgs e)
        {
            if (null != DropDownSelectionChanged)
            {
                DropDownSelectionChanged(this, e);
            }
        }
        #endregion

        #region DataGrid TextColumn Changed Event
        /// <summary>
        /// Subscribe this DataGridTextColumnChanged event on any DataGrid text column changed
        /// Just fire TriggerDataGridTextColumnChanged method from any ViewModel to see the effect
        /// </summary>
        public event EventHandler<EventArgs> DataGridTextColumnChanged;
        public void TriggerDataGridTextColumnChanged(EventArgs e)
        {
            if (null != DataGridTextColumnChanged)
            {
                DataGridTextColumnChanged(this, e);
            }
        }
        #endregion
        #region Battery DataGrid TextColumn Changed Event
        /// <summary>
        /// Subscribe this BatteryDataGridTextColumnChanged event on any battery DataGrid text column changed
        /// Just fire TriggerBatteryDataGridTextColumnChanged method from any ViewModel to see the effect
        /// </summary>
        public event EventHandler<EventArgs> BatteryDataGridTextColumnChanged;
        public void TriggerBatteryDataGridTextColumnChanged(EventArgs e)
        {
            if (null != BatteryDataGridTextColumnChanged)
            {
                BatteryDataGridTextColumnChanged(this, e);
            }
        }
        #endregion

        #region TextBox valuechnage  Event
        /// <summary>
        /// Subscribe this TextBoxValueChanged event on any TextBox value changed
        /// Just fire TriggerTextBoxValueChanged method from any ViewModel to see the effect
        /// </summary>
        public event EventHandler<EventArgs> TextBoxValueChanged;
        public void TriggerTextBoxValueChanged(EventArgs e)
        {
            if (null != TextBoxValueChanged)
            {
                TextBoxValueChanged(this, e);
            }
        }
        #endregion

        #endregion
    }
}
