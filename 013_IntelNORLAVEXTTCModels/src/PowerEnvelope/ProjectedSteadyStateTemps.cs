/*
 * Holds a table of projected steady-state temperatures, with one row per sweep step from 0 to the
 * step count inclusive and one column per component, and answers threshold questions on it. Unset
 * cells hold double.MinValue, so they count as below any threshold until SetTemperature fills
 * them. Sweep steps map linearly onto power levels between the lower and upper limits.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.Common.Extensions;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class ProjectedSteadyStateTemps
    {
        public string Name;
        public string SweepSource;
        public double SweepLowerLimit;
        public double SweepUpperLimit;
        public int SweepStepCount;
        public List<string> Components;
        public List<Dictionary<string, double>> ComponentTemps;

        /// <summary>
        /// Duplicate component names make Dictionary.Add throw.
        /// </summary>
        public ProjectedSteadyStateTemps(string name, string sweepSource, double sweepMin, double sweepMax, int sweepSteps, IEnumerable<string> components)
        {
            this.Name = name;
            this.SweepSource = sweepSource;
            this.SweepLowerLimit = sweepMin;
            this.SweepUpperLimit = sweepMax;
            this.SweepStepCount = sweepSteps;
            this.Components = new List<string>(components);
            this.ComponentTemps = new List<Dictionary<string, double>>();
            for (var i = 0; i <= sweepSteps; i++)
            {
                var tempDict = new Dictionary<string, double>();
                this.Components.Apply(c => tempDict.Add(c, double.MinValue));
                this.ComponentTemps.Add(tempDict);
            }
        }

        public void SetTemperature(int sweepIndex, string component, double temp)
        {
            this.ComponentTemps[sweepIndex][component] = temp;
        }

        public double GetTemperature(int sweepIndex, string component)
        {
            return this.ComponentTemps[sweepIndex][component];
        }

        /// <summary>
        /// A NaN temperature also counts as below the threshold, since the test is a negated &gt;=.
        /// </summary>
        public bool AreAllComponentsBelowThreshold(int sweepIndex, double thresholdTemp)
        {
            return this.ComponentTemps[sweepIndex].All(kvp => !(kvp.Value >= thresholdTemp));
        }

        /// <summary>
        /// Maps a step to power linearly; with limits 1 and 5 and 20 steps, step 10 gives (5 - 1) /
        /// 20 * 10 + 1 = 3.
        /// </summary>
        public double SweepStepToPowerLevel(int sweepStep)
        {
            return (SweepUpperLimit - SweepLowerLimit)/SweepStepCount*sweepStep + SweepLowerLimit;
        }

        public List<string> FindComponentsAboveThreshold(int sweepIndex, double thresholdTemp)
        {
            return ComponentTemps[sweepIndex].Where(kvp => kvp.Value >= thresholdTemp).Select(kvp => kvp.Key).ToList();
        }

        /// <summary>
        /// Walks the steps upward and returns the power of the last step before the first one where
        /// a component reaches the threshold. With limits 1 and 5 and 4 steps, a first failure at
        /// step 3 gives the power of step 2, which is 3. If step 0 already fails, the result is
        /// double.MinValue; if no step fails, it is double.MaxValue.
        /// </summary>
        public double FindMaximumSustainablePowerLevel(double thresholdTemp)
        {
            var maxSustainablePower = double.MinValue;
            var exceededMaximumSustainablePower = false;
            for (var i = 0; i <= SweepStepCount; i++)
            {
                if (AreAllComponentsBelowThreshold(i, thresholdTemp))
                {
                    maxSustainablePower = SweepStepToPowerLevel(i);
                }
                else
                {
                    exceededMaximumSustainablePower = true;
                    break;
                }
            }

            var maximumSustainablePowerLevel = maxSustainablePower;
            if (!exceededMaximumSustainablePower)
            {
                maximumSustainablePowerLevel = double.MaxValue;
            }
            return maximumSustainablePowerLevel;
        }

        /// <summary>
        /// Throws when there are no components, because Max has no value to return.
        /// </summary>
        public double FindMaximumTemperature(int sweepStep)
        {
            var maxTemp = ComponentTemps[sweepStep].Values.Max();
            return maxTemp;
        }
    }
}
