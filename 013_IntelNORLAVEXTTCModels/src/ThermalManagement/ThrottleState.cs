/*
 * A named throttle state that creates its own action. The action itself is left out of XML, and
 * its affected sources are serialized through the AffectedSources property instead.
 */
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.Characterization;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    public class ThrottleState : IThrottleState
    {
        private string mThrottleStateName;

        public string ThrottleStateName
        {
            get
            {
                return mThrottleStateName;
            }
            set
            {
                mThrottleStateName = value;
            }
        }

        [XmlIgnore]
        public  IThermalAction Action { get; set; }

        [XmlArrayItem("AffectedSource")]
        public List<EffectedSource> AffectedSources
        {
            // Both accessors go through the ThermalAction, and they throw NullReferenceException
            // if Action is null or of another type.
            get { return (Action as ThermalAction).EffectedSources; }
            set { (Action as ThermalAction).EffectedSources = value; }
        }

        public ThrottleState()
        {
            // Creating the action here gives AffectedSources a target during XML deserialization.
            Action = new ThermalAction();
        }

    }
}
