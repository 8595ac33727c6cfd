namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Xaml;

    /// <summary>
    /// Compare a two values for the equality.
    /// </summary>
    public sealed class CompareValueConverter : IValueConverter
    {
        /// The compare operator.

        private Operator m_eOperator = Operator.Equals;

        /// The is equals result.

        private object m_oIsEqualsResult = true;

        /// The is not equals result.

        private object m_oIsNotEqualsResult = false;

        /// The type of the value.

        private Type m_oValueType = typeof(object);

        /// The type of the result.

        private Type m_oResultType;

        /// <summary>
        /// Defines how to compare both values.
        /// </summary>
        public enum Operator
        {
            /// <summary>
            /// Values are less than
            /// </summary>
            LessThan,
            /// <summary>
            /// Values are less than or equals
            /// </summary>
            LessThanOrEquals,
            /// <summary>
            /// Values are equals
            /// </summary>
            Equals,
            /// <summary>
            /// Values are greater than or equals
            /// </summary>
            GreaterThanOrEquals,
            /// <summary>
            /// Values are greater than
            /// </summary>
            GreaterThan,
            /// <summary>
            /// Values are not equals
            /// </summary>
            NotEquals
        }

        /// <summary>
        /// Gets or sets the text value of the result-object's string representation is euqals.
        /// </summary>
        /// <value>The text value of the result-object's string representation is euqals.</value>
        public object IsEqualsResult
        {
            get { return this.m_oIsEqualsResult; }
            set { this.m_oIsEqualsResult = value; }
        }

        /// <summary>
        /// Gets or sets the text value of the result-object's string representation are not equals.
        /// </summary>
        /// <value>The text value of the result-object's string representation are not equals.</value>
        public object IsNotEqualsResult
        {
            get { return this.m_oIsNotEqualsResult; }
            set { this.m_oIsNotEqualsResult = value; }
        }

        /// <summary>
        /// Gets or sets the type of the value.
        /// </summary>
        /// <value>The type of the value.</value>
        public Type ValueType
        {
            get { return this.m_oValueType; }
            set { this.m_oValueType = value; }
        }

        /// <summary>
        /// Gets or sets the type of the result.
        /// </summary>
        /// <value>The type of the result.</value>
        public Type ResultType
        {
            get { return this.m_oResultType; }
            set { this.m_oResultType = value; }
        }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public Operator EqualsOperator
        {
            get { return this.m_eOperator; }
            set { this.m_eOperator = value; }
        }

        /// <summary>
        /// Gets or sets the format provider.
        /// </summary>
        /// <value>
        /// The format provider.
        /// </value>
        public CultureInfo FormatProvider { get; set; }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both sides are converted to ValueType first so that "5" and 5 compare as the same
            // number; this can throw for an enum name that is not a member.
            var oValue = ConverterServices.ChangeType(value, this.ValueType, this.FormatProvider);
            var oParameter = ConverterServices.ChangeType(parameter, this.ValueType, this.FormatProvider);

            bool isEquals;
            // Two null values count as equal, so only the operators that include equality are
            // true.
            if (oValue == null && oParameter == null)
            {
                if (this.m_eOperator == Operator.Equals || this.m_eOperator == Operator.GreaterThanOrEquals
                    || this.m_eOperator == Operator.LessThanOrEquals)
                {
                    isEquals = true;
                }
                else
                {
                    isEquals = false;
                }
            }
            else if (oValue != null && oParameter != null)
            {
                if (this.m_eOperator == Operator.Equals)
                {
                    isEquals = oValue.Equals(oParameter);
                }
                else if (this.m_eOperator == Operator.NotEquals)
                {
                    isEquals = !oValue.Equals(oParameter);
                }
                else
                {
                    isEquals = false;
                    var oComparableValue = oValue as IComparable;
                    var oComparableParameter = oParameter as IComparable;
                    // Only the value has to be IComparable; CompareTo then receives the converted
                    // parameter.
                    if (oComparableValue != null && oParameter != null)
                    {
                        int s32Result = oComparableValue.CompareTo(oComparableParameter);

                        if (this.m_eOperator == Operator.LessThan)
                        {
                            isEquals = s32Result < 0;
                        }
                        else if (this.m_eOperator == Operator.GreaterThan)
                        {
                            isEquals = s32Result > 0;
                        }
                        else if (this.m_eOperator == Operator.LessThanOrEquals)
                        {
                            isEquals = s32Result <= 0;
                        }
                        else if (this.m_eOperator == Operator.GreaterThanOrEquals)
                        {
                            isEquals = s32Result >= 0;
                        }
                    }
                }
            }
            else
            {
                // Exactly one null operand gives false for every operator except NotEquals.
                isEquals = this.m_eOperator == Operator.NotEquals;
            }

            // ResultType lets a string result from XAML, such as "Visible", become a typed value.
            if (this.m_oResultType != null)
            {
                if (isEquals)
                {
                    return ConverterServices.ChangeType(this.IsEqualsResult, this.m_oResultType, this.FormatProvider);
                }
                else
                {
                    return ConverterServices.ChangeType(this.IsNotEqualsResult, this.m_oResultType, this.FormatProvider);
                }
            }
            else
            {
                if (isEquals)
                {
                    return this.IsEqualsResult;
                }
                else
                {
                    return this.IsNotEqualsResult;
                }
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning DoNothing leaves the source untouched instead of throwing on a two-way
            // binding.
            return Binding.DoNothing;
        }
    }
}
