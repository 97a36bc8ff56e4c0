/*
 * Converts an RC circuit into a transient characterization. GetPolesResidues turns the circuit
 * into state-space matrices, fits them through the MATLAB curve fitter and returns poles and
 * residues indexed as [term, output node, source]. It refits, and replaces the affected pairs,
 * when any pole is positive. Convert derives a resistance (residue over pole) and a time constant
 * (minus one over pole) for each term. It writes them as third-order nodes, one per output node
 * and source, into a time-constant set and a thermal-resistance set. When a sensor named Tskin
 * exists, front and back skin entries reuse its node lists.
 */
using Intel.NORLAVEX.TTC.Models.Characterization;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.NORLAVEX.TTC.Engines
{
    public static class RCNetworkModelConverter
    {
        /// <summary>
        /// Replaces the target's ThermalSensors, ThermalSources and TransientConstantList; nothing
        /// already in them is kept.
        /// </summary>
        public static void Convert(Interfaces.RCNetwork.IRCCircuit circuit, TransientCharacterization target)
        {
            double[, ,] poles;
            double[, ,] residues;
            GetPolesResidues(circuit, out poles, out residues);
            // An array is null here when the fitter's output was not a three-dimensional array of
            // doubles.
            if (poles == null || residues == null)
            {
                throw new Exception("Convertion failed: unexpected output format");
            }
            // Poles and residues give those in description by:  k(s) = Σ residues(i) / (s - poles(i)), they should ordered according to the order of sources in each output node
            // We need to extract the numerator and denominator (of "k(s)" function above) from
            // Output constants
            var temperature = residues.Clone() as double[, ,];
            // Residue over pole per term, the thermal resistance since RCCircuit enters every input
            // negated; terms with a zero pole keep the raw residue.
            for(int i=0;i<temperature.GetLength(0);i++)
                for(int j=0;j<temperature.GetLength(1);j++)
                    for (int k = 0; k < temperature.GetLength(2); k++)
                    {
                        // Example: a residue of -4 over a pole of -2 gives 2.
                        if (poles[i,j,k] != 0)
                        {
                            temperature[i, j, k] = temperature[i, j, k] / poles[i, j, k];
                        }
                    }
            // Source constants
            var power = poles.Clone() as double[, ,];
            for (int i = 0; i < power.GetLength(0); i++)
                for (int j = 0; j < power.GetLength(1); j++)
                    for (int k = 0; k < power.GetLength(2); k++)
                    {
                        // Example: a pole of -0.5 gives -1 / -0.5 = 2; a zero pole stays 0.
                        if (power[i, j, k] != 0)
                        {
                            power[i, j, k] = -1 / power[i, j, k];
                        }
                    }
            // Output nodes
            target.ThermalSensors = circuit.OutputNodes.Select(x => circuit.Nodes[x].Name).ToList();
            // Sources
            target.ThermalSources = circuit.VoltSources.Select(x => x.Name).Concat(circuit.CurrSources.Select(x => x.Name)).Select(name => new ThermalSource { Name = name }).ToList();
            // Both sets are named after the ThermalSensors trace type and differ only in their
            // constants type.
            TransientConstants transientPowerConstants = new TransientConstants
            {
                Type = Enums.TransientConstantsType.TimeConstants,
                Name = Enums.TransientTraceTypeName.Get(Enums.TransientTraceType.ThermalSensors),
                Paths = new List<TransientConstantPath>()
            };
            TransientConstants transientTemperatureConstants = new TransientConstants
            {
                Type = Enums.TransientConstantsType.ThermalResistances,
                Name = Enums.TransientTraceTypeName.Get(Enums.TransientTraceType.ThermalSensors),
                Paths = new List<TransientConstantPath>()
            };
            target.TransientConstantList = new List<TransientConstants> { transientPowerConstants, transientTemperatureConstants };
            for (int iLoc = 0; iLoc < circuit.OutputNodes.Length; iLoc++)
            {
                var location = circuit.Nodes[circuit.OutputNodes[iLoc]].Name;
                var transientPowerPath = new TransientConstantPath{ 
                    Location = location, Nodes = new List<TransientConstantNode>()
                };
                transientPowerConstants.Paths.Add(transientPowerPath);
                var transientTemperaturePath = new TransientConstantPath
                {
                    Location = location,
                    Nodes = new List<TransientConstantNode>()
                };
                transientTemperatureConstants.Paths.Add(transientTemperaturePath);
                // Rebuilt for each location, in the same order as ThermalSources, so iSrc lines up
                // with the array's third index.
                String[] sources = circuit.VoltSources.Select(src => src.Name).Concat(circuit.CurrSources.Select(x => x.Name)).ToArray();
                for(int iSrc=0; iSrc<sources.Length; iSrc++)
                {
                    var source = sources[iSrc];
                    // Terms 0, 1 and 2 fill CoefA, CoefB and CoefC; fewer than three terms throws
                    // IndexOutOfRangeException, and any extra terms are ignored.
                    transientPowerPath.Nodes.Add(new TransientConstantNode
                    {
                        Source = source,
                        Type = Enums.NumericalModelType.ThirdOrder,
                        CoefA = power[0, iLoc, iSrc],
                        CoefB = power[1, iLoc, iSrc],
                        CoefC = power[2, iLoc, iSrc]
                    });
                    transientTemperaturePath.Nodes.Add(new TransientConstantNode
                    {
                        Source = source,
                        Type = Enums.NumericalModelType.ThirdOrder,
                        CoefA = temperature[0, iLoc, iSrc],
                        CoefB = temperature[1, iLoc, iSrc],
                        CoefC = temperature[2, iLoc, iSrc]
                    });
                }
            }
            // Create Tskin_Front and Tskin_Back
            if (target.ThermalSensorNames.Contains("Tskin"))
            {
                var newPowerPath = transientPowerConstants.Paths.Find(x => x.Location == "Tskin");
                var newTempPath = transientTemperatureConstants.Paths.Find(x => x.Location == "Tskin");
                // Each skin trace starts with a single point at 0, 0.
                target.FrontSkinPoints = new List<TemperaturePoint> { new TemperaturePoint { Name = "Tskin_front", XValue = 0, YValue = 0 } };
                target.BackSkinPoints = new List<TemperaturePoint> { new TemperaturePoint { Name = "Tskin_back", XValue = 0, YValue = 0 } };
                TransientConstants transientPowerConstants2 = new TransientConstants
                {
                    Type = Enums.TransientConstantsType.TimeConstants,
                    Name = Enums.TransientTraceTypeName.Get(Enums.TransientTraceType.FrontSkinPoints),
                    Paths = new List<TransientConstantPath>()
                };
                // Nodes is the Tskin list itself, not a copy, so a change to it shows in the
                // Tskin, front and back paths alike.
                transientPowerConstants2.Paths.Add(new TransientConstantPath
                {
                    Location = "Tskin_front",
                    Nodes = newPowerPath.Nodes
                });
                target.TransientConstantList.Add(transientPowerConstants2);
                TransientConstants transientTemperatureConstants2 = new TransientConstants
                {
                    Type = Enums.TransientConstantsType.ThermalResistances,
                    Name = Enums.TransientTraceTypeName.Get(Enums.TransientTraceType.FrontSkinPoints),
                    Paths = new List<TransientConstantPath>()
                };
                transientTemperatureConstants2.Paths.Add(new TransientConstantPath
                {
                    Location = "Tskin_front",
                    Nodes = newTempPath.Nodes
                });
                target.TransientConstantList.Add(transientTemperatureConstants2);
                TransientConstants transientPowerConstants3 = new TransientConstants
                {
                    Type = Enums.TransientConstantsType.TimeConstants,
                    Name = Enums.TransientTraceTypeName.Get(Enums.TransientTraceType.BackSkinPoints),
                    Paths = new List<TransientConstantPath>()
                };
                transientPowerConstants3.Paths.Add(new TransientConstantPath
                {
                    Location = "Tskin_back",
                    Nodes = newPowerPath.Nodes
                });
                target.TransientConstantList.Add(transientPowerConstants3);
                TransientConstants transientTemperatureConstants3 = new TransientConstants
                {
                    Type = Enums.TransientConstantsType.ThermalResistances,
                    Name = Enums.TransientTraceTypeName.Get(Enums.TransientTraceType.BackSkinPoints),
                    Paths = new List<TransientConstantPath>()
                };
                transientTemperatureConstants3.Paths.Add(new TransientConstantPath
                {
                    Location = "Tskin_back",
                    Nodes = newTempPath.Nodes
                });
                target.TransientConstantList.Add(transientTemperatureConstants3);
            }
        }
        /// <summary>
        /// Fills poles and residues from a fit of the circuit's state-space form, then refits any
        /// output/source pair that has a positive pole.
        /// </summary>
        public static void GetPolesResidues(Interfaces.RCNetwork.IRCCircuit circuit, out double[, ,] poles, out double[, ,] residues)
        {
            MathNet.Numerics.LinearAlgebra.Matrix<double> a, b, d;
            circuit.ToStateSpace(out a, out b, out d);
            // Creating the driver throws when the MATLAB runtime check fails.
            var currFitter = CurveFitterDriverFactory.CreateInstance();
            // pade2
            var polesResidues = currFitter.pade(
                2, 
                new MathWorks.MATLAB.NET.Arrays.MWNumericArray(a.ToArray()), 
                new MathWorks.MATLAB.NET.Arrays.MWNumericArray(b.ToArray()), 
                new MathWorks.MATLAB.NET.Arrays.MWNumericArray(d.ToArray()),
                new MathWorks.MATLAB.NET.Arrays.MWNumericArray(3));
            // Output 0 holds the poles and output 1 the residues.
            if (polesResidues[0] == null || polesResidues[1] == null)
                throw new Exception("Convertion failed");
            poles = polesResidues[0].ToArray() as double[,,];
            residues = polesResidues[1].ToArray() as double[,,];
            // Handle discontinuities
            var unstable = new bool[poles.GetLength(1), poles.GetLength(2)];
            bool hasUnstable = false;
            // i runs over output nodes, j over sources and k over terms; the first positive pole
            // marks the pair, and break leaves only the term loop.
            for (int i = 0; i < poles.GetLength(1); i++)
                for (int j = 0; j < poles.GetLength(2); j++)
                    for (int k = 0; k < poles.GetLength(0); k++)
                        if (poles[k, i, j] > 0)
                        { // unstable
                            unstable[i, j] = true;
                            hasUnstable = true;
                            break;
                        }
            if (hasUnstable)
            {
                // This second fit differs from the first only in its last argument and runs only
                // when some pair was marked.
                var polesResiduesDiscont = currFitter.pade(
                    2,
                    new MathWorks.MATLAB.NET.Arrays.MWNumericArray(a.ToArray()),
                    new MathWorks.MATLAB.NET.Arrays.MWNumericArray(b.ToArray()),
                    new MathWorks.MATLAB.NET.Arrays.MWNumericArray(d.ToArray()),
                    new MathWorks.MATLAB.NET.Arrays.MWNumericArray(4));
                double[, ,] polesDiscont = polesResiduesDiscont[0].ToArray() as double[, ,];
                double[, ,] residuesDiscont = polesResiduesDiscont[1].ToArray() as double[, ,];
                for (int i = 0; i < poles.GetLength(1); i++)
                    for (int j = 0; j < poles.GetLength(2); j++)
                        if (unstable[i, j])
                        {
                            // Copies all of the refit's terms for this one pair.
                            double[] otherPoles = new double[polesDiscont.GetLength(0)];
                            double[] otherResidues = new double[polesDiscont.GetLength(0)];
                            for (int k = 0; k < otherPoles.Length; k++)
                            {
                                otherPoles[k] = polesDiscont[k, i, j];
                                otherResidues[k] = residuesDiscont[k, i, j];
                            }
                            // Both sort keys are copies of the poles, so residues are reordered by
                            // their poles. Example: poles [-3, 0, -1] with residues [a, b, c] sort
                            // to [-3, -1, 0] and [a, c, b], and reversing gives [0, -1, -3] and
                            // [b, c, a].
                            var otherResiduesSort = otherPoles.Clone() as double[];
                            var otherPolesSort = otherPoles.Clone() as double[];
                            Array.Sort(otherPolesSort, otherPoles); Array.Reverse(otherPoles);
                            Array.Sort(otherResiduesSort, otherResidues); Array.Reverse(otherResidues);
                            // Only the first poles.GetLength(0) terms are copied back, so in this
                            // descending order the lowest poles of the refit are dropped; the
                            // refit needs at least that many terms.
                            for (int k = 0; k < poles.GetLength(0); k++)
                            {
                                poles[k, i, j] = otherPoles[k];
                                residues[k, i, j] = otherResidues[k];
                            }
                        }
            }
        }
    }
}
