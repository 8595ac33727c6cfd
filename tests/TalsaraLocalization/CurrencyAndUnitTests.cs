/*
 * Checks currency formatting after the selected currency is switched, and the fixed unit
 * conversion factors.
 */
using System.Linq;
using Talsara.Localization.Logic;
using Xunit;

namespace Lie.Tests.TalsaraLocalization
{
    public class CurrencyAndUnitTests
    {
        [Fact]
        public void EuroPriceIsFormattedInTheChosenCurrencyAlsoAfterAChangeOfCurrency()
        {
            // SelectedCurrency is static, so the test keeps the current one and puts it back in
            // finally for the other tests.
            var euro = CurrencyBL.SelectedCurrency;
            try
            {
                CurrencyBL.SelectedCurrency = CurrencyBL.AvailableCurrencies.Single(c => c.ISO3166RegionCode == "PL");
                Assert.Equal("41,16 zł", Normalize(CurrencyBL.FormatEuroPriceInSelectedCurrency(10m)));

                CurrencyBL.SelectedCurrency = CurrencyBL.AvailableCurrencies.Single(c => c.ISO3166RegionCode == "CZ");
                // The string overload is checked like the decimal one; the text follows the
                // region's format, with a decimal comma and the symbol after the amount.
                Assert.Equal("258,80 Kč", Normalize(CurrencyBL.FormatEuroPriceInSelectedCurrency("10")));
            }
            finally
            {
                CurrencyBL.SelectedCurrency = euro;
            }
        }

        [Fact]
        public void UnitsConvertBetweenKilogramAndPoundAndBetweenMetreInchAndFoot()
        {
            // Worked: 2.333 kg × 2.20462 = 5.1434 lb, 10 in × 0.0254 = 0.254 m and 15 m / 0.3048 =
            // 49.2126 ft; the last argument is the number of decimal places compared.
            Assert.Equal(5.1434, UnitBL.Kilogram2Pounds(2.333), 4);
            Assert.Equal(0.127, UnitBL.Pounds2Kilograms(0.28), 3);
            Assert.Equal(0.254, UnitBL.Inch2Meter(10), 6);
            Assert.Equal(590.5512, UnitBL.Meter2Inch(15), 4);
            Assert.Equal(49.2126, UnitBL.Meter2Foot(15), 4);
            Assert.Equal(3.6576, UnitBL.Foot2Meter(12), 6);
        }

        // Cultures put a no-break space between amount and symbol.
        private static string Normalize(string text)
        {
            return text.Replace('\u00a0', ' ');
        }
    }
}
