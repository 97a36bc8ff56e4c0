/*
 * Wraps one element of a shared model list of device/state or sensor/threshold pairs as a bindable
 * row, chosen by a fixed position in that list. Each property reads and writes through to the list
 * element on every access, so nothing is cached in the view model. A setter changes the element
 * and raises PropertyChanged only when the new value differs from the current one.
 */
using System;
using System.Collections.Generic;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using System.ComponentModel;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    public class DeviceStateItemViewModel : INotifyPropertyChanged
    {       
        /// <summary>
        /// Fixed position of the wrapped element; it is not adjusted if the list is later reordered
        /// or shortened.
        /// </summary>
        private int _index;
        /// <summary>
        /// List owned by the model; edits through this view model change the model's own element
        /// objects.
        /// </summary>
        private List<DeviceStatePair> _collection_in_model;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public string DeviceName 
        {            
            get { return _collection_in_model[_index].Device; }
            set 
            {
                // Object.Equals treats two nulls as equal, so assigning null to an already-null
                // name raises no notification.
                if (!Object.Equals(value, _collection_in_model[_index].Device))
                {
                    // Assigning a member through the list indexer compiles only because the pair
                    // type is a reference type, so the change lands on the element stored in the
                    // model.
                    _collection_in_model[_index].Device = value;
                    NotifyPropertyChanged("DeviceName");
                }
            }
        }

        public string DeviceState 
        {
            get { return _collection_in_model[_index].State; }
            set
            {
                if (!Object.Equals(value, _collection_in_model[_index].State))
                {
                    _collection_in_model[_index].State = value;
                    NotifyPropertyChanged("DeviceState");
                }
            }
        }

        public DeviceStateItemViewModel(List<DeviceStatePair> collection, int index)
        {
            _collection_in_model = collection;
            _index = index;
        }

        public void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Same write-through pattern as the device row, over sensor name and numeric threshold pairs.
    /// </summary>
    public class SensorThresholdItemViewModel : INotifyPropertyChanged
    {       
        private int _index;
        private List<SensorThresholdPair> _collection_in_model;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
   
        public string SensorName
        {            
            get { return _collection_in_model[_index].Sensor; }
            set 
            {
                if (!Object.Equals(value, _collection_in_model[_index].Sensor))
                {
                    _collection_in_model[_index].Sensor = value;
                    NotifyPropertyChanged("SensorName");
                }
            }
        }

        public double SensorThreshold
        {
            get { return _collection_in_model[_index].Threshold; }
            set
            {
                // Both doubles are boxed and compared by value, so re-entering the same threshold,
                // for example 85.0 over 85.0, raises nothing.
                if (!Object.Equals(value, _collection_in_model[_index].Threshold))
                {
                    _collection_in_model[_index].Threshold = value;
                    NotifyPropertyChanged("SensorThreshold");
                }
            }
        }

        public SensorThresholdItemViewModel(List<SensorThresholdPair> collection, int index)
        {
            _collection_in_model = collection;
            _index = index;
        }

        public void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }   
}
