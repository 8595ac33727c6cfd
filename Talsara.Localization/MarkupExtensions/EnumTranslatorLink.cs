/*
 * Supplies the displayed value for an EnumTranslatorBinding target. It reads the value at the
 * binding path from the data context and passes it to the enum translation lookup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Talsara.Wpf.MarkupExtensions;
using Talsara.Wpf.Behaviors;

namespace Talsara.Localization.MarkupExtensions {
    /// <summary>
    /// CustomLink for <see cref="EnumTranslatorBinding"/>
    /// </summary>
    public sealed class EnumTranslatorLink : WeakElementLink {
        public EnumTranslatorLink( Object element, Object property ) : base( element, property ) {
        }

        public override object ProvideValue() {
            object value = GetDataContextBehindPath();
            // With no value behind the path, the target gets null and no translation is looked up.
            if ( value == null ) return null;
            return LocalizationHelper.TranslateEnumMember( value, null );
        }
    }
}
