/*
 * Builds the curve fitter driver after checking the 64-bit local machine registry for MATLAB
 * Compiler Runtime 8.3, throwing when neither accepted key exists, and shows a wait cursor only
 * while the driver is constructed.
 */
using System;

using CurveFitterDriver;

using Intel.NORLAVEX.Common.Utilities;
namespace Intel.NORLAVEX.TTC.Engines
{
    public static class CurveFitterDriverFactory
    {
        public static CurveFitterDriver.CurveFitterDriver CreateInstance()
        {
            CheckMCR();

            CurveFitterDriver.CurveFitterDriver ret = null;

            using (new WaitCursor())
            {
                ret = new CurveFitterDriver.CurveFitterDriver();
            }

            return ret;
        }

        private static void CheckMCR()
        {
            // Check that the MATLAB Compiler Runtime is installed, no generic way available
            var localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            // Either the runtime key or a full MATLAB key of the same version passes the check.
            if (localMachine == null || (localMachine.OpenSubKey(@"Software\MathWorks\MATLAB Compiler Runtime\8.3") == null && localMachine.OpenSubKey(@"Software\MathWorks\MATLAB\8.3") == null))
            {
                throw new Exception("Curve fit engine requires MATLAB Compiler Runtime version 8.3.\nPlease follow instructions on the web to download and install it.");
            }
        }
    }
}
