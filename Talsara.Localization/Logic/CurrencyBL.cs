using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Talsara.Localization.Logic {
    /// <summary>
    /// Currency Tool. Handles convenient formatting.
    /// </summary>
    public static class CurrencyBL {
        /// <summary>
        /// Info about the currency in use (such as ISO 4217, LCID etc).
        /// </summary>
        public static RegionInfo CurrentCurrencyRegion {
            // Falls back to de-DE when nothing was assigned; setting null makes the next read
            // create that default again.
            get { return _currentCurrencyRegion ?? ( _currentCurrencyRegion = new RegionInfo( "de-DE" ) ); }
            set { _currentCurrencyRegion = value; }
        }

        /// <summary>
        /// All currencies known (with data of changing rates).
        /// </summary>
        public static Currency[] AvailableCurrencies {
            get {
                // Built once on first read and cached; later reads return the same array, so
                // factor changes stay in memory only.
                return _currencies ?? ( _currencies = CreateDefaultCurrencies().ToArray() );
            }
        }

        /// <summary>
        /// The active currency. Must be the one with factor = 1!
        /// </summary>
        public static Currency SelectedCurrency {
            get {
                // SingleOrDefault throws if two currencies have factor 1 and yields null if none
                // does, which makes the formatting calls below throw.
                return _selectedCurrency ??
                       ( _selectedCurrency = AvailableCurrencies.SingleOrDefault( c => c.Factor == 1 ) );
            }
            set {
                // A null assignment is ignored, so the selection can never be cleared back to the
                // default.
                if ( value != null ) {
                    _selectedCurrency = value;
                    // The culture follows the currency, so it is looked up again on the next read.
                    _currentCulture = null;
                }
            }
        }

        /// <summary>
        /// A culture matching the current currency.
        /// </summary>
        public static CultureInfo CurrentCulture {
            get {
                // Computed from the selected currency at first read and cached until another
                // currency is selected.
                if ( _currentCulture == null ) {
                    var regionCode = SelectedCurrency.ISO3166RegionCode;
                    var cultures =
                        CultureInfo.GetCultures( CultureTypes.AllCultures ).Where( c => c.Name.EndsWith( regionCode ) );
                    // Takes the first culture whose name ends with the region code, e.g. "US"
                    // matches a name like "en-US"; First throws if none matches.
                    _currentCulture = cultures.First();
                }
                return _currentCulture;
            }
        }

        private static RegionInfo _currentCurrencyRegion;
        private static CultureInfo _currentCulture;
        private static Currency[] _currencies;
        private static Currency _selectedCurrency;

        /// <summary>
        /// Native function to format a price in Euro from decimal type 
        /// into the selected currency
        /// </summary>
        /// <param name="euros">Amount to be printed in Euros</param>
        /// <returns></returns>
        public static string FormatEuroPriceInSelectedCurrency( decimal euros ) {
            // The amount is multiplied by the factor, then shown in the culture's currency format,
            // e.g. 10 euros with factor 4.1162 become 41.162 before formatting.
            return ( euros * SelectedCurrency.Factor ).ToString( "c", CurrentCulture );
        }

        /// <summary>
        /// Object overload of FormatEuroPriceInSelectedCurrency( decimal )
        /// </summary>
        /// <param name="euros">Euro amount passed as generic object. Can be double, decimal, string, int</param>
        /// <returns>A string representation of the euro amount with the current currency</returns>
        public static string FormatEuroPriceInSelectedCurrency( object euros ) {
            if ( euros is decimal ) {
                return FormatEuroPriceInSelectedCurrency( (decimal)euros );
            }
            decimal amount;
            // Non-decimal values are parsed from their text with the current thread's number
            // format, not CurrentCulture; text that does not parse yields "0", and a null argument
            // throws.
            return decimal.TryParse( euros.ToString(), NumberStyles.Any, NumberFormatInfo.CurrentInfo, out amount ) ? FormatEuroPriceInSelectedCurrency( amount ) : "0";
        }

        /// <summary>
        /// Default list of currencies. Rates are fixed.
        /// http://det.wikipedia.org/wiki/Liste_der_ISO_3166-1-Kodes
        /// </summary>
        /// <returns>An ienumerable of currencies with fixed factors</returns>
        static IEnumerable<Currency> CreateDefaultCurrencies() {
            // Amounts are stored in euros, so the entry with factor 1 is the base that
            // SelectedCurrency picks by default.
            return new List<Currency> {
                                          new Currency("DE",1),
                                          new Currency("CZ",(decimal)25.88),
                                          new Currency("PL",(decimal)4.1162),
                                          new Currency("US",(decimal)1.878),
                                          new Currency("GB",(decimal)0.86),
                                          new Currency("NO",(decimal)7.68),
                                          new Currency("DK",(decimal)7.46),
                                          new Currency("SE",(decimal)7.46),
                                      };
        }
    }
}
