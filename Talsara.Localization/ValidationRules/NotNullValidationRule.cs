using System.Windows.Controls;
using System.Globalization;

namespace Talsara.Localization.ValidationRules {
    ///<summary>
    /// Validation rule to check for null-values.
    ///</summary>
    public class NotNullValidationRule : ValidationRule {
        /// <summary>
        /// Key to loaded to get the error message.
        /// </summary>
        public string ErrorMessageResourceKey { get; set; }

        /// <summary>
        /// Makes the validation.
        /// </summary>
        public override ValidationResult Validate( object value, CultureInfo cultureInfo ) {
            // Only null fails; empty strings and default values pass.
            if ( value == null ) {
                // Without a resource key the fixed untranslated text "Required" is used.
                return new ValidationResult( false,
                                             string.IsNullOrEmpty( ErrorMessageResourceKey )
                                                 ? "Required"
                                                 : LocalizationHelper.GetLocalizedString(ErrorMessageResourceKey));
            }
            return new ValidationResult( true, null);
        }
    }
}
