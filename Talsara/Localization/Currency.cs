/*
 * Serializable pairing of an ISO 3166 region code with a decimal factor. The currency symbols and
 * the display name are worked out on every read from the .NET RegionInfo for that code, and they
 * are left out of XML and data-contract serialization.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Talsara.Localization
{
    [DataContract(IsReference = false)]
    public class Currency
    {
        public Currency()
        {
        }

        /// <summary>
        /// The parameterless constructor is there for the serializers; this constructor sets both
        /// stored members.
        /// </summary>
        public Currency(string iso3166RegionCode, decimal factor)
        {
            ISO3166RegionCode = iso3166RegionCode;
            Factor = factor;
        }

        [DataMember]
        public decimal Factor { get; set; }

        /// <summary>
        /// Länderkürzel nach ISO 3166
        /// </summary>
        [DataMember]
        public string ISO3166RegionCode { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public string ISOCurrencySymbol
        {
            get
            {
                // Each call to GetRegion builds a new RegionInfo from the stored code, so this
                // getter builds up to two of them.
                if (GetRegion() == null)
                {
                    return null;
                }

                return GetRegion().ISOCurrencySymbol;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public string CurrencySymbol
        {
            get
            {
                if (GetRegion() == null)
                {
                    return null;
                }

                return GetRegion().CurrencySymbol;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public string DisplayName
        {
            // Example: with region code "DE" this gives "EUR - €".
            get { return string.Format("{0} - {1}", ISOCurrencySymbol, CurrencySymbol); }
        }

        public RegionInfo GetRegion()
        {
            return new RegionInfo(ISO3166RegionCode);
        }
    }
}
