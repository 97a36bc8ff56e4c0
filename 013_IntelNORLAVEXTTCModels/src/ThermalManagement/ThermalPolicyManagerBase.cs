/*
 * Reads and caps the power values of characterization sources in power profile rows. It dispatches
 * on each source's runtime type through two handler tables that the constructor fills. A thermal
 * source uses its own row value, and a group source reads as the sum of its members and is capped
 * by scaling each member in proportion. Setting a value only ever lowers it.
 */
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using System;
using System.Collections.Generic;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    public static class Constants
    {
        public static readonly double DEFAULT_THRESHOLD = 40;
        public static readonly int DEFAULT_POLL_DELAY = 10;
    }

    public abstract class ThermalPolicyManagerBase
    {
        #region Delegates

        delegate double GetValue(ISource src, IPowerProfileRow row);
        delegate void SetValue(ISource src, IPowerProfileRow row, double value);

        #endregion

        /// <summary>
        /// Both tables are keyed by the exact type from GetType, so a subclass of a registered type
        /// finds no handler and the public methods throw.
        /// </summary>
        private Dictionary<Type, GetValue> _GetValueDictionary = new Dictionary<Type, GetValue>();
        private Dictionary<Type, SetValue> _SetValueDictionary = new Dictionary<Type, SetValue>();

        #region Constructor

        public ThermalPolicyManagerBase()
        {
            _GetValueDictionary.Add(typeof(Characterization.ThermalSource), (src, row) =>
            {
                var thermalSource = src as Characterization.ThermalSource;
                return (double)row.GetSourceValue(thermalSource.Name).Value;
            });

            _GetValueDictionary.Add(typeof(Characterization.GroupSource), (src, row) =>
            {
                var groupSource = src as Characterization.GroupSource;
                double sum = 0;
                foreach (var ts in groupSource.ThermalSources)
                {
                    // Each member is read through GetSourceValue, so its own type's handler
                    // applies.
                    sum += GetSourceValue(ts, row);
                }
                return sum;
            });

            _SetValueDictionary.Add(typeof(Characterization.ThermalSource), (src, row, value) =>
            {
                // Only a smaller value is written, so a limit above the current power leaves the
                // row unchanged.
                if (value < GetSourceValue(src, row))
                {
                    row.SetSourceValue(src.Name, value);
                }
            });

            _SetValueDictionary.Add(typeof(Characterization.GroupSource), (src, row, value) =>
            {
                var groupSource = src as Characterization.GroupSource;

                // The total is read once before the loop, so members changed earlier do not shift
                // the shares of later ones. For example, members at 10 and 20 give a total of 30.
                // A limit of 15 sets them to 5 and 10, while a limit of 45 gives 15 and 30 and
                // changes neither.
                double total = GetSourceValue(src, row);
                foreach (var ts in groupSource.ThermalSources)
                {
                    double sValue = GetSourceValue(ts, row);
                    //Adjust data points for the source according to the ratio of the constrained value
                    var newValue = value * (sValue / total);
                    
                    if (newValue < sValue) //Adjust only if it will limit the power
                    {
                        SetSourceValue(ts, row, newValue);
                    }
                }
            });
        }

        #endregion

        #region Methods

        public double GetSourceValue(ISource src, IPowerProfileRow row)
        {
            Type srcType = src.GetType();
            GetValue handler;
            if (!_GetValueDictionary.TryGetValue(srcType, out handler))
            {
                throw new Exception("No GetValue handler for object of type: " + srcType.ToString());
            }
            return handler(src, row);
        }

        public void SetSourceValue(ISource src, IPowerProfileRow row, double value)
        {
            Type srcType = src.GetType();
            SetValue setHandler;
            if (!_SetValueDictionary.TryGetValue(srcType, out setHandler))
            {
                throw new Exception("No SetValue handler for object of type: " + srcType.ToString());
            }

            setHandler(src, row, value);
        }

        #endregion
    }
}
