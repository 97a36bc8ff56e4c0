namespace Intel.NORLAVEX.Common.ValidationRules
{
    using System.Globalization;
    using System.Windows.Controls;

 public class ListValidationRule : ValidationRuleBase
    {
        #region Validation Rule Methods

        /// <summary>
        /// The validation for whether a value is in the include list or not in the exclude list.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="cultureInfo">The culture info for the validation.</param>
        /// <returns>Returns a value for whether the validation has passed.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // With neither list supplied, every value passes.
            if ((this.IncludeList == null || this.IncludeList.ItemsList == null) && (this.ExcludeList == null || this.ExcludeList.ItemsList == null))
            {
                return new ValidationResult(true, null);
            }

            // Null is checked as the empty string.
            string valString = value == null ? "" : value.ToString();
            bool res = false;

            // IncludeList takes precedence; ExcludeList is consulted only when IncludeList is
            // null.
            if (this.IncludeList != null)
            {
                res = this.IncludeList.Contains(valString);
            }
            else if (this.ExcludeList != null)
            {
                res = !this.ExcludeList.Contains(valString);
            }

            if (res)
            {
                return new ValidationResult(true, null);
            }
            else
            {
                // Uses the message from ValidationRuleBase unless the rule sets its own.
                return new ValidationResult(false, this.Message);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the list of values that the value must be in.
        /// </summary>
        public DependantStringList IncludeList { get; set; }

        public DependantStringList ExcludeList { get; set; }

        #endregion
    }
}
