using System;
using System.ComponentModel;
using Talsara.Wpf.Behaviors;
using Talsara.Wpf.MarkupExtensions;

namespace Talsara.Localization.MarkupExtensions {
    ///<summary>
    /// Custom Link that provides a robust mechanism for providing localized strings.
    ///  It listens on changes fits them to a DataBindingTarget.
    /// </summary>
    public sealed class FastLexLink : WeakElementLink {
        public FastLexLink( Object element, Object property ) : base( element, property ) {
        }

        /// <summary>
        /// Provides a value for the DataBinding-Target. Furthermore does the conversion.
        /// </summary>
        public override object ProvideValue() {
            // Outside a running application, e.g. in the designer, a placeholder is shown instead
            // of a lookup.
            if ( !DesignModeTool.IsApplicationRunning ) return "<Text>";
            var fastLex = Parent as FastLex;
            if ( fastLex == null ) return null;
            var value = LocalizationHelper.GetLocalizedString( fastLex.Key );
            // With a target type set, the text is converted and the Uppercase flag is ignored; a
            // type without a string converter throws.
            if ( fastLex.TargetType != null ) {
                var converter = TypeDescriptor.GetConverter( fastLex.TargetType );
                if ( converter.CanConvertFrom( typeof(string) ) )
                    return converter.ConvertFrom( value );
                else 
                    throw new InvalidOperationException( string.Format( "Kann nicht von string zu {0} konvertieren. Es ist kein geeigneter Konverter registriert!", fastLex.TargetType ) );
            }
            // Empty or whitespace texts are returned unchanged before the uppercase step.
            if ( string.IsNullOrWhiteSpace( value ) )
                return value;
            return fastLex.Uppercase ? value.ToUpper() : value;
        }
    }
}
