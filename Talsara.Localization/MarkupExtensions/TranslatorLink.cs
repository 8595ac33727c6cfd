/*
 * Resolves the value at the binding path to a localized string, using the value's text form as the
 * translation key.
 */
using System;
using Talsara.Wpf.Behaviors;
using Talsara.Wpf.MarkupExtensions;

namespace Talsara.Localization.MarkupExtensions
{
    public sealed class TranslatorLink : WeakElementLink
    {
        public TranslatorLink( Object element, Object property ) : base( element, property ) {
        }

        public override object ProvideValue() {
            object value = GetDataContextBehindPath();
            if ( value == null ) return null;
            // Any object can serve as a key through ToString; for example, an enum member Red
            // looks up the key "Red".
            var translationKey = value.ToString();
            return LocalizationHelper.GetLocalizedString( translationKey );
        }
    }
}
