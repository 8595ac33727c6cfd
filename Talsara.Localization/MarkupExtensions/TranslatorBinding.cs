/*
 * Makes a binding whose links turn data-context values into localized strings. Each instance
 * listens to the localization-changed event and refreshes all dependent elements when the language
 * switches, so shown text follows the new culture.
 */
using Talsara.LeakPrevention;
using Talsara.Wpf.MarkupExtensions;

namespace Talsara.Localization.MarkupExtensions {
    /// <summary>
    /// This is the TranslatorBinding class.
    /// </summary>
    public class TranslatorBinding : CustomBinding<TranslatorLink> {
        public TranslatorBinding()  {
            // The handler goes through MakeWeak together with a lambda that detaches it from the
            // static event.
            LocalizationHelper.LocalizationChanged +=
                EventHandlerUtils.MakeWeak<Talsara.EventArgs.ObjectEventArgs<System.Globalization.CultureInfo>>( HandleLocalizationChanges,
                    h => LocalizationHelper.LocalizationChanged -= h );
        }

        /// <summary>
        /// Handles Changes when localization language changed.
        /// </summary>
        void HandleLocalizationChanges( object sender, Talsara.EventArgs.ObjectEventArgs<System.Globalization.CultureInfo> e ) {
            UpdateAllDependentElements();
        }

    }
}
