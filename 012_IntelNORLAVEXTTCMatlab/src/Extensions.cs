/*
 * Formats a TimeSpan as short English text, such as "2 hours, 5 minutes", adding seconds only for
 * spans under ten minutes.
 */
using System;
using System.Linq;
using System.Text;

namespace Intel.NORLAVEX.TTC.Matlab
{
    public static class Extensions
    {
        /// <summary>
        /// Displays a nice string representing a timespan.
        /// </summary>
        /// <param name="span"></param>
        /// <returns></returns>
        public static string ToHumanReadableFormat(this TimeSpan span)
        {
            if (span == TimeSpan.Zero)
            {
                return "0 minutes";
            }

            var sb = new StringBuilder();            
            if (span.Days > 0 || span.Hours > 0)
            {
                // TotalHours folds whole days into the hour count, so 1 day 3 hours gives "27
                // hours".
                sb.AppendFormat("{0} hour{1}", (long)Math.Floor(span.TotalHours), ((long)Math.Floor(span.TotalHours) > 1) ? "s" : string.Empty);
            }
            if (span.Minutes > 0)
            {
                sb.AppendFormat("{0}{1} minute{2}", (sb.Length > 0) ? ", " : "", span.Minutes, (span.Minutes != 1) ? "s" : string.Empty);
            }
            // Seconds appear only below an hour and below ten minutes, so 3 minutes 20 seconds
            // gives "3 minutes, 20 seconds".
            if (span.Days == 0 && span.Hours == 0 && span.Minutes < 10 && span.Seconds != 0)
            {
                sb.AppendFormat("{0}{1} second{2}", (sb.Length > 0) ? ", " : "", span.Seconds, (span.Seconds != 1) ? "s" : string.Empty);
            }
            // Still empty for a nonzero span with no whole seconds, such as 500 milliseconds.
            if (sb.Length == 0)
            {
                sb.Append("less than a minute");
            }  
            return sb.ToString();
        }        
    }
}
