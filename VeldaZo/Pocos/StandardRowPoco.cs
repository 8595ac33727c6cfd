using System.Globalization;
using System.Runtime.Serialization;
using Talsara.Validation;
using VeldaZo.Enums;
using ValueType = VeldaZo.Enums.ValueType;

namespace VeldaZo
{
    /// <summary>
    /// One row of a property table. Value holds the text, or for Double the number in invariant
    /// culture; a Range uses ValueMin and ValueMax instead.
    /// </summary>
    [DataContract(IsReference = true)]
    public class StandardRowPoco : DataObject
    {
        [DataMember]
        public RowType RowType { get; set; }

        [DataMember]
        public int OrderKey { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public bool IsNameReadOnly { get; set; }

        [DataMember]
        public bool IsUnitReadOnly { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Addon { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public double? ValueMin { get; set; }

        [DataMember]
        public double? ValueMax { get; set; }

        [DataMember]
        public ValueType ValueType { get; set; }

        [DataMember]
        public EngineeringUnit EngineeringUnit { get; set; }

        /// <summary>
        /// Value as a number; text that is no number reads as 0.
        /// </summary>
        public double ValueAsDouble
        {
            get
            {
                double result;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
            }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The value as the table shows it: a number in the current culture, a range as
        /// "min - max", other types as the stored text.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                switch (ValueType)
                {
                    case ValueType.Double:
                        return string.IsNullOrWhiteSpace(Value) ? Value : ValueAsDouble.ToString(CultureInfo.CurrentCulture);
                    case ValueType.Range:
                        if (ValueMin == null && ValueMax == null)
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, "{0} - {1}", ValueMin, ValueMax);
                    default:
                        return Value;
                }
            }
        }
    }
}
