// Stand-in for the MATLAB Compiler Runtime instance (MathWorks.MATLAB.NET.Utility.MWMCR), which no registry serves.
using System;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    public class MWMCR
    {
        public static bool MCRAppInitialized { get { return true; } }

        public MWMCR(string componentId, string componentPath, Stream embeddedCtfStream, bool isLibrary) { }

        /// <summary>
        /// Runs the compiled functions the curve fitter component names, as C# implementations
        /// (DotNetDriver.cs, Pade.cs); any other function is refused.
        /// </summary>
        public MWArray[] EvaluateFunction(int numArgsOut, string functionName, params MWArray[] argsIn)
        {
            switch (functionName)
            {
                case "DotNetDriver":
                    DotNetDriver.Run(argsIn);
                    return new MWArray[numArgsOut];
                case "pade":
                    return Pade.Run(numArgsOut, argsIn);
                default:
                    throw new NotSupportedException("The MATLAB runtime stand-in does not evaluate " + functionName + ".");
            }
        }

        public MWArray EvaluateFunction(string functionName, params MWArray[] argsIn)
        {
            MWArray[] result = EvaluateFunction(1, functionName, argsIn);
            return result.Length > 0 ? result[0] : null;
        }

        public void EvaluateFunction(string functionName, int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
        {
            argsOut = EvaluateFunction(numArgsOut, functionName, argsIn);
        }

        public void WaitForFiguresToDie() { }
    }
}
