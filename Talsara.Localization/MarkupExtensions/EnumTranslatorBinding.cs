/*
 * Makes a binding whose links show enum values translated into the current language. Each instance
 * subscribes to the localization-changed event, so every element that depends on it is refreshed
 * when the culture switches.
 */
using Talsara.LeakPrevention;
using Talsara.Wpf.MarkupExtensions;

namespace Talsara.Localization.MarkupExtensions {
    /// <summary>
    /// This is the EnumTranslatorBinding class.
    /// </summary>
    public class EnumTranslatorBinding : CustomBinding<EnumTranslatorLink> {
        public EnumTranslatorBinding()  {
                // The handler goes through MakeWeak together with a lambda that removes it from
                // the static event again.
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
