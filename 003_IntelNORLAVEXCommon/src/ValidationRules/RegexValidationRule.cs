/*
 * Validation rule that accepts a value when its text matches the regular expression set through
 * Pattern, and otherwise fails with the Message inherited from ValidationRuleBase.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Intel.NORLAVEX.Common.ValidationRules
{
    public class RegexValidationRule : ValidationRuleBase
    {
        private Regex _regex;
        public string Pattern
        {
            get
            {
                if (_regex == null)
                     return null;
                return _regex.ToString();
            }
            // A null or empty pattern clears the regex and turns validation off. Any other text is
            // compiled here, so a malformed pattern throws ArgumentException at assignment.
            set
            {
                if(String.IsNullOrEmpty(value))
                {
                    _regex = null;
                    return;
                }
                _regex = new Regex(value);
            }
        }
        /// <summary>
        /// A null value is tested as the empty string. IsMatch succeeds on a match anywhere in the
        /// text unless the pattern is anchored, so pattern \d accepts a1.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Just return true if we dont have a valid regex
            if ((_regex == null) || _regex.IsMatch((value ?? String.Empty).ToString()))
                return new ValidationResult(true, null);

            return new ValidationResult(false, Message);        
        }
    }
}
