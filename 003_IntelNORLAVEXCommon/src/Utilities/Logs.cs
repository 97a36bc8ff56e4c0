namespace Intel.NORLAVEX.Common.Utilities {
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The Loggin class.
    /// </summary>
    public class Logs {
        /// <summary>
        /// Logs the specified debug message.
        /// </summary>
        /// <param name="func">The debug message.</param>
        public static void Debug(Func<string> func) {
        }

        /// <summary>
        /// Logs the specified error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public static void Error(string message) {
        }

        /// <summary>
        /// Logs the specified warning message.
        /// </summary>
        /// <param name="message">The warning message.</param>
        public static void Warn(string message) {
        }

        /// <summary>
        /// Logs the specified verbose message.
        /// </summary>
        /// <param name="message">The verbose message.</param>
        public static void Verbose(string message) {
        }
    }
}
