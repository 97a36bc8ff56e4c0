/*
 * Gives derived validation rules a failure Message, preset in the constructor to generic text that
 * callers may overwrite.
 */
using System.Windows.Controls;

namespace Intel.NORLAVEX.Common.ValidationRules
{
    public abstract class ValidationRuleBase : ValidationRule
    {
        public string Message
        {
            get;
            set;
        }

        protected ValidationRuleBase()
        {
            this.Message = "Invalid value specified";
        }
    }
}
