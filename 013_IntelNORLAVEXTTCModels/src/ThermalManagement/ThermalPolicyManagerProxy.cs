/*
 * Stands in for a thermal policy manager and forwards every profile, characterization,
 * time-stepping and trace call to whichever manager it currently holds. It starts with a
 * ThermalPolicyManager. Assigning Policy checks whether the held manager suits the new policy, and
 * if not, replaces it with a DPTF or plain ThermalPolicyManager before the policy is applied. The
 * replacement inherits the current Profile and Characterization. Callers keep one reference while
 * the implementation underneath changes.
 */
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    /// <summary>
    /// This class provides a proxy object for Thermal policy APIs.
    /// It allows to dynamically switch the Policy Manager implementation from one to another when the
    /// policy is changed.
    /// </summary>
    public class ThermalPolicyManagerProxy : IThermalPolicyManager, IThermalTraceValueTarget
    {
        private IThermalPolicyManager _Manager = new ThermalPolicyManager();
        public IPowerProfile Profile { get { return _Manager.Profile; } set { _Manager.Profile = value; } }

        public ITransientCharacterization Characterization { get { return _Manager.Characterization; } set { _Manager.Characterization = value; } }

        public IThermalManagementPolicy Policy
        {
            get { return _Manager.Policy; }
            set
            {
                if (!PolicyMatch(value, _Manager))
                {
                    if (value is IDPTFThermalPolicy)
                    {
                        // The initializer reads Profile and Characterization from the old manager,
                        // because _Manager is reassigned only after the new object is fully built.
                        _Manager = new DPTF.ThermalPolicyManager { Profile = Profile, Characterization = Characterization };
                    }
                    else
                    {
                        _Manager = new ThermalPolicyManager { Profile = Profile, Characterization = Characterization };
                    }
                }
                // The policy is set on the held manager in both cases, whether it was just
                // replaced or kept.
                _Manager.Policy = value;
            }
        }

        public void ResetTime() { _Manager.ResetTime(); }

        public double PopInitialTime() { return _Manager.PopInitialTime(); }

        public bool HasMoreData() { return _Manager.HasMoreData(); }

        public int NextTimeIndex() { return _Manager.NextTimeIndex(); }

        public IPowerProfileRow GetPowerProfileRow(int timeIndex, ICalculatedResults currentResults) { return _Manager.GetPowerProfileRow(timeIndex, currentResults); }

        /// <summary>
        /// The cast requires the held manager to implement IThermalTraceValueTarget; otherwise it
        /// throws InvalidCastException.
        /// </summary>
        public void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null) { ((IThermalTraceValueTarget)_Manager).SetTraceValue(traceType, time, temperature, traceName); }

        /// <summary>
        /// A null or Android policy needs a ThermalPolicyManager, and a DPTF policy needs a
        /// DPTF.ThermalPolicyManager. Any other policy counts as a match, so the held manager is
        /// kept for it.
        /// </summary>
        private static bool PolicyMatch(IThermalManagementPolicy policy, IThermalPolicyManager mgr)
        {
            if (policy is IAndroidThermalPolicy || policy == null)
            {
                if (!(mgr is ThermalPolicyManager)) { return false; }
            }

            if (policy is IDPTFThermalPolicy && !(mgr is DPTF.ThermalPolicyManager)) { return false; }

            return true;
        }
    }
}
