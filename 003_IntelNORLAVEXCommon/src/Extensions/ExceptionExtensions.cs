/*
 * Flattens an exception and its InnerException chain into text: one line of joined messages, a
 * multi-line report with each message and stack trace, or that report with line breaks turned into
 * HTML breaks.
 */
using System;
using System.Text;

namespace Intel.NORLAVEX.Common.Extensions
{
    public static class ExceptionExtensions
    {
        public static string GetMessages(this Exception source)
        {
            string retval = source.Message;
            var exception = source.InnerException;

            while ((exception != null))
            {
                // An outer "Load failed" with inner "File missing" gives "Load failed: File
                // missing".
                retval = retval + ": " + exception.Message;
                exception = exception.InnerException;
            }
            return retval;
        }

        public static string GetStackDetails(this Exception source)
        {
            var retval = new StringBuilder();
            retval.AppendLine(source.Message);
            retval.AppendLine(source.StackTrace);
            var exception = source.InnerException;
            while ((exception != null))
            {
                retval.AppendLine("----------------------------------------");
                retval.AppendLine(exception.Message);
                retval.AppendLine(exception.StackTrace);
                exception = exception.InnerException;
            }
            return retval.ToString();
        }

        public static string GetStackDetailsHtml(this Exception source)
        {
            var retval = GetStackDetails(source);
            // Only "\r\n" pairs are replaced; a lone "\n" inside a message stays as it is.
            retval = retval.Replace("\r\n", "<br />");
            return retval;
        }
    }
}
