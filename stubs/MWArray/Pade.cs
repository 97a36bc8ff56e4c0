// Stand-in for the MATLAB runtime: the pade function compiled into the curve fitter component
// (CurveFitterDriver.ctf), which no registry serves. It reduces a state-space model to a few poles
// and residues per output and input, with MathNet.
using System;
using System.Linq;
using System.Numerics;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    /// <summary>
    /// [P, Q, stable] = pade(A, B, C, num_poles) for dx/dt = A x + B u, y = C x. For each output i
    /// and input j the transfer function C_i (sI - A)^-1 B_j is replaced by its Padé approximant
    /// around s = 0 with num_poles poles (matching the first 2 * num_poles moments), written as
    /// sum_k Q[k,i,j] / (s - P[k,i,j]). A pair whose function has fewer modes gets fewer terms, the
    /// rest zero. stable[i,j] is 1 when every pole of the pair is negative, else 0.
    /// </summary>
    internal static class Pade
    {
        public static MWArray[] Run(int numArgsOut, MWArray[] argsIn)
        {
            var a = Matrix<double>.Build.DenseOfArray((double[,])argsIn[0].ToArray());
            var b = Matrix<double>.Build.DenseOfArray((double[,])argsIn[1].ToArray());
            var c = Matrix<double>.Build.DenseOfArray((double[,])argsIn[2].ToArray());
            int poles = argsIn.Length > 3 ? (int)((double[,])argsIn[3].ToArray())[0, 0] : 3;

            // Moments of the transfer functions: H(s) = sum_k m_k s^k, m_k = -C A^-(k+1) B.
            var lu = a.LU();
            var moments = new Matrix<double>[2 * poles];
            Matrix<double> x = b;
            for (int k = 0; k < moments.Length; k++)
            {
                x = lu.Solve(x);
                moments[k] = -(c * x);
            }

            var p = new double[poles, c.RowCount, b.ColumnCount];
            var q = new double[poles, c.RowCount, b.ColumnCount];
            var stable = new double[c.RowCount, b.ColumnCount];
            for (int i = 0; i < c.RowCount; i++)
                for (int j = 0; j < b.ColumnCount; j++)
                {
                    double[] pairPoles, pairResidues;
                    Approximate(moments.Select(m => m[i, j]).ToArray(), poles, out pairPoles, out pairResidues);
                    for (int k = 0; k < pairPoles.Length; k++)
                    {
                        p[k, i, j] = pairPoles[k];
                        q[k, i, j] = pairResidues[k];
                    }
                    stable[i, j] = pairPoles.All(pole => pole < 0) ? 1 : 0;
                }

            var outputs = new MWArray[] { new MWNumericArray(p), new MWNumericArray(q), new MWNumericArray(stable) };
            return outputs.Take(numArgsOut).ToArray();
        }

        /// <summary>
        /// Padé approximant [n-1/n] from the moments m_0..m_2n-1, with the lowest n whose moment
        /// (Hankel) matrix is not singular. s is scaled by the first time constant estimate
        /// |m_1 / m_0| so that the moments stay of one order. Poles come back largest first.
        /// </summary>
        private static void Approximate(double[] m, int maxPoles, out double[] poles, out double[] residues)
        {
            poles = new double[0];
            residues = new double[0];
            if (m[0] == 0 || m[1] == 0)
                return;
            double scale = Math.Abs(m[1] / m[0]);
            double[] ms = m.Select((value, k) => value / Math.Pow(scale, k) / Math.Abs(m[0])).ToArray();

            for (int n = maxPoles; n >= 1; n--)
            {
                // Denominator D(s) = 1 + d_1 s + ... + d_n s^n: sum_l d_l m_(k-l) = -m_k, k = n..2n-1.
                var hankel = Matrix<double>.Build.Dense(n, n, (row, col) => ms[n + row - col - 1]);
                double[] singular = hankel.Svd(false).S.ToArray();
                if (singular.Min() <= 1e-10 * singular.Max())
                    continue;
                var d = hankel.Solve(Vector<double>.Build.Dense(n, row => -ms[n + row]));
                double[] denominator = new[] { 1.0 }.Concat(d).ToArray();
                // Numerator N(s) = sum_k a_k s^k, a_k = sum_l d_l m_(k-l), k < n.
                double[] numerator = Enumerable.Range(0, n).Select(k => Enumerable.Range(0, k + 1).Sum(l => denominator[l] * ms[k - l])).ToArray();

                Complex[] roots = FindRoots.Polynomial(denominator);
                var terms = roots.Select(root => new
                {
                    Pole = root.Real / scale,
                    Residue = (Evaluate(numerator, root) / EvaluateDerivative(denominator, root)).Real * Math.Abs(m[0]) / scale
                }).OrderByDescending(term => term.Pole).ToArray();
                poles = terms.Select(term => term.Pole).ToArray();
                residues = terms.Select(term => term.Residue).ToArray();
                return;
            }
        }

        private static Complex Evaluate(double[] coefficients, Complex s)
        {
            Complex value = 0;
            for (int k = coefficients.Length - 1; k >= 0; k--)
                value = value * s + coefficients[k];
            return value;
        }

        private static Complex EvaluateDerivative(double[] coefficients, Complex s)
        {
            Complex value = 0;
            for (int k = coefficients.Length - 1; k >= 1; k--)
                value = value * s + k * coefficients[k];
            return value;
        }
    }
}
